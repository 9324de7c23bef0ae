/*
 * Response for one column's distinct values, where each value also carries its own field renames,
 * field visibility and inner and outer tab visibility lists. These are keyed by FieldID or tab
 * name. A child field list names related fields by ID, and the payload may instead come as
 * encrypted text.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DistinctValueResp
    {
        public bool IsEncrypted { get; set; }
        public string Encryptedtext { get; set; }
        /// <summary>
        /// Colname defaults to empty, so an unset column name is empty rather than null.
        /// </summary>
        public string Colname { get; set; } = "";
        public string ErrorMessage { get; set; }
        public List<Colvalues> colvalues { get; set; }
        public List<ChildFields> childfields { get; set; }
    }
    public class Colvalues
    {
        public string Colvalue { get; set; }
        public string colvaluesAlias { get; set; }
        /// <summary>
        /// These lists are null unless filled, so a value with no field or tab effects may carry
        /// null rather than empty lists.
        /// </summary>
        public List<FieldNameChange> fieldnamechange { get; set; }
        public List<Visibility> visibilityfields { get; set; }

        public List<tabsvisibility> TabVisibility { get; set; }
        public List<tabsvisibility> OuterTabVisibility { get; set; }

    }
    public class tabsvisibility
    {
        public string Tabname { get; set; }
        public bool IsVisible { get; set; }
    }
    public class FieldNameChange
    {
        public int FieldID { get; set; }
        public string FieldName { get; set; }
    }
    public class Visibility
    {
        public int FieldID { get; set; }
        public bool IsDisplay { get; set; }
    }
    public class ChildFields
    {
        public int FieldID { get; set; }
    }
}
