/*
 * One mail attachment, with its bytes carried as a base64 string alongside the file name and
 * content type.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class MailAttachments
    {
        public string Filename { get; set; }
        public string ContentType { get; set; }
        public string base64string { get; set; }
    }
}
