-- EmailHtml (connection strings CLOUD2, MappedEmails, EmailCon): the mail lists and the cards' available limits.
-- Procedure parameters carry the names the C# passes; columns are always qualified by a table alias.

-- Mailbox. Each mailbox has its own inbox table, named by INSURANCE's EmailList, and a
-- <table>_files table of its attachments; Inbox and Inbox_files are their shape (CREATE TABLE ... LIKE).
-- HTMLBODY_BIN holds the HTML body through COMPRESS; HTMLBODY a body kept as text (drafts) or the path
-- of a stored body file (MAILHTMLBODY...).
CREATE TABLE Inbox (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    MSGNUM INT NOT NULL,
    FolderPath VARCHAR(300) NOT NULL,
    SUBJECT VARCHAR(1000) NOT NULL DEFAULT '',
    FROMMAIL VARCHAR(1000) NOT NULL DEFAULT '',
    TOMAIL VARCHAR(2000) NOT NULL DEFAULT '',
    CC VARCHAR(2000) NOT NULL DEFAULT '',
    BCC VARCHAR(2000) NOT NULL DEFAULT '',
    MAILDATE DATETIME NOT NULL,
    Groupcnt INT NOT NULL DEFAULT 1,
    Groupnum VARCHAR(50) NOT NULL DEFAULT '',
    mailread BOOLEAN NOT NULL DEFAULT 0,
    IsStarred BOOLEAN NOT NULL DEFAULT 0,
    IsAttachment BOOLEAN NOT NULL DEFAULT 0,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    TEXTBODY TEXT,
    HTMLBODY MEDIUMTEXT,
    HTMLBODY_BIN MEDIUMBLOB,
    VendorName VARCHAR(200),
    VendorTag VARCHAR(200),
    MappingType VARCHAR(100),
    RecordID VARCHAR(50),
    TaskID VARCHAR(50),
    createdon DATETIME,
    emaildomains VARCHAR(200)
);

CREATE TABLE Inbox_files (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    MSGNUM INT NOT NULL,
    FolderPath VARCHAR(300) NOT NULL,
    filename VARCHAR(500) NOT NULL,
    FILEPATH VARCHAR(1000) NOT NULL,
    FileSize VARCHAR(50) NOT NULL DEFAULT ''
);

-- Mails handed from one user to another as tasks.
CREATE TABLE TransferEmails (
    TaskID INT AUTO_INCREMENT PRIMARY KEY,
    SenderID VARCHAR(200) NOT NULL,
    RecEmail VARCHAR(200) NOT NULL,
    Priority VARCHAR(50) NOT NULL DEFAULT '',
    SUBJECT VARCHAR(1000) NOT NULL DEFAULT '',
    CC VARCHAR(2000) NOT NULL DEFAULT '',
    BCC VARCHAR(2000) NOT NULL DEFAULT '',
    TEXTBODY TEXT,
    HTMLBODY MEDIUMTEXT,
    MAILDATE DATETIME NOT NULL,
    TransferTime DATETIME NOT NULL,
    EndTime DATETIME NOT NULL,
    ismailread BOOLEAN NOT NULL DEFAULT 0,
    status VARCHAR(50) NOT NULL DEFAULT '',
    UpdateBy VARCHAR(200) NOT NULL DEFAULT '',
    UpdateTime VARCHAR(30) NOT NULL DEFAULT '',
    IsActive BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE TransferEmail_Files (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    TaskID INT NOT NULL,
    SenderID VARCHAR(200) NOT NULL,
    RecEmail VARCHAR(200) NOT NULL,
    filename VARCHAR(500) NOT NULL,
    FILEPATH VARCHAR(1000) NOT NULL,
    FileSize VARCHAR(50) NOT NULL DEFAULT ''
);

CREATE TABLE MailFolderPath (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    FolderPath VARCHAR(300) NOT NULL,
    Userid VARCHAR(200) NOT NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1
);

-- The tags a mailbox shows as tabs of its own (FilterEmailsENCv2*).
CREATE TABLE EmailViewTagsMapping (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Userid VARCHAR(200) NOT NULL,
    TagName VARCHAR(200) NOT NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1
);

-- Tagged mails of every mailbox in one place.
CREATE TABLE MappedEmails (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    CreatedOn DATETIME,
    UserID VARCHAR(200),
    CC VARCHAR(2000),
    TOMAIL VARCHAR(2000),
    BCC VARCHAR(2000),
    SUBJECT VARCHAR(1000),
    HTMLBODY MEDIUMTEXT,
    FROMMAIL VARCHAR(1000),
    MAILDATE DATETIME,
    MSGNUM VARCHAR(50),
    TEXTBODY TEXT,
    FOLDERPATH VARCHAR(300),
    VendorName VARCHAR(200),
    VendorTag VARCHAR(200),
    RECORDID VARCHAR(50),
    MappingType VARCHAR(100)
);

DELIMITER //

CREATE PROCEDURE GetEmailFolderList(IN userid VARCHAR(200))
BEGIN
    SELECT f.FolderPath AS FolderName FROM MailFolderPath f
    WHERE f.Userid = userid AND f.IsActive = 1 ORDER BY f.Recnumber;
END //

CREATE PROCEDURE CreateMailFolder(IN userid VARCHAR(200), IN MailFolderName VARCHAR(300))
BEGIN
    INSERT INTO MailFolderPath (FolderPath, Userid, IsActive) VALUES (MailFolderName, userid, 1);
END //

CREATE PROCEDURE MoveMailFolder(IN userid VARCHAR(200), IN oldfolderpath VARCHAR(300), IN newfolderpath VARCHAR(300))
BEGIN
    UPDATE MailFolderPath f SET f.FolderPath = newfolderpath WHERE f.Userid = userid AND f.FolderPath = oldfolderpath;
END //

CREATE PROCEDURE DeleteMailFolder(IN userid VARCHAR(200), IN MailFolderName VARCHAR(300))
BEGIN
    UPDATE MailFolderPath f SET f.IsActive = 0 WHERE f.Userid = userid AND f.FolderPath = MailFolderName;
END //

CREATE PROCEDURE GetEmailViewTagsMapping(IN Userid VARCHAR(200))
BEGIN
    SELECT t.TagName FROM EmailViewTagsMapping t WHERE t.Userid = Userid AND t.IsActive = 1 ORDER BY t.Recnumber;
END //

-- Re-tags a mail already in MappedEmails; cnt 0 tells the caller to copy it in.
CREATE PROCEDURE Insert_UpdateCommonVendorTag(IN msgnum VARCHAR(50), IN folderpath VARCHAR(300), IN Userid VARCHAR(200),
    IN VendorName VARCHAR(200), IN VendorTag VARCHAR(200), IN MappingType VARCHAR(100))
BEGIN
    UPDATE MappedEmails m SET m.VendorName = VendorName, m.VendorTag = VendorTag, m.MappingType = MappingType
    WHERE m.MSGNUM = msgnum AND m.FOLDERPATH = folderpath AND m.UserID = Userid;
    SELECT ROW_COUNT() AS cnt;
END //

CREATE PROCEDURE InsertMappedEmails(IN Createdon VARCHAR(30), IN UserID VARCHAR(200), IN CC VARCHAR(2000), IN `To` VARCHAR(2000),
    IN BCC VARCHAR(2000), IN subject VARCHAR(1000), IN htmlbody MEDIUMTEXT, IN `From` VARCHAR(1000), IN Maildate VARCHAR(30),
    IN Msgnum VARCHAR(50), IN TextBody TEXT, IN Mailfoldername VARCHAR(300), IN Vendorname VARCHAR(200), IN Vendortag VARCHAR(200),
    IN RecordID VARCHAR(50), IN MappingType VARCHAR(100))
BEGIN
    INSERT INTO MappedEmails (IsActive, CreatedOn, UserID, CC, TOMAIL, BCC, SUBJECT, HTMLBODY, FROMMAIL, MAILDATE, MSGNUM,
        TEXTBODY, FOLDERPATH, VendorName, VendorTag, RECORDID, MappingType)
    VALUES (1, Createdon, UserID, CC, `To`, BCC, subject, htmlbody, `From`, Maildate, Msgnum, TextBody, Mailfoldername,
        Vendorname, Vendortag, RecordID, MappingType);
END //

DELIMITER ;

-- Company balances and financial stats: a card's available limit (GetAvailLimit), and
-- the statement lines of the accounts that are not cards (GetTransactionsList), kept with the
-- companies' accounts in INSURANCE.BankTransactions.
CREATE TABLE AvailLimits (
    AccountNumber VARCHAR(50) NOT NULL PRIMARY KEY,
    AvailLimit DECIMAL(18,2) NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetAvailLimit(IN Value VARCHAR(50))
BEGIN
    SELECT a.AvailLimit AS `Limit` FROM AvailLimits a WHERE a.AccountNumber = Value;
END //

CREATE PROCEDURE GetTransactionsList(IN Value VARCHAR(50), IN InputType VARCHAR(20))
BEGIN
    SELECT t.TransDate, t.Description, t.DrCr, t.Amount
    FROM INSURANCE.BankTransactions t
    WHERE t.AccountNumber = Value
    ORDER BY t.TransDate, t.Recno;
END //

DELIMITER ;

-- AI extraction (`processtds`): the prompt, model key and source for each kind of document.
CREATE TABLE AIPrompts (
    Type VARCHAR(50) NOT NULL PRIMARY KEY,
    AiPrompt TEXT NOT NULL,
    AIKey VARCHAR(200) NOT NULL,
    AISource VARCHAR(50) NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetPrompt(IN Type VARCHAR(50))
BEGIN
    SELECT p.AiPrompt, p.AIKey, p.AISource FROM AIPrompts p WHERE p.Type = Type;
END //

DELIMITER ;

-- Job: record screen (AutoCall on the dialler's module 67): the mails sent about a record.
CREATE TABLE MailLogs (
    MsgNum INT AUTO_INCREMENT PRIMARY KEY,
    RecordID VARCHAR(50) NOT NULL,
    Sentto VARCHAR(200) NOT NULL,
    Subject VARCHAR(500) NOT NULL DEFAULT '',
    Sentdate DATETIME NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetMailLogs(IN RecordID VARCHAR(50))
BEGIN
    SELECT m.MsgNum, m.Sentto, m.Subject, m.Sentdate FROM MailLogs m WHERE m.RecordID = RecordID ORDER BY m.Sentdate DESC, m.MsgNum DESC;
END //

DELIMITER ;

-- Bank statement import (api/Login/UploadTransWithMapping): statement lines taken in, with the
-- voucher that booked them (PENDING until one did).
CREATE TABLE EmailTransaction (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Msgnum VARCHAR(100) NOT NULL DEFAULT '',
    FilteredEmail TEXT NULL,
    TransDate DATETIME NOT NULL,
    Createdon DATETIME NOT NULL,
    Amount VARCHAR(30) NOT NULL,
    Status VARCHAR(20) NOT NULL,
    TransactionOn VARCHAR(30) NOT NULL,
    CRDR VARCHAR(5) NOT NULL DEFAULT '',
    Transid VARCHAR(100) NOT NULL DEFAULT '',
    Vouchno VARCHAR(20) NOT NULL DEFAULT '',
    appid VARCHAR(50) NOT NULL DEFAULT '',
    vccodedr VARCHAR(20) NOT NULL DEFAULT '',
    vccodecr VARCHAR(20) NOT NULL DEFAULT '',
    MailboxType VARCHAR(30) NOT NULL,
    AccountCode VARCHAR(50) NOT NULL DEFAULT ''
);

DELIMITER //

CREATE PROCEDURE InsertEmailTransaction(IN Msgnum VARCHAR(100), IN FilteredEmail TEXT, IN TransDate VARCHAR(30),
    IN Createdon VARCHAR(30), IN Transamt VARCHAR(30), IN Status VARCHAR(20), IN TransactionOn VARCHAR(30),
    IN CRDR VARCHAR(5), IN Transid VARCHAR(100), IN Vouchno VARCHAR(20), IN appid VARCHAR(50), IN vccodedr VARCHAR(20),
    IN vccodecr VARCHAR(20), IN MailboxType VARCHAR(30), IN Accountcode VARCHAR(50))
BEGIN
    INSERT INTO EmailTransaction (Msgnum, FilteredEmail, TransDate, Createdon, Amount, Status, TransactionOn, CRDR,
        Transid, Vouchno, appid, vccodedr, vccodecr, MailboxType, AccountCode)
    VALUES (Msgnum, FilteredEmail, TransDate, Createdon, Transamt, Status, TransactionOn, CRDR,
        Transid, Vouchno, appid, vccodedr, vccodecr, MailboxType, Accountcode);
END //

DELIMITER ;

-- Compose and the transfer workflow: To/CC suggestions from the addresses of a mailbox's
-- mails (its inbox table named by INSURANCE's EmailList); a transferred mail's comments, its status and
-- priority, the staff each user has transferred mails to (unread ones counted), and its removal by the sender.
CREATE TABLE TransferCommentsLogs (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    TaskID VARCHAR(50) NOT NULL,
    TransferComments TEXT,
    CommentDate DATETIME NOT NULL,
    UserID VARCHAR(200) NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetAutoFillData(IN userid VARCHAR(200), IN SearchKeyWord VARCHAR(200))
BEGIN
    DECLARE inbox VARCHAR(128);
    SELECT e.InboxTable INTO inbox FROM INSURANCE.EmailList e WHERE e.userid = userid;
    SET @q = CONCAT('SELECT m.FROMMAIL AS SearchItem FROM `', inbox, '` m WHERE m.FROMMAIL LIKE ?',
        ' UNION SELECT m.TOMAIL FROM `', inbox, '` m WHERE m.TOMAIL LIKE ?',
        ' UNION SELECT m.CC FROM `', inbox, '` m WHERE m.CC LIKE ? ORDER BY 1');
    SET @word = CONCAT('%', SearchKeyWord, '%');
    PREPARE suggest FROM @q;
    EXECUTE suggest USING @word, @word, @word;
    DEALLOCATE PREPARE suggest;
END //

CREATE PROCEDURE UpdateTransferMail(IN EmailID VARCHAR(200), IN Msgnum VARCHAR(50), IN Status VARCHAR(50),
    IN Priority VARCHAR(50), IN UpdateDate VARCHAR(30), IN UserID VARCHAR(200))
BEGIN
    UPDATE TransferEmails t SET t.status = Status, t.Priority = Priority, t.UpdateBy = UserID, t.UpdateTime = UpdateDate
    WHERE CAST(t.TaskID AS CHAR) = Msgnum AND (t.RecEmail = EmailID OR t.SenderID = EmailID);
END //

CREATE PROCEDURE InsertTranferComments(IN UserID VARCHAR(200), IN Comments TEXT, IN TaskID VARCHAR(50), IN CommentDate DATETIME)
BEGIN
    INSERT INTO TransferCommentsLogs (TaskID, TransferComments, CommentDate, UserID) VALUES (TaskID, Comments, CommentDate, UserID);
END //

CREATE PROCEDURE PriorityListStafwise(IN Userid VARCHAR(200))
BEGIN
    SELECT t.RecEmail, t.Priority, SUM(t.ismailread = 0) AS cnt FROM TransferEmails t
    WHERE t.SenderID = Userid AND t.IsActive = 1 GROUP BY t.RecEmail, t.Priority ORDER BY t.RecEmail;
END //

CREATE PROCEDURE DelTransferMail(IN EmailID VARCHAR(200), IN TaskID VARCHAR(50))
BEGIN
    UPDATE TransferEmails t SET t.IsActive = 0 WHERE CAST(t.TaskID AS CHAR) = TaskID AND t.SenderID = EmailID AND t.IsActive = 1;
    SELECT IF(ROW_COUNT() > 0, 'Deleted', 'No such task of yours') AS RespMsg;
END //

DELIMITER ;

-- Job: PostDynamic's mails of a domain or address (309/2783, 354/2827, FetchEmail): the five team inboxes it
-- searches, and a vendor's mail filter rules with their AI prompt (309/2773, getmappingdata).
CREATE TABLE alex_gmail_inbox LIKE Inbox;
CREATE TABLE ben_gmail_inbox LIKE Inbox;
CREATE TABLE chris_gmail_inbox LIKE Inbox;
CREATE TABLE dana_gmail_inbox LIKE Inbox;
CREATE TABLE eve_gmail_inbox LIKE Inbox;

CREATE TABLE EmailFilterRules (
    RecNumber INT AUTO_INCREMENT PRIMARY KEY,
    company VARCHAR(100) NOT NULL, mappingtype VARCHAR(50) NULL, Type VARCHAR(50) NULL,
    FilterColumn VARCHAR(100) NULL, FilterValue VARCHAR(300) NULL
);

CREATE TABLE FilterPrompts (
    RecNumber INT AUTO_INCREMENT PRIMARY KEY,
    mappingtype VARCHAR(50) NULL, Type VARCHAR(50) NULL, AIPrompt TEXT NULL
);
