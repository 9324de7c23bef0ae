/*
 * Shapes a menu response: a list of headers, each holding its own menu items and an int sort
 * order, plus a vertical-display flag, an icon flag, a logo path, a header bar and an error
 * message and code.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models
{
    public class NewMenuItemResp
    {
        public List<MenuHeaderList> MenuHeaders { get; set; }
        public bool DisplayVertical { get; set; }
        public string ErrorMsg { get; set; }
        public int Errorcode { get; set; }
        public bool IsIconDisplay { get; set; }
        public string LogoPath { get; set; }
        public HeaderBar headerbar { get; set; }
    }

    public class MenuHeaderList
    {
        public int MenuHeaderID { get; set; }
        public string MenuHeaderName { get; set; }
        public List<MenuItems> menuitems { get; set; }
        public int SortOrder { get; set; } = 0;
       
    }

}
