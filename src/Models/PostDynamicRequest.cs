/*
 * Posts values for a dynamic module. It holds the user, button and module ids plus one FieldID,
 * FieldName and FieldValue entry per posted field, alongside an encryption flag and an
 * encrypted-data string.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models
{
    public class PostDynamicRequest
    {
        public bool IsEncrypted { get; set; }
        public string EncryptedData { get; set; }
        public string Userid { get; set; }
        public string ButtonID { get; set; }
        public string ModuleID { get; set; }
        public List<PostedJson> PostedJson { get; set; }
    }

    public class PostedJson
    {
        public string FieldID { get; set; }
        public string FieldName { get; set; }
        public string FieldValue { get; set; }
    }

}
