/*
 * Carries a bug report: user id, name, email address and free-text remarks.
 */
using System.Web;

namespace AdminPanelAPI.Models.ChatApp
{
    public class ReportBugreq
    {
        public string Userid { get; set; }
        public string Name { get; set; }
        public string EmailID { get; set; }
        public string Remarks { get; set; }
    }
}
