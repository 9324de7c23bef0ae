-- TRAVELSAPI (connection string TravelsAPI): the travel API's enquiries and the fare mark-ups set on them
-- (corporate booking). Procedure parameters carry the names the C# passes; columns are always
-- qualified by a table alias.

CREATE TABLE Enquiries (
    Enquiryno VARCHAR(30) NOT NULL PRIMARY KEY,
    Userid VARCHAR(100) NOT NULL,
    Product VARCHAR(50) NOT NULL DEFAULT '',
    Origin VARCHAR(50) NOT NULL DEFAULT '',
    Destination VARCHAR(50) NOT NULL DEFAULT '',
    TravelDate DATE NULL,
    Fare DECIMAL(18,2) NOT NULL DEFAULT 0,
    CreationTime DATETIME NOT NULL
);

-- One mark-up per enquiry and airline.
CREATE TABLE DynamicFare (
    Enquiryno VARCHAR(30) NOT NULL,
    AirCode VARCHAR(10) NOT NULL,
    Userid VARCHAR(100) NOT NULL,
    Amount DECIMAL(18,2) NOT NULL,
    CalcType VARCHAR(20) NOT NULL DEFAULT '',
    AddIn VARCHAR(20) NOT NULL DEFAULT '',
    Createdon DATETIME NOT NULL,
    PRIMARY KEY (Enquiryno, AirCode)
);

DELIMITER //

-- The user's enquiries made between t1 and t2, or the one named, then their mark-ups.
CREATE PROCEDURE GetEnquiryList(IN userid VARCHAR(100), IN Enquiryno VARCHAR(30), IN t1 VARCHAR(30), IN t2 VARCHAR(30))
BEGIN
    SELECT e.Enquiryno, e.Product, e.Origin, e.Destination, e.TravelDate, e.Fare, e.CreationTime FROM Enquiries e
    WHERE e.Userid = userid AND (IF(IFNULL(Enquiryno, '') = '', e.CreationTime BETWEEN t1 AND t2, e.Enquiryno = Enquiryno))
    ORDER BY e.CreationTime;
    SELECT d.Enquiryno, d.AirCode, d.Amount, d.CalcType, d.AddIn, d.Createdon FROM DynamicFare d
    JOIN Enquiries e ON e.Enquiryno = d.Enquiryno
    WHERE e.Userid = userid AND (IF(IFNULL(Enquiryno, '') = '', e.CreationTime BETWEEN t1 AND t2, e.Enquiryno = Enquiryno))
    ORDER BY d.Enquiryno, d.AirCode;
END //

CREATE PROCEDURE UpdateDynamicFare(IN Enquiryno VARCHAR(30), IN Userid VARCHAR(100), IN Amount DECIMAL(18,2), IN Createdon VARCHAR(30),
    IN CalcType VARCHAR(20), IN AddIn VARCHAR(20), IN AirCode VARCHAR(10))
BEGIN
    REPLACE INTO DynamicFare (Enquiryno, AirCode, Userid, Amount, CalcType, AddIn, Createdon)
    VALUES (Enquiryno, AirCode, Userid, Amount, CalcType, AddIn, Createdon);
END //

DELIMITER ;

-- Job: PostDynamic's fixed departures view (GetFixedDeparture): the group departures a vendor sells.
CREATE TABLE FixedDepartures (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    VendorSource VARCHAR(50) NOT NULL,
    Sector VARCHAR(100) NOT NULL,
    DepartureDate DATE NULL,
    Seats INT NOT NULL DEFAULT 0,
    Fare DECIMAL(18,2) NOT NULL DEFAULT 0
);

-- Job: lead search (SearchLead, SearchLead2) on the travel API's bookings (module 301): a booking by its enquiry
-- number or airline PNR, with its add-ons, fare and passengers.
CREATE TABLE BookingDetails (
    EnquiryNo VARCHAR(30) NOT NULL PRIMARY KEY,
    airlinepnr VARCHAR(20) NULL,
    BookingDate DATETIME NOT NULL
);

CREATE TABLE BookingDetailsAddons (
    EnquiryNo VARCHAR(30) NOT NULL, Addon VARCHAR(100) NULL
);

CREATE TABLE BookingDetailsFare (
    EnquiryNo VARCHAR(30) NOT NULL, TotalFare DECIMAL(18,2) NOT NULL DEFAULT 0
);

CREATE TABLE BookingDetailsPax (
    EnquiryNo VARCHAR(30) NOT NULL, PaxName VARCHAR(200) NULL
);
