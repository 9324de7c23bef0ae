// Stand-in for System.Data.OleDb with the ACE provider (Microsoft.ACE.OLEDB.12.0), which is
// Windows-only: the members the controllers call, reading an .xlsx workbook with ClosedXML. Each
// worksheet is a table named "<sheet>$"; "SELECT * FROM [<sheet>$]" fills a DataTable whose
// column names are the sheet's first row (HDR=Yes) and whose values are text (IMEX=1).
// Compiled into the site, these types take the place of System.Data's (warning CS0436).
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    public class OleDbConnection : IDisposable
    {
        public OleDbConnection(string connectionString) { ConnectionString = connectionString; }

        public string ConnectionString { get; set; }

        // The workbook file that "Data Source=" names.
        internal string FilePath
        {
            get
            {
                string path = Regex.Match(ConnectionString, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value.Trim();
                return path.Replace('\\', Path.DirectorySeparatorChar);
            }
        }

        public void Open() { }

        public void Close() { }

        public void Dispose() { }

        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            var table = new DataTable("Tables");
            table.Columns.Add("TABLE_NAME", typeof(string));
            table.Columns.Add("TABLE_TYPE", typeof(string));
            using (var workbook = new XLWorkbook(FilePath))
                foreach (IXLWorksheet sheet in workbook.Worksheets)
                    table.Rows.Add(sheet.Name + "$", "TABLE");
            return table;
        }
    }

    public class OleDbCommand
    {
        public OleDbCommand() { }

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public OleDbConnection Connection { get; set; }
    }

    public class OleDbDataAdapter
    {
        public OleDbDataAdapter() { }

        public OleDbDataAdapter(OleDbCommand selectCommand) { SelectCommand = selectCommand; }

        public OleDbCommand SelectCommand { get; set; }

        // SELECT * FROM [Sheet$]: the sheet's used range, its first row as column names.
        public int Fill(DataTable table)
        {
            string sheetName = Regex.Match(SelectCommand.CommandText, @"FROM\s*\[([^\]]*)\]", RegexOptions.IgnoreCase).Groups[1].Value.TrimEnd('$');
            using (var workbook = new XLWorkbook(SelectCommand.Connection.FilePath))
            {
                IXLRange range = workbook.Worksheet(sheetName).RangeUsed();
                if (range == null) return 0;
                foreach (IXLCell cell in range.FirstRow().Cells())
                    table.Columns.Add(cell.IsEmpty() ? "F" + (table.Columns.Count + 1) : cell.GetString().Trim(), typeof(string));
                int count = 0;
                foreach (IXLRangeRow row in range.RowsUsed().Skip(1))
                {
                    DataRow dataRow = table.NewRow();
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        IXLCell cell = row.Cell(i + 1);
                        dataRow[i] = cell.IsEmpty() ? (object)DBNull.Value : cell.GetFormattedString();
                    }
                    table.Rows.Add(dataRow);
                    count++;
                }
                return count;
            }
        }
    }
}
