/*
 * Defines two panel shapes. PanelListResp carries a list of panels with an encryption flag,
 * encrypted text and an error message. PanelListResponse describes one panel for a user.
 * PanelHeaderList and PanelHeaderItemValues form that panel's two-level tree: header items, each
 * holding its own list of display values.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models
{
    public class PanelListResp
    {
        /// <summary>
        /// Sits beside Encryptedtext, but the model neither encrypts nor checks that the flag and
        /// the text agree.
        /// </summary>
        public bool IsEncrypted { get; set; }
        public string Encryptedtext { get; set; }
        public string ErrorMessage { get; set; }
        public List<PanelList> panelLists { get; set; }
    }

    public class PanelList
    {
        public int PanelID { get; set; }
        public string PanelName { get; set; }
        public bool IsActive { get; set; }
        public bool Vertical { get; set; }
        /// <summary>
        /// This casing differs from PanelListResponse.MainLogoUrl, so the two properties are
        /// written under different JSON keys.
        /// </summary>
        public string MainLogoURL { get; set; }
    }

    public class PanelListResponse
    {
        public string Userid { get; set; }
        public int PanelID { get; set; }
        public string PanelName { get; set; }
        public bool IsActive { get; set; }
        public bool Vertical { get; set; }
        public string MainLogoUrl { get; set; }
        public List<PanelHeaderList> panelheaderlist { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class PanelHeaderItemValues
    {
        public int ValueID { get; set; }
        public string DisplayValue { get; set; }
        public string ValuePathIconUrl { get; set; }
        public bool IsValueActive { get; set; }
    }

    public class PanelHeaderList
    {
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public string ItemType { get; set; }
        public string ItemIconPath { get; set; }
        /// <summary>
        /// Seqno is only a number on each item; nothing in these models sorts panelheaderlist by
        /// it.
        /// </summary>
        public int Seqno { get; set; }
        public bool IsItemActive { get; set; }
        public List<PanelHeaderItemValues> panelheaderitemvalue { get; set; }
    }
}
