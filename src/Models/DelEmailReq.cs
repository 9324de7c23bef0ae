/*
 * Requests for deleting mail. One names a user and mailbox and lists messages by number and
 * folder, so several go in one call. The other names a transfer task by ID for a user and mailbox.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DelEmailReq
    {
        public string userid { get; set; }
        public string EmailID { get; set; }
        public List<DelEmailList> delEmailLists { get; set; }
    }
    public class DelEmailList
    {
        public string Msgnum { get; set; }
        public string MailFolderName { get; set; }
    }
   public class DeleteTransfermailReq
    {
        public string TaskID { get; set; }
        public string UserID { get; set; }
        public string EmailID { get; set; }
    }
}
