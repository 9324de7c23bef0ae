/*
 * Request for a button event: a JSON payload kept as one unparsed string, plus a file name and
 * upload type.
 */
namespace AdminPanelAPI.Models
{
    public class ButtonEventReqcls
    {
        public string ButtonJsonstring { get; set; }
        public string Filename { get; set; }
        public string UploadType { get; set; }
    }
}
