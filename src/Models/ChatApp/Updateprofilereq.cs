/*
 * Profile update request: a Userid plus FieldID and FieldValue pairs, with integer ids and string
 * values.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models.ChatApp
{
    public class UpdateprofileRequest
    {
        public string Userid { get; set; }
        public List<ProfileRequest> Fieldsdata { get; set; }
    }

    public class ProfileRequest
    {
        public int FieldID { get; set; }
        public string FieldValue { get; set; }
    }
}
