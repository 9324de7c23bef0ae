/*
 * Holds one billing entry with party and vendor codes, invoice fields, a period range, GST rates
 * and amounts, and company and user ids, all kept as strings.
 */
namespace AdminPanelAPI.Models.GST
{
    public class GST_Billing
    {

        public string PartyCode { get; set; }
        public string VendorCode { get; set; }
        public string invoiceno { get; set; }
        public string InvoiceDate { get; set; }
        public string Blivno { get; set; }
        public string PeriodFrm { get; set; }
        public string PeriodTo { get; set; }
        /// <summary>
        /// Rates and amounts are strings, so they must be parsed before arithmetic, and nothing
        /// here ties an amount such as SGST to its rate.
        /// </summary>
        public string CGSTPer { get; set; }
        public string SGSTPer { get; set; }
        public string IGSTPer { get; set; }
        public string CSGT { get; set; }
        public string SGST { get; set; }
        public string IGST { get; set; }
        public string SCHGGSTon { get; set; }
        public string EBTGston { get; set; }
        public string EBTGSTPer { get; set; }
        public string EBT { get; set; }
        public string PartyGSTNumber { get; set; }
        public string VendorGSTNumber { get; set; }
        public string Company { get; set; }
        public string Userid { get; set; }

        }
}
