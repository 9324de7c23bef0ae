/*
 * Selects one group by user, company, asset and group name, carrying a value string with it.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class PartyVendorGroupWiseReq
    {
        public string Userid { get; set; }
        public string Company { get; set; }
        public string AssetName { get; set; }
        public string GroupName { get; set; }
        public string Value { get; set; }
    }
}
