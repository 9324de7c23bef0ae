-- FOREX (named in the given SQL as FOREX.dbo.<table>): the forex desk's data.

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
