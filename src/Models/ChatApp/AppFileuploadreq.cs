/*
 * Two flat shapes for a chat file upload: a request with sender and recipient ids, message type,
 * file name, file content and caption, and a response with both participants, the message, time,
 * chat type, names, image links, caption and an error text.
 */
using System.Web;

namespace AdminPanelAPI.Models.ChatApp
{
    public class AppFileuploadreq
    {
        public string Senderid { get; set; }
        public string Recid { get; set; }
        public string MessageType { get; set; }
        public string Filename { get; set; }
        /// <summary>
        /// The whole file travels as one string, so the request grows with the file; nothing here
        /// limits its size.
        /// </summary>
        public string Base64string { get; set; }
        public string Caption { get; set; }
    }
    public class AppFileuploadresp
    {
        public string SenderID { get; set; }
        public string ReceiverID { get; set; }
        public string Message { get; set; }
        public string SentAt { get; set; }
        public string ChatType { get; set; }
        public string Sendername { get; set; }
        public string Receivername { get; set; }
        public string Senderimgurl { get; set; }
        public string Receiverurl { get; set; }
        public string Caption { get; set; }
        public string ErrorMsg { get; set; }
    }
    
}
