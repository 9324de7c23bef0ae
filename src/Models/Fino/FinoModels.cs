/*
 * Shapes for a NEFT money transfer. finotokenresp holds an access token. finoEncResp holds a
 * response code, a message, and its data as one string. NeftRequest and NeftResp are the transfer
 * request and its reply. Savefinoresp is a flat record that lays request and reply fields side by
 * side with extra remarks, dates and user fields. Property names, including their casing, are what
 * a name-based serializer such as Json.NET writes and matches, so renaming one changes the data it
 * exchanges.
 */
namespace AdminPanelAPI.Models.Fino
{
    public class finotokenresp
    {
        public string access_token { get; set; }
    }

    public class finoEncResp
    {
        public int ResponseCode { get; set; }
        public string MessageString { get; set; }
        public string ResponseData { get; set; }
    }

    public class NeftRequest
    {
        public string ClientUniqueID { get; set; }
        public string CustomerMobileNo { get; set; }
        public string CustomerName { get; set; }
        public string BeneIFSCCode { get; set; }
        public string BeneAccountNo { get; set; }
        public string BeneName { get; set; }
        /// <summary>
        /// Amount is a whole number in the request, while the reply carries amounts as decimal and
        /// the saved record keeps them as strings.
        /// </summary>
        public int Amount { get; set; }
        public string OtpRefrenceId { get; set; }
        public string OtpPin { get; set; }
        public string MerchantMobileNo { get; set; }
        public string EKYCFlag { get; set; }
        public string PIDData { get; set; }
        public string Latitude { get; set; }
        /// <summary>
        /// longitude is lower-case while Latitude is not; a serializer writes each name exactly as
        /// spelled here.
        /// </summary>
        public string longitude { get; set; }
        public string PublicIP { get; set; }
        public string RFU1 { get; set; }
        public string RFU2 { get; set; }
        public string RFU3 { get; set; }
    }

    public class NeftResp
    {
        public string ActCode { get; set; }
        public string TxnID { get; set; }
        public decimal AmountRequested { get; set; }
        public decimal ChargesDeducted { get; set; }
        public decimal TotalAmount { get; set; }
        public string BeneName { get; set; }
        public string Rfu1 { get; set; }
        public string Rfu2 { get; set; }
        public string Rfu3 { get; set; }
        public string TransactionDatetime { get; set; }
        public string TxnDescription { get; set; }
    }

    /// <summary>
    /// Every value here is a string, amounts and dates included. Callers therefore format numbers
    /// and times themselves before filling it, and parse them back when reading.
    /// </summary>
    public class Savefinoresp
    {
        public string ClientUniqueID { get; set; }
        public string CustomerMobileNo { get; set; }
        public string CustomerName { get; set; }
        public string BeneIFSCCode { get; set; }
        public string BeneAccountNo { get; set; }
        public string BeneName { get; set; }
        public string Amount { get; set; }
        public string OtpRefrenceId { get; set; }
        public string OtpPin { get; set; }
        public string MerchantMobileNo { get; set; }
        public string Remarks { get; set; }
        public string Createdon { get; set; }
        public string UserID { get; set; }
        public string TransType { get; set; }
        public string ActCode { get; set; }
        public string Txnid { get; set; }
        public string RequestedAmount { get; set; }
        public string Charges { get; set; }
        public string TotalAmount { get; set; }
        public string Benefnamepost { get; set; }
        public string Rfu1 { get; set; }
        public string Rfu2 { get; set; }
        public string Rfu3 { get; set; }
        public string TransDate { get; set; }
        public string TransMode { get; set; }
    }
}
