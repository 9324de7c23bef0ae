/*
 * Holds the ref_id and message strings of an OTP response.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class OTPResp
    {
        public string ref_id { get; set; }
        public string message { get; set; }
    }
}
