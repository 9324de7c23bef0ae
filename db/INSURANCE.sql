-- INSURANCE (connection strings InsuranceCon, agentcon): staff sign-in, their sessions and devices.
-- Procedure parameters carry the names the C# passes; columns are always qualified by a table alias,
-- since in MariaDB a parameter would shadow a column of the same name.

CREATE TABLE staff (
    userid VARCHAR(100) NOT NULL PRIMARY KEY,
    password VARCHAR(200) NOT NULL,
    usertype VARCHAR(50) NOT NULL,
    Firstname VARCHAR(100) NOT NULL DEFAULT '',
    LastName VARCHAR(100) NOT NULL DEFAULT '',
    Mobile VARCHAR(20) NOT NULL DEFAULT '',
    EmailID VARCHAR(200) NOT NULL DEFAULT '',
    status VARCHAR(20) NOT NULL DEFAULT 'ACTIVE',
    viciuser VARCHAR(50) NOT NULL DEFAULT '',
    vicipass VARCHAR(50) NOT NULL DEFAULT '',
    phonelogin VARCHAR(50) NOT NULL DEFAULT '',
    phonepass VARCHAR(50) NOT NULL DEFAULT '',
    MaxSessions INT NOT NULL DEFAULT 1,
    Bgcolor VARCHAR(20) NOT NULL DEFAULT '',
    Bgimgurl VARCHAR(500) NOT NULL DEFAULT '',
    DeviceToken VARCHAR(500) NOT NULL DEFAULT ''
);

CREATE TABLE StaffFiles (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    userid VARCHAR(100) NOT NULL,
    FileType VARCHAR(50) NOT NULL,
    FileName VARCHAR(300) NOT NULL,
    FileLink VARCHAR(1000) NOT NULL,
    CreationDate DATETIME NOT NULL
);

CREATE TABLE LoginTokenLogs (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    userid VARCHAR(100) NOT NULL,
    token VARCHAR(500) NOT NULL,
    CreationDate DATETIME NOT NULL,
    ExpireDate DATETIME NOT NULL,
    IpAddress VARCHAR(100) NOT NULL DEFAULT '',
    Browser VARCHAR(100) NOT NULL DEFAULT '',
    BrowserVersion VARCHAR(50) NOT NULL DEFAULT '',
    OriginURL VARCHAR(500) NOT NULL DEFAULT '',
    PlaformUsed VARCHAR(100) NOT NULL DEFAULT '',
    IsMobile BOOLEAN NOT NULL DEFAULT 0,
    UserAgent VARCHAR(1000) NOT NULL DEFAULT '',
    Isactive BOOLEAN NOT NULL DEFAULT 1
);

DELIMITER //

CREATE PROCEDURE GetSTAFFloginInfoByUseridPass(IN Userid VARCHAR(100), IN Password VARCHAR(200))
BEGIN
    SELECT s.usertype, s.Firstname, s.LastName, s.Mobile
    FROM staff s
    WHERE s.userid = Userid AND s.password = Password AND s.status = 'ACTIVE';
END //

CREATE PROCEDURE Getstaffinfo(IN Userid VARCHAR(100))
BEGIN
    SELECT s.userid, s.usertype, s.Firstname, s.LastName, s.Mobile, s.EmailID,
           s.viciuser, s.vicipass, s.phonelogin, s.phonepass
    FROM staff s
    WHERE s.userid = Userid;
END //

-- Opens a session for a token. SessionID, when given, names an open session of the user to end
-- first. ErrorCode 0: signed in, with the open sessions; 1: the session to end is not the user's;
-- 2: the user already has as many open sessions as allowed, listed so that one can be ended.
CREATE PROCEDURE Get_SaveLoginLogs(IN Userid VARCHAR(100), IN Token VARCHAR(500), IN CreationDate VARCHAR(30),
    IN IpAddress VARCHAR(100), IN Browser VARCHAR(100), IN OriginURL VARCHAR(500), IN PlaformUsed VARCHAR(100),
    IN IsMobile BOOLEAN, IN ExpireDate VARCHAR(30), IN BrowserVersion VARCHAR(50), IN UserAgent VARCHAR(1000),
    IN SessionID VARCHAR(20))
main: BEGIN
    DECLARE openSessions INT;
    DECLARE allowed INT;
    IF IFNULL(SessionID, '') NOT IN ('', '0') THEN
        UPDATE LoginTokenLogs l SET l.Isactive = 0
        WHERE l.Recnumber = SessionID AND l.userid = Userid AND l.Isactive = 1;
        IF ROW_COUNT() = 0 THEN
            SELECT 1 AS ErrorCode, 'The session to end was not found.' AS Message;
            SELECT s.Bgcolor, s.Bgimgurl FROM staff s WHERE s.userid = Userid;
            LEAVE main;
        END IF;
    END IF;
    SELECT COUNT(*) INTO openSessions FROM LoginTokenLogs l
    WHERE l.userid = Userid AND l.Isactive = 1 AND l.ExpireDate > NOW();
    SELECT s.MaxSessions INTO allowed FROM staff s WHERE s.userid = Userid;
    IF openSessions >= allowed THEN
        SELECT 2 AS ErrorCode, 'The user is signed in on too many sessions. End one to sign in.' AS Message,
               l.Recnumber, l.Browser, l.BrowserVersion, l.ExpireDate, l.IpAddress, l.IsMobile, l.CreationDate,
               l.PlaformUsed, l.OriginURL, l.UserAgent
        FROM LoginTokenLogs l
        WHERE l.userid = Userid AND l.Isactive = 1 AND l.ExpireDate > NOW()
        ORDER BY l.Recnumber;
    ELSE
        INSERT INTO LoginTokenLogs (userid, token, CreationDate, ExpireDate, IpAddress, Browser, BrowserVersion,
            OriginURL, PlaformUsed, IsMobile, UserAgent, Isactive)
        VALUES (Userid, Token, CreationDate, ExpireDate, IFNULL(IpAddress, ''), IFNULL(Browser, ''),
            IFNULL(BrowserVersion, ''), IFNULL(OriginURL, ''), IFNULL(PlaformUsed, ''), IFNULL(IsMobile, 0),
            IFNULL(UserAgent, ''), 1);
        SELECT 0 AS ErrorCode, 'Success' AS Message,
               l.Recnumber, l.Browser, l.BrowserVersion, l.ExpireDate, l.IpAddress, l.IsMobile, l.CreationDate,
               l.PlaformUsed, l.OriginURL, l.UserAgent
        FROM LoginTokenLogs l
        WHERE l.userid = Userid AND l.Isactive = 1 AND l.ExpireDate > NOW()
        ORDER BY l.Recnumber;
    END IF;
    SELECT s.Bgcolor, s.Bgimgurl FROM staff s WHERE s.userid = Userid;
END //

CREATE PROCEDURE UpdateDeviceToken(IN Userid VARCHAR(100), IN DeviceToken VARCHAR(500))
BEGIN
    UPDATE staff s SET s.DeviceToken = IFNULL(DeviceToken, '') WHERE s.userid = Userid;
END //

CREATE PROCEDURE GetUserDetails(IN Userid VARCHAR(100))
BEGIN
    SELECT s.userid, s.usertype, s.Firstname, s.LastName, s.Mobile, s.EmailID, s.status,
           s.EmailID AS Email, s.viciuser, s.vicipass, s.phonelogin, s.phonepass,
           TIMESTAMPDIFF(YEAR, p.DateofBirth, CURDATE()) AS age, sup.Mobile AS Superiorphone, p.*
    FROM staff s
    LEFT JOIN StaffProfile p ON p.userid = s.userid
    LEFT JOIN staff sup ON sup.userid = p.SUPERIORID
    WHERE s.userid = Userid;
    SELECT f.FileType, f.FileType AS Type, f.FileName, f.FileLink, f.CreationDate
    FROM StaffFiles f
    WHERE f.userid = Userid
    ORDER BY f.Recnumber;
END //

DELIMITER ;

-- Agents (PAN check of agents, `updatepan`) and the PANs queued for that check (testtable.col1).
CREATE TABLE agent (
    agentid INT AUTO_INCREMENT PRIMARY KEY,
    fname VARCHAR(100) NOT NULL DEFAULT '',
    lname VARCHAR(100) NOT NULL DEFAULT '',
    panNo VARCHAR(20) NOT NULL DEFAULT '',
    PanStatus VARCHAR(50) NULL,
    PanFinYear VARCHAR(20) NULL,
    PanAlotDate DATE NULL,
    nameonpan VARCHAR(200) NULL,
    PanVerified BOOLEAN NOT NULL DEFAULT 0,
    status VARCHAR(20) NULL,
    usertype VARCHAR(20) NULL,
    reference_by VARCHAR(100) NULL,
    creationdate DATETIME NULL,
    lastupdatedate DATETIME NULL,
    ActiveDate DATE NULL
);

CREATE TABLE testtable (
    col1 VARCHAR(100) NOT NULL
);

-- Profile, home dashboard and lookup lists (GetUserProfile, GetDashBoard, GetMasterData, GetUserList,
-- GetCompanyList, GetDepartmentList, GetAutoAssignedstaff).
-- A staff member's profile beyond the sign-in columns; SUPERIORID names the senior they report to.
CREATE TABLE StaffProfile (
    userid VARCHAR(100) NOT NULL PRIMARY KEY,
    Title VARCHAR(20) NULL, Gender VARCHAR(20) NULL, DateofBirth DATE NULL,
    Address1 VARCHAR(300) NULL, Address2 VARCHAR(300) NULL, City VARCHAR(100) NULL, State VARCHAR(100) NULL,
    Country VARCHAR(100) NULL, Pincode VARCHAR(20) NULL, AlternateNumber VARCHAR(20) NULL, GuardianNumber VARCHAR(20) NULL,
    AadharNumber VARCHAR(20) NULL, Panno VARCHAR(20) NULL, NAME_ON_PAN VARCHAR(200) NULL, PanVerified VARCHAR(10) NULL,
    KycVerified VARCHAR(10) NULL, LicenseNumber VARCHAR(50) NULL, BankName VARCHAR(100) NULL,
    BankAccountNumber VARCHAR(50) NULL, NameonBankAccount VARCHAR(200) NULL, BankVerified VARCHAR(10) NULL,
    Gstname VARCHAR(200) NULL, GstNumber VARCHAR(20) NULL, GSTVerified VARCHAR(10) NULL, TradeName VARCHAR(200) NULL,
    Company VARCHAR(100) NULL, CompanyType VARCHAR(50) NULL, BranchName VARCHAR(100) NULL, Department VARCHAR(100) NULL,
    RoleName VARCHAR(100) NULL, SUPERIORID VARCHAR(100) NULL, EmailHostedon VARCHAR(100) NULL,
    EmailPassword VARCHAR(100) NULL, AldevexCode VARCHAR(50) NULL, MemberID VARCHAR(50) NULL, GroupName VARCHAR(100) NULL,
    CreditLimit DECIMAL(12,2) NULL, Balance DECIMAL(12,2) NULL, AvailableLimit DECIMAL(12,2) NULL, WalletBal DECIMAL(12,2) NULL,
    Basic DECIMAL(12,2) NULL, HRA DECIMAL(12,2) NULL, Conv DECIMAL(12,2) NULL, Bonus DECIMAL(12,2) NULL,
    Gross DECIMAL(12,2) NULL, bonusapply VARCHAR(10) NULL, payrolltype VARCHAR(50) NULL, Salarytype VARCHAR(50) NULL,
    Weekday VARCHAR(20) NULL, WeekDays VARCHAR(20) NULL, Weeklyoff VARCHAR(20) NULL, Fortnightoff VARCHAR(20) NULL,
    Monthlyoff VARCHAR(20) NULL, DailyJobHours VARCHAR(10) NULL, TotalCL INT NULL, TotalEL INT NULL, BalanceLeaves INT NULL,
    MediclaimPolicyNo VARCHAR(50) NULL, PolicyType VARCHAR(50) NULL, Noofperson VARCHAR(10) NULL,
    Suminsured VARCHAR(20) NULL, CompanyName VARCHAR(100) NULL, ValidFrom DATE NULL, ValidTo DATE NULL,
    TrainingStdate DATE NULL, TrainingEnddate DATE NULL, ExamDate DATE NULL, ActivationDate DATE NULL
);

-- Master dropdown lists by request type, and the dashboard's categories (products).
CREATE TABLE MasterData (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    ReqType VARCHAR(50) NOT NULL,
    mastertext VARCHAR(200) NOT NULL,
    mastervalue VARCHAR(200) NOT NULL
);

CREATE TABLE products (
    ProductID INT AUTO_INCREMENT PRIMARY KEY,
    ProductName VARCHAR(100) NOT NULL DEFAULT '',
    APIDashBoardCategory VARCHAR(50) NULL,
    APIDashBoardCategorySeq INT NULL,
    company_name VARCHAR(200) NOT NULL DEFAULT '',
    aldevex_name VARCHAR(100) NOT NULL DEFAULT ''
);

-- What the dashboard's boxes count.
CREATE TABLE ip_Log_Report (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    recordno INT NOT NULL,
    remarks VARCHAR(200) NOT NULL DEFAULT '',
    entrydate DATETIME NOT NULL
);

CREATE TABLE agent_query (
    query_id INT AUTO_INCREMENT PRIMARY KEY,
    staff_id VARCHAR(100) NOT NULL DEFAULT '',
    status VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE amc (
    amc_id INT AUTO_INCREMENT PRIMARY KEY,
    enddate DATE NOT NULL
);

CREATE TABLE reminder_details (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    entry_by VARCHAR(100) NOT NULL DEFAULT '',
    reminder_date DATE NOT NULL,
    status VARCHAR(20) NULL
);

CREATE TABLE policy_record_manual (
    recordno INT AUTO_INCREMENT PRIMARY KEY,
    verify_by VARCHAR(100) NOT NULL DEFAULT '',
    status VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE insurance_vendor_business (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    status VARCHAR(20) NULL
);

CREATE TABLE bank_info (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    bank_name VARCHAR(100) NOT NULL,
    acc_no VARCHAR(50) NOT NULL,
    status VARCHAR(20) NOT NULL DEFAULT 'ACTIVE'
);

DELIMITER //

-- The staff who report to the user, as one comma list (no row when there are none).
CREATE PROCEDURE GetStaffList(IN userid VARCHAR(100))
BEGIN
    SELECT GROUP_CONCAT(p.userid ORDER BY p.userid) AS Users
    FROM StaffProfile p
    WHERE p.SUPERIORID = userid
    GROUP BY p.SUPERIORID;
END //

-- The user and the staff who report to them: userid|first name|last name|department|company, comma-separated.
CREATE PROCEDURE GetStaffListAPI(IN userid VARCHAR(100))
BEGIN
    SELECT GROUP_CONCAT(CONCAT_WS('|', s.userid, s.Firstname, s.LastName, IFNULL(p.Department, ''), IFNULL(p.Company, ''))
                        ORDER BY s.userid SEPARATOR ',') AS users
    FROM staff s
    LEFT JOIN StaffProfile p ON p.userid = s.userid
    WHERE s.userid = userid OR p.SUPERIORID = userid;
END //

-- A new lead of the type goes to the user's active junior with the fewest leads of that type.
CREATE PROCEDURE GetAssignedStaff(IN Userid VARCHAR(100), IN LeadType VARCHAR(50))
BEGIN
    SELECT p.userid AS Userid
    FROM StaffProfile p
    JOIN staff s ON s.userid = p.userid AND s.status = 'ACTIVE'
    WHERE p.SUPERIORID = Userid
    ORDER BY (SELECT COUNT(*) FROM OUTBOUNDCALLS.call_data c WHERE c.caller_id = p.userid AND c.lead_type = LeadType), p.userid
    LIMIT 1;
END //

CREATE PROCEDURE GetMasterDataCommonForAPI(IN Userid VARCHAR(100), IN ReqType VARCHAR(50))
BEGIN
    SELECT m.mastertext, m.mastervalue
    FROM MasterData m
    WHERE m.ReqType = ReqType
    ORDER BY m.Recnumber;
END //

DELIMITER ;

-- Company balances, financial stats, party and vendor ledgers (issue 17): the companies, whose
-- ledgers are the Aldevex databases named by AldevexName (see db/Aldevex.sql), the staff who see
-- each one, and the companies' bank accounts and credit cards with their approval and statement
-- figures and the ledger head (AldevexCode) that books them.
CREATE TABLE Companies (
    Company VARCHAR(200) NOT NULL PRIMARY KEY,
    AldevexName VARCHAR(100) NOT NULL,
    PrevYearDataView INT NOT NULL DEFAULT 1
);

CREATE TABLE CompanyStaff (
    Company VARCHAR(200) NOT NULL,
    Userid VARCHAR(100) NOT NULL,
    PRIMARY KEY (Company, Userid)
);

CREATE TABLE BankAccounts (
    AccountNumber VARCHAR(50) NOT NULL PRIMARY KEY,
    Company VARCHAR(200) NOT NULL,
    InputType VARCHAR(10) NOT NULL,
    Bank VARCHAR(100) NOT NULL DEFAULT '',
    Holder VARCHAR(100) NOT NULL DEFAULT '',
    CardLimit DECIMAL(18,2) NULL,
    AldevexName VARCHAR(100) NOT NULL,
    AldevexCode VARCHAR(20) NOT NULL,
    ApAmount DECIMAL(18,2) NOT NULL DEFAULT 0,
    ApPeriod VARCHAR(50) NOT NULL DEFAULT '',
    StatementAmount DECIMAL(18,2) NOT NULL DEFAULT 0,
    StatementPeriod VARCHAR(50) NOT NULL DEFAULT '',
    UpdateDate DATETIME NULL,
    APPID VARCHAR(50) NOT NULL DEFAULT ''
);

-- Statement lines of the bank accounts and cards (GetTransactionsList).
CREATE TABLE BankTransactions (
    Recno INT AUTO_INCREMENT PRIMARY KEY,
    AccountNumber VARCHAR(50) NOT NULL,
    TransDate DATE NOT NULL,
    Description VARCHAR(500) NOT NULL DEFAULT '',
    DrCr VARCHAR(2) NOT NULL DEFAULT '',
    Amount DECIMAL(18,2) NOT NULL DEFAULT 0
);

DELIMITER //

-- All companies when Userid is empty, else the companies the user sees.
CREATE PROCEDURE CompaniesList(IN Userid VARCHAR(100))
BEGIN
    SELECT c.Company, c.AldevexName
    FROM Companies c
    WHERE IFNULL(Userid, '') = ''
       OR EXISTS (SELECT 1 FROM CompanyStaff s WHERE s.Company = c.Company AND s.Userid = Userid)
    ORDER BY c.Company;
END //

-- The ledger database prefix of a company the user sees, and how many years its year-wise view shows.
CREATE PROCEDURE GetYatraname(IN CompanyName VARCHAR(200), IN Userid VARCHAR(100), IN Type VARCHAR(20))
BEGIN
    SELECT c.AldevexName AS Aldevex, c.PrevYearDataView
    FROM Companies c
    JOIN CompanyStaff s ON s.Company = c.Company AND s.Userid = Userid
    WHERE c.Company = CompanyName;
END //

-- A company's cards (InputType CC) or bank accounts (BANK).
CREATE PROCEDURE GetBank_CCNumbers(IN InputType VARCHAR(10), IN Value VARCHAR(200))
BEGIN
    SELECT b.Bank, b.Holder, b.AccountNumber, b.CardLimit AS `Limit`
    FROM BankAccounts b
    WHERE b.InputType = InputType AND b.Company = Value
    ORDER BY b.AccountNumber;
END //

CREATE PROCEDURE GetBalances(IN InputType VARCHAR(10), IN Value VARCHAR(50))
BEGIN
    SELECT b.AldevexName, b.AldevexCode, b.ApAmount, b.ApPeriod, b.StatementAmount, b.StatementPeriod,
           b.UpdateDate, b.APPID
    FROM BankAccounts b
    WHERE b.InputType = InputType AND b.AccountNumber = Value;
END //

-- The ledger balance of a bank head (BANK) or a card's vendor (CC) up to PeriodTo in the year
-- database AldevexName (prefix + year): its opening, then the sum of its vouchers.
CREATE PROCEDURE GetAldevexBalance(IN InputType VARCHAR(10), IN AldevexCode VARCHAR(20), IN AldevexName VARCHAR(100),
    IN PeriodTo VARCHAR(30))
BEGIN
    SET @code = AldevexCode, @upto = PeriodTo;
    IF InputType = 'CC' THEN
        SET @opening = CONCAT('SELECT v.VN_OB_', RIGHT(AldevexName, 4), ' AS Opening FROM `',
            LEFT(AldevexName, CHAR_LENGTH(AldevexName) - 4), '`.VENDOR v WHERE v.VN_VEN_COD = ?');
        SET @ledger = CONCAT('SELECT SUM(v.VC_AMOUNT) AS LedgerBal FROM `', AldevexName,
            '`.Voucher v WHERE v.VC_SUB_LED = ? AND v.VC_CODE = ''250010'' AND v.VC_VOUCHDT <= ?');
    ELSE
        SET @opening = CONCAT('SELECT g.GL_OB_BAL AS Opening FROM `', AldevexName,
            '`.GLMST g WHERE CONCAT(g.GL_MAIN, g.GL_SUBHEAD, g.GL_MINOR) = ?');
        SET @ledger = CONCAT('SELECT SUM(v.VC_AMOUNT) AS LedgerBal FROM `', AldevexName,
            '`.Voucher v WHERE v.VC_CODE = ? AND v.VC_VOUCHDT <= ?');
    END IF;
    PREPARE opening FROM @opening;
    EXECUTE opening USING @code;
    DEALLOCATE PREPARE opening;
    PREPARE ledger FROM @ledger;
    EXECUTE ledger USING @code, @upto;
    DEALLOCATE PREPARE ledger;
END //

CREATE PROCEDURE GetTransactionsList(IN Value VARCHAR(50), IN InputType VARCHAR(20))
BEGIN
    SELECT t.TransDate, t.Description, t.DrCr, t.Amount
    FROM BankTransactions t
    WHERE t.AccountNumber = Value
    ORDER BY t.TransDate, t.Recno;
END //

DELIMITER ;

-- Payment approvals, compliance calendar, notifications and the approval condition run (testcond):
-- approvals, their attachments and the group companies (with their ledger, aldevex_name) that they
-- are paid on account of; the approvals to notify; the calendar's session check.
-- Status runs Pending -> Verified -> Approved, or Rejected; an open approval is neither of the last two.
CREATE TABLE approvals (
    app_id INT AUTO_INCREMENT PRIMARY KEY,
    payment_type VARCHAR(100) NOT NULL DEFAULT '',
    paymentfor VARCHAR(100) NOT NULL DEFAULT '',
    amount DECIMAL(18,2) NOT NULL DEFAULT 0,
    due_date DATE NOT NULL,
    company VARCHAR(200) NOT NULL DEFAULT '',
    remarks VARCHAR(500) NULL,
    status VARCHAR(30) NOT NULL DEFAULT 'Pending',
    admin_comment VARCHAR(500) NULL,
    verifier VARCHAR(100) NULL,
    verifier_comment VARCHAR(500) NULL,
    account_of VARCHAR(200) NOT NULL DEFAULT '',
    person_id VARCHAR(100) NULL,
    person_comments VARCHAR(500) NULL,
    period_frm DATE NULL,
    period_to DATE NULL,
    sub_drpdwn VARCHAR(100) NULL,
    label1 VARCHAR(100) NULL,
    label2 VARCHAR(100) NULL,
    label3 VARCHAR(100) NULL,
    amount_paid DECIMAL(18,2) NOT NULL DEFAULT 0,
    credit_point VARCHAR(100) NULL,
    close_point VARCHAR(100) NULL,
    gst_input VARCHAR(50) NULL,
    CGST VARCHAR(50) NULL,
    SGST VARCHAR(50) NULL,
    IGST VARCHAR(50) NULL,
    Bank_chg_apply VARCHAR(50) NULL,
    Bank_charges VARCHAR(50) NULL,
    Month_chg_apply VARCHAR(50) NULL,
    Monthly_charges VARCHAR(50) NULL,
    gst_frm VARCHAR(50) NULL,
    gst_to VARCHAR(50) NULL,
    billno VARCHAR(100) NULL,
    billdate VARCHAR(50) NULL,
    vengstnumber VARCHAR(50) NULL,
    yatravouchno VARCHAR(100) NULL,
    gst_verify VARCHAR(50) NULL,
    gst_verify_by VARCHAR(100) NULL,
    gst_verify_date VARCHAR(50) NULL,
    gst_on VARCHAR(50) NULL,
    yatravouchertype VARCHAR(50) NULL,
    gst_verifier_comments VARCHAR(500) NULL,
    gst_rate VARCHAR(50) NULL,
    report_type VARCHAR(100) NULL,
    bill_amount VARCHAR(50) NULL,
    reco_type VARCHAR(100) NULL,
    aldevex_bal VARCHAR(50) NULL,
    gtnumber VARCHAR(100) NULL,
    JURVouchersApply VARCHAR(50) NULL,
    AldevexCode VARCHAR(100) NULL,
    telephoneexpense VARCHAR(50) NULL,
    CCPass VARCHAR(100) NULL,
    FilePeriodFrom VARCHAR(50) NULL,
    FilePeriodTo VARCHAR(50) NULL,
    SectionCode VARCHAR(50) NULL,
    colorcode VARCHAR(20) NULL,
    Colorname VARCHAR(50) NULL,
    checker VARCHAR(100) NULL
);

CREATE TABLE ApprovalFiles (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    app_id INT NOT NULL,
    FileName VARCHAR(300) NOT NULL,
    FileLink VARCHAR(1000) NOT NULL,
    UploadDate DATETIME NOT NULL
);

DELIMITER //

-- STATUS: the open approvals due by EndDate, by status; ALL: every approval, by status.
CREATE PROCEDURE GetApprovalsDashboardData(IN UserID VARCHAR(100), IN EndDate DATE, IN Type VARCHAR(20), IN SearchKey VARCHAR(200))
BEGIN
    SELECT a.status, COUNT(*) AS CNT
    FROM approvals a
    WHERE (Type <> 'STATUS' OR (a.status NOT IN ('Approved', 'Rejected') AND a.due_date <= EndDate))
      AND (IFNULL(SearchKey, '') = '' OR CONCAT_WS(' ', a.app_id, a.company, a.account_of, a.remarks) LIKE CONCAT('%', SearchKey, '%'))
    GROUP BY a.status
    ORDER BY a.status;
END //

CREATE PROCEDURE GetApprovalsCompany(IN UserID VARCHAR(100), IN EndDate DATE, IN Status VARCHAR(30))
BEGIN
    SELECT a.company AS COMPANY, COUNT(*) AS cnt
    FROM approvals a
    WHERE a.status = Status
    GROUP BY a.company
    ORDER BY a.company;
END //

-- Financial years start in April. Status and Company 'ALL' take every approval.
CREATE PROCEDURE GetApprovalsDetails(IN UserID VARCHAR(100), IN EndDate DATE, IN Status VARCHAR(30), IN Company VARCHAR(200), IN SearchKey VARCHAR(200))
BEGIN
    DROP TEMPORARY TABLE IF EXISTS chosen;
    CREATE TEMPORARY TABLE chosen AS
    SELECT CAST(YEAR(a.due_date) - (MONTH(a.due_date) < 4) AS CHAR) AS FinancialYear,
           a.payment_type, a.paymentfor, a.sub_drpdwn, a.label1
    FROM approvals a
    WHERE (IFNULL(Status, 'ALL') = 'ALL' OR a.status = Status)
      AND (IFNULL(Company, 'ALL') = 'ALL' OR a.company = Company)
      AND (IFNULL(SearchKey, '') = '' OR CONCAT_WS(' ', a.app_id, a.company, a.account_of, a.remarks) LIKE CONCAT('%', SearchKey, '%'));
    SELECT c.FinancialYear, c.payment_type, c.paymentfor, c.sub_drpdwn, c.label1 FROM chosen c;
    SELECT c.FinancialYear, COUNT(*) AS cnt FROM chosen c GROUP BY c.FinancialYear ORDER BY c.FinancialYear;
    DROP TEMPORARY TABLE chosen;
END //

-- One cell of the breakdown: the year's approvals of a sub-head, payment-for and sub-type.
CREATE PROCEDURE GetApprovalRecords(IN UserID VARCHAR(100), IN EndDate DATE, IN Status VARCHAR(30), IN Company VARCHAR(200),
    IN Year VARCHAR(10), IN Subhead VARCHAR(100), IN PaymentFor VARCHAR(100), IN finstdate DATE, IN finenddate DATE,
    IN Value1 VARCHAR(100), IN SearchKey VARCHAR(200))
BEGIN
    SELECT a.*
    FROM approvals a
    WHERE a.due_date BETWEEN finstdate AND finenddate
      AND (IFNULL(Status, 'ALL') = 'ALL' OR a.status = Status)
      AND (IFNULL(Company, 'ALL') = 'ALL' OR a.company = Company)
      AND (IFNULL(Subhead, '') = '' OR a.payment_type = Subhead)
      AND (IFNULL(PaymentFor, '') = '' OR a.paymentfor = PaymentFor)
      AND (IFNULL(Value1, '') = '' OR a.sub_drpdwn = Value1)
      AND (IFNULL(SearchKey, '') = '' OR CONCAT_WS(' ', a.app_id, a.company, a.account_of, a.remarks) LIKE CONCAT('%', SearchKey, '%'))
    ORDER BY a.due_date, a.app_id;
END //

CREATE PROCEDURE GetAttachmentsofrecords(IN Userid VARCHAR(100), IN RecordNo VARCHAR(20))
BEGIN
    SELECT f.Recnumber, f.app_id, f.FileName, f.FileLink, f.UploadDate
    FROM ApprovalFiles f
    WHERE f.app_id = RecordNo
    ORDER BY f.Recnumber;
END //

-- The ledger (Aldevex) of a group company.
-- APPROVAL: the approvals on account of the ledger's companies whose id, bill number or payee is
-- the value, then their files.
CREATE PROCEDURE GetSearchData(IN Userid VARCHAR(100), IN Aldevex VARCHAR(100), IN InputType VARCHAR(50), IN Value VARCHAR(200))
BEGIN
    IF UPPER(InputType) = 'APPROVAL' THEN
        DROP TEMPORARY TABLE IF EXISTS found;
        CREATE TEMPORARY TABLE found AS
        SELECT a.* FROM approvals a JOIN Products p ON p.company_name = a.account_of
        WHERE p.aldevex_name = Aldevex AND (CAST(a.app_id AS CHAR) = Value OR a.billno = Value OR a.company LIKE CONCAT('%', Value, '%'));
        SELECT f.* FROM found f ORDER BY f.app_id;
        SELECT af.Recnumber, af.app_id, af.FileName, af.FileLink, af.UploadDate
        FROM ApprovalFiles af JOIN found f ON f.app_id = af.app_id
        ORDER BY af.Recnumber;
        DROP TEMPORARY TABLE found;
    END IF;
END //

-- ErrorCode 0 while the token is an open, unexpired session of the user; 1 otherwise.
CREATE PROCEDURE checksession(IN Userid VARCHAR(100), IN token VARCHAR(500))
BEGIN
    SELECT IF(EXISTS(SELECT 1 FROM LoginTokenLogs l WHERE l.userid = Userid AND l.token = token
        AND l.Isactive = 1 AND l.ExpireDate > NOW()), 0, 1) AS ErrorCode;
END //

-- The open approvals due by today, per payee (0 once none is left open).
CREATE PROCEDURE CalcNotification(IN Today DATE)
BEGIN
    SELECT 'Approvals Pending' AS NotificationType, a.company AS Category,
           SUM(a.status NOT IN ('Approved', 'Rejected') AND a.due_date <= Today) AS cnt
    FROM approvals a
    GROUP BY a.company;
END //

DELIMITER ;
