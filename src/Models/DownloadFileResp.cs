/*
 * Returns file content in a single string.
 */
namespace AdminPanelAPI.Models
{
    public class DownloadFileResp
    {
        public string FileBase64string { get; set; }
    }
}
