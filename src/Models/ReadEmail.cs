/*
 * Selects a user's mail by an int type, naming a user table and a sent-mail table and carrying the
 * mailbox id and password.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class ReadEmail
    {
        public string Userid { get; set; }
        public int emailtype { get; set; }
        public string UserTable { get; set; }
        public string UserTable_Sent { get; set; }
        public string EmailID { get; set; }
        public string EmailPass { get; set; }
    }
}
