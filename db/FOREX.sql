-- FOREX (connection strings Forex and FOREX): the forex desk's enquiries.
-- Procedure parameters carry the names the C# passes; columns are always qualified by a table alias.

-- Forex (PostDynamic 340/2181 UpdateForexDocApproveStatus, 344 GetForexQueueReport, 340/2111
-- AssignPrepaidCard, 340/2395 and 2402 payment and KYC links): an enquiry, one row per currency wanted, with its documents' approval.
CREATE TABLE ForexEnquiry (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    Enquiryno VARCHAR(50) NOT NULL, CustomerName VARCHAR(200) NOT NULL DEFAULT '', Product VARCHAR(50) NULL,
    CurrencyWant VARCHAR(10) NULL, ForexAmount DECIMAL(18,2) NULL, ConversionAmount DECIMAL(18,4) NULL,
    INRAmount DECIMAL(18,2) NULL, createdon DATETIME NULL,
    DocStatus VARCHAR(20) NULL, Approveby VARCHAR(100) NULL, Approvedate DATETIME NULL,
    Passportno VARCHAR(20) NULL, Nationality VARCHAR(50) NULL, Purpose VARCHAR(100) NULL, CitySelected VARCHAR(100) NULL,
    Ticketno VARCHAR(50) NULL, Address1 VARCHAR(200) NULL, Landmark VARCHAR(200) NULL, State VARCHAR(100) NULL,
    Phone VARCHAR(20) NULL, TravelStartDate DATE NULL, Travelenddate DATE NULL, GSTAmount DECIMAL(18,2) NULL,
    Aadharnumber VARCHAR(20) NULL, Transfertocountry VARCHAR(100) NULL,
    FM_COM_GVN VARCHAR(30) NULL, FM_COM_GTO VARCHAR(20) NULL, FM_COM_ON VARCHAR(20) NULL, FM_COM_PER VARCHAR(30) NULL,
    FM_COM_PVG VARCHAR(10) NULL, brokerpartyname VARCHAR(200) NULL, comapplyon VARCHAR(50) NULL,
    -- the payment and KYC links (PostDynamic 340/2395 and 2402): the agent, the customer's mail, the amount and
    -- the enquiry as the KYC page's link carries it
    userid VARCHAR(100) NOT NULL DEFAULT '', EmailID VARCHAR(200) NOT NULL DEFAULT '',
    TotalAmount DECIMAL(18,2) NOT NULL DEFAULT 0, encrenq VARCHAR(200) NOT NULL DEFAULT '',
    -- the LRS return (PostDynamic 54/2263): the sale's bill, the remitter's PAN, the FEMA purpose and country codes,
    -- and the links of the LRS zip and AD form once made
    Billno VARCHAR(50) NULL, PanNum VARCHAR(20) NULL, FemaCode VARCHAR(20) NULL, nationcode VARCHAR(10) NULL,
    lrslink VARCHAR(500) NULL, Adformlink VARCHAR(500) NULL,
    -- a save of the enquiry (module 340) and the reports of paid enquiries (343)
    DeliveryCharges DECIMAL(18,2) NULL, Vendororderstatus VARCHAR(20) NULL, PayStatus VARCHAR(20) NULL
);

DELIMITER //
-- An enquiry's documents approved: its approval is answered, or no row for an unknown enquiry.
CREATE PROCEDURE UpdateForexDocStatus(IN Enquiryno VARCHAR(50), IN Approveby VARCHAR(100), IN ApproveDate VARCHAR(30),
    IN DocStatus VARCHAR(20))
BEGIN
    UPDATE ForexEnquiry e SET e.DocStatus = DocStatus, e.Approveby = Approveby, e.Approvedate = ApproveDate
    WHERE e.Enquiryno = Enquiryno;
    SELECT e.Approveby, e.Approvedate, e.DocStatus FROM ForexEnquiry e WHERE e.Enquiryno = Enquiryno LIMIT 1;
END //

-- The queue: enquiries whose documents wait for approval, then the table's field (the button's first field).
CREATE PROCEDURE GetForexQueueReport(IN Moduleid VARCHAR(20), IN buttonID VARCHAR(20))
BEGIN
    SELECT e.Enquiryno, e.CustomerName, e.Product, e.CurrencyWant, e.ForexAmount, e.INRAmount, e.createdon,
        IFNULL(e.DocStatus, 'PENDING') AS DocStatus
    FROM ForexEnquiry e WHERE IFNULL(e.DocStatus, '') <> 'APPROVED' ORDER BY e.createdon, e.RecID;
    SELECT bf.FieldID FROM CommonDB_For_UI.ButtonFields bf
    WHERE CAST(bf.ModuleID AS CHAR) = Moduleid AND CAST(bf.buttonID AS CHAR) = buttonID ORDER BY bf.RecID LIMIT 1;
END //
DELIMITER ;

-- Forex bills (PostDynamic 340/2083 CreateForexSaleEntry, 340/2232 CreateForexPurchaseEntry): an
-- enquiry's documents, and the vendors its currency is bought from.
CREATE TABLE ForexEnquiryDocs (
    RecID INT AUTO_INCREMENT PRIMARY KEY, Enquiryno VARCHAR(50) NOT NULL, DOCUMENTNAME VARCHAR(200) NOT NULL
);

CREATE TABLE ForexVendorEntries (
    RecID INT AUTO_INCREMENT PRIMARY KEY, Enquiryno VARCHAR(50) NOT NULL, Vendorcode VARCHAR(20) NOT NULL,
    CurrencyRec VARCHAR(10) NOT NULL, VendorForexQty DECIMAL(18,2) NOT NULL, PurchaseAmount DECIMAL(18,4) NOT NULL
);

DELIMITER //
-- An enquiry: its rows (one per currency), its documents, their approval, its vendors' entries.
CREATE PROCEDURE GetEnquiryData(IN Enquiryno VARCHAR(50))
BEGIN
    SELECT e.* FROM ForexEnquiry e WHERE e.Enquiryno = Enquiryno ORDER BY e.RecID;
    SELECT d.DOCUMENTNAME FROM ForexEnquiryDocs d WHERE d.Enquiryno = Enquiryno ORDER BY d.RecID;
    SELECT e.Approveby, e.Approvedate, e.DocStatus FROM ForexEnquiry e WHERE e.Enquiryno = Enquiryno LIMIT 1;
    SELECT COUNT(*) AS Currencies, SUM(e.INRAmount) AS INRAmount FROM ForexEnquiry e WHERE e.Enquiryno = Enquiryno;
    SELECT v.Vendorcode, v.CurrencyRec, v.VendorForexQty, v.PurchaseAmount FROM ForexVendorEntries v
    WHERE v.Enquiryno = Enquiryno ORDER BY v.RecID;
END //
DELIMITER ;


-- Job: PostDynamic's SIM card and currency views (309/2807 GetSimCarddata, 309/2809 GetCurrencydata): a
-- company's SIM card plans and a vendor's currency rates.
CREATE TABLE SimCardData (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    Company VARCHAR(50) NOT NULL, CountryName VARCHAR(100) NULL, PlanAmount DECIMAL(18,2) NULL, Planname VARCHAR(200) NULL,
    PlanDescription VARCHAR(500) NULL, Currency VARCHAR(10) NULL
);

CREATE TABLE CurrencyList (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    VendorCode VARCHAR(50) NOT NULL, Vendor VARCHAR(200) NULL, Currencyname VARCHAR(100) NULL, CurrencyCode VARCHAR(10) NULL,
    Price DECIMAL(18,4) NULL, LastUpdate DATETIME NULL, DisplayOrder INT NULL
);

-- LRS return (PostDynamic 54/2263, GetUSDRates): each currency's INR value by day; a currency's USD rate is
-- its value over USD's on the same day.
CREATE TABLE ForexCurrencyHistory (
    RecID INT AUTO_INCREMENT PRIMARY KEY, CurrCode VARCHAR(10) NOT NULL, CurrDate DATE NOT NULL, CurrAmount DECIMAL(18,4) NOT NULL
);

-- Saving a forex enquiry (module 340): the vendors its currencies are bought from, saved as the screen's
-- add-more rows; each one logged as assigned once the enquiry's vendor order is in process.
CREATE TABLE ForexEnquiryVendor (
    RecID INT AUTO_INCREMENT PRIMARY KEY, Enquiryno VARCHAR(50) NOT NULL, VendorCode VARCHAR(20) NULL,
    CurrencyRec VARCHAR(10) NULL, VendorForexQty VARCHAR(30) NULL, StaffID VARCHAR(100) NULL, CurrRecvStatus VARCHAR(10) NULL,
    DelvStaffID VARCHAR(100) NULL, DeliveryStatus VARCHAR(10) NULL, DeliveryOTP VARCHAR(10) NULL
);
