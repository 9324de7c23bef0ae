/*
 * Lists mail folders, each with a sequence number for ordering, beside an error message.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DisplayEmailFolders
    {
        public List<MailFolderName> mailfoldername { get; set; }
        public string ErrorMessage { get; set; }
    }
    public class MailFolderName
    {
        public string FolderName { get; set; }
        /// <summary>
        /// The list is not sorted by this number here.
        /// </summary>
        public int Seqno { get; set; }
    }
}
