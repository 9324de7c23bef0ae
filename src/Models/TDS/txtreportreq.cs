/*
 * Shapes for requesting a TDS text report and reading back its job. TDStxtreq has the same fixed
 * @entity default as FVUGeneratereq and adds previous_receipt_number. txtreportresp wraps a
 * ChallanData job record.
 */
using Newtonsoft.Json;

namespace AdminPanelAPI.Models.TDS
{
    public class TDStxtreq
    {
        [JsonProperty("@entity")]
        public string entity { get; set; } = "in.co.sandbox.tds.reports.request";
        public string financial_year { get; set; }
        public string form { get; set; }
        public string quarter { get; set; }
        public string tan { get; set; }
        public string previous_receipt_number { get; set; }
    }
    public class txtreportresp
    {
        public int code { get; set; }
        public long timestamp { get; set; }
        public ChallanData data { get; set; }
        public string transaction_id { get; set; }
    }
    public class ChallanData
    {
        /// <summary>
        /// created_at has no initializer but, being a long, is 0 when absent.
        /// </summary>
        public long created_at { get; set; }
        [JsonProperty("@entity")]
        public string entity { get; set; }
        public string job_id { get; set; }
        public string tan { get; set; }
        public string form { get; set; }
        public string quarter { get; set; }
        public string financial_year { get; set; }
        public string status { get; set; }
        /// <summary>
        /// updated_at and the three URL fields have initializers, so a response lacking them gives
        /// 0 and empty strings rather than nulls.
        /// </summary>
        public long updated_at { get; set; } = 0;
        public string json_url { get; set; } = "";
        public string txt_url { get; set; } = "";
        public string validation_url { get; set; } = "";
    }
}
