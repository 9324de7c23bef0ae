/*
 * Maps a token reply as an envelope with transaction id, code and timestamp around Data. Data
 * holds an int Status and the access_token beside untyped error and info objects, and its expiry
 * is a string.
 */
namespace AdminPanelAPI.Models.GSTEinvoice
{
    public class EinvGenTokenResp
    {
        public string transaction_id { get; set; }
        public int code { get; set; }
        public Data data { get; set; }
        public long timestamp { get; set; }
    }

    public class Data
    {
        public int Status { get; set; }
       
        public string access_token { get; set; }
        public string expiry { get; set; }
        public object ErrorDetails { get; set; }
        public object InfoDtls { get; set; }
    }
}
