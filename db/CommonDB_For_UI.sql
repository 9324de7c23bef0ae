-- CommonDB_For_UI (connection strings CommonDB_For_UI, CLOUD, MasterDB, ...): the UI's common data.
-- Procedure parameters carry the names the C# passes; columns are always qualified by a table alias.

-- The `test` route stores its compressed bytes here (updatebyte: update testtable2 set col3=@col3).
CREATE TABLE testtable2 (
    col1 INT AUTO_INCREMENT PRIMARY KEY,
    col3 LONGBLOB NULL
);
INSERT INTO testtable2 (col3) VALUES (NULL);

-- SMS gateways by message type: GetSMSData answers the gateway (APIURL, Username, Pass), then the
-- sender header and DLT template.
CREATE TABLE SMSSettings (
    Type VARCHAR(50) NOT NULL PRIMARY KEY,
    APIURL VARCHAR(500) NOT NULL,
    Username VARCHAR(100) NOT NULL,
    Pass VARCHAR(100) NOT NULL,
    Headerid VARCHAR(20) NOT NULL,
    TemplateID VARCHAR(50) NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetSMSData(IN Type VARCHAR(50))
BEGIN
    SELECT s.APIURL, s.Username, s.Pass FROM SMSSettings s WHERE s.Type = Type;
    SELECT s.Headerid, s.TemplateID FROM SMSSettings s WHERE s.Type = Type;
END //

DELIMITER ;

-- Payment approvals, compliance calendar, notifications and the approval condition run (testcond).
-- Calendar: the month's events by calendar type (a Colname names the flag column of
-- CalenderCompanies that picks the companies of an event without one), the types, their colours,
-- sub-type colours, and what was done: report uploads, INSURANCE's approvals, airline and bank
-- reconciliations.
CREATE TABLE CalenderTypes (
    CalenderType VARCHAR(50) NOT NULL PRIMARY KEY,
    ReportID VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE CalenderColors (
    CalenderType VARCHAR(50) NOT NULL,
    ColorCode VARCHAR(20) NOT NULL,
    ColorName VARCHAR(50) NOT NULL,
    CondName VARCHAR(100) NOT NULL
);

CREATE TABLE CalenderSubtypes (
    calendersubtype VARCHAR(100) NOT NULL PRIMARY KEY,
    Calendercolor VARCHAR(20) NOT NULL
);

CREATE TABLE CalenderCompanies (
    Company_name VARCHAR(200) NOT NULL PRIMARY KEY,
    TDS BOOLEAN NOT NULL DEFAULT 0,
    GST BOOLEAN NOT NULL DEFAULT 0,
    ESIC BOOLEAN NOT NULL DEFAULT 0,
    EPF BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE CalenderEvents (
    sno INT AUTO_INCREMENT PRIMARY KEY,
    CalenderType VARCHAR(50) NOT NULL,
    Type VARCHAR(100) NOT NULL,
    Subtype VARCHAR(100) NOT NULL DEFAULT '',
    Description VARCHAR(500) NOT NULL DEFAULT '',
    Company_name VARCHAR(200) NOT NULL DEFAULT '',
    Colname VARCHAR(50) NOT NULL DEFAULT '',
    EventDate DATE NOT NULL,
    dateflag DATE NOT NULL DEFAULT '1900-01-01',
    Colorcode VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE CalenderReportUploads (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Uploaddate DATE NOT NULL,
    ReportType VARCHAR(100) NOT NULL,
    company VARCHAR(200) NOT NULL,
    ReportUpload INT NOT NULL DEFAULT 0,
    Screenshot INT NOT NULL DEFAULT 0
);

CREATE TABLE AirlineReconciliation (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Transaction_date DATE NOT NULL,
    Airline VARCHAR(100) NOT NULL,
    Login_id VARCHAR(100) NOT NULL,
    Status VARCHAR(30) NOT NULL,
    Ticket_Type VARCHAR(50) NOT NULL DEFAULT ''
);

CREATE TABLE BankReconciliation (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    bank_date DATE NOT NULL,
    bank_name VARCHAR(100) NOT NULL,
    acc_no VARCHAR(50) NOT NULL,
    Status VARCHAR(30) NOT NULL
);

-- A user's notifications of the day, one row per type and category, kept up to date.
CREATE TABLE Notifications (
    UserID VARCHAR(100) NOT NULL,
    NotificationType VARCHAR(100) NOT NULL,
    Category VARCHAR(200) NOT NULL,
    cnt INT NOT NULL,
    RecieveHours INT NOT NULL,
    RecieveDate DATETIME NOT NULL,
    TodayDate DATE NOT NULL,
    PRIMARY KEY (UserID, NotificationType, Category, TodayDate)
);

DELIMITER //

CREATE PROCEDURE GetCalenderData(IN fromdate DATE, IN EndDate DATE, IN Userid VARCHAR(100))
BEGIN
    SELECT e.sno, e.CalenderType, e.Type, e.Subtype, e.Description, e.Company_name, e.Colname, e.EventDate,
           e.dateflag, e.Colorcode
    FROM CalenderEvents e
    WHERE e.EventDate BETWEEN fromdate AND EndDate
    ORDER BY e.EventDate, e.sno;
    SELECT c.Company_name, c.TDS, c.GST, c.ESIC, c.EPF FROM CalenderCompanies c ORDER BY c.Company_name;
    SELECT t.CalenderType, t.ReportID FROM CalenderTypes t ORDER BY t.CalenderType;
    SELECT c.CalenderType, c.ColorCode, c.ColorName, c.CondName FROM CalenderColors c;
    SELECT fromdate AS FromDate, EndDate AS ToDate;
    SELECT s.calendersubtype, s.Calendercolor FROM CalenderSubtypes s;
END //

CREATE PROCEDURE GetDetailsforCalender(IN Periodfrm DATE, IN Periodto DATE, IN Userid VARCHAR(100))
BEGIN
    SELECT u.Uploaddate, u.ReportType, u.company, u.ReportUpload, u.Screenshot
    FROM CalenderReportUploads u WHERE u.Uploaddate BETWEEN Periodfrm AND Periodto;
    SELECT a.due_date, a.company, a.payment_type, a.account_of, a.status
    FROM INSURANCE.approvals a WHERE a.due_date BETWEEN Periodfrm AND Periodto;
    SELECT r.Transaction_date, r.Airline, r.Login_id, r.Status, r.Ticket_Type
    FROM AirlineReconciliation r WHERE r.Transaction_date BETWEEN Periodfrm AND Periodto;
    SELECT b.bank_date, b.bank_name, b.acc_no, b.Status
    FROM BankReconciliation b WHERE b.bank_date BETWEEN Periodfrm AND Periodto;
END //

CREATE PROCEDURE InsertNotifications(IN UserID VARCHAR(100), IN NotificationType VARCHAR(100), IN Category VARCHAR(200),
    IN cnt INT, IN RecieveHours INT, IN RecieveDate DATETIME, IN TodayDate DATE)
BEGIN
    DELETE n FROM Notifications n
    WHERE n.UserID = UserID AND n.NotificationType = NotificationType AND n.Category = Category AND n.TodayDate = TodayDate;
    INSERT INTO Notifications (UserID, NotificationType, Category, cnt, RecieveHours, RecieveDate, TodayDate)
    VALUES (UserID, NotificationType, Category, cnt, RecieveHours, RecieveDate, TodayDate);
END //

CREATE PROCEDURE GetNotifications(IN UserID VARCHAR(100), IN Today DATE)
BEGIN
    SELECT n.NotificationType, n.Category, n.cnt, n.RecieveHours, n.RecieveDate
    FROM Notifications n
    WHERE n.UserID = UserID AND n.TodayDate = Today AND n.cnt > 0
    ORDER BY n.NotificationType, n.Category;
END //

DELIMITER ;
