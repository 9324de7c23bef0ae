-- PINKITEST2025: the 2025 year's ledger database that a voucher entry's save (UpdateDynamicFieldsValuesNew,
-- module 296) posts its lines into, made from db/Aldevex.sql's tables: its voucher lines and its
-- voucher counters, one per voucher type that the save numbers its lines under (PAR_TYPE 'FA').

CREATE TABLE Voucher LIKE Aldevex.Voucher;
CREATE TABLE hpparam LIKE Aldevex.hpparam;

INSERT INTO hpparam (PAR_TYPE, Par_ID, PAR_RM_TOT) VALUES ('FA', 'BPV', 0), ('FA', 'BRV', 0), ('FA', 'CPV', 0), ('FA', 'CRV', 0);
