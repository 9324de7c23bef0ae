/*
 * Nests a dashboard tree three levels deep: companies hold assets, and each asset holds its
 * balance as text plus its list of group names. An error message sits beside the company list.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models
{
    public class PartyVendorDashReq
    {
        public string ErrorMessage { get; set; }
        public List<AldevexCompanies> companies { get; set; }
    }

    public class AldevexCompanies
    {
        public string CompanyName { get; set; }
        public List<AldevexAssets> AssetList { get; set; }
    }

    public class AldevexAssets
    {
        public string Assetname { get; set; }
        public string Balance { get; set; }
        public List<AssetGroups> assetGroups { get; set; }
    }

    public class AssetGroups
    {
        public string GroupName { get; set; }
    }
}
