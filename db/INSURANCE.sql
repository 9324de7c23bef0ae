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
    SELECT s.userid, s.usertype, s.Firstname, s.LastName, s.Mobile, s.EmailID, s.status
    FROM staff s
    WHERE s.userid = Userid;
    SELECT f.FileType, f.FileName, f.FileLink, f.CreationDate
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
    PanVerified BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE testtable (
    col1 VARCHAR(100) NOT NULL
);

-- Mailbox (issue 14): each user's mailbox: its inbox and sent tables in EmailHtml, its password on the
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
