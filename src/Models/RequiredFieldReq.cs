/*
 * Wraps a list of field id and value pairs, both strings, sent as the required fields.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models
{
    public class RequiredFieldReq
    {
        public List<RequiredField> requiredFields { get; set; }
    }

    public class RequiredField
    {
        public string FieldID { get; set; }
        public string FieldValue { get; set; }
    }
}
