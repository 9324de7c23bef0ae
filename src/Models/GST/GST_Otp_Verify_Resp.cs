/*
 * Maps an OTP verification reply whose Data carries an access token, a status code and two expiry
 * numbers.
 */
namespace AdminPanelAPI.Models.GST
{
    public class Gst_Otp_Verify_Resp
    {
        public string transaction_id { get; set; }
        public int code { get; set; }
        public Data data { get; set; }
        /// <summary>
        /// timestamp is a string here, unlike the long timestamps of the other GST response types.
        /// </summary>
        public string timestamp { get; set; }
    }

    public class Data
    {
        public string access_token { get; set; }
        public string status_cd { get; set; }
        public int expiry { get; set; }
        public long session_expiry { get; set; }
    }

}
