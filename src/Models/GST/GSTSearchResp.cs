/*
 * Maps a GSTIN search response: GstSearchResp wraps DataGST, which holds the registration names as
 * strings and a Pradr whose Addr carries three address text fields.
 */
namespace AdminPanelAPI.Models.GST
{
    public class GstSearchResp
    {
        public int code { get; set; }
        public long timestamp { get; set; }
        public string transaction_id { get; set; }
        public DataGST data { get; set; }
    }
    public class Pradr
    {
        public Addr addr { get; set; }
        public string ntr { get; set; }
    }
    public class DataGST
    {
        public string gstin { get; set; }
        public string lgnm { get; set; }
        public string tradeNam { get; set; }
        public Pradr pradr { get; set; }
    }
    public class Addr
    {
        public string bno { get; set; }
        public string loc { get; set; }
        public string dst { get; set; }
    }
}
