-- InsurancePortal (connection string Quote): the motor insurance quote portal: vehicles and quotes.
-- Procedure parameters carry the names the C# passes; columns are always qualified by a table alias.

-- Motor insurance (PostDynamic 357/2535): the vehicle details that the insurer's portal gave an
-- enquiry's vehicle.
CREATE TABLE VehicleInfo (
    Enquiryno VARCHAR(50) NOT NULL PRIMARY KEY,
    Vehicleno VARCHAR(20) NOT NULL DEFAULT '',
    Make VARCHAR(100) NOT NULL DEFAULT '',
    Model VARCHAR(100) NOT NULL DEFAULT '',
    FuelType VARCHAR(20) NOT NULL DEFAULT '',
    RegistrationDate DATE NULL
);

DELIMITER //

CREATE PROCEDURE getvehicleinfo(IN Enquiryno VARCHAR(50))
BEGIN
    SELECT v.Enquiryno, v.Vehicleno, v.Make, v.Model, v.FuelType, v.RegistrationDate FROM VehicleInfo v WHERE v.Enquiryno = Enquiryno;
END //

DELIMITER ;

-- Motor quotes (PostDynamic 356/2511 SaveMotorQuotes): a quote's premium breakup, one row per
-- save, its columns named by the button's fields (ButtonFields.Colname).
CREATE TABLE QuoteBreakupDetails (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    QuoteNo VARCHAR(50) NULL, Insurer VARCHAR(200) NULL, PlanName VARCHAR(200) NULL, IDV VARCHAR(30) NULL,
    ODPremium VARCHAR(30) NULL, TPPremium VARCHAR(30) NULL, NetPremium VARCHAR(30) NULL, GST VARCHAR(30) NULL,
    TotalPremium VARCHAR(30) NULL
);
