using System.Security.Claims;

namespace AdminPanelAPI.Providers
{
    // Checks the password grant that the token path gets: the identity names the user id and
    // carries the user type as its role.
    public class AuthorizationServerProvider
    {
        public ClaimsIdentity GrantResourceOwnerCredentials(string username, string password)
        {
            using (UserAuthentication ua = new UserAuthentication())
            {
                string user = ua.ValidateUser(username, password);
                if (user == "false")
                    return null;
                ClaimsIdentity identity = new ClaimsIdentity("Bearer");
                identity.AddClaim(new Claim(ClaimTypes.Name, username));
                identity.AddClaim(new Claim(ClaimTypes.Role, user.Split('~')[0]));
                return identity;
            }
        }
    }
}
