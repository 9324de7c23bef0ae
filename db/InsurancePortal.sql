-- The motor insurance quote portal's database (connection string Quote).

-- Issue 16, motor insurance (PostDynamic 357/2535): the vehicle details that the insurer's portal gave an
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
