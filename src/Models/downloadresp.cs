/*
 * Returns file content in a single string property.
 */
namespace AdminPanelAPI.Models
{
    public class downloadresp
    {
        public string base64string { get; set; }
    }
}
