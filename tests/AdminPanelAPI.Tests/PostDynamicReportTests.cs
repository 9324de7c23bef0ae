/*
 * Tests PostDynamic's report builder, which turns rows of DynamicReportParts into a query. The
 * rows are FROM (table and alias), SELECT (columns), WHERE (a column compared to a posted field's
 * value) and ORDER. The test writes its own definition, runs it with a posted city, and checks the
 * rows, their order and the TableWidth entries it returns. A module and button with no definition
 * rows show the failure answer.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // PostDynamic's report builder (TEMPDATA): a button's report built from the definition rows that
    // ProcessReport hands back, run on the posted fields, with its columns' widths kept for the next call.
    public class PostDynamicReportTests
    {
        [Fact]
        public async Task AReportButtonRunsTheQueryItsDefinitionBuildsOnThePostedFields()
        {
            string userid = Db.NewStaff("Pw-report-1"), token = await Site.Token(userid, "Pw-report-1");
            string city = "City " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // R2 is inserted before R1 so that the R1, R2 order in the answer can only come from
            // the ORDER part.
            foreach (var lead in new[] { "R2", "R1" })
                Db.Scalar("INSURANCE", "INSERT INTO leads (LeadID, city) VALUES (@l, @c)", ("@l", lead + city), ("@c", city));
            // A lead in another city that the WHERE part on field 11 must leave out.
            Db.Scalar("INSURANCE", "INSERT INTO leads (LeadID, city) VALUES ('R3', 'Elsewhere')");
            // Clears any definition left by an earlier run, so duplicate parts cannot add columns
            // or conditions.
            Db.Scalar("CommonDB_For_UI", "DELETE FROM DynamicReportParts WHERE ModuleID = '354' AND ButtonID = '2845'");
            Db.Scalar("CommonDB_For_UI", "INSERT INTO DynamicReportParts (ModuleID, ButtonID, Part, Alias, dbname, tablename, Colname, Fieldid, OperationPerform) VALUES " +
                "('354', '2845', 'FROM', 'a', 'INSURANCE', 'leads', '', '', ''), ('354', '2845', 'SELECT', 'a', '', '', 'LeadID', '', ''), " +
                "('354', '2845', 'SELECT', 'a', '', '', 'city', '', ''), ('354', '2845', 'WHERE', 'a', '', '', 'city', '11', '='), " +
                "('354', '2845', 'ORDER', 'a', '', '', 'LeadID', '', '')");
            object Post(string module, string button) => new { Userid = userid, ModuleID = module, ButtonID = button, PostedJson = new[] { new { FieldID = "11", FieldName = "City", FieldValue = city } } };

            var (_, body) = await Site.PostJson("api/Login/PostDynamic", Post("354", "2845"), token);
            Assert.Equal("Success", (string)body["Message"]);
            // Result columns are named alias_column, so LeadID selected under alias a comes back
            // as a_LeadID.
            Assert.Equal(new[] { "R1" + city, "R2" + city }, body["Table"].Select(r => (string)r["a_LeadID"]).ToArray());
            // Widths are compared after an ordinal sort because the test does not check their
            // order, only one entry per selected column.
            Assert.Equal(new[] { "a_LeadID", "a_city" }, body["TableWidth"].Select(c => (string)c["Colname"]).OrderBy(c => c, StringComparer.Ordinal).ToArray());

            // A module and button with no definition reach the same builder and fail there.
            (_, body) = await Site.PostJson("api/Login/PostDynamic", Post("987654", "1"), token);
            // The failure is reported in remarks, and no column widths come back.
            Assert.Equal("Fail", (string)body["remarks"]);
            Assert.Empty(body["TableWidth"]);
        }
    }
}
