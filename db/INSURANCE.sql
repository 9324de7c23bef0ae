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
    DeviceToken VARCHAR(500) NOT NULL DEFAULT '',
    ProfileImgURL VARCHAR(500) NOT NULL DEFAULT '',
    ProfileStatus VARCHAR(500) NOT NULL DEFAULT '',
    StatusUpdateDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    nameonbank VARCHAR(200) NOT NULL DEFAULT '', basic DECIMAL(18,2) NOT NULL DEFAULT 0, hra DECIMAL(18,2) NOT NULL DEFAULT 0,
    conv DECIMAL(18,2) NOT NULL DEFAULT 0, gross DECIMAL(18,2) NOT NULL DEFAULT 0, accountno VARCHAR(50) NOT NULL DEFAULT '',
    bankname VARCHAR(100) NOT NULL DEFAULT '', branchname VARCHAR(100) NOT NULL DEFAULT '', ifsccode VARCHAR(20) NOT NULL DEFAULT '',
    Salarytype VARCHAR(20) NOT NULL DEFAULT '', Weeklyoff VARCHAR(20) NOT NULL DEFAULT '', Fortnightoff VARCHAR(20) NOT NULL DEFAULT '',
    Monthlyoff VARCHAR(20) NOT NULL DEFAULT '', Weekday VARCHAR(20) NOT NULL DEFAULT '', company VARCHAR(200) NOT NULL DEFAULT '',
    TotalCL DECIMAL(6,1) NOT NULL DEFAULT 0, BalanceLeaves DECIMAL(6,1) NOT NULL DEFAULT 0, EmpPFShare DECIMAL(6,2) NOT NULL DEFAULT 0,
    StaffPfShare DECIMAL(6,2) NOT NULL DEFAULT 0, ESIShare DECIMAL(6,2) NOT NULL DEFAULT 0,
    OTP VARCHAR(10) NULL, OTPTime DATETIME NULL, TrainingToken VARCHAR(50) NULL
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
    ActiveDate DATE NULL,
    Userid VARCHAR(100) NULL,
    AuthToken VARCHAR(500) NULL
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
    aldevex_name VARCHAR(100) NOT NULL DEFAULT '',
    Gstnumber VARCHAR(15) NULL,
    GstPanelID VARCHAR(100) NULL
);

-- What the dashboard's boxes count.
CREATE TABLE ip_Log_Report (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    recordno INT NOT NULL,
    remarks VARCHAR(200) NOT NULL DEFAULT '',
    entrydate DATETIME NOT NULL,
    userid VARCHAR(100) NOT NULL DEFAULT ''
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
    status VARCHAR(20) NULL,
    remind_id VARCHAR(30) NULL,
    company VARCHAR(200) NULL,
    Task_date DATE NULL,
    Details TEXT NULL,
    Entry_date DATETIME NULL,
    Reminder_Type VARCHAR(20) NULL,
    Rem_Time VARCHAR(10) NULL,
    Freq VARCHAR(10) NULL,
    Subject VARCHAR(500) NULL,
    TaskFor VARCHAR(200) NULL,
    remindercount VARCHAR(10) NULL,
    dailyfreq VARCHAR(10) NULL,
    Comments TEXT NULL,
    stopdate DATE NULL,
    Referid VARCHAR(30) NULL,
    Leadid VARCHAR(30) NULL,
    SendFrom VARCHAR(200) NULL,
    EntryType VARCHAR(20) NULL,
    InputType VARCHAR(20) NULL
);

CREATE TABLE policy_record_manual (
    recordno INT AUTO_INCREMENT PRIMARY KEY,
    verify_by VARCHAR(100) NOT NULL DEFAULT '',
    status VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE insurance_vendor_business (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    status VARCHAR(20) NULL,
    Business_ID VARCHAR(50) NULL, company_name VARCHAR(200) NULL, branch VARCHAR(50) NULL, st_date DATE NULL,
    basic DECIMAL(18,2) NULL, tp DECIMAL(18,2) NULL, tax DECIMAL(18,2) NULL, Type VARCHAR(50) NULL, com_amt DECIMAL(18,2) NULL,
    TDS_per DECIMAL(9,2) NULL, tds_amt DECIMAL(18,2) NULL, net_com_amt DECIMAL(18,2) NULL, gst_per DECIMAL(9,2) NULL,
    Gst_Amt DECIMAL(18,2) NULL, Total_Com DECIMAL(18,2) NULL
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

-- Company balances, financial stats, party and vendor ledgers: the companies, whose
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
-- app_id is AP + year + month + a running number (AP2026165054), given on insert (see the end of this file).
CREATE TABLE approvals (
    app_id VARCHAR(30) NOT NULL PRIMARY KEY,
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
    checker VARCHAR(100) NULL,
    fname VARCHAR(100) NOT NULL DEFAULT '',
    subtype VARCHAR(2) NULL,
    SecondHeadType VARCHAR(50) NULL,
    SecondAldevexCode VARCHAR(100) NULL
);

CREATE TABLE ApprovalFiles (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    app_id VARCHAR(30) NOT NULL,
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

-- An open status counts the approvals due by EndDate, as the dashboard's STATUS counts do.
CREATE PROCEDURE GetApprovalsCompany(IN UserID VARCHAR(100), IN EndDate DATE, IN Status VARCHAR(30))
BEGIN
    SELECT a.company AS COMPANY, COUNT(*) AS cnt
    FROM approvals a
    WHERE a.status = Status AND (a.status IN ('Approved', 'Rejected') OR a.due_date <= EndDate)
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

-- Chat app (api/Signup, api/Chat/*): sign-ups waiting for their OTP, the profile screen's fields, each
-- user's chats (with a user, ProfID, or a group, GroupID) holding that user's copy of each message, groups
-- and their members, blocked contacts, synced phone-book contacts and bug reports.
CREATE TABLE ChatSignups (
    EmailID VARCHAR(100) NOT NULL PRIMARY KEY,
    Firstname VARCHAR(100) NOT NULL,
    LastName VARCHAR(100) NOT NULL,
    Phone VARCHAR(20) NOT NULL,
    Pass VARCHAR(200) NOT NULL,
    OTP VARCHAR(10) NOT NULL,
    OTPTime DATETIME NOT NULL
);

-- colname names the staff column that holds the field's value.
CREATE TABLE MobileProfileFields (
    Fieldid INT AUTO_INCREMENT PRIMARY KEY,
    GroupName VARCHAR(100) NOT NULL,
    Nestedtab VARCHAR(100) NOT NULL,
    colname VARCHAR(100) NOT NULL,
    Fieldname VARCHAR(100) NOT NULL,
    FieldType VARCHAR(20) NOT NULL
);

CREATE TABLE ChatLists (
    ChatListID INT AUTO_INCREMENT PRIMARY KEY,
    Userid VARCHAR(100) NOT NULL,
    IsGroup BOOLEAN NOT NULL,
    ProfID VARCHAR(100) NULL,
    GroupID INT NULL,
    CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE ChatMessages (
    ChatID INT AUTO_INCREMENT PRIMARY KEY,
    ChatListID INT NOT NULL,
    SenderID VARCHAR(100) NOT NULL,
    RecID VARCHAR(100) NOT NULL,
    MessageType VARCHAR(20) NOT NULL,
    Caption VARCHAR(1000) NOT NULL DEFAULT '',
    TextMessage TEXT NOT NULL,
    FileBasestring LONGBLOB NULL,
    ChatTime DATETIME NOT NULL,
    IsRead BOOLEAN NOT NULL DEFAULT 0,
    IsStarred BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE ChatGroups (
    GroupID INT AUTO_INCREMENT PRIMARY KEY,
    GroupName VARCHAR(200) NOT NULL,
    GroupImage VARCHAR(1000) NOT NULL DEFAULT '',
    GroupDescription VARCHAR(1000) NOT NULL DEFAULT '',
    CreatedBy VARCHAR(100) NOT NULL,
    CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE ChatGroupMembers (
    GroupID INT NOT NULL,
    MemberID VARCHAR(100) NOT NULL,
    IsAdmin BOOLEAN NOT NULL DEFAULT 0,
    PRIMARY KEY (GroupID, MemberID)
);

-- Userid has blocked MemberID.
CREATE TABLE ChatBlocks (
    Userid VARCHAR(100) NOT NULL,
    MemberID VARCHAR(100) NOT NULL,
    PRIMARY KEY (Userid, MemberID)
);

CREATE TABLE ChatContacts (
    Userid VARCHAR(100) NOT NULL,
    Mobile VARCHAR(20) NOT NULL,
    Name VARCHAR(200) NOT NULL,
    PRIMARY KEY (Userid, Mobile)
);

CREATE TABLE ChatBugReports (
    ReportID INT AUTO_INCREMENT PRIMARY KEY,
    Userid VARCHAR(100) NOT NULL,
    Name VARCHAR(200) NOT NULL,
    EmailID VARCHAR(200) NOT NULL,
    Remarks TEXT NOT NULL,
    ReportedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- IsVerify 0 keeps the sign-up with its OTP; IsVerify 1 with that OTP makes the staff row (an EXECUTIVE).
CREATE PROCEDURE SignUp(IN Firstname VARCHAR(100), IN LastName VARCHAR(100), IN EmailID VARCHAR(100),
    IN Phone VARCHAR(20), IN Pass VARCHAR(200), IN OTP VARCHAR(10), IN OTPTime VARCHAR(30), IN IsVerify BOOLEAN)
BEGIN
    IF EXISTS (SELECT 1 FROM staff s WHERE s.userid = EmailID) THEN
        SELECT 1 AS ErrorCode, 'User Already Exist' AS Resp;
    ELSEIF IsVerify THEN
        INSERT INTO staff (userid, password, usertype, Firstname, LastName, Mobile, EmailID)
        SELECT p.EmailID, p.Pass, 'EXECUTIVE', p.Firstname, p.LastName, p.Phone, p.EmailID
        FROM ChatSignups p WHERE p.EmailID = EmailID AND p.OTP = OTP;
        IF ROW_COUNT() > 0 THEN
            DELETE p FROM ChatSignups p WHERE p.EmailID = EmailID;
            SELECT 0 AS ErrorCode, 'OTP Verified' AS Resp;
        ELSE
            SELECT 1 AS ErrorCode, 'Invalid OTP' AS Resp;
        END IF;
    ELSE
        REPLACE INTO ChatSignups (EmailID, Firstname, LastName, Phone, Pass, OTP, OTPTime)
        VALUES (EmailID, Firstname, LastName, Phone, Pass, OTP, OTPTime);
        SELECT 0 AS ErrorCode, 'OTP Sent' AS Resp;
    END IF;
END //

CREATE PROCEDURE mobileprofiledata(IN UserID VARCHAR(100))
BEGIN
    SELECT f.Fieldid, f.GroupName, f.Nestedtab AS nestedtab, f.colname, f.Fieldname, f.FieldType
    FROM MobileProfileFields f ORDER BY f.Fieldid;
    SELECT s.*, s.ProfileImgURL AS profimgurl FROM staff s WHERE s.userid = UserID;
    SELECT f.GroupName FROM MobileProfileFields f GROUP BY f.GroupName ORDER BY MIN(f.Fieldid);
    SELECT f.GroupName, f.Nestedtab FROM MobileProfileFields f GROUP BY f.GroupName, f.Nestedtab ORDER BY MIN(f.Fieldid);
END //

-- The user's chat with a user (ProfID) or a group (GroupID), made when missing.
CREATE PROCEDURE ChatListFor(IN Userid VARCHAR(100), IN ProfID VARCHAR(100), IN GroupID INT, OUT ListID INT)
BEGIN
    SELECT MIN(l.ChatListID) INTO ListID FROM ChatLists l
    WHERE l.Userid = Userid AND l.ProfID <=> ProfID AND l.GroupID <=> GroupID;
    IF ListID IS NULL THEN
        INSERT INTO ChatLists (Userid, IsGroup, ProfID, GroupID) VALUES (Userid, GroupID IS NOT NULL, ProfID, GroupID);
        SET ListID = LAST_INSERT_ID();
    END IF;
END //

CREATE PROCEDURE getmembers(IN Recid VARCHAR(100), IN Senderid VARCHAR(100))
BEGIN
    SELECT m.MemberID AS Userid FROM ChatGroupMembers m
    WHERE CAST(m.GroupID AS CHAR) = Recid
      AND EXISTS (SELECT 1 FROM ChatGroupMembers x WHERE x.GroupID = m.GroupID AND x.MemberID = Senderid)
    ORDER BY m.MemberID;
END //

-- A message to a user goes into the sender's and the receiver's chats, unless the receiver has blocked the
-- sender (then nothing is saved and no row comes back); a group message goes into member RecID's chat of the group.
CREATE PROCEDURE SaveChatMessage(IN ChatID VARCHAR(50), IN SenderID VARCHAR(100), IN RecID VARCHAR(100),
    IN MessageType VARCHAR(20), IN Caption VARCHAR(1000), IN TextMessage TEXT, IN FileBasestring LONGBLOB,
    IN IsGroup BOOLEAN, IN GroupID VARCHAR(20))
BEGIN
    DECLARE listID INT;
    DECLARE savedID INT;
    IF IsGroup THEN
        CALL ChatListFor(RecID, NULL, GroupID, listID);
        INSERT INTO ChatMessages (ChatListID, SenderID, RecID, MessageType, Caption, TextMessage, FileBasestring, ChatTime, IsRead)
        VALUES (listID, SenderID, RecID, MessageType, IFNULL(Caption, ''), IFNULL(TextMessage, ''), FileBasestring, NOW(), RecID = SenderID);
        SET savedID = LAST_INSERT_ID();
    ELSEIF NOT EXISTS (SELECT 1 FROM ChatBlocks b WHERE b.Userid = RecID AND b.MemberID = SenderID) THEN
        CALL ChatListFor(SenderID, RecID, NULL, listID);
        INSERT INTO ChatMessages (ChatListID, SenderID, RecID, MessageType, Caption, TextMessage, FileBasestring, ChatTime, IsRead)
        VALUES (listID, SenderID, RecID, MessageType, IFNULL(Caption, ''), IFNULL(TextMessage, ''), FileBasestring, NOW(), 1);
        CALL ChatListFor(RecID, SenderID, NULL, listID);
        INSERT INTO ChatMessages (ChatListID, SenderID, RecID, MessageType, Caption, TextMessage, FileBasestring, ChatTime, IsRead)
        VALUES (listID, SenderID, RecID, MessageType, IFNULL(Caption, ''), IFNULL(TextMessage, ''), FileBasestring, NOW(), 0);
        SET savedID = LAST_INSERT_ID();
    END IF;
    SELECT m.MessageType AS ChatType, m.SenderID, m.RecID, m.ChatTime,
           TRIM(CONCAT(s.Firstname, ' ', s.LastName)) AS Sendername, TRIM(CONCAT(r.Firstname, ' ', r.LastName)) AS Recname,
           s.ProfileImgURL AS senderimgurl, r.ProfileImgURL AS Recimgurl, m.Caption
    FROM ChatMessages m LEFT JOIN staff s ON s.userid = m.SenderID LEFT JOIN staff r ON r.userid = m.RecID
    WHERE m.ChatID = savedID;
END //

-- The user's chats, or only the one with RecID (a user or a group) when given.
CREATE PROCEDURE GetChatHistory(IN Userid VARCHAR(100), IN RecID VARCHAR(100))
BEGIN
    SELECT l.IsGroup, l.ChatListID, IFNULL(CAST(l.GroupID AS CHAR), '') AS GroupID,
           IFNULL((SELECT MAX(m.ChatTime) FROM ChatMessages m WHERE m.ChatListID = l.ChatListID), l.CreatedOn) AS LastMessageDate,
           IFNULL((SELECT IF(m.TextMessage <> '', m.TextMessage, m.Caption) FROM ChatMessages m
                   WHERE m.ChatListID = l.ChatListID ORDER BY m.ChatID DESC LIMIT 1), '') AS LastMessage,
           (SELECT COUNT(*) FROM ChatMessages m WHERE m.ChatListID = l.ChatListID AND m.IsRead = 0) AS UNREADCNT,
           g.GroupName, g.GroupImage AS GroupIMGURL, IFNULL(l.ProfID, '') AS ProfID,
           TRIM(CONCAT(p.Firstname, ' ', p.LastName)) AS ProfName, p.ProfileImgURL
    FROM ChatLists l LEFT JOIN ChatGroups g ON g.GroupID = l.GroupID LEFT JOIN staff p ON p.userid = l.ProfID
    WHERE l.Userid = Userid AND (IFNULL(RecID, '') = '' OR l.ProfID = RecID OR CAST(l.GroupID AS CHAR) = RecID)
    ORDER BY LastMessageDate DESC, l.ChatListID DESC;
END //

CREATE PROCEDURE GetChatdata(IN Userid VARCHAR(100), IN RecID VARCHAR(100))
BEGIN
    SELECT m.ChatListID, TRIM(CONCAT(r.Firstname, ' ', r.LastName)) AS RecName, r.ProfileImgURL AS RecIMGURL,
           TRIM(CONCAT(s.Firstname, ' ', s.LastName)) AS Sendername, s.ProfileImgURL AS SendIMGURL, m.SenderID,
           m.ChatID, m.ChatTime, m.MessageType, m.RecID, m.TextMessage, m.FileBasestring, m.Caption
    FROM ChatMessages m JOIN ChatLists l ON l.ChatListID = m.ChatListID
    LEFT JOIN staff s ON s.userid = m.SenderID LEFT JOIN staff r ON r.userid = m.RecID
    WHERE l.Userid = Userid AND (IFNULL(RecID, '') = '' OR l.ProfID = RecID OR CAST(l.GroupID AS CHAR) = RecID)
    ORDER BY m.ChatID;
END //

CREATE PROCEDURE GetGroupData(IN GroupID VARCHAR(20))
BEGIN
    SELECT g.CreatedBy AS createdby, g.CreatedOn AS createdon, g.GroupDescription AS groupdescription, g.GroupName AS Groupname
    FROM ChatGroups g WHERE CAST(g.GroupID AS CHAR) = GroupID;
    SELECT m.IsAdmin, m.MemberID, TRIM(CONCAT(s.Firstname, ' ', s.LastName)) AS MemberName, s.ProfileImgURL AS ImgURL
    FROM ChatGroupMembers m LEFT JOIN staff s ON s.userid = m.MemberID
    WHERE CAST(m.GroupID AS CHAR) = GroupID ORDER BY m.IsAdmin DESC, m.MemberID;
END //

-- LastSeen: the member's last sign-in session, else when the status was set.
CREATE PROCEDURE GetMemberData(IN ProfID VARCHAR(100))
BEGIN
    SELECT IFNULL((SELECT MAX(t.CreationDate) FROM LoginTokenLogs t WHERE t.userid = s.userid), s.StatusUpdateDate) AS LastSeen,
           s.userid AS MemberID, TRIM(CONCAT(s.Firstname, ' ', s.LastName)) AS MemberName, s.Mobile,
           s.ProfileImgURL AS ProfileIMGURL, s.ProfileStatus, s.StatusUpdateDate
    FROM staff s WHERE s.userid = ProfID;
END //

-- ReqType CREATE makes a group with Userid as its admin; UPDATE changes name, image and description (admins only).
CREATE PROCEDURE ManageGroups(IN GroupID VARCHAR(20), IN GroupName VARCHAR(200), IN Userid VARCHAR(100),
    IN Groupimage VARCHAR(1000), IN GroupDescription VARCHAR(1000), IN ReqType VARCHAR(20))
BEGIN
    DECLARE newID INT;
    DECLARE listID INT;
    IF UPPER(ReqType) = 'CREATE' THEN
        INSERT INTO ChatGroups (GroupName, GroupImage, GroupDescription, CreatedBy)
        VALUES (IFNULL(GroupName, ''), IFNULL(Groupimage, ''), IFNULL(GroupDescription, ''), Userid);
        SET newID = LAST_INSERT_ID();
        INSERT INTO ChatGroupMembers (GroupID, MemberID, IsAdmin) VALUES (newID, Userid, 1);
        CALL ChatListFor(Userid, NULL, newID, listID);
        SELECT 0 AS ErrorCode, newID AS GroupID, 'Group Created' AS Resp;
    ELSEIF UPPER(ReqType) <> 'UPDATE' THEN
        SELECT 1 AS ErrorCode, GroupID AS GroupID, 'Invalid Request Type' AS Resp;
    ELSEIF NOT EXISTS (SELECT 1 FROM ChatGroupMembers a WHERE CAST(a.GroupID AS CHAR) = GroupID AND a.MemberID = Userid AND a.IsAdmin) THEN
        SELECT 1 AS ErrorCode, GroupID AS GroupID, 'Only a group admin can change the group' AS Resp;
    ELSE
        UPDATE ChatGroups g SET g.GroupName = IFNULL(GroupName, g.GroupName), g.GroupImage = IFNULL(Groupimage, g.GroupImage),
            g.GroupDescription = IFNULL(GroupDescription, g.GroupDescription)
        WHERE CAST(g.GroupID AS CHAR) = GroupID;
        SELECT 0 AS ErrorCode, GroupID AS GroupID, 'Group Updated' AS Resp;
    END IF;
END //

-- Userid, a group admin, removes MemberID (IsRemove), adds it (IsAdd) or sets whether it is an admin.
CREATE PROCEDURE ManageGroupsMembers(IN GroupID VARCHAR(20), IN MemberID VARCHAR(100), IN IsAdmin BOOLEAN,
    IN IsRemove BOOLEAN, IN IsAdd BOOLEAN, IN Userid VARCHAR(100))
BEGIN
    DECLARE listID INT;
    DECLARE changed INT;
    IF NOT EXISTS (SELECT 1 FROM ChatGroupMembers a WHERE CAST(a.GroupID AS CHAR) = GroupID AND a.MemberID = Userid AND a.IsAdmin) THEN
        SELECT 1 AS ErrorCode, 'Only a group admin can change its members' AS Resp;
    ELSEIF IsRemove THEN
        DELETE m FROM ChatGroupMembers m WHERE CAST(m.GroupID AS CHAR) = GroupID AND m.MemberID = MemberID;
        SET changed = ROW_COUNT();
        SELECT IF(changed > 0, 0, 1) AS ErrorCode, IF(changed > 0, 'Member Removed', 'Not a Member') AS Resp;
    ELSEIF IsAdd THEN
        INSERT IGNORE INTO ChatGroupMembers (GroupID, MemberID, IsAdmin) VALUES (GroupID, MemberID, IFNULL(IsAdmin, 0));
        CALL ChatListFor(MemberID, NULL, GroupID, listID);
        SELECT 0 AS ErrorCode, 'Member Added' AS Resp;
    ELSE
        UPDATE ChatGroupMembers m SET m.IsAdmin = IFNULL(IsAdmin, 0) WHERE CAST(m.GroupID AS CHAR) = GroupID AND m.MemberID = MemberID;
        SELECT 0 AS ErrorCode, 'Member Updated' AS Resp;
    END IF;
END //

CREATE PROCEDURE DeleteChatList(IN Userid VARCHAR(100), IN ChatListID VARCHAR(20))
BEGIN
    DECLARE changed INT;
    DELETE m FROM ChatMessages m JOIN ChatLists l ON l.ChatListID = m.ChatListID
    WHERE CAST(l.ChatListID AS CHAR) = ChatListID AND l.Userid = Userid;
    DELETE l FROM ChatLists l WHERE CAST(l.ChatListID AS CHAR) = ChatListID AND l.Userid = Userid;
    SET changed = ROW_COUNT();
    SELECT IF(changed > 0, 0, 1) AS ErrorCode, IF(changed > 0, 'Chat Deleted', 'Chat Not Found') AS Resp;
END //

CREATE PROCEDURE DeleteChats(IN Userid VARCHAR(100), IN ChatID VARCHAR(20))
BEGIN
    DECLARE changed INT;
    DELETE m FROM ChatMessages m JOIN ChatLists l ON l.ChatListID = m.ChatListID
    WHERE CAST(m.ChatID AS CHAR) = ChatID AND l.Userid = Userid;
    SET changed = ROW_COUNT();
    SELECT IF(changed > 0, 0, 1) AS ErrorCode, IF(changed > 0, 'Message Deleted', 'Message Not Found') AS Resp;
END //

CREATE PROCEDURE StarredChats(IN Userid VARCHAR(100), IN ChatID VARCHAR(20), IN IsStarred BOOLEAN)
BEGIN
    UPDATE ChatMessages m JOIN ChatLists l ON l.ChatListID = m.ChatListID SET m.IsStarred = IsStarred
    WHERE CAST(m.ChatID AS CHAR) = ChatID AND l.Userid = Userid;
    SELECT 0 AS ErrorCode, IF(IsStarred, 'Starred', 'Unstarred') AS Resp;
END //

CREATE PROCEDURE Block_unblock(IN MemberID VARCHAR(100), IN Userid VARCHAR(100), IN IsBlock BOOLEAN)
BEGIN
    IF IsBlock THEN
        INSERT IGNORE INTO ChatBlocks (Userid, MemberID) VALUES (Userid, MemberID);
    ELSE
        DELETE b FROM ChatBlocks b WHERE b.Userid = Userid AND b.MemberID = MemberID;
    END IF;
    SELECT 0 AS ErrorCode, IF(IsBlock, 'Blocked', 'Unblocked') AS Resp;
END //

CREATE PROCEDURE reportbug(IN Name VARCHAR(200), IN Userid VARCHAR(100), IN EmailID VARCHAR(200), IN Remarks TEXT)
BEGIN
    INSERT INTO ChatBugReports (Userid, Name, EmailID, Remarks)
    VALUES (Userid, IFNULL(Name, ''), IFNULL(EmailID, ''), IFNULL(Remarks, ''));
    SELECT 0 AS ErrorCode, CONCAT('Bug Reported: ', LAST_INSERT_ID()) AS Resp;
END //

CREATE PROCEDURE SyncAppUser(IN Userid VARCHAR(100), IN Mobile VARCHAR(20), IN Name VARCHAR(200))
BEGIN
    REPLACE INTO ChatContacts (Userid, Mobile, Name) VALUES (Userid, Mobile, IFNULL(Name, ''));
END //

-- The app users among the user's contacts, under the names the user gave them.
CREATE PROCEDURE GetAPPUsers(IN Userid VARCHAR(100))
BEGIN
    SELECT s.userid AS Userid, c.Name, s.Mobile, s.ProfileImgURL, s.ProfileStatus
    FROM ChatContacts c JOIN staff s ON s.Mobile = c.Mobile
    WHERE c.Userid = Userid AND s.userid <> Userid
    ORDER BY c.Name, s.userid;
END //

DELIMITER ;

-- Job: dynamic form (ButtonEventData saves a form's fields into the table its button names; GetAutoFillValues
-- and the value-source routes read them back). Leads taken in through such a form.
CREATE TABLE leads (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    LeadID VARCHAR(50) NULL,
    CustomerName VARCHAR(200) NULL,
    state VARCHAR(100) NULL,
    city VARCHAR(100) NULL,
    Premium VARCHAR(50) NULL,
    FILENAME VARCHAR(300) NULL,
    Filelink VARCHAR(500) NULL
);



-- Party token and documents (AuthenticateParty, GetAuthenticateParty, CheckDigilockerDocs): the
-- agent's AuthToken column above, and the DigiLocker documents fetched for a user.
CREATE TABLE Digilockerdocs (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Userid VARCHAR(100) NOT NULL,
    Docname VARCHAR(200) NOT NULL,
    Finalstatus BOOLEAN NOT NULL DEFAULT 0
);

-- GST portal link and returns (GenerateGstOTP, VerifyGstOTP, GSTGSTR1, GetGSTR1Summary,
-- GetCompleteGST2A, GetGSTR3): the sandbox and portal tokens per GSTIN, and the imported returns.
-- DisableGSTRReport retires the rows of a return and period before they are imported again.
CREATE TABLE GSTToken (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Gstnumber VARCHAR(20) NOT NULL,
    GstUsername VARCHAR(100) NOT NULL,
    SandboxToken VARCHAR(500) NULL,
    GSTToken VARCHAR(500) NULL,
    GenerateBy VARCHAR(100) NULL,
    TokenGenerated DATE NULL
);

CREATE TABLE GSTR_1_Report_API (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    transaction_id VARCHAR(100), timestamp VARCHAR(30), GstNumber VARCHAR(20), FyPeriod VARCHAR(10),
    ReportType VARCHAR(20), InvoiceType VARCHAR(20), PartyFilingStatus VARCHAR(10), PartyGSTNumber VARCHAR(20),
    fldtr1 VARCHAR(20), cfs3b VARCHAR(10), flprdr1 VARCHAR(10), dtcancel VARCHAR(20), chksum VARCHAR(100),
    InvNumber VARCHAR(50), InvDate DATE, InvVal DECIMAL(18,2), placeofsupply VARCHAR(10), rchrg VARCHAR(5),
    inv_typ VARCHAR(10), diff_percent VARCHAR(10), oidt DATE, num VARCHAR(10), rate DECIMAL(9,2), gston DECIMAL(18,2),
    csamt DECIMAL(18,2), igst DECIMAL(18,2), cgst DECIMAL(18,2), sgst DECIMAL(18,2), ntty VARCHAR(5),
    crnoteinvnum VARCHAR(50), creditnotedate DATE, p_gst VARCHAR(10), cflag VARCHAR(10), updby VARCHAR(10),
    d_flag VARCHAR(10), ont_num VARCHAR(50), ont_dt VARCHAR(20), CreatedOn DATETIME, IsActive BOOLEAN
);

CREATE TABLE GSTR_2_Report_API LIKE GSTR_1_Report_API;

CREATE TABLE GSTR3_Report (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    transaction_id VARCHAR(100), timestamp VARCHAR(30), GSTNumber VARCHAR(20), SupplyType VARCHAR(200),
    SupplyNumber VARCHAR(50), TotTaxValue DECIMAL(18,2), CGST DECIMAL(18,2), SGST DECIMAL(18,2), IGST DECIMAL(18,2),
    Cess DECIMAL(18,2), Createdon DATETIME, Createdby VARCHAR(100), TaxPaidInCash DECIMAL(18,2),
    InterestPaidInCash DECIMAL(18,2), LateFeePaidinCash DECIMAL(18,2), ReturnPeriod VARCHAR(10), LedgerID VARCHAR(20),
    TransType VARCHAR(20), IsActive BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE GSTR_1_Summary (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    TransactionID VARCHAR(100), TimeStamp VARCHAR(30), ret_period VARCHAR(10), gstin VARCHAR(20), chksum VARCHAR(100),
    ttl_igst DECIMAL(18,2), sec_nm VARCHAR(50), ttl_cgst DECIMAL(18,2), ttl_cess DECIMAL(18,2), ttl_tax DECIMAL(18,2),
    ttl_val DECIMAL(18,2), chksum1 VARCHAR(100), ttl_rec INT, ttl_sgst DECIMAL(18,2), ttl_doc_issued INT,
    net_doc_issued INT, ttl_doc_cancelled INT, ttl_nilsup_amt DECIMAL(18,2), ttl_expt_amt DECIMAL(18,2),
    ttl_ngsup_amt DECIMAL(18,2), IsActive BOOLEAN, Createdon DATETIME
);

CREATE TABLE GSTR_1_DetailsSummary (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    TransactionID VARCHAR(100), TimeStamp VARCHAR(30), ret_period VARCHAR(10), gstin VARCHAR(20), chksum VARCHAR(100),
    ttl_igst DECIMAL(18,2), ttl_cgst DECIMAL(18,2), ctin VARCHAR(20), ttl_cess DECIMAL(18,2), ttl_tax DECIMAL(18,2),
    ttl_val DECIMAL(18,2), chksum1 VARCHAR(100), ttl_rec INT, ttl_sgst DECIMAL(18,2), IsActive BOOLEAN,
    Createdon DATETIME, sec_nm VARCHAR(50)
);

DELIMITER //

CREATE PROCEDURE update_getsandboxtoken(IN gstnumber VARCHAR(20), IN gstusername VARCHAR(100), IN sandboxtoken VARCHAR(500))
BEGIN
    UPDATE GSTToken t SET t.SandboxToken = sandboxtoken WHERE t.Gstnumber = gstnumber AND t.GstUsername = gstusername;
    IF ROW_COUNT() = 0 THEN
        INSERT INTO GSTToken (Gstnumber, GstUsername, SandboxToken) VALUES (gstnumber, gstusername, sandboxtoken);
    END IF;
END //

CREATE PROCEDURE InsertGSTToken(IN Gstnumber VARCHAR(20), IN GstUsername VARCHAR(100), IN GSTToken VARCHAR(500),
    IN GenerateBy VARCHAR(100), IN TokenGenerated VARCHAR(30))
BEGIN
    UPDATE GSTToken t SET t.GSTToken = GSTToken, t.GenerateBy = GenerateBy, t.TokenGenerated = TokenGenerated
    WHERE t.Gstnumber = Gstnumber AND t.GstUsername = GstUsername;
    IF ROW_COUNT() = 0 THEN
        INSERT INTO GSTToken (Gstnumber, GstUsername, GSTToken, GenerateBy, TokenGenerated)
        VALUES (Gstnumber, GstUsername, GSTToken, GenerateBy, TokenGenerated);
    END IF;
END //

CREATE PROCEDURE GetGSTRTOKEN(IN gstnum VARCHAR(20))
BEGIN
    SELECT t.GSTToken FROM GSTToken t
    WHERE t.Gstnumber = gstnum AND t.GSTToken IS NOT NULL
    ORDER BY t.TokenGenerated DESC, t.Recnumber DESC LIMIT 1;
END //

CREATE PROCEDURE DisableGSTRReport(IN Type VARCHAR(20), IN GSTNumber VARCHAR(20), IN FyPeriod VARCHAR(10))
BEGIN
    IF Type = 'GSTR-3B' THEN
        UPDATE GSTR3_Report r SET r.IsActive = 0 WHERE r.GSTNumber = GSTNumber AND r.ReturnPeriod = FyPeriod;
    ELSEIF Type = 'GSTR-1' THEN
        UPDATE GSTR_1_Report_API r SET r.IsActive = 0 WHERE r.GstNumber = GSTNumber AND r.FyPeriod = FyPeriod;
        UPDATE GSTR_1_Summary r SET r.IsActive = 0 WHERE r.gstin = GSTNumber AND r.ret_period = FyPeriod;
        UPDATE GSTR_1_DetailsSummary r SET r.IsActive = 0 WHERE r.gstin = GSTNumber AND r.ret_period = FyPeriod;
    ELSE
        UPDATE GSTR_2_Report_API r SET r.IsActive = 0 WHERE r.GstNumber = GSTNumber AND r.FyPeriod = FyPeriod AND r.ReportType = Type;
    END IF;
END //

CREATE PROCEDURE InsertGSTR_1(IN transaction_id VARCHAR(100), IN timestamp VARCHAR(30), IN GstNumber VARCHAR(20),
    IN FyPeriod VARCHAR(10), IN ReportType VARCHAR(20), IN InvoiceType VARCHAR(20), IN PartyFilingStatus VARCHAR(10),
    IN PartyGSTNumber VARCHAR(20), IN fldtr1 VARCHAR(20), IN cfs3b VARCHAR(10), IN flprdr1 VARCHAR(10), IN dtcancel VARCHAR(20),
    IN chksum VARCHAR(100), IN InvNumber VARCHAR(50), IN InvDate DATE, IN InvVal DECIMAL(18,2), IN placeofsupply VARCHAR(10),
    IN rchrg VARCHAR(5), IN inv_typ VARCHAR(10), IN diff_percent VARCHAR(10), IN oidt DATE, IN num VARCHAR(10),
    IN rate DECIMAL(9,2), IN gston DECIMAL(18,2), IN csamt DECIMAL(18,2), IN igst DECIMAL(18,2), IN cgst DECIMAL(18,2),
    IN sgst DECIMAL(18,2), IN ntty VARCHAR(5), IN crnoteinvnum VARCHAR(50), IN creditnotedate DATE, IN p_gst VARCHAR(10),
    IN cflag VARCHAR(10), IN updby VARCHAR(10), IN d_flag VARCHAR(10), IN ont_num VARCHAR(50), IN ont_dt VARCHAR(20),
    IN CreatedOn DATETIME, IN IsActive BOOLEAN)
BEGIN
    INSERT INTO GSTR_1_Report_API VALUES (NULL, transaction_id, timestamp, GstNumber, FyPeriod, ReportType, InvoiceType,
        PartyFilingStatus, PartyGSTNumber, fldtr1, cfs3b, flprdr1, dtcancel, chksum, InvNumber, InvDate, InvVal, placeofsupply,
        rchrg, inv_typ, diff_percent, oidt, num, rate, gston, csamt, igst, cgst, sgst, ntty, crnoteinvnum, creditnotedate,
        p_gst, cflag, updby, d_flag, ont_num, ont_dt, CreatedOn, IsActive);
END //

CREATE PROCEDURE InsertGSTR_2(IN transaction_id VARCHAR(100), IN timestamp VARCHAR(30), IN GstNumber VARCHAR(20),
    IN FyPeriod VARCHAR(10), IN ReportType VARCHAR(20), IN InvoiceType VARCHAR(20), IN PartyFilingStatus VARCHAR(10),
    IN PartyGSTNumber VARCHAR(20), IN fldtr1 VARCHAR(20), IN cfs3b VARCHAR(10), IN flprdr1 VARCHAR(10), IN dtcancel VARCHAR(20),
    IN chksum VARCHAR(100), IN InvNumber VARCHAR(50), IN InvDate DATE, IN InvVal DECIMAL(18,2), IN placeofsupply VARCHAR(10),
    IN rchrg VARCHAR(5), IN inv_typ VARCHAR(10), IN diff_percent VARCHAR(10), IN oidt DATE, IN num VARCHAR(10),
    IN rate DECIMAL(9,2), IN gston DECIMAL(18,2), IN csamt DECIMAL(18,2), IN igst DECIMAL(18,2), IN cgst DECIMAL(18,2),
    IN sgst DECIMAL(18,2), IN ntty VARCHAR(5), IN crnoteinvnum VARCHAR(50), IN creditnotedate DATE, IN p_gst VARCHAR(10),
    IN cflag VARCHAR(10), IN updby VARCHAR(10), IN d_flag VARCHAR(10), IN ont_num VARCHAR(50), IN ont_dt VARCHAR(20),
    IN CreatedOn DATETIME, IN IsActive BOOLEAN)
BEGIN
    INSERT INTO GSTR_2_Report_API VALUES (NULL, transaction_id, timestamp, GstNumber, FyPeriod, ReportType, InvoiceType,
        PartyFilingStatus, PartyGSTNumber, fldtr1, cfs3b, flprdr1, dtcancel, chksum, InvNumber, InvDate, InvVal, placeofsupply,
        rchrg, inv_typ, diff_percent, oidt, num, rate, gston, csamt, igst, cgst, sgst, ntty, crnoteinvnum, creditnotedate,
        p_gst, cflag, updby, d_flag, ont_num, ont_dt, CreatedOn, IsActive);
END //

CREATE PROCEDURE InsertGSTR3_Report(IN transaction_id VARCHAR(100), IN timestamp VARCHAR(30), IN GSTNumber VARCHAR(20),
    IN SupplyType VARCHAR(200), IN SupplyNumber VARCHAR(50), IN TotTaxValue DECIMAL(18,2), IN CGST DECIMAL(18,2),
    IN SGST DECIMAL(18,2), IN IGST DECIMAL(18,2), IN Cess DECIMAL(18,2), IN Createdon DATETIME, IN Createdby VARCHAR(100),
    IN TaxPaidInCash DECIMAL(18,2), IN InterestPaidInCash DECIMAL(18,2), IN LateFeePaidinCash DECIMAL(18,2),
    IN ReturnPeriod VARCHAR(10), IN LedgerID VARCHAR(20), IN TransType VARCHAR(20))
BEGIN
    INSERT INTO GSTR3_Report (transaction_id, timestamp, GSTNumber, SupplyType, SupplyNumber, TotTaxValue, CGST, SGST, IGST,
        Cess, Createdon, Createdby, TaxPaidInCash, InterestPaidInCash, LateFeePaidinCash, ReturnPeriod, LedgerID, TransType)
    VALUES (transaction_id, timestamp, GSTNumber, SupplyType, SupplyNumber, TotTaxValue, CGST, SGST, IGST, Cess, Createdon,
        Createdby, TaxPaidInCash, InterestPaidInCash, LateFeePaidinCash, ReturnPeriod, LedgerID, TransType);
END //

CREATE PROCEDURE InsertGSTR_1_Summary(IN TransactionID VARCHAR(100), IN TimeStamp VARCHAR(30), IN ret_period VARCHAR(10),
    IN gstin VARCHAR(20), IN chksum VARCHAR(100), IN ttl_igst DECIMAL(18,2), IN sec_nm VARCHAR(50), IN ttl_cgst DECIMAL(18,2),
    IN ttl_cess DECIMAL(18,2), IN ttl_tax DECIMAL(18,2), IN ttl_val DECIMAL(18,2), IN chksum1 VARCHAR(100), IN ttl_rec INT,
    IN ttl_sgst DECIMAL(18,2), IN ttl_doc_issued INT, IN net_doc_issued INT, IN ttl_doc_cancelled INT,
    IN ttl_nilsup_amt DECIMAL(18,2), IN ttl_expt_amt DECIMAL(18,2), IN ttl_ngsup_amt DECIMAL(18,2), IN IsActive BOOLEAN,
    IN Createdon DATETIME)
BEGIN
    INSERT INTO GSTR_1_Summary VALUES (NULL, TransactionID, TimeStamp, ret_period, gstin, chksum, ttl_igst, sec_nm, ttl_cgst,
        ttl_cess, ttl_tax, ttl_val, chksum1, ttl_rec, ttl_sgst, ttl_doc_issued, net_doc_issued, ttl_doc_cancelled,
        ttl_nilsup_amt, ttl_expt_amt, ttl_ngsup_amt, IsActive, Createdon);
END //

CREATE PROCEDURE InsertGSTR_1_DetailsSummary(IN TransactionID VARCHAR(100), IN TimeStamp VARCHAR(30), IN ret_period VARCHAR(10),
    IN gstin VARCHAR(20), IN chksum VARCHAR(100), IN ttl_igst DECIMAL(18,2), IN ttl_cgst DECIMAL(18,2), IN ctin VARCHAR(20),
    IN ttl_cess DECIMAL(18,2), IN ttl_tax DECIMAL(18,2), IN ttl_val DECIMAL(18,2), IN chksum1 VARCHAR(100), IN ttl_rec INT,
    IN ttl_sgst DECIMAL(18,2), IN IsActive BOOLEAN, IN Createdon DATETIME, IN sec_nm VARCHAR(50))
BEGIN
    INSERT INTO GSTR_1_DetailsSummary VALUES (NULL, TransactionID, TimeStamp, ret_period, gstin, chksum, ttl_igst, ttl_cgst,
        ctin, ttl_cess, ttl_tax, ttl_val, chksum1, ttl_rec, ttl_sgst, IsActive, Createdon, sec_nm);
END //

DELIMITER ;

-- TDS challan extraction (`processtds`): the challan PDFs of approvals (approvals above, with its
-- fname column); an extracted one is marked fname 'Done'.
CREATE TABLE approval_pdf (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    app_id VARCHAR(30) NOT NULL,
    type VARCHAR(50) NOT NULL,
    FileLink VARCHAR(1000) NOT NULL,
    filename VARCHAR(300) NOT NULL DEFAULT '',
    contenttype VARCHAR(100) NOT NULL DEFAULT '',
    DataPath VARCHAR(1000) NOT NULL DEFAULT ''
);

-- GST returns screen (PostDynamic 324/1614 and 324/1613): a company's GSTIN and portal user are on
-- products (Gstnumber, GstPanelID above); the names of the parties' GSTINs shown in its reports.
CREATE TABLE other_gst_number_data (
    gst_number VARCHAR(15) NOT NULL PRIMARY KEY,
    gst_name VARCHAR(200) NOT NULL
);

-- GSTR-2 difference report (PostDynamic 324/1614, report type DIFF): the bills with GST input put
-- through approvals, matched against the GSTR-2A lines by bill number and supplier GSTIN; CreateDatefy
-- moves a bill's FilePeriodFrom/FilePeriodTo to the month the supplier filed it in.
CREATE TABLE ApprovalsGST (
    app_id VARCHAR(30) NOT NULL PRIMARY KEY,
    account_of VARCHAR(200) NOT NULL DEFAULT '',
    billno VARCHAR(100) NOT NULL DEFAULT '',
    billdate DATE NULL,
    mainbillno VARCHAR(100) NOT NULL DEFAULT '',
    vengstnumber VARCHAR(15) NOT NULL DEFAULT '',
    report_type VARCHAR(20) NOT NULL DEFAULT 'GSTR-2',
    gst_input VARCHAR(10) NOT NULL DEFAULT 'yes',
    gst_frm VARCHAR(20) NULL,
    gst_on DECIMAL(18,2) NOT NULL DEFAULT 0,
    gst_rate DECIMAL(9,2) NOT NULL DEFAULT 0,
    CGST DECIMAL(18,2) NOT NULL DEFAULT 0,
    SGST DECIMAL(18,2) NOT NULL DEFAULT 0,
    IGST DECIMAL(18,2) NOT NULL DEFAULT 0,
    bill_amount DECIMAL(18,2) NOT NULL DEFAULT 0,
    FilePeriodFrom DATE NULL,
    FilePeriodTo DATE NULL
);

-- Mailbox: each user's mailbox: its inbox and sent tables in EmailHtml, its password on the
-- mail server and the server kind (MailType 0 Smarter, 1 Gmail); permission names the users whose mails
-- are marked read when opened.
CREATE TABLE EmailList (
    userid VARCHAR(200) NOT NULL PRIMARY KEY,
    EmailPass VARCHAR(200) NOT NULL DEFAULT '',
    InboxTable VARCHAR(128) NOT NULL,
    SentTable VARCHAR(128) NOT NULL DEFAULT '',
    MailType VARCHAR(5) NOT NULL DEFAULT '0'
);

CREATE TABLE permission (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    MailReadonOpen VARCHAR(200) NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetUseridEmailCredentials(IN Userid VARCHAR(200))
BEGIN
    SELECT e.InboxTable AS inboxtable, e.EmailPass, e.SentTable, e.MailType, e.userid AS Userid
    FROM EmailList e
    WHERE e.userid = Userid;
END //

DELIMITER ;

-- Job: lead search and CRM (Mapclient): the type a client (user) is mapped to, and each mapping made.
CREATE TABLE ClientMappings (
    Userid VARCHAR(100) NOT NULL PRIMARY KEY,
    Type VARCHAR(100) NOT NULL,
    EntryTime DATETIME NOT NULL
);

CREATE TABLE ClientMappingHistory (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    Userid VARCHAR(100) NOT NULL,
    Type VARCHAR(100) NOT NULL,
    EntryTime DATETIME NOT NULL
);

DELIMITER //

CREATE PROCEDURE ClientMapping(IN Userid VARCHAR(100), IN Type VARCHAR(100), IN EntryTime VARCHAR(30))
BEGIN
    REPLACE INTO ClientMappings (Userid, Type, EntryTime) VALUES (Userid, IFNULL(Type, ''), EntryTime);
END //

CREATE PROCEDURE ClientMapping1(IN Userid VARCHAR(100), IN Type VARCHAR(100), IN EntryTime VARCHAR(30))
BEGIN
    INSERT INTO ClientMappingHistory (Userid, Type, EntryTime) VALUES (Userid, IFNULL(Type, ''), EntryTime);
END //

DELIMITER ;

-- Job: record screen (AutoCall on the dialler's module 67): the SMS sent about a record.
CREATE TABLE SMSLogs (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    RecordID VARCHAR(50) NOT NULL,
    Mobile VARCHAR(20) NOT NULL,
    Message VARCHAR(1000) NOT NULL DEFAULT '',
    Sentdate DATETIME NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetSMSLogs(IN RecordID VARCHAR(50))
BEGIN
    SELECT s.Mobile, s.Message, s.Sentdate FROM SMSLogs s WHERE s.RecordID = RecordID ORDER BY s.Sentdate DESC, s.RecID DESC;
END //

DELIMITER ;

-- Document upload (api/Login/GetFileType): the document types allowed for an upload category.
CREATE TABLE DocumentTypes (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    InputType VARCHAR(50) NOT NULL,
    DocumentType VARCHAR(100) NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetFileTypes(IN InputType VARCHAR(50))
BEGIN
    SELECT d.DocumentType FROM DocumentTypes d WHERE d.InputType = InputType ORDER BY d.Recnumber;
END //

DELIMITER ;

-- Bank statement import (api/Login/UploadTransWithMapping): the ledger (Aldevex master name) and
-- head of a bank account, and the approvals that a statement line may pay (same amount, due within a week
-- either side of the line's date; only the approval whose id the narration names when it names one), or the
-- IR entry or agent's payment request of the same amount that the narration names, booked to the
-- party's ledger (162010, the head that a payment request's deposit credits) under the party's code.
DELIMITER //

CREATE PROCEDURE GetAldevexCode(IN Type VARCHAR(20), IN Number VARCHAR(50))
BEGIN
    SELECT c.AldevexName AS Aldevex, b.AldevexCode
    FROM BankAccounts b JOIN Companies c ON c.Company = b.Company
    WHERE b.AccountNumber = Number;
END //

CREATE PROCEDURE CheckPaymentRecord(IN stdate VARCHAR(10), IN enddate VARCHAR(10), IN amount VARCHAR(20),
    IN descrip VARCHAR(500), IN transdate VARCHAR(10), IN apid VARCHAR(50))
BEGIN
    SELECT a.app_id AS App_id, IFNULL(a.AldevexCode, '') AS vccode, IFNULL(a.sub_drpdwn, '') AS Subled
    FROM approvals a
    WHERE a.amount = amount AND a.due_date BETWEEN stdate AND enddate
      AND (apid = '' OR a.app_id = apid)
    UNION ALL
    SELECT i.ComID, i.party, '162010' FROM IRDetails i WHERE i.ComID = apid AND i.final_com_amt = amount
    UNION ALL
    SELECT p.pay_id, IFNULL(p.PartyCode, ''), '162010' FROM PTS_B2B.Agent_Payment_Request p WHERE p.pay_id = apid AND p.Amount = amount
    ORDER BY App_id;
END //

DELIMITER ;

-- The monthly salary run (salaryreport): holidays, TDS deducted, working days and bonus set for a
-- period, approved misc timings, the attendance (login time per day) and each company's office start time;
-- the salary sheet it saves, the IR entries and the approvals (with their sheets) it creates.
CREATE TABLE holidays (
    holidaydate DATE NOT NULL PRIMARY KEY,
    description VARCHAR(200) NOT NULL DEFAULT ''
);

CREATE TABLE stafftdsdeductions (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    userid VARCHAR(100) NOT NULL,
    tdsamount DECIMAL(18,2) NOT NULL,
    tdsdate DATE NOT NULL
);

CREATE TABLE Staff_Working_Days (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    userid VARCHAR(100) NOT NULL,
    period_frm DATE NOT NULL,
    period_to DATE NOT NULL,
    wdays DECIMAL(6,1) NOT NULL DEFAULT 0,
    bonus DECIMAL(18,2) NOT NULL DEFAULT 0
);

CREATE TABLE StaffMiscTimings (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    userid VARCHAR(100) NOT NULL,
    meetdate DATE NOT NULL,
    hours INT NOT NULL DEFAULT 0,
    mins INT NOT NULL DEFAULT 0,
    status VARCHAR(2) NOT NULL DEFAULT 'N'
);

CREATE TABLE StaffAttendance (
    userid VARCHAR(100) NOT NULL,
    LoginDate DATE NOT NULL,
    LoginTime TIME NOT NULL,
    PRIMARY KEY (userid, LoginDate)
);

CREATE TABLE OfficeTimings (
    Company VARCHAR(200) NOT NULL PRIMARY KEY,
    LoginTime TIME NOT NULL
);

CREATE TABLE SalarySheet (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Employeename VARCHAR(200) NOT NULL, SalaryType VARCHAR(20) NOT NULL, Days DECIMAL(6,1) NOT NULL, WDays DECIMAL(6,1) NOT NULL,
    LoginDays INT NOT NULL, LateEntryDays INT NOT NULL, LoginTime VARCHAR(20) NOT NULL, MiscTime VARCHAR(20) NOT NULL,
    Gross DECIMAL(18,2) NOT NULL, Basic DECIMAL(18,2) NOT NULL, HRA DECIMAL(18,2) NOT NULL, Conv DECIMAL(18,2) NOT NULL,
    Advance DECIMAL(18,2) NOT NULL, bonus DECIMAL(18,2) NOT NULL, Payable DECIMAL(18,2) NOT NULL, Userid VARCHAR(100) NOT NULL,
    Accountno VARCHAR(50) NOT NULL, Bank VARCHAR(100) NOT NULL, Branch VARCHAR(100) NOT NULL, IFSCCode VARCHAR(20) NOT NULL,
    Company VARCHAR(200) NOT NULL, Period DATE NOT NULL, Createdby VARCHAR(100) NOT NULL, Createdon DATETIME NOT NULL,
    TDS DECIMAL(18,2) NOT NULL, ESI DECIMAL(18,2) NOT NULL, PF DECIMAL(18,2) NOT NULL, IsActive BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE IRDetails (
    ComID VARCHAR(50) NOT NULL PRIMARY KEY,
    party VARCHAR(100) NOT NULL, com_type VARCHAR(20) NOT NULL, basic DECIMAL(18,2) NOT NULL, Total DECIMAL(18,2) NOT NULL,
    st_date DATE NOT NULL, end_date DATE NOT NULL, party_tds DECIMAL(18,2) NOT NULL, final_com_amt DECIMAL(18,2) NOT NULL,
    TDS_PER VARCHAR(10) NOT NULL, SectionCode VARCHAR(10) NOT NULL,
    Status VARCHAR(10) NULL, Vouchno VARCHAR(50) NULL, Remarks VARCHAR(1000) NULL
);

DELIMITER //

CREATE PROCEDURE UpdateStaffCL(IN Userid VARCHAR(100), IN ClDate VARCHAR(10), IN stdate VARCHAR(10), IN enddate VARCHAR(10))
BEGIN
    UPDATE staff s SET s.BalanceLeaves = s.BalanceLeaves - 1 WHERE s.userid = Userid AND s.BalanceLeaves > 0;
END //

CREATE PROCEDURE DisableSalary(IN Period VARCHAR(10))
BEGIN
    UPDATE SalarySheet s SET s.IsActive = 0 WHERE s.Period = Period;
END //

CREATE PROCEDURE SaveSalarySheet(IN Employeename VARCHAR(200), IN SalaryType VARCHAR(20), IN Days VARCHAR(10), IN WDays VARCHAR(10),
    IN LoginDays VARCHAR(10), IN LateEntryDays VARCHAR(10), IN LoginTime VARCHAR(20), IN MiscTime VARCHAR(20), IN Gross VARCHAR(20),
    IN Basic VARCHAR(20), IN HRA VARCHAR(20), IN Conv VARCHAR(20), IN Advance VARCHAR(20), IN bonus VARCHAR(20), IN Payable VARCHAR(20),
    IN Userid VARCHAR(100), IN Accountno VARCHAR(50), IN Bank VARCHAR(100), IN Branch VARCHAR(100), IN IFSCCode VARCHAR(20),
    IN Company VARCHAR(200), IN Period VARCHAR(10), IN Createdby VARCHAR(100), IN Createdon VARCHAR(30), IN TDS VARCHAR(20),
    IN ESI VARCHAR(20), IN PF VARCHAR(20))
BEGIN
    INSERT INTO SalarySheet (Employeename, SalaryType, Days, WDays, LoginDays, LateEntryDays, LoginTime, MiscTime, Gross, Basic, HRA,
        Conv, Advance, bonus, Payable, Userid, Accountno, Bank, Branch, IFSCCode, Company, Period, Createdby, Createdon, TDS, ESI, PF)
    VALUES (Employeename, SalaryType, Days, WDays, LoginDays, LateEntryDays, LoginTime, MiscTime, Gross, Basic, HRA,
        Conv, Advance, bonus, Payable, Userid, Accountno, Bank, Branch, IFSCCode, Company, Period, Createdby, Createdon, TDS, ESI, PF);
END //

CREATE PROCEDURE CreateIR(IN ComID VARCHAR(50), IN party VARCHAR(100), IN com_type VARCHAR(20), IN basic VARCHAR(20), IN Total VARCHAR(20),
    IN st_date VARCHAR(10), IN end_date VARCHAR(10), IN party_tds VARCHAR(20), IN final_com_amt VARCHAR(20), IN TDS_PER VARCHAR(10),
    IN SectionCode VARCHAR(10))
BEGIN
    INSERT INTO IRDetails (ComID, party, com_type, basic, Total, st_date, end_date, party_tds, final_com_amt, TDS_PER, SectionCode)
    VALUES (ComID, party, com_type, basic, Total, st_date, end_date, party_tds, final_com_amt, TDS_PER, SectionCode);
END //

-- The user's login time on each day of the period, then the office start time of the user's company.
CREATE PROCEDURE Getattendancedata(IN Userid VARCHAR(100), IN periodfrm VARCHAR(10), IN periodto VARCHAR(10))
BEGIN
    SELECT a.LoginDate, DATE_FORMAT(a.LoginTime, '%H:%i:%s') AS LoginTime FROM StaffAttendance a
    WHERE a.userid = Userid AND a.LoginDate BETWEEN periodfrm AND periodto ORDER BY a.LoginDate;
    SELECT DATE_FORMAT(o.LoginTime, '%H:%i:%s') AS LoginTime FROM OfficeTimings o JOIN staff s ON s.company = o.Company WHERE s.userid = Userid;
END //

CREATE PROCEDURE CreateAPSalary(IN checker VARCHAR(100), IN payment_type VARCHAR(100), IN amount VARCHAR(20), IN date VARCHAR(30),
    IN due_date VARCHAR(10), IN company VARCHAR(200), IN status VARCHAR(30), IN account_of VARCHAR(200), IN person_id VARCHAR(100),
    IN period_frm VARCHAR(10), IN period_to VARCHAR(10), IN gst_input VARCHAR(50), IN Bank_chg_apply VARCHAR(50),
    IN Month_chg_apply VARCHAR(50), IN gst_frm VARCHAR(50), IN gst_to VARCHAR(50), IN gst_verify VARCHAR(50), IN report_type VARCHAR(100),
    IN gst_rate VARCHAR(50), IN AldevexCode VARCHAR(100), IN FilePeriodFrom VARCHAR(50), IN FilePeriodTo VARCHAR(50))
BEGIN
    DECLARE id VARCHAR(30) DEFAULT NextApprovalID();
    INSERT INTO approvals (app_id, checker, payment_type, amount, due_date, company, status, account_of, person_id, period_frm, period_to,
        gst_input, Bank_chg_apply, Month_chg_apply, gst_frm, gst_to, gst_verify, report_type, gst_rate, AldevexCode, FilePeriodFrom, FilePeriodTo)
    VALUES (id, checker, payment_type, amount, due_date, company, status, account_of, person_id, period_frm, period_to,
        gst_input, Bank_chg_apply, Month_chg_apply, gst_frm, gst_to, gst_verify, report_type, gst_rate, AldevexCode, FilePeriodFrom, FilePeriodTo);
    SELECT id AS APPID;
END //

DELIMITER ;

-- Reminders, quotes and composition aids: the counters behind RM/QT numbers (GenerateID),
-- a reminder's contact persons, mail signatures and the insurance suppliers with their branches,
-- contact persons and products (GetSuppliers).
CREATE TABLE IDCounters (
    InputType VARCHAR(50) NOT NULL PRIMARY KEY,
    cnt INT NOT NULL
);

CREATE TABLE reminder_person (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    remind_id VARCHAR(30) NOT NULL,
    name VARCHAR(200) NULL,
    mobile VARCHAR(20) NULL,
    email VARCHAR(200) NULL,
    person_type VARCHAR(20) NULL
);

CREATE TABLE EmailSignature (
    UserID VARCHAR(200) NOT NULL PRIMARY KEY,
    Signature TEXT NOT NULL
);

CREATE TABLE insurance_suppliers (
    supid VARCHAR(30) NOT NULL PRIMARY KEY,
    supname VARCHAR(200) NOT NULL,
    supbranch VARCHAR(200) NOT NULL DEFAULT '',
    productname VARCHAR(100) NOT NULL
);

CREATE TABLE supplier_persons (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    supid VARCHAR(30) NOT NULL,
    department VARCHAR(100) NOT NULL DEFAULT '',
    personemail VARCHAR(200) NOT NULL DEFAULT '',
    personname VARCHAR(200) NOT NULL DEFAULT '',
    EmailSentType VARCHAR(10) NOT NULL DEFAULT 'TO',
    PersonPhone VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE insurance_products (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    producttype VARCHAR(100) NOT NULL,
    productname VARCHAR(200) NOT NULL
);

DELIMITER //

-- The next number of a counter (1 the first time).
CREATE PROCEDURE GenerateID(IN InputType VARCHAR(50))
BEGIN
    INSERT INTO IDCounters (InputType, cnt) VALUES (InputType, 1)
        ON DUPLICATE KEY UPDATE cnt = IDCounters.cnt + 1;
    SELECT c.cnt FROM IDCounters c WHERE c.InputType = InputType;
END //

CREATE PROCEDURE GetSignature(IN UserID VARCHAR(200))
BEGIN
    SELECT s.UserID, s.Signature FROM EmailSignature s WHERE s.UserID = UserID;
END //

CREATE PROCEDURE GetSuppliers()
BEGIN
    SELECT s.productname AS Productname, s.supname, s.supid, s.supbranch FROM insurance_suppliers s ORDER BY s.productname, s.supname, s.supid;
    SELECT p.supid AS Supid, p.department, p.personemail, p.personname, p.EmailSentType, p.PersonPhone FROM supplier_persons p ORDER BY p.Recnumber;
    SELECT i.producttype, i.productname FROM insurance_products i ORDER BY i.Recnumber;
END //

DELIMITER ;

-- POS training and exams: the training modules, their slides (one topic each) and who they
-- are shared with; the time spent on each slide; the exams shared with a POS and their question bank,
-- the questions drawn for each exam, the answers kept and their marks (result); the activity logs.
CREATE TABLE POS_TrainingModules (
    ModuleID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleCode VARCHAR(50) NOT NULL,
    ModuleName VARCHAR(200) NOT NULL,
    Duration INT NOT NULL
);

CREATE TABLE POS_TrainingModuleTopics (
    moduleid INT NOT NULL,
    slideno INT NOT NULL,
    TopicName VARCHAR(200) NOT NULL,
    Isvideo BOOLEAN NOT NULL DEFAULT 0,
    SlidePath VARCHAR(500) NOT NULL DEFAULT '',
    SlideData LONGBLOB NULL,
    PRIMARY KEY (moduleid, slideno)
);

CREATE TABLE TrainingsSharedWithPOS (
    userid VARCHAR(100) NOT NULL,
    ModuleID INT NOT NULL,
    PRIMARY KEY (userid, ModuleID)
);

CREATE TABLE POS_TrainingsLogs (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Userid VARCHAR(100) NOT NULL, ModuleID INT NOT NULL, TopicName VARCHAR(200) NOT NULL DEFAULT '',
    StartTime DATETIME NOT NULL, CreationTime DATETIME NOT NULL, SlideNo INT NOT NULL,
    SessionKey VARCHAR(50) NOT NULL DEFAULT '', IPAddress VARCHAR(100) NOT NULL DEFAULT '',
    hours INT NOT NULL DEFAULT 0, min INT NOT NULL DEFAULT 0, sec INT NOT NULL DEFAULT 0
);

CREATE TABLE POS_ActivityLogs (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    userid VARCHAR(100) NOT NULL, CreationDate DATE NOT NULL, DateTimeStamp DATETIME NOT NULL,
    IPAddress VARCHAR(100) NOT NULL DEFAULT '', Remarks VARCHAR(500) NOT NULL DEFAULT '',
    ActivityType VARCHAR(100) NOT NULL DEFAULT '', TrainingSession VARCHAR(100) NOT NULL DEFAULT ''
);

CREATE TABLE Exam_ActivityLogs (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    userid VARCHAR(100) NOT NULL, CreationDate DATE NOT NULL, DateTimeStamp DATETIME NOT NULL,
    IPAddress VARCHAR(100) NOT NULL DEFAULT '', Remarks VARCHAR(500) NOT NULL DEFAULT '',
    ActivityType VARCHAR(100) NOT NULL DEFAULT '', SessionToken VARCHAR(100) NOT NULL DEFAULT ''
);

CREATE TABLE ExamsSharedWithPOS (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    userid VARCHAR(100) NOT NULL, ExamRefCode VARCHAR(50) NOT NULL, ModuleCode VARCHAR(50) NOT NULL,
    ExamDate DATE NOT NULL, ExamTime TIME NOT NULL, EndTime TIME NOT NULL, Duration INT NOT NULL,
    TotalQuestions INT NOT NULL, examstatus VARCHAR(20) NOT NULL DEFAULT 'PENDING',
    MarksObtained VARCHAR(10) NULL, Result VARCHAR(20) NULL
);

CREATE TABLE ExamQuestions (
    recnumber INT AUTO_INCREMENT PRIMARY KEY,
    sno INT NOT NULL, ModuleCode VARCHAR(50) NOT NULL, Question VARCHAR(1000) NOT NULL,
    optionA VARCHAR(300) NOT NULL, optionB VARCHAR(300) NOT NULL, optionC VARCHAR(300) NOT NULL, optionD VARCHAR(300) NOT NULL,
    CorrectAns VARCHAR(10) NOT NULL, QuestionType VARCHAR(20) NOT NULL DEFAULT 'OBJECTIVE', ActualAns VARCHAR(300) NOT NULL DEFAULT ''
);

CREATE TABLE ExamQuestionsAssigned (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    sno INT NOT NULL, ModuleCode VARCHAR(50) NOT NULL, Question VARCHAR(1000) NOT NULL,
    OptionA VARCHAR(300) NOT NULL, OptionB VARCHAR(300) NOT NULL, OptionC VARCHAR(300) NOT NULL, OptionD VARCHAR(300) NOT NULL,
    CorrectAns VARCHAR(10) NOT NULL, CreationDate DATETIME NOT NULL, RecnumQues INT NOT NULL,
    QuestionType VARCHAR(20) NOT NULL, ActualAns VARCHAR(300) NOT NULL, Userid VARCHAR(100) NOT NULL,
    ExamDate DATE NOT NULL, examrefcode VARCHAR(50) NOT NULL
);

CREATE TABLE ExamLogs (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    ExamRefCode VARCHAR(50) NOT NULL, QuestionType VARCHAR(20) NOT NULL, QuestionRefno VARCHAR(20) NOT NULL,
    AnswerSelected VARCHAR(10) NOT NULL, SelectionTime DATETIME NOT NULL, userid VARCHAR(100) NOT NULL,
    CorrectAns VARCHAR(10) NOT NULL, result INT NOT NULL DEFAULT 0
);

DELIMITER //

CREATE PROCEDURE GetStaffInfoByUseridPass(IN Userid VARCHAR(100))
BEGIN
    SELECT s.userid, s.Firstname, s.LastName, s.Mobile, s.EmailID FROM staff s WHERE s.userid = Userid;
END //

-- The modules shared with the user (ModuleID 0: all of them) and the time spent on each.
CREATE PROCEDURE GetTrainingStatus(IN Userid VARCHAR(100), IN ModuleID INT)
BEGIN
    SELECT m.ModuleID, m.ModuleCode, m.ModuleName AS modulename, m.Duration AS duration,
        IFNULL(SUM(l.hours * 3600 + l.min * 60 + l.sec), 0) DIV 3600 AS HoursDone,
        MOD(IFNULL(SUM(l.hours * 3600 + l.min * 60 + l.sec), 0), 3600) DIV 60 AS MinutesDone,
        MOD(IFNULL(SUM(l.hours * 3600 + l.min * 60 + l.sec), 0), 60) DIV 1 AS SecondsDone
    FROM TrainingsSharedWithPOS a JOIN POS_TrainingModules m ON m.ModuleID = a.ModuleID
    LEFT JOIN POS_TrainingsLogs l ON l.Userid = a.userid AND l.ModuleID = a.ModuleID
    WHERE a.userid = Userid AND (ModuleID = 0 OR a.ModuleID = ModuleID)
    GROUP BY m.ModuleID, m.ModuleCode, m.ModuleName, m.Duration ORDER BY m.ModuleID;
END //

-- A module's slide count and code, the topics viewed (time spent) and pending, the furthest slide
-- viewed, and the slide asked for (0: the furthest viewed, else the first).
CREATE PROCEDURE GetTrainingData(IN Userid VARCHAR(100), IN ModuleID INT, IN SlideNumber INT)
BEGIN
    DECLARE lastslide INT;
    SELECT MAX(l.SlideNo) INTO lastslide FROM POS_TrainingsLogs l WHERE l.Userid = Userid AND l.ModuleID = ModuleID;
    SELECT MAX(t.slideno) AS slideno, m.ModuleCode FROM POS_TrainingModules m
        JOIN POS_TrainingModuleTopics t ON t.moduleid = m.ModuleID WHERE m.ModuleID = ModuleID GROUP BY m.ModuleCode;
    SELECT l.TopicName AS topicname, SUM(l.hours * 3600 + l.min * 60 + l.sec) DIV 3600 AS Hours,
        MOD(SUM(l.hours * 3600 + l.min * 60 + l.sec), 3600) DIV 60 AS Mins
    FROM POS_TrainingsLogs l WHERE l.Userid = Userid AND l.ModuleID = ModuleID GROUP BY l.TopicName ORDER BY MIN(l.SlideNo);
    SELECT t.TopicName AS PendingTopicName FROM POS_TrainingModuleTopics t
    WHERE t.moduleid = ModuleID AND NOT EXISTS (SELECT 1 FROM POS_TrainingsLogs l
        WHERE l.Userid = Userid AND l.ModuleID = ModuleID AND l.TopicName = t.TopicName) ORDER BY t.slideno;
    SELECT lastslide AS LastSlideViewed FROM DUAL WHERE lastslide IS NOT NULL;
    SELECT t.Isvideo, t.SlidePath, t.SlideData FROM POS_TrainingModuleTopics t
    WHERE t.moduleid = ModuleID AND t.slideno = IF(SlideNumber > 0, SlideNumber, IFNULL(lastslide, 1));
END //

-- The exams shared with the user; an empty Examrefcode or ModuleCode takes any.
CREATE PROCEDURE GetExamList(IN Userid VARCHAR(100), IN Examrefcode VARCHAR(50), IN ModuleCode VARCHAR(50))
BEGIN
    SELECT e.ExamRefCode, e.ModuleCode, e.ExamDate AS examdate, e.ExamTime, e.EndTime, e.Duration AS duration,
        e.TotalQuestions, e.examstatus, e.MarksObtained, e.Result
    FROM ExamsSharedWithPOS e
    WHERE e.userid = Userid AND (IFNULL(Examrefcode, '') = '' OR e.ExamRefCode = Examrefcode)
        AND (IFNULL(ModuleCode, '') = '' OR e.ModuleCode = ModuleCode) ORDER BY e.ExamDate, e.ExamTime;
END //

DELIMITER ;

-- Job: PostDynamic's data views by a posted party, vendor or user code: a party's insurance commissions
-- (Getpartycomentries), phones assigned to a user (Getutilityassigned), a POS agent's training modules
-- (GetTrainings) and exams (GetExams), an agent's insurance commissions (GetCom, with PTS_B2B's).
CREATE TABLE insurance_agent_comm (
    com_id INT AUTO_INCREMENT PRIMARY KEY,
    party VARCHAR(50) NOT NULL, com_type VARCHAR(20) NULL, basic DECIMAL(18,2) NULL, tp DECIMAL(18,2) NULL,
    tax DECIMAL(18,2) NULL, Total DECIMAL(18,2) NULL, status VARCHAR(10) NULL, st_date DATE NULL, end_date DATE NULL,
    party_tds DECIMAL(18,2) NULL, TDS_PER DECIMAL(9,2) NULL, final_com_amt DECIMAL(18,2) NULL
);

CREATE TABLE phone (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    number VARCHAR(20) NOT NULL, connection VARCHAR(50) NULL, utilitytype VARCHAR(50) NULL, company VARCHAR(100) NULL,
    assignto VARCHAR(100) NULL
);

CREATE TABLE POS_ModulesAssigned (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    UserID VARCHAR(100) NOT NULL, ModuleName VARCHAR(200) NOT NULL, Duration VARCHAR(20) NULL,
    Completed_Hours INT NOT NULL DEFAULT 0, Completed_Mins INT NOT NULL DEFAULT 0, Completed_Secs INT NOT NULL DEFAULT 0,
    Status VARCHAR(20) NULL
);

CREATE TABLE ExamLists (
    ExamRefCode VARCHAR(50) NOT NULL PRIMARY KEY,
    ExamName VARCHAR(200) NULL, ExamDate DATE NULL, ExamTime VARCHAR(10) NULL, Duration VARCHAR(20) NULL, EndTime VARCHAR(10) NULL
);

CREATE TABLE agentwisecomm (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    userid VARCHAR(100) NOT NULL, product VARCHAR(50) NULL, company VARCHAR(100) NULL, code VARCHAR(50) NULL,
    stdate DATE NULL, enddate DATE NULL, com_type VARCHAR(20) NULL, basic_per DECIMAL(9,2) NULL, tp_per DECIMAL(9,2) NULL,
    flat_com DECIMAL(18,2) NULL, sc_type VARCHAR(20) NULL, basic_per_sc DECIMAL(9,2) NULL, tp_per_sc DECIMAL(9,2) NULL,
    flat_sc DECIMAL(18,2) NULL, status VARCHAR(5) NULL
);

-- Job: PostDynamic's supplier contacts view (309/2761, getsupperson): a supplier's contact persons.
CREATE TABLE supplierpersons (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    supid VARCHAR(50) NOT NULL,
    PersonName VARCHAR(200) NULL,
    Designation VARCHAR(100) NULL,
    Mobile VARCHAR(20) NULL,
    Email VARCHAR(200) NULL
);

-- Job: PostDynamic's correspondence view (309/2795, 354/2833, GetCorres): agreements and letters with a party
-- (yatracode), their letter and other files in approval_pdf.
CREATE TABLE correspondance (
    app_id INT AUTO_INCREMENT PRIMARY KEY,
    yatracode VARCHAR(50) NOT NULL,
    checker VARCHAR(100) NULL, payment_type VARCHAR(50) NULL, Amount DECIMAL(18,2) NULL, date DATE NULL,
    due_date DATE NULL, company VARCHAR(100) NULL, account_of VARCHAR(200) NULL, Subject VARCHAR(300) NULL,
    first_party VARCHAR(200) NULL, second_party VARCHAR(200) NULL
);

-- Raising a vendor's payment (PostDynamic 309/1128 RaisePayment): the portal vendors' due dates by
-- reference; a payment raised for one becomes a pending approval for this month, in the vendor's account.
CREATE TABLE vendor_due_date (
    refno VARCHAR(50) NOT NULL PRIMARY KEY,
    vendor VARCHAR(200) NOT NULL,
    due_day INT NULL
);

DELIMITER //
CREATE PROCEDURE AddApproval(IN Userid VARCHAR(100), IN Amount VARCHAR(30), IN date VARCHAR(30), IN duedate VARCHAR(30),
    IN periodfrm VARCHAR(30), IN periodto VARCHAR(30), IN vendor VARCHAR(200))
BEGIN
    INSERT INTO approvals (payment_type, paymentfor, amount, due_date, account_of, person_id, period_frm, period_to, status)
    VALUES ('VENDOR', vendor, Amount, duedate, vendor, Userid, periodfrm, periodto, 'Pending');
END //
DELIMITER ;

-- A voucher from an approved payment (PostDynamic 334/2707 CreateVoucherbyap): the approval with its
-- company's ledger (Companies.AldevexName) and the two heads it books (subtype V or P puts the first head under
-- vendors or parties, SecondHeadType names the second's kind); then the company's voucher settings (a voucher in
-- each of two companies when Multivoucher is YES); then the approval's GST input, when it has one. An approval
-- that is not approved gives no rows.
CREATE TABLE CompanyVoucherSettings (
    Company VARCHAR(200) NOT NULL PRIMARY KEY,
    Multivoucher VARCHAR(5) NOT NULL DEFAULT 'NO', SecondAldevex VARCHAR(100) NULL, SecondAldevexCode VARCHAR(20) NULL,
    FirstcompanyCode VARCHAR(20) NULL, vccode1 VARCHAR(10) NULL, vccode2 VARCHAR(10) NULL,
    cgsthead VARCHAR(10) NULL, sgsthead VARCHAR(10) NULL, igsthead VARCHAR(10) NULL
);

DELIMITER //
CREATE PROCEDURE GetApprovalDetails_Voucher(IN Appid VARCHAR(50))
BEGIN
    SELECT a.app_id, a.remarks, c.AldevexName AS dbname, a.due_date, IFNULL(a.yatravouchno, '') AS yatravouchno,
        IFNULL(a.subtype, '') AS subtype, IFNULL(a.AldevexCode, '') AS AldevexCode, IFNULL(a.SecondHeadType, '') AS SecondHeadType,
        IFNULL(a.SecondAldevexCode, '') AS SecondAldevexCode, a.amount AS Amount, IFNULL(a.billdate, '') AS billdate
    FROM approvals a JOIN Companies c ON c.Company = a.company
    WHERE CAST(a.app_id AS CHAR) = Appid AND a.status = 'Approved';
    SELECT IFNULL(s.SecondAldevex, '') AS SecondAldevex, IFNULL(s.SecondAldevexCode, '') AS SecondAldevexCode,
        IFNULL(s.FirstcompanyCode, '') AS FirstcompanyCode, IFNULL(s.Multivoucher, 'NO') AS Multivoucher,
        IFNULL(s.vccode1, '') AS vccode1, IFNULL(s.vccode2, '') AS vccode2
    FROM approvals a LEFT JOIN CompanyVoucherSettings s ON s.Company = a.company
    WHERE CAST(a.app_id AS CHAR) = Appid AND a.status = 'Approved';
    SELECT a.gst_input AS gstinput, s.cgsthead, s.sgsthead, s.igsthead, a.CGST AS cgst, a.SGST AS sgst, a.IGST AS igst,
        a.gst_on AS gston
    FROM approvals a LEFT JOIN CompanyVoucherSettings s ON s.Company = a.company
    WHERE CAST(a.app_id AS CHAR) = Appid AND a.status = 'Approved' AND IFNULL(a.gst_input, '') <> '';
END //
DELIMITER ;

-- Portal vendors (PostDynamic 309/1135 SavePostDynamicData, saved to the table the button's fields
-- name): a vendor saved on the portal is added to, or updated in, the vendors whose payments are raised
-- (vendor_due_date).
CREATE TABLE PortalVendors (
    RefNo VARCHAR(50) NOT NULL PRIMARY KEY, VendorName VARCHAR(200) NOT NULL DEFAULT '', Mobile VARCHAR(20) NULL,
    Email VARCHAR(200) NULL, PAN VARCHAR(20) NULL, GSTNo VARCHAR(20) NULL, DueDay INT NULL
);

DELIMITER //
CREATE PROCEDURE Add_UpdatePortalVendor(IN refno VARCHAR(50))
BEGIN
    INSERT INTO vendor_due_date (refno, vendor, due_day)
    SELECT v.RefNo, v.VendorName, v.DueDay FROM PortalVendors v WHERE v.RefNo = refno
    ON DUPLICATE KEY UPDATE vendor = VALUES(vendor), due_day = VALUES(due_day);
    SELECT d.refno, d.vendor, d.due_day FROM vendor_due_date d WHERE d.refno = refno;
END //
DELIMITER ;

-- Job: PostDynamic's supplier commission view (309/2790, GetCommissions): an insurance company's commissions.
CREATE TABLE sup_commission (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    sup_id VARCHAR(50) NULL, company VARCHAR(100) NOT NULL, product VARCHAR(100) NULL, start_date DATE NULL, end_date DATE NULL,
    basic_per DECIMAL(9,2) NULL, tp_per DECIMAL(9,2) NULL, flat_com DECIMAL(18,2) NULL, com_type VARCHAR(20) NULL,
    com_rec_type VARCHAR(20) NULL, status VARCHAR(5) NULL
);

-- Job: PostDynamic's credit card view (309/2824, GetCC): the cards of a party's ledger code.
CREATE TABLE credit_cards (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    owner VARCHAR(200) NULL, card_no VARCHAR(30) NULL, Bank VARCHAR(100) NULL, Category VARCHAR(50) NULL,
    `limit` DECIMAL(18,2) NULL, status VARCHAR(20) NULL, ifsc_code VARCHAR(20) NULL, aldevex_code VARCHAR(50) NOT NULL,
    company_name VARCHAR(200) NULL, Accno VARCHAR(30) NULL, benef VARCHAR(200) NULL
);

DELIMITER //

-- Job: PostDynamic's entries of a record for its voucher (296/2725, entriesbyidforvoucher): the accounting
-- entries that the record's saves registered (InsertInAldevex).
CREATE PROCEDURE entriesbyidforvoucher(IN recordid VARCHAR(100))
BEGIN
    SELECT a.RecID, a.ModuleID, a.MainID, a.Type, a.Billno, a.Dbname, a.Userid, a.UpdateDate
    FROM CommonDB_For_UI.AldevexEntries a WHERE a.MainID = recordid ORDER BY a.RecID;
END //

DELIMITER ;

DELIMITER //

-- Job: saving an approval (module 334) with its GST bills (table 2776): the approval's GST entry, taken as
-- one row per approval (ApprovalsGST's key), replaced on each save.
CREATE PROCEDURE updateapprovalsgst(IN app_id VARCHAR(20), IN billno VARCHAR(100), IN billdate VARCHAR(30),
    IN billamount VARCHAR(30), IN gston VARCHAR(30), IN rate VARCHAR(30), IN cgst VARCHAR(30), IN sgst VARCHAR(30),
    IN igst VARCHAR(30), IN vengstnumber VARCHAR(15), IN gst_frm VARCHAR(20), IN gst_to VARCHAR(20), IN gst_input VARCHAR(10),
    IN report_type VARCHAR(20), IN account_of VARCHAR(200), IN fileperiodfrom VARCHAR(30), IN fileperiodto VARCHAR(30),
    IN mainbillno VARCHAR(100))
BEGIN
    REPLACE INTO ApprovalsGST (app_id, account_of, billno, billdate, mainbillno, vengstnumber, report_type, gst_input, gst_frm,
        gst_on, gst_rate, CGST, SGST, IGST, bill_amount, FilePeriodFrom, FilePeriodTo)
    VALUES (app_id, IFNULL(account_of, ''), IFNULL(billno, ''), NULLIF(billdate, ''), IFNULL(mainbillno, ''),
        IFNULL(vengstnumber, ''), IFNULL(NULLIF(report_type, ''), 'GSTR-2'), IFNULL(NULLIF(gst_input, ''), 'yes'), NULLIF(gst_frm, ''),
        IFNULL(NULLIF(gston, ''), 0), IFNULL(NULLIF(rate, ''), 0), IFNULL(NULLIF(cgst, ''), 0), IFNULL(NULLIF(sgst, ''), 0),
        IFNULL(NULLIF(igst, ''), 0), IFNULL(NULLIF(billamount, ''), 0), NULLIF(fileperiodfrom, ''), NULLIF(fileperiodto, ''));
END //

DELIMITER ;

-- The finance drill-down of a notification (GetTransactions/GetTransactionsENC, InputType NOTIFICATION),
-- approval ids, and what a bank statement's line paid (UploadTransWithMapping's ApproveApproval).
DELIMITER //

-- The open approvals of the notification's payee (Value, its Category) due by Today, as CalcNotification counts them.
CREATE PROCEDURE GetNotificationTransactions(IN Value VARCHAR(200), IN InputType VARCHAR(50), IN Userid VARCHAR(100), IN Today DATE)
BEGIN
    SELECT a.due_date AS TransDate, CONCAT_WS(' ', a.app_id, a.payment_type, a.status) AS Description, 'DR' AS DrCr, a.amount AS Amount
    FROM approvals a
    WHERE a.company = Value AND a.status NOT IN ('Approved', 'Rejected') AND a.due_date <= Today
    ORDER BY a.due_date, a.app_id;
END //

-- The next approval id: AP, the year, the month and the next number of the APPROVAL counter (AP2026165054).
CREATE FUNCTION NextApprovalID() RETURNS VARCHAR(30)
BEGIN
    INSERT INTO IDCounters (InputType, cnt) VALUES ('APPROVAL', 1) ON DUPLICATE KEY UPDATE cnt = IDCounters.cnt + 1;
    RETURN CONCAT('AP', YEAR(NOW()), MONTH(NOW()), (SELECT c.cnt FROM IDCounters c WHERE c.InputType = 'APPROVAL'));
END //

-- An approval inserted without an id gets the next one.
CREATE TRIGGER approvals_app_id BEFORE INSERT ON approvals FOR EACH ROW
BEGIN
    IF IFNULL(NEW.app_id, '') = '' THEN
        SET NEW.app_id = NextApprovalID();
    END IF;
END //

-- A voucher posted for an approval (APPROVAL), an IR entry (AGTCOM) or an agent's payment request (PAYID): the
-- id is marked paid with the voucher; an approval adds the amount paid and the remark to its remarks.
CREATE PROCEDURE CheckIDForApprove(IN vouchno VARCHAR(50), IN type VARCHAR(10), IN amount VARCHAR(30), IN appid VARCHAR(50),
    IN IDType VARCHAR(20), IN Paymentdate VARCHAR(30), IN Message VARCHAR(1000), IN Userid VARCHAR(100))
BEGIN
    IF IDType = 'APPROVAL' THEN
        UPDATE approvals a SET a.status = 'Approved', a.amount_paid = a.amount_paid + amount, a.yatravouchno = vouchno,
            a.yatravouchertype = type, a.remarks = CONCAT_WS(' ', NULLIF(a.remarks, ''), Message)
        WHERE a.app_id = appid;
    ELSEIF IDType = 'AGTCOM' THEN
        UPDATE IRDetails i SET i.Status = 'PAID', i.Vouchno = vouchno, i.Remarks = Message WHERE i.ComID = appid;
    ELSEIF IDType = 'PAYID' THEN
        UPDATE PTS_B2B.Agent_Payment_Request p SET p.STATUS = 'APPROVED', p.Voucherno = vouchno, p.vouchertype = type
        WHERE p.pay_id = appid;
    END IF;
END //

DELIMITER ;
