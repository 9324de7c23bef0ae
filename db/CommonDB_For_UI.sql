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

-- Mailbox (issue 14): the API call log (SaveIPLogs), the mail-open log that GetMailReadLog reads and
-- the last mail sync of each mailbox (Getmailsync answers 1 when a sync is due, at most every 5 minutes).
CREATE TABLE IPLogs (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Userid VARCHAR(200),
    ApiUsed VARCHAR(200),
    IPAddress VARCHAR(100),
    Createdon DATETIME,
    Remarks VARCHAR(2000),
    Latitude VARCHAR(50),
    Longitude VARCHAR(50)
);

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

CREATE PROCEDURE InsertIPLogs(IN Userid VARCHAR(200), IN ApiUsed VARCHAR(200), IN IPAddress VARCHAR(100),
    IN Createdon VARCHAR(30), IN Remarks VARCHAR(2000), IN Latitude VARCHAR(50), IN Longitude VARCHAR(50))
BEGIN
    INSERT INTO IPLogs (Userid, ApiUsed, IPAddress, Createdon, Remarks, Latitude, Longitude)
    VALUES (Userid, ApiUsed, IPAddress, Createdon, Remarks, Latitude, Longitude);
END //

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
