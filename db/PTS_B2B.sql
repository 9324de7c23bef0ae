-- PTS_B2B (connection strings Travels, TravelsMAIN, B2B): the travel business's bookings, suppliers and
-- reconciliation. Procedure parameters carry the names the C# passes; columns are always qualified by a
-- table alias.

-- Profile (GetUserProfile, GetUserProfile1): a user's commission slabs per product. For an AIRLINE row
-- whose basic is 0 the rates are per cabin class, in the <class>_BASIC/_YQ/_FLAT columns.
CREATE TABLE commission (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    UserID VARCHAR(100) NOT NULL,
    Product VARCHAR(50) NOT NULL,
    airlinecode VARCHAR(10) NOT NULL DEFAULT '',
    trip VARCHAR(20) NOT NULL DEFAULT '',
    commissionType VARCHAR(20) NOT NULL DEFAULT '',
    basic DECIMAL(6,2) NOT NULL DEFAULT 0,
    yq DECIMAL(6,2) NOT NULL DEFAULT 0,
    com_flat DECIMAL(10,2) NOT NULL DEFAULT 0,
    ECONOMY_BASIC DECIMAL(6,2) NOT NULL DEFAULT 0,
    BUSINESS_BASIC DECIMAL(6,2) NOT NULL DEFAULT 0,
    SC_BASIC DECIMAL(6,2) NOT NULL DEFAULT 0,
    ECONOMY_YQ DECIMAL(6,2) NOT NULL DEFAULT 0,
    BUSINESS_YQ DECIMAL(6,2) NOT NULL DEFAULT 0,
    ECONOMY_FLAT DECIMAL(10,2) NOT NULL DEFAULT 0,
    BUSINESS_FLAT DECIMAL(10,2) NOT NULL DEFAULT 0
);

-- Home dashboard (GetDashBoard): suppliers whose reports are due, their uploaded reports and
-- reconciled entries, and refunds.
CREATE TABLE T_FLT_ServiceProvider_CRD (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    airline VARCHAR(100) NOT NULL,
    userid VARCHAR(100) NOT NULL,
    Reportstatus VARCHAR(5) NOT NULL DEFAULT 'Y'
);

CREATE TABLE Reconcile_Data (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Airline VARCHAR(100) NOT NULL,
    Login_id VARCHAR(100) NOT NULL,
    Transaction_date DATE NOT NULL
);

CREATE TABLE reconcile_data_bank (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    bank_name VARCHAR(100) NOT NULL,
    acc_no VARCHAR(50) NOT NULL,
    bank_date DATE NOT NULL
);

CREATE TABLE Vendor_Report_Upload_Status (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Vendor_Name VARCHAR(100) NOT NULL,
    Login_ID VARCHAR(100) NOT NULL,
    Reconcile_Date DATE NOT NULL
);

CREATE TABLE refunds (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    status VARCHAR(20) NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetcommissionData(IN UserID VARCHAR(100))
BEGIN
    SELECT c.Product, c.airlinecode, c.trip, c.commissionType, c.basic, c.yq, c.com_flat, c.ECONOMY_BASIC,
           c.BUSINESS_BASIC, c.SC_BASIC, c.ECONOMY_YQ, c.BUSINESS_YQ, c.ECONOMY_FLAT, c.BUSINESS_FLAT
    FROM commission c
    WHERE c.UserID = UserID
    ORDER BY c.Recnumber;
END //

DELIMITER ;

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

-- Issue 13, bank statement import (api/Login/UploadTransWithMapping): the bank reconciliation lines.
CREATE TABLE BankingRecoData (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Accno VARCHAR(50) NOT NULL,
    Bankdate DATETIME NOT NULL,
    EntryDate DATETIME NOT NULL,
    drcr VARCHAR(5) NOT NULL DEFAULT '',
    status VARCHAR(20) NOT NULL,
    Entryby VARCHAR(100) NOT NULL,
    bank_amt VARCHAR(30) NOT NULL,
    Transid VARCHAR(100) NOT NULL DEFAULT '',
    Vouchno VARCHAR(20) NOT NULL DEFAULT '',
    vctype VARCHAR(10) NOT NULL DEFAULT '',
    Descrip VARCHAR(500) NOT NULL DEFAULT '',
    yatraname VARCHAR(20) NOT NULL DEFAULT '',
    RefId VARCHAR(50) NOT NULL DEFAULT ''
);

DELIMITER //

CREATE PROCEDURE InsertBankingRecoData(IN Accno VARCHAR(50), IN Bankdate VARCHAR(30), IN EntryDate VARCHAR(30),
    IN drcr VARCHAR(5), IN status VARCHAR(20), IN Entryby VARCHAR(100), IN bank_amt VARCHAR(30), IN Transid VARCHAR(100),
    IN Vouchno VARCHAR(20), IN vctype VARCHAR(10), IN Descrip VARCHAR(500), IN yatraname VARCHAR(20), IN RefId VARCHAR(50))
BEGIN
    INSERT INTO BankingRecoData (Accno, Bankdate, EntryDate, drcr, status, Entryby, bank_amt, Transid, Vouchno, vctype,
        Descrip, yatraname, RefId)
    VALUES (Accno, Bankdate, EntryDate, drcr, status, Entryby, bank_amt, Transid, Vouchno, vctype,
        Descrip, yatraname, RefId);
END //

DELIMITER ;
