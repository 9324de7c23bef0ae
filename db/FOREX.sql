-- The forex desk's database (connection strings Forex and FOREX).

-- Issue 16, payment and KYC links (PostDynamic 340/2395 and 2402): a forex sale's enquiry with its customer,
-- product and amount; encrenq is the enquiry as the KYC page's link carries it.
CREATE TABLE ForexSaleEntry (
    Enquiryno VARCHAR(50) NOT NULL PRIMARY KEY,
    userid VARCHAR(100) NOT NULL DEFAULT '',
    Customername VARCHAR(200) NOT NULL DEFAULT '',
    EmailID VARCHAR(200) NOT NULL DEFAULT '',
    Phone VARCHAR(20) NOT NULL DEFAULT '',
    Product VARCHAR(100) NOT NULL DEFAULT '',
    currencywant VARCHAR(10) NOT NULL DEFAULT '',
    TotalAmount DECIMAL(18, 2) NOT NULL DEFAULT 0,
    encrenq VARCHAR(200) NOT NULL DEFAULT ''
);

DELIMITER //

CREATE PROCEDURE GetEnquiryData(IN Enquiryno VARCHAR(50))
BEGIN
    SELECT f.Enquiryno, f.userid, f.Customername, f.EmailID, f.Phone, f.Product, f.currencywant, f.TotalAmount, f.encrenq
    FROM ForexSaleEntry f WHERE f.Enquiryno = Enquiryno;
END //

DELIMITER ;
