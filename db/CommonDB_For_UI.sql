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
