/*
 * Maps databases to their tables: each database entry names the database and lists its table
 * names, with an error message beside.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DbTabMenuResp
    {
        public List<MenuDBList> menuDBLists { get; set; }
        public string ErrorMessage { get; set; }
    }
    public class MenuDBList
    {
        public string MenuDbName { get; set; }
        public List<MenuDbTableList> menuDbTables { get; set; }
    }
    public class MenuDbTableList
    {
        public string MenuDbTableName { get; set; }
    }
}
