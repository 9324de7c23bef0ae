/*
 * Generic reply with two result strings, an error code and message, and an optional encrypted form
 * of the payload.
 */
namespace AdminPanelAPI.Models
{
    public class CommonResp
    {
        public string Resp { get; set; }
        public string ErrorMessage { get; set; }
        public int ErrorCode { get; set; }
        public string Response { get; set; }
        public bool IsEncrypted { get; set; }
        public string Encryptedtext { get; set; }

    }
}
