/*
 * Request to add or update a section inside a module, with its name and active flag.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class AddSectionRequest
    {
        public string Userid { get; set; }
        public int ModuleID { get; set; }

        public int SectionID { get; set; }

        public string SectionName { get; set; }

        public bool IsActive { get; set; }

    }
}
