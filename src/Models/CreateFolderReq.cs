/*
 * Request to create a folder path for a user and email ID.
 */
namespace AdminPanelAPI.Models
{
    public class CreateFolderReq
    {
        public string userid { get; set; }
        public string Folderpath { get; set; }
        public string EmailID { get; set; }
    }
}
