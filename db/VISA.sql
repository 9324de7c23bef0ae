-- VISA: the visa desk's data.

-- Job: PostDynamic's visa view (GetVisa): the visa types a vendor offers.
CREATE TABLE VisaTypes (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    vendorcode VARCHAR(50) NOT NULL,
    Country VARCHAR(100) NOT NULL,
    VisaType VARCHAR(100) NOT NULL,
    Fee DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValidityDays INT NOT NULL DEFAULT 0
);
