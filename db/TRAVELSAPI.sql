-- TRAVELSAPI (connection string TravelsAPI): the travel API's data.

-- Job: PostDynamic's fixed departures view (GetFixedDeparture): the group departures a vendor sells.
CREATE TABLE FixedDepartures (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    VendorSource VARCHAR(50) NOT NULL,
    Sector VARCHAR(100) NOT NULL,
    DepartureDate DATE NULL,
    Seats INT NOT NULL DEFAULT 0,
    Fare DECIMAL(18,2) NOT NULL DEFAULT 0
);
