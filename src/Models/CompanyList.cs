/*
 * Returns company names, each wrapped in its own object in a list, beside an error message.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class CompanyList
    {
        public string ErrorMessage { get; set; }
        public List<Companies> companies { get; set; }
    }
    public class Companies
    {
        public string CompanyName { get; set; }
    }
}
