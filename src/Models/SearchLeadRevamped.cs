/*
 * Builds a search over one module. Each Searchcoldata names a server, database, table and column
 * with a field type and id, and lists the values to match.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models
{
    public class SearchLeadv3Req
    {
        public string Userid { get; set; }
        public int ModuleID { get; set; }
        /// <summary>
        /// Newtonsoft keeps these initializers when the JSON leaves the keys out, so a request
        /// without them asks for 50 items per page with paging on.
        /// </summary>
        public int Pageitemscnt { get; set; } = 50;
        public bool IsPagination { get; set; } = true;

        public List<Searchcoldata> SearchData { get; set; }
    }

    public class Searchcoldata
    {
        public string Servername { get; set; }
        public string Dbname { get; set; }
        public string Tabname { get; set; }
        public string Colname { get; set; }
        public string FieldType { get; set; }
        public string FieldID { get; set; }

        public List<SearchValues> Values { get; set; }
    }

    public class SearchValues
    {
        public string Value { get; set; }
    }
}
