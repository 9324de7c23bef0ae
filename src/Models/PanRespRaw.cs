/*
 * Mirrors a raw JSON reply: a numeric code, a timestamp and a transaction id wrapped around one
 * nested data object.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class PanRespRaw
    {
        public int code { get; set; }
        public PanData data { get; set; }
        public long timestamp { get; set; }
        public string transaction_id { get; set; }
    }

    public class PanData
    {
        [Newtonsoft.Json.JsonProperty("@entity")]
        public string entity { get; set; }
        public string pan { get; set; }
        public string full_name { get; set; }
        public string status { get; set; }
        public string category { get; set; }
    }
}
