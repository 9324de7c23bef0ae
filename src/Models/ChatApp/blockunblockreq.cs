/*
 * Asks to block or unblock one member for a user; IsBlock picks which.
 */
using System.Web;

namespace AdminPanelAPI.Models.ChatApp
{
    public class blockunblockreq
    {
        public string Userid { get; set; }
        public string MemberID { get; set; }
        public bool IsBlock { get; set; }
    }
}
