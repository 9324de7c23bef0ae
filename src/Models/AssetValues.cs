/*
 * Holds one asset's figures as a flat set of strings. Every balance, limit, period and date
 * arrives as text, so any arithmetic or date parsing is left to the code that reads these values.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class AssetValues
    {
        public string AssetName { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string CurrentAldevexBalance { get; set; }
        public string AldevexBalance { get; set; }
        public string ApprovalBalance { get; set; }
        public string Limit { get; set; }
        public string AppID { get; set; }
        public string StatementPeriod { get; set; }
        public string UpdateDate { get; set; }
        public string ApPeriod { get; set; }
    }
}
