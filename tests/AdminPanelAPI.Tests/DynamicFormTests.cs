/*
 * Builds a complete lead form for each test through NewForm, then drives it the way an end user
 * would. The tests load the screen by menu id, click the state to fill the city list, post answers
 * to the save button, and ask the value-source routes for drop-down values. Form carries the ids,
 * token and tag that NewForm creates, and the tag keeps every name and state value apart from
 * other runs. Setup the designer routes don't cover, such as styles, dependency rules and product
 * mappings, is written straight into CommonDB_For_UI with Db.Scalar before the route is called.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // The dynamic form as its users meet it: a module designed through the designer's routes (a lead form
    // with an auto ID, a state drop-down and a city drop-down that follows the state), filled in and saved,
    // and the value sources its controls read.
    public class DynamicFormTests
    {
        /// <summary>
        /// Holds what NewForm created so each test can reach the user, token, menu, module, field
        /// ids and the two state names.
        /// </summary>
        private class Form
        {
            /// <summary>
            /// Tag is eight hex characters from a Guid. StateA and StateB end with it, so searches
            /// and lookups by value only match this form's leads.
            /// </summary>
            public string Userid, Token, Tag, StateA, StateB;
            public int MenuId, ModuleId, LeadField, StateField, CityField, ButtonId;
        }

        /// <summary>
        /// Like DesignerTests.Post, it keeps only the body. Tests that need the status or an
        /// unusual route call Site.PostJson directly.
        /// </summary>
        private static async Task<JToken> Post(string route, string token, object body) => (await Site.PostJson("api/Login/" + route, body, token)).Body;

        /// <summary>
        /// Builds a DROPDOWN field with empty lists, then lays extra over it with With. Under
        /// JObject.Merge's default settings, arrays are concatenated, so an extra list such as
        /// staticfieldvalue simply replaces the empty default.
        /// </summary>
        private static object Field(int moduleId, string name, string column, int row, object extra) => JObject.FromObject(new
        {
            ModuleID = moduleId, FieldID = 0, FieldName = name, inputtype = "DROPDOWN", PlaceHolder_Label = name, DefaultVisibility = true, Row_IDX = row,
            Col_IDX = 1, DBColumnName = column, Tabname = "leads", DBName = "INSURANCE", IsActive = true, FieldHeight = "30", FieldWidth = "200",
            sectionsLists = new object[0], dependentFields = new object[0], dependentSectiononFieldValues = new object[0], staticfieldvalue = new object[0]
        }).With(extra);

        /// <summary>
        /// Saves the field, then takes the last entry of GetFieldID. This relies on the newest
        /// field being listed last, so fields must be saved one at a time in order.
        /// </summary>
        private static async Task<int> SaveField(Form f, object field)
        {
            await Post("Insert_Save_FinalMappingFields", f.Token, new { f.Userid, dynamicuifields = field });
            return (int)(await Post("GetFieldID", f.Token, new { f.Userid, f.ModuleId }))["fields"].Last()["FieldID"];
        }

        // A lead form under a menu of its own, with leads of two states of its own in INSURANCE.
        private static async Task<Form> NewForm()
        {
            var f = new Form { Tag = Guid.NewGuid().ToString("N").Substring(0, 8) };
            f.Userid = Db.NewStaff("Pw-form-1");
            f.Token = await Site.Token(f.Userid, "Pw-form-1");
            // The menu id is random between 1000000 and int.MaxValue. GetDynamicUI finds the form
            // by MenuID, so each form needs a menu id of its own.
            f.MenuId = new Random().Next(1000000, int.MaxValue);
            (f.StateA, f.StateB) = ("Karnataka " + f.Tag, "Kerala " + f.Tag);
            string name = "Leads " + f.Tag;
            // The code gives some fixed module and field ids (296, 456, 1893, 3342 ...) branches of their own: new ones are numbered past them.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO Modules (ModuleID, ModuleName) SELECT 10000, '' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM Modules WHERE ModuleID >= 10000)");
            // IsIDGenerate with IDPrefix "LD" produces the auto ID checked at 374. IDTypeSearch
            // carries the tag, and SeoPageTitle is read back as the page title.
            await Post("Add_UpdateModuleDetails", f.Token, new { f.Userid, PanelID = 0, ModuleID = 0, ModuleName = name, IsActive = true, MenuID = f.MenuId,
                IDPrefix = "LD", IDTypeSearch = "LEAD" + f.Tag, IsIDGenerate = true, SeoPageTitle = "New lead" });
            f.ModuleId = (int)(await Post("GetModuleList", f.Token, new { f.Userid }))["modules"].Single(m => (string)m["ModuleName"] == name)["ModuleID"];
            await Post("Add_UpdateSectionDetails", f.Token, new { f.Userid, f.ModuleId, SectionID = 0, SectionName = "Customer", IsActive = true });
            int section = Convert.ToInt32(Db.Scalar("CommonDB_For_UI", "SELECT SectionID FROM DynamicModuleSections WHERE ModuleID = @m", ("@m", f.ModuleId)));
            var inSection = new[] { new { SectionID = section, SectionName = "Customer", Sec_RowIDX = 1, Sec_ColIDX = 1 } };

            // WHERE NOT EXISTS makes this seed row go in only once, however many forms or runs
            // follow.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO DynamicModuleFields (FieldID, ModuleID, FieldName) SELECT 10000, 0, '' FROM DUAL " +
                "WHERE NOT EXISTS (SELECT 1 FROM DynamicModuleFields f WHERE f.FieldID >= 10000)");
            // A TEXT field with AutoIDDisplay, whose single value is the generated lead ID.
            f.LeadField = await SaveField(f, Field(f.ModuleId, "Lead ID", "LeadID", 1, new { inputtype = "TEXT", AutoIDDisplay = true }));
            // A state DROPDOWN with two static values (source 1) and a click event. Its
            // ClickEventURL drives the city list.
            f.StateField = await SaveField(f, Field(f.ModuleId, "State", "state", 2, new { IsClickEventAvailable = true, Values_static_db_api_computed = 1, sectionsLists = inSection,
                staticfieldvalue = new[] { new { Value = f.StateA, IsActive = true, Seqno = 1 }, new { Value = f.StateB, IsActive = true, Seqno = 2 } } }));
            // The city field reads its values from INSURANCE.leads.city (source 3), filtered on
            // the state column. MainFieldID ties it to the state field as its parent.
            f.CityField = await SaveField(f, Field(f.ModuleId, "City", "city", 3, new { MainFieldID = f.StateField, Values_static_db_api_computed = 3,
                value_dbname = "INSURANCE", value_tablename = "leads", ValueColumnname = "city", SearchColumn = "state" }));
            var button = new { f.ModuleId, FieldName = "Save", inputtype = "BUTTON", IsActive = true, Row_IDX = 4, Col_IDX = 1, sectionsLists = new object[0], dependentSectiononFieldValues = new object[0] };
            // The first save creates the button so that its id can be read. The anonymous type has
            // no FieldID, so each save adds one through With on a fresh JObject.
            await Post("Insert_Save_FinalMappingFields", f.Token, new { f.Userid, dynamicuifields = JObject.FromObject(button).With(new { FieldID = 0 }), buttondetail = new { ButtonOperation = "SAVE", buttonFields = new object[0] } });
            f.ButtonId = (int)(await Post("GetFieldID", f.Token, new { f.Userid, f.ModuleId }))["fields"].Last()["FieldID"];
            var saves = new[] { f.LeadField, f.StateField, f.CityField }.Select(id => new { buttonID = f.ButtonId, FieldID = id, IsActive = true, DBname = "", Tabname = "", Colname = "" });
            // The second save uses the button's own id, because each buttonFields entry names
            // buttonID. This links the three fields the button stores.
            await Post("Insert_Save_FinalMappingFields", f.Token, new { f.Userid, dynamicuifields = JObject.FromObject(button).With(new { FieldID = f.ButtonId }), buttondetail = new { ButtonOperation = "SAVE", buttonFields = saves } });

            // Three leads give StateA two cities, Mysuru and Hubli, and StateB one, Kochi. The
            // city drop-down and the distinct-value routes read these rows.
            foreach (var (state, city) in new[] { (f.StateA, "Mysuru"), (f.StateA, "Hubli"), (f.StateB, "Kochi") })
                Db.Scalar("INSURANCE", "INSERT INTO leads (state, city) VALUES (@s, @c)", ("@s", state), ("@c", city));
            return f;
        }

        /// <summary>
        /// Reads one string property from each element of a list under an item, keeping the list's
        /// order.
        /// </summary>
        private static string[] Values(JToken item, string list, string value) => item[list].Select(v => (string)v[value]).ToArray();

        [Fact]
        public async Task FillingInTheFormClickingTheStateAndSavingStoresTheLead()
        {
            var f = await NewForm();
            // A DROPDOWN style for the module applies to both State and City. Isbold 1 comes back
            // as IsBold true, and Lato as FontName.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO UIStyles (ModuleID, inputtype, bgcolorcode, FontName, Isbold) VALUES (@m, 'DROPDOWN', '#eef', 'Lato', 1)", ("@m", f.ModuleId));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO UICommonStyle (ModuleID, bgcolorcode, pagecolor) VALUES (@m, '#fff', '#ddd')", ("@m", f.ModuleId));

            // GetDynamicUI takes MenuID and Userid in the query and no body.
            var ui = await Post("GetDynamicUI?MenuID=" + f.MenuId + "&Userid=" + f.Userid, f.Token, null);
            Assert.Equal(f.ModuleId, (int)ui["ModuleID"]);
            Assert.Equal("New lead", (string)ui["pageheaderclass"]["SeoPageTitle"]);
            Assert.Equal("Customer", (string)ui["UiSections"].Single()["SectionName"]);
            Assert.Equal("#ddd", (string)ui["commonstyle"]["pagecolor"]);
            var items = ui["uiitems"].ToDictionary(i => (string)i["FieldName"]);
            // The expected ID is "LD", then the current year, then the month as DateTime gives it
            // without padding, then counter 1 for this new form.
            string leadId = "LD" + DateTime.Now.Year + DateTime.Now.Month + "1";
            Assert.Equal(leadId, (string)items["Lead ID"]["uiitemsvalues"].Single()["UIValue"]);
            // "Select" is mapped to "" for sorting, so it comes first, followed by Karnataka then
            // Kerala, whatever order the server used.
            Assert.Equal(new[] { "Select", f.StateA, f.StateB }, Values(items["State"], "uiitemsvalues", "UIValue").OrderBy(v => v == "Select" ? "" : v));
            Assert.True((bool)items["State"]["uIstyleItems"]["IsBold"]);
            Assert.Equal("Lato", (string)items["City"]["uIstyleItems"]["FontName"]);
            Assert.Equal(1, (int)items["State"]["sectionsLists"].Single()["Sec_RowIDX"]);
            // The save button lists its fields in the order they were linked at 352.
            Assert.Equal(new[] { f.LeadField, f.StateField, f.CityField }, items["Save"]["uibuttonfields"].Select(b => (int)b["FieldID"]));

            // Removing the site address and the slash after it leaves a relative route. The
            // escaped state is appended as the value, so the URL must end where the value goes, as
            // the explicit form at 455 shows.
            string click = ((string)items["State"]["ClickEventURL"]).Substring(Site.Url.Length + 1) + Uri.EscapeDataString(f.StateA);
            var clicked = (await Site.PostJson(click, new { requiredFields = new object[0] }, f.Token)).Body;
            var city = clicked["clickeventitems"].Single();
            Assert.Equal(f.CityField, (int)city["FieldID"]);
            // Only StateA's cities appear, Hubli and Mysuru, with "Select". Kochi belongs to
            // StateB.
            Assert.Equal(new[] { "Hubli", "Mysuru", "Select" }, Values(city, "clickeventitemvalues", "UIValue").OrderBy(v => v));

            // The city contains double quotes, to check that they survive being JSON inside a JSON
            // string and then stored.
            var answers = new { uiresponse = new[] { new { FieldID = f.LeadField.ToString(), FieldValue = leadId + f.Tag }, new { FieldID = f.StateField.ToString(), FieldValue = f.StateA }, new { FieldID = f.CityField.ToString(), FieldValue = "Udupi \"Temple Town\"" } } };
            string submit = ((string)items["Save"]["ButtonEventURL"]).Substring(Site.Url.Length + 1);
            // ButtonJsonstring holds the answers as a serialized string, not a nested object.
            var saved = (await Site.PostJson(submit, new { ButtonJsonstring = JsonConvert.SerializeObject(answers), Filename = "" }, f.Token)).Body;
            Assert.Equal("Success", (string)saved["Message"]);
            // The row is found by the submitted lead ID and state, and the quoted city must come
            // back unchanged.
            Assert.Equal("Udupi \"Temple Town\"", Db.Scalar("INSURANCE", "SELECT city FROM leads WHERE LeadID = @id AND state = @s", ("@id", leadId + f.Tag), ("@s", f.StateA)));

            // This route's body uses lowercase userid.
            var autofill = await Post("GetAutoFillValues", f.Token, new { userid = f.Userid, Dbname = "INSURANCE", Tabname = "leads", Colname = "LeadID" });
            Assert.Contains(leadId + f.Tag, autofill["values"].Select(v => (string)v["Value"]));

            var (status, sum) = await Site.PostJson("api/Login/Calculate", new { f.Userid, OldValue = "1200.50", Value = "300" }, f.Token);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(370, (int)sum["FieldID"]);
            // The two strings are added as numbers: 1200.50 + 300 gives "1500.50".
            Assert.Equal("1500.50", (string)sum["Value"]);
        }

        [Fact]
        public async Task ValueSourcesListDistinctValuesMappedValuesControlsAndAutoCallFields()
        {
            var f = await NewForm();
            // The tag matches both state names. childfields lists City because its MainFieldID is
            // the state field.
            var states = await Post("GetDistinctValues", f.Token, new { f.Userid, Dbname = "INSURANCE", Tabname = "leads", Colname = "state", f.ModuleId, FieldID = f.StateField, SearchText = f.Tag });
            Assert.Equal(new[] { f.StateA, f.StateB }, states["colvalues"].Select(v => (string)v["Colvalue"]).OrderBy(v => v));
            Assert.Equal(f.CityField, (int)states["childfields"].Single()["FieldID"]);
            // A split-print row tells the state values to carry the city field's value as well.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO FieldsSplitPrint (Moduleid, Fieldid, PrintinFieldid, PrintIndex) VALUES (@m, @s, @c, 1)", ("@m", f.ModuleId), ("@s", f.StateField), ("@c", f.CityField));
            var printed = await Post("GetDistinctValues", f.Token, new { f.Userid, Dbname = "INSURANCE", Tabname = "leads", Colname = "state", f.ModuleId, FieldID = f.StateField, SearchText = "Kerala " + f.Tag });
            // The search matches only Kerala, whose single lead gives "Kerala tag|Kochi", with the
            // state and city joined by a bar.
            Assert.Equal(f.StateB + "|Kochi", (string)printed["colvalues"].Single()["Colvalue"]);

            // Each request gets its own response, in the same order, so [0] holds the states and
            // [1] the cities.
            var bulk = await Post("GetDistinctValuesBulk", f.Token, new { f.Userid, valueReqs = new[] { new { Dbname = "INSURANCE", Tabname = "leads", Colname = "state" }, new { Dbname = "INSURANCE", Tabname = "leads", Colname = "city" } } });
            Assert.Contains(f.StateB, bulk["valueResps"][0]["colvalues"].Select(v => (string)v["Colvalue"]));
            Assert.Contains("Kochi", bulk["valueResps"][1]["colvalues"].Select(v => (string)v["Colvalue"]));

            // A product mapping names the database, table, column and a connection name.
            // GetValuesForUI reads the values through it.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO UIDistinctValueMapping (productname, dbname, Tabname, Colname, constr) VALUES (@p, 'INSURANCE', 'leads', 'state', 'InsuranceCon')", ("@p", "Motor " + f.Tag));
            var mapped = await Post("GetValuesForUI", f.Token, new { f.Userid, Product = "Motor " + f.Tag });
            Assert.Contains(f.StateA, mapped["colvalues"].Select(v => (string)v["Colvalue"]));

            Db.Scalar("CommonDB_For_UI", "INSERT INTO UIControls (Productname, ControlName, ControlType, ControlValue, Seqno) VALUES (@p, 'Cover', 'DROPDOWN', 'Comprehensive', 2), (@p, 'Term', 'TEXT', '1 year', 1)", ("@p", "Motor " + f.Tag));
            var controls = await Post("GetWebControls", f.Token, new { f.Userid, Product = "Motor " + f.Tag });
            // The controls come back ordered by Seqno: Term (1) before Cover (2), the reverse of
            // their insert order.
            Assert.Equal(new[] { "Term", "Cover" }, controls["Controls"].Select(c => (string)c["ControlName"]));

            Db.Scalar("CommonDB_For_UI", "INSERT INTO ModuleTabStructure (FieldTabname, FieldName, ValueType, ReadServername, ReadDbname, ReadTabname, Readcolname) VALUES " +
                "(@t, 'City', 'DROPDOWN', 'PRINEREX', 'INSURANCE', 'leads', 'city'), (@t, 'Remarks', 'TEXT', '', '', '', '')", ("@t", "Address " + f.Tag));
            // Of the two rows, the DROPDOWN that names a read source gets values from leads.city,
            // while the TEXT row with empty source fields gets an empty list.
            var tab = (await Post("GetAutocallFields", f.Token, new { f.Userid }))["Tabdata"].Single(t => (string)t["Tabname"] == "Address " + f.Tag);
            Assert.Contains("Kochi", tab["fieldProperty"][0]["values"].Select(v => (string)v["Value"]));
            Assert.Empty(tab["fieldProperty"][1]["values"]);
        }

        /// <summary>
        /// Checks the rules that tie City to State: parent values filter the city list, dependency
        /// rows hide and name the city for one state, and clicks fill or clear the list.
        /// </summary>
        [Fact]
        public async Task ADependentFieldsValuesFollowItsParentsValue()
        {
            var f = await NewForm();
            // FieldVisible 0 for StateB is what makes IsDisplay false at 449.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO DynamicModuleDependentFields (ModuleID, MainFieldID, MainColValue, SubcolID, FieldVisible) VALUES (@m, @s, @v, @c, 0)",
                ("@m", f.ModuleId), ("@s", f.StateField), ("@v", f.StateB), ("@c", f.CityField));
            // IsOuter 1 puts the "Branches" tab under OuterTabVisibility for the StateB value.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabVisibility (Fieldid, Moduleid, tabname, FieldValue, Visibility, IsOuter) VALUES (@s, @m, 'Branches', @v, 1, 1)",
                ("@m", f.ModuleId), ("@s", f.StateField), ("@v", f.StateB));
            var parent = new[] { new { ParentID = f.StateField, ParentValue = f.StateB } };
            // parentFields limits the cities to leads whose state is StateB, so Kochi is listed
            // and Mysuru is not.
            var cities = await Post("GetDistinctValues", f.Token, new { f.Userid, Dbname = "INSURANCE", Tabname = "leads", Colname = "city", f.ModuleId, FieldID = f.CityField, SearchText = "", parentFields = parent });
            var cityValues = cities["colvalues"].Select(v => (string)v["Colvalue"]).ToArray();
            Assert.Contains("Kochi", cityValues);
            Assert.DoesNotContain("Mysuru", cityValues);

            var states = await Post("GetDistinctValues", f.Token, new { f.Userid, Dbname = "INSURANCE", Tabname = "leads", Colname = "state", f.ModuleId, FieldID = f.StateField, SearchText = "Kerala " + f.Tag });
            var kerala = states["colvalues"].Single();
            Assert.False((bool)kerala["visibilityfields"].Single()["IsDisplay"]);
            Assert.Equal("City", (string)kerala["fieldnamechange"].Single()["FieldName"]);
            Assert.Equal("Branches", (string)kerala["OuterTabVisibility"].Single()["Tabname"]);

            // A state with no leads ("Goa" plus the tag) gives "Select" followed by one empty
            // value. The order is kept as returned, with no sorting.
            foreach (var (state, expected) in new[] { (f.StateB, new[] { "Select", "Kochi" }), ("Goa " + f.Tag, new[] { "Select", "" }) })
            {
                var clicked = await Site.PostJson("api/Login/GetClickEventFieldData?FieldID=" + f.StateField + "&Userid=" + f.Userid + "&Value=" + Uri.EscapeDataString(state), new { requiredFields = new object[0] }, f.Token);
                Assert.Equal(expected, Values(clicked.Body["clickeventitems"].Single(), "clickeventitemvalues", "UIValue"));
            }
            // A cleared state lists the cities of every state.
            var cleared = await Site.PostJson("api/Login/GetClickEventFieldData?FieldID=" + f.StateField + "&Userid=" + f.Userid + "&Value=", new { requiredFields = new object[0] }, f.Token);
            Assert.Contains("Kochi", Values(cleared.Body["clickeventitems"].Single(), "clickeventitemvalues", "UIValue"));
        }

        [Fact]
        public async Task CalculateAddsTheOldAndNewValuesCountingBadNumbersAsNought()
        {
            // Kept only for its user and token: these Calculate calls do not use the form.
            var f = await NewForm();
            // "abc" counts as 0, so 0 + 5 gives "5". Next, 7.5 + (-10) gives "-2.5".
            Assert.Equal("5", (string)(await Site.PostJson("api/Login/Calculate", new { f.Userid, OldValue = "abc", Value = "5" }, f.Token)).Body["Value"]);
            Assert.Equal("-2.5", (string)(await Site.PostJson("api/Login/Calculate", new { f.Userid, OldValue = "7.5", Value = "-10" }, f.Token)).Body["Value"]);
            Assert.Equal("Invalid User", (string)(await Site.PostJson("api/Login/Calculate", new { Userid = "someone@else", OldValue = "1", Value = "1" }, f.Token)).Body["Error"]);
        }

        [Fact]
        public async Task AValueSourceOnAnotherDatabaseReadsThroughItsConnectionAndBadRequestsAreRefused()
        {
            var f = await NewForm();
            string caller = "agent-" + f.Tag;
            Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (cust_name, caller_id) VALUES ('Ravi', @c)", ("@c", caller));
            // This mapping points at OUTBOUNDCALLS under a connection name different from the
            // INSURANCE mapping at 418.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO UIDistinctValueMapping (productname, dbname, Tabname, Colname, constr) VALUES (@p, 'OUTBOUNDCALLS', 'call_data', 'caller_id', 'outbound')", ("@p", "Calls " + f.Tag));
            Assert.Contains(caller, (await Post("GetValuesForUI", f.Token, new { f.Userid, Product = "Calls " + f.Tag }))["colvalues"].Select(v => (string)v["Colvalue"]));
            // A product with no mapping gives a null colvalues, not an empty list.
            Assert.Equal(JTokenType.Null, (await Post("GetValuesForUI", f.Token, new { f.Userid, Product = "None " + f.Tag }))["colvalues"].Type);
            Assert.Contains(caller, (await Post("GetAutoFillValues", f.Token, new { userid = f.Userid, Dbname = "OUTBOUNDCALLS", Tabname = "call_data", Colname = "caller_id" }))["values"].Select(v => (string)v["Value"]));

            // A column name containing a semicolon is refused with a message before any values are
            // read.
            Assert.Equal("Invalid column, database or table name", (string)(await Post("GetAutoFillValues", f.Token, new { userid = f.Userid, Dbname = "INSURANCE", Tabname = "leads", Colname = "city;drop" }))["ErrorMessage"]);
            // Asking for the screen with another user's id gives null uiitems rather than an error
            // status.
            Assert.Equal(JTokenType.Null, (await Post("GetDynamicUI?MenuID=" + f.MenuId + "&Userid=someone@else", f.Token, null))["uiitems"].Type);
            var refused = await Site.PostJson("api/Login/ButtonEventData?Userid=someone@else&ButtonID=" + f.ButtonId + "&ButtonOperation=SAVE", new { ButtonJsonstring = "{}" }, f.Token);
            Assert.Equal("Invalid Userid", (string)refused.Body["ErrorMsg"]);
            Assert.Equal("SESSION EXPIRED OR INVALID USER", (string)(await Post("GetDistinctValuesBulk", f.Token, new { Userid = "someone@else", valueReqs = new object[0] }))["ErrorMessage"]);
            // GetAutocallFields refuses a mismatched user with HTTP 403. The other routes answer
            // 200 with an error field.
            Assert.Equal(HttpStatusCode.Forbidden, (await Site.PostJson("api/Login/GetAutocallFields", new { Userid = "someone@else" }, f.Token)).Status);
        }
    }

    /// <summary>
    /// Lets Field and the button setup in DynamicFormTests override default JSON properties inline.
    /// </summary>
    internal static class JObjectMerge
    {
        // The object with the given values laid over it.
        public static JObject With(this JObject target, object extra)
        {
            // Merge changes target itself, and returning it lets the call be chained. Properties
            // in extra replace matching ones, and arrays are concatenated under the default merge
            // settings.
            target.Merge(JObject.FromObject(extra));
            return target;
        }
    }
}
