/*
 * Lists reports by integer ID and name, beside an error message.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DynamicReportListResp
    {
        public string ErrorMessage { get; set; }
        public List<ReportList> reportLists { get; set; }
    }
    public class ReportList
    {
        public int ReportID { get; set; }
        public string Reportname { get; set; }
    }
}
