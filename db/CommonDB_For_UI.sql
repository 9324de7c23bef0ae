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

-- Financial stats (issue 17): the balance-sheet heads (SearchType 'BL': Col1 the head's name,
-- Col2 its GL_MAIN digit) that GetStats sums from the ledgers, and the record screen (module) that
-- opens each voucher type (dbo.GetModuleID).
CREATE TABLE DropdownItemsValue (
    SearchType VARCHAR(50) NOT NULL,
    Col1 VARCHAR(200) NOT NULL,
    Col2 VARCHAR(200) NOT NULL,
    PRIMARY KEY (SearchType, Col2)
);

CREATE TABLE VoucherTypeModules (
    VC_TYPE VARCHAR(10) NOT NULL PRIMARY KEY,
    ModuleID INT NOT NULL
);

DELIMITER //

CREATE FUNCTION GetModuleID(VcType VARCHAR(10)) RETURNS INT
READS SQL DATA
BEGIN
    RETURN (SELECT m.ModuleID FROM VoucherTypeModules m WHERE m.VC_TYPE = VcType);
END //

DELIMITER ;

-- Dynamic reports (issue 17): the reports of each menu (DynamicReportList), one row per column of
-- a report (DynamicReports: where it is read from, how it is shown, charted and filtered), the
-- databases and tables a report reads (DynamicReportSelectedDB) and the file types a report that
-- takes Excel uploads accepts. Saving a report disables its columns and tables, then saves the
-- posted ones active again.
CREATE TABLE DynamicReportList (
    ReportID INT AUTO_INCREMENT PRIMARY KEY,
    Reportname VARCHAR(200) NOT NULL,
    Userid VARCHAR(100) NOT NULL,
    Createdon DATETIME NOT NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    MainMenuID INT NOT NULL,
    MainMenuName VARCHAR(200) NOT NULL DEFAULT '',
    MenuId INT NOT NULL,
    MenuName VARCHAR(200) NOT NULL DEFAULT '',
    ReportTitlePosition VARCHAR(20) NOT NULL DEFAULT '',
    Isreadonly BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE DynamicReports (
    RecNo INT AUTO_INCREMENT PRIMARY KEY,
    ReportID INT NOT NULL,
    Reportname VARCHAR(200) NOT NULL,
    HeadingName VARCHAR(500) NOT NULL DEFAULT '',
    IsMultipleChart BOOLEAN NOT NULL DEFAULT 0,
    ServerName VARCHAR(50) NOT NULL DEFAULT '',
    Dbname VARCHAR(100) NOT NULL,
    Tabname VARCHAR(100) NOT NULL,
    Colname VARCHAR(100) NOT NULL,
    Ischecked BOOLEAN NOT NULL DEFAULT 0,
    Seqno INT NOT NULL DEFAULT 0,
    IsChartColumn BOOLEAN NOT NULL DEFAULT 0,
    ChartColumnType VARCHAR(50) NOT NULL DEFAULT '',
    JoiningDbname VARCHAR(100) NOT NULL DEFAULT '',
    JoiningTable VARCHAR(100) NOT NULL DEFAULT '',
    JoiningCol VARCHAR(100) NOT NULL DEFAULT '',
    Userid VARCHAR(100) NOT NULL,
    Createdon DATETIME NOT NULL,
    MenuID INT NOT NULL,
    MenuName VARCHAR(200) NOT NULL DEFAULT '',
    SubMenuID INT NOT NULL,
    SubMenuName VARCHAR(200) NOT NULL DEFAULT '',
    InputType VARCHAR(50) NOT NULL DEFAULT '',
    MarkasFilter BOOLEAN NOT NULL DEFAULT 0,
    ChartOperationType VARCHAR(50) NOT NULL DEFAULT '',
    AggFuncApplied VARCHAR(50) NOT NULL DEFAULT '',
    ChartjoinCols VARCHAR(500) NOT NULL DEFAULT '',
    IsMandtory BOOLEAN NOT NULL DEFAULT 0,
    IsHyperlink BOOLEAN NOT NULL DEFAULT 0,
    RecordLinkPath VARCHAR(500) NOT NULL DEFAULT '',
    IsMaincol BOOLEAN NOT NULL DEFAULT 0,
    IsExcelUpload BOOLEAN NOT NULL DEFAULT 0,
    ReadServername VARCHAR(50) NOT NULL DEFAULT '',
    ReadDBName VARCHAR(100) NOT NULL DEFAULT '',
    ReadTableName VARCHAR(100) NOT NULL DEFAULT '',
    ReadColname VARCHAR(100) NOT NULL DEFAULT '',
    IsAutoGenerateCol BOOLEAN NOT NULL DEFAULT 0,
    IsActive BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE DynamicReportSelectedDB (
    ReportID INT NOT NULL,
    Dbname VARCHAR(100) NOT NULL,
    Tablename VARCHAR(100) NOT NULL,
    Userid VARCHAR(100) NOT NULL,
    Createdon DATETIME NOT NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    PRIMARY KEY (ReportID, Dbname, Tablename)
);

CREATE TABLE ReportUploadTypes (
    ReportID INT NOT NULL,
    UploadTypes VARCHAR(50) NOT NULL
);

-- The fields of the dynamic modules (screens); a report's columns become fields of its menu's module.
CREATE TABLE ModuleFieldID_New (
    FieldID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    ModuleName VARCHAR(200) NOT NULL DEFAULT '',
    FieldName VARCHAR(200) NOT NULL,
    FieldType VARCHAR(50) NOT NULL DEFAULT '',
    ServerName VARCHAR(50) NOT NULL DEFAULT '',
    Dbname VARCHAR(100) NOT NULL DEFAULT '',
    TabName VARCHAR(100) NOT NULL DEFAULT '',
    Colname VARCHAR(100) NOT NULL DEFAULT '',
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    Createdon DATETIME NOT NULL,
    Seqno INT NOT NULL DEFAULT 0,
    IsMainCol BOOLEAN NOT NULL DEFAULT 0,
    Width VARCHAR(20) NOT NULL DEFAULT '0',
    IsMandatory BOOLEAN NOT NULL DEFAULT 0,
    ValueType VARCHAR(50) NOT NULL DEFAULT '',
    LeftPos VARCHAR(20) NOT NULL DEFAULT '0',
    TopPos VARCHAR(20) NOT NULL DEFAULT '0',
    Height VARCHAR(20) NOT NULL DEFAULT '0',
    IsDependent BOOLEAN NOT NULL DEFAULT 0,
    ParentID VARCHAR(20) NOT NULL DEFAULT '0',
    DefaultVisibility BOOLEAN NOT NULL DEFAULT 1,
    LinkCol VARCHAR(100) NOT NULL DEFAULT '',
    ReadServername VARCHAR(50) NOT NULL DEFAULT '',
    ReadDbname VARCHAR(100) NOT NULL DEFAULT '',
    ReadTabname VARCHAR(100) NOT NULL DEFAULT '',
    ReadColname VARCHAR(100) NOT NULL DEFAULT '',
    IsExcelUpload BOOLEAN NOT NULL DEFAULT 0,
    IsAutoGenerateCol BOOLEAN NOT NULL DEFAULT 0
);

-- Which columns of a module's (and button's) table are shown.
CREATE TABLE TableWidths (
    ModuleID INT NOT NULL,
    ButtonID INT NOT NULL DEFAULT 0,
    Colname VARCHAR(100) NOT NULL,
    Userid VARCHAR(100) NOT NULL,
    IsDisplay BOOLEAN NOT NULL DEFAULT 1,
    UpdateDate DATETIME NOT NULL,
    PRIMARY KEY (ModuleID, ButtonID, Colname)
);

DELIMITER //

CREATE PROCEDURE Add_UpdateReportList(IN Userid VARCHAR(100), IN ReportID INT, IN Reportname VARCHAR(200),
    IN Createdon VARCHAR(30), IN isactive BOOLEAN, IN MainMenuID INT, IN MainMenuName VARCHAR(200), IN MenuId INT,
    IN MenuName VARCHAR(200))
BEGIN
    IF IFNULL(ReportID, 0) = 0 THEN
        INSERT INTO DynamicReportList (Reportname, Userid, Createdon, IsActive, MainMenuID, MainMenuName, MenuId, MenuName)
        VALUES (Reportname, Userid, Createdon, isactive, MainMenuID, IFNULL(MainMenuName, ''), MenuId, IFNULL(MenuName, ''));
        SELECT LAST_INSERT_ID() AS ReportID;
    ELSE
        UPDATE DynamicReportList r SET r.Reportname = Reportname, r.IsActive = isactive, r.MainMenuID = MainMenuID,
            r.MainMenuName = IFNULL(MainMenuName, ''), r.MenuId = MenuId, r.MenuName = IFNULL(MenuName, '')
        WHERE r.ReportID = ReportID;
        SELECT ReportID AS ReportID;
    END IF;
END //

CREATE PROCEDURE DisableReport(IN ReportID INT, IN Userid VARCHAR(100))
BEGIN
    UPDATE DynamicReports r SET r.IsActive = 0 WHERE r.ReportID = ReportID;
    UPDATE DynamicReportSelectedDB s SET s.IsActive = 0 WHERE s.ReportID = ReportID;
END //

-- YES when the column numbers itself (an identity / AUTO_INCREMENT column).
CREATE PROCEDURE GetIdentityStatus(IN dbname VARCHAR(100), IN tablename VARCHAR(100), IN colname VARCHAR(100))
BEGIN
    SELECT IF(c.EXTRA LIKE '%auto_increment%', 'YES', 'NO') AS IsIdentity
    FROM information_schema.COLUMNS c
    WHERE c.TABLE_SCHEMA = LOWER(dbname) AND LOWER(c.TABLE_NAME) = LOWER(tablename) AND c.COLUMN_NAME = colname;
END //

CREATE PROCEDURE Add_UpdateReport(IN Userid VARCHAR(100), IN ReportID INT, IN Reportname VARCHAR(200),
    IN HeadingName VARCHAR(500), IN IsMultipleChart BOOLEAN, IN Dbname VARCHAR(100), IN Tabname VARCHAR(100),
    IN Colname VARCHAR(100), IN Ischecked BOOLEAN, IN Seqno INT, IN IsChartColumn BOOLEAN, IN ChartColumnType VARCHAR(50),
    IN JoiningDbname VARCHAR(100), IN JoiningTable VARCHAR(100), IN JoiningCol VARCHAR(100), IN Createdon VARCHAR(30),
    IN MenuID INT, IN MenuName VARCHAR(200), IN SubMenuID INT, IN SubMenuName VARCHAR(200), IN Inputtype VARCHAR(50),
    IN MarkasFilter BOOLEAN, IN ChartOperationType VARCHAR(50), IN AggFuncApplied VARCHAR(50), IN ChartjoinCols VARCHAR(500),
    IN IsMandtory BOOLEAN, IN IsHyperlink BOOLEAN, IN RecordLinkPath VARCHAR(500), IN ServerName VARCHAR(50),
    IN IsMaincol BOOLEAN, IN IsExcelUpload BOOLEAN, IN ReadServername VARCHAR(50), IN ReadDBName VARCHAR(100),
    IN ReadTableName VARCHAR(100), IN ReadColname VARCHAR(100), IN IsAutoGenerateCol BOOLEAN)
BEGIN
    DELETE r FROM DynamicReports r
    WHERE r.ReportID = ReportID AND r.Dbname = Dbname AND r.Tabname = Tabname AND r.Colname = Colname;
    INSERT INTO DynamicReports (ReportID, Reportname, HeadingName, IsMultipleChart, ServerName, Dbname, Tabname, Colname,
        Ischecked, Seqno, IsChartColumn, ChartColumnType, JoiningDbname, JoiningTable, JoiningCol, Userid, Createdon, MenuID,
        MenuName, SubMenuID, SubMenuName, InputType, MarkasFilter, ChartOperationType, AggFuncApplied, ChartjoinCols,
        IsMandtory, IsHyperlink, RecordLinkPath, IsMaincol, IsExcelUpload, ReadServername, ReadDBName, ReadTableName,
        ReadColname, IsAutoGenerateCol, IsActive)
    VALUES (ReportID, Reportname, IFNULL(HeadingName, ''), IsMultipleChart, IFNULL(ServerName, ''), Dbname, Tabname, Colname,
        Ischecked, Seqno, IsChartColumn, IFNULL(ChartColumnType, ''), IFNULL(JoiningDbname, ''), IFNULL(JoiningTable, ''),
        IFNULL(JoiningCol, ''), Userid, Createdon, MenuID, IFNULL(MenuName, ''), SubMenuID, IFNULL(SubMenuName, ''),
        IFNULL(Inputtype, ''), MarkasFilter, IFNULL(ChartOperationType, ''), IFNULL(AggFuncApplied, ''),
        IFNULL(ChartjoinCols, ''), IsMandtory, IsHyperlink, IFNULL(RecordLinkPath, ''), IsMaincol, IsExcelUpload,
        IFNULL(ReadServername, ''), IFNULL(ReadDBName, ''), IFNULL(ReadTableName, ''), IFNULL(ReadColname, ''),
        IsAutoGenerateCol, 1);
END //

-- A report column as a field of the menu's module, added once per module and column.
CREATE PROCEDURE InsertModuleFieldsDynamic(IN Userid VARCHAR(100), IN ModuleID INT, IN ModuleName VARCHAR(200),
    IN FieldName VARCHAR(200), IN FieldType VARCHAR(50), IN ServerName VARCHAR(50), IN Dbname VARCHAR(100),
    IN TabName VARCHAR(100), IN Colname VARCHAR(100), IN IsActive BOOLEAN, IN Createdon VARCHAR(30), IN Seqno INT,
    IN IsMainCol BOOLEAN, IN Width VARCHAR(20), IN IsMandatory BOOLEAN, IN ValueType VARCHAR(50), IN LeftPos VARCHAR(20),
    IN TopPos VARCHAR(20), IN Height VARCHAR(20), IN IsDependent BOOLEAN, IN ParentID VARCHAR(20),
    IN DefaultVisibility BOOLEAN, IN LinkCol VARCHAR(100), IN ReadServername VARCHAR(50), IN ReadDbname VARCHAR(100),
    IN ReadTabname VARCHAR(100), IN ReadColname VARCHAR(100), IN IsExcelUpload BOOLEAN, IN IsAutoGenerateCol BOOLEAN)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM ModuleFieldID_New f WHERE f.ModuleID = ModuleID AND f.Dbname = Dbname
                   AND f.TabName = TabName AND f.Colname = Colname) THEN
        INSERT INTO ModuleFieldID_New (ModuleID, ModuleName, FieldName, FieldType, ServerName, Dbname, TabName, Colname,
            IsActive, Createdon, Seqno, IsMainCol, Width, IsMandatory, ValueType, LeftPos, TopPos, Height, IsDependent,
            ParentID, DefaultVisibility, LinkCol, ReadServername, ReadDbname, ReadTabname, ReadColname, IsExcelUpload,
            IsAutoGenerateCol)
        VALUES (ModuleID, IFNULL(ModuleName, ''), FieldName, IFNULL(FieldType, ''), IFNULL(ServerName, ''), Dbname, TabName,
            Colname, IsActive, Createdon, Seqno, IsMainCol, Width, IsMandatory, ValueType, LeftPos, TopPos, Height,
            IsDependent, ParentID, DefaultVisibility, LinkCol, IFNULL(ReadServername, ''), Dbname, TabName, Colname,
            IsExcelUpload, IsAutoGenerateCol);
    END IF;
END //

CREATE PROCEDURE AddReportSelectedDB(IN Userid VARCHAR(100), IN ReportID INT, IN Dbname VARCHAR(100),
    IN Tablename VARCHAR(100), IN Createdon VARCHAR(30))
BEGIN
    INSERT INTO DynamicReportSelectedDB (ReportID, Dbname, Tablename, Userid, Createdon, IsActive)
    VALUES (ReportID, Dbname, Tablename, Userid, Createdon, 1)
    ON DUPLICATE KEY UPDATE DynamicReportSelectedDB.IsActive = 1, DynamicReportSelectedDB.Userid = VALUES(Userid),
        DynamicReportSelectedDB.Createdon = VALUES(Createdon);
END //

CREATE PROCEDURE GetDynamicReports(IN Userid VARCHAR(100), IN MainMenuID INT, IN MenuID INT)
BEGIN
    SELECT r.ReportID AS Reportid, r.Reportname
    FROM DynamicReportList r
    WHERE r.MainMenuID = MainMenuID AND r.MenuId = MenuID AND r.IsActive = 1
    ORDER BY r.ReportID;
END //

-- The report's active columns (with the report's own fields on each row), its tables, and the
-- file types it takes.
CREATE PROCEDURE GetDynamicReportDetails(IN Userid VARCHAR(100), IN Reportid INT)
BEGIN
    SELECT r.HeadingName, l.IsActive, r.IsMultipleChart, l.MainMenuID AS MenuID, l.MainMenuName AS MenuName,
           l.MenuId AS SubMenuID, l.MenuName AS SubMenuName, l.ReportID AS Reportid, l.Reportname AS ReportName,
           l.ReportTitlePosition, l.Isreadonly, r.IsExcelUpload, r.ChartColumnType, r.Colname, r.Dbname AS dbname,
           r.ServerName, r.InputType, r.IsChartColumn, r.Ischecked AS IsChecked, r.JoiningCol, r.JoiningDbname,
           r.JoiningTable, r.MarkasFilter, r.Seqno AS seqNo, r.Tabname, r.ChartOperationType, r.AggFuncApplied,
           r.ChartjoinCols, r.IsMandtory, r.IsHyperlink, r.RecordLinkPath, r.ReadServername, r.ReadDBName AS ReadDbname,
           r.ReadTableName AS ReadTabName, r.ReadColname, r.IsMaincol
    FROM DynamicReportList l
    JOIN DynamicReports r ON r.ReportID = l.ReportID AND r.IsActive = 1
    WHERE l.ReportID = Reportid
    ORDER BY r.Seqno, r.RecNo;
    SELECT s.Dbname, s.Tablename AS tabname
    FROM DynamicReportSelectedDB s
    WHERE s.ReportID = Reportid AND s.IsActive = 1
    ORDER BY s.Dbname, s.Tablename;
    SELECT u.UploadTypes FROM ReportUploadTypes u WHERE u.ReportID = Reportid;
END //

CREATE PROCEDURE UpdateReportcolvisbile(IN ModuleID INT, IN Colname VARCHAR(100), IN ButtonID INT, IN IsDisplay BOOLEAN,
    IN Userid VARCHAR(100), IN UpdateDate VARCHAR(30))
BEGIN
    INSERT INTO TableWidths (ModuleID, ButtonID, Colname, Userid, IsDisplay, UpdateDate)
    VALUES (ModuleID, ButtonID, Colname, Userid, IsDisplay, UpdateDate)
    ON DUPLICATE KEY UPDATE TableWidths.IsDisplay = VALUES(IsDisplay), TableWidths.Userid = VALUES(Userid),
        TableWidths.UpdateDate = VALUES(UpdateDate);
END //

DELIMITER ;
