/*
 * Wraps a list of single-column distinct value responses with one shared error message.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class Distinctbulkvalueresp
    {
        public List<DistinctValueResp> valueResps { get; set; }
        public string ErrorMessage { get; set; }
    }
}
