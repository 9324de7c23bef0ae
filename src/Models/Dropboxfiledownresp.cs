/*
 * Returns downloaded file content in one string.
 */
namespace AdminPanelAPI.Models
{
    public class Dropboxfiledownresp
    {
        public string base64string { get; set; }
    }
}
