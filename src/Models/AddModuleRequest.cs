/*
 * Carries the settings for creating or editing a module under a panel and menu: its identity,
 * active flag, tabular display, optional ID generation with a prefix and a search type, SEO meta
 * values, and a physical-page option with its path.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class AddModuleRequest
    {
        public string Userid { get; set; }
        public int PanelID { get; set; }

        public int ModuleID { get; set; }

        public string ModuleName { get; set; }

        public bool IsActive { get; set; }

        public int MenuID { get; set; }

        public bool DisplayTabular { get; set; }

        public bool IsIDGenerate { get; set; }


        public string IDPrefix { get; set; }

        public string IDTypeSearch { get; set; }

        public string SeoPageTitle { get; set; }

        public string SeoMetaKeywords { get; set; }

        public string SeoMetaDescription { get; set; }

        public string SeoCopyRight { get; set; }

        public string SeoContentType { get; set; }

        public string SeoRobots { get; set; }

        public string SeoViewPort { get; set; }

        public string SeoCharset { get; set; }

        /// <summary>
        /// The physical-page and mail flags default to false and the path to empty text, so JSON
        /// that omits them yields false and "" rather than null.
        /// </summary>
        public bool IsPhysicalPage { get; set; } = false;
        public string PhysicalPagePath { get; set; } = "";

        public bool IsForMail { get; set; } = false;



    }
}
