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
