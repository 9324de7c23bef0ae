/*
 * Request that carries only a Userid string and nothing else.
 */
namespace AdminPanelAPI.Models.ChatApp
{
    public class Userlistreq
    {
        public string Userid { get; set; }
    }
}
