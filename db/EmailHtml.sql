-- EmailHtml (connection string CLOUD2): the mail store and the cards' available limits.
-- Procedure parameters carry the names the C# passes; columns are always qualified by a table alias.

-- Company balances and financial stats (issue 17): a card's available limit (GetAvailLimit), and
-- the statement lines of the accounts that are not cards (GetTransactionsList), kept with the
-- companies' accounts in INSURANCE.BankTransactions.
CREATE TABLE AvailLimits (
    AccountNumber VARCHAR(50) NOT NULL PRIMARY KEY,
    AvailLimit DECIMAL(18,2) NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetAvailLimit(IN Value VARCHAR(50))
BEGIN
    SELECT a.AvailLimit AS `Limit` FROM AvailLimits a WHERE a.AccountNumber = Value;
END //

CREATE PROCEDURE GetTransactionsList(IN Value VARCHAR(50), IN InputType VARCHAR(20))
BEGIN
    SELECT t.TransDate, t.Description, t.DrCr, t.Amount
    FROM INSURANCE.BankTransactions t
    WHERE t.AccountNumber = Value
    ORDER BY t.TransDate, t.Recno;
END //

DELIMITER ;

-- AI extraction (`processtds`): the prompt, model key and source for each kind of document.
CREATE TABLE AIPrompts (
    Type VARCHAR(50) NOT NULL PRIMARY KEY,
    AiPrompt TEXT NOT NULL,
    AIKey VARCHAR(200) NOT NULL,
    AISource VARCHAR(50) NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetPrompt(IN Type VARCHAR(50))
BEGIN
    SELECT p.AiPrompt, p.AIKey, p.AISource FROM AIPrompts p WHERE p.Type = Type;
END //

DELIMITER ;
