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

-- TDS return workbook (CreateTDSSheet): Get_Data_TDSSheet answers the payer (the company's TDS
-- details), the column headers of the payee, challan, payment and salary-detail sheets, then the
-- company's deductees, challans and payments of the return type asked for (SALARY for 24Q, else 26Q).
CREATE TABLE TDSCompany (
    Company VARCHAR(100) NOT NULL PRIMARY KEY,
    TAN VARCHAR(10), pan VARCHAR(10), branch VARCHAR(100), gstnumber VARCHAR(15), street VARCHAR(200),
    area VARCHAR(100), city VARCHAR(100), state VARCHAR(50), pincode VARCHAR(6), email VARCHAR(100),
    mobile VARCHAR(15), TDSPersonName VARCHAR(100)
);

CREATE TABLE TDSSheetColumns (
    Sheet VARCHAR(20) NOT NULL,
    Seq INT NOT NULL,
    Colname VARCHAR(100) NOT NULL,
    PRIMARY KEY (Sheet, Seq)
);

CREATE TABLE TDSDeductee (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Company VARCHAR(100) NOT NULL, Type VARCHAR(20) NOT NULL,
    PAN VARCHAR(10), Name VARCHAR(100), Category VARCHAR(20)
);

CREATE TABLE TDSChallan (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Company VARCHAR(100) NOT NULL, Type VARCHAR(20) NOT NULL,
    ChallanNo VARCHAR(10), BSRCode VARCHAR(10), DepositDate DATE, TDS DECIMAL(18,2)
);

CREATE TABLE TDSPayment (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Company VARCHAR(100) NOT NULL, Type VARCHAR(20) NOT NULL,
    ChallanNo VARCHAR(10), PAN VARCHAR(10), Section VARCHAR(10), Amount DECIMAL(18,2), TDS DECIMAL(18,2), PaidOn DATE
);

DELIMITER //

CREATE PROCEDURE Get_Data_TDSSheet(IN Type VARCHAR(20), IN Company VARCHAR(100))
BEGIN
    SELECT c.Company, c.TAN, c.pan, c.branch, c.gstnumber, c.street, c.area, c.city, c.state, c.pincode, c.email,
        c.mobile, c.TDSPersonName
    FROM TDSCompany c WHERE c.Company = Company;
    SELECT h.Colname FROM TDSSheetColumns h WHERE h.Sheet = 'payee' ORDER BY h.Seq;
    SELECT h.Colname FROM TDSSheetColumns h WHERE h.Sheet = 'challan' ORDER BY h.Seq;
    SELECT h.Colname FROM TDSSheetColumns h WHERE h.Sheet = 'payment' ORDER BY h.Seq;
    SELECT h.Colname FROM TDSSheetColumns h WHERE h.Sheet = 'salary_detail' ORDER BY h.Seq;
    SELECT ROW_NUMBER() OVER (ORDER BY d.Recnumber) AS SNo, d.PAN, d.Name, d.Category
    FROM TDSDeductee d WHERE d.Company = Company AND d.Type = Type;
    SELECT ROW_NUMBER() OVER (ORDER BY ch.Recnumber) AS SNo, ch.ChallanNo, ch.BSRCode, ch.DepositDate, ch.TDS
    FROM TDSChallan ch WHERE ch.Company = Company AND ch.Type = Type;
    SELECT ROW_NUMBER() OVER (ORDER BY p.Recnumber) AS SNo, p.ChallanNo, p.PAN, p.Section, p.Amount, p.TDS, p.PaidOn
    FROM TDSPayment p WHERE p.Company = Company AND p.Type = Type;
END //

DELIMITER ;

-- TDS challan extraction (`processtds`): Updatechallandata keeps the details the AI read from a challan.
CREATE TABLE TDSChallanData (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Enquiryno VARCHAR(50), Sectioncode VARCHAR(50), tax INT, surcharge INT, cess INT, Highedu VARCHAR(10), interest INT,
    penalty INT, FeeAmount INT, totalamount INT, total_in_words VARCHAR(300), bsrcode VARCHAR(20), taxdepdate DATE,
    challanno VARCHAR(20), MajorHead VARCHAR(100), Minorhead VARCHAR(100), Createdon DATETIME, Createdby VARCHAR(100),
    Company VARCHAR(200), Dbname VARCHAR(100), BankName VARCHAR(200), Bankrefno VARCHAR(50), tan VARCHAR(10),
    payer_name VARCHAR(200), assessment_year VARCHAR(20), financial_year VARCHAR(20), nature_of_payment VARCHAR(50),
    amount_in_rupees INT, amount_in_words VARCHAR(300), cin VARCHAR(50), mode_of_payment VARCHAR(50), tender_date VARCHAR(30)
);

-- AI URL import (`api/Login/saveurls`): the document URLs and what the AI read about each.
CREATE TABLE URLDATA (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    EnquiryNo VARCHAR(100), url VARCHAR(700), company_name VARCHAR(200), product_name VARCHAR(200),
    product_type VARCHAR(100), file_type VARCHAR(50), languagedoc VARCHAR(50), document_version_or_date VARCHAR(100),
    base_document_type VARCHAR(100), official_document_title VARCHAR(300), form_no VARCHAR(100), page_count VARCHAR(10),
    upload_year VARCHAR(10), upload_month VARCHAR(20), url_status VARCHAR(50), key_entities TEXT, tags TEXT,
    readability_score VARCHAR(10), related_docs TEXT, section_headers_sample TEXT, file_name VARCHAR(300),
    status VARCHAR(50), error TEXT
);

DELIMITER //

CREATE PROCEDURE Updatechallandata(IN Enquiryno VARCHAR(50), IN Sectioncode VARCHAR(50), IN tax INT, IN surcharge INT,
    IN cess INT, IN Highedu VARCHAR(10), IN interest INT, IN penalty INT, IN FeeAmount INT, IN totalamount INT,
    IN total_in_words VARCHAR(300), IN bsrcode VARCHAR(20), IN taxdepdate DATE, IN challanno VARCHAR(20),
    IN MajorHead VARCHAR(100), IN Minorhead VARCHAR(100), IN Createdon DATETIME, IN Createdby VARCHAR(100),
    IN Company VARCHAR(200), IN Dbname VARCHAR(100), IN BankName VARCHAR(200), IN Bankrefno VARCHAR(50), IN tan VARCHAR(10),
    IN payer_name VARCHAR(200), IN assessment_year VARCHAR(20), IN financial_year VARCHAR(20), IN nature_of_payment VARCHAR(50),
    IN amount_in_rupees INT, IN amount_in_words VARCHAR(300), IN cin VARCHAR(50), IN mode_of_payment VARCHAR(50),
    IN tender_date VARCHAR(30))
BEGIN
    INSERT INTO TDSChallanData VALUES (NULL, Enquiryno, Sectioncode, tax, surcharge, cess, Highedu, interest, penalty, FeeAmount,
        totalamount, total_in_words, bsrcode, taxdepdate, challanno, MajorHead, Minorhead, Createdon, Createdby, Company, Dbname,
        BankName, Bankrefno, tan, payer_name, assessment_year, financial_year, nature_of_payment, amount_in_rupees,
        amount_in_words, cin, mode_of_payment, tender_date);
END //

DELIMITER ;
