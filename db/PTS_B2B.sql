-- PTS_B2B (connection strings TravelsMAIN, Travels, B2B): the travel back office's data.
-- Procedure parameters carry the names the C# passes; columns are always qualified by a table alias.

-- GST e-invoicing (Listgsteinvbills, Generategsteinvbills): the MIS invoices and credit notes of a
-- period, the parties on file, and the IRNs registered. GetDataForGstEinvoice answers the period's
-- invoices not yet e-invoiced, its credit notes, and the parties; InsertEinvoiceData keeps an IRN.
CREATE TABLE MISInvoice (
    INVNO VARCHAR(30) NOT NULL PRIMARY KEY,
    INVDATE DATE NOT NULL,
    TK_CUS_COD VARCHAR(30) NOT NULL,
    GSTno VARCHAR(15) NOT NULL DEFAULT '',
    GSTON DECIMAL(18,2) NOT NULL DEFAULT 0,
    GST DECIMAL(18,2) NOT NULL DEFAULT 0
);

CREATE TABLE MISCreditNote (
    CRNO VARCHAR(30) NOT NULL PRIMARY KEY,
    CRDATE DATE NOT NULL,
    INVNO VARCHAR(30) NOT NULL,
    TK_CUS_COD VARCHAR(30) NOT NULL,
    GSTno VARCHAR(15) NOT NULL DEFAULT '',
    GSTON DECIMAL(18,2) NOT NULL DEFAULT 0,
    GST DECIMAL(18,2) NOT NULL DEFAULT 0
);

CREATE TABLE PartyGST (
    AldevexCode VARCHAR(30) NOT NULL PRIMARY KEY,
    GstNumber VARCHAR(15) NOT NULL,
    LegalName VARCHAR(200) NOT NULL,
    TradeName VARCHAR(200) NOT NULL DEFAULT '',
    Add1 VARCHAR(200) NOT NULL DEFAULT '',
    Add2 VARCHAR(200) NOT NULL DEFAULT '',
    Location VARCHAR(100) NOT NULL DEFAULT '',
    cddesc VARCHAR(100) NOT NULL DEFAULT '',
    pincode VARCHAR(6) NOT NULL DEFAULT ''
);

CREATE TABLE EinvoiceData (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Billno VARCHAR(30), IRNnumber VARCHAR(100), Status VARCHAR(10), QrCode TEXT, createdon DATETIME,
    Ackno VARCHAR(30), AckDate DATETIME, invdata MEDIUMTEXT, respstatus VARCHAR(10), Company VARCHAR(100),
    createdby VARCHAR(100), Enqno VARCHAR(30)
);

DELIMITER //

CREATE PROCEDURE GetDataForGstEinvoice(IN Periodfrom VARCHAR(30), IN Periodto VARCHAR(30))
BEGIN
    SELECT i.INVNO, i.INVDATE, i.TK_CUS_COD, i.GSTno, i.GSTON, i.GST
    FROM MISInvoice i
    WHERE i.INVDATE BETWEEN Periodfrom AND Periodto
      AND NOT EXISTS (SELECT 1 FROM EinvoiceData e WHERE e.Billno = i.INVNO AND e.Status = 'ACT')
    ORDER BY i.INVDATE, i.INVNO;
    SELECT c.CRNO, c.CRDATE, c.INVNO, c.TK_CUS_COD, c.GSTno, c.GSTON, c.GST
    FROM MISCreditNote c WHERE c.CRDATE BETWEEN Periodfrom AND Periodto ORDER BY c.CRDATE, c.CRNO;
    SELECT p.AldevexCode, p.GstNumber, p.LegalName, p.TradeName, p.Add1, p.Add2, p.Location, p.cddesc, p.pincode
    FROM PartyGST p;
END //

CREATE PROCEDURE InsertEinvoiceData(IN Billno VARCHAR(30), IN IRNnumber VARCHAR(100), IN Status VARCHAR(10), IN QrCode TEXT,
    IN createdon DATETIME, IN Ackno VARCHAR(30), IN AckDate DATETIME, IN invdata MEDIUMTEXT, IN respstatus VARCHAR(10),
    IN Company VARCHAR(100), IN createdby VARCHAR(100), IN Enqno VARCHAR(30))
BEGIN
    INSERT INTO EinvoiceData (Billno, IRNnumber, Status, QrCode, createdon, Ackno, AckDate, invdata, respstatus, Company, createdby, Enqno)
    VALUES (Billno, IRNnumber, Status, QrCode, createdon, Ackno, AckDate, invdata, respstatus, Company, createdby, Enqno);
END //

DELIMITER ;
