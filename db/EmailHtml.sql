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

-- Issue 13, bank statement import (api/Login/UploadTransWithMapping): statement lines taken in, with the
-- voucher that booked them (PENDING until one did).
CREATE TABLE EmailTransaction (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Msgnum VARCHAR(100) NOT NULL DEFAULT '',
    FilteredEmail TEXT NULL,
    TransDate DATETIME NOT NULL,
    Createdon DATETIME NOT NULL,
    Amount VARCHAR(30) NOT NULL,
    Status VARCHAR(20) NOT NULL,
    TransactionOn VARCHAR(30) NOT NULL,
    CRDR VARCHAR(5) NOT NULL DEFAULT '',
    Transid VARCHAR(100) NOT NULL DEFAULT '',
    Vouchno VARCHAR(20) NOT NULL DEFAULT '',
    appid VARCHAR(50) NOT NULL DEFAULT '',
    vccodedr VARCHAR(20) NOT NULL DEFAULT '',
    vccodecr VARCHAR(20) NOT NULL DEFAULT '',
    MailboxType VARCHAR(30) NOT NULL,
    AccountCode VARCHAR(50) NOT NULL DEFAULT ''
);

DELIMITER //

CREATE PROCEDURE InsertEmailTransaction(IN Msgnum VARCHAR(100), IN FilteredEmail TEXT, IN TransDate VARCHAR(30),
    IN Createdon VARCHAR(30), IN Transamt VARCHAR(30), IN Status VARCHAR(20), IN TransactionOn VARCHAR(30),
    IN CRDR VARCHAR(5), IN Transid VARCHAR(100), IN Vouchno VARCHAR(20), IN appid VARCHAR(50), IN vccodedr VARCHAR(20),
    IN vccodecr VARCHAR(20), IN MailboxType VARCHAR(30), IN Accountcode VARCHAR(50))
BEGIN
    INSERT INTO EmailTransaction (Msgnum, FilteredEmail, TransDate, Createdon, Amount, Status, TransactionOn, CRDR,
        Transid, Vouchno, appid, vccodedr, vccodecr, MailboxType, AccountCode)
    VALUES (Msgnum, FilteredEmail, TransDate, Createdon, Transamt, Status, TransactionOn, CRDR,
        Transid, Vouchno, appid, vccodedr, vccodecr, MailboxType, Accountcode);
END //

DELIMITER ;
