/*
 * Connection request with server URL, an integer database type, user name and password, tagged
 * with the caller's user ID.
 */
namespace AdminPanelAPI.Models
{
    public class DBConnectReq
    {
        public string Userid { get; set; }
        public string DbUrl { get; set; }
        public int DbType { get; set; }
        public string UserName { get; set; }
        public string DbPass { get; set; }
    }
}
