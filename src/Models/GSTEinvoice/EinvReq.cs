/*
 * Object tree of a GST e-invoice. EinvReq holds the version, the transaction, document, seller and
 * buyer details, one ItemList entry per invoice line, and the invoice totals. Property names
 * follow the e-invoice JSON schema, so a serializer writes them as they stand. Nothing in these
 * classes computes or checks a value: the caller fills every amount and keeps the items and the
 * totals consistent.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models.GSTEinvoice
{
    public class EinvReq
    {
        public string Version { get; set; }
        public TranDtls TranDtls { get; set; }
        public DocDtls DocDtls { get; set; }
        public SellerDtls SellerDtls { get; set; }
        public BuyerDtls BuyerDtls { get; set; }
        public List<ItemList> ItemList { get; set; }
        public ValDtls ValDtls { get; set; }
    }

    public class TranDtls
    {
        public string TaxSch { get; set; }
        public string SupTyp { get; set; }
        public string RegRev { get; set; }
        public string IgstOnIntra { get; set; }
    }

    public class DocDtls
    {
        public string Typ { get; set; }
        public string No { get; set; }
        public string Dt { get; set; }
    }

    public class SellerDtls
    {
        public string Gstin { get; set; }
        public string LglNm { get; set; }
        public string TrdNm { get; set; }
        public string Addr1 { get; set; }
        public string Addr2 { get; set; }
        public string Loc { get; set; }
        /// <summary>
        /// Pin is an int, so it serialises as a JSON number rather than a string, unlike Stcd.
        /// </summary>
        public int Pin { get; set; }
        public string Stcd { get; set; }
    }

    public class BuyerDtls
    {
        public string Gstin { get; set; }
        public string LglNm { get; set; }
        public string Pos { get; set; }
        public string Addr1 { get; set; }
        public string Addr2 { get; set; }
        public string Loc { get; set; }
        public int Pin { get; set; }
        public string Stcd { get; set; }
    }

    public class ItemList
    {
        public string SlNo { get; set; }
        public string PrdDesc { get; set; }
        public string IsServc { get; set; }
        public string HsnCd { get; set; }
        /// <summary>
        /// Qty, FreeQty and GstRt are int, so they hold whole values only; money fields are double.
        /// </summary>
        public int Qty { get; set; }
        public int FreeQty { get; set; }
        public string Unit { get; set; }
        public double UnitPrice { get; set; }
        public double TotAmt { get; set; }
        public double AssAmt { get; set; }
        public double PreTaxVal { get; set; }
        /// <summary>
        /// GstRt holds a percentage such as 18. With AssAmt 1000, the caller would put 180 in
        /// IgstAmt, or 90 each in CgstAmt and SgstAmt, and 1180 in TotItemVal.
        /// </summary>
        public int GstRt { get; set; }
        public double IgstAmt { get; set; }
        public double CgstAmt { get; set; }
        public double SgstAmt { get; set; }
        public double TotItemVal { get; set; }
    }

    public class ValDtls
    {
        public double AssVal { get; set; }
        public double CgstVal { get; set; }
        public double SgstVal { get; set; }
        public double IgstVal { get; set; }
        public double CesVal { get; set; }
        public double StCesVal { get; set; }
        public double Discount { get; set; }
        public double OthChrg { get; set; }
        public double RndOffAmt { get; set; }
        public double TotInvVal { get; set; }
    }
}
