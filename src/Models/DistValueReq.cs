/*
 * Asks for the distinct values of one column, named by database, table and column, for a user.
 */
namespace AdminPanelAPI.Models
{
    public class DistValueReq
    {
        public string userid { get; set; }
        public string Dbname { get; set; }
        public string Tabname { get; set; }
        public string Colname { get; set; }
    }
}
