/*
 * Draft mail request with recipients, subject, body and attachments. Each recipient field is a
 * single string, so several addresses are packed into one value.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DraftEmailReq
    {
        public string Userid { get; set; }
        public string EmailID { get; set; }
        public string Tomail { get; set; }
        public string CCMail { get; set; }
        public string BCCMail { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Msgnum defaults to the string "0" rather than empty.
        /// </summary>
        public string Msgnum { get; set; } = "0";
        public string BodyString { get; set; }
        public List<MailAttachments> mailAttachments { get; set; }
    }
}
