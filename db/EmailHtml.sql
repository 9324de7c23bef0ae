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
