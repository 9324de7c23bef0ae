/*
 * Sends a user ID with a list of menu IDs, each wrapped in its own object.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DbTabMenuReq
    {
        public string Userid { get; set; }
        public List<MenuitemsList> menuitemsLists { get; set; }
    }
    public class MenuitemsList
    {
        public int MenuID { get; set; }
    }
}
