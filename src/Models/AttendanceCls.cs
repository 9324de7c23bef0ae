/*
 * Holds counts of present and late days, both as text.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class Attendancecls
    {
        public string Present { get; set; }
        public string LateDays { get; set; }
    }
}
