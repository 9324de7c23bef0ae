/*
 * Request for a password change: user ID, old and new passwords, and a one-time code.
 */
namespace AdminPanelAPI.Models
{
    public class ChangePass
    {
        public string Userid { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public string OTP { get; set; }
    }
}
