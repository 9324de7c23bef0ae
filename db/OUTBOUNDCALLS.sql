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
    filesentstatus VARCHAR(20) NULL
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
