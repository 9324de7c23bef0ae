/*
 * Response shapes for button events. One carries an error code and messages with a list of
 * attachment entries, and each entry has its own download and delete links. A separate shape
 * carries field ID and value pairs for UI fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class ButtonEventRespcls
    {
        public string ErrorMsg { get; set; }
        public int ErrorCode { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// No list in this file is initialized, so each is null until assigned.
        /// </summary>
        public List<AttachmentFiles> attachmentFiles { get; set; }
    }
    public class AttachmentFiles 
    {
        public string Filename { get; set; }
        public string FileType { get; set; }
        public string DownloadLink { get; set; }
        public string Deletelink { get; set; }
    }
    public class ButtonEventResponse
    {
        public List<Uiresponse> uiresponse { get; set; }
    }
    public class Uiresponse
    {
        /// <summary>
        /// FieldID is a string here, so field IDs are matched as text, not as numbers.
        /// </summary>
        public string FieldID { get; set; }
        public string FieldValue { get; set; }
    }
}
