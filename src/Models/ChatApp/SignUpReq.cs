/*
 * Sign-up request with name, email, phone, password and its confirmation, an OTP and a device
 * token.
 */
using System.Web;

namespace AdminPanelAPI.Models.ChatApp
{
    public class SignUpReq
    {
        public string Fullname { get; set; }
        public string EmailID { get; set; }
        public string PhoneNumber { get; set; }
        public string Pass { get; set; }
        public string Confirmpass { get; set; }
        /// <summary>
        /// OTP defaults to an empty string, not null.
        /// </summary>
        public string OTP { get; set; } = "";
        public string DeviceToken { get; set; }
    }
}
