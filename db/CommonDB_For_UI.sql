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

-- Profile, navigation menu and the calls log (GetUserProfile1, GetMenuItems, GetMenuItems1, GetMenuItems2,
-- GetDashBoard).
-- Each API call that a user makes, as SaveIPLogs writes it.
CREATE TABLE IPLogs (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Userid VARCHAR(100) NULL,
    ApiUsed VARCHAR(100) NULL,
    IPAddress VARCHAR(100) NULL,
    Createdon DATETIME NULL,
    Remarks VARCHAR(1000) NULL,
    Latitude VARCHAR(50) NULL,
    Longitude VARCHAR(50) NULL
);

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

-- The menu of a project type: headers, main menus under a header and submenus under a main menu,
-- the submenus each user may open, the header bar's items and values, and the menu colours.
CREATE TABLE MenuHeaders (
    HeadingID INT NOT NULL PRIMARY KEY,
    ProjectType INT NOT NULL,
    HeaderName VARCHAR(100) NOT NULL,
    Seqno INT NOT NULL DEFAULT 0,
    isVertical BOOLEAN NOT NULL DEFAULT 0,
    FontName VARCHAR(50) NOT NULL DEFAULT '', FontSize VARCHAR(10) NOT NULL DEFAULT '',
    Headerbgcolor VARCHAR(20) NOT NULL DEFAULT '', HeaderFontColor VARCHAR(20) NOT NULL DEFAULT '',
    IconClassName VARCHAR(100) NOT NULL DEFAULT '', IconClscolor VARCHAR(20) NOT NULL DEFAULT '',
    IsBold BOOLEAN NOT NULL DEFAULT 0, isitallic BOOLEAN NOT NULL DEFAULT 0, isunderline BOOLEAN NOT NULL DEFAULT 0,
    Moduleid INT NULL
);

CREATE TABLE MainMenus (
    MainMenuID INT NOT NULL PRIMARY KEY,
    HeadingID INT NOT NULL,
    MainMenuName VARCHAR(100) NOT NULL,
    MenuSequenceNo INT NOT NULL DEFAULT 0,
    PanelName VARCHAR(100) NOT NULL DEFAULT '',
    MainMenuLogopath VARCHAR(300) NOT NULL DEFAULT '',
    IconWidth VARCHAR(10) NOT NULL DEFAULT '', IconHeight VARCHAR(10) NOT NULL DEFAULT '',
    IconClassName VARCHAR(100) NOT NULL DEFAULT '', IconClscolor VARCHAR(20) NOT NULL DEFAULT '',
    DefaultDbname VARCHAR(100) NOT NULL DEFAULT '', DefaultServername VARCHAR(100) NOT NULL DEFAULT '',
    DefaultTablename VARCHAR(100) NOT NULL DEFAULT '',
    BgColor VARCHAR(20) NOT NULL DEFAULT '', FontColor VARCHAR(20) NOT NULL DEFAULT '',
    FontName VARCHAR(50) NOT NULL DEFAULT '', FontSize VARCHAR(10) NOT NULL DEFAULT '',
    IsBold BOOLEAN NOT NULL DEFAULT 0, IsItallic BOOLEAN NOT NULL DEFAULT 0, IsUnderline BOOLEAN NOT NULL DEFAULT 0,
    Moduleid INT NULL
);

CREATE TABLE SubMenus (
    MenuID INT NOT NULL PRIMARY KEY,
    MainMenuID INT NOT NULL,
    SubMenuName VARCHAR(100) NOT NULL,
    SubMenuSequenceNo INT NOT NULL DEFAULT 0,
    IsSubmenuActive BOOLEAN NOT NULL DEFAULT 1,
    iconpathurl VARCHAR(300) NOT NULL DEFAULT '', SubMenuIconClsName VARCHAR(100) NOT NULL DEFAULT '',
    SubMenuIconClscolor VARCHAR(20) NOT NULL DEFAULT '',
    PathURL VARCHAR(300) NOT NULL DEFAULT '', LinkURL VARCHAR(300) NOT NULL DEFAULT '',
    ServerName VARCHAR(100) NOT NULL DEFAULT '', DefaultDbname VARCHAR(100) NOT NULL DEFAULT '',
    DefaultTabname VARCHAR(100) NOT NULL DEFAULT '',
    BgColor VARCHAR(20) NOT NULL DEFAULT '', FontColor VARCHAR(20) NOT NULL DEFAULT '',
    FontName VARCHAR(50) NOT NULL DEFAULT '', FontSize VARCHAR(10) NOT NULL DEFAULT '',
    Isbold BOOLEAN NOT NULL DEFAULT 0, IsItalic BOOLEAN NOT NULL DEFAULT 0, IsUnderline BOOLEAN NOT NULL DEFAULT 0,
    ModuleID INT NULL
);

CREATE TABLE UserMenus (
    UserID VARCHAR(100) NOT NULL,
    MenuID INT NOT NULL,
    PRIMARY KEY (UserID, MenuID)
);

CREATE TABLE HeaderBarItems (
    ItemID INT NOT NULL PRIMARY KEY,
    ProjectType INT NOT NULL,
    ItemType VARCHAR(50) NOT NULL DEFAULT '',
    ItemName VARCHAR(100) NOT NULL,
    ItemIconPath VARCHAR(300) NOT NULL DEFAULT ''
);

CREATE TABLE HeaderBarValues (
    ValueID INT NOT NULL PRIMARY KEY,
    ItemID INT NOT NULL,
    DisplayValue VARCHAR(100) NOT NULL,
    ValueIconPathURL VARCHAR(300) NOT NULL DEFAULT '',
    Searchboxbgcolor VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE MenuColors (
    ProjectType INT NOT NULL PRIMARY KEY,
    MenuColor VARCHAR(20) NOT NULL,
    Hovercolor VARCHAR(20) NOT NULL
);

DELIMITER //

CREATE PROCEDURE InsertIPLogs(IN Userid VARCHAR(100), IN ApiUsed VARCHAR(100), IN IPAddress VARCHAR(100),
    IN Createdon VARCHAR(30), IN Remarks VARCHAR(1000), IN Latitude VARCHAR(50), IN Longitude VARCHAR(50))
BEGIN
    INSERT INTO IPLogs (Userid, ApiUsed, IPAddress, Createdon, Remarks, Latitude, Longitude)
    VALUES (Userid, ApiUsed, IPAddress, Createdon, Remarks, Latitude, Longitude);
END //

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
           h.HeadingID, h.HeaderName, h.isVertical AS Vertical, m.PanelName, s.MenuID, s.SubMenuName AS SubmenuName,
           s.SubMenuIconClsName, s.SubMenuSequenceNo, s.iconpathurl AS SubmenuIconPathUrl, s.IsSubmenuActive,
           s.DefaultDbname, s.ServerName, s.DefaultTabname, s.PathURL AS PathUrl, s.LinkURL
    FROM UserMenus u
    JOIN SubMenus s ON s.MenuID = u.MenuID
    JOIN MainMenus m ON m.MainMenuID = s.MainMenuID
    JOIN MenuHeaders h ON h.HeadingID = m.HeadingID
    WHERE u.UserID = UserID AND h.ProjectType = ProjectType
    ORDER BY h.Seqno, m.MenuSequenceNo, s.SubMenuSequenceNo;
    SELECT i.ItemID, i.ItemType, i.ItemName, i.ItemIconPath FROM HeaderBarItems i WHERE i.ProjectType = ProjectType ORDER BY i.ItemID;
    SELECT v.ItemID, v.DisplayValue, v.ValueIconPathURL, v.ValueID, v.Searchboxbgcolor
    FROM HeaderBarValues v JOIN HeaderBarItems i ON i.ItemID = v.ItemID
    WHERE i.ProjectType = ProjectType ORDER BY v.ValueID;
    SELECT h.HeadingID, h.HeaderName, h.Seqno FROM MenuHeaders h WHERE h.ProjectType = ProjectType ORDER BY h.Seqno;
END //

-- The new menu: the headers, main menus and submenus that hold a submenu the user may open, with their
-- styles, the header bar's items and values, and the menu colours.
CREATE PROCEDURE GetMenuItemsNew(IN UserID VARCHAR(100), IN ProjectType INT)
BEGIN
    SELECT h.HeadingID, h.HeaderName, h.Seqno, h.FontName, h.FontSize, h.Headerbgcolor, h.HeaderFontColor,
           h.IconClassName, h.IconClscolor, h.IsBold, h.isitallic, h.isunderline, h.Moduleid, h.isVertical
    FROM MenuHeaders h
    WHERE h.ProjectType = ProjectType AND h.HeadingID IN (SELECT m.HeadingID FROM UserMenus u
        JOIN SubMenus s ON s.MenuID = u.MenuID JOIN MainMenus m ON m.MainMenuID = s.MainMenuID WHERE u.UserID = UserID)
    ORDER BY h.Seqno;
    SELECT m.HeadingID, h.HeaderName, m.MenuSequenceNo, m.DefaultDbname, m.DefaultServername, m.DefaultTablename,
           m.IconClassName, m.IconHeight, m.IconWidth, m.MainMenuLogopath, m.MainMenuID, m.MainMenuName, m.PanelName,
           m.BgColor, m.IconClscolor, m.FontColor, m.FontSize, m.FontName, m.IsBold, m.IsItallic, m.IsUnderline, m.Moduleid
    FROM MainMenus m
    JOIN MenuHeaders h ON h.HeadingID = m.HeadingID
    WHERE h.ProjectType = ProjectType AND m.MainMenuID IN (SELECT s.MainMenuID FROM UserMenus u
        JOIN SubMenus s ON s.MenuID = u.MenuID WHERE u.UserID = UserID)
    ORDER BY h.Seqno, m.MenuSequenceNo;
    SELECT s.MainMenuID, m.HeadingID, s.MenuID, s.SubMenuName, s.SubMenuSequenceNo, s.iconpathurl, s.SubMenuIconClsName,
           s.PathURL, s.ServerName, s.DefaultDbname, s.DefaultTabname, s.LinkURL, s.Isbold, s.IsItalic, s.IsUnderline,
           s.BgColor, s.FontColor, s.FontName, s.FontSize, s.SubMenuIconClscolor, s.ModuleID
    FROM UserMenus u
    JOIN SubMenus s ON s.MenuID = u.MenuID
    JOIN MainMenus m ON m.MainMenuID = s.MainMenuID
    JOIN MenuHeaders h ON h.HeadingID = m.HeadingID
    WHERE u.UserID = UserID AND h.ProjectType = ProjectType
    ORDER BY s.SubMenuSequenceNo;
    SELECT i.ItemID, i.ItemType, i.ItemName, i.ItemIconPath FROM HeaderBarItems i WHERE i.ProjectType = ProjectType ORDER BY i.ItemID;
    SELECT v.ItemID, v.DisplayValue, v.ValueIconPathURL, v.ValueID, v.Searchboxbgcolor
    FROM HeaderBarValues v JOIN HeaderBarItems i ON i.ItemID = v.ItemID
    WHERE i.ProjectType = ProjectType ORDER BY v.ValueID;
    SELECT c.MenuColor, c.Hovercolor FROM MenuColors c WHERE c.ProjectType = ProjectType;
END //

DELIMITER ;
