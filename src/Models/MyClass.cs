/*
 * Carries a user's id, name, role, contact details, page, type and database name, plus an
 * ErrorCode and ErrorMsg for reporting a failure back.
 */
namespace AdminPanelAPI.Controllers
{
    public class MyClass
    {
        public string Userid { get; set; }
        public string Name { get; set; }
        public string Role { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }
        public string PageName { get; set; }
        public string type { get; set; }
        public string databaseName { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMsg { get; set; }
    }
}
