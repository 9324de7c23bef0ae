/*
 * Returns distinct values, each wrapped in its own object, alongside an error message.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DistValueResp
    {
        public List<ValuesResp> values { get; set; }
        public string ErrorMessage { get; set; }
    }
    public class ValuesResp
    {
        public string Value { get; set; }
    }
}
