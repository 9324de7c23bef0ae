/*
 * Three request and reply shapes: a client id with an auth key, an available-balance reply with an
 * OTP request id, and an OTP request naming the merchant, customer and beneficiary, with location,
 * public IP and a checksum.
 */
using System.Web;

namespace AdminPanelAPI.Models.Fino
{
    public class Authkeyreq
    {
        public int ClientId { get; set; }
        public string AuthKey { get; set; }
    }
    public class AvailBalResp
    {
        public decimal AvailableBalance { get; set; }
        public string OtpRequestId { get; set; }
    }
    public class OTPReq
    {
        public string MerchantMobileNo { get; set; }
        public string CustomerMobileNumber { get; set; }
        public string CustomerName { get; set; }
        public string BeneName { get; set; }
        public string BeneAccountNo { get; set; }
        /// <summary>
        /// OTPType defaults to "1".
        /// </summary>
        public string OTPType { get; set; } = "1";
        public string CheckSum { get; set; }
        public string Latitude { get; set; }
        public string longitude { get; set; }
        public string PublicIP { get; set; }

    }

}
