-- OUTBOUNDCALLS (connection string outbound): the leads that agents call.
-- Procedure parameters carry the names the C# passes; columns are always qualified by a table alias.

CREATE TABLE call_data (
    record_id INT AUTO_INCREMENT PRIMARY KEY,
    cust_name VARCHAR(200) NOT NULL DEFAULT '',
    phone1 VARCHAR(20) NOT NULL DEFAULT '',
    caller_id VARCHAR(100) NOT NULL DEFAULT '',
    status VARCHAR(50) NOT NULL DEFAULT '',
    lead_type VARCHAR(50) NULL,
    REMIND_DATE DATE NULL,
    CreationDate DATETIME NULL,
    LASTUPDATEDATE DATETIME NULL,
    assignlead VARCHAR(10) NULL,
    AssignDate DATETIME NULL,
    filesentstatus VARCHAR(20) NULL,
    -- the lead's other columns (getNumber reads them all; SearchLead, caller_name and Vehicleno)
    caller_name TEXT NULL, Manager_ID TEXT NULL, Cust_Company TEXT NULL, Phone2 TEXT NULL, Phone3 TEXT NULL,
    Email TEXT NULL, Provider TEXT NULL, AgentID TEXT NULL, License TEXT NULL, Address TEXT NULL, City TEXT NULL,
    State TEXT NULL, Pan_No TEXT NULL, UpdateDate TEXT NULL, Comments TEXT NULL, Process_By TEXT NULL,
    Monitor TEXT NULL, portaluserid TEXT NULL, email2 TEXT NULL, remind_status TEXT NULL, remind_time TEXT NULL,
    Recnumber TEXT NULL, meetingdate TEXT NULL, meeting_time TEXT NULL, meeting_assign_to TEXT NULL,
    agent_meeting_date TEXT NULL, meet_remarks_by_caller TEXT NULL, meeting_assign TEXT NULL, Longitude TEXT NULL,
    Latitude TEXT NULL, banktype TEXT NULL, compaddress TEXT NULL, currentaddress TEXT NULL, salary TEXT NULL,
    filesentdate TEXT NULL, incompletedocs TEXT NULL, apptype TEXT NULL, docsrequired TEXT NULL, pincode TEXT NULL,
    ccmail TEXT NULL, whatsapp TEXT NULL, VehicleType TEXT NULL, Manufacturer TEXT NULL, Vehicle TEXT NULL,
    Fuel TEXT NULL, Variant TEXT NULL, rto TEXT NULL, PrevEnddate TEXT NULL, Vehicleno TEXT NULL, NcbPer TEXT NULL,
    RegnDate TEXT NULL, IDV TEXT NULL, ManufYear TEXT NULL, PartyUserid TEXT NULL, PartyName TEXT NULL,
    PolicyNo TEXT NULL, Product TEXT NULL, policyperiod TEXT NULL, issuetype TEXT NULL, policytype TEXT NULL,
    Priority TEXT NULL
);

DELIMITER //

-- The agent's dialler login (from INSURANCE's staff), then the lead's number.
CREATE PROCEDURE getleaddata(IN RecordID VARCHAR(50), IN Userid VARCHAR(100))
BEGIN
    SELECT s.viciuser AS ViciUser, s.vicipass AS Vicipass, s.phonelogin AS PhoneLogin, s.phonepass AS PhonePass
    FROM INSURANCE.staff s WHERE s.userid = Userid;
    SELECT c.phone1 FROM call_data c WHERE CAST(c.record_id AS CHAR) = RecordID;
END //

DELIMITER ;

-- Job: lead search and CRM (DisplayFAQ, and the record screen's FAQ): the questions and answers by type;
-- Moduleid 0 for every module's.
CREATE TABLE Faq (
    FaqID INT AUTO_INCREMENT PRIMARY KEY,
    Moduleid INT NOT NULL DEFAULT 0,
    FaqType VARCHAR(100) NOT NULL,
    Question VARCHAR(1000) NOT NULL,
    Answer TEXT NOT NULL
);

DELIMITER //

-- The FAQ types, then the questions and answers.
CREATE PROCEDURE GetFaq(IN Moduleid INT)
BEGIN
    SELECT f.FaqType FROM Faq f WHERE Moduleid = 0 OR f.Moduleid = Moduleid GROUP BY f.FaqType ORDER BY MIN(f.FaqID);
    SELECT f.FaqID, f.FaqType, f.Question, f.Answer FROM Faq f WHERE Moduleid = 0 OR f.Moduleid = Moduleid ORDER BY f.FaqID;
END //

DELIMITER ;

-- Job: record screen (AutoCall, AutoCallv3 on the dialler's module 67): the lead a number belongs to, and the
-- leads of the record's caller by how they ended.
DELIMITER //

CREATE PROCEDURE GetLeadID(IN phone VARCHAR(20))
BEGIN
    SELECT c.cust_name, c.record_id FROM call_data c WHERE c.phone1 = phone ORDER BY c.record_id DESC LIMIT 1;
END //

-- Pending, matured and not matured leads of the caller whose lead this is.
CREATE PROCEDURE GetEnquiryData(IN RecordID VARCHAR(50))
BEGIN
    SELECT c.record_id AS RecordID, c.cust_name, c.phone1, c.status FROM call_data c
    WHERE c.caller_id = (SELECT r.caller_id FROM call_data r WHERE CAST(r.record_id AS CHAR) = RecordID)
        AND c.status NOT IN ('MATURED', 'NOT MATURED') ORDER BY c.record_id;
    SELECT c.record_id AS RecordID, c.cust_name, c.phone1, c.status FROM call_data c
    WHERE c.caller_id = (SELECT r.caller_id FROM call_data r WHERE CAST(r.record_id AS CHAR) = RecordID)
        AND c.status = 'MATURED' ORDER BY c.record_id;
    SELECT c.record_id AS RecordID, c.cust_name, c.phone1, c.status FROM call_data c
    WHERE c.caller_id = (SELECT r.caller_id FROM call_data r WHERE CAST(r.record_id AS CHAR) = RecordID)
        AND c.status = 'NOT MATURED' ORDER BY c.record_id;
END //

DELIMITER ;

-- Reminders, quotes and the lead template: a reminder or quote number (INSURANCE's
-- reminder_details) with the status of its lead, and a lead's data for a mail.
DELIMITER //

CREATE PROCEDURE CheckQuoteID(IN RecordID VARCHAR(30), IN TagType VARCHAR(20))
BEGIN
    SELECT r.remind_id, r.InputType, r.Subject, r.company, r.Leadid, IFNULL(r.status, 'OPEN') AS status, c.status AS LeadStatus
    FROM INSURANCE.reminder_details r LEFT JOIN call_data c ON CAST(c.record_id AS CHAR) = r.Leadid
    WHERE r.remind_id = RecordID AND (TagType = '' OR r.InputType = TagType);
END //

CREATE PROCEDURE LeadTemplate(IN RecordID VARCHAR(30))
BEGIN
    SELECT c.record_id AS `Lead ID`, c.cust_name AS `Name`, c.phone1 AS `Phone`, c.lead_type AS `Lead Type`, c.status AS `Status`
    FROM call_data c WHERE CAST(c.record_id AS CHAR) = RecordID;
END //

DELIMITER ;

-- Leads (PostDynamic 67/2413 SaveLeadCustomerDetails, 67/2418 UpdateLeadComments): a lead's
-- customer details, kept by mobile; a mobile that no lead has yet becomes a new lead.
CREATE TABLE LeadCustomerDetails (
    Mobile VARCHAR(20) NOT NULL PRIMARY KEY, Record_ID INT NOT NULL, Title VARCHAR(20) NULL, Name VARCHAR(200) NULL,
    Gender VARCHAR(20) NULL, Age VARCHAR(10) NULL, City VARCHAR(100) NULL, Pincode VARCHAR(10) NULL, State VARCHAR(100) NULL,
    DOB VARCHAR(20) NULL, Email VARCHAR(200) NULL, MCode VARCHAR(50) NULL, Pan_No VARCHAR(20) NULL, Aadhar VARCHAR(20) NULL,
    Nominee VARCHAR(200) NULL, NomineeRelation VARCHAR(50) NULL, PID VARCHAR(50) NULL, TID VARCHAR(50) NULL,
    DID VARCHAR(50) NULL, UID VARCHAR(50) NULL, IpAddress VARCHAR(50) NULL, LastUpdate DATETIME NULL, Moduleid VARCHAR(10) NULL
);

DELIMITER //
CREATE PROCEDURE SaveLeadCustomerDetails(IN Title VARCHAR(20), IN Name VARCHAR(200), IN Gender VARCHAR(20), IN Age VARCHAR(10),
    IN City VARCHAR(100), IN Pincode VARCHAR(10), IN State VARCHAR(100), IN DOB VARCHAR(20), IN Mobile VARCHAR(20),
    IN Email VARCHAR(200), IN MCode VARCHAR(50), IN Pan_No VARCHAR(20), IN Aadhar VARCHAR(20), IN Nominee VARCHAR(200),
    IN NomineeRelation VARCHAR(50), IN PID VARCHAR(50), IN TID VARCHAR(50), IN DID VARCHAR(50), IN UID VARCHAR(50),
    IN IpAddress VARCHAR(50), IN LastUpdate VARCHAR(30), IN Moduleid VARCHAR(10))
BEGIN
    DECLARE rid INT DEFAULT NULL;
    SELECT MIN(c.record_id) INTO rid FROM call_data c WHERE c.phone1 = Mobile;
    IF rid IS NULL THEN
        INSERT INTO call_data (cust_name, phone1, Email, City, State, Pan_No, pincode, status, lead_type, CreationDate, LASTUPDATEDATE)
        VALUES (Name, Mobile, Email, City, State, Pan_No, Pincode, 'NEW', 'NEW', LastUpdate, LastUpdate);
        SET rid = LAST_INSERT_ID();
    ELSE
        UPDATE call_data c SET c.cust_name = Name, c.Email = Email, c.City = City, c.State = State, c.Pan_No = Pan_No,
            c.pincode = Pincode, c.LASTUPDATEDATE = LastUpdate WHERE c.record_id = rid;
    END IF;
    REPLACE INTO LeadCustomerDetails (Mobile, Record_ID, Title, Name, Gender, Age, City, Pincode, State, DOB, Email, MCode, Pan_No,
        Aadhar, Nominee, NomineeRelation, PID, TID, DID, UID, IpAddress, LastUpdate, Moduleid)
    VALUES (Mobile, rid, Title, Name, Gender, Age, City, Pincode, State, DOB, Email, MCode, Pan_No,
        Aadhar, Nominee, NomineeRelation, PID, TID, DID, UID, IpAddress, LastUpdate, Moduleid);
END //

-- A comment on a lead is added to its comments, each line stamped with the time and the agent; all of them are answered.
CREATE PROCEDURE UpdateLeadcomments(IN Caller_ID VARCHAR(100), IN Record_ID VARCHAR(30), IN LastUpdate VARCHAR(30),
    IN comments TEXT, IN IpAddress VARCHAR(50), IN Moduleid VARCHAR(10))
BEGIN
    UPDATE call_data c SET c.Comments = CONCAT(IFNULL(CONCAT(c.Comments, '\n'), ''), LastUpdate, ' ', Caller_ID, ': ', comments),
        c.LASTUPDATEDATE = LastUpdate WHERE CAST(c.record_id AS CHAR) = Record_ID;
    SELECT c.Comments FROM call_data c WHERE CAST(c.record_id AS CHAR) = Record_ID;
END //
DELIMITER ;
