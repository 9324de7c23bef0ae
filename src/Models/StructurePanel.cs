/*
 * Request body for moving several messages that belong to one user and email address. Each entry
 * names a message by Msgnum, with its old and new folder names.
 */
using System.Collections.Generic;
using System.Web;
using static AdminPanelAPI.Models.Products;
using static System.Net.Mime.MediaTypeNames;

namespace AdminPanelAPI.Models
{
    public class ShiftMailReq
    {
        public string userid { get; set; }
        public string EmailID { get; set; }
        public List<ShiftMailList> shiftmaillist { get; set; }
    }

    public class ShiftMailList
    {
        public string Msgnum { get; set; }
        public string OldMailFolderName { get; set; }
        public string NewMailFolderName { get; set; }
    }
}
