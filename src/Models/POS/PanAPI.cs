/*
 * JSON shapes for a PAN status check: PanStatusReq is sent, and PanStatusResp wraps a Data payload
 * with code, timestamp and transaction id.
 */
using Newtonsoft.Json;
using System.Web;

namespace AdminPanelAPI.Models.POS
{
    public class PanStatusReq
    {
        [JsonProperty("@entity")]
        public string entity { get; set; }
        public string pan { get; set; }
        public string consent { get; set; }
        public string reason { get; set; }
    }
    public class PanStatusResp
    {
        public long timestamp { get; set; }
        public string transaction_id { get; set; }
        public Data data { get; set; }
        public int code { get; set; }
    }

    public class Data
    {
        [JsonProperty("@entity")]
        public string entity { get; set; }
        public string pan { get; set; }
        public string name { get; set; }
        /// <summary>
        /// The JSON key contains an ampersand, which cannot appear in a property name, so the
        /// attribute keeps the real key while the property drops that character.
        /// </summary>
        [JsonProperty("specified_person_us_206ab_&_206cca")]
        public string specified_person_us_206ab__206cca { get; set; }
        public string pan_status { get; set; }
        public string financial_year { get; set; }
        /// <summary>
        /// The allotment date arrives as a long number and is not turned into a DateTime here.
        /// </summary>
        public long pan_allotment_date { get; set; }
    }
}
