/*
 * Flat record of bill fields for approval: vendor and customer details, billing period, due and
 * bill dates, GST numbers, the CGST, SGST and IGST amounts, rate, charges and totals. Every value
 * is a string, so amounts and dates stay text, with no parsing or format check here.
 */
using System.Web;

namespace AdminPanelAPI.Models.Fileupload
{
    public class approvalfileresp
    {
        public string DueDate { get; set; }
        public string VendorName { get; set; }
        public string Utilitynumber_Accountno { get; set; }
        public string mobileno { get; set; }
        public string DueAmount { get; set; }
        public string BillingTo { get; set; }
        public string PeriodFrom { get; set; }
        public string PeriodTo { get; set; }
        public string customergstnumber { get; set; }
        public string CGST { get; set; }
        public string SGST { get; set; }
        public string IGST { get; set; }
        public string BankCharges { get; set; }
        public string Billno { get; set; }
        public string Billdate { get; set; }
        public string VendorGSTNumber { get; set; }
        public string GSTRate { get; set; }
        public string BillAmount { get; set; }
        public string amountbeforegst { get; set; }
    }
}
