/*
 * Batches several field saves for one user. Each BulkRequest pairs one DynamicUIFields definition
 * with one ButtonDetails, the same two parts that a single SaveFieldRequest carries.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models
{
    public class SaveFieldBulkRequest
    {
        public string Userid { get; set; }
        public List<BulkRequest> bulkRequests { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class BulkRequest
    {

        public DynamicUIFields dynamicuifields { get; set; }
        public ButtonDetails buttondetail { get; set; }

    }
}
