/*
 * Request to add or update a main menu of a panel: its name, active flag, icon path, size and
 * class, sequence number, parent header, and default server, database and table names.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class AddUpdateMainMenuReq
    {
        public string ErrorMessage { get; set; }
        public string Userid { get; set; }
        public int PanelID { get; set; }
        public int MainMenuID { get; set; }

        public string MainMenuName { get; set; }

        public bool IsActive { get; set; }

        public string MainMenuLogopath { get; set; } = "";

        public string IconHeight { get; set; }

        public string IconWidth { get; set; }

        public string IconClassName { get; set; }

        public int MenuSequenceNo { get; set; }

        public int HeaderID { get; set; }

        public string HeaderName { get; set; }

        /// <summary>
        /// The server, database and table names and the logo path default to empty text rather than
        /// null when a request omits them.
        /// </summary>
        public string ServerName { get; set; } = "";

        public string DefaultDBname { get; set; } = "";

        public string DefaultTableName { get; set; } = "";



    }
}
