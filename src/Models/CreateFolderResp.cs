/*
 * Reply to folder creation, carrying a message and an error message.
 */
namespace AdminPanelAPI.Models
{
    public class CreateFolderResp
    {
        public string ErrorMessage { get; set; }
        public string Message { get; set; }
    }
}
