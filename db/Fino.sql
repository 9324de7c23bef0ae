-- Fino Payments Bank's payouts (connection string Fino). Fino balance and payments (PostDynamic 338
-- and 339): the client's API credentials and URLs (secrets kept with ENCRYPTBYPASSPHRASE), and each payout
-- with its OTP and the bank's answer (customer and beneficiary details kept the same way).
CREATE TABLE Credentials (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    type VARCHAR(20) NOT NULL,
    TransOTPURL VARCHAR(500) NOT NULL DEFAULT '',
    NeftURL VARCHAR(500) NOT NULL DEFAULT '',
    FetchbalURL VARCHAR(500) NOT NULL DEFAULT '',
    TokenURL VARCHAR(500) NOT NULL DEFAULT '',
    clientid VARBINARY(512) NULL,
    password VARBINARY(512) NULL,
    username VARBINARY(512) NULL,
    AuthClientID VARBINARY(512) NULL,
    AuthKey VARBINARY(512) NULL,
    ReqEncKey VARBINARY(512) NULL,
    HeaderEncKey VARBINARY(512) NULL
);

CREATE TABLE Transactions (
    ClientUniqueID VARCHAR(100) NOT NULL PRIMARY KEY,
    CustomerMobileNo VARBINARY(512) NULL,
    CustomerName VARBINARY(512) NULL,
    BeneIFSCCode VARBINARY(512) NULL,
    BeneAccountNo VARBINARY(512) NULL,
    BeneName VARBINARY(512) NULL,
    Amount VARCHAR(50) NULL,
    OtpRefrenceId VARBINARY(512) NULL,
    OtpPin VARBINARY(512) NULL,
    MerchantMobileNo VARBINARY(512) NULL,
    Remarks VARBINARY(1024) NULL,
    Createdon DATETIME NULL,
    UserID VARCHAR(100) NULL,
    TransType VARBINARY(512) NULL,
    ActCode VARCHAR(10) NULL,
    Txnid VARBINARY(512) NULL,
    RequestedAmount VARCHAR(50) NULL,
    Charges VARCHAR(50) NULL,
    TotalAmount VARCHAR(50) NULL,
    Benefnamepost VARBINARY(512) NULL,
    Rfu1 VARBINARY(512) NULL,
    Rfu2 VARBINARY(512) NULL,
    Rfu3 VARBINARY(512) NULL,
    TransDate DATETIME NULL,
    TransMode VARBINARY(512) NULL
);
