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
    StatusUpdateDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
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
