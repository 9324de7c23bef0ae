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

-- Company balances and financial stats: a bank account's statement lines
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

-- GST e-invoicing (Listgsteinvbills, Generategsteinvbills): the MIS invoices and credit notes of a
-- period, the parties on file, and the IRNs registered. GetDataForGstEinvoice answers the period's
-- invoices not yet e-invoiced, its credit notes, and the parties; InsertEinvoiceData keeps an IRN.
CREATE TABLE MISInvoice (
    INVNO VARCHAR(30) NOT NULL PRIMARY KEY,
    INVDATE DATE NOT NULL,
    TK_CUS_COD VARCHAR(30) NOT NULL,
    GSTno VARCHAR(15) NOT NULL DEFAULT '',
    GSTON DECIMAL(18,2) NOT NULL DEFAULT 0,
    GST DECIMAL(18,2) NOT NULL DEFAULT 0
);

CREATE TABLE MISCreditNote (
    CRNO VARCHAR(30) NOT NULL PRIMARY KEY,
    CRDATE DATE NOT NULL,
    INVNO VARCHAR(30) NOT NULL,
    TK_CUS_COD VARCHAR(30) NOT NULL,
    GSTno VARCHAR(15) NOT NULL DEFAULT '',
    GSTON DECIMAL(18,2) NOT NULL DEFAULT 0,
    GST DECIMAL(18,2) NOT NULL DEFAULT 0
);

CREATE TABLE PartyGST (
    AldevexCode VARCHAR(30) NOT NULL PRIMARY KEY,
    GstNumber VARCHAR(15) NOT NULL,
    LegalName VARCHAR(200) NOT NULL,
    TradeName VARCHAR(200) NOT NULL DEFAULT '',
    Add1 VARCHAR(200) NOT NULL DEFAULT '',
    Add2 VARCHAR(200) NOT NULL DEFAULT '',
    Location VARCHAR(100) NOT NULL DEFAULT '',
    cddesc VARCHAR(100) NOT NULL DEFAULT '',
    pincode VARCHAR(6) NOT NULL DEFAULT ''
);

CREATE TABLE EinvoiceData (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Billno VARCHAR(30), IRNnumber VARCHAR(100), Status VARCHAR(10), QrCode TEXT, createdon DATETIME,
    Ackno VARCHAR(30), AckDate DATETIME, invdata MEDIUMTEXT, respstatus VARCHAR(10), Company VARCHAR(100),
    createdby VARCHAR(100), Enqno VARCHAR(30)
);

DELIMITER //

CREATE PROCEDURE GetDataForGstEinvoice(IN Periodfrom VARCHAR(30), IN Periodto VARCHAR(30))
BEGIN
    SELECT i.INVNO, i.INVDATE, i.TK_CUS_COD, i.GSTno, i.GSTON, i.GST
    FROM MISInvoice i
    WHERE i.INVDATE BETWEEN Periodfrom AND Periodto
      AND NOT EXISTS (SELECT 1 FROM EinvoiceData e WHERE e.Billno = i.INVNO AND e.Status = 'ACT')
    ORDER BY i.INVDATE, i.INVNO;
    SELECT c.CRNO, c.CRDATE, c.INVNO, c.TK_CUS_COD, c.GSTno, c.GSTON, c.GST
    FROM MISCreditNote c WHERE c.CRDATE BETWEEN Periodfrom AND Periodto ORDER BY c.CRDATE, c.CRNO;
    SELECT p.AldevexCode, p.GstNumber, p.LegalName, p.TradeName, p.Add1, p.Add2, p.Location, p.cddesc, p.pincode
    FROM PartyGST p;
END //

CREATE PROCEDURE InsertEinvoiceData(IN Billno VARCHAR(30), IN IRNnumber VARCHAR(100), IN Status VARCHAR(10), IN QrCode TEXT,
    IN createdon DATETIME, IN Ackno VARCHAR(30), IN AckDate DATETIME, IN invdata MEDIUMTEXT, IN respstatus VARCHAR(10),
    IN Company VARCHAR(100), IN createdby VARCHAR(100), IN Enqno VARCHAR(30))
BEGIN
    INSERT INTO EinvoiceData (Billno, IRNnumber, Status, QrCode, createdon, Ackno, AckDate, invdata, respstatus, Company, createdby, Enqno)
    VALUES (Billno, IRNnumber, Status, QrCode, createdon, Ackno, AckDate, invdata, respstatus, Company, createdby, Enqno);
END //

DELIMITER ;

-- GSTR-2 difference report (PostDynamic 324/1614, report type DIFF): the purchase invoices booked in
-- the back office (GSTR-2P entries, whose InvPeriodFrom/InvPeriodTo CreateDatefy moves to the filed
-- month), hotel bookings and flight invoices that a GSTR-2A line may stand for, and the party names
-- (INSURANCE's other_gst_number_data, read here under the same name).
CREATE TABLE agent_gst_entry (
    invoice_id INT AUTO_INCREMENT PRIMARY KEY,
    companyname VARCHAR(200) NOT NULL DEFAULT '',
    report_type VARCHAR(20) NOT NULL DEFAULT 'GSTR-2P',
    GTInvoiceType VARCHAR(10) NOT NULL DEFAULT 'B2B',
    invoice_no VARCHAR(100) NOT NULL DEFAULT '',
    invoice_date DATE NULL,
    gst_number VARCHAR(15) NOT NULL DEFAULT '',
    place_of_supply VARCHAR(10) NOT NULL DEFAULT '',
    gst_on DECIMAL(18,2) NOT NULL DEFAULT 0,
    gst_rate DECIMAL(9,2) NOT NULL DEFAULT 0,
    CGST DECIMAL(18,2) NOT NULL DEFAULT 0,
    SGST DECIMAL(18,2) NOT NULL DEFAULT 0,
    IGST DECIMAL(18,2) NOT NULL DEFAULT 0,
    totalgst DECIMAL(18,2) NOT NULL DEFAULT 0,
    InvPeriodFrom DATE NULL,
    InvPeriodTo DATE NULL
);

CREATE TABLE HotelBookings (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    BookingRefno VARCHAR(50), VenBlivno VARCHAR(100), BillDate DATE, Vengstnumber VARCHAR(15), AldevexBlivNo VARCHAR(50),
    VenSchg DECIMAL(18,2), vencgstper DECIMAL(9,2), vensgstper DECIMAL(9,2), venigstper DECIMAL(9,2),
    VenCGST DECIMAL(18,2), VenSGST DECIMAL(18,2), VenschgGst DECIMAL(18,2),
    Type VARCHAR(20) NULL
);

CREATE TABLE T_FLT_InvGST (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    InvGstinvno VARCHAR(100), Company VARCHAR(200), Flt_header VARCHAR(50), InvGston DECIMAL(18,2),
    InvGSTRate DECIMAL(9,2), invcgst DECIMAL(18,2), invsgst DECIMAL(18,2), invigst DECIMAL(18,2)
);

CREATE VIEW other_gst_number_data AS SELECT o.gst_number, o.gst_name FROM INSURANCE.other_gst_number_data o;

-- Bank statement import (api/Login/UploadTransWithMapping): the bank reconciliation lines.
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
    yatraname VARCHAR(100) NOT NULL DEFAULT '',
    RefId VARCHAR(50) NOT NULL DEFAULT ''
);

DELIMITER //

CREATE PROCEDURE InsertBankingRecoData(IN Accno VARCHAR(50), IN Bankdate VARCHAR(30), IN EntryDate VARCHAR(30),
    IN drcr VARCHAR(5), IN status VARCHAR(20), IN Entryby VARCHAR(100), IN bank_amt VARCHAR(30), IN Transid VARCHAR(100),
    IN Vouchno VARCHAR(20), IN vctype VARCHAR(10), IN Descrip VARCHAR(500), IN yatraname VARCHAR(100), IN RefId VARCHAR(50))
BEGIN
    INSERT INTO BankingRecoData (Accno, Bankdate, EntryDate, drcr, status, Entryby, bank_amt, Transid, Vouchno, vctype,
        Descrip, yatraname, RefId)
    VALUES (Accno, Bankdate, EntryDate, drcr, status, Entryby, bank_amt, Transid, Vouchno, vctype,
        Descrip, yatraname, RefId);
END //

DELIMITER ;

-- Corporate booking: a corporate user's staff who travel on its account.
CREATE TABLE CorporateStaff (
    RecordID INT AUTO_INCREMENT PRIMARY KEY,
    Userid VARCHAR(100) NOT NULL,
    StaffName VARCHAR(200) NOT NULL,
    EmailID VARCHAR(200) NOT NULL DEFAULT '',
    Mobile VARCHAR(20) NOT NULL DEFAULT '',
    Designation VARCHAR(100) NOT NULL DEFAULT ''
);

DELIMITER //

-- The user's staff, or the one whose RecordID is given.
CREATE PROCEDURE GetCorpStaff(IN userid VARCHAR(100), IN recordid VARCHAR(20))
BEGIN
    SELECT c.RecordID, c.StaffName, c.EmailID, c.Mobile, c.Designation FROM CorporateStaff c
    WHERE c.Userid = userid AND (IFNULL(recordid, '') = '' OR c.RecordID = recordid) ORDER BY c.RecordID;
END //

DELIMITER ;

-- Job: PostDynamic's agent commission view (GetCom): an agent's airline commissions.
CREATE TABLE PTS_Agent_comm_per (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    userid VARCHAR(100) NOT NULL, Product VARCHAR(50) NULL, airlinecode VARCHAR(10) NULL, trip VARCHAR(50) NULL,
    startdate DATE NULL, enddate DATE NULL, commissiontype VARCHAR(20) NULL, basic DECIMAL(9,2) NULL, yq DECIMAL(9,2) NULL,
    com_flat DECIMAL(18,2) NULL, service_charge DECIMAL(18,2) NULL, sc_type VARCHAR(20) NULL, sc_basic DECIMAL(9,2) NULL,
    sc_yq DECIMAL(9,2) NULL, sc_flat DECIMAL(18,2) NULL, status VARCHAR(5) NULL
);

-- Job: lead search (SearchLead, SearchLead2) on the flight billing modules (292, 298), and AutoCall on 292 that
-- opens a flight by its 8-character bill number: the flight bills.
CREATE TABLE T_FLT_Header (
    FLT_HeaderPK INT AUTO_INCREMENT PRIMARY KEY,
    FLT_HeaderID VARCHAR(50) NOT NULL, BookingRefno VARCHAR(50) NULL, Bill_Date DATE NULL,
    bill_no VARCHAR(50) NULL, LtdBlivNo VARCHAR(50) NULL, PaxLastName VARCHAR(100) NOT NULL DEFAULT ''
);

-- Job: tagging a mail's vendor (UpdateMailTag, UpdateMailTagBulk) as a future vendor: the sender's domain kept
-- with the tag and company it maps to, for the mails that come from it later.
CREATE TABLE FutureSuppliers (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    company VARCHAR(200) NULL, msgnum VARCHAR(50) NULL, TYPE VARCHAR(100) NULL, entry_date DATETIME NOT NULL,
    entry_by VARCHAR(100) NOT NULL, DomainList VARCHAR(200) NOT NULL, FromMail VARCHAR(300) NULL
);

DELIMITER //

CREATE PROCEDURE InsertfutureSupplier(IN company VARCHAR(200), IN msgnum VARCHAR(50), IN TYPE VARCHAR(100), IN entry_date VARCHAR(30),
    IN entry_by VARCHAR(100), IN DomainList VARCHAR(200), IN FromMail VARCHAR(300))
BEGIN
    INSERT INTO FutureSuppliers (company, msgnum, TYPE, entry_date, entry_by, DomainList, FromMail)
    VALUES (company, msgnum, TYPE, entry_date, entry_by, DomainList, FromMail);
END //

DELIMITER ;

-- The flight bill fetch (PostDynamic 292): a booking's header, flights, passengers and fares, by
-- its header id. A flight booking's save (UpdateDynamicFieldsValuesNew): flights, passengers and
-- fares under the header's key (FLT_HeaderFK), a passenger under its header id (FLT_Header) with its key
-- FLT_PaxInfoPK, and each fare under its passenger (FLT_PaxInfoFK).
CREATE TABLE T_FLT_FlightInfo (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    FLT_HeaderID VARCHAR(50) NOT NULL DEFAULT '',
    FLT_HeaderFK INT NULL,
    AirlineCode VARCHAR(10) NOT NULL DEFAULT '',
    AirlineName VARCHAR(100) NOT NULL DEFAULT '',
    FlightNo VARCHAR(20) NOT NULL DEFAULT '',
    Sector VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE T_FLT_PaxInfo (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    FLT_PaxInfoPK INT AS (RecID) VIRTUAL,
    FLT_HeaderID VARCHAR(50) NOT NULL DEFAULT '',
    FLT_HeaderFK INT NULL,
    FLT_Header VARCHAR(50) NOT NULL DEFAULT '',
    PaxName VARCHAR(200) NOT NULL DEFAULT '',
    TicketNo VARCHAR(50) NOT NULL DEFAULT ''
);

CREATE TABLE T_FLT_FareInfo (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    FLT_HeaderID VARCHAR(50) NOT NULL DEFAULT '',
    FLT_HeaderFK INT NULL,
    FLT_PaxInfoFK INT NULL,
    BaseFare DECIMAL(18, 2) NOT NULL DEFAULT 0,
    Taxes DECIMAL(18, 2) NOT NULL DEFAULT 0,
    TotalFare DECIMAL(18, 2) NOT NULL DEFAULT 0
);

DELIMITER //

CREATE PROCEDURE GetBillingDataByEnq(IN Enquiryno VARCHAR(50))
BEGIN
    SELECT h.* FROM T_FLT_Header h WHERE h.FLT_HeaderID = Enquiryno;
    SELECT f.* FROM T_FLT_FlightInfo f WHERE f.FLT_HeaderID = Enquiryno ORDER BY f.RecID;
    SELECT p.* FROM T_FLT_PaxInfo p WHERE p.FLT_HeaderID = Enquiryno ORDER BY p.RecID;
    SELECT r.* FROM T_FLT_FareInfo r WHERE r.FLT_HeaderID = Enquiryno ORDER BY r.RecID;
END //

DELIMITER ;

-- Forex GST (PostDynamic 352/2377 Calforexgst): per band of the forex amount (mintrans to maxtrans),
-- the GST rate on the amount above the band's start, the fixed part and the least GST.
CREATE TABLE ForexGSTPer (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    mintrans DECIMAL(18,2) NOT NULL, maxtrans DECIMAL(18,2) NOT NULL, gstper DECIMAL(9,4) NOT NULL DEFAULT 0,
    Fixed DECIMAL(18,2) NOT NULL DEFAULT 0, Mingst DECIMAL(18,2) NOT NULL DEFAULT 0
);

-- Portal parties (PostDynamic 354/2074 SavePostDynamicData, saved to the table the button's fields name):
-- a party saved on the portal, by its user id, is added to, or updated in, the forex desk's parties
-- (PINKIAIRSERVICES.PARTY).
CREATE TABLE PortalParties (
    Userid VARCHAR(50) NOT NULL PRIMARY KEY, PartyName VARCHAR(200) NOT NULL DEFAULT '', Mobile VARCHAR(20) NULL,
    Email VARCHAR(200) NULL, PAN VARCHAR(20) NULL, GSTNo VARCHAR(20) NULL, Territory VARCHAR(50) NULL
);

DELIMITER //
CREATE PROCEDURE Add_UpdatePortalParty(IN Userid VARCHAR(50))
BEGIN
    INSERT INTO PINKIAIRSERVICES.PARTY (CODE, NAME, CS_TERITOR, CS_PAN_NO)
    SELECT p.Userid, p.PartyName, p.Territory, p.PAN FROM PortalParties p WHERE p.Userid = Userid
    ON DUPLICATE KEY UPDATE NAME = VALUES(NAME), CS_TERITOR = VALUES(CS_TERITOR), CS_PAN_NO = VALUES(CS_PAN_NO);
    SELECT c.CODE, c.NAME, c.CS_TERITOR FROM PINKIAIRSERVICES.PARTY c WHERE c.CODE = Userid;
END //
DELIMITER ;

-- Job: PostDynamic's supplier views: a supplier's products (309/2775, getvendorproducts) and an airline
-- vendor's commissions (309/2790, GetCommissions with the type TRAVELS).
CREATE TABLE supplierproducts (
    RecNumber INT AUTO_INCREMENT PRIMARY KEY,
    supid VARCHAR(50) NOT NULL, ProductName VARCHAR(200) NULL, Category VARCHAR(100) NULL
);

CREATE TABLE Vendor_AirLineCommission (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    VendorCode VARCHAR(50) NOT NULL, AirlineCode VARCHAR(10) NULL, StartDate DATE NULL, EndDate DATE NULL,
    BasicPer DECIMAL(9,2) NULL, YQPer DECIMAL(9,2) NULL, Flat DECIMAL(18,2) NULL, CommType VARCHAR(20) NULL,
    Journey VARCHAR(50) NULL, STATUS VARCHAR(5) NULL
);

-- Saving an agent's payment request (module 345): the request (saved by the screen under its pay_id), given
-- by GetPayID with, once its status is APPROVED, the request again as the approved entry to book; the staff's rights
-- (StaffAccessRights, type VOUCHER over a period) say whether the save books its voucher or leaves its bills pending.
-- The save's stored condition (Execcond, 345/2229) marks the request's section and colour.
CREATE TABLE Agent_Payment_Request (
    pay_id VARCHAR(50) NOT NULL PRIMARY KEY, userid VARCHAR(100) NULL, Deposit_date DATE NULL, dbname VARCHAR(100) NULL,
    vouchertype VARCHAR(10) NOT NULL DEFAULT '', Payment_mode VARCHAR(20) NULL, TransactionType VARCHAR(20) NULL,
    Voucherno VARCHAR(50) NOT NULL DEFAULT '', conVoucherno VARCHAR(50) NOT NULL DEFAULT '', diffcode VARCHAR(20) NOT NULL DEFAULT '',
    Amount DECIMAL(18,2) NULL, Remarks VARCHAR(500) NULL, BankCode VARCHAR(20) NULL, PartyCode VARCHAR(20) NULL,
    ref_no VARCHAR(100) NULL, Accountno VARCHAR(50) NULL, STATUS VARCHAR(20) NULL,
    SectionCode VARCHAR(20) NULL, colorcode VARCHAR(20) NULL, Colorname VARCHAR(20) NULL
);

CREATE TABLE StaffAccessRights (
    RecID INT AUTO_INCREMENT PRIMARY KEY, userid VARCHAR(100) NOT NULL, type VARCHAR(50) NOT NULL,
    startdate DATE NOT NULL, enddate DATE NOT NULL, status VARCHAR(5) NOT NULL DEFAULT 'Y'
);

DELIMITER //
CREATE PROCEDURE GetPayID(IN PayID VARCHAR(50), IN Userid VARCHAR(100))
BEGIN
    SELECT p.* FROM Agent_Payment_Request p WHERE p.pay_id = PayID;
    SELECT p.pay_id FROM Agent_Payment_Request p WHERE p.pay_id = PayID AND p.STATUS = 'APPROVED';
END //
DELIMITER ;
