-- InsurancePortal (connection string Quote): the insurance portal's motor quotes.
-- Procedure parameters carry the names the C# passes; columns are always qualified by a table alias.

-- Issue 12, motor quotes (PostDynamic 356/2511 SaveMotorQuotes): a quote's premium breakup, one row per
-- save, its columns named by the button's fields (ButtonFields.Colname).
CREATE TABLE QuoteBreakupDetails (
    RecID INT AUTO_INCREMENT PRIMARY KEY,
    QuoteNo VARCHAR(50) NULL, Insurer VARCHAR(200) NULL, PlanName VARCHAR(200) NULL, IDV VARCHAR(30) NULL,
    ODPremium VARCHAR(30) NULL, TPPremium VARCHAR(30) NULL, NetPremium VARCHAR(30) NULL, GST VARCHAR(30) NULL,
    TotalPremium VARCHAR(30) NULL
);
