/*
 * Bulk request: a user ID and a list of column requests. Each item names server, database, table
 * and column, module and field IDs, a search text, a record ID, and a list of parent field ID and
 * value pairs.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DistinctvalueBulk
    {
        public string Userid { get; set; }
        public List<DistinctValueReq> valueReqs { get; set; }
    }
    public class DistinctValueReq
    {
        /// <summary>
        /// Each item also carries its own user ID and encrypted payload, separate from the outer
        /// user ID.
        /// </summary>
        public string EncryptedData { get; set; }
        public string Userid { get; set; }
        public string ServerName { get; set; }
        public string Dbname { get; set; }
        public string Tabname { get; set; }
        public string Colname { get; set; }
        public int ModuleID { get; set; }
        public int FieldID { get; set; }
        public string SearchText { get; set; }
        public List<ParentFields> parentFields { get; set; }
        public string RecordID { get; set; }
    }
    public class ParentFields
    {
        public int ParentID { get; set; }
        public string ParentValue { get; set; }
    }
}
