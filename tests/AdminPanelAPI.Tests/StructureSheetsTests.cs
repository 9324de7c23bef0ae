/*
 * Builds an Excel workbook with a Structure sheet and the metadata sheets for a fresh table name
 * and module id, writes it under the checkout's .run folder, and calls CreateStructure. It then
 * checks the MariaDB column types of the new table and reads each metadata table back by module
 * id. Field ids in those tables are turned back into field names by a subquery. A TabViewFields
 * row is seeded first and the workbook file is written before the call. The test shares the site
 * and database with the other tests, which run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // The structure workbook's column types and its metadata sheets: each sheet's rows read back
    // where CreateStructure writes them, with field names in place of the field ids they were given.
    public class StructureSheetsTests
    {
        /// <summary>
        /// Lays out one row in header order, taking the first value given for each column and ""
        /// for the rest; a missing column yields a default tuple whose null Value becomes "".
        /// Example: header [a, b, c] with (b, "x") gives ["", "x", ""].
        /// </summary>
        private static object[] Row(string[] header, params (string Column, string Value)[] values) =>
            header.Select(h => (object)(values.FirstOrDefault(v => v.Column == h).Value ?? "")).ToArray();

        /// <summary>
        /// Turns a space-separated header and the rows, each a list of (column, value) pairs, into
        /// cells for WorkbooksDocumentsTests.AddSheet.
        /// </summary>
        private static void Sheet(XLWorkbook workbook, string name, string header, params (string, string)[][] rows)
        {
            // Split on single spaces, so a doubled space would add an empty column name.
            string[] columns = header.Split(' ');
            // Every row gets one cell per header column, so unnamed columns stay blank rather than
            // shifting the cells.
            WorkbooksDocumentsTests.AddSheet(workbook, name, columns, rows.Select(r => Row(columns, r)).ToArray());
        }

        /// <summary>
        /// Each piece ends in a space before the +, so the last name of one piece and the first of
        /// the next stay separate after Split.
        /// </summary>
        private const string StructureColumns = "Servername database_name table_name column_name data_type length_precision allow_nulls is_identity " +
            "default_value IsComputed Formula IsCompressed IsEncrypted is_pk indexname FieldName FieldType ModuleID GroupName NestedTab ValueType " +
            "ReadServername ReadDbname ReadTabname ReadColname IsAPICall APIURL";
        /// <summary>
        /// Only a few of these columns get values below; the rest stay blank.
        /// </summary>
        private const string TabsColumns = "ModuleID GroupName GroupSeq NestedTab NestedSeq Bgcolor fontcolor FontSize ClsIcon Nest_Bgcolor Nest_fontcolor " +
            "Nest_FontSize Nest_ClsIcon IsShowYearlyBalance IsAddMore IsAccordion IsStepper IsUpdateTabWise IsTableDisplay IsTimeLine Height Width " +
            "SubMenuHeight SubMenuWidth IsFileUpload IsReport LinkedFieldID IsAPICall APIUrl TabType Activecolor InActivecolor OuterActiveColor " +
            "OuterInactiveColor outertabtype Fontname Nest_fontname Isbold IsItalic IsUnderline Nest_Isbold Nest_IsItalic Nest_IsUnderline Hovercolor " +
            "Nest_Hovercolor nestdtabsecbgcolor";
        /// <summary>
        /// Header of the ReportStructure sheet; the test sets about a dozen of these columns.
        /// </summary>
        private const string ReportColumns = "Moduleid Field_column_name table_name Fieldname NestedTab Buttonortab Reportname Dbname Tablename Colname " +
            "JoinFormula JoinName Tabseq Formfields IsBaseTable Alias IsFilterCondition IsUseDefaultValueFilter DefaultValueFilter OperationPerform " +
            "IsCalcApply CalcField CalcApplyType CalcRangefrom CalcRangeto Remarks IsChartColumn IsLegend ChartColumnname ChartColor Servername " +
            "IsorderBy IsDescending IsDbnameDynamic DbnameFieldId IsYearaddinDb IsDBYearisFin PeriodFieldforDb IsAggFuncApply IsSum IsMax IsMin " +
            "IsAvg IsCount IsCaseApply CaseApplied Casediffcolname IsStaticcol IsNestedQuery";

        // The name of the field that column (a field id) of the row names.
        private static string Name(string column) => $"(SELECT f.FieldName FROM TabViewFields f WHERE f.FieldID = {column} AND f.ModuleID = @m)";

        private static string Rows(string sql, string module) => (string)Db.Scalar("CommonDB_For_UI", sql, ("@m", module));

        /// <summary>
        /// Stores a DROPDOWN, a TEXTAREA, a BUTTON and a TABLE field, so the field names read back
        /// from the metadata tables are distinct.
        /// </summary>
        [Fact]
        public async Task TheStructureWorkbooksColumnTypesAndMetadataSheetsLandInTheModulesTables()
        {
            // The admin's user id goes into the request body and the token into the bearer header.
            var (userid, token) = await WorkbooksDocumentsTests.Admin();
            // The 8 hex digits keep table names apart across runs; Next's upper bound is
            // exclusive, so module ids run 800000 to 899998. Column puts its extra pairs after the
            // base ones, and Row keeps the first match, so extras can add columns but never
            // override a base one.
            string table = "Orders" + Guid.NewGuid().ToString("N").Substring(0, 8), module = new Random().Next(800000, 899999).ToString();
            (string, string)[] Column(string column, string type, string size, string field, string fieldType, params (string, string)[] more) =>
                new[] { ("Servername", "CLOUD"), ("database_name", "CommonDB_For_UI"), ("table_name", table), ("column_name", column), ("data_type", type),
                    ("length_precision", size), ("FieldName", field), ("FieldType", fieldType), ("ModuleID", module), ("GroupName", "Order"), ("NestedTab", "Main") }.Concat(more).ToArray();
            // ButtonFields and the dependencies also hold the designer's fields, numbered from 1 in their own table
            // (DynamicFormTests): this module's fields (the next FieldID of TabViewFields) are numbered far above them.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFields (FieldID, ModuleID) SELECT GREATEST(IFNULL(MAX(t.FieldID), 0), 900000000) + 1, @m FROM TabViewFields t", ("@m", module));
            // The workbook is disposed once its bytes are on disk.
            using (var workbook = new XLWorkbook())
            {
                // The last two rows have no column_name, and the column list checked below has
                // only seven entries, so those two rows add fields but no table columns.
                Sheet(workbook, "Structure", StructureColumns,
                    Column("RecID", "INT", "", "Rec ID", "TEXTBOX", ("allow_nulls", "NO"), ("is_identity", "YES"), ("is_pk", "PK")),
                    Column("Qty", "INT", "", "Qty", "DROPDOWN"), Column("Rate", "DECIMAL", "10,2", "Rate", "TEXTBOX"),
                    Column("Total", "", "", "Total", "TEXTBOX", ("IsComputed", "YES"), ("Formula", "[Qty]*[Rate]")),
                    Column("Notes", "NVARCHAR", "MAX", "Notes", "TEXTAREA"), Column("Photo", "VARCHAR", "10", "", "", ("IsCompressed", "YES")),
                    Column("Secret", "INT", "", "", "", ("IsEncrypted", "YES")), Column("", "", "", "Save", "BUTTON"), Column("", "", "", "Items", "TABLE"));
                // The sheet names columns, and the asserts below expect the fields' ids in the
                // table.
                Sheet(workbook, "DEPENDENT", "Moduleid table_name column_name Subcolumn MainColValue SubFieldName FieldVisible",
                    new[] { ("Moduleid", module), ("table_name", table), ("column_name", "Qty"), ("Subcolumn", "Rate"), ("MainColValue", "5"), ("SubFieldName", "Rate"), ("FieldVisible", "YES") });
                // Visibility YES and IsOuter no are read back as 1 and 0.
                Sheet(workbook, "TABVISIBILITY", "Moduleid table_name column_name tabname FieldValue Visibility IsOuter",
                    new[] { ("Moduleid", module), ("table_name", table), ("column_name", "Qty"), ("tabname", "Pricing"), ("FieldValue", "5"), ("Visibility", "YES"), ("IsOuter", "no") });
                // ParentColname is kept as text, and the asserts also expect it as the parent's
                // field id.
                Sheet(workbook, "PARENTFIELDS", "Moduleid table_name column_name ParentColname",
                    new[] { ("Moduleid", module), ("table_name", table), ("column_name", "Rate"), ("ParentColname", "Qty") });
                // colindex 2 is expected in PrintIndex.
                Sheet(workbook, "DROPDOWNSPLIT", "Moduleid table_name column_name othercolname colindex",
                    new[] { ("Moduleid", module), ("table_name", table), ("column_name", "Qty"), ("othercolname", "Notes"), ("colindex", "2") });
                // Only the group, the nested tab, their sequence numbers and TabType are set.
                Sheet(workbook, "TABS", TabsColumns, new[] { ("ModuleID", module), ("GroupName", "Order"), ("GroupSeq", "1"), ("NestedTab", "Main"), ("NestedSeq", "2"), ("TabType", "GRID") });
                Sheet(workbook, "BarbuttonMaster", "ModuleID ButtonText Iconclass ApiURL ValueType Seqno PopupHeight PopupWidth FontSize FontName Bgcolor FontColor IsBold IsUnderline IsItalic",
                    new[] { ("ModuleID", module), ("ButtonText", "Approve"), ("ValueType", "APPROVE"), ("Seqno", "3"), ("Bgcolor", "#00aa00"), ("IsBold", "1"), ("IsUnderline", "0"), ("IsItalic", "0") });
                // Fieldname Items names the TABLE field of the Structure sheet; it is expected
                // back as the row's ButtonID.
                Sheet(workbook, "TableFormatting", "Moduleid Fieldname Nestedtab fontsize Align IsBold IsItallic IsUnderLine FontName bgcolor fontcolor Clsicon Clsiconcolor RowHeight IsCheckboxreq",
                    new[] { ("Moduleid", module), ("Fieldname", "Items"), ("Nestedtab", "Main"), ("Align", "right"), ("IsBold", "1"), ("IsItallic", "0"), ("IsUnderLine", "0"), ("RowHeight", "28"), ("IsCheckboxreq", "1") });
                // Links the Save button to the Qty column's field.
                Sheet(workbook, "ButtonFields", "ModuleID Fieldname Nestedtab table_name Field_column_name",
                    new[] { ("ModuleID", module), ("Fieldname", "Save"), ("Nestedtab", "Main"), ("table_name", table), ("Field_column_name", "Qty") });
                // colindex 3 is expected in readcolindexindt.
                Sheet(workbook, "ButtonResponseFields", "ModuleID Fieldname Nestedtab table_name Field_column_name colindex",
                    new[] { ("ModuleID", module), ("Fieldname", "Save"), ("Nestedtab", "Main"), ("table_name", table), ("Field_column_name", "Rate"), ("colindex", "3") });
                // Total is expected back as FieldID, and the Save button as button_tbid.
                Sheet(workbook, "ReportStructure", ReportColumns,
                    new[] { ("Moduleid", module), ("Field_column_name", "Total"), ("table_name", table), ("Fieldname", "Save"), ("NestedTab", "Main"), ("Buttonortab", "BUTTON"),
                        ("Reportname", "Order book"), ("Dbname", "CommonDB_For_UI"), ("Tablename", table), ("Colname", "Total"), ("Tabseq", "1"), ("IsSum", "1") });
                // Written before the call because CreateStructure is sent only the user id.
                File.WriteAllBytes(Path.Combine(Site.Root, ".run", "Fenravel", "structure.xlsx"), WorkbooksDocumentsTests.Bytes(workbook));
            }

            var (_, answer) = await Site.PostJson("api/Login/CreateStructure", new { Userid = userid }, token);

            Assert.True((bool)answer["Issuccess"]);
            // INT maps to int(11) and DECIMAL 10,2 to decimal(10,2). NVARCHAR MAX, the computed
            // Total and the encrypted Secret become longtext, and the compressed Photo becomes
            // longblob despite VARCHAR 10.
            Assert.Equal("RecID int(11) NO PRI -, Qty int(11) YES  NULL, Rate decimal(10,2) YES  NULL, Total longtext YES  NULL, Notes longtext YES  NULL, Photo longblob YES  NULL, Secret longtext YES  NULL", WorkbooksDocumentsTests.Columns("CommonDB_For_UI", table));
            // Leaves RecID and Total unset, so the next line shows how they are filled.
            Db.Scalar("CommonDB_For_UI", $"INSERT INTO {table} (Qty, Rate) VALUES (4, 2.50)");
            // RecID is the first identity value, 1, and Total comes out as 4 × 2.50 = 10.00.
            Assert.Equal("1 10.00", Db.Scalar("CommonDB_For_UI", $"SELECT CONCAT_WS(' ', RecID, Total) FROM {table}"));
            // Updateby compared with userid gives 1 in MySQL; YES for FieldVisible becomes 1.
            Assert.Equal("Qty 5 Rate Rate 1 1 1", Rows($"SELECT CONCAT_WS(' ', {Name("d.MainFieldID")}, d.MainColValue, {Name("d.SubcolID")}, d.SubFieldName, d.FieldVisible, d.IsActive, d.Updateby = '{userid}') FROM DynamicModuleDependentFields d WHERE d.ModuleID = @m", module));
            Assert.Equal("Qty Pricing 5 1 0", Rows($"SELECT CONCAT_WS(' ', {Name("t.Fieldid")}, t.tabname, t.FieldValue, t.Visibility, t.IsOuter) FROM TabVisibility t WHERE t.Moduleid = @m", module));
            Assert.Equal("Rate Qty Qty", Rows($"SELECT CONCAT_WS(' ', {Name("p.FieldID")}, {Name("p.ParentID")}, p.ParentColname) FROM DynamicParentFields p WHERE p.ModuleID = @m", module));
            Assert.Equal("Qty Notes 2", Rows($"SELECT CONCAT_WS(' ', {Name("s.Fieldid")}, {Name("s.PrintinFieldid")}, s.PrintIndex) FROM FieldsSplitPrint s WHERE s.Moduleid = @m", module));
            // TabID > 0 gives 1 whenever an id was assigned, so the check does not depend on its
            // exact value.
            Assert.Equal("1 Order 1 Main 2 GRID", Rows("SELECT CONCAT_WS(' ', t.TabID > 0, t.GroupName, t.GroupSeq, t.NestedTab, t.NestedSeq, t.TabType) FROM TabViewSequence t WHERE t.ModuleID = @m", module));
            Assert.Equal("1 Approve APPROVE 3 #00aa00 1", Rows("SELECT CONCAT_WS(' ', b.ButtonID > 0, b.buttontext, b.Valuetype, b.Seqno, b.Bgcolor, b.IsBold) FROM RecordBarButtons b WHERE b.ModuleID = @m", module));
            // Shows the Items field's id stored as ButtonID along with the styling.
            Assert.Equal("Items right 1 28 1", Rows($"SELECT CONCAT_WS(' ', {Name("t.ButtonID")}, t.Align, t.IsBold, t.RowHeight, t.IsCheckboxreq) FROM TableStyle t WHERE t.ModuleID = @m", module));
            Assert.Equal("Save Qty", Rows($"SELECT CONCAT_WS(' ', {Name("b.buttonID")}, {Name("b.FieldID")}) FROM ButtonFields b WHERE b.ModuleID = @m", module));
            // The Fieldname column keeps the button's name as text next to its id.
            Assert.Equal("Save Rate 3 Save", Rows($"SELECT CONCAT_WS(' ', {Name("b.buttonID")}, {Name("b.FieldID")}, b.readcolindexindt, b.Fieldname) FROM ButtonResponseFields b WHERE b.ModuleID = @m", module));
            // Seq > 0 gives 1 whenever a sequence number was assigned; IsSum 1 comes from the
            // sheet.
            Assert.Equal("1 Order book Total Total Save 1 1", Rows($"SELECT CONCAT_WS(' ', r.Seq > 0, r.Reportname, r.Colname, {Name("r.FieldID")}, {Name("r.button_tbid")}, r.Tabseq, r.IsSum) FROM Reports_Structure r WHERE r.Moduleid = @m", module));
            // The module opens on the record screen: its main column from the key, the bar button of its sheet.
            var (_, screen) = await Site.PostJson("api/Login/AutoCall", new { Userid = userid, ModuleID = module, RecordID = "1" }, token);
            // RecID was marked PK, which makes it the main column.
            Assert.Equal("RecID", (string)screen["MainCol"]);
            // Single also checks that there is exactly one bar button.
            Assert.Equal("Approve", (string)screen["barbuttons"].Single()["BarButtonName"]);
        }
    }
}
