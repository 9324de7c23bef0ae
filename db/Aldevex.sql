-- Aldevex: the shape of a company's accounting (ledger) databases. Each company keeps a master
-- database named by its AldevexName (PARTY and VENDOR, with one opening-balance column per
-- financial year: CS_OB_<year>, VN_OB_<year>) and one database per financial year named
-- AldevexName + the year the year starts in (GLMST, Voucher and PARTY). A company's ledger
-- databases are made from these tables (CREATE TABLE ... LIKE Aldevex.<table>), with the year
-- columns it keeps added to PARTY and VENDOR.
-- Columns are the ones the company balance, financial stats and party/vendor ledger jobs read.

-- Ledger heads: a head's code is GL_MAIN + GL_SUBHEAD + GL_MINOR (1 + 2 + 3 characters).
CREATE TABLE GLMST (
    GL_MAIN VARCHAR(1) NOT NULL,
    GL_SUBHEAD VARCHAR(2) NOT NULL DEFAULT '',
    GL_MINOR VARCHAR(3) NOT NULL DEFAULT '',
    GL_DESCRIP VARCHAR(200) NOT NULL DEFAULT '',
    GL_OB_BAL DECIMAL(18,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (GL_MAIN, GL_SUBHEAD, GL_MINOR)
);

-- Voucher lines: VC_CODE is the ledger head, VC_SUB_LED the party or vendor code under the
-- party (162010) and vendor (250010) heads; amounts are signed (debit +, credit -).
CREATE TABLE Voucher (
    VC_RECNO INT AUTO_INCREMENT PRIMARY KEY,
    VC_TYPE VARCHAR(10) NOT NULL,
    VC_VOUCHNO VARCHAR(50) NOT NULL,
    VC_VOUCHDT DATE NOT NULL,
    VC_CODE VARCHAR(6) NOT NULL,
    VC_SUB_LED VARCHAR(100) NOT NULL DEFAULT '',
    VC_DESCRIP VARCHAR(500) NOT NULL DEFAULT '',
    VC_DR_CR VARCHAR(2) NOT NULL DEFAULT '',
    VC_AMOUNT DECIMAL(18,2) NOT NULL DEFAULT 0,
    VC_PAY_TO VARCHAR(200) NOT NULL DEFAULT '',
    del_ind BOOLEAN NULL,
    VC_BLIV_NO VARCHAR(50) NOT NULL DEFAULT '',
    VC_BLIV_DT DATE NULL,
    VC_CHEQ_NO VARCHAR(50) NOT NULL DEFAULT '',
    VC_CHEQ_DT DATE NULL,
    VC_SRNO VARCHAR(5) NOT NULL DEFAULT '',
    VC_USER VARCHAR(20) NOT NULL DEFAULT '',
    VC_ROE DECIMAL(18,4) NOT NULL DEFAULT 0,
    VC_SYS_DAT DATETIME NULL,
    VC_CC VARCHAR(20) NOT NULL DEFAULT '',
    VC_CUR_COD VARCHAR(10) NOT NULL DEFAULT '',
    VC_F_AMT DECIMAL(18,2) NOT NULL DEFAULT 0,
    VC_BRN_ID VARCHAR(10) NOT NULL DEFAULT ''
);

-- Parties (customers), grouped by territory.
CREATE TABLE PARTY (
    CODE VARCHAR(20) NOT NULL PRIMARY KEY,
    NAME VARCHAR(200) NOT NULL DEFAULT '',
    CS_TERITOR VARCHAR(50) NULL
);

-- Vendors, grouped by VN_GRP_CD.
CREATE TABLE VENDOR (
    VN_VEN_COD VARCHAR(20) NOT NULL PRIMARY KEY,
    VN_COMPANY VARCHAR(200) NOT NULL DEFAULT '',
    VN_GRP_CD VARCHAR(50) NULL,
    VN_STATUS VARCHAR(2) NULL,
    VN_CHQ_NAM VARCHAR(200) NULL
);

-- Bank statement import (api/Login/UploadTransWithMapping): a year's voucher counters, the last
-- number given per voucher type (PAR_TYPE 'FA', Par_ID the type: BPV, BRV ...).
CREATE TABLE hpparam (
    PAR_TYPE VARCHAR(5) NOT NULL,
    Par_ID VARCHAR(10) NOT NULL,
    PAR_RM_TOT DECIMAL(18,0) NOT NULL DEFAULT 0,
    par_passwd VARCHAR(10) NULL,
    par_dr_cr VARCHAR(5) NULL,
    par_bak_no VARCHAR(5) NULL,
    PAR_NAME VARCHAR(100) NULL,
    PRIMARY KEY (PAR_TYPE, Par_ID)
);

-- Job: PostDynamic's ticket lists (350/2346, 350/2349): a company's tickets (sampledb.dbo.ticket).
CREATE TABLE ticket (
    tk_bliv_no VARCHAR(20) NOT NULL, tk_tkt_no VARCHAR(20) NULL, tk_cus_cod VARCHAR(20) NULL, TK_PASSGER VARCHAR(100) NULL,
    TK_BLIV_DT DATE NULL, TK_FLG_NO VARCHAR(20) NULL, TK_FARE DECIMAL(18,2) NULL, TK_PS_FEE DECIMAL(18,2) NULL,
    tk_net_amt DECIMAL(18,2) NULL
);
