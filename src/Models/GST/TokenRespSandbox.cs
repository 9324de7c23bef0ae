/*
 * Holds a single access token string read from a reply.
 */
namespace AdminPanelAPI.Models.GST
{
    public class TokenRespSandbox
    {
        public string access_token { get; set; }
    }
}
