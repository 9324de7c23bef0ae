-- PINKIAIRSERVICES: the forex desk's ledger company.

-- Job: PostDynamic's forex stock view (340/2310, GetStock): currency purchases and sales (FT_PUR_SOL P or S),
-- whose net per currency is the stock.
CREATE TABLE FLM_TRAN (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    FT_CURENCY VARCHAR(10) NOT NULL,
    FT_PUR_SOL VARCHAR(2) NOT NULL,
    FT_AMOUNT DECIMAL(18,2) NOT NULL DEFAULT 0,
    FT_DATE DATE NULL
);
