/*
 * Mail request and response shapes. A tab-wise email list pairs each TabName with a
 * DisplayEmailList and adds an ErrorMessage, and ProcessmailRequest names a user, a mailbox and
 * the messages to act on.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models.Mail
{
    public class EmailListTabwiseResponse
    {
        public List<MailData> emaildata { get; set; }
        public string ErrorMessage { get; set; }
    }
    public class MailData
    {
        public string TabName { get; set; }
        public DisplayEmailList displayEmails { get; set; }
    }
    public class ProcessmailRequest
    {
        public string Userid { get; set; }
        public string EmailID { get; set; }
        /// <summary>
        /// Each entry keeps Msgnum and Foldername together for one message.
        /// </summary>
        public List<msgnums> Msgnums { get; set; }
    }
    public class msgnums
    {
        public string Msgnum { get; set; }
        public string Foldername { get; set; }
    }
}
