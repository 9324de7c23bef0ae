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
