/*
 * Utility bill fetch shapes. utilityfetchreq names a biller, the payer and a list of named
 * connection values. utilResp returns validation IDs, biller details, a Billlist of bills,
 * authenticator name and value pairs, validity fields and an html string. Amounts, dates and the
 * multiple-bill flag all travel as strings.
 */
namespace AdminPanelAPI.Models.Utility
{
    public class ParametersList{
        public string ParameterName { get; set; }  
        public string ConnectionNumber { get; set; }  
    }

    public class utilResp 
    {
        public string EnquiryNo { get; set; }
        public string validationid { get; set; }
        public string objectid { get; set; }
        public string billerid {  get; set; }
        public string biller_name { get; set; }
        public string biller_category { get; set; }
        public string validation_date { get; set; }
        public System.Collections.Generic.List<Billlist> billlist { get; set; }
        public System.Collections.Generic.List<Authenticator> authenticators { get; set; }
        public string valid_until { get; set; }
        public string sitxn { get; set; }
        /// <summary>
        /// ErrorMsg is typed object, so it holds whatever value the deserializer produces, text or
        /// structured, and is null when absent.
        /// </summary>
        public object ErrorMsg { get; set; }
        public string pay_multiple_bills { get; set; }
        public string html { get; set; }
    }
    public class Authenticator
    {
        public string parameter_name { get; set; }
        public string value { get; set; }
    }

    public class Billlist
    {
        public string objectid { get; set; }
        public string billid { get; set; }
        public string billstatus { get; set; }
        public string billnumber { get; set; }
        public string billperiod { get; set; }
        public string customer_name { get; set; }
        public string billduedate { get; set; }
        public string billdate { get; set; }
        public string billamount { get; set; }
        /// <summary>
        /// Fees and net amount are strings like billamount, while the pay limits below are object
        /// and can come back as a number or null.
        /// </summary>
        public string ConvFees { get; set; }
        public string net_billamount { get; set; }
        public object max_pay_amount { get; set; }
        public object min_pay_amount { get; set; }
    }

    public class utilityfetchreq
    {
        public string BillerID { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }
        /// <summary>
        /// IP and MAC addresses are plain strings with no format check in this class.
        /// </summary>
        public string IPAddress { get; set; }
        public string MACAddress { get; set; }
        public string PayDate { get; set; }
        /// <summary>
        /// Each ParametersList entry pairs a ParameterName with its ConnectionNumber.
        /// </summary>
        public System.Collections.Generic.List<ParametersList> parametersLists { get; set; }
    }
}
