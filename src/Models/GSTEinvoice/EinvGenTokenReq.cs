/*
 * Carries username, password and gstin as plain strings in one request object.
 */
namespace AdminPanelAPI.Models.GSTEinvoice
{
    public class EinvGenTokenReq
    {
        public string username { get; set; }
        public string password { get; set; }
        public string gstin { get; set; }
    }
}
