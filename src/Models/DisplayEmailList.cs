/*
 * One page of a mail listing. The folder, page number, total pages and counts sit on the outer
 * object, with one entry per message holding addresses, dates, read and starred flags, text and
 * HTML bodies, attachments, and vendor and task details. Vendor mapping, name and tag appear both
 * as strings on the page and on each message.
 */
using MimeKit;
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DisplayEmailList
    {
        public string VendorMappingForAPI { get; set; }
        public string VendorNameValueForAPI { get; set; }
        public string VendorTagValueForAPI { get; set; }
        public string UserID { get; set; }
        public int MailCount { get; set; }
        public int RecordsCount { get; set; }
        public int PageNumber { get; set; }
        public int TotalPages { get; set; }
        public string FolderName { get; set; }
        public string ErrorMessage { get; set; }
        public List<EmailListFormat> emailLists { get; set; }
    }
    public class EmailListFormat
    {
        /// <summary>
        /// Message number and count are strings, as are the dates and times below, so no parsing or
        /// ordering is done here.
        /// </summary>
        public string MSGNUM { get; set; }
        public string Msgcnt { get; set; }
        public string SUBJECT { get; set; }
        public string FROMMAIL { get; set; }
        public string Tomail { get; set; }
        public string CC { get; set; }
        public string Bcc { get; set; }
        public string FolderName { get; set; }
        public string RecieveDate { get; set; }
        public string GroupNum { get; set; }
        /// <summary>
        /// IsStarred starts false; IsMailRead gets the same bool default without an initializer.
        /// </summary>
        public bool IsStarred { get; set; } = false;
        public bool IsMailRead { get; set; }
        public string Endtime { get; set; }
        public string Priority { get; set; }
        public string Status { get; set; }
        public string UpdateBy { get; set; }
        public string UpdateDate { get; set; }
        /// <summary>
        /// A message can carry both bodies, and nothing here requires either one to be set.
        /// </summary>
        public string Textbody { get; set; }
        public string Bodyhtml { get; set; }
        public string VendorName { get; set; }
        public string VendorTag { get; set; }
        public string MappingType { get; set; }
        public string TaskID { get; set; }
        public string TransferTime { get; set; }
        /// <summary>
        /// Stored as its own flag, not computed from the Attachments list.
        /// </summary>
        public bool IsAttachment { get; set; }
        public List<MessageAttachments> Attachments { get; set; }
    }
}
