/*
 * Lays out profile data in three levels, where sections hold nested sections that hold items of
 * id, name, value and type, with ErrorMsg beside the section list.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models.ChatApp

{
    public class ProfileResponse
    {
        public List<ProfileSection> ProfileSections { get; set; }

        public string ErrorMsg { get; set; }
    }
    public class ProfileSection
    {
        public string SectionName { get; set; }
        public List<NestedSection> nestedsections { get; set; }
    }
    public class NestedSection
    {
        public string Nestedsectionname { get; set; }
        public List<ItemData> items { get; set; }
    }
    public class ItemData
    {
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public string ItemValue { get; set; }
        public string ItemType { get; set; }
    }
}
