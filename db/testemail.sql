-- testemail: the vendors' mail filter rules that a vendor's screen (module 309, grid 2772) saves, as the given SQL
-- names them (testemail.dbo.EmailFilterRules).
CREATE TABLE EmailFilterRules (
    RecNumber INT AUTO_INCREMENT PRIMARY KEY,
    company VARCHAR(100) NOT NULL, mappingtype VARCHAR(50) NULL, Type VARCHAR(50) NULL,
    FilterColumn VARCHAR(100) NULL, FilterValue VARCHAR(300) NULL
);
