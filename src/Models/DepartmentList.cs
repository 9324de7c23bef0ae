/*
 * Returns department names, each wrapped in its own object in a list, beside an error message.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DepartmentList
    {
        public string ErrorMessage { get; set; }
        public List<Departments> departments { get; set; }
    }
    public class Departments
    {
        public string DepartmentName { get; set; }
    }
}
