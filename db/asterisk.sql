-- asterisk (connection string ViciDialer, read with MySql.Data through MySqlFunc): ViciDial's own tables,
-- the calls being put through (vicidial_auto_calls) and the dialler's leads (vicidial_list), with the columns
-- that the code's SQL names (getNumber, GetLastTenCalls).

CREATE TABLE vicidial_list (
    lead_id INT AUTO_INCREMENT PRIMARY KEY,
    user VARCHAR(20) NOT NULL DEFAULT '',
    vendor_lead_code VARCHAR(20) NOT NULL DEFAULT '',
    source_id VARCHAR(50) NOT NULL DEFAULT ''
);

CREATE TABLE vicidial_auto_calls (
    auto_call_id INT AUTO_INCREMENT PRIMARY KEY,
    lead_id INT NOT NULL,
    status VARCHAR(10) NOT NULL DEFAULT '',
    phone_number VARCHAR(18) NOT NULL DEFAULT ''
);
