/*
 * Request carrying a PNR and a last name to fetch a bill.
 */
using System.Web;

namespace AdminPanelAPI.Models.Dynamic
{
    public class BillFetchRequest
    {
        public string PNR { get; set; }
        public string LastName { get; set; }
    }
}
