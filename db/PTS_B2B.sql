-- PTS_B2B (connection string TravelsMAIN): the travel back office.
-- Procedure parameters carry the names the C# passes; columns are always qualified by a table alias.

-- Company balances and financial stats (issue 17): a bank account's statement lines
-- (GetTransactionsList), kept with the companies' accounts in INSURANCE.BankTransactions.
DELIMITER //

CREATE PROCEDURE GetTransactionsList(IN Value VARCHAR(50), IN InputType VARCHAR(20))
BEGIN
    SELECT t.TransDate, t.Description, t.DrCr, t.Amount
    FROM INSURANCE.BankTransactions t
    WHERE t.AccountNumber = Value
    ORDER BY t.TransDate, t.Recno;
END //

DELIMITER ;
