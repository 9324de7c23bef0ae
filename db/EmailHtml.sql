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

-- Job: record screen (AutoCall on the dialler's module 67): the mails sent about a record.
CREATE TABLE MailLogs (
    MsgNum INT AUTO_INCREMENT PRIMARY KEY,
    RecordID VARCHAR(50) NOT NULL,
    Sentto VARCHAR(200) NOT NULL,
    Subject VARCHAR(500) NOT NULL DEFAULT '',
    Sentdate DATETIME NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetMailLogs(IN RecordID VARCHAR(50))
BEGIN
    SELECT m.MsgNum, m.Sentto, m.Subject, m.Sentdate FROM MailLogs m WHERE m.RecordID = RecordID ORDER BY m.Sentdate DESC, m.MsgNum DESC;
END //

DELIMITER ;
