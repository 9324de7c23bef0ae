/*
 * Request to add or update a submenu under a main menu and panel, with its sequence number, device
 * type, icon, default database and table, path, link URL and header.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class Add_UpdateSubmenuList
    {

        public string Userid { get; set; }

        public int MainMenuID { get; set; }


        public int MenuID { get; set; }


        public string SubmenuName { get; set; }


        public bool IsActive { get; set; }


        public int PanelID { get; set; }


        public int SubMenuSequenceNo { get; set; }

        /// <summary>
        /// Only Servername and LinkURL default to empty text; the other text fields stay null when
        /// omitted.
        /// </summary>
        public string Servername { get; set; } = "";


        public int DeviceType { get; set; }


        public string IconPathUrl { get; set; }

        public string SubMenuIconClsName { get; set; }

        public string DefaultDbname { get; set; }

        public string DefaultTabname { get; set; }


        public string PathUrl { get; set; }

        public string LinkURL { get; set; } = "";

        public int HeaderID { get; set; }

        public string HeaderName { get; set; }
    }
}
