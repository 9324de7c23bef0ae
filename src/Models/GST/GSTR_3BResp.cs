/*
 * Maps a GSTR-3B response as nested plain objects: GSTR_3B_Response wraps Data44, which adds
 * status_cd around the Data4 return. Data4 splits into supply details, inter-state supplies, ITC
 * figures, interest and late fee, and tax payment. Each of these is a small class of double
 * amounts. Absent numbers become 0, so a missing figure and a reported zero look the same.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models.GST
{
    public class GSTR_3B_Response
    {
        public int code { get; set; }
        public long timestamp { get; set; }
        public string transaction_id { get; set; }
        public Data44 data { get; set; }
    }
    public class Cess4
    {
        public double intr { get; set; }
        public double tx { get; set; }
        public double fee { get; set; }
    }
    public class Cgst4
    {
        public double intr { get; set; }
        public double tx { get; set; }
        public double fee { get; set; }
    }
    public class Data44
    {
        /// <summary>
        /// There are two levels named data: the response's data is Data44 and its data is Data4, so
        /// the return fields sit at response.data.data.
        /// </summary>
        public Data4 data { get; set; }
        public string status_cd { get; set; }
    }
    public class Data4
    {
        public string ret_period { get; set; }
        public TxPmt4 tx_pmt { get; set; }
        public SupDetails4 sup_details { get; set; }
        public IntrLtfee4 intr_ltfee { get; set; }
        public InterSup4 inter_sup { get; set; }
        public ItcElg4 itc_elg { get; set; }
        public string gstin { get; set; }
    }
    public class Igst4
    {
        public double intr { get; set; }
        public double tx { get; set; }
        public double fee { get; set; }
    }
    public class InterSup4
    {
        /// <summary>
        /// Elements are typed object, so each entry arrives as whatever generic node the serializer
        /// produces and must be cast or inspected before use.
        /// </summary>
        public List<object> unreg_details { get; set; }
        public List<object> comp_details { get; set; }
        public List<object> uin_details { get; set; }
    }
    public class IntrDetails4
    {
        public double samt { get; set; }
        public double csamt { get; set; }
        public double camt { get; set; }
        public double iamt { get; set; }
    }
    public class IntrLtfee4
    {
        public LtfeeDetails4 ltfee_details { get; set; }
        /// <summary>
        /// Interest and late fee each get their own object with the same samt, csamt, camt and iamt
        /// fields as ItcNet4.
        /// </summary>
        public IntrDetails4 intr_details { get; set; }
    }
    public class ItcAvl4
    {
        public double samt { get; set; }
        public double csamt { get; set; }
        /// <summary>
        /// ItcAvl4, ItcRev4 and ItcInelg4 share this shape, and ty tells the list entries apart;
        /// ItcNet4 is a single object without ty.
        /// </summary>
        public string ty { get; set; }
        public double camt { get; set; }
        public double iamt { get; set; }
    }
    public class ItcElg4
    {
        public List<ItcAvl4> itc_avl { get; set; }
        public ItcNet4 itc_net { get; set; }
        public List<ItcRev4> itc_rev { get; set; }
        public List<ItcInelg4> itc_inelg { get; set; }
    }
    public class ItcInelg4
    {
        public double samt { get; set; }
        public double csamt { get; set; }
        public string ty { get; set; }
        public double camt { get; set; }
        public double iamt { get; set; }
    }
    public class ItcNet4
    {
        public double samt { get; set; }
        public double csamt { get; set; }
        public double camt { get; set; }
        public double iamt { get; set; }
    }
    public class ItcRev4
    {
        public double samt { get; set; }
        public double csamt { get; set; }
        public string ty { get; set; }
        public double camt { get; set; }
        public double iamt { get; set; }
    }
    public class LtfeeDetails4
    {
        public double samt { get; set; }
        public double csamt { get; set; }
        public double camt { get; set; }
        public double iamt { get; set; }
    }
    public class Pdcash4
    {
        public int liab_ldg_id { get; set; }
        public double spd { get; set; }
        public double c_intrpd { get; set; }
        public double i_lfeepd { get; set; }
        public double cspd { get; set; }
        public double s_intrpd { get; set; }
        /// <summary>
        /// trans_typ and liab_ldg_id are int and hold whole numbers only, while the paid amounts
        /// beside them are double.
        /// </summary>
        public int trans_typ { get; set; }
        public double i_intrpd { get; set; }
        public double s_lfeepd { get; set; }
        public double cpd { get; set; }
        public double c_lfeepd { get; set; }
        public double cs_intrpd { get; set; }
        public double cs_lfeepd { get; set; }
        public double ipd { get; set; }
    }
    public class Pditc4
    {
        public double s_pds { get; set; }
        /// <summary>
        /// Pditc4 keeps one flat amount per field name, such as i_pdi or c_pdc, rather than the
        /// nested per-tax objects that TxPy4 uses.
        /// </summary>
        public int liab_ldg_id { get; set; }
        public double c_pdi { get; set; }
        public double cs_pdcs { get; set; }
        public double s_pdi { get; set; }
        public double i_pdi { get; set; }
        public double c_pdc { get; set; }
        public double i_pdc { get; set; }
        public double i_pds { get; set; }
        public int trans_typ { get; set; }
    }
    public class Sgst4
    {
        public double intr { get; set; }
        public double tx { get; set; }
        public double fee { get; set; }
    }
    public class SupDetails4
    {
        /// <summary>
        /// Each supply category is its own property, so a category missing from the payload leaves
        /// that property null rather than an object of zeros.
        /// </summary>
        public OsupZero4 osup_zero { get; set; }
        public OsupNilExmp4 osup_nil_exmp { get; set; }
        public OsupNongst4 osup_nongst { get; set; }
        public OsupDet4 osup_det { get; set; }
        public IsupRev4 isup_rev { get; set; }
    }
    public class TxPmt4
    {
        /// <summary>
        /// pdcash and tx_py are lists while pditc is one object, so callers must handle one row
        /// versus many rows differently.
        /// </summary>
        public List<Pdcash4> pdcash { get; set; }
        public Pditc4 pditc { get; set; }
        public List<TxPy4> tx_py { get; set; }
    }
    public class TxPy4
    {
        /// <summary>
        /// Each TxPy4 row holds one Sgst4, Cgst4, Cess4 and Igst4. These are four classes with the
        /// same intr, tx and fee fields, so a per-field total across taxes means reading all four.
        /// </summary>
        public Sgst4 sgst { get; set; }
        public int liab_ldg_id { get; set; }
        public string tran_desc { get; set; }
        public Cgst4 cgst { get; set; }
        public Cess4 cess { get; set; }
        public Igst4 igst { get; set; }
        public int trans_typ { get; set; }
    }

    public class OsupZero4
    {
        /// <summary>
        /// OsupZero4, OsupNilExmp4, OsupNongst4, OsupDet4 and IsupRev4 have identical txval, iamt,
        /// camt, samt and csamt fields but stay separate types, so shared handling needs mapping or
        /// duplicated code.
        /// </summary>
        public double txval { get; set; }
        public double iamt { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
    }
    public class OsupNilExmp4
    {
        public double txval { get; set; }
        public double iamt { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
    }
    public class OsupNongst4
    {
        public double txval { get; set; }
        public double iamt { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
    }
    public class OsupDet4
    {
        public double txval { get; set; }
        public double iamt { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
    }
    public class IsupRev4
    {
        public double txval { get; set; }
        public double iamt { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
    }
}
