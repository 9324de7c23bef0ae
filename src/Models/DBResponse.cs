/*
 * Lists database names, each wrapped in its own object, alongside an error message.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DBResponse
    {
        public string ErrorMessage { get; set; }
        public List<DbList> dbLists { get; set; }
    }
    public class DbList
    {
        public string Dbname { get; set; }
    }
}
