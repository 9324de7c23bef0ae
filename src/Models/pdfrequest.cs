/*
 * Sends a base64 string with a password; PdfResponse returns a text result and an int error code.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class pdfrequest
    {
        public string base64string { get; set; }
        public string Password { get; set; }
    }

    public class PdfResponse
    {
        public string Resp { get; set; }
        public int Errorcode { get; set; }
    }
}
