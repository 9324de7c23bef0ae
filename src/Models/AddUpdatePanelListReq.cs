/*
 * Request to add or update a panel: its ID, name, active flag, vertical-layout flag, main logo URL
 * and the acting user.
 */
namespace AdminPanelAPI.Models
{
    public class AddUpdatePanelListReq
    {
        public int PanelID { get; set; }
        public string PanelName { get; set; }
        public bool IsActive { get; set; }

        public bool Vertical { get; set; }

        public string MainLogoURL { get; set; }


        public string Userid { get; set; }


    }
}
