-- FENLELIX (named in the given SQL as FENLELIX.dbo.<table>): reconciliation of tickets, bank entries and
-- agent payments, counted by the home dashboard (GetDashBoard).

CREATE TABLE Reconcile_Data (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Ticket_Type VARCHAR(20) NOT NULL DEFAULT '',
    Transaction_date DATE NOT NULL,
    STATUS VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE reconcile_data_bank (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    bank_date DATE NOT NULL,
    status VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE Agent_Payment_Request (
    Recnumber INT AUTO_INCREMENT PRIMARY KEY,
    Deposit_date DATE NOT NULL,
    status VARCHAR(20) NOT NULL DEFAULT ''
);
