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

-- The conditions of a module's button: tables read (filters from posted fields or static values),
-- their columns, the checks made in Seqno order (each adds the operator that held to a symbol),
-- and per symbol the status, colour and section written to the record.
CREATE TABLE DynamicCondColumns (
    Moduleid INT NOT NULL,
    Button_tabid INT NOT NULL,
    Seqno INT NOT NULL,
    TableSeq INT NOT NULL,
    Alias VARCHAR(20) NOT NULL,
    Colname VARCHAR(100) NOT NULL
);

CREATE TABLE DynamicCondTables (
    Moduleid INT NOT NULL,
    Button_tabid INT NOT NULL,
    TableSeq INT NOT NULL,
    Alias VARCHAR(20) NOT NULL,
    Colname VARCHAR(100) NOT NULL,
    operationperform VARCHAR(10) NOT NULL DEFAULT '=',
    IsStaticValue BOOLEAN NOT NULL DEFAULT 0,
    Defaultvalue VARCHAR(200) NOT NULL DEFAULT '',
    FilterField VARCHAR(20) NOT NULL DEFAULT '',
    dbname VARCHAR(100) NOT NULL,
    tablename VARCHAR(100) NOT NULL,
    Servername VARCHAR(50) NOT NULL DEFAULT '',
    IsDbDynamic BOOLEAN NOT NULL DEFAULT 0,
    IsDBYearisFin BOOLEAN NOT NULL DEFAULT 0,
    IsYearaddinDb BOOLEAN NOT NULL DEFAULT 0,
    PeriodFieldforDb VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE DynamicCondMapping (
    Moduleid INT NOT NULL,
    Button_tabid INT NOT NULL,
    Seqno INT NOT NULL,
    tableseq INT NOT NULL,
    colname VARCHAR(100) NOT NULL,
    fieldtype VARCHAR(20) NOT NULL,
    cond1 VARCHAR(5) NOT NULL DEFAULT '',
    cond2 VARCHAR(5) NOT NULL DEFAULT '',
    cond3 VARCHAR(5) NOT NULL DEFAULT '',
    cond4 VARCHAR(5) NOT NULL DEFAULT '',
    condmatchingseq VARCHAR(10) NOT NULL DEFAULT '0',
    SkipCondSeqifMatch VARCHAR(50) NOT NULL DEFAULT '',
    IsStaticValue BOOLEAN NOT NULL DEFAULT 0,
    Defaultvalue VARCHAR(200) NOT NULL DEFAULT '',
    isNested BOOLEAN NOT NULL DEFAULT 0,
    NestDbname VARCHAR(100) NOT NULL DEFAULT '',
    Nesttablename VARCHAR(100) NOT NULL DEFAULT '',
    nestcolname VARCHAR(100) NOT NULL DEFAULT ''
);

CREATE TABLE DynamicCondResults (
    Moduleid INT NOT NULL,
    Button_tabid INT NOT NULL,
    ConditionSymbol VARCHAR(50) NOT NULL,
    Statuscol VARCHAR(100) NOT NULL,
    Status VARCHAR(50) NOT NULL,
    colorcode VARCHAR(20) NOT NULL,
    colorname VARCHAR(50) NOT NULL,
    servername VARCHAR(50) NOT NULL DEFAULT '',
    dbname VARCHAR(100) NOT NULL,
    tablename VARCHAR(100) NOT NULL,
    maincol VARCHAR(100) NOT NULL,
    MainColFieldid VARCHAR(20) NOT NULL,
    sectioncode VARCHAR(50) NOT NULL DEFAULT '',
    Message VARCHAR(500) NOT NULL DEFAULT ''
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

CREATE PROCEDURE GetDynamicCond(IN Moduleid INT, IN Button_tabid INT)
BEGIN
    SELECT c.Seqno, c.TableSeq, c.Alias, c.Colname FROM DynamicCondColumns c
    WHERE c.Moduleid = Moduleid AND c.Button_tabid = Button_tabid ORDER BY c.TableSeq, c.Seqno;
    SELECT r.ConditionSymbol, r.Statuscol, r.Status, r.colorcode, r.colorname, r.servername, r.dbname, r.tablename,
           r.maincol, r.MainColFieldid, r.sectioncode, r.Message
    FROM DynamicCondResults r WHERE r.Moduleid = Moduleid AND r.Button_tabid = Button_tabid;
    SELECT t.TableSeq, t.Alias, t.Colname, t.operationperform, t.IsStaticValue, t.Defaultvalue, t.FilterField, t.dbname,
           t.tablename, t.Servername, t.IsDbDynamic, t.IsDBYearisFin, t.IsYearaddinDb, t.PeriodFieldforDb
    FROM DynamicCondTables t WHERE t.Moduleid = Moduleid AND t.Button_tabid = Button_tabid ORDER BY t.TableSeq;
    SELECT m.tableseq, m.Seqno, m.colname, m.fieldtype, m.cond1, m.cond2, m.cond3, m.cond4, m.condmatchingseq,
           m.SkipCondSeqifMatch, m.IsStaticValue, m.Defaultvalue, m.isNested, m.NestDbname, m.Nesttablename, m.nestcolname
    FROM DynamicCondMapping m WHERE m.Moduleid = Moduleid AND m.Button_tabid = Button_tabid ORDER BY m.Seqno;
END //

DELIMITER ;
