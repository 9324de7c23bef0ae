/*
 * Holds an enquiry number with challan details: TAN, payer, assessment and financial years, major
 * and minor heads, nature and mode of payment, bank and challan identifiers, and dates. A
 * TaxBreakup of tax, surcharge, cess, interest, penalty and fee is attached, with its total.
 */
using System.Web;
using System.Xml.Serialization;
using AdminPanelAPI.Models.Digilocker;
using iTextSharp.text.pdf;

namespace AdminPanelAPI.Models.Fileupload
{
    public class TdsChallanResp
    {
        public string Enquiryno { get; set; }
        public ChallanDetails challan_details { get; set; }
    }

    public class ChallanDetails
    {
        public string tan { get; set; }
        public string payer_name { get; set; }
        public string assessment_year { get; set; }
        public string financial_year { get; set; }
        public string major_head { get; set; }
        public string minor_head { get; set; }
        public string nature_of_payment { get; set; }
        /// <summary>
        /// Amounts are whole-number ints, so fractional values cannot be held; the same amount also
        /// comes as words in a separate string.
        /// </summary>
        public int amount_in_rupees { get; set; }
        public string amount_in_words { get; set; }
        public string cin { get; set; }
        public string mode_of_payment { get; set; }
        public string bank_name { get; set; }
        public string bank_reference_number { get; set; }
        public string date_of_deposit { get; set; }
        public string bsr_code { get; set; }
        public string challan_number { get; set; }
        public string tender_date { get; set; }
        public TaxBreakup tax_breakup { get; set; }
    }

    public class TaxBreakup
    {
        public int tax { get; set; }
        public int surcharge { get; set; }
        public int cess { get; set; }
        public int interest { get; set; }
        public int penalty { get; set; }
        public int fee_under_section_234E { get; set; }
        /// <summary>
        /// total_amount is stored as given, and nothing here checks it against the sum of the parts
        /// above.
        /// </summary>
        public int total_amount { get; set; }
        public string total_in_words { get; set; }
    }
}
