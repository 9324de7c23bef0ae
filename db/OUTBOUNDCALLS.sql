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

-- Reminders, quotes and the lead template (issue 15): a reminder or quote number (INSURANCE's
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
