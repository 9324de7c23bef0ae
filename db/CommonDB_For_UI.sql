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

-- Job: panels, menus and headers configuration (GetPanelList, Add_UpdatePanelList, GetPanelDetails,
-- Update_AddPanelDetails, MainMenuList, Add_UpdateMainMenuList, Add_UpdateSubMenuList, GetHeadersList,
-- Add_UpdateMenuHeaderName, GetDBTablesofSubMenu). A panel has header-bar items with values, main menus
-- under menu headers, and submenus (MenuItems) naming their default database and table.
CREATE TABLE PanelList (
    PanelID INT AUTO_INCREMENT PRIMARY KEY,
    PanelName VARCHAR(200) NOT NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    Vertical BOOLEAN NOT NULL DEFAULT 0,
    MainLogoURL VARCHAR(500) NOT NULL DEFAULT '',
    UpdatedBy VARCHAR(100) NOT NULL DEFAULT '',
    UpdateTime DATETIME NULL
);

CREATE TABLE PanelHeaderItems (
    ItemID INT AUTO_INCREMENT PRIMARY KEY,
    PanelID INT NOT NULL,
    Itemname VARCHAR(200) NOT NULL,
    ItemType VARCHAR(50) NOT NULL DEFAULT '',
    itemiconpath VARCHAR(500) NOT NULL DEFAULT '',
    Seqno INT NOT NULL DEFAULT 0,
    Isactive BOOLEAN NOT NULL DEFAULT 1,
    UpdateTime DATETIME NULL
);

CREATE TABLE PanelHeaderItemValues (
    ValueID INT AUTO_INCREMENT PRIMARY KEY,
    PanelID INT NOT NULL,
    itemid INT NOT NULL,
    displayValue VARCHAR(500) NOT NULL DEFAULT '',
    Isactive BOOLEAN NOT NULL DEFAULT 1,
    ValueIconPathUrl VARCHAR(500) NOT NULL DEFAULT '',
    CreatedOn DATETIME NULL,
    Searchboxbgcolor VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE MenuHeaders (
    HeadingID INT AUTO_INCREMENT PRIMARY KEY,
    PanelID INT NOT NULL,
    HeaderName VARCHAR(200) NOT NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    SortOrder INT NOT NULL DEFAULT 99,
    CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
    Createdon DATETIME NULL,
    FontName VARCHAR(50) NOT NULL DEFAULT '', FontSize VARCHAR(10) NOT NULL DEFAULT '',
    Headerbgcolor VARCHAR(20) NOT NULL DEFAULT '', HeaderFontColor VARCHAR(20) NOT NULL DEFAULT '',
    IconClassName VARCHAR(100) NOT NULL DEFAULT '', IconClscolor VARCHAR(20) NOT NULL DEFAULT '',
    IsBold BOOLEAN NOT NULL DEFAULT 0, isitallic BOOLEAN NOT NULL DEFAULT 0, isunderline BOOLEAN NOT NULL DEFAULT 0,
    Moduleid INT NULL
);

CREATE TABLE MainMenu (
    MainMenuID INT AUTO_INCREMENT PRIMARY KEY,
    PanelID INT NOT NULL,
    MainMenuName VARCHAR(200) NOT NULL,
    MainMenuLogopath VARCHAR(500) NOT NULL DEFAULT '',
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    IconHeight VARCHAR(20) NOT NULL DEFAULT '',
    IconWidth VARCHAR(20) NOT NULL DEFAULT '',
    IconClassName VARCHAR(200) NOT NULL DEFAULT '',
    MenuSequenceNo INT NOT NULL DEFAULT 0,
    HeadingID INT NOT NULL DEFAULT 0,
    HeaderName VARCHAR(200) NOT NULL DEFAULT '',
    DefaultDBname VARCHAR(200) NOT NULL DEFAULT '',
    DefaultTableName VARCHAR(200) NOT NULL DEFAULT '',
    DefaultServerName VARCHAR(200) NOT NULL DEFAULT '',
    CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
    Createdon DATETIME NULL,
    IconClscolor VARCHAR(20) NOT NULL DEFAULT '', BgColor VARCHAR(20) NOT NULL DEFAULT '',
    FontColor VARCHAR(20) NOT NULL DEFAULT '', FontName VARCHAR(50) NOT NULL DEFAULT '', FontSize VARCHAR(10) NOT NULL DEFAULT '',
    IsBold BOOLEAN NOT NULL DEFAULT 0, IsItallic BOOLEAN NOT NULL DEFAULT 0, IsUnderline BOOLEAN NOT NULL DEFAULT 0,
    Moduleid INT NULL
);

CREATE TABLE MenuItems (
    MenuID INT AUTO_INCREMENT PRIMARY KEY,
    MainMenuID INT NOT NULL,
    PanelID INT NOT NULL,
    SubmenuName VARCHAR(200) NOT NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    SubMenuSequenceNo INT NOT NULL DEFAULT 0,
    DeviceType INT NOT NULL DEFAULT 0,
    IconPathUrl VARCHAR(500) NOT NULL DEFAULT '',
    SubMenuIconClsName VARCHAR(200) NOT NULL DEFAULT '',
    defaultdbname VARCHAR(200) NOT NULL DEFAULT '',
    defaulttabname VARCHAR(200) NOT NULL DEFAULT '',
    PathUrl VARCHAR(500) NOT NULL DEFAULT '',
    HeadingID INT NOT NULL DEFAULT 0,
    HeadingName VARCHAR(200) NOT NULL DEFAULT '',
    Servername VARCHAR(200) NOT NULL DEFAULT '',
    LinkURL VARCHAR(500) NOT NULL DEFAULT '',
    CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
    Createdon DATETIME NULL,
    SubMenuIconClscolor VARCHAR(20) NOT NULL DEFAULT '', BgColor VARCHAR(20) NOT NULL DEFAULT '',
    FontColor VARCHAR(20) NOT NULL DEFAULT '', FontName VARCHAR(50) NOT NULL DEFAULT '', FontSize VARCHAR(10) NOT NULL DEFAULT '',
    Isbold BOOLEAN NOT NULL DEFAULT 0, IsItalic BOOLEAN NOT NULL DEFAULT 0, IsUnderline BOOLEAN NOT NULL DEFAULT 0,
    ModuleID INT NULL
);

-- The API log that each menu save writes (SaveIPLogs).
CREATE TABLE IPLogs (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Userid VARCHAR(100) NOT NULL,
    ApiUsed VARCHAR(200) NOT NULL,
    IPAddress VARCHAR(100) NOT NULL DEFAULT '',
    Createdon DATETIME NULL,
    Remarks VARCHAR(2000) NOT NULL DEFAULT '',
    Latitude VARCHAR(50) NOT NULL DEFAULT '',
    Longitude VARCHAR(50) NOT NULL DEFAULT ''
);

DELIMITER //

CREATE PROCEDURE InsertIPLogs(IN Userid VARCHAR(100), IN ApiUsed VARCHAR(200), IN IPAddress VARCHAR(100),
    IN Createdon DATETIME, IN Remarks VARCHAR(2000), IN Latitude VARCHAR(50), IN Longitude VARCHAR(50))
BEGIN
    INSERT INTO IPLogs (Userid, ApiUsed, IPAddress, Createdon, Remarks, Latitude, Longitude)
    VALUES (Userid, ApiUsed, IFNULL(IPAddress, ''), Createdon, IFNULL(Remarks, ''), IFNULL(Latitude, ''), IFNULL(Longitude, ''));
END //

CREATE PROCEDURE GetPanelList(IN Userid VARCHAR(100))
BEGIN
    SELECT p.PanelID, p.PanelName, p.IsActive, p.Vertical, p.MainLogoURL FROM PanelList p ORDER BY p.PanelID;
END //

CREATE PROCEDURE Add_UpdatePanelList(IN userid VARCHAR(100), IN PanelID INT, IN PanelName VARCHAR(200),
    IN IsActive BOOLEAN, IN Vertical BOOLEAN, IN MainLogoURL VARCHAR(500), IN Createdon DATETIME)
BEGIN
    IF PanelID = 0 THEN
        INSERT INTO PanelList (PanelName, IsActive, Vertical, MainLogoURL, UpdatedBy, UpdateTime)
        VALUES (PanelName, IsActive, Vertical, IFNULL(MainLogoURL, ''), userid, Createdon);
    ELSE
        UPDATE PanelList p SET p.PanelName = PanelName, p.IsActive = IsActive, p.Vertical = Vertical,
            p.MainLogoURL = IFNULL(MainLogoURL, ''), p.UpdatedBy = userid, p.UpdateTime = Createdon
        WHERE p.PanelID = PanelID;
    END IF;
END //

CREATE PROCEDURE GetPanelDetails(IN Userid VARCHAR(100), IN PanelID INT)
BEGIN
    SELECT p.PanelID, p.PanelName, p.IsActive AS Isactive, p.Vertical, p.MainLogoURL FROM PanelList p WHERE p.PanelID = PanelID;
    SELECT i.ItemID, i.Itemname, i.ItemType, i.itemiconpath, i.Seqno, i.Isactive
    FROM PanelHeaderItems i WHERE i.PanelID = PanelID ORDER BY i.Seqno, i.ItemID;
    SELECT v.itemid, v.ValueID, v.displayValue, v.Isactive, v.ValueIconPathUrl
    FROM PanelHeaderItemValues v WHERE v.PanelID = PanelID ORDER BY v.ValueID;
END //

CREATE PROCEDURE Update_AddPanelDetails(IN Userid VARCHAR(100), IN PanelID INT, IN PanelName VARCHAR(200),
    IN Updateby VARCHAR(100), IN UpdateTime DATETIME, IN Isactive BOOLEAN, IN Vertical BOOLEAN, IN MainLogoURL VARCHAR(500))
BEGIN
    DECLARE id INT DEFAULT PanelID;
    IF PanelID = 0 THEN
        INSERT INTO PanelList (PanelName, IsActive, Vertical, MainLogoURL, UpdatedBy, UpdateTime)
        VALUES (PanelName, Isactive, Vertical, IFNULL(MainLogoURL, ''), Updateby, UpdateTime);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE PanelList p SET p.PanelName = PanelName, p.IsActive = Isactive, p.Vertical = Vertical,
            p.MainLogoURL = IFNULL(MainLogoURL, ''), p.UpdatedBy = Updateby, p.UpdateTime = UpdateTime
        WHERE p.PanelID = PanelID;
    END IF;
    SELECT p.PanelID FROM PanelList p WHERE p.PanelID = id;
END //

CREATE PROCEDURE Update_AddPanelHeaderDetails(IN Userid VARCHAR(100), IN PanelID INT, IN ItemID INT, IN ItemName VARCHAR(200),
    IN UpdateTime DATETIME, IN IsActive BOOLEAN, IN ItemType VARCHAR(50), IN ItemIconPath VARCHAR(500), IN Seqno INT)
BEGIN
    DECLARE id INT DEFAULT ItemID;
    IF ItemID = 0 THEN
        INSERT INTO PanelHeaderItems (PanelID, Itemname, ItemType, itemiconpath, Seqno, Isactive, UpdateTime)
        VALUES (PanelID, ItemName, IFNULL(ItemType, ''), IFNULL(ItemIconPath, ''), Seqno, IsActive, UpdateTime);
        SET id = LAST_INSERT_ID();
    ELSE
        UPDATE PanelHeaderItems i SET i.Itemname = ItemName, i.ItemType = IFNULL(ItemType, ''), i.itemiconpath = IFNULL(ItemIconPath, ''),
            i.Seqno = Seqno, i.Isactive = IsActive, i.UpdateTime = UpdateTime
        WHERE i.ItemID = ItemID AND i.PanelID = PanelID;
    END IF;
    SELECT i.ItemID FROM PanelHeaderItems i WHERE i.ItemID = id AND i.PanelID = PanelID;
END //

CREATE PROCEDURE Insert_UpdateHeaderItemValue(IN Userid VARCHAR(100), IN PanelID INT, IN ItemID INT, IN ValueID INT,
    IN DisplayValue VARCHAR(500), IN isactive BOOLEAN, IN CreatedOn DATETIME, IN valueIConPathUrl VARCHAR(500))
BEGIN
    IF ValueID = 0 THEN
        INSERT INTO PanelHeaderItemValues (PanelID, itemid, displayValue, Isactive, ValueIconPathUrl, CreatedOn)
        VALUES (PanelID, ItemID, IFNULL(DisplayValue, ''), isactive, IFNULL(valueIConPathUrl, ''), CreatedOn);
    ELSE
        UPDATE PanelHeaderItemValues v SET v.displayValue = IFNULL(DisplayValue, ''), v.Isactive = isactive,
            v.ValueIconPathUrl = IFNULL(valueIConPathUrl, '')
        WHERE v.ValueID = ValueID AND v.itemid = ItemID;
    END IF;
END //

CREATE PROCEDURE GetMainMenuList(IN Userid VARCHAR(100), IN PanelID INT)
BEGIN
    SELECT m.MainMenuID, m.MainMenuName, m.MainMenuLogopath, m.IsActive, m.IconHeight, m.IconWidth, m.IconClassName,
        m.PanelID, m.MenuSequenceNo, m.HeadingID, m.HeaderName, m.DefaultDBname, m.DefaultTableName, m.DefaultServerName
    FROM MainMenu m WHERE m.PanelID = PanelID ORDER BY m.MenuSequenceNo, m.MainMenuID;
END //

CREATE PROCEDURE Add_UpdateMainMenuList(IN Userid VARCHAR(100), IN PanelID INT, IN MainMenuID INT, IN MainMenuName VARCHAR(200),
    IN MainMenuLogopath VARCHAR(500), IN IsActive BOOLEAN, IN IconHeight VARCHAR(20), IN IconWidth VARCHAR(20),
    IN IconClassName VARCHAR(200), IN Createdon DATETIME, IN MenuSequenceNo INT, IN Headerid INT, IN HeaderName VARCHAR(200),
    IN DefaultDBname VARCHAR(200), IN DefaultTableName VARCHAR(200), IN ServerName VARCHAR(200))
BEGIN
    IF MainMenuID = 0 THEN
        INSERT INTO MainMenu (PanelID, MainMenuName, MainMenuLogopath, IsActive, IconHeight, IconWidth, IconClassName, MenuSequenceNo,
            HeadingID, HeaderName, DefaultDBname, DefaultTableName, DefaultServerName, CreatedBy, Createdon)
        VALUES (PanelID, MainMenuName, IFNULL(MainMenuLogopath, ''), IsActive, IFNULL(IconHeight, ''), IFNULL(IconWidth, ''),
            IFNULL(IconClassName, ''), MenuSequenceNo, Headerid, IFNULL(HeaderName, ''), IFNULL(DefaultDBname, ''),
            IFNULL(DefaultTableName, ''), IFNULL(ServerName, ''), Userid, Createdon);
    ELSE
        UPDATE MainMenu m SET m.PanelID = PanelID, m.MainMenuName = MainMenuName, m.MainMenuLogopath = IFNULL(MainMenuLogopath, ''),
            m.IsActive = IsActive, m.IconHeight = IFNULL(IconHeight, ''), m.IconWidth = IFNULL(IconWidth, ''),
            m.IconClassName = IFNULL(IconClassName, ''), m.MenuSequenceNo = MenuSequenceNo, m.HeadingID = Headerid,
            m.HeaderName = IFNULL(HeaderName, ''), m.DefaultDBname = IFNULL(DefaultDBname, ''),
            m.DefaultTableName = IFNULL(DefaultTableName, ''), m.DefaultServerName = IFNULL(ServerName, '')
        WHERE m.MainMenuID = MainMenuID;
    END IF;
END //

CREATE PROCEDURE Add_UpdateSubMenuList(IN Userid VARCHAR(100), IN MainMenuID INT, IN MenuID INT, IN SubmenuName VARCHAR(200),
    IN IsActive BOOLEAN, IN PanelID INT, IN SubMenuSequenceNo INT, IN DeviceType INT, IN IconPathUrl VARCHAR(500),
    IN SubMenuIconClsName VARCHAR(200), IN Createdon DATETIME, IN DefaultDbname VARCHAR(200), IN DefaultTabname VARCHAR(200),
    IN PathUrl VARCHAR(500), IN HeadingID INT, IN HeadingName VARCHAR(200), IN Servername VARCHAR(200), IN LinkURL VARCHAR(500))
BEGIN
    IF MenuID = 0 THEN
        INSERT INTO MenuItems (MainMenuID, PanelID, SubmenuName, IsActive, SubMenuSequenceNo, DeviceType, IconPathUrl, SubMenuIconClsName,
            defaultdbname, defaulttabname, PathUrl, HeadingID, HeadingName, Servername, LinkURL, CreatedBy, Createdon)
        VALUES (MainMenuID, PanelID, SubmenuName, IsActive, SubMenuSequenceNo, DeviceType, IFNULL(IconPathUrl, ''),
            IFNULL(SubMenuIconClsName, ''), DefaultDbname, DefaultTabname, IFNULL(PathUrl, ''), HeadingID, IFNULL(HeadingName, ''),
            IFNULL(Servername, ''), IFNULL(LinkURL, ''), Userid, Createdon);
    ELSE
        UPDATE MenuItems s SET s.MainMenuID = MainMenuID, s.PanelID = PanelID, s.SubmenuName = SubmenuName, s.IsActive = IsActive,
            s.SubMenuSequenceNo = SubMenuSequenceNo, s.DeviceType = DeviceType, s.IconPathUrl = IFNULL(IconPathUrl, ''),
            s.SubMenuIconClsName = IFNULL(SubMenuIconClsName, ''), s.defaultdbname = DefaultDbname, s.defaulttabname = DefaultTabname,
            s.PathUrl = IFNULL(PathUrl, ''), s.HeadingID = HeadingID, s.HeadingName = IFNULL(HeadingName, ''),
            s.Servername = IFNULL(Servername, ''), s.LinkURL = IFNULL(LinkURL, '')
        WHERE s.MenuID = MenuID;
    END IF;
END //

-- A header named again in the same panel is the same header (a save lists its menus one call each).
CREATE PROCEDURE Add_UpdateHeader_Menu(IN Userid VARCHAR(100), IN MenuHeaderID INT, IN MenuHeaderName VARCHAR(200), IN MenuID INT,
    IN IsActive BOOLEAN, IN Createdon DATETIME, IN PanelID INT, IN SortOrder INT)
BEGIN
    DECLARE id INT DEFAULT MenuHeaderID;
    IF MenuHeaderID = 0 THEN
        SELECT MIN(h.HeadingID) INTO id FROM MenuHeaders h WHERE h.PanelID = PanelID AND h.HeaderName = MenuHeaderName;
        IF id IS NULL THEN
            INSERT INTO MenuHeaders (PanelID, HeaderName, IsActive, SortOrder, CreatedBy, Createdon)
            VALUES (PanelID, MenuHeaderName, IsActive, SortOrder, Userid, Createdon);
            SET id = LAST_INSERT_ID();
        END IF;
    ELSE
        UPDATE MenuHeaders h SET h.HeaderName = MenuHeaderName, h.IsActive = IsActive, h.SortOrder = SortOrder
        WHERE h.HeadingID = MenuHeaderID;
        UPDATE MainMenu m SET m.HeaderName = MenuHeaderName WHERE m.HeadingID = MenuHeaderID;
    END IF;
    IF MenuID <> 0 THEN
        UPDATE MainMenu m SET m.HeadingID = id, m.HeaderName = MenuHeaderName WHERE m.MainMenuID = MenuID;
    END IF;
END //

CREATE PROCEDURE GetHeadersList(IN PanelID INT, IN Userid VARCHAR(100))
BEGIN
    SELECT h.HeadingID, h.HeaderName, m.MainMenuID, m.MainMenuName
    FROM MenuHeaders h JOIN MainMenu m ON m.HeadingID = h.HeadingID
    WHERE h.PanelID = PanelID
    ORDER BY h.SortOrder, h.HeadingID, m.MenuSequenceNo, m.MainMenuID;
END //

DELIMITER ;

-- Job: module, field and section designer (GetModuleList, GetModuleDetails, Add_UpdateModuleDetails, GetFieldID,
-- GetFieldIDDetails, GetBulkFieldIDDetails, InsertStaticValues, Insert_Save_FinalMappingFields,
-- Insert_Save_BulkFinalMappingFields, DeleteFieldID, Add_UpdateSectionDetails). A module (under a submenu) has
-- fields and buttons (one id space), sections placing them, fixed dropdown values (DynamicModuleStaticValues,
-- which the dynamic UI reads), field dependencies and section visibility rules.
CREATE TABLE Modules (
    ModuleID INT AUTO_INCREMENT PRIMARY KEY,
    PanelID INT NOT NULL DEFAULT 0,
    MenuID INT NOT NULL DEFAULT 0,
    ModuleName VARCHAR(200) NOT NULL,
    DisplayTabular BOOLEAN NOT NULL DEFAULT 0,
    IDPrefix VARCHAR(50) NOT NULL DEFAULT '',
    IDTypeSearch VARCHAR(50) NOT NULL DEFAULT '',
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    IsIDGenerate BOOLEAN NOT NULL DEFAULT 0,
    SeoCharset VARCHAR(100) NOT NULL DEFAULT '',
    SeoContentType VARCHAR(100) NOT NULL DEFAULT '',
    SeoCopyRight VARCHAR(200) NOT NULL DEFAULT '',
    SeoMetaDescription VARCHAR(1000) NOT NULL DEFAULT '',
    SeoMetaKeywords VARCHAR(1000) NOT NULL DEFAULT '',
    SeoPageTitle VARCHAR(300) NOT NULL DEFAULT '',
    SeoRobots VARCHAR(100) NOT NULL DEFAULT '',
    SeoViewPort VARCHAR(200) NOT NULL DEFAULT '',
    IsPhysicalPage BOOLEAN NOT NULL DEFAULT 0,
    PhysicalPagePath VARCHAR(500) NOT NULL DEFAULT '',
    IsForMail BOOLEAN NOT NULL DEFAULT 0,
    CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
    Createdon DATETIME NULL
);

CREATE TABLE DynamicModuleFields (
    FieldID INT NOT NULL PRIMARY KEY,
    ModuleID INT NOT NULL,
    FieldName VARCHAR(200) NOT NULL,
    inputtype VARCHAR(50) NOT NULL DEFAULT '',
    PlaceHolder_Label VARCHAR(300) NOT NULL DEFAULT '',
    IsMandatory BOOLEAN NOT NULL DEFAULT 0,
    IsAutoFill BOOLEAN NOT NULL DEFAULT 0,
    IsCalender BOOLEAN NOT NULL DEFAULT 0,
    DefaultVisibility BOOLEAN NOT NULL DEFAULT 1,
    Row_IDX INT NOT NULL DEFAULT 0,
    Col_IDX INT NOT NULL DEFAULT 0,
    DBColumnName VARCHAR(200) NOT NULL DEFAULT '',
    DependentCol BOOLEAN NOT NULL DEFAULT 0,
    Tabname VARCHAR(200) NOT NULL DEFAULT '',
    DBName VARCHAR(200) NOT NULL DEFAULT '',
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
    CreatedOn DATETIME NULL,
    MainFieldID INT NOT NULL DEFAULT 0,
    Values_static_db_api_computed INT NOT NULL DEFAULT 0,
    value_dbname VARCHAR(200) NOT NULL DEFAULT '',
    value_tablename VARCHAR(200) NOT NULL DEFAULT '',
    ValueColumnname VARCHAR(200) NOT NULL DEFAULT '',
    SearchColumn VARCHAR(200) NOT NULL DEFAULT '',
    SearchValueDropDown VARCHAR(200) NOT NULL DEFAULT '',
    AutoIDDisplay BOOLEAN NOT NULL DEFAULT 0,
    IsClickEventAvailable BOOLEAN NOT NULL DEFAULT 0,
    FieldHeight VARCHAR(20) NOT NULL DEFAULT '',
    FieldWidth VARCHAR(20) NOT NULL DEFAULT '',
    IsToolTip BOOLEAN NOT NULL DEFAULT 0,
    ToolTipText VARCHAR(500) NOT NULL DEFAULT '',
    IsCheckinDependentTable BOOLEAN NOT NULL DEFAULT 0,
    ConditionalFields VARCHAR(500) NOT NULL DEFAULT '',
    ConditionalFieldsColumns VARCHAR(500) NOT NULL DEFAULT '',
    colspan VARCHAR(20) NOT NULL DEFAULT '',
    Align VARCHAR(20) NOT NULL DEFAULT '',
    IsHeaderField BOOLEAN NOT NULL DEFAULT 0,
    IsForMail BOOLEAN NOT NULL DEFAULT 0,
    IsDataSourceCommon BOOLEAN NOT NULL DEFAULT 0,
    ReadColnameType VARCHAR(200) NOT NULL DEFAULT ''
);

CREATE TABLE DynamicModuleButtons (
    buttonid INT NOT NULL PRIMARY KEY,
    ModuleID INT NOT NULL,
    buttonname VARCHAR(200) NOT NULL,
    ButtonOperation VARCHAR(200) NOT NULL DEFAULT '',
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    CreatedOn DATETIME NULL,
    buttonheight VARCHAR(20) NOT NULL DEFAULT '',
    buttonwidth VARCHAR(20) NOT NULL DEFAULT '',
    Buttoncolorcode VARCHAR(50) NOT NULL DEFAULT '',
    Row_IDX INT NOT NULL DEFAULT 0,
    Col_IDX INT NOT NULL DEFAULT 0,
    IsButtonforFileUpload BOOLEAN NOT NULL DEFAULT 0,
    UploadPathforfile VARCHAR(500) NOT NULL DEFAULT '',
    colspan VARCHAR(20) NOT NULL DEFAULT '',
    Align VARCHAR(20) NOT NULL DEFAULT '',
    IsHeaderField BOOLEAN NOT NULL DEFAULT 0,
    IsForMail BOOLEAN NOT NULL DEFAULT 0
);

-- The fields a button sends or fills.
CREATE TABLE ButtonFields (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    buttonID INT NOT NULL,
    FieldID INT NOT NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    DBname VARCHAR(200) NOT NULL DEFAULT '',
    Tabname VARCHAR(200) NOT NULL DEFAULT '',
    Colname VARCHAR(200) NOT NULL DEFAULT '',
    msgbox VARCHAR(500) NOT NULL DEFAULT '',
    Ismaincol BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE DynamicModuleStaticValues (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    fieldid INT NOT NULL,
    value VARCHAR(500) NOT NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    Seqno INT NOT NULL DEFAULT 0,
    CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
    Createdon DATETIME NULL
);

-- A sub field shown (or hidden) when the main field holds a value.
CREATE TABLE DynamicModuleDependentFields (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    MainFieldID INT NOT NULL,
    MainColValue VARCHAR(500) NOT NULL DEFAULT '',
    SubcolID INT NOT NULL,
    FieldVisible BOOLEAN NOT NULL DEFAULT 1,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    CreatedOn DATETIME NULL,
    SubFieldName VARCHAR(200) NOT NULL DEFAULT '',
    Updateby VARCHAR(100) NOT NULL DEFAULT ''
);

CREATE TABLE DynamicModuleSections (
    SectionID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    SectionName VARCHAR(200) NOT NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
    Createdon DATETIME NULL
);

-- Where a field sits in a section.
CREATE TABLE DynamicModuleSectionFields (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    SectionID INT NOT NULL,
    SectionName VARCHAR(200) NOT NULL DEFAULT '',
    FieldID INT NOT NULL,
    Sec_RowIDX INT NOT NULL DEFAULT 0,
    Sec_ColIDX INT NOT NULL DEFAULT 0,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    Createdon DATETIME NULL
);

-- A section shown (or hidden) when the main field holds a value.
CREATE TABLE DynamicModuleDependSections (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    mainfieldid INT NOT NULL,
    mainfieldvalue VARCHAR(500) NOT NULL DEFAULT '',
    SectionID INT NOT NULL,
    SectionName VARCHAR(200) NOT NULL DEFAULT '',
    SectionVisibility BOOLEAN NOT NULL DEFAULT 1,
    Createdon DATETIME NULL
);

DELIMITER //

CREATE PROCEDURE GetModules(IN Userid VARCHAR(100))
BEGIN
    SELECT m.ModuleID, m.ModuleName FROM Modules m ORDER BY m.ModuleID;
END //

CREATE PROCEDURE GetModulesDetails(IN Userid VARCHAR(100), IN Moduleid INT)
BEGIN
    SELECT m.PanelID, m.ModuleID, IFNULL(s.MainMenuID, 0) AS MainMenuId, m.DisplayTabular, m.IDPrefix, m.IDTypeSearch, m.IsActive,
        m.IsIDGenerate, m.MenuID, m.ModuleName, m.SeoCharset, m.SeoContentType, m.SeoCopyRight, m.SeoMetaDescription,
        m.SeoMetaKeywords, m.SeoPageTitle, m.SeoRobots, m.SeoViewPort, m.IsForMail
    FROM Modules m LEFT JOIN MenuItems s ON s.MenuID = m.MenuID
    WHERE m.ModuleID = Moduleid;
END //

CREATE PROCEDURE Add_UpdateModuleDetails(IN userid VARCHAR(100), IN PanelID INT, IN ModuleID INT, IN DisplayTabular BOOLEAN,
    IN IDPrefix VARCHAR(50), IN IDTypeSearch VARCHAR(50), IN IsActive BOOLEAN, IN IsIDGenerate BOOLEAN, IN MenuID INT,
    IN ModuleName VARCHAR(200), IN SeoCharset VARCHAR(100), IN SeoContentType VARCHAR(100), IN SeoCopyRight VARCHAR(200),
    IN SeoMetaDescription VARCHAR(1000), IN SeoMetaKeywords VARCHAR(1000), IN SeoPageTitle VARCHAR(300), IN SeoRobots VARCHAR(100),
    IN SeoViewPort VARCHAR(200), IN Createdon DATETIME, IN IsPhysicalPage BOOLEAN, IN PhysicalPagePath VARCHAR(500), IN IsForMail BOOLEAN)
BEGIN
    IF ModuleID = 0 THEN
        INSERT INTO Modules (PanelID, MenuID, ModuleName, DisplayTabular, IDPrefix, IDTypeSearch, IsActive, IsIDGenerate, SeoCharset,
            SeoContentType, SeoCopyRight, SeoMetaDescription, SeoMetaKeywords, SeoPageTitle, SeoRobots, SeoViewPort, IsPhysicalPage,
            PhysicalPagePath, IsForMail, CreatedBy, Createdon)
        VALUES (PanelID, MenuID, ModuleName, DisplayTabular, IFNULL(IDPrefix, ''), IFNULL(IDTypeSearch, ''), IsActive, IsIDGenerate,
            IFNULL(SeoCharset, ''), IFNULL(SeoContentType, ''), IFNULL(SeoCopyRight, ''), IFNULL(SeoMetaDescription, ''),
            IFNULL(SeoMetaKeywords, ''), IFNULL(SeoPageTitle, ''), IFNULL(SeoRobots, ''), IFNULL(SeoViewPort, ''), IsPhysicalPage,
            IFNULL(PhysicalPagePath, ''), IsForMail, userid, Createdon);
    ELSE
        UPDATE Modules m SET m.PanelID = PanelID, m.MenuID = MenuID, m.ModuleName = ModuleName, m.DisplayTabular = DisplayTabular,
            m.IDPrefix = IFNULL(IDPrefix, ''), m.IDTypeSearch = IFNULL(IDTypeSearch, ''), m.IsActive = IsActive,
            m.IsIDGenerate = IsIDGenerate, m.SeoCharset = IFNULL(SeoCharset, ''), m.SeoContentType = IFNULL(SeoContentType, ''),
            m.SeoCopyRight = IFNULL(SeoCopyRight, ''), m.SeoMetaDescription = IFNULL(SeoMetaDescription, ''),
            m.SeoMetaKeywords = IFNULL(SeoMetaKeywords, ''), m.SeoPageTitle = IFNULL(SeoPageTitle, ''),
            m.SeoRobots = IFNULL(SeoRobots, ''), m.SeoViewPort = IFNULL(SeoViewPort, ''), m.IsPhysicalPage = IsPhysicalPage,
            m.PhysicalPagePath = IFNULL(PhysicalPagePath, ''), m.IsForMail = IsForMail
        WHERE m.ModuleID = ModuleID;
    END IF;
END //

CREATE PROCEDURE Add_UpdateSectionDetails(IN userid VARCHAR(100), IN SectionID INT, IN SectionName VARCHAR(200), IN ModuleID INT,
    IN Createdon DATETIME, IN Isactive BOOLEAN)
BEGIN
    IF SectionID = 0 THEN
        INSERT INTO DynamicModuleSections (ModuleID, SectionName, IsActive, CreatedBy, Createdon)
        VALUES (ModuleID, SectionName, Isactive, userid, Createdon);
    ELSE
        UPDATE DynamicModuleSections s SET s.SectionName = SectionName, s.IsActive = Isactive WHERE s.SectionID = SectionID;
    END IF;
END //

-- Fields and buttons of a module.
CREATE PROCEDURE GetFieldID(IN Userid VARCHAR(100), IN ModuleID INT)
BEGIN
    SELECT f.FieldID, f.FieldName AS fieldname FROM DynamicModuleFields f WHERE f.ModuleID = ModuleID
    UNION ALL
    SELECT b.buttonid, b.buttonname FROM DynamicModuleButtons b WHERE b.ModuleID = ModuleID
    ORDER BY 1;
END //

CREATE PROCEDURE InsertStaticValues(IN Userid VARCHAR(100), IN FieldID INT, IN IsActive BOOLEAN, IN Seqno INT, IN Value VARCHAR(500),
    IN Createdon DATETIME)
BEGIN
    INSERT INTO DynamicModuleStaticValues (fieldid, value, IsActive, Seqno, CreatedBy, Createdon)
    VALUES (FieldID, Value, IsActive, Seqno, Userid, Createdon);
END //

-- Fields and buttons share one id space: a new one takes the next id over both.
CREATE PROCEDURE Insert_UpdateDynamicFields(IN Userid VARCHAR(100), IN ModuleID INT, IN FieldID INT, IN FieldName VARCHAR(200),
    IN inputtype VARCHAR(50), IN PlaceHolder_Label VARCHAR(300), IN IsMandatory BOOLEAN, IN IsAutoFill BOOLEAN, IN IsCalender BOOLEAN,
    IN DefaultVisibility BOOLEAN, IN Row_IDX INT, IN Col_IDX INT, IN DBColumnName VARCHAR(200), IN DependentCol BOOLEAN,
    IN Tabname VARCHAR(200), IN DBName VARCHAR(200), IN IsActive BOOLEAN, IN CreatedBy VARCHAR(100), IN CreatedOn DATETIME,
    IN MainFieldID INT, IN Values_static_db_api_computed INT, IN value_dbname VARCHAR(200), IN value_tablename VARCHAR(200),
    IN ValueColumnname VARCHAR(200), IN SearchColumn VARCHAR(200), IN SearchValueDropDown VARCHAR(200), IN AutoIDDisplay BOOLEAN,
    IN IsClickEventAvailable BOOLEAN, IN FieldHeight VARCHAR(20), IN FieldWidth VARCHAR(20), IN IsToolTip BOOLEAN,
    IN ToolTipText VARCHAR(500), IN IsCheckinDependentTable BOOLEAN, IN colspan VARCHAR(20), IN Align VARCHAR(20),
    IN IsHeaderField BOOLEAN, IN IsForMail BOOLEAN)
BEGIN
    DECLARE id INT DEFAULT FieldID;
    IF FieldID = 0 THEN
        SELECT GREATEST(IFNULL((SELECT MAX(f.FieldID) FROM DynamicModuleFields f), 0),
            IFNULL((SELECT MAX(b.buttonid) FROM DynamicModuleButtons b), 0)) + 1 INTO id;
        INSERT INTO DynamicModuleFields (FieldID, ModuleID, FieldName) VALUES (id, ModuleID, FieldName);
    END IF;
    UPDATE DynamicModuleFields f SET f.ModuleID = ModuleID, f.FieldName = FieldName, f.inputtype = IFNULL(inputtype, ''),
        f.PlaceHolder_Label = IFNULL(PlaceHolder_Label, ''), f.IsMandatory = IsMandatory, f.IsAutoFill = IsAutoFill,
        f.IsCalender = IsCalender, f.DefaultVisibility = DefaultVisibility, f.Row_IDX = Row_IDX, f.Col_IDX = Col_IDX,
        f.DBColumnName = IFNULL(DBColumnName, ''), f.DependentCol = DependentCol, f.Tabname = IFNULL(Tabname, ''),
        f.DBName = IFNULL(DBName, ''), f.IsActive = IsActive, f.CreatedBy = CreatedBy, f.CreatedOn = CreatedOn,
        f.MainFieldID = MainFieldID, f.Values_static_db_api_computed = Values_static_db_api_computed,
        f.value_dbname = IFNULL(value_dbname, ''), f.value_tablename = IFNULL(value_tablename, ''),
        f.ValueColumnname = IFNULL(ValueColumnname, ''), f.SearchColumn = IFNULL(SearchColumn, ''),
        f.SearchValueDropDown = IFNULL(SearchValueDropDown, ''), f.AutoIDDisplay = AutoIDDisplay,
        f.IsClickEventAvailable = IsClickEventAvailable, f.FieldHeight = IFNULL(FieldHeight, ''), f.FieldWidth = IFNULL(FieldWidth, ''),
        f.IsToolTip = IsToolTip, f.ToolTipText = IFNULL(ToolTipText, ''), f.IsCheckinDependentTable = IsCheckinDependentTable,
        f.colspan = IFNULL(colspan, ''), f.Align = IFNULL(Align, ''), f.IsHeaderField = IFNULL(IsHeaderField, 0),
        f.IsForMail = IFNULL(IsForMail, 0)
    WHERE f.FieldID = id;
    SELECT f.FieldID AS FinalID FROM DynamicModuleFields f WHERE f.FieldID = id;
END //

CREATE PROCEDURE Insert_UpdateButtonFields(IN Userid VARCHAR(100), IN ModuleID INT, IN buttonid INT, IN buttonname VARCHAR(200),
    IN buttonoperation VARCHAR(200), IN isactive BOOLEAN, IN CreatedOn DATETIME, IN buttonheight VARCHAR(20), IN buttonwidth VARCHAR(20),
    IN buttoncolorcode VARCHAR(50), IN rowidx INT, IN colidx INT, IN isbuttonforfileupload BOOLEAN, IN uploadpathforfile VARCHAR(500),
    IN colspan VARCHAR(20), IN Align VARCHAR(20), IN IsHeaderField BOOLEAN, IN IsForMail BOOLEAN)
BEGIN
    DECLARE id INT DEFAULT buttonid;
    IF buttonid = 0 THEN
        SELECT GREATEST(IFNULL((SELECT MAX(f.FieldID) FROM DynamicModuleFields f), 0),
            IFNULL((SELECT MAX(b.buttonid) FROM DynamicModuleButtons b), 0)) + 1 INTO id;
        INSERT INTO DynamicModuleButtons (buttonid, ModuleID, buttonname) VALUES (id, ModuleID, buttonname);
    END IF;
    UPDATE DynamicModuleButtons b SET b.ModuleID = ModuleID, b.buttonname = buttonname, b.ButtonOperation = IFNULL(buttonoperation, ''),
        b.IsActive = isactive, b.CreatedOn = CreatedOn, b.buttonheight = IFNULL(buttonheight, ''), b.buttonwidth = IFNULL(buttonwidth, ''),
        b.Buttoncolorcode = IFNULL(buttoncolorcode, ''), b.Row_IDX = rowidx, b.Col_IDX = colidx,
        b.IsButtonforFileUpload = isbuttonforfileupload, b.UploadPathforfile = IFNULL(uploadpathforfile, ''),
        b.colspan = IFNULL(colspan, ''), b.Align = IFNULL(Align, ''), b.IsHeaderField = IFNULL(IsHeaderField, 0),
        b.IsForMail = IFNULL(IsForMail, 0)
    WHERE b.buttonid = id;
    SELECT id AS FinalID;
END //

CREATE PROCEDURE Insert_UpdateButtonDependFields(IN Userid VARCHAR(100), IN ModuleID INT, IN buttonid INT, IN fieldid INT,
    IN isactive BOOLEAN, IN dbname VARCHAR(200), IN tabname VARCHAR(200), IN colname VARCHAR(200))
BEGIN
    DELETE bf FROM ButtonFields bf WHERE bf.ModuleID = ModuleID AND bf.buttonID = buttonid AND bf.FieldID = fieldid;
    INSERT INTO ButtonFields (ModuleID, buttonID, FieldID, IsActive, DBname, Tabname, Colname)
    VALUES (ModuleID, buttonid, fieldid, isactive, IFNULL(dbname, ''), IFNULL(tabname, ''), IFNULL(colname, ''));
END //

CREATE PROCEDURE Insert_UpdateDependentFields(IN Userid VARCHAR(100), IN ModuleID INT, IN MainfieldID INT, IN Maincolvalue VARCHAR(500),
    IN SubFieldid INT, IN FieldVisibile BOOLEAN, IN CreatedOn DATETIME, IN Isactive BOOLEAN)
BEGIN
    DELETE d FROM DynamicModuleDependentFields d WHERE d.MainFieldID = MainfieldID AND d.MainColValue = IFNULL(Maincolvalue, '')
        AND d.SubcolID = SubFieldid;
    INSERT INTO DynamicModuleDependentFields (ModuleID, MainFieldID, MainColValue, SubcolID, FieldVisible, IsActive, CreatedOn)
    VALUES (ModuleID, MainfieldID, IFNULL(Maincolvalue, ''), SubFieldid, FieldVisibile, Isactive, CreatedOn);
END //

CREATE PROCEDURE DisableSectionList_on_Fields(IN Userid VARCHAR(100), IN FieldID INT)
BEGIN
    UPDATE DynamicModuleSectionFields s SET s.IsActive = 0 WHERE s.FieldID = FieldID;
END //

CREATE PROCEDURE InsertSectionList(IN Userid VARCHAR(100), IN SectionName VARCHAR(200), IN Sec_RowIDX INT, IN Sec_ColIDX INT,
    IN ModuleId INT, IN SectionID INT, IN FieldID INT, IN Createdon DATETIME)
BEGIN
    INSERT INTO DynamicModuleSectionFields (ModuleID, SectionID, SectionName, FieldID, Sec_RowIDX, Sec_ColIDX, IsActive, Createdon)
    VALUES (ModuleId, SectionID, IFNULL(SectionName, ''), FieldID, Sec_RowIDX, Sec_ColIDX, 1, Createdon);
END //

CREATE PROCEDURE InsertDependSectionValues(IN Userid VARCHAR(100), IN MainFieldID INT, IN IsActive BOOLEAN, IN Value VARCHAR(500),
    IN SectionID INT, IN Createdon DATETIME, IN SectionName VARCHAR(200))
BEGIN
    INSERT INTO DynamicModuleDependSections (mainfieldid, mainfieldvalue, SectionID, SectionName, SectionVisibility, Createdon)
    VALUES (MainFieldID, IFNULL(Value, ''), SectionID, IFNULL(SectionName, ''), IsActive, Createdon);
END //

-- The field's row, its fixed values, dependent fields, button row and button fields, the module's sections,
-- the field's section rules, the module's field placements and the field's own placements.
CREATE PROCEDURE GetFieldIDDetails(IN Userid VARCHAR(100), IN ModuleID INT, IN FieldID INT)
BEGIN
    SELECT f.* FROM DynamicModuleFields f WHERE f.FieldID = FieldID AND f.ModuleID = ModuleID;
    SELECT v.IsActive, v.Seqno, v.value AS Value FROM DynamicModuleStaticValues v WHERE v.fieldid = FieldID ORDER BY v.Seqno, v.RecID;
    SELECT IFNULL(s.DBName, '') AS Dbname, d.FieldVisible, d.IsActive, d.MainColValue, d.MainFieldID, d.ModuleID, d.SubcolID,
        IFNULL(s.Tabname, '') AS Tabname
    FROM DynamicModuleDependentFields d LEFT JOIN DynamicModuleFields s ON s.FieldID = d.SubcolID
    WHERE d.MainFieldID = FieldID;
    SELECT b.* FROM DynamicModuleButtons b WHERE b.buttonid = FieldID AND b.ModuleID = ModuleID;
    SELECT bf.buttonID, bf.Colname, bf.DBname, bf.FieldID, bf.IsActive, bf.Tabname FROM ButtonFields bf
    WHERE bf.buttonID = FieldID AND bf.ModuleID = ModuleID;
    SELECT s.SectionID, s.SectionName FROM DynamicModuleSections s WHERE s.ModuleID = ModuleID AND s.IsActive = 1 ORDER BY s.SectionID;
    SELECT d.mainfieldid, d.mainfieldvalue, d.SectionID, d.SectionName, d.SectionVisibility
    FROM DynamicModuleDependSections d WHERE d.mainfieldid = FieldID;
    SELECT p.SectionID, p.SectionName, p.FieldID, p.Sec_ColIDX, p.Sec_RowIDX FROM DynamicModuleSectionFields p
    WHERE p.ModuleID = ModuleID AND p.IsActive = 1 ORDER BY p.SectionID, p.Sec_RowIDX, p.Sec_ColIDX;
    SELECT p.SectionID, p.SectionName, p.Sec_ColIDX, p.Sec_RowIDX FROM DynamicModuleSectionFields p
    WHERE p.FieldID = FieldID AND p.ModuleID = ModuleID AND p.IsActive = 1;
END //

CREATE PROCEDURE DeleteFieldID(IN Userid VARCHAR(100), IN FieldID INT, IN ModuleID INT, IN InputType VARCHAR(50))
BEGIN
    IF UPPER(InputType) = 'BUTTON' THEN
        DELETE b FROM DynamicModuleButtons b WHERE b.buttonid = FieldID AND b.ModuleID = ModuleID;
        DELETE bf FROM ButtonFields bf WHERE bf.buttonID = FieldID AND bf.ModuleID = ModuleID;
    ELSE
        DELETE f FROM DynamicModuleFields f WHERE f.FieldID = FieldID AND f.ModuleID = ModuleID;
        DELETE v FROM DynamicModuleStaticValues v WHERE v.fieldid = FieldID;
    END IF;
    DELETE p FROM DynamicModuleSectionFields p WHERE p.FieldID = FieldID AND p.ModuleID = ModuleID;
END //

DELIMITER ;

-- Job: field properties (Updatefieldproperty, Updatefieldpropertyv2): where a record screen's field
-- (TabViewFields) sits on screen, on the card, in the PDF and in the search panel, and any of its other
-- columns by name.
CREATE TABLE TabViewFields (
    FieldID INT NOT NULL,
    ModuleID INT NOT NULL,
    ServerName VARCHAR(200) NOT NULL DEFAULT '',
    Dbname VARCHAR(200) NOT NULL DEFAULT '',
    Tabname VARCHAR(200) NOT NULL DEFAULT '',
    Colname VARCHAR(200) NOT NULL DEFAULT '',
    FieldName VARCHAR(200) NOT NULL DEFAULT '',
    FieldType VARCHAR(50) NOT NULL DEFAULT '',
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    Rownum VARCHAR(20) NOT NULL DEFAULT '',
    Colnum VARCHAR(20) NOT NULL DEFAULT '',
    Height VARCHAR(20) NOT NULL DEFAULT '',
    Width VARCHAR(20) NOT NULL DEFAULT '',
    zindex VARCHAR(20) NOT NULL DEFAULT '0',
    PDFRownum VARCHAR(20) NOT NULL DEFAULT '0',
    PDFColnum VARCHAR(20) NOT NULL DEFAULT '0',
    PDFHeight VARCHAR(20) NOT NULL DEFAULT '',
    PDFWidth VARCHAR(20) NOT NULL DEFAULT '',
    IsPDFCol BOOLEAN NOT NULL DEFAULT 0,
    IsSearch BOOLEAN NOT NULL DEFAULT 0,
    SearchRownum VARCHAR(20) NOT NULL DEFAULT '',
    SearchColnum VARCHAR(20) NOT NULL DEFAULT '',
    SearchHeight VARCHAR(20) NOT NULL DEFAULT '',
    SearchWidth VARCHAR(20) NOT NULL DEFAULT '',
    CardRownum VARCHAR(20) NOT NULL DEFAULT '',
    CardColnum VARCHAR(20) NOT NULL DEFAULT '',
    CardRowspan VARCHAR(20) NOT NULL DEFAULT '',
    CardColspan VARCHAR(20) NOT NULL DEFAULT '',
    UpdatedBy VARCHAR(100) NOT NULL DEFAULT '',
    -- lead search's cards (GetCardData, SearchLeadv2_OtherData): a CARD field, and the fields shown on it
    IsCardApply BOOLEAN NOT NULL DEFAULT 0,
    IsMaincol BOOLEAN NOT NULL DEFAULT 0,
    LinkURL VARCHAR(500) NOT NULL DEFAULT '',
    IsTab BOOLEAN NOT NULL DEFAULT 0,
    IsBrowser BOOLEAN NOT NULL DEFAULT 0,
    IsModalPopup BOOLEAN NOT NULL DEFAULT 0,
    -- the record screen (AutoCall, AutoCallv3, GetSideDrawerData): the field's tab and nested tab, how it is shown and
    -- filled in, its main field (ParentFieldID); IsUseforDynamicPrint 1 for a field of the yearly balance tabs
    Groupname TEXT NULL, NestedTab TEXT NULL, Regex TEXT NULL, RegexMessage TEXT NULL, tooltip TEXT NULL,
    ValueType TEXT NULL, LabelDirection TEXT NULL, Align TEXT NULL, Bgcolor TEXT NULL, fontcolor TEXT NULL,
    FontSize TEXT NULL, Fontname TEXT NULL, TextFontname TEXT NULL, bordercolor TEXT NULL, Shape TEXT NULL,
    ClsIcon TEXT NULL, Linkmoduleid TEXT NULL, StructureModuleID TEXT NULL, TextFontSize TEXT NULL,
    TextFontColor TEXT NULL, TextBgcolor TEXT NULL, TextAlignment TEXT NULL, PopupHeight TEXT NULL,
    PopupWidth TEXT NULL, APIURL2 TEXT NULL, ControlImageUrl TEXT NULL, ControlImageHeight TEXT NULL,
    ControlImageWidth TEXT NULL, CardAlign TEXT NULL, CardBackgroundImg TEXT NULL, CardBackgroundImgHeight TEXT NULL,
    CardBackgroundImgWidth TEXT NULL, ReadServername TEXT NULL, ReadDbname TEXT NULL, ReadTabname TEXT NULL,
    ReadColname TEXT NULL, Fieldbgcolor TEXT NULL, linkcol TEXT NULL, DefaultValue TEXT NULL, formula TEXT NULL,
    ParentIDFormula TEXT NULL, ApiMethod TEXT NULL, APIURL TEXT NULL, enddate TEXT NULL, EditIconclass TEXT NULL,
    WatermarkText TEXT NULL, Addmoregrpname TEXT NULL,
    IsEncrypted BOOLEAN NOT NULL DEFAULT 0, IsReadonly BOOLEAN NOT NULL DEFAULT 0,
    IsMandatory BOOLEAN NOT NULL DEFAULT 0, MWidth BOOLEAN NOT NULL DEFAULT 0, IsBold BOOLEAN NOT NULL DEFAULT 0,
    IsItallic BOOLEAN NOT NULL DEFAULT 0, IsUnderline BOOLEAN NOT NULL DEFAULT 0,
    IsReportcol BOOLEAN NOT NULL DEFAULT 0, Markasfilter BOOLEAN NOT NULL DEFAULT 0,
    IsTextUnderLine BOOLEAN NOT NULL DEFAULT 0, IsTextItalic BOOLEAN NOT NULL DEFAULT 0,
    IsTextBold BOOLEAN NOT NULL DEFAULT 0, IsFormulaApply BOOLEAN NOT NULL DEFAULT 0,
    IsSideDrawer BOOLEAN NOT NULL DEFAULT 0, IsWatermarkPrint BOOLEAN NOT NULL DEFAULT 0,
    IsFieldNamePrint BOOLEAN NOT NULL DEFAULT 0, IsPopUpOpen BOOLEAN NOT NULL DEFAULT 0,
    iscalcapi BOOLEAN NOT NULL DEFAULT 0, IsAPICall BOOLEAN NOT NULL DEFAULT 0,
    EnableFutureDate BOOLEAN NOT NULL DEFAULT 0, IsEdit BOOLEAN NOT NULL DEFAULT 0,
    IsAddMore BOOLEAN NOT NULL DEFAULT 0,
    DefaultVisibility BOOLEAN NOT NULL DEFAULT 1,
    IsUseforDynamicPrint INT NOT NULL DEFAULT 0,
    ParentFieldID INT NOT NULL DEFAULT 0,
    Seqno INT NOT NULL DEFAULT 0, LeftPos VARCHAR(20) NOT NULL DEFAULT '0', TopPos VARCHAR(20) NOT NULL DEFAULT '0',
    IsDependent BOOLEAN NOT NULL DEFAULT 0, ParentID VARCHAR(20) NOT NULL DEFAULT '0',
    PRIMARY KEY (FieldID, ModuleID)
);

DELIMITER //

-- Null Rownum (IsSearch) means the search-panel place is being set, not the screen's.
CREATE PROCEDURE UpdateFieldPropertyV2(IN Moduleid INT, IN FieldID INT, IN Rownum VARCHAR(20), IN Colnum VARCHAR(20),
    IN Height VARCHAR(20), IN Width VARCHAR(20), IN zindex VARCHAR(20), IN PDFRownum VARCHAR(20), IN PDFColnum VARCHAR(20),
    IN IsPDFCol BOOLEAN, IN IsSearch BOOLEAN, IN Userid VARCHAR(100), IN Searchrownum VARCHAR(20), IN Searchcolnum VARCHAR(20),
    IN SearchHeight VARCHAR(20), IN SearchWidth VARCHAR(20))
BEGIN
    IF IsSearch THEN
        UPDATE TabViewFields t SET t.IsSearch = 1, t.SearchRownum = IFNULL(Searchrownum, ''), t.SearchColnum = IFNULL(Searchcolnum, ''),
            t.SearchHeight = IFNULL(SearchHeight, ''), t.SearchWidth = IFNULL(SearchWidth, ''), t.UpdatedBy = Userid
        WHERE t.FieldID = FieldID AND t.ModuleID = Moduleid;
    ELSE
        UPDATE TabViewFields t SET t.Rownum = Rownum, t.Colnum = IFNULL(Colnum, ''), t.Height = IFNULL(Height, ''),
            t.Width = IFNULL(Width, ''), t.zindex = zindex, t.PDFRownum = PDFRownum, t.PDFColnum = PDFColnum, t.IsPDFCol = IsPDFCol,
            t.UpdatedBy = Userid
        WHERE t.FieldID = FieldID AND t.ModuleID = Moduleid;
    END IF;
END //

CREATE PROCEDURE UpdateFieldPropertyPDF(IN Moduleid INT, IN FieldID INT, IN PDFRownum VARCHAR(20), IN PDFColnum VARCHAR(20),
    IN PDFHeight VARCHAR(20), IN PDFWidth VARCHAR(20))
BEGIN
    UPDATE TabViewFields t SET t.PDFRownum = IFNULL(PDFRownum, '0'), t.PDFColnum = IFNULL(PDFColnum, '0'),
        t.PDFHeight = IFNULL(PDFHeight, ''), t.PDFWidth = IFNULL(PDFWidth, ''), t.IsPDFCol = 1
    WHERE t.FieldID = FieldID AND t.ModuleID = Moduleid;
END //

CREATE PROCEDURE UpdateFieldPropertyCARD(IN Moduleid INT, IN FieldID INT, IN cardRownum VARCHAR(20), IN cardColnum VARCHAR(20),
    IN Height VARCHAR(20), IN Width VARCHAR(20))
BEGIN
    UPDATE TabViewFields t SET t.CardRownum = cardRownum, t.CardColnum = cardColnum, t.CardRowspan = IFNULL(Height, ''),
        t.CardColspan = IFNULL(Width, '')
    WHERE t.FieldID = FieldID AND t.ModuleID = Moduleid;
END //

-- The field by its id, else by its column, else a new field of the module for that column.
CREATE PROCEDURE GenerateFieldID(IN Moduleid INT, IN FieldID INT, IN Servername VARCHAR(200), IN Dbname VARCHAR(200),
    IN Tabname VARCHAR(200), IN Colname VARCHAR(200))
BEGIN
    DECLARE id INT DEFAULT NULL;
    SELECT MIN(t.FieldID) INTO id FROM TabViewFields t WHERE t.ModuleID = Moduleid AND t.FieldID = FieldID;
    IF id IS NULL THEN
        SELECT MIN(t.FieldID) INTO id FROM TabViewFields t
        WHERE t.ModuleID = Moduleid AND t.Dbname = Dbname AND t.Tabname = Tabname AND t.Colname = Colname;
    END IF;
    IF id IS NULL AND Colname <> '' THEN
        SELECT IFNULL(MAX(t.FieldID), 0) + 1 INTO id FROM TabViewFields t;
        INSERT INTO TabViewFields (FieldID, ModuleID, ServerName, Dbname, Tabname, Colname, FieldName)
        VALUES (id, Moduleid, IFNULL(Servername, ''), Dbname, Tabname, Colname, Colname);
    END IF;
    SELECT t.FieldID FROM TabViewFields t WHERE t.FieldID = id AND t.ModuleID = Moduleid;
END //

DELIMITER ;
-- Financial stats: the balance-sheet heads (SearchType 'BL': Col1 the head's name,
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

-- Dynamic reports: the reports of each menu (DynamicReportList), one row per column of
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
    IsAutoGenerateCol BOOLEAN NOT NULL DEFAULT 0,
    Formula TEXT NULL, IsFormulaApply BOOLEAN NOT NULL DEFAULT 0, IsFieldNamePrint BOOLEAN NOT NULL DEFAULT 0,
    IsWatermarkPrint BOOLEAN NOT NULL DEFAULT 0, WatermarkText TEXT NULL
);

-- Which columns of a module's (and button's) table are shown.
CREATE TABLE TableWidths (
    ModuleID INT NOT NULL,
    ButtonID INT NOT NULL DEFAULT 0,
    Colname VARCHAR(100) NOT NULL,
    Userid VARCHAR(100) NOT NULL,
    IsDisplay BOOLEAN NOT NULL DEFAULT 1,
    UpdateDate DATETIME NOT NULL,
    Islink BOOLEAN NOT NULL DEFAULT 0,
    height VARCHAR(20) NOT NULL DEFAULT '',
    ColWidth VARCHAR(20) NOT NULL DEFAULT '',
    Fieldname VARCHAR(100) NOT NULL DEFAULT '',
    FieldType VARCHAR(50) NOT NULL DEFAULT '',
    ReadServerName VARCHAR(100) NOT NULL DEFAULT '',
    ReadDBName VARCHAR(100) NOT NULL DEFAULT '',
    ReadtableName VARCHAR(100) NOT NULL DEFAULT '',
    ReadcolumnName VARCHAR(100) NOT NULL DEFAULT '',
    LinkOpencolumn VARCHAR(100) NOT NULL DEFAULT '',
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

-- Profile, navigation menu and the calls log (GetUserProfile1, GetMenuItems, GetMenuItems1, GetMenuItems2,
-- GetDashBoard).
-- The profile screen's fields (Colname names a column of the user's row), by tab (Groupname) and
-- nested tab, and the file types a user may upload.
CREATE TABLE ProfileFields (
    FieldID INT AUTO_INCREMENT PRIMARY KEY,
    Groupname VARCHAR(100) NOT NULL,
    NestedTab VARCHAR(100) NOT NULL DEFAULT '',
    Colname VARCHAR(100) NOT NULL,
    FieldName VARCHAR(100) NOT NULL,
    FieldType VARCHAR(50) NOT NULL DEFAULT 'TEXT',
    ValueType VARCHAR(50) NOT NULL DEFAULT 'STRING',
    ToolTip VARCHAR(200) NOT NULL DEFAULT '',
    Dbname VARCHAR(100) NOT NULL DEFAULT 'INSURANCE',
    Tabname VARCHAR(100) NOT NULL DEFAULT 'staff',
    ServerName VARCHAR(100) NOT NULL DEFAULT '',
    IsReadonly BOOLEAN NOT NULL DEFAULT 0,
    IsMaincol BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE ProfileFileTypes (
    filetype VARCHAR(50) NOT NULL PRIMARY KEY
);

-- The submenus each user may open, and the menu colours of a panel (ProjectType is the panel's id); the
-- headers, main menus, submenus and header-bar items are the designer's tables above.
CREATE TABLE UserMenus (
    UserID VARCHAR(100) NOT NULL,
    MenuID INT NOT NULL,
    PRIMARY KEY (UserID, MenuID)
);

CREATE TABLE MenuColors (
    ProjectType INT NOT NULL PRIMARY KEY,
    MenuColor VARCHAR(20) NOT NULL,
    Hovercolor VARCHAR(20) NOT NULL
);

DELIMITER //

-- The user's row (from INSURANCE), files, the profile fields, tabs, nested tabs, the main column and the
-- allowed file types.
CREATE PROCEDURE GetUserDetails(IN Userid VARCHAR(100))
BEGIN
    SELECT s.userid, s.usertype, s.Firstname, s.LastName, s.Mobile, s.EmailID, s.status, p.*
    FROM INSURANCE.staff s
    LEFT JOIN INSURANCE.StaffProfile p ON p.userid = s.userid
    WHERE s.userid = Userid;
    SELECT f.FileType AS Type, f.FileName AS Filename, f.FileLink
    FROM INSURANCE.StaffFiles f
    WHERE f.userid = Userid
    ORDER BY f.Recnumber;
    SELECT f.Groupname, f.NestedTab, f.IsReadonly, f.Colname, f.Dbname, f.FieldName, f.FieldType, f.ValueType,
           f.ToolTip, f.Tabname, f.ServerName, f.IsMaincol
    FROM ProfileFields f
    ORDER BY f.FieldID;
    SELECT f.Groupname FROM ProfileFields f GROUP BY f.Groupname ORDER BY MIN(f.FieldID);
    SELECT f.Groupname, f.NestedTab FROM ProfileFields f GROUP BY f.Groupname, f.NestedTab ORDER BY MIN(f.FieldID);
    SELECT f.Colname FROM ProfileFields f WHERE f.IsMaincol = 1 ORDER BY f.FieldID;
    SELECT t.filetype FROM ProfileFileTypes t ORDER BY t.filetype;
END //

-- The old menu: one row per submenu the user may open, the header bar's items and values, and the headers.
CREATE PROCEDURE GetMenuItems(IN UserID VARCHAR(100), IN ProjectType INT)
BEGIN
    SELECT m.MainMenuName, m.MainMenuID, m.MainMenuLogopath, m.IconWidth, m.IconHeight, m.IconClassName,
           h.HeadingID, h.HeaderName, p.Vertical, p.PanelName, s.MenuID, s.SubmenuName,
           s.SubMenuIconClsName, s.SubMenuSequenceNo, s.IconPathUrl AS SubmenuIconPathUrl, s.IsActive AS IsSubmenuActive,
           s.defaultdbname AS DefaultDbname, s.Servername AS ServerName, s.defaulttabname AS DefaultTabname, s.PathUrl, s.LinkURL
    FROM UserMenus u
    JOIN MenuItems s ON s.MenuID = u.MenuID
    JOIN MainMenu m ON m.MainMenuID = s.MainMenuID
    JOIN MenuHeaders h ON h.HeadingID = m.HeadingID
    JOIN PanelList p ON p.PanelID = h.PanelID
    WHERE u.UserID = UserID AND h.PanelID = ProjectType
    ORDER BY h.SortOrder, m.MenuSequenceNo, s.SubMenuSequenceNo;
    SELECT i.ItemID, i.ItemType, i.Itemname AS ItemName, i.itemiconpath AS ItemIconPath FROM PanelHeaderItems i WHERE i.PanelID = ProjectType ORDER BY i.ItemID;
    SELECT v.itemid AS ItemID, v.displayValue AS DisplayValue, v.ValueIconPathUrl AS ValueIconPathURL, v.ValueID, v.Searchboxbgcolor
    FROM PanelHeaderItemValues v WHERE v.PanelID = ProjectType ORDER BY v.ValueID;
    SELECT h.HeadingID, h.HeaderName, h.SortOrder AS Seqno FROM MenuHeaders h WHERE h.PanelID = ProjectType ORDER BY h.SortOrder;
END //

-- The new menu: the headers, main menus and submenus that hold a submenu the user may open, with their
-- styles, the header bar's items and values, and the menu colours. The caller reads the search-box colour
-- from the first value row and the menu colours from one row, so a panel without values or colours gets a
-- blank value row and the default colours.
CREATE PROCEDURE GetMenuItemsNew(IN UserID VARCHAR(100), IN ProjectType INT)
BEGIN
    SELECT h.HeadingID, h.HeaderName, h.SortOrder AS Seqno, h.FontName, h.FontSize, h.Headerbgcolor, h.HeaderFontColor,
           h.IconClassName, h.IconClscolor, h.IsBold, h.isitallic, h.isunderline, h.Moduleid, p.Vertical AS isVertical
    FROM MenuHeaders h
    JOIN PanelList p ON p.PanelID = h.PanelID
    WHERE h.PanelID = ProjectType AND h.HeadingID IN (SELECT m.HeadingID FROM UserMenus u
        JOIN MenuItems s ON s.MenuID = u.MenuID JOIN MainMenu m ON m.MainMenuID = s.MainMenuID WHERE u.UserID = UserID)
    ORDER BY h.SortOrder;
    SELECT m.HeadingID, h.HeaderName, m.MenuSequenceNo, m.DefaultDBname AS DefaultDbname, m.DefaultServerName AS DefaultServername,
           m.DefaultTableName AS DefaultTablename, m.IconClassName, m.IconHeight, m.IconWidth, m.MainMenuLogopath, m.MainMenuID,
           m.MainMenuName, p.PanelName, m.BgColor, m.IconClscolor, m.FontColor, m.FontSize, m.FontName, m.IsBold, m.IsItallic,
           m.IsUnderline, m.Moduleid
    FROM MainMenu m
    JOIN MenuHeaders h ON h.HeadingID = m.HeadingID
    JOIN PanelList p ON p.PanelID = h.PanelID
    WHERE h.PanelID = ProjectType AND m.MainMenuID IN (SELECT s.MainMenuID FROM UserMenus u
        JOIN MenuItems s ON s.MenuID = u.MenuID WHERE u.UserID = UserID)
    ORDER BY h.SortOrder, m.MenuSequenceNo;
    SELECT s.MainMenuID, m.HeadingID, s.MenuID, s.SubmenuName AS SubMenuName, s.SubMenuSequenceNo, s.IconPathUrl AS iconpathurl,
           s.SubMenuIconClsName, s.PathUrl AS PathURL, s.Servername AS ServerName, s.defaultdbname AS DefaultDbname,
           s.defaulttabname AS DefaultTabname, s.LinkURL, s.Isbold, s.IsItalic, s.IsUnderline,
           s.BgColor, s.FontColor, s.FontName, s.FontSize, s.SubMenuIconClscolor, s.ModuleID
    FROM UserMenus u
    JOIN MenuItems s ON s.MenuID = u.MenuID
    JOIN MainMenu m ON m.MainMenuID = s.MainMenuID
    JOIN MenuHeaders h ON h.HeadingID = m.HeadingID
    WHERE u.UserID = UserID AND h.PanelID = ProjectType
    ORDER BY s.SubMenuSequenceNo;
    SELECT i.ItemID, i.ItemType, i.Itemname AS ItemName, i.itemiconpath AS ItemIconPath FROM PanelHeaderItems i WHERE i.PanelID = ProjectType ORDER BY i.ItemID;
    SELECT v.itemid AS ItemID, v.displayValue AS DisplayValue, v.ValueIconPathUrl AS ValueIconPathURL, v.ValueID,
           IF(v.Searchboxbgcolor = '', '#111827', v.Searchboxbgcolor) AS Searchboxbgcolor
    FROM PanelHeaderItemValues v WHERE v.PanelID = ProjectType
    UNION ALL SELECT NULL, '', '', 0, '#111827' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM PanelHeaderItemValues v WHERE v.PanelID = ProjectType)
    ORDER BY ValueID;
    SELECT IFNULL(MAX(c.MenuColor), '#0F172A') AS MenuColor, IFNULL(MAX(c.Hovercolor), '#2563EB') AS Hovercolor
    FROM MenuColors c WHERE c.ProjectType = ProjectType;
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

-- Chat app's pages (GetPageContent): each page's components by product and page, and the images linked
-- to a component through its ItemID (blank: none).
CREATE TABLE ChatPageItems (
    Recid INT AUTO_INCREMENT PRIMARY KEY,
    Product VARCHAR(50) NOT NULL,
    PageName VARCHAR(100) NOT NULL,
    ItemType VARCHAR(100) NOT NULL,
    SortOrder INT NOT NULL,
    SubHeading VARCHAR(500) NOT NULL DEFAULT '',
    BodyContent TEXT NOT NULL,
    ItemID VARCHAR(50) NOT NULL DEFAULT ''
);

CREATE TABLE ChatPageImages (
    Recid INT AUTO_INCREMENT PRIMARY KEY,
    LinkID VARCHAR(50) NOT NULL,
    itemImgURL VARCHAR(1000) NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetChatPageData(IN Product VARCHAR(50), IN PageName VARCHAR(100))
BEGIN
    SELECT i.ItemType, i.SortOrder, i.SubHeading, i.BodyContent, i.ItemID
    FROM ChatPageItems i WHERE i.Product = Product AND i.PageName = PageName ORDER BY i.SortOrder, i.Recid;
    SELECT g.LinkID, g.itemImgURL FROM ChatPageImages g
    WHERE g.LinkID IN (SELECT i.ItemID FROM ChatPageItems i WHERE i.Product = Product AND i.PageName = PageName AND i.ItemID <> '')
    ORDER BY g.Recid;
END //

DELIMITER ;

-- Job: dynamic form (GetDynamicUI, GetClickEventFieldData, ButtonEventData) and its value sources
-- (GetDistinctValues, GetDistinctValuesBulk, GetValuesForUI, GetWebControls, GetAutocallFields). A module's
-- form is read from the designer's tables above; here are its styles (ModuleID 0: every module's), extra
-- controls, ID counters, tab visibility by field value, split-print columns, product value mappings, product
-- controls and the auto-call field structure.
CREATE TABLE UIStyles (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL DEFAULT 0,
    inputtype VARCHAR(50) NOT NULL,
    bgcolorcode VARCHAR(50) NOT NULL DEFAULT '',
    forcolorcode VARCHAR(50) NOT NULL DEFAULT '',
    FontName VARCHAR(100) NOT NULL DEFAULT '',
    Fontsize VARCHAR(20) NOT NULL DEFAULT '',
    height VARCHAR(20) NOT NULL DEFAULT '',
    Width VARCHAR(20) NOT NULL DEFAULT '',
    Isbold BOOLEAN NOT NULL DEFAULT 0,
    IsItalic BOOLEAN NOT NULL DEFAULT 0,
    IsUnderLine BOOLEAN NOT NULL DEFAULT 0,
    LeftMgn VARCHAR(20) NOT NULL DEFAULT '',
    RightMgn VARCHAR(20) NOT NULL DEFAULT '',
    TopMgn VARCHAR(20) NOT NULL DEFAULT '',
    BottomMgn VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE UICommonStyle (
    ModuleID INT NOT NULL PRIMARY KEY,
    bgcolorcode VARCHAR(50) NOT NULL DEFAULT '',
    forcolorcode VARCHAR(50) NOT NULL DEFAULT '',
    Fontname VARCHAR(100) NOT NULL DEFAULT '',
    fontsize VARCHAR(20) NOT NULL DEFAULT '',
    pagecolor VARCHAR(50) NOT NULL DEFAULT ''
);

CREATE TABLE ExtraControls (
    controlid INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    controlType VARCHAR(50) NOT NULL,
    RowIDX INT NOT NULL DEFAULT 0,
    ColIDX INT NOT NULL DEFAULT 0
);

CREATE TABLE ExtraSubcontrolTypes (
    subcontrolid INT AUTO_INCREMENT PRIMARY KEY,
    controlID INT NOT NULL,
    subcontrolitemname VARCHAR(200) NOT NULL,
    Seqno INT NOT NULL DEFAULT 0,
    IsClickEvent BOOLEAN NOT NULL DEFAULT 0,
    isactive BOOLEAN NOT NULL DEFAULT 1
);

-- The last number given out for each ID type.
CREATE TABLE IDCounters (
    IDTypeSearch VARCHAR(50) NOT NULL PRIMARY KEY,
    IDCounter INT NOT NULL
);

-- Tabs shown (or hidden) when a field holds a value; IsOuter for the record's outer tabs.
CREATE TABLE TabVisibility (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    Fieldid INT NOT NULL,
    Moduleid INT NOT NULL,
    tabname VARCHAR(200) NOT NULL,
    FieldValue VARCHAR(500) NOT NULL DEFAULT '',
    Visibility BOOLEAN NOT NULL DEFAULT 1,
    IsOuter BOOLEAN NOT NULL DEFAULT 0
);

-- A field whose values are shown with other fields' columns, in PrintIndex order.
CREATE TABLE FieldsSplitPrint (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    Moduleid INT NOT NULL,
    Fieldid INT NOT NULL,
    PrintinFieldid INT NOT NULL,
    PrintIndex INT NOT NULL DEFAULT 0
);

-- A product's drop-down: which column of which table, read through which connection string.
CREATE TABLE UIDistinctValueMapping (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    productname VARCHAR(200) NOT NULL,
    dbname VARCHAR(200) NOT NULL,
    Tabname VARCHAR(200) NOT NULL,
    Colname VARCHAR(200) NOT NULL,
    constr VARCHAR(100) NOT NULL,
    isactive BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE UIControls (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    Productname VARCHAR(200) NOT NULL,
    ControlName VARCHAR(200) NOT NULL,
    ControlType VARCHAR(50) NOT NULL DEFAULT '',
    ControlValue VARCHAR(500) NOT NULL DEFAULT '',
    Seqno INT NOT NULL DEFAULT 0,
    IsActive BOOLEAN NOT NULL DEFAULT 1
);

-- Auto-call fields by tab, each with the server, database, table and column its values are read from.
CREATE TABLE ModuleTabStructure (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    FieldTabname VARCHAR(200) NOT NULL,
    FieldName VARCHAR(200) NOT NULL,
    ValueType VARCHAR(50) NOT NULL DEFAULT '',
    ReadServername VARCHAR(100) NOT NULL DEFAULT '',
    ReadDbname VARCHAR(200) NOT NULL DEFAULT '',
    ReadTabname VARCHAR(200) NOT NULL DEFAULT '',
    Readcolname VARCHAR(200) NOT NULL DEFAULT '',
    Seqno INT NOT NULL DEFAULT 0
);

DELIMITER //

-- The menu's module: its fields, buttons, styles (its own, then every module's), common style, extra
-- controls, sections and field placements.
CREATE PROCEDURE GetUIitems(IN UserID VARCHAR(100), IN MenuID INT)
BEGIN
    DECLARE mid INT;
    SELECT MIN(m.ModuleID) INTO mid FROM Modules m WHERE m.MenuID = MenuID AND m.IsActive = 1;
    SELECT m.ModuleName, m.ModuleID, m.SeoCharset, m.SeoContentType, m.SeoCopyRight, m.SeoMetaDescription, m.SeoMetaKeywords,
        m.SeoPageTitle, m.SeoRobots, m.SeoViewPort, m.IsIDGenerate, m.IDTypeSearch, m.IDPrefix, f.*
    FROM Modules m JOIN DynamicModuleFields f ON f.ModuleID = m.ModuleID
    WHERE m.ModuleID = mid AND f.IsActive = 1 ORDER BY f.Row_IDX, f.Col_IDX, f.FieldID;
    SELECT b.* FROM DynamicModuleButtons b WHERE b.ModuleID = mid AND b.IsActive = 1 ORDER BY b.Row_IDX, b.Col_IDX;
    SELECT s.* FROM UIStyles s WHERE s.ModuleID = mid ORDER BY s.RecID;
    SELECT s.* FROM UIStyles s WHERE s.ModuleID = 0 ORDER BY s.RecID;
    SELECT c.bgcolorcode, c.forcolorcode, c.Fontname, c.fontsize, c.pagecolor FROM UICommonStyle c
    WHERE c.ModuleID IN (mid, 0) ORDER BY c.ModuleID DESC;
    SELECT e.controlid, e.controlType, e.RowIDX, e.ColIDX FROM ExtraControls e WHERE e.ModuleID = mid ORDER BY e.controlid;
    SELECT s.SectionID, s.SectionName FROM DynamicModuleSections s WHERE s.ModuleID = mid AND s.IsActive = 1 ORDER BY s.SectionID;
    SELECT p.FieldID, p.SectionID, p.SectionName, p.Sec_ColIDX, p.Sec_RowIDX FROM DynamicModuleSectionFields p
    WHERE p.ModuleID = mid AND p.IsActive = 1 ORDER BY p.SectionID, p.Sec_RowIDX, p.Sec_ColIDX;
END //

CREATE PROCEDURE Getbuttonfield(IN UserID VARCHAR(100), IN MenuID INT)
BEGIN
    SELECT bf.buttonID AS buttonid, bf.FieldID AS fieldid FROM ButtonFields bf JOIN Modules m ON m.ModuleID = bf.ModuleID
    WHERE m.MenuID = MenuID AND bf.IsActive = 1 ORDER BY bf.buttonID, bf.RecID;
END //

-- The next number of an ID type.
CREATE PROCEDURE GetCounters(IN IDTypeSearch VARCHAR(50), IN ModuleID INT)
BEGIN
    INSERT INTO IDCounters (IDTypeSearch, IDCounter) VALUES (IFNULL(IDTypeSearch, ''), 1)
        ON DUPLICATE KEY UPDATE IDCounter = IDCounter + 1;
    SELECT c.IDCounter FROM IDCounters c WHERE c.IDTypeSearch = IFNULL(IDTypeSearch, '');
END //

-- The fields that follow the clicked field (its sub fields and those its rules name), the rules, the
-- rules for this value, the sections this value shows or hides, and the field's default section rules.
CREATE PROCEDURE GetClickEvent(IN UserID VARCHAR(100), IN FieldID INT, IN Value VARCHAR(500))
BEGIN
    SELECT f.FieldID AS Fieldid, f.FieldName AS Fieldname, f.IsCheckinDependentTable, f.MainFieldID AS mainfieldid,
        f.Values_static_db_api_computed, f.value_dbname, f.value_tablename, f.ValueColumnname, f.SearchValueDropDown,
        f.SearchValueDropDown AS mainsearchvalue, f.SearchColumn AS maincolvalue, f.inputtype, f.SearchColumn, f.ConditionalFields,
        f.ConditionalFieldsColumns
    FROM DynamicModuleFields f
    -- the clicked field's own module: field ids of other tables may equal its id
    WHERE f.FieldID <> FieldID AND f.ModuleID = (SELECT m.ModuleID FROM DynamicModuleFields m WHERE m.FieldID = FieldID)
        AND (f.MainFieldID = FieldID
        OR f.FieldID IN (SELECT d.SubcolID FROM DynamicModuleDependentFields d WHERE d.MainFieldID = FieldID AND d.IsActive = 1))
    ORDER BY f.FieldID;
    SELECT d.SubcolID AS subcolid, d.MainColValue AS maincolvalue, d.FieldVisible FROM DynamicModuleDependentFields d
    WHERE d.MainFieldID = FieldID AND d.IsActive = 1;
    SELECT d.SubcolID AS fieldid, d.FieldVisible AS visibility FROM DynamicModuleDependentFields d
    WHERE d.MainFieldID = FieldID AND d.IsActive = 1 AND d.MainColValue = Value;
    SELECT d.SectionID, d.SectionName, d.SectionVisibility FROM DynamicModuleDependSections d
    WHERE d.mainfieldid = FieldID AND d.mainfieldvalue = Value;
    SELECT d.SectionID, d.SectionName, d.SectionVisibility FROM DynamicModuleDependSections d
    WHERE d.mainfieldid = FieldID AND d.mainfieldvalue = '';
END //

-- The button's fields with where they are saved, then its module's fields (the auto ID field among them).
CREATE PROCEDURE GetFieldsData(IN ButtonID INT)
BEGIN
    SELECT IF(bf.DBname = '', f.DBName, bf.DBname) AS dbname, IF(bf.Tabname = '', f.Tabname, bf.Tabname) AS tabname,
        b.UploadPathforfile, IF(bf.Colname = '', f.DBColumnName, bf.Colname) AS colname, bf.FieldID AS fieldid, IFNULL(f.inputtype, '') AS inputtype
    FROM ButtonFields bf JOIN DynamicModuleButtons b ON b.buttonid = bf.buttonID LEFT JOIN DynamicModuleFields f ON f.FieldID = bf.FieldID
    WHERE bf.buttonID = ButtonID AND bf.IsActive = 1 ORDER BY bf.RecID;
    SELECT f.AutoIDDisplay, f.DBColumnName AS dbcolumnname, f.FieldID FROM DynamicModuleFields f
    JOIN DynamicModuleButtons b ON b.ModuleID = f.ModuleID WHERE b.buttonid = ButtonID ORDER BY f.FieldID;
END //

-- A field's sub fields, its split-print columns, and where its values come from.
CREATE PROCEDURE GetChildandsplitfields(IN FieldID INT, IN Moduleid INT, IN Userid VARCHAR(100))
BEGIN
    SELECT f.FieldID AS Fieldid FROM DynamicModuleFields f WHERE f.MainFieldID = FieldID AND f.FieldID <> FieldID ORDER BY f.FieldID;
    SELECT f.DBColumnName AS Colname, p.DBColumnName AS PrintColname FROM FieldsSplitPrint s
    JOIN DynamicModuleFields f ON f.FieldID = s.Fieldid JOIN DynamicModuleFields p ON p.FieldID = s.PrintinFieldid
    WHERE s.Fieldid = FieldID AND s.Moduleid = Moduleid ORDER BY s.PrintIndex;
    SELECT f.IsDataSourceCommon AS isdatasourcecommon, f.ReadColnameType FROM DynamicModuleFields f WHERE f.FieldID = FieldID;
END //

-- A field's main field and the column that holds the main field's value.
CREATE PROCEDURE GetParentFields(IN FieldID INT)
BEGIN
    SELECT p.FieldID AS ParentID, p.DBColumnName AS ParentColname FROM DynamicModuleFields f
    JOIN DynamicModuleFields p ON p.FieldID = f.MainFieldID WHERE f.FieldID = FieldID;
END //

CREATE PROCEDURE Gettabvisible(IN Fieldid INT, IN Moduleid INT)
BEGIN
    SELECT t.FieldValue, t.Visibility AS visibility, t.tabname FROM TabVisibility t
    WHERE t.Fieldid = Fieldid AND t.Moduleid = Moduleid AND t.IsOuter = 0 ORDER BY t.RecID;
    SELECT t.FieldValue, t.Visibility AS visibility, t.tabname FROM TabVisibility t
    WHERE t.Fieldid = Fieldid AND t.Moduleid = Moduleid AND t.IsOuter = 1 ORDER BY t.RecID;
END //

-- The sub fields that a value of the main field shows or hides, with their names.
CREATE PROCEDURE GetFieldsVisibility(IN Moduleid INT, IN Value VARCHAR(500), IN MainID INT)
BEGIN
    SELECT d.SubcolID AS subcolid, d.FieldVisible, IFNULL(s.FieldName, '') AS SubFieldName
    FROM DynamicModuleDependentFields d LEFT JOIN DynamicModuleFields s ON s.FieldID = d.SubcolID
    WHERE d.MainFieldID = MainID AND d.MainColValue = Value AND d.IsActive = 1 ORDER BY d.RecID;
END //

CREATE PROCEDURE GetControlsVal(IN Productname VARCHAR(200))
BEGIN
    SELECT c.ControlName, c.ControlType, c.ControlValue FROM UIControls c
    WHERE c.Productname = Productname AND c.IsActive = 1 ORDER BY c.Seqno, c.RecID;
END //

CREATE PROCEDURE GetModuleTabstrucproc()
BEGIN
    SELECT t.FieldTabname FROM ModuleTabStructure t GROUP BY t.FieldTabname ORDER BY MIN(t.Seqno), t.FieldTabname;
    SELECT t.FieldTabname AS fieldtabname, t.FieldName, t.ValueType, t.ReadServername, t.ReadDbname, t.ReadTabname, t.Readcolname
    FROM ModuleTabStructure t ORDER BY t.Seqno, t.RecID;
END //

DELIMITER ;



-- TDS return workbook (CreateTDSSheet): Get_Data_TDSSheet answers the payer (the company's TDS
-- details), the column headers of the payee, challan, payment and salary-detail sheets, then the
-- company's deductees, challans and payments of the return type asked for (SALARY for 24Q, else 26Q).
CREATE TABLE TDSCompany (
    Company VARCHAR(100) NOT NULL PRIMARY KEY,
    TAN VARCHAR(10), pan VARCHAR(10), branch VARCHAR(100), gstnumber VARCHAR(15), street VARCHAR(200),
    area VARCHAR(100), city VARCHAR(100), state VARCHAR(50), pincode VARCHAR(6), email VARCHAR(100),
    mobile VARCHAR(15), TDSPersonName VARCHAR(100)
);

CREATE TABLE TDSSheetColumns (
    Sheet VARCHAR(20) NOT NULL,
    Seq INT NOT NULL,
    Colname VARCHAR(100) NOT NULL,
    PRIMARY KEY (Sheet, Seq)
);

CREATE TABLE TDSDeductee (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Company VARCHAR(100) NOT NULL, Type VARCHAR(20) NOT NULL,
    PAN VARCHAR(10), Name VARCHAR(100), Category VARCHAR(20)
);

CREATE TABLE TDSChallan (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Company VARCHAR(100) NOT NULL, Type VARCHAR(20) NOT NULL,
    ChallanNo VARCHAR(10), BSRCode VARCHAR(10), DepositDate DATE, TDS DECIMAL(18,2)
);

CREATE TABLE TDSPayment (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Company VARCHAR(100) NOT NULL, Type VARCHAR(20) NOT NULL,
    ChallanNo VARCHAR(10), PAN VARCHAR(10), Section VARCHAR(10), Amount DECIMAL(18,2), TDS DECIMAL(18,2), PaidOn DATE
);

DELIMITER //

CREATE PROCEDURE Get_Data_TDSSheet(IN Type VARCHAR(20), IN Company VARCHAR(100))
BEGIN
    SELECT c.Company, c.TAN, c.pan, c.branch, c.gstnumber, c.street, c.area, c.city, c.state, c.pincode, c.email,
        c.mobile, c.TDSPersonName
    FROM TDSCompany c WHERE c.Company = Company;
    SELECT h.Colname FROM TDSSheetColumns h WHERE h.Sheet = 'payee' ORDER BY h.Seq;
    SELECT h.Colname FROM TDSSheetColumns h WHERE h.Sheet = 'challan' ORDER BY h.Seq;
    SELECT h.Colname FROM TDSSheetColumns h WHERE h.Sheet = 'payment' ORDER BY h.Seq;
    SELECT h.Colname FROM TDSSheetColumns h WHERE h.Sheet = 'salary_detail' ORDER BY h.Seq;
    SELECT ROW_NUMBER() OVER (ORDER BY d.Recnumber) AS SNo, d.PAN, d.Name, d.Category
    FROM TDSDeductee d WHERE d.Company = Company AND d.Type = Type;
    SELECT ROW_NUMBER() OVER (ORDER BY ch.Recnumber) AS SNo, ch.ChallanNo, ch.BSRCode, ch.DepositDate, ch.TDS
    FROM TDSChallan ch WHERE ch.Company = Company AND ch.Type = Type;
    SELECT ROW_NUMBER() OVER (ORDER BY p.Recnumber) AS SNo, p.ChallanNo, p.PAN, p.Section, p.Amount, p.TDS, p.PaidOn
    FROM TDSPayment p WHERE p.Company = Company AND p.Type = Type;
END //

DELIMITER ;

-- TDS challan extraction (`processtds`): Updatechallandata keeps the details the AI read from a challan
-- in TDSData, where the TDS summary (PostDynamic 80/3090) finds the challan of each deposit.
CREATE TABLE TDSData (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Enquiryno VARCHAR(50), Sectioncode VARCHAR(50), tax INT, surcharge INT, cess INT, Highedu VARCHAR(10), interest INT,
    penalty INT, FeeAmount INT, totalamount INT, total_in_words VARCHAR(300), bsrcode VARCHAR(20), taxdepdate DATE,
    challanno VARCHAR(20), MajorHead VARCHAR(100), Minorhead VARCHAR(100), Createdon DATETIME, Createdby VARCHAR(100),
    Company VARCHAR(200), Dbname VARCHAR(100), BankName VARCHAR(200), Bankrefno VARCHAR(50), tan VARCHAR(10),
    payer_name VARCHAR(200), assessment_year VARCHAR(20), financial_year VARCHAR(20), nature_of_payment VARCHAR(50),
    amount_in_rupees INT, amount_in_words VARCHAR(300), cin VARCHAR(50), mode_of_payment VARCHAR(50), tender_date VARCHAR(30)
);

-- AI URL import (`api/Login/saveurls`): the document URLs and what the AI read about each.
CREATE TABLE URLDATA (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    EnquiryNo VARCHAR(100), url VARCHAR(700), company_name VARCHAR(200), product_name VARCHAR(200),
    product_type VARCHAR(100), file_type VARCHAR(50), languagedoc VARCHAR(50), document_version_or_date VARCHAR(100),
    base_document_type VARCHAR(100), official_document_title VARCHAR(300), form_no VARCHAR(100), page_count VARCHAR(10),
    upload_year VARCHAR(10), upload_month VARCHAR(20), url_status VARCHAR(50), key_entities TEXT, tags TEXT,
    readability_score VARCHAR(10), related_docs TEXT, section_headers_sample TEXT, file_name VARCHAR(300),
    status VARCHAR(50), error TEXT
);

DELIMITER //

CREATE PROCEDURE Updatechallandata(IN Enquiryno VARCHAR(50), IN Sectioncode VARCHAR(50), IN tax INT, IN surcharge INT,
    IN cess INT, IN Highedu VARCHAR(10), IN interest INT, IN penalty INT, IN FeeAmount INT, IN totalamount INT,
    IN total_in_words VARCHAR(300), IN bsrcode VARCHAR(20), IN taxdepdate DATE, IN challanno VARCHAR(20),
    IN MajorHead VARCHAR(100), IN Minorhead VARCHAR(100), IN Createdon DATETIME, IN Createdby VARCHAR(100),
    IN Company VARCHAR(200), IN Dbname VARCHAR(100), IN BankName VARCHAR(200), IN Bankrefno VARCHAR(50), IN tan VARCHAR(10),
    IN payer_name VARCHAR(200), IN assessment_year VARCHAR(20), IN financial_year VARCHAR(20), IN nature_of_payment VARCHAR(50),
    IN amount_in_rupees INT, IN amount_in_words VARCHAR(300), IN cin VARCHAR(50), IN mode_of_payment VARCHAR(50),
    IN tender_date VARCHAR(30))
BEGIN
    INSERT INTO TDSData VALUES (NULL, Enquiryno, Sectioncode, tax, surcharge, cess, Highedu, interest, penalty, FeeAmount,
        totalamount, total_in_words, bsrcode, taxdepdate, challanno, MajorHead, Minorhead, Createdon, Createdby, Company, Dbname,
        BankName, Bankrefno, tan, payer_name, assessment_year, financial_year, nature_of_payment, amount_in_rupees,
        amount_in_words, cin, mode_of_payment, tender_date);
END //

DELIMITER ;

-- PostDynamic's answer (the TDS jobs below): the request log, the column widths of a button's table
-- (TableWidths above, a row per column the first time), the PDF header and footer rows and the
-- table style of a module's button.
CREATE TABLE IPLogsData (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    UserID VARCHAR(100), Type VARCHAR(100), IPAddress VARCHAR(100), EntryDate DATETIME, Remarks MEDIUMTEXT, Recordno VARCHAR(50)
);

CREATE TABLE PDFHeaderFooter (
    ModuleID INT NOT NULL, ButtonID INT NOT NULL, IsFooter BOOLEAN NOT NULL DEFAULT 0, rowindex INT NOT NULL,
    Align VARCHAR(20), Background VARCHAR(20), bgcolor VARCHAR(20), Bordercolor VARCHAR(20), FontColor VARCHAR(20),
    FontName VARCHAR(50), FontSize VARCHAR(10), ImgHeight VARCHAR(10), IMGUrl VARCHAR(300), ImgWidth VARCHAR(10),
    InsideBorder BOOLEAN, IsBold BOOLEAN, IsDisplay BOOLEAN, IsItallic BOOLEAN, IsUnderline BOOLEAN, Value VARCHAR(300),
    OutsideBorder BOOLEAN, Padbottom VARCHAR(10), Padleft VARCHAR(10), Padright VARCHAR(10), Padtop VARCHAR(10), Position VARCHAR(10)
);

CREATE TABLE TableStyle (
    ModuleID INT NOT NULL, ButtonID VARCHAR(20) NOT NULL, Align VARCHAR(20), bgcolor VARCHAR(20), FontColor VARCHAR(20),
    FontName VARCHAR(50), FontSize VARCHAR(10), IsBold BOOLEAN, IsItallic BOOLEAN, IsUnderline BOOLEAN, Clsicon VARCHAR(50),
    Clsiconcolor VARCHAR(20), RowHeight VARCHAR(10), IsCheckboxreq BOOLEAN, PRIMARY KEY (ModuleID, ButtonID)
);

DELIMITER //

CREATE PROCEDURE InsertIPLogsData(IN UserID VARCHAR(100), IN Type VARCHAR(100), IN IPAddress VARCHAR(100),
    IN EntryDate DATETIME, IN Remarks MEDIUMTEXT, IN Recordno VARCHAR(50))
BEGIN
    INSERT INTO IPLogsData (UserID, Type, IPAddress, EntryDate, Remarks, Recordno) VALUES (UserID, Type, IPAddress, EntryDate, Remarks, Recordno);
END //

CREATE PROCEDURE InsertTableWidth(IN Moduleid INT, IN colname VARCHAR(100), IN ButtonID INT, IN Userid VARCHAR(100))
BEGIN
    INSERT IGNORE INTO TableWidths (ModuleID, ButtonID, Colname, Userid, UpdateDate, ColWidth, Fieldname)
    VALUES (Moduleid, ButtonID, colname, Userid, NOW(), '150', colname);
END //

CREATE PROCEDURE GetPDFHeaderFooter(IN ModuleID INT, IN ButtonID INT)
BEGIN
    SELECT h.* FROM PDFHeaderFooter h WHERE h.ModuleID = ModuleID AND h.ButtonID = ButtonID AND h.IsFooter = 0 ORDER BY h.rowindex;
    SELECT h.* FROM PDFHeaderFooter h WHERE h.ModuleID = ModuleID AND h.ButtonID = ButtonID AND h.IsFooter = 1 ORDER BY h.rowindex;
END //

CREATE PROCEDURE GetTableWidth(IN ModuleID INT, IN buttonid VARCHAR(20), IN Fieldid INT)
BEGIN
    SELECT w.Colname, w.ColWidth FROM TableWidths w WHERE w.ModuleID = ModuleID AND w.ButtonID = buttonid;
    SELECT t.* FROM TableStyle t WHERE t.ModuleID = ModuleID AND t.ButtonID = buttonid;
END //

DELIMITER ;

-- TDS return (PostDynamic module 80): the TDS deducted from a company's payments (GetTDSData, 80/2887 and
-- the section-wise summary 80/3090, whose challans come from TDSData and count as added once in
-- temptdsreports), and the sandbox TXT and FVU jobs of a return (80/3089 and 80/3092) in
-- TDS_TXTReportstatus, whose csiurl is the challan status file the user uploads for the job.
CREATE TABLE TDSDeduction (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Company VARCHAR(100) NOT NULL, PartyName VARCHAR(200), PAN VARCHAR(10), SectionCode VARCHAR(10),
    TDSDate DATETIME NOT NULL, TDSON DECIMAL(18,2), Rate DECIMAL(5,2), StoredTDS DECIMAL(18,2)
);

CREATE TABLE temptdsreports (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    challanno VARCHAR(20), bsrcode VARCHAR(20), Chlamt DECIMAL(18,2),
    sno INT, PAN VARCHAR(10), Name VARCHAR(200), Company VARCHAR(100), Section VARCHAR(10), TDSON DECIMAL(18,2),
    TDS DECIMAL(18,2), TDSDate DATE
);

CREATE TABLE TDS_TXTReportstatus (
    job_id VARCHAR(60) NOT NULL PRIMARY KEY,
    Transactionid VARCHAR(60), created_at BIGINT, tannum VARCHAR(10), form VARCHAR(10), quarter VARCHAR(5),
    financial_year VARCHAR(20), status VARCHAR(20), txtjson_url_upload VARCHAR(500), txt_url VARCHAR(500),
    updated_at BIGINT, validation_url VARCHAR(500), csiurl VARCHAR(500), fvu_job_id VARCHAR(60),
    fvu_status VARCHAR(20), txtuploadurl VARCHAR(500), csiuploadurl VARCHAR(500), filing_type VARCHAR(20)
);

DELIMITER //

CREATE PROCEDURE GetTDSData(IN Company VARCHAR(100), IN FromDate VARCHAR(30), IN ToDate VARCHAR(30), IN DbName VARCHAR(100))
BEGIN
    SELECT d.PartyName, d.PAN, d.SectionCode, d.TDSDate, d.TDSON, d.StoredTDS, ROUND(d.TDSON * d.Rate / 100, 2) AS CalcTDS,
        d.PartyName AS Nameonpan
    FROM TDSDeduction d
    WHERE d.Company = Company AND d.TDSDate BETWEEN FromDate AND ToDate
    ORDER BY d.TDSDate, d.Recnumber;
END //

CREATE PROCEDURE updatetxtuploadurl(IN Transactionid VARCHAR(60), IN job_id VARCHAR(60), IN created_at BIGINT,
    IN tannum VARCHAR(10), IN form VARCHAR(10), IN quarter VARCHAR(5), IN financial_year VARCHAR(20), IN status VARCHAR(20),
    IN txtjson_url_upload VARCHAR(500), IN txt_url VARCHAR(500), IN updated_at BIGINT, IN validation_url VARCHAR(500))
BEGIN
    INSERT INTO TDS_TXTReportstatus (job_id, Transactionid, created_at, tannum, form, quarter, financial_year, status,
        txtjson_url_upload, txt_url, updated_at, validation_url)
    VALUES (job_id, Transactionid, created_at, tannum, form, quarter, financial_year, status, txtjson_url_upload, txt_url,
        updated_at, validation_url)
    ON DUPLICATE KEY UPDATE TDS_TXTReportstatus.status = VALUES(status), TDS_TXTReportstatus.txt_url = VALUES(txt_url),
        TDS_TXTReportstatus.updated_at = VALUES(updated_at), TDS_TXTReportstatus.validation_url = VALUES(validation_url);
END //

CREATE PROCEDURE updatefvuurl(IN Transactionid VARCHAR(60), IN job_id VARCHAR(60), IN created_at BIGINT, IN status VARCHAR(20),
    IN txtuploadurl VARCHAR(500), IN csiuploadurl VARCHAR(500), IN filing_type VARCHAR(20), IN NewJobid VARCHAR(60))
BEGIN
    UPDATE TDS_TXTReportstatus r SET r.fvu_job_id = NewJobid, r.fvu_status = status, r.txtuploadurl = txtuploadurl,
        r.csiuploadurl = csiuploadurl, r.filing_type = filing_type
    WHERE r.job_id = job_id;
    SELECT r.txt_url, r.csiurl FROM TDS_TXTReportstatus r WHERE r.job_id = job_id;
END //

DELIMITER ;

-- Mailbox: the mail-open log that GetMailReadLog reads and
-- the last mail sync of each mailbox (Getmailsync answers 1 when a sync is due, at most every 5 minutes).
CREATE TABLE ip_Log_ReportMail (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    ip_address VARCHAR(100),
    ip_address2 VARCHAR(100),
    userid VARCHAR(200),
    Foldername VARCHAR(300),
    remarks VARCHAR(500),
    EntryDate DATETIME,
    msgnum VARCHAR(50),
    EmailID VARCHAR(200)
);

CREATE TABLE MailSync (
    EmailID VARCHAR(200) NOT NULL PRIMARY KEY,
    UpdateTime DATETIME NOT NULL
);

DELIMITER //

CREATE PROCEDURE Getmailsync(IN EmailID VARCHAR(200), IN UpdateTime VARCHAR(30))
BEGIN
    DECLARE due INT;
    SELECT COUNT(*) = 0 INTO due FROM MailSync m
    WHERE m.EmailID = EmailID AND m.UpdateTime > UpdateTime - INTERVAL 5 MINUTE;
    IF due THEN
        REPLACE INTO MailSync (EmailID, UpdateTime) VALUES (EmailID, UpdateTime);
    END IF;
    SELECT due AS Cnt;
END //

DELIMITER ;

-- Job: lead search and CRM (SearchLeadV2, SearchLeadV3, SearchLead2). A module's records are searched in the
-- table of its main column (ModuleFieldID_New); its cards are TabViewFields' CARD fields and card fields.
DELIMITER //

-- The module's records whose main column holds the value, with the main column's name and the module.
CREATE PROCEDURE SearchLeadV2(IN phone1 VARCHAR(200), IN `from` VARCHAR(30), IN `to` VARCHAR(30), IN ModuleID INT)
BEGIN
    DECLARE db, tab, col VARCHAR(100);
    SELECT f.Dbname, f.TabName, f.Colname INTO db, tab, col FROM ModuleFieldID_New f
    WHERE f.ModuleID = ModuleID AND f.IsMainCol = 1 AND f.IsActive = 1 ORDER BY f.FieldID LIMIT 1;
    SET @searchleadv2 = CONCAT('SELECT ', QUOTE(col), ' AS MainCol, ', ModuleID, ' AS Moduleid, t.* FROM `', db, '`.`', tab,
        '` t WHERE t.`', col, '` = ?');
    SET @searchvalue = phone1;
    PREPARE stmt FROM @searchleadv2;
    EXECUTE stmt USING @searchvalue;
    DEALLOCATE PREPARE stmt;
END //

-- The module's CARD fields, then the fields placed on its cards.
CREATE PROCEDURE SearchLeadv2_OtherData(IN ModuleID INT, IN Userid VARCHAR(100))
BEGIN
    SELECT t.FieldID, t.FieldName, t.Rownum, t.Colnum, t.Height, t.Width, t.IsTab, t.IsBrowser, t.IsModalPopup
    FROM TabViewFields t WHERE t.ModuleID = ModuleID AND t.FieldType = 'CARD' AND t.IsActive = 1 ORDER BY t.FieldID;
    SELECT t.Colname AS colname, t.FieldID, t.CardRowspan AS Height, t.CardColspan AS Width, t.CardRownum AS Rownum,
        t.CardColnum AS Colnum, t.CardRownum, t.CardColnum, t.LinkURL, t.IsMaincol AS IsMainCol
    FROM TabViewFields t WHERE t.ModuleID = ModuleID AND t.IsCardApply = 1 AND t.IsActive = 1 ORDER BY t.FieldID;
END //

-- The module's columns (CNT 0 for one hidden from its table), then its main column with the server, database and table searched.
CREATE PROCEDURE GetReportcolsforsearch(IN ModuleID INT, IN Userid VARCHAR(100), IN UpdateDate VARCHAR(30))
BEGIN
    SELECT f.FieldID, f.FieldName, f.Colname, f.Width, IF(IFNULL(w.IsDisplay, 1), 1, 0) AS CNT
    FROM ModuleFieldID_New f
    LEFT JOIN TableWidths w ON w.ModuleID = f.ModuleID AND w.ButtonID = 0 AND w.Colname = f.Colname
    WHERE f.ModuleID = ModuleID AND f.IsActive = 1 ORDER BY f.Seqno, f.FieldID;
    SELECT f.Colname, f.ServerName, f.Dbname, f.TabName FROM ModuleFieldID_New f WHERE f.ModuleID = ModuleID AND f.IsMainCol = 1 AND f.IsActive = 1 ORDER BY f.FieldID;
END //

DELIMITER ;

-- Job: record screen (AutoCall, AutoCallv3, GetSideDrawerData). A module's record screen shows the record of its
-- main column's table (TabViewFields' IsMaincol field) in outer tabs (RecordTabGroups) holding nested tabs
-- (RecordNestedTabs) of fields (TabViewFields by Groupname and NestedTab), with the record's files, its
-- history, the screen's bar buttons, table buttons and popup/drawer settings, and the tabs a user may see.
CREATE TABLE RecordTabGroups (
    GroupID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    Groupname VARCHAR(100) NOT NULL,
    Groupseq INT NOT NULL DEFAULT 0,
    bgcolor VARCHAR(20) NOT NULL DEFAULT '', Clsicon VARCHAR(100) NOT NULL DEFAULT '',
    OuterActiveColor VARCHAR(20) NOT NULL DEFAULT '', Hovercolor VARCHAR(20) NOT NULL DEFAULT '',
    OuterInactiveColor VARCHAR(20) NOT NULL DEFAULT '', fontcolor VARCHAR(20) NOT NULL DEFAULT '',
    FontSize VARCHAR(20) NOT NULL DEFAULT '', Height VARCHAR(20) NOT NULL DEFAULT '', Width VARCHAR(20) NOT NULL DEFAULT '',
    outertabtype VARCHAR(50) NOT NULL DEFAULT '', Fontname VARCHAR(100) NOT NULL DEFAULT '',
    IsStepper BOOLEAN NOT NULL DEFAULT 0, IsAccordion BOOLEAN NOT NULL DEFAULT 0, IsUpdateTabWise BOOLEAN NOT NULL DEFAULT 0,
    IsReport BOOLEAN NOT NULL DEFAULT 0, Isbold BOOLEAN NOT NULL DEFAULT 0, IsItalic BOOLEAN NOT NULL DEFAULT 0,
    IsUnderline BOOLEAN NOT NULL DEFAULT 0
);

-- A nested tab of an outer tab; Subtabname names a sub tab of it.
CREATE TABLE RecordNestedTabs (
    tabid INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    Groupname VARCHAR(100) NOT NULL,
    NestedTab VARCHAR(100) NOT NULL,
    Subtabname VARCHAR(100) NOT NULL DEFAULT '',
    SubmenuHeight VARCHAR(20) NOT NULL DEFAULT '', SubmenuWidth VARCHAR(20) NOT NULL DEFAULT '',
    APIURL VARCHAR(500) NOT NULL DEFAULT '', TabType VARCHAR(50) NOT NULL DEFAULT '',
    nest_fontcolor VARCHAR(20) NOT NULL DEFAULT '', nest_fontsize VARCHAR(20) NOT NULL DEFAULT '',
    nest_bgcolor VARCHAR(20) NOT NULL DEFAULT '', nest_clsicon VARCHAR(100) NOT NULL DEFAULT '',
    ActiveColor VARCHAR(20) NOT NULL DEFAULT '', inactivecolor VARCHAR(20) NOT NULL DEFAULT '',
    nest_Hovercolor VARCHAR(20) NOT NULL DEFAULT '', Nest_fontname VARCHAR(100) NOT NULL DEFAULT '',
    nestdtabsecbgcolor VARCHAR(20) NOT NULL DEFAULT '',
    IsShowbalance BOOLEAN NOT NULL DEFAULT 0, Isaddmore BOOLEAN NOT NULL DEFAULT 0, IsTableDisplay BOOLEAN NOT NULL DEFAULT 0,
    IsFileUpload BOOLEAN NOT NULL DEFAULT 0, IsTimeline BOOLEAN NOT NULL DEFAULT 0, IsAPICall BOOLEAN NOT NULL DEFAULT 0,
    Nest_Isbold BOOLEAN NOT NULL DEFAULT 0, Nest_IsItalic BOOLEAN NOT NULL DEFAULT 0, Nest_IsUnderline BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE RecordFiles (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    RecordID VARCHAR(50) NOT NULL,
    Type VARCHAR(50) NOT NULL DEFAULT '',
    Filename VARCHAR(300) NOT NULL,
    FileLink VARCHAR(500) NOT NULL DEFAULT '',
    creationdate DATETIME NOT NULL,
    AccuracyPer VARCHAR(20) NOT NULL DEFAULT '',
    Status VARCHAR(50) NOT NULL DEFAULT ''
);

CREATE TABLE RecordFileTypes (
    ModuleID INT NOT NULL,
    filetype VARCHAR(50) NOT NULL,
    PRIMARY KEY (ModuleID, filetype)
);

-- Where an uploaded file's columns are read from in the record's own table (IsMain: the record's key).
CREATE TABLE RecordFileColumns (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    FileColname VARCHAR(100) NOT NULL,
    MappedColname VARCHAR(100) NOT NULL DEFAULT '',
    IsMain BOOLEAN NOT NULL DEFAULT 0
);

-- What was done to a record, shown in its LOGS table and timeline.
CREATE TABLE RecordHistory (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    RecordID VARCHAR(50) NOT NULL,
    Updatedon DATETIME NOT NULL,
    Updatedby VARCHAR(100) NOT NULL DEFAULT '',
    Remarks VARCHAR(1000) NOT NULL DEFAULT ''
);

-- A record's bill (its number and date), for the screens of bills.
CREATE TABLE RecordBills (
    ModuleID INT NOT NULL,
    RecordID VARCHAR(50) NOT NULL,
    blivno VARCHAR(20) NOT NULL,
    billdate DATE NOT NULL,
    PRIMARY KEY (ModuleID, RecordID)
);

CREATE TABLE RecordBarButtons (
    ButtonID INT NOT NULL PRIMARY KEY,
    ModuleID INT NOT NULL,
    buttontext VARCHAR(100) NOT NULL,
    iconclass VARCHAR(100) NOT NULL DEFAULT '', APIURL VARCHAR(500) NOT NULL DEFAULT '',
    PopupHeight VARCHAR(20) NOT NULL DEFAULT '', PopupWidth VARCHAR(20) NOT NULL DEFAULT '',
    Bgcolor VARCHAR(20) NOT NULL DEFAULT '', FontColor VARCHAR(20) NOT NULL DEFAULT '',
    FontName VARCHAR(100) NOT NULL DEFAULT '', FontSize VARCHAR(20) NOT NULL DEFAULT '', Valuetype VARCHAR(50) NOT NULL DEFAULT '',
    IsBold BOOLEAN NOT NULL DEFAULT 0, IsItalic BOOLEAN NOT NULL DEFAULT 0, IsUnderline BOOLEAN NOT NULL DEFAULT 0,
    Seqno INT NOT NULL DEFAULT 0
);

CREATE TABLE RecordTableButtons (
    ButtonID INT NOT NULL PRIMARY KEY,
    ModuleID INT NOT NULL,
    Buttonname VARCHAR(100) NOT NULL,
    buttoncolor VARCHAR(20) NOT NULL DEFAULT '', buttonfontcolor VARCHAR(20) NOT NULL DEFAULT '',
    buttonfontname VARCHAR(100) NOT NULL DEFAULT '', buttonfontsize VARCHAR(20) NOT NULL DEFAULT '',
    buttonshape VARCHAR(50) NOT NULL DEFAULT '', ButtonURL VARCHAR(500) NOT NULL DEFAULT '',
    visibility BOOLEAN NOT NULL DEFAULT 1
);

-- The screen's outer buttons and whether it opens as a popup or a side drawer.
CREATE TABLE RecordScreenSettings (
    ModuleID INT NOT NULL PRIMARY KEY,
    Barbuttonbgcolor VARCHAR(20) NOT NULL DEFAULT '',
    IsPopup BOOLEAN NOT NULL DEFAULT 0,
    IsSidedrawer BOOLEAN NOT NULL DEFAULT 0,
    popupheight VARCHAR(20) NOT NULL DEFAULT '',
    popupwidth VARCHAR(20) NOT NULL DEFAULT '',
    Position_Transition VARCHAR(50) NOT NULL DEFAULT ''
);

-- The tabs and nested tabs a user may see (a user with none sees them all).
CREATE TABLE RecordTabAccess (
    Userid VARCHAR(100) NOT NULL,
    ModuleID INT NOT NULL,
    Groupname VARCHAR(100) NOT NULL,
    nestedtab VARCHAR(100) NOT NULL
);

-- The JSON tags a side-drawer field sends.
CREATE TABLE DynamicJsonFields (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    FieldID INT NOT NULL,
    JsonTag VARCHAR(100) NOT NULL
);

DELIMITER //

-- The record (from its main column's table), its files, the fields, outer tabs, nested tabs, main column, file
-- types, column names as shown, split-print columns, add-more groups, main fields, sub tabs, add-more tables, button
-- fields, bill, bar buttons, bar-button fields, API fields, the user's tabs, linked tables, file columns, history,
-- the user's dialler login, the main table's records, screen settings and table buttons.
CREATE PROCEDURE GetAutoCall(IN Userid VARCHAR(100), IN RecordID VARCHAR(50), IN ModuleID INT, IN ModelModuleID INT)
BEGIN
    DECLARE db, tab, col VARCHAR(200);
    SELECT t.Dbname, t.Tabname, t.Colname INTO db, tab, col FROM TabViewFields t
    WHERE t.ModuleID = ModuleID AND t.IsMaincol = 1 AND t.IsActive = 1 ORDER BY t.FieldID LIMIT 1;
    IF col IS NULL THEN
        SELECT '' AS RecordID FROM DUAL WHERE 1 = 0;
    ELSE
        SET @autocall = CONCAT('SELECT r.* FROM `', db, '`.`', tab, '` r WHERE r.`', col, '` = ?');
        SET @autocallid = RecordID;
        PREPARE stmt FROM @autocall;
        EXECUTE stmt USING @autocallid;
        DEALLOCATE PREPARE stmt;
    END IF;
    SELECT f.Type, f.Filename, f.FileLink, f.creationdate, f.AccuracyPer, f.Status FROM RecordFiles f
    WHERE f.ModuleID = ModuleID AND f.RecordID = RecordID ORDER BY f.RecID;
    SELECT t.*, t.IsPDFCol AS IsPDF FROM TabViewFields t WHERE t.ModuleID = ModuleID AND t.IsActive = 1 AND t.FieldType <> 'BARBUTTON'
    ORDER BY t.FieldID;
    SELECT g.* FROM RecordTabGroups g WHERE g.ModuleID = ModuleID ORDER BY g.Groupseq, g.GroupID;
    SELECT n.* FROM RecordNestedTabs n WHERE n.ModuleID = ModuleID AND n.Subtabname = '' ORDER BY n.tabid;
    SELECT t.Colname, t.Tabname AS tabname FROM TabViewFields t WHERE t.ModuleID = ModuleID AND t.IsMaincol = 1 AND t.IsActive = 1 ORDER BY t.FieldID;
    SELECT ft.filetype FROM RecordFileTypes ft WHERE ft.ModuleID = ModuleID ORDER BY ft.filetype;
    SELECT t.Colname AS dbcolname, t.FieldName AS UIColname FROM TabViewFields t WHERE t.ModuleID = ModuleID AND t.Colname <> '';
    SELECT s.Fieldid AS fieldid, s.PrintinFieldid AS printinfieldid, s.PrintIndex AS printindex FROM FieldsSplitPrint s
    WHERE s.Moduleid = ModuleID ORDER BY s.PrintIndex;
    SELECT DISTINCT t.Addmoregrpname AS Addmoregroup FROM TabViewFields t
    WHERE t.ModuleID = ModuleID AND t.IsAddMore = 1 AND IFNULL(t.Addmoregrpname, '') <> '';
    SELECT t.ModuleID AS Moduleid, t.FieldID AS Fieldid, t.ParentFieldID AS ParentID FROM TabViewFields t
    WHERE t.ModuleID = ModuleID AND t.ParentFieldID > 0;
    SELECT n.Groupname AS Tabname, n.Subtabname FROM RecordNestedTabs n WHERE n.ModuleID = ModuleID AND n.Subtabname <> '' ORDER BY n.tabid;
    SELECT DISTINCT t.ServerName AS Servername, t.Dbname AS dbname, t.Tabname AS tabname, IFNULL(t.Addmoregrpname, '') AS ADDMOREGRPNAME
    FROM TabViewFields t WHERE t.ModuleID = ModuleID AND t.IsAddMore = 1 AND t.IsActive = 1;
    SELECT bf.buttonID AS buttonid, bf.FieldID AS fieldid, bf.msgbox FROM ButtonFields bf
    WHERE bf.ModuleID = ModuleID AND bf.IsActive = 1 ORDER BY bf.RecID;
    SELECT b.blivno, b.billdate FROM RecordBills b WHERE b.ModuleID = ModuleID AND b.RecordID = RecordID;
    SELECT b.* FROM RecordBarButtons b WHERE b.ModuleID = ModuleID ORDER BY b.ButtonID;
    SELECT t.* FROM TabViewFields t WHERE t.ModuleID = ModuleID AND t.IsActive = 1 AND t.FieldType = 'BARBUTTON' ORDER BY t.FieldID;
    SELECT t.FieldID, t.FieldName, t.Colname FROM TabViewFields t WHERE t.ModuleID = ModuleID AND t.IsAPICall = 1 ORDER BY t.FieldID;
    SELECT a.Groupname, 1 AS IsVisible, a.nestedtab, 1 AS IsNestedVisible FROM RecordTabAccess a
    WHERE a.Userid = Userid AND a.ModuleID = ModuleID;
    SELECT DISTINCT t.Dbname AS dbname, t.ServerName AS servername, t.Tabname AS tabname, t.linkcol AS Colname FROM TabViewFields t
    WHERE t.ModuleID = ModuleID AND t.IsActive = 1 AND IFNULL(t.linkcol, '') <> '';
    SELECT c.FileColname, c.MappedColname, c.IsMain FROM RecordFileColumns c WHERE c.ModuleID = ModuleID ORDER BY c.RecID;
    SELECT h.Updatedon, h.Updatedby, h.Remarks FROM RecordHistory h WHERE h.ModuleID = ModuleID AND h.RecordID = RecordID
    ORDER BY h.Updatedon DESC, h.RecID DESC;
    SELECT s.viciuser AS ViciUser, s.vicipass AS Vicipass, s.phonelogin, s.phonepass FROM INSURANCE.staff s WHERE s.userid = Userid;
    IF col IS NULL THEN
        SELECT '' AS RecordID FROM DUAL WHERE 1 = 0;
    ELSE
        SET @autocall = CONCAT('SELECT r.* FROM `', db, '`.`', tab, '` r ORDER BY r.`', col, '` DESC LIMIT 100');
        PREPARE stmt FROM @autocall;
        EXECUTE stmt;
        DEALLOCATE PREPARE stmt;
    END IF;
    SELECT s.Barbuttonbgcolor, s.IsPopup, s.IsSidedrawer, s.popupheight, s.popupwidth, s.Position_Transition
    FROM (SELECT ModuleID AS m) x LEFT JOIN RecordScreenSettings s ON s.ModuleID = x.m;
    SELECT b.* FROM RecordTableButtons b WHERE b.ModuleID = ModuleID ORDER BY b.ButtonID;
END //

-- Version 3 of the record screen reads the same result sets.
CREATE PROCEDURE GetAutoCallV3(IN Userid VARCHAR(100), IN RecordID VARCHAR(50), IN ModuleID INT)
BEGIN
    CALL GetAutoCall(Userid, RecordID, ModuleID, 0);
END //

-- A TAB or ACCORDION field holds the screen of its structure module: that module's fields by nested tab, and
-- the nested tabs.
CREATE PROCEDURE GetAutoCallsNestedStructure(IN Userid VARCHAR(100), IN FieldID INT, IN ModuleID INT)
BEGIN
    DECLARE structure INT;
    SELECT CAST(f.StructureModuleID AS SIGNED) INTO structure FROM TabViewFields f WHERE f.ModuleID = ModuleID AND f.FieldID = FieldID;
    SELECT t.FieldID AS Fieldid, t.FieldName, t.FieldType, t.Rownum AS ROWNUM, t.Colnum AS COLNUM, t.Colname, t.Dbname AS dbname,
        t.IsFieldNamePrint, t.DefaultVisibility, t.Height, t.Width, t.NestedTab AS nestedtab
    FROM TabViewFields t WHERE t.ModuleID = structure AND t.IsActive = 1 ORDER BY t.FieldID;
    SELECT t.NestedTab FROM TabViewFields t WHERE t.ModuleID = structure AND t.IsActive = 1
    GROUP BY t.NestedTab ORDER BY MIN(t.FieldID);
END //

-- The next number of the module's ID type, with its prefix, as a new record's id.
CREATE PROCEDURE CreateIDModuleWise(IN ModuleID INT)
BEGIN
    DECLARE idtype VARCHAR(50);
    SELECT CONCAT('MODULE', m.ModuleID, m.IDTypeSearch) INTO idtype FROM Modules m WHERE m.ModuleID = ModuleID;
    INSERT INTO IDCounters (IDTypeSearch, IDCounter) VALUES (IFNULL(idtype, CONCAT('MODULE', ModuleID)), 1)
        ON DUPLICATE KEY UPDATE IDCounter = IDCounter + 1;
    SELECT CONCAT(IFNULL(m.IDPrefix, ''), c.IDCounter) AS RecordID FROM IDCounters c
    LEFT JOIN Modules m ON m.ModuleID = ModuleID WHERE c.IDTypeSearch = IFNULL(idtype, CONCAT('MODULE', ModuleID));
END //

-- The record after (NEXT) or before (PREVIOUS) this one in the module's main column.
CREATE PROCEDURE GetNext_Previous(IN ModuleID INT, IN Recordid VARCHAR(50), IN ValueType VARCHAR(20))
BEGIN
    DECLARE db, tab, col VARCHAR(200);
    SELECT t.Dbname, t.Tabname, t.Colname INTO db, tab, col FROM TabViewFields t
    WHERE t.ModuleID = ModuleID AND t.IsMaincol = 1 AND t.IsActive = 1 ORDER BY t.FieldID LIMIT 1;
    SET @nextprev = CONCAT('SELECT ', IF(UPPER(ValueType) = 'NEXT', 'MIN', 'MAX'), '(r.`', col, '`) AS RecordID FROM `', db, '`.`', tab,
        '` r WHERE r.`', col, '` ', IF(UPPER(ValueType) = 'NEXT', '>', '<'), ' ?');
    SET @nextprevid = Recordid;
    PREPARE stmt FROM @nextprev;
    EXECUTE stmt USING @nextprevid;
    DEALLOCATE PREPARE stmt;
END //

CREATE PROCEDURE GetDynamicJsonField(IN Moduleid INT, IN FieldID INT)
BEGIN
    SELECT j.JsonTag FROM DynamicJsonFields j WHERE j.ModuleID = Moduleid AND j.FieldID = FieldID ORDER BY j.RecID;
END //

-- The drawer of a field shows the screen of the module the field links to: its fields (GroupID: their nested
-- tab), outer tabs and nested tabs.
CREATE PROCEDURE GetSideDrawerData(IN Userid VARCHAR(100), IN FieldID INT, IN ModuleID INT)
BEGIN
    DECLARE linked INT;
    SELECT CAST(f.Linkmoduleid AS SIGNED) INTO linked FROM TabViewFields f WHERE f.ModuleID = ModuleID AND f.FieldID = FieldID;
    SELECT t.*, n.tabid AS GroupID FROM TabViewFields t
    JOIN RecordNestedTabs n ON n.ModuleID = t.ModuleID AND n.Groupname = t.Groupname AND n.NestedTab = t.NestedTab
    WHERE t.ModuleID = linked AND t.IsActive = 1 ORDER BY t.FieldID;
    SELECT g.Groupname AS GroupName FROM RecordTabGroups g WHERE g.ModuleID = linked ORDER BY g.Groupseq, g.GroupID;
    SELECT n.Groupname, n.NestedTab, n.tabid AS Groupid FROM RecordNestedTabs n WHERE n.ModuleID = linked AND n.Subtabname = '' ORDER BY n.tabid;
END //

DELIMITER ;

-- Document upload (api/Login/UploadFile, UploadFile1): the files uploaded to a record of a module.
CREATE TABLE UploadFiles (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Userid VARCHAR(100) NOT NULL,
    FileType VARCHAR(100),
    Filename VARCHAR(300) NOT NULL,
    RecordID VARCHAR(100) NOT NULL,
    DataPath VARCHAR(1000) NOT NULL,
    FileLink VARCHAR(1000) NOT NULL,
    ModuleId INT NOT NULL,
    EntryTime DATETIME NOT NULL
);

-- Bank statement import (api/Login/UploadTransactions): the columns the system expects of an
-- upload type (for BANKING, of the account number's bank when it has its own list).
CREATE TABLE ExcelUploadColumns (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    UploadType VARCHAR(50) NOT NULL,
    Accountno VARCHAR(50) NOT NULL DEFAULT '',
    ourcolname VARCHAR(100) NOT NULL,
    IsMandatory BOOLEAN NOT NULL DEFAULT 0
);

DELIMITER //

CREATE PROCEDURE InsertUploadFile(IN Userid VARCHAR(100), IN FileType VARCHAR(100), IN EntryTime VARCHAR(30),
    IN RecordID VARCHAR(100), IN Filename VARCHAR(300), IN DataPath VARCHAR(1000), IN FileLink VARCHAR(1000), IN ModuleId INT)
BEGIN
    INSERT INTO UploadFiles (Userid, FileType, Filename, RecordID, DataPath, FileLink, ModuleId, EntryTime)
    VALUES (Userid, FileType, Filename, RecordID, DataPath, FileLink, ModuleId, EntryTime);
END //

CREATE PROCEDURE GetUploadFiles(IN Recordid VARCHAR(100), IN Moduleid INT)
BEGIN
    SELECT u.FileLink AS Filelink, u.Filename, u.FileType AS Type, u.Userid AS UploadedBy, u.EntryTime AS Uploadedon
    FROM UploadFiles u WHERE u.RecordID = Recordid AND u.ModuleId = Moduleid ORDER BY u.Recnumber;
END //

CREATE PROCEDURE GetExcelColumn(IN uploadtype VARCHAR(50), IN Value VARCHAR(50))
BEGIN
    SELECT c.ourcolname, c.IsMandatory FROM ExcelUploadColumns c
    WHERE c.UploadType = uploadtype
      AND c.Accountno = IF(EXISTS (SELECT 1 FROM ExcelUploadColumns b WHERE b.UploadType = uploadtype AND b.Accountno = Value), Value, '')
    ORDER BY c.Recnumber;
END //

DELIMITER ;

-- Bank statement import (api/Login/UploadTransWithMapping): the column mapping saved per bank.
CREATE TABLE EXCELMAPPEDCOLUMNS (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    ourcolname VARCHAR(100) NOT NULL,
    ExcelColumn VARCHAR(100) NOT NULL,
    MappingType VARCHAR(50) NOT NULL,
    Bankname VARCHAR(100) NOT NULL
);

DELIMITER //

-- How many mapped columns the account's bank has for the upload type, and the bank's name; the route
-- passes the account number as uploadtype and the upload type as Value.
CREATE PROCEDURE CheckExcelMappinginDB(IN uploadtype VARCHAR(50), IN Value VARCHAR(50))
BEGIN
    SELECT (SELECT COUNT(*) FROM EXCELMAPPEDCOLUMNS m WHERE m.MappingType = Value AND m.Bankname = b.Bank) AS cnt, b.Bank AS Bankname
    FROM (SELECT IFNULL((SELECT a.Bank FROM INSURANCE.BankAccounts a WHERE a.AccountNumber = uploadtype), '') AS Bank) b;
END //

DELIMITER ;

-- Bank statement import (api/Login/UploadTransWithMapping): the vouchers a statement line posted
-- (one row per side) and their bank reconciliation.
CREATE TABLE B2BVoucher (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    payid VARCHAR(30) NOT NULL, Userid VARCHAR(100) NOT NULL, type VARCHAR(10) NOT NULL, amt VARCHAR(30) NOT NULL,
    date VARCHAR(30) NOT NULL, vouchno VARCHAR(20) NOT NULL, narration VARCHAR(500) NOT NULL DEFAULT '',
    entrydate VARCHAR(30) NOT NULL, status VARCHAR(20) NOT NULL, appid VARCHAR(50) NOT NULL DEFAULT '',
    subledcode VARCHAR(20) NOT NULL DEFAULT '', headcode VARCHAR(20) NOT NULL DEFAULT '', vcdrcr VARCHAR(2) NOT NULL,
    company VARCHAR(200) NOT NULL DEFAULT '', transid VARCHAR(100) NOT NULL DEFAULT '', headname VARCHAR(200) NOT NULL DEFAULT '',
    subledname VARCHAR(200) NOT NULL DEFAULT '', verifystatus VARCHAR(20) NOT NULL
);

CREATE TABLE B2BVoucherReconcile (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    bank_name VARCHAR(100) NOT NULL DEFAULT '', acc_no VARCHAR(50) NOT NULL, company VARCHAR(200) NOT NULL DEFAULT '',
    bank_date VARCHAR(30) NOT NULL, bank_dr_cr VARCHAR(2) NOT NULL, bank_amt VARCHAR(30) NOT NULL,
    aldevex_date VARCHAR(30) NOT NULL, aldevex_amt VARCHAR(30) NOT NULL, aldevex_vouchno VARCHAR(20) NOT NULL,
    aldevex_vc_type VARCHAR(10) NOT NULL, portal_date VARCHAR(30) NOT NULL, portal_vouchno VARCHAR(20) NOT NULL,
    portal_amt VARCHAR(30) NOT NULL, portal_vc_type VARCHAR(10) NOT NULL, vouchno_diff VARCHAR(20) NOT NULL DEFAULT '',
    date_diff VARCHAR(30) NOT NULL DEFAULT '', amount_diff VARCHAR(30) NOT NULL DEFAULT '', type_diff VARCHAR(10) NOT NULL DEFAULT '',
    status VARCHAR(20) NOT NULL, entry_date VARCHAR(30) NOT NULL, entry_by VARCHAR(100) NOT NULL,
    transid VARCHAR(100) NOT NULL DEFAULT '', descrip VARCHAR(500) NOT NULL DEFAULT '', yatraname VARCHAR(50) NOT NULL DEFAULT ''
);

DELIMITER //

CREATE PROCEDURE InsertB2BVoucher(IN payid VARCHAR(30), IN Userid VARCHAR(100), IN type VARCHAR(10), IN amt VARCHAR(30),
    IN date VARCHAR(30), IN vouchno VARCHAR(20), IN narration VARCHAR(500), IN entrydate VARCHAR(30), IN status VARCHAR(20),
    IN appid VARCHAR(50), IN subledcode VARCHAR(20), IN headcode VARCHAR(20), IN vcdrcr VARCHAR(2), IN company VARCHAR(200),
    IN transid VARCHAR(100), IN headname VARCHAR(200), IN subledname VARCHAR(200), IN verifystatus VARCHAR(20))
BEGIN
    INSERT INTO B2BVoucher (payid, Userid, type, amt, date, vouchno, narration, entrydate, status, appid, subledcode, headcode,
        vcdrcr, company, transid, headname, subledname, verifystatus)
    VALUES (payid, Userid, type, amt, date, vouchno, narration, entrydate, status, appid, subledcode, headcode,
        vcdrcr, company, transid, headname, subledname, verifystatus);
END //

CREATE PROCEDURE InsertB2BVoucherReconcile(IN bank_name VARCHAR(100), IN acc_no VARCHAR(50), IN company VARCHAR(200),
    IN bank_date VARCHAR(30), IN bank_dr_cr VARCHAR(2), IN bank_amt VARCHAR(30), IN aldevex_date VARCHAR(30),
    IN aldevex_amt VARCHAR(30), IN aldevex_vouchno VARCHAR(20), IN aldevex_vc_type VARCHAR(10), IN portal_date VARCHAR(30),
    IN portal_vouchno VARCHAR(20), IN portal_amt VARCHAR(30), IN portal_vc_type VARCHAR(10), IN vouchno_diff VARCHAR(20),
    IN date_diff VARCHAR(30), IN amount_diff VARCHAR(30), IN type_diff VARCHAR(10), IN status VARCHAR(20),
    IN entry_date VARCHAR(30), IN entry_by VARCHAR(100), IN transid VARCHAR(100), IN descrip VARCHAR(500), IN yatraname VARCHAR(50))
BEGIN
    INSERT INTO B2BVoucherReconcile (bank_name, acc_no, company, bank_date, bank_dr_cr, bank_amt, aldevex_date, aldevex_amt,
        aldevex_vouchno, aldevex_vc_type, portal_date, portal_vouchno, portal_amt, portal_vc_type, vouchno_diff, date_diff,
        amount_diff, type_diff, status, entry_date, entry_by, transid, descrip, yatraname)
    VALUES (bank_name, acc_no, company, bank_date, bank_dr_cr, bank_amt, aldevex_date, aldevex_amt,
        aldevex_vouchno, aldevex_vc_type, portal_date, portal_vouchno, portal_amt, portal_vc_type, vouchno_diff, date_diff,
        amount_diff, type_diff, status, entry_date, entry_by, transid, descrip, yatraname);
END //

DELIMITER ;

-- A module from the structure workbook (api/Login/CreateStructure): the dropdown values that its
-- Dropdownvalue sheet gives the module's fields.
CREATE TABLE DropdownMaster (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    ReadColnameType VARCHAR(100) NOT NULL,
    FieldValue VARCHAR(200) NOT NULL DEFAULT '',
    FieldValue1 VARCHAR(200) NOT NULL DEFAULT '',
    FieldValue2 VARCHAR(200) NOT NULL DEFAULT ''
);

-- Transfer workflow: the priorities a mail can be transferred under.
CREATE TABLE MailPriorities (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    PriorityName VARCHAR(50) NOT NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1
);

DELIMITER //

CREATE PROCEDURE PriorityListProc(IN Priorname VARCHAR(50))
BEGIN
    SELECT p.PriorityName FROM MailPriorities p
    WHERE p.IsActive = 1 AND (IFNULL(Priorname, '') = '' OR p.PriorityName = Priorname) ORDER BY p.Recnumber;
END //

DELIMITER ;

-- Corporate booking: each user's booking limit per product, the requests to book beyond it,
-- and the OTPs that let a user act for (emulate) another, good for a minute and used once.
CREATE TABLE BookingLimits (
    Userid VARCHAR(100) NOT NULL,
    Product VARCHAR(50) NOT NULL,
    BookingLimit DECIMAL(18,2) NOT NULL,
    PRIMARY KEY (Userid, Product)
);

CREATE TABLE BookingLimitRequests (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Userid VARCHAR(100) NOT NULL, Product VARCHAR(50) NOT NULL, BookAmount DECIMAL(18,2) NOT NULL,
    Diffamt DECIMAL(18,2) NOT NULL, CreationTime DATETIME NOT NULL, Status VARCHAR(20) NOT NULL DEFAULT 'PENDING'
);

CREATE TABLE EmulationOTP (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Userid VARCHAR(100) NOT NULL, OTPSent VARCHAR(10) NOT NULL, Product VARCHAR(50) NOT NULL,
    CreationTime DATETIME NOT NULL, Createdby VARCHAR(100) NOT NULL, VerifyTime DATETIME NULL
);

DELIMITER //

-- The amount against the user's limit for the product (no limit set: 0); DiffAmount is what it exceeds by.
CREATE PROCEDURE CheckBookingLimit(IN userid VARCHAR(100), IN Type VARCHAR(50), IN Amount DECIMAL(18,2))
BEGIN
    DECLARE lim DECIMAL(18,2);
    SELECT IFNULL(MAX(b.BookingLimit), 0) INTO lim FROM BookingLimits b WHERE b.Userid = userid AND b.Product = Type;
    SELECT userid AS Userid, Type AS Product, lim AS BookingLimit, Amount,
        IF(Amount > lim, 1, 0) AS ErrorCode, IF(Amount > lim, 'Booking Limit Exceeded', 'Within Booking Limit') AS Message,
        GREATEST(Amount - lim, 0) AS DiffAmount;
END //

CREATE PROCEDURE RequestBookingLimit(IN Userid VARCHAR(100), IN BookAmount DECIMAL(18,2), IN Product VARCHAR(50),
    IN CreationTime VARCHAR(30), IN Diffamt DECIMAL(18,2))
BEGIN
    INSERT INTO BookingLimitRequests (Userid, Product, BookAmount, Diffamt, CreationTime)
    VALUES (Userid, Product, BookAmount, Diffamt, CreationTime);
END //

CREATE PROCEDURE SaveOTP(IN Userid VARCHAR(100), IN OTPSent VARCHAR(10), IN Product VARCHAR(50), IN CreationTime VARCHAR(30),
    IN Createdby VARCHAR(100))
BEGIN
    INSERT INTO EmulationOTP (Userid, OTPSent, Product, CreationTime, Createdby)
    VALUES (Userid, OTPSent, Product, CreationTime, Createdby);
END //

-- An unused OTP that EmulateBy asked for the user and product since VerifyTimestart: marked used, then
-- the emulation granted (Permissions) and the user's booking limits. No result set otherwise.
CREATE PROCEDURE VerifyOTP_LoadData(IN Userid VARCHAR(100), IN Product VARCHAR(50), IN OTP VARCHAR(10), IN EmulateBy VARCHAR(100),
    IN VerifyTime VARCHAR(30), IN VerifyTimestart VARCHAR(30))
BEGIN
    DECLARE rec INT;
    SELECT MAX(o.Recnumber) INTO rec FROM EmulationOTP o
    WHERE o.Userid = Userid AND o.Product = Product AND o.OTPSent = OTP AND o.Createdby = EmulateBy
        AND o.VerifyTime IS NULL AND o.CreationTime >= VerifyTimestart;
    IF rec IS NOT NULL THEN
        UPDATE EmulationOTP o SET o.VerifyTime = VerifyTime WHERE o.Recnumber = rec;
        SELECT o.Userid, o.Product, o.Createdby AS EmulateBy, o.VerifyTime FROM EmulationOTP o WHERE o.Recnumber = rec;
        SELECT b.Product, b.BookingLimit FROM BookingLimits b WHERE b.Userid = Userid ORDER BY b.Product;
    END IF;
END //

DELIMITER ;

-- A module from the structure workbook (api/Login/CreateStructure): its other sheets under the names
-- the controller writes. Field dependencies (DEPENDENT) are the designer's, bar buttons (BarbuttonMaster) the
-- record screen's and table formatting (TableFormatting, by the TABLE field's id) PostDynamic's table style;
-- TABVISIBILITY, DROPDOWNSPLIT and ButtonFields write TabVisibility, FieldsSplitPrint and ButtonFields above.
CREATE VIEW DynamicModuleDependfields AS
    SELECT d.MainFieldID, d.MainColValue, d.ModuleID, d.SubcolID, d.SubFieldName, d.IsActive, d.Updateby,
        d.CreatedOn AS UpdateDate, d.FieldVisible FROM DynamicModuleDependentFields d;
CREATE VIEW BarButtonsMaster AS
    SELECT b.ModuleID, b.ButtonID, b.buttontext AS ButtonText, b.iconclass AS Iconclass, b.APIURL AS ApiURL, b.Valuetype AS ValueType,
        b.Seqno, b.PopupHeight, b.PopupWidth, b.FontSize, b.FontName, b.Bgcolor, b.FontColor, b.IsBold, b.IsUnderline, b.IsItalic
    FROM RecordBarButtons b;
CREATE VIEW TableFormatting AS
    SELECT t.ButtonID AS FieldID, t.ModuleID AS Moduleid, t.FontSize AS fontsize, t.Align, t.IsBold, t.IsItallic, t.IsUnderline AS IsUnderLine,
        t.FontName, t.bgcolor, t.FontColor AS fontcolor, t.Clsicon, t.Clsiconcolor, t.RowHeight, t.IsCheckboxreq FROM TableStyle t;

-- A field's parent field (PARENTFIELDS) and the column of a button's answer that fills a field (ButtonResponseFields).
CREATE TABLE DynamicParentFields (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    FieldID INT NOT NULL,
    ParentID INT NOT NULL,
    ParentColname VARCHAR(100) NOT NULL DEFAULT ''
);

CREATE TABLE ButtonResponseFields (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL,
    buttonID INT NOT NULL,
    FieldID INT NOT NULL,
    readcolindexindt VARCHAR(20) NOT NULL DEFAULT '',
    Fieldname VARCHAR(200) NOT NULL DEFAULT ''
);

-- The module's tabs (TABS): an outer tab (group) and its nested tab, with their styles; TabID numbers them.
CREATE TABLE TabViewSequence (
    TabID INT NOT NULL PRIMARY KEY,
    ModuleID INT NOT NULL,
    GroupName VARCHAR(100) NOT NULL, GroupSeq VARCHAR(20) NOT NULL DEFAULT '',
    NestedTab VARCHAR(100) NOT NULL, NestedSeq VARCHAR(20) NOT NULL DEFAULT '',
    Bgcolor VARCHAR(20), fontcolor VARCHAR(20), FontSize VARCHAR(20), ClsIcon VARCHAR(100), Nest_Bgcolor VARCHAR(20),
    Nest_fontcolor VARCHAR(20), Nest_FontSize VARCHAR(20), Nest_ClsIcon VARCHAR(100), IsShowYearlyBalance VARCHAR(10),
    IsAddMore VARCHAR(10), IsAccordion VARCHAR(10), IsStepper VARCHAR(10), IsUpdateTabWise VARCHAR(10), IsTableDisplay VARCHAR(10),
    IsTimeLine VARCHAR(10), Height VARCHAR(20), Width VARCHAR(20), SubMenuHeight VARCHAR(20), SubMenuWidth VARCHAR(20),
    IsFileUpload VARCHAR(10), IsReport VARCHAR(10), LinkedFieldID VARCHAR(20), IsAPICall VARCHAR(10), APIUrl VARCHAR(500),
    TabType VARCHAR(50), Activecolor VARCHAR(20), InActivecolor VARCHAR(20), OuterActiveColor VARCHAR(20), OuterInactiveColor VARCHAR(20),
    outertabtype VARCHAR(50), Fontname VARCHAR(100), Nest_fontname VARCHAR(100), Isbold VARCHAR(10), IsItalic VARCHAR(10),
    IsUnderline VARCHAR(10), Nest_Isbold VARCHAR(10), Nest_IsItalic VARCHAR(10), Nest_IsUnderline VARCHAR(10), Hovercolor VARCHAR(20),
    Nest_Hovercolor VARCHAR(20), nestdtabsecbgcolor VARCHAR(20)
);

-- A report's columns (ReportStructure): where each is read from and joined, filtered, calculated, charted and
-- aggregated; Seq numbers them.
CREATE TABLE Reports_Structure (
    Seq INT NOT NULL PRIMARY KEY,
    Moduleid INT NOT NULL,
    Reportname VARCHAR(200) NOT NULL, Dbname VARCHAR(100) NOT NULL, Tablename VARCHAR(100) NOT NULL, Colname VARCHAR(100) NOT NULL,
    JoinFormula VARCHAR(1000), JoinName VARCHAR(100), Tabseq VARCHAR(20), Formfields VARCHAR(500), IsBaseTable VARCHAR(10),
    Alias VARCHAR(100), IsFilterCondition VARCHAR(10), IsUseDefaultValueFilter VARCHAR(10), DefaultValueFilter VARCHAR(500),
    FieldID VARCHAR(20), OperationPerform VARCHAR(100), IsCalcApply VARCHAR(10), CalcField VARCHAR(100), CalcApplyType VARCHAR(50),
    CalcRangefrom VARCHAR(50), CalcRangeto VARCHAR(50), Remarks VARCHAR(500), IsChartColumn VARCHAR(10), IsLegend VARCHAR(10),
    ChartColumnname VARCHAR(100), ChartColor VARCHAR(20), Servername VARCHAR(50), button_tbid VARCHAR(20), IsorderBy VARCHAR(10),
    IsDescending VARCHAR(10), IsDbnameDynamic VARCHAR(10), DbnameFieldId VARCHAR(20), IsYearaddinDb VARCHAR(10), IsDBYearisFin VARCHAR(10),
    PeriodFieldforDb VARCHAR(100), IsAggFuncApply VARCHAR(10), IsSum VARCHAR(10), IsMax VARCHAR(10), IsMin VARCHAR(10), IsAvg VARCHAR(10),
    IsCount VARCHAR(10), IsCaseApply VARCHAR(10), CaseApplied VARCHAR(500), Casediffcolname VARCHAR(100), IsStaticcol VARCHAR(10),
    IsNestedQuery VARCHAR(10)
);

-- Job: saving a record (UpdateDynamicFieldsValuesNew): the tables a module's record screen (TabViewFields)
-- saves into, its fields with their columns and main column, its add-more fields (rows in Tables[3] make a
-- save go only to the add-more group's table that the client names).
DELIMITER //
CREATE PROCEDURE GetFieldsInfo(IN ModuleID INT)
BEGIN
    SELECT DISTINCT t.Dbname AS dbname, t.Tabname AS TabName, t.ServerName AS Servername, '' AS Autocol, 0 AS Skipcnt
    FROM TabViewFields t WHERE t.ModuleID = ModuleID AND t.IsActive = 1 AND t.Tabname <> '';
    SELECT t.FieldID AS Fieldid, t.Dbname AS dbname, t.Tabname AS TabName, t.Colname AS colname, t.FieldType,
        CAST(t.IsMaincol AS SIGNED) AS IsMainCol, t.FieldName
    FROM TabViewFields t WHERE t.ModuleID = ModuleID AND t.IsActive = 1 ORDER BY t.FieldID;
    SELECT t.FieldID, t.Colname FROM TabViewFields t WHERE t.ModuleID = ModuleID AND t.IsMaincol = 1 AND t.IsActive = 1;
    SELECT t.FieldID, t.Addmoregrpname FROM TabViewFields t WHERE t.ModuleID = ModuleID AND t.IsAddMore = 1 AND t.IsActive = 1;
END //
DELIMITER ;

-- Job: bulk save (UpdateDynamicFieldBulk): the table a module's fields (ModuleFieldID_New) save into and its
-- auto-numbered column (IsAutoGenerateCol), which a save leaves out.
DELIMITER //
CREATE PROCEDURE GetFieldsNewStatusNew(IN ModuleID INT)
BEGIN
    SELECT f.Dbname, f.TabName, f.ServerName,
        IFNULL((SELECT MIN(a.Colname) FROM ModuleFieldID_New a WHERE a.ModuleID = f.ModuleID AND a.IsAutoGenerateCol = 1), '') AS AutoCol
    FROM ModuleFieldID_New f WHERE f.ModuleID = ModuleID AND f.IsActive = 1 AND f.TabName <> '' ORDER BY f.IsMainCol DESC, f.FieldID LIMIT 1;
END //
DELIMITER ;

-- Job: PostDynamic's report builder (TEMPDATA): a button's report is defined by rows of DynamicReportParts,
-- each in one part of the definition that ProcessReport hands back, one result set per part, in this order:
-- FROM (the base tables), JOIN (the left-joined tables), ON (their join conditions), SELECT (the columns read;
-- the first row also says aggregate/case/nested and the server), WHERE (the filters on posted fields), CALC,
-- CHARTNAME, CHART, PRINT, QUERYFILTER, ORDER, ORDERBY, FORMMAP, AGGFUNC, LINK, CASE.
CREATE TABLE DynamicReportParts (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID VARCHAR(20) NOT NULL,
    ButtonID VARCHAR(20) NOT NULL,
    Part VARCHAR(20) NOT NULL,
    seq VARCHAR(20) NOT NULL DEFAULT '',
    Alias VARCHAR(50) NOT NULL DEFAULT '',
    dbname VARCHAR(100) NOT NULL DEFAULT '',
    tablename VARCHAR(100) NOT NULL DEFAULT '',
    Colname VARCHAR(100) NOT NULL DEFAULT '',
    Fieldid VARCHAR(100) NOT NULL DEFAULT '',
    Fieldname VARCHAR(100) NOT NULL DEFAULT '',
    Servername VARCHAR(50) NOT NULL DEFAULT '',
    OperationPerform VARCHAR(20) NOT NULL DEFAULT '',
    Joinformula VARCHAR(20) NOT NULL DEFAULT '',
    formfields VARCHAR(20) NOT NULL DEFAULT '',
    IsUseDefaultValueFilter BOOLEAN NOT NULL DEFAULT 0,
    DefaultValueFilter VARCHAR(500) NOT NULL DEFAULT '',
    Isstaticcol BOOLEAN NOT NULL DEFAULT 0,
    IsDescending BOOLEAN NOT NULL DEFAULT 0,
    IsAggFuncApply BOOLEAN NOT NULL DEFAULT 0,
    Iscaseapply BOOLEAN NOT NULL DEFAULT 0,
    IsNestedQuery BOOLEAN NOT NULL DEFAULT 0,
    isbasetable BOOLEAN NOT NULL DEFAULT 0,
    isfiltercondition BOOLEAN NOT NULL DEFAULT 0,
    IsDbnameDynamic BOOLEAN NOT NULL DEFAULT 0,
    DbnameFieldId VARCHAR(20) NOT NULL DEFAULT '',
    IsYearaddinDb BOOLEAN NOT NULL DEFAULT 0,
    IsDBYearisFin BOOLEAN NOT NULL DEFAULT 0,
    PeriodFieldforDb VARCHAR(20) NOT NULL DEFAULT '',
    CalcApplyType VARCHAR(20) NOT NULL DEFAULT '',
    CalcField VARCHAR(20) NOT NULL DEFAULT '',
    remarks VARCHAR(200) NOT NULL DEFAULT '',
    calcrangefrom VARCHAR(20) NOT NULL DEFAULT '',
    calcrangeto VARCHAR(20) NOT NULL DEFAULT '',
    ChartColumnname VARCHAR(100) NOT NULL DEFAULT '',
    Chartcolor VARCHAR(20) NOT NULL DEFAULT '',
    linktableid VARCHAR(20) NOT NULL DEFAULT '0',
    readcolindexindt VARCHAR(20) NOT NULL DEFAULT '0',
    Jsonkeyname VARCHAR(50) NOT NULL DEFAULT '',
    funname VARCHAR(20) NOT NULL DEFAULT '',
    Casediffcolname VARCHAR(100) NOT NULL DEFAULT ''
);

DELIMITER //
CREATE PROCEDURE ProcessReport(IN Userid VARCHAR(100), IN Moduleid VARCHAR(20), IN ButtonID VARCHAR(20))
BEGIN
    DECLARE i INT DEFAULT 1;
    WHILE i <= 16 DO
        SELECT p.* FROM DynamicReportParts p WHERE p.ModuleID = Moduleid AND p.ButtonID = ButtonID
            AND p.Part = ELT(i, 'FROM', 'JOIN', 'ON', 'SELECT', 'WHERE', 'CALC', 'CHARTNAME', 'CHART', 'PRINT',
                'QUERYFILTER', 'ORDER', 'ORDERBY', 'FORMMAP', 'AGGFUNC', 'LINK', 'CASE') ORDER BY p.RecID;
        SET i = i + 1;
    END WHILE;
END //
DELIMITER ;

-- Job: saving a record's side effects: the accounting entry a module's save (289, 290, 296) or a forex bill
-- registers (InsertInAldevex), and the mail or SMS a module's save sends to the number or address held in
-- one of its fields (Email_SMSFields: FieldID, Type EMAIL or SMS, TemplateType naming the MailCredentials
-- row or the SMSSettings gateway).
CREATE TABLE AldevexEntries (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    ModuleID VARCHAR(20) NOT NULL,
    MainID VARCHAR(100) NOT NULL,
    Type VARCHAR(20) NOT NULL DEFAULT '',
    Billno VARCHAR(100) NOT NULL DEFAULT '',
    Dbname VARCHAR(100) NOT NULL DEFAULT '',
    Userid VARCHAR(100) NOT NULL DEFAULT '',
    UpdateDate DATETIME NULL
);

CREATE TABLE Email_SMSFields (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    Moduleid INT NOT NULL,
    FieldID INT NOT NULL,
    Type VARCHAR(10) NOT NULL,
    TemplateType VARCHAR(50) NOT NULL
);

DELIMITER //
CREATE PROCEDURE InsertInAldevex(IN ModuleID VARCHAR(20), IN MainID VARCHAR(100), IN Type VARCHAR(20), IN Billno VARCHAR(100),
    IN Dbname VARCHAR(100), IN Userid VARCHAR(100), IN UpdateDate VARCHAR(30))
BEGIN
    INSERT INTO AldevexEntries (ModuleID, MainID, Type, Billno, Dbname, Userid, UpdateDate)
    VALUES (ModuleID, MainID, IFNULL(Type, ''), IFNULL(Billno, ''), IFNULL(Dbname, ''), Userid, UpdateDate);
END //
DELIMITER ;

-- Job: PostDynamic's fixed views: the firewall's allowed IPs (351/2352), the software price list (369/3700,
-- GetPricing) and the directors' table whose columns make the directors workbook (ButtonID 3337).
CREATE TABLE FirewallIPs (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    IPAddress VARCHAR(50) NOT NULL,
    UserID VARCHAR(100) NOT NULL,
    Createdon DATETIME NULL
);

CREATE TABLE SoftwareProducts (
    recnumber INT AUTO_INCREMENT PRIMARY KEY,
    ProductCode VARCHAR(50) NOT NULL,
    Module VARCHAR(100) NOT NULL DEFAULT '',
    Productname VARCHAR(200) NOT NULL,
    Description VARCHAR(1000) NOT NULL DEFAULT '',
    Price DECIMAL(18,2) NOT NULL DEFAULT 0,
    PriceDetail VARCHAR(200) NOT NULL DEFAULT ''
);

CREATE TABLE DirectorDetails (
    DirectorName VARCHAR(200) NULL,
    DIN VARCHAR(20) NULL,
    PAN VARCHAR(20) NULL,
    Designation VARCHAR(100) NULL,
    AppointmentDate DATE NULL
);

DELIMITER //
CREATE PROCEDURE UpdteFirewallIP(IN UserID VARCHAR(100), IN Createdon VARCHAR(30), IN IPAddress VARCHAR(50))
BEGIN
    INSERT INTO FirewallIPs (IPAddress, UserID, Createdon) VALUES (IPAddress, UserID, Createdon);
END //
DELIMITER ;

-- Job: PostDynamic's uploaded files view (343/2663, GetUploadedFiles through the Dalvitro connection): the
-- files uploaded against a utility.
CREATE TABLE UtilityFiles (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    UtilityID VARCHAR(50) NOT NULL,
    FileName VARCHAR(300) NOT NULL,
    FileLink VARCHAR(500) NOT NULL DEFAULT '',
    UploadedBy VARCHAR(100) NOT NULL DEFAULT '',
    UploadedOn DATETIME NULL
);

-- Job: PostDynamic's auxiliary plans view (309/2786, GetAuxplans through the AUX connection): the plans of a
-- company in a policy category (Getplans).
CREATE TABLE AuxPlans (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    companyid VARCHAR(50) NOT NULL,
    policycateg VARCHAR(50) NOT NULL,
    PlanName VARCHAR(200) NOT NULL,
    Premium DECIMAL(18,2) NOT NULL DEFAULT 0
);

DELIMITER //
CREATE PROCEDURE Getplans(IN companyid VARCHAR(50), IN policycateg VARCHAR(50))
BEGIN
    SELECT p.PlanName, p.Premium, p.companyid, p.policycateg FROM AuxPlans p
    WHERE p.companyid = companyid AND p.policycateg = policycateg ORDER BY p.PlanName;
END //
DELIMITER ;

-- Travel refunds (PostDynamic 298/853 and 881): the passengers of a flight enquiry.
CREATE TABLE FlightEnquiryPaxDetail (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    EnquiryNo VARCHAR(50) NOT NULL,
    PassengerKey VARCHAR(100) NOT NULL DEFAULT ''
);

-- Utility bill fetch (PostDynamic 326): a vendor's biller and the parameters it is asked by.
CREATE TABLE UtilityBillers (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Vendor VARCHAR(100) NOT NULL,
    BillerID VARCHAR(100) NOT NULL,
    Paramname VARCHAR(100) NOT NULL DEFAULT ''
);

DELIMITER //

CREATE PROCEDURE GetUtilityDetails(IN Vendor VARCHAR(100))
BEGIN
    SELECT u.BillerID, u.Paramname FROM UtilityBillers u WHERE u.Vendor = Vendor ORDER BY u.Recnumber;
END //

DELIMITER ;

-- Newsletters (PostDynamic 355/2410 and 2411): who subscribed to a product's letters, and each
-- product's letter with the mail account it goes out from.
CREATE TABLE SubscribeList (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    emailid VARCHAR(200) NOT NULL,
    Product VARCHAR(100) NOT NULL
);

CREATE TABLE MailCredentials (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Type VARCHAR(100) NOT NULL,
    EmailTemplate TEXT NULL,
    EmailTemplate2 TEXT NULL,
    Subject VARCHAR(500) NOT NULL DEFAULT '',
    ccmail VARCHAR(200) NOT NULL DEFAULT '',
    sender VARCHAR(200) NOT NULL DEFAULT '',
    pass VARCHAR(200) NOT NULL DEFAULT '',
    smtpserver VARCHAR(200) NOT NULL DEFAULT '',
    smtpport VARCHAR(10) NOT NULL DEFAULT '',
    isssl BOOLEAN NOT NULL DEFAULT 0
);

-- Motor insurance's vehicle fetch (PostDynamic 357/2535): the fields a button fills (ButtonFields),
-- with their names, nested tabs and columns (TabViewFields), then the button's database and table with its main field and
-- column (Ismaincol first: the key that 309/2802 Updateemailtemplates saves by).
DELIMITER //

CREATE PROCEDURE GetFieldsforButtonPost(IN Moduleid INT, IN buttonID INT)
BEGIN
    SELECT b.FieldID, t.FieldName AS Fieldname, t.NestedTab AS Nestedtab, IF(IFNULL(b.Colname, '') = '', t.Colname, b.Colname) AS colname,
        b.Ismaincol
    FROM ButtonFields b LEFT JOIN TabViewFields t ON t.FieldID = b.FieldID AND t.ModuleID = b.ModuleID
    WHERE b.ModuleID = Moduleid AND b.buttonID = buttonID AND b.IsActive = 1 ORDER BY b.RecID;
    SELECT b.DBname AS dbname, b.Tabname AS tabname, b.FieldID AS Fieldid, b.Colname AS colname FROM ButtonFields b
    WHERE b.ModuleID = Moduleid AND b.buttonID = buttonID AND b.IsActive = 1 ORDER BY b.Ismaincol DESC, b.RecID LIMIT 1;
END //

DELIMITER ;

-- The flight bill fetch (PostDynamic 292): charges billed per airline (group) and product.
CREATE TABLE FetchBillingCharges (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    airlinecode VARCHAR(20) NOT NULL,
    ProductCode INT NOT NULL,
    Charges DECIMAL(18, 2) NOT NULL DEFAULT 0
);

-- PostDynamic's saves by button (SavePostDynamicData, SaveMotorQuotes, SaveMotorDetails): the
-- button's fields with their columns (Ismaincol marks the key), then the database and table it saves to.
DELIMITER //
DELIMITER ;

-- Forex prepaid cards (PostDynamic 340/2111 AssignPrepaidCard): what each card is loaded with, per
-- currency; each enquiry row assigned to a card adds its amount.
CREATE TABLE PrepaidCardLoads (
    cardno VARCHAR(50) NOT NULL, currencytype VARCHAR(10) NOT NULL, Amount DECIMAL(18,2) NOT NULL DEFAULT 0,
    RequestDate DATETIME NULL, PRIMARY KEY (cardno, currencytype)
);

DELIMITER //
CREATE PROCEDURE UpdatePrepaidCardStatus(IN cardno VARCHAR(50), IN currencytype VARCHAR(10), IN Amount VARCHAR(30),
    IN RequestDate VARCHAR(30))
BEGIN
    INSERT INTO PrepaidCardLoads (cardno, currencytype, Amount, RequestDate) VALUES (cardno, currencytype, Amount, RequestDate)
    ON DUPLICATE KEY UPDATE Amount = PrepaidCardLoads.Amount + VALUES(Amount), RequestDate = VALUES(RequestDate);
    SELECT p.cardno, p.currencytype, p.Amount FROM PrepaidCardLoads p WHERE p.cardno = cardno;
END //
DELIMITER ;

-- Forex bills (PostDynamic 340/2083 CreateForexSaleEntry, 340/2232 CreateForexPurchaseEntry): the
-- portal's bills made from an enquiry (FM_SERIAL the enquiry number; BILLNO the ledger's bill once given) and
-- their currency lines (FT_SERIAL), each side (FM_PUR_SOL, FT_PUR_SOL) S for a sale, P for a purchase.
CREATE TABLE FLM_MAST (
    RecID INT AUTO_INCREMENT PRIMARY KEY, BILLNO VARCHAR(50) NULL,
    FM_SERIAL VARCHAR(100) NULL, FM_DATE VARCHAR(100) NULL, FM_NAME VARCHAR(100) NULL, FM_PASSPOR VARCHAR(100) NULL,
    FM_NATION VARCHAR(100) NULL, FM_PUR_SOL VARCHAR(100) NULL, FM_PU_SL_T VARCHAR(100) NULL,
    FM_PUR_VIS VARCHAR(100) NULL, FM_MEM_DTE VARCHAR(100) NULL, FM_REMARKS VARCHAR(100) NULL,
    FM_I_PLACE VARCHAR(100) NULL, FM_DTE_ISU VARCHAR(100) NULL, FM_TKT_NO VARCHAR(100) NULL,
    FM_ADDRESS VARCHAR(100) NULL, FM_STREET VARCHAR(100) NULL, FM_CITY VARCHAR(100) NULL, FM_STATE VARCHAR(100) NULL,
    FM_BTQ_LER VARCHAR(100) NULL, FM_PHONE VARCHAR(100) NULL, FM_AIRLINE VARCHAR(100) NULL,
    FM_TRVL_DT VARCHAR(100) NULL, FM_CSH_BNK VARCHAR(100) NULL, FM_CB_CODE VARCHAR(100) NULL,
    FM_VOC_TYP VARCHAR(100) NULL, FM_CUR_PVG VARCHAR(100) NULL, FM_CUR_COD VARCHAR(100) NULL,
    FM_TITLE VARCHAR(100) NULL, FM_SUR_NME VARCHAR(100) NULL, FM_OREF_NO VARCHAR(100) NULL,
    FM_FILE_NO VARCHAR(100) NULL, FM_PROC_TO VARCHAR(100) NULL, FM_NO_DAYS VARCHAR(100) NULL,
    FM_STAX_AMT VARCHAR(100) NULL
);

CREATE TABLE FLM_TRAN (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    FT_TYPE VARCHAR(100) NULL, FT_SERIAL VARCHAR(100) NULL, FT_DATE VARCHAR(100) NULL, FT_CURENCY VARCHAR(100) NULL,
    FT_AMOUNT VARCHAR(100) NULL, FT_RATE VARCHAR(100) NULL, FT_RS_EQUL VARCHAR(100) NULL,
    FT_PUR_SOL VARCHAR(100) NULL, FT_PU_SL_T VARCHAR(100) NULL, FT_CARD_REFNO VARCHAR(100) NULL
);

DELIMITER //
CREATE PROCEDURE InsertForexMasterbillEntry(
    IN FM_SERIAL VARCHAR(100), IN FM_DATE VARCHAR(100), IN FM_NAME VARCHAR(100), IN FM_PASSPOR VARCHAR(100),
    IN FM_NATION VARCHAR(100), IN FM_PUR_SOL VARCHAR(100), IN FM_PU_SL_T VARCHAR(100), IN FM_PUR_VIS VARCHAR(100),
    IN FM_MEM_DTE VARCHAR(100), IN FM_REMARKS VARCHAR(100), IN FM_I_PLACE VARCHAR(100), IN FM_DTE_ISU VARCHAR(100),
    IN FM_TKT_NO VARCHAR(100), IN FM_ADDRESS VARCHAR(100), IN FM_STREET VARCHAR(100), IN FM_CITY VARCHAR(100),
    IN FM_STATE VARCHAR(100), IN FM_BTQ_LER VARCHAR(100), IN FM_PHONE VARCHAR(100), IN FM_AIRLINE VARCHAR(100),
    IN FM_TRVL_DT VARCHAR(100), IN FM_CSH_BNK VARCHAR(100), IN FM_CB_CODE VARCHAR(100), IN FM_VOC_TYP VARCHAR(100),
    IN FM_CUR_PVG VARCHAR(100), IN FM_CUR_COD VARCHAR(100), IN FM_TITLE VARCHAR(100), IN FM_SUR_NME VARCHAR(100),
    IN FM_OREF_NO VARCHAR(100), IN FM_FILE_NO VARCHAR(100), IN FM_PROC_TO VARCHAR(100), IN FM_NO_DAYS VARCHAR(100),
    IN FM_STAX_AMT VARCHAR(100))
BEGIN
    INSERT INTO FLM_MAST (FM_SERIAL, FM_DATE, FM_NAME, FM_PASSPOR, FM_NATION, FM_PUR_SOL, FM_PU_SL_T, FM_PUR_VIS, FM_MEM_DTE, FM_REMARKS, FM_I_PLACE, FM_DTE_ISU, FM_TKT_NO, FM_ADDRESS, FM_STREET, FM_CITY, FM_STATE, FM_BTQ_LER, FM_PHONE, FM_AIRLINE, FM_TRVL_DT, FM_CSH_BNK, FM_CB_CODE, FM_VOC_TYP, FM_CUR_PVG, FM_CUR_COD, FM_TITLE, FM_SUR_NME, FM_OREF_NO, FM_FILE_NO, FM_PROC_TO, FM_NO_DAYS, FM_STAX_AMT)
    VALUES (FM_SERIAL, FM_DATE, FM_NAME, FM_PASSPOR, FM_NATION, FM_PUR_SOL, FM_PU_SL_T, FM_PUR_VIS, FM_MEM_DTE, FM_REMARKS, FM_I_PLACE, FM_DTE_ISU, FM_TKT_NO, FM_ADDRESS, FM_STREET, FM_CITY, FM_STATE, FM_BTQ_LER, FM_PHONE, FM_AIRLINE, FM_TRVL_DT, FM_CSH_BNK, FM_CB_CODE, FM_VOC_TYP, FM_CUR_PVG, FM_CUR_COD, FM_TITLE, FM_SUR_NME, FM_OREF_NO, FM_FILE_NO, FM_PROC_TO, FM_NO_DAYS, FM_STAX_AMT);
END //

CREATE PROCEDURE InsertForextransbillEntry(
    IN FT_TYPE VARCHAR(100), IN FT_SERIAL VARCHAR(100), IN FT_DATE VARCHAR(100), IN FT_CURENCY VARCHAR(100),
    IN FT_AMOUNT VARCHAR(100), IN FT_RATE VARCHAR(100), IN FT_RS_EQUL VARCHAR(100), IN FT_PUR_SOL VARCHAR(100),
    IN FT_PU_SL_T VARCHAR(100), IN FT_CARD_REFNO VARCHAR(100))
BEGIN
    INSERT INTO FLM_TRAN (FT_TYPE, FT_SERIAL, FT_DATE, FT_CURENCY, FT_AMOUNT, FT_RATE, FT_RS_EQUL, FT_PUR_SOL, FT_PU_SL_T, FT_CARD_REFNO)
    VALUES (FT_TYPE, FT_SERIAL, FT_DATE, FT_CURENCY, FT_AMOUNT, FT_RATE, FT_RS_EQUL, FT_PUR_SOL, FT_PU_SL_T, FT_CARD_REFNO);
END //
DELIMITER ;

-- Brokerage on a forex sale (PostDynamic 340/2390 Updatebrokerforex): the brokerage given on an enquiry's
-- sale, then the sale's bill (its number from AldevexEntries, its date from FLM_MAST) that the vouchers book it under.
CREATE TABLE ForexBrokerage (
    RecID INT AUTO_INCREMENT PRIMARY KEY, Enquiryno VARCHAR(50) NOT NULL, Comamt VARCHAR(30) NULL, Comon VARCHAR(20) NULL,
    Comper VARCHAR(30) NULL, Pvg VARCHAR(10) NULL, Partycode VARCHAR(20) NULL, Partyname VARCHAR(200) NULL,
    Comapplyon VARCHAR(50) NULL
);

DELIMITER //
CREATE PROCEDURE AddBrokerage(IN Enquiryno VARCHAR(50), IN Comamt VARCHAR(30), IN Comon VARCHAR(20), IN Comper VARCHAR(30),
    IN Pvg VARCHAR(10), IN Partycode VARCHAR(20), IN Partyname VARCHAR(200), IN Comapplyon VARCHAR(50))
BEGIN
    INSERT INTO ForexBrokerage (Enquiryno, Comamt, Comon, Comper, Pvg, Partycode, Partyname, Comapplyon)
    VALUES (Enquiryno, Comamt, Comon, Comper, Pvg, Partycode, Partyname, Comapplyon);
    SELECT e.Billno AS Blivno, m.FM_DATE AS Billdate FROM AldevexEntries e
    JOIN FLM_MAST m ON m.FM_SERIAL = e.MainID AND m.FM_PUR_SOL = 'S'
    WHERE e.MainID = Enquiryno AND e.Type = 'SALE' ORDER BY e.RecID DESC LIMIT 1;
END //
DELIMITER ;

-- Job: saving a TDS return's challans (module 80's save, grid 3091): each pending challan's deductees of that date
-- and section recorded with it (Updatetdsrecordwithchallan) in temptdsreports, where the section-wise summary
-- (80/3090) then finds the challan added; the company named by the return's reference (CompanyProfile).
CREATE TABLE CompanyProfile (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    refcompany VARCHAR(100) NOT NULL, company VARCHAR(200) NOT NULL, Tan VARCHAR(10) NULL
);

DELIMITER //
CREATE PROCEDURE Updatetdsrecordwithchallan(IN sno INT, IN pannum VARCHAR(10), IN name VARCHAR(200), IN company VARCHAR(100),
    IN Section VARCHAR(10), IN tdson VARCHAR(30), IN tds VARCHAR(30), IN challanno VARCHAR(20), IN bsrcode VARCHAR(20),
    IN chalamt VARCHAR(30), IN tdsdate VARCHAR(30))
BEGIN
    INSERT INTO temptdsreports (challanno, bsrcode, Chlamt, sno, PAN, Name, Company, Section, TDSON, TDS, TDSDate)
    VALUES (challanno, bsrcode, chalamt, sno, pannum, name, company, Section, tdson, tds, tdsdate);
END //
DELIMITER ;

-- Job: PostDynamic's bill-wise outstanding (345/2268, 309/2738, Getblivwise): a party's bills (debit vouchers of
-- its sub-ledger) in the year's ledger database DBName, of the booking type PAYID when one is given.
DELIMITER //
CREATE PROCEDURE GetBillwiseOutstanding(IN DBName VARCHAR(100), IN Subled VARCHAR(50), IN PAYID VARCHAR(50))
BEGIN
    SET @billwise = CONCAT('SELECT v.VC_TYPE, v.VC_VOUCHNO, v.VC_VOUCHDT, v.VC_AMOUNT, v.VC_AMOUNT AS Amount, 0 AS RequestAmount FROM `',
        DBName, '`.Voucher v WHERE v.VC_SUB_LED = ? AND v.VC_DR_CR = ''D'' AND (? = '''' OR v.VC_TYPE = ?) ORDER BY v.VC_VOUCHDT, v.VC_VOUCHNO');
    SET @billwiseled = Subled, @billwisetype = IFNULL(PAYID, '');
    PREPARE stmt FROM @billwise;
    EXECUTE stmt USING @billwiseled, @billwisetype, @billwisetype;
    DEALLOCATE PREPARE stmt;
END //
DELIMITER ;

-- Job: saving a software purchase (module 369 with its products, grid 3672): each product's purchase request under
-- one enquiry number, and the payment link mailed from the PAYMENT mail template.
CREATE TABLE SoftwareSubscription (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    Productcode VARCHAR(50) NOT NULL, ClientID VARCHAR(200) NOT NULL, Price DECIMAL(18,2) NULL, Createdon DATETIME NULL,
    Status VARCHAR(20) NULL, enquiryno VARCHAR(50) NULL
);

CREATE TABLE EmailTemplates (
    templateType VARCHAR(50) NOT NULL PRIMARY KEY,
    EmailTemplate TEXT NOT NULL
);

-- LRS return (PostDynamic 54/2263): the FEMA purpose codes of a bill's purpose of visit.
CREATE TABLE FLM_FemaCodes (
    RecID INT AUTO_INCREMENT PRIMARY KEY, Purpose VARCHAR(200) NOT NULL, FemaCode VARCHAR(20) NOT NULL
);

-- Saving a forex report request (module 343): the period and report asked for (ForexReportsUpload, saved by
-- the screen under its refno); each paid enquiry of the period gets that report ticked on its checklist.
CREATE TABLE ForexReportsUpload (
    RecID INT AUTO_INCREMENT PRIMARY KEY, refno VARCHAR(50) NOT NULL, Fromdate DATE NULL, todate DATE NULL,
    ReportType VARCHAR(100) NULL
);

CREATE TABLE ForexChecklist (
    RecID INT AUTO_INCREMENT PRIMARY KEY, enquiryno VARCHAR(50) NOT NULL, description VARCHAR(100) NOT NULL,
    IsSelected BOOLEAN NOT NULL DEFAULT 0
);

-- Saving a forex purchase (module 325): the enquiry's purchase bill (FLM_MAST, side P) with its vendor,
-- date and currency, then its amount in rupees (its FLM_TRAN lines), which an approval is raised for.
DELIMITER //
CREATE PROCEDURE Getpurchasebill(IN Enquiryno VARCHAR(100))
BEGIN
    SELECT m.FM_DATE AS fm_date, m.FM_NAME AS Vendorname, m.FM_CUR_COD FROM FLM_MAST m
    WHERE m.FM_SERIAL = Enquiryno AND m.FM_PUR_SOL = 'P' ORDER BY m.RecID LIMIT 1;
    SELECT SUM(t.FT_RS_EQUL) AS Amount FROM FLM_TRAN t WHERE t.FT_SERIAL = Enquiryno AND t.FT_PUR_SOL = 'P';
END //
DELIMITER ;


-- Saving an agent's payment request (module 345, grid 2267): each bill it pays and the amount asked for,
-- PENDING until a user with voucher rights saves it, DONE once vouchered.
CREATE TABLE BillwiseEntries (
    payid VARCHAR(50) NOT NULL, billno VARCHAR(50) NOT NULL, amount VARCHAR(30) NULL, status VARCHAR(20) NULL,
    PRIMARY KEY (payid, billno)
);

DELIMITER //
CREATE PROCEDURE updatebillwiseentry(IN payid VARCHAR(50), IN billno VARCHAR(50), IN amount VARCHAR(30), IN status VARCHAR(20))
BEGIN
    INSERT INTO BillwiseEntries (payid, billno, amount, status) VALUES (payid, billno, amount, status)
    ON DUPLICATE KEY UPDATE amount = VALUES(amount), status = VALUES(status);
END //
DELIMITER ;

-- The finance drill-down of a calendar event (GetTransactions/GetTransactionsENC, InputType CALENDER) and
-- the marketing workbook import (UploadTransWithMapping, InputType DIGITALMARKETING).
-- The table an upload type's rows go to (its database, table and key column, Colname).
CREATE TABLE UploadExcelTables (
    InputType VARCHAR(50) NOT NULL PRIMARY KEY,
    Dbname VARCHAR(100) NOT NULL,
    tabname VARCHAR(100) NOT NULL,
    Colname VARCHAR(100) NOT NULL
);

DELIMITER //

-- The approvals that a compliance event (sno) stands for, as the calendar colours it: due on its date, paid to its
-- type (TDS, ESIC, EPF) as Govt. Tax, on account of its company, or, for an event without one, of each company
-- flagged in CalenderCompanies' column that the event's Colname names.
CREATE PROCEDURE GetCalenderList(IN sno VARCHAR(20))
BEGIN
    SELECT a.due_date AS TransDate, CONCAT_WS(' ', a.app_id, a.payment_type, a.status) AS Description, 'DR' AS DrCr, a.amount AS Amount
    FROM CalenderEvents e
    JOIN INSURANCE.approvals a ON a.due_date = e.dateflag AND a.company = e.Type AND a.payment_type = 'Govt. Tax'
        AND (a.account_of = e.Company_name OR (e.Company_name = '' AND a.account_of IN (SELECT c.Company_name FROM CalenderCompanies c
            WHERE CASE e.Colname WHEN 'TDS' THEN c.TDS WHEN 'GST' THEN c.GST WHEN 'ESIC' THEN c.ESIC WHEN 'EPF' THEN c.EPF END)))
    WHERE e.sno = sno
    ORDER BY a.due_date, a.app_id;
END //

-- The upload type's table, then its columns.
CREATE PROCEDURE GetDbtabdetails_UploadExcel(IN InputType VARCHAR(50))
BEGIN
    SELECT u.Dbname, u.tabname, u.Colname FROM UploadExcelTables u WHERE u.InputType = InputType;
    SELECT c.COLUMN_NAME AS colname
    FROM UploadExcelTables u JOIN information_schema.COLUMNS c ON c.TABLE_SCHEMA = u.Dbname AND c.TABLE_NAME = u.tabname
    WHERE u.InputType = InputType
    ORDER BY c.ORDINAL_POSITION;
END //

-- The next RecordID of the upload type (IDCounters above).
CREATE PROCEDURE GenerateUniqueID(IN InputType VARCHAR(50))
BEGIN
    INSERT INTO IDCounters (IDTypeSearch, IDCounter) VALUES (InputType, 1) ON DUPLICATE KEY UPDATE IDCounter = IDCounter + 1;
    SELECT c.IDCounter AS RecordID FROM IDCounters c WHERE c.IDTypeSearch = InputType;
END //

DELIMITER ;

-- The IP record of the menu, dashboard and dynamic screen calls (SaveIPInformation): the lookup service's
-- answer for the caller's address, one row a call.
CREATE TABLE IPInfo (
    RecID INT AUTO_INCREMENT PRIMARY KEY, UserID VARCHAR(100) NOT NULL, Status VARCHAR(20) NULL, country VARCHAR(100) NULL,
    countrycode VARCHAR(10) NULL, region VARCHAR(20) NULL, regionname VARCHAR(100) NULL, city VARCHAR(100) NULL,
    zip VARCHAR(20) NULL, lat DOUBLE NULL, lng DOUBLE NULL, timezone VARCHAR(100) NULL, isp VARCHAR(200) NULL,
    org VARCHAR(200) NULL, asip VARCHAR(200) NULL, IPaddress VARCHAR(100) NULL, Createdon DATETIME NULL
);

DELIMITER //
CREATE PROCEDURE InsertIPInfo(IN UserID VARCHAR(100), IN Status VARCHAR(20), IN country VARCHAR(100), IN countrycode VARCHAR(10),
    IN region VARCHAR(20), IN regionname VARCHAR(100), IN city VARCHAR(100), IN zip VARCHAR(20), IN lat DOUBLE, IN lng DOUBLE,
    IN timezone VARCHAR(100), IN isp VARCHAR(200), IN org VARCHAR(200), IN asip VARCHAR(200), IN IPaddress VARCHAR(100),
    IN Createdon DATETIME)
BEGIN
    INSERT INTO IPInfo (UserID, Status, country, countrycode, region, regionname, city, zip, lat, lng, timezone, isp, org, asip,
        IPaddress, Createdon)
    VALUES (UserID, Status, country, countrycode, region, regionname, city, zip, lat, lng, timezone, isp, org, asip, IPaddress, Createdon);
END //
DELIMITER ;

-- A module's field layout (UpdateDynamicFieldsModuleWise): the fields of a record screen's side
-- drawer, which are not in TabViewFields, with the columns that the layout save sets and the drawer's read
-- (GetTabsFields: ModuleID, IsActive).
CREATE TABLE TabViewFieldsSideDrawer (
    FieldID INT NOT NULL, ModuleID INT NOT NULL, FieldName VARCHAR(200) NULL,
    FieldType VARCHAR(50) NULL, ServerName VARCHAR(200) NULL, Dbname VARCHAR(200) NULL,
    Tabname VARCHAR(200) NULL, Colname VARCHAR(200) NULL, IsActive BOOLEAN NOT NULL DEFAULT 1, Seqno INT NOT NULL DEFAULT 0,
    IsMainCol BOOLEAN NOT NULL DEFAULT 0, Width VARCHAR(20) NULL, IsMandatory BOOLEAN NOT NULL DEFAULT 0, ValueType TEXT NULL,
    LeftPos VARCHAR(20) NULL, TopPos VARCHAR(20) NULL, Height VARCHAR(20) NULL, IsDependent BOOLEAN NOT NULL DEFAULT 0,
    ParentID VARCHAR(20) NULL, DefaultVisibility BOOLEAN NOT NULL DEFAULT 1, Formula TEXT NULL,
    IsFormulaApply BOOLEAN NOT NULL DEFAULT 0, ReadServername TEXT NULL, ReadTabname TEXT NULL, ReadDbname TEXT NULL,
    ReadColname TEXT NULL, IsFieldNamePrint BOOLEAN NOT NULL DEFAULT 0, IsWatermarkPrint BOOLEAN NOT NULL DEFAULT 0,
    WatermarkText TEXT NULL,
    PRIMARY KEY (FieldID, ModuleID)
);
