/*
 * Runs the admin designer routes end to end against a live site. Each test makes its own
 * administrator through Db.NewStaff and gets a token from Site.Token. It then writes through one
 * route and reads the result back through another, sometimes checking rows in CommonDB_For_UI
 * directly with Db.Scalar. Post prefixes api/Login/, sends the token and keeps only the body.
 * Names pass through Unique so that lookups by name with Single find exactly one row among those
 * left by earlier runs. Tests send id 0 to add a row and a real id to update it, so new ids are
 * read back from list routes or direct SELECTs.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // The admin designer: panels, menus and headers, modules with their fields and sections, field
    // properties, and the database browser, all written and read back through the routes.
    public class DesignerTests
    {
        /// <summary>
        /// Creates a fresh ADMINISTRATOR staff row and logs in with the same password. Each test
        /// therefore has its own user id and session, and the Userid it sends always matches its
        /// token.
        /// </summary>
        private static async Task<(string Userid, string Token)> Admin()
        {
            string userid = Db.NewStaff("Pw-design-1");
            return (userid, await Site.Token(userid, "Pw-design-1"));
        }

        /// <summary>
        /// Drops the status code. Tests that must check a refusal's status, as at 161, call
        /// Site.PostJson directly instead.
        /// </summary>
        private static async Task<JToken> Post(string route, string token, object body) => (await Site.PostJson("api/Login/" + route, body, token)).Body;

        /// <summary>
        /// Adds eight hex characters from a new Guid, for example "Ops 3f9a0c1b". This keeps names
        /// from colliding with rows from earlier runs, which would make Single throw.
        /// </summary>
        private static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Sending PanelID 0 asks for a new panel. The new id is not taken from this response: the
        /// panel list is searched for the unique name instead.
        /// </summary>
        private static async Task<int> NewPanel(string userid, string token, string name)
        {
            await Post("Add_UpdatePanelList", token, new { Userid = userid, PanelID = 0, PanelName = name, IsActive = true, Vertical = false, MainLogoURL = "/logo.png" });
            var list = await Post("GetPanelList", token, new { Userid = userid });
            return (int)list["panelLists"].Single(p => (string)p["PanelName"] == name)["PanelID"];
        }

        /// <summary>
        /// Works like NewPanel. ModuleID 0 adds a module, and the id is found by name in
        /// GetModuleList. The IDPrefix "LD" is what the module test checks first.
        /// </summary>
        private static async Task<int> NewModule(string userid, string token, string name)
        {
            await Post("Add_UpdateModuleDetails", token, new { Userid = userid, PanelID = 0, ModuleID = 0, ModuleName = name, IsActive = true, MenuID = 0, IDPrefix = "LD", IDTypeSearch = "" });
            var list = await Post("GetModuleList", token, new { Userid = userid });
            return (int)list["modules"].Single(m => (string)m["ModuleName"] == name)["ModuleID"];
        }

        /// <summary>
        /// Builds a DROPDOWN field body. Values_static_db_api_computed = 1 goes with the static
        /// values passed in. FieldID 0 adds a field, while an existing id updates it in place, as
        /// the bulk save of "Town" shows.
        /// </summary>
        private static object Field(int moduleId, int fieldId, string name, object[] sections, object[] values) => new
        {
            ModuleID = moduleId, FieldID = fieldId, FieldName = name, inputtype = "DROPDOWN", PlaceHolder_Label = name, IsMandatory = true,
            DefaultVisibility = true, Row_IDX = 1, Col_IDX = 1, DBColumnName = "city", Tabname = "leads", DBName = "INSURANCE", IsActive = true,
            Values_static_db_api_computed = 1, staticfieldvalue = values, FieldHeight = "30", FieldWidth = "200", colspan = "1", Align = "left",
            sectionsLists = sections, dependentFields = new object[0], dependentSectiononFieldValues = new object[0]
        };

        /// <summary>
        /// One panel is built up layer by layer: header items with their values, a main menu, a
        /// submenu that names a default table, and a menu header that groups the main menu.
        /// </summary>
        [Fact]
        public async Task APanelGetsHeaderItemsMainMenusSubmenusAndMenuHeaders()
        {
            var (userid, token) = await Admin();
            string name = Unique("Ops");
            int panelId = await NewPanel(userid, token, name);

            // The header item and its value are nested in the panel body. ItemID and ValueID 0
            // make both of them new rows in the same call.
            var saved = await Post("Update_AddPanelDetails", token, new
            {
                Userid = userid, PanelID = panelId, PanelName = name, IsActive = true, Vertical = true, MainLogoUrl = "/l2.png",
                panelheaderlist = new[] { new { ItemID = 0, ItemName = "Help", ItemType = "LINK", ItemIconPath = "/h.png", Seqno = 1, IsItemActive = true,
                    panelheaderitemvalue = new[] { new { ValueID = 0, DisplayValue = "Docs", ValuePathIconUrl = "/d.png", IsValueActive = true } } } }
            });
            // This route reports success as an empty ErrorMessage rather than a Resp text.
            Assert.Equal("", (string)saved["ErrorMessage"]);
            var details = await Post("GetPanelDetails", token, new { Userid = userid, PanelID = panelId });
            Assert.True((bool)details["Vertical"]);
            var item = details["panelheaderlist"].Single();
            Assert.Equal("Help", (string)item["ItemName"]);
            Assert.Equal("Docs", (string)item["panelheaderitemvalue"].Single()["DisplayValue"]);

            // A save with MainMenuID 0 answers "Added..". Saving under an existing id answers
            // "Updated..", as the next test shows.
            var added = await Post("Add_UpdateMainMenuList", token, new { Userid = userid, PanelID = panelId, MainMenuID = 0, MainMenuName = "Sales", IsActive = true, IconHeight = "16", IconWidth = "16", IconClassName = "fa", MenuSequenceNo = 1 });
            Assert.Equal("Added..", (string)added["Resp"]);
            // The panel is new, so its menu list holds only the menu just added.
            int mainMenuId = (int)(await Post("MainMenuList", token, new { Userid = userid, PanelID = panelId }))["mainMenuItems"].Single()["MainMenuID"];

            string submenu = Unique("Leads");
            await Post("Add_UpdateSubMenuList", token, new { Userid = userid, MainMenuID = mainMenuId, MenuID = 0, SubmenuName = submenu, IsActive = true, PanelID = panelId, DefaultDbname = "INSURANCE", DefaultTabname = "staff", PathUrl = "/leads" });
            // The submenu's id is read from the table directly, found by the submenu's unique
            // name.
            int menuId = Convert.ToInt32(Db.Scalar("CommonDB_For_UI", "SELECT MenuID FROM MenuItems WHERE SubmenuName = @name", ("@name", submenu)));
            // The tables listed come from DefaultDbname and DefaultTabname given when the submenu
            // was saved, so the expected pair is INSURANCE and staff.
            var tables = await Post("GetDBTablesofSubMenu", token, new { Userid = userid, menuitemsLists = new[] { new { MenuID = menuId } } });
            var db = tables["menuDBLists"].Single();
            Assert.Equal("INSURANCE", (string)db["MenuDbName"]);
            Assert.Equal("staff", (string)db["menuDbTables"].Single()["MenuDbTableName"]);

            // menuLists carries main menu ids under the name MenuID. Here it links the "Sales"
            // main menu to the new header.
            await Post("Add_UpdateMenuHeaderName", token, new { Userid = userid, MenuHeaderID = 0, MenuHeaderName = "Front office", IsActive = true, PanelID = panelId, menuLists = new[] { new { MenuID = mainMenuId } } });
            var header = (await Post("GetHeadersList", token, new { Userid = userid, PanelID = panelId }))["headersLists"].Single();
            Assert.Equal("Front office", (string)header["HeaderName"]);
            Assert.Equal("Sales", (string)header["mainMenuLists"].Single()["MainMenuName"]);
            var menu = (await Post("MainMenuList", token, new { Userid = userid, PanelID = panelId }))["mainMenuItems"].Single();
            // The link is stored on both sides: the header lists the menu, and the menu carries
            // the header's id.
            Assert.Equal((int)header["HeaderID"], (int)menu["HeaderID"]);
        }

        /// <summary>
        /// Covers saving under an existing id for panels, main menus and headers, and checks that a
        /// header update which lists no menus keeps the ones it already has.
        /// </summary>
        [Fact]
        public async Task SavingAgainUnderAnIdUpdatesAndHeadersGatherTheirMenus()
        {
            var (userid, token) = await Admin();
            string name = Unique("Back");
            int panelId = await NewPanel(userid, token, name);
            // The same PanelID changes the name and clears IsActive, and the route answers
            // "Updated..".
            var updated = await Post("Add_UpdatePanelList", token, new { Userid = userid, PanelID = panelId, PanelName = name + " 2", IsActive = false, Vertical = true, MainLogoURL = "" });
            Assert.Equal("Updated..", (string)updated["Resp"]);
            var panel = (await Post("GetPanelList", token, new { Userid = userid }))["panelLists"].Single(p => (int)p["PanelID"] == panelId);
            Assert.Equal(name + " 2", (string)panel["PanelName"]);
            Assert.False((bool)panel["IsActive"]);

            // Both menus get sequence number 1. The test does not depend on their order by
            // sequence.
            foreach (string menu in new[] { "Claims", "Renewals" })
                await Post("Add_UpdateMainMenuList", token, new { Userid = userid, PanelID = panelId, MainMenuID = 0, MainMenuName = menu, IsActive = true, MenuSequenceNo = 1 });
            var menus = (await Post("MainMenuList", token, new { Userid = userid, PanelID = panelId }))["mainMenuItems"];
            // The projection gives objects shaped like menuLists entries, so the array can be sent
            // as menuLists at 138 unchanged.
            var ids = menus.Select(m => new { MenuID = (int)m["MainMenuID"] }).ToArray();
            // ids[0] is taken to be "Claims", the first menu added. The names expected at 140
            // depend on MainMenuList keeping that order.
            await Post("Add_UpdateMainMenuList", token, new { Userid = userid, PanelID = panelId, MainMenuID = ids[0].MenuID, MainMenuName = "Claims desk", IsActive = true, MenuSequenceNo = 1 });
            await Post("Add_UpdateMenuHeaderName", token, new { Userid = userid, MenuHeaderID = 0, MenuHeaderName = "Service", IsActive = true, PanelID = panelId, menuLists = ids });
            var header = (await Post("GetHeadersList", token, new { Userid = userid, PanelID = panelId }))["headersLists"].Single();
            // The names are sorted before comparison, so the header's menu order does not matter.
            // The rename made at 137 shows through the header.
            Assert.Equal(new[] { "Claims desk", "Renewals" }, header["mainMenuLists"].Select(m => (string)m["MainMenuName"]).OrderBy(n => n).ToArray());

            // An empty menuLists on an update still keeps the two linked menus, as the count at
            // 146 shows.
            var renamed = await Post("Add_UpdateMenuHeaderName", token, new { Userid = userid, MenuHeaderID = (int)header["HeaderID"], MenuHeaderName = "Customer service", IsActive = true, PanelID = panelId, menuLists = new object[0] });
            Assert.Equal("Updated..", (string)renamed["Resp"]);
            var after = (await Post("GetHeadersList", token, new { Userid = userid, PanelID = panelId }))["headersLists"].Single();
            Assert.Equal("Customer service", (string)after["HeaderName"]);
            Assert.Equal(2, after["mainMenuLists"].Count());
        }

        /// <summary>
        /// Each designer route rejects a name that is too short, and routes reject a Userid that
        /// does not match the token. Depending on the route, the refusal text comes back under Resp
        /// or under ErrorMessage.
        /// </summary>
        [Fact]
        public async Task ShortNamesAndAnotherUsersIdAreRefused()
        {
            var (userid, token) = await Admin();
            // " ab " is refused just like "ab", so the surrounding spaces do not count toward the
            // name's length.
            Assert.Equal("Enter Panel Name", (string)(await Post("Add_UpdatePanelList", token, new { Userid = userid, PanelID = 0, PanelName = " ab " }))["Resp"]);
            Assert.Equal("Enter Main Menu Name", (string)(await Post("Add_UpdateMainMenuList", token, new { Userid = userid, MainMenuID = 0, MainMenuName = "ab" }))["Resp"]);
            Assert.Equal("Enter Submenu Name", (string)(await Post("Add_UpdateSubMenuList", token, new { Userid = userid, MenuID = 0, SubmenuName = "x" }))["Resp"]);
            Assert.Equal("Enter HeaderName", (string)(await Post("Add_UpdateMenuHeaderName", token, new { Userid = userid, MenuHeaderName = "h", menuLists = new object[0] }))["Resp"]);
            Assert.Equal("Enter Modulename", (string)(await Post("Add_UpdateModuleDetails", token, new { Userid = userid, ModuleName = "ab" }))["ErrorMessage"]);
            Assert.Equal("Enter SectionName", (string)(await Post("Add_UpdateSectionDetails", token, new { Userid = userid, SectionName = "ab" }))["ErrorMessage"]);
            // A value made only of spaces counts as empty.
            Assert.Equal("Enter Value", (string)(await Post("InsertStaticValues", token, new { Userid = userid, FieldID = 1, Value = "  " }))["Resp"]);
            Assert.Equal("Invalid Userid Please Check the Userid", (string)(await Post("GetPanelList", token, new { Userid = "someone@else" }))["ErrorMessage"]);
            // This route refuses with HTTP 403, and the body is the bare string "Invalid User"
            // rather than an object.
            var (status, body) = await Site.PostJson("api/Login/Updatefieldproperty", new { Userid = "someone@else", ModuleId = 1, fields = new object[0] }, token);
            Assert.Equal(HttpStatusCode.Forbidden, status);
            Assert.Equal("Invalid User", (string)body);
        }

        /// <summary>
        /// Follows one module from creation through update, a section, a DROPDOWN field with static
        /// values, then a bulk save that renames the field and adds a button.
        /// </summary>
        [Fact]
        public async Task AModuleGetsSectionsFieldsValuesAndButtons()
        {
            var (userid, token) = await Admin();
            string name = Unique("Leads");
            int moduleId = await NewModule(userid, token, name);
            var module = await Post("GetModuleDetails", token, new { Userid = userid, ModuleID = moduleId });
            Assert.Equal("LD", (string)module["IDPrefix"]);
            // The same ModuleID updates the module. The changed IDPrefix is not checked, but
            // DisplayTabular is read back as true.
            var updated = await Post("Add_UpdateModuleDetails", token, new { Userid = userid, PanelID = 0, ModuleID = moduleId, ModuleName = name, IsActive = true, MenuID = 0, IDPrefix = "LE", DisplayTabular = true });
            Assert.Equal("Updated..", (string)updated["Resp"]);
            Assert.True((bool)(await Post("GetModuleDetails", token, new { Userid = userid, ModuleID = moduleId }))["DisplayTabular"]);

            await Post("Add_UpdateSectionDetails", token, new { Userid = userid, ModuleID = moduleId, SectionID = 0, SectionName = "Contact", IsActive = true });
            // The module is new and has exactly one section, so the scalar query returns that
            // section's id.
            int sectionId = Convert.ToInt32(Db.Scalar("CommonDB_For_UI", "SELECT SectionID FROM DynamicModuleSections WHERE ModuleID = @m", ("@m", moduleId)));
            // Sec_ColIDX 2 is the value read back at 190 to show the placement was kept.
            var sections = new[] { new { SectionID = sectionId, SectionName = "Contact", Sec_RowIDX = 1, Sec_ColIDX = 2 } };
            var values = new[] { new { Value = "Pune", IsActive = true, Seqno = 1 } };
            var saved = await Post("Insert_Save_FinalMappingFields", token, new { Userid = userid, dynamicuifields = Field(moduleId, 0, "City", sections, values) });
            Assert.Equal("Success", (string)saved["Resp"]);
            // The module has only the City field so far, so Single gives its id.
            int fieldId = (int)(await Post("GetFieldID", token, new { Userid = userid, ModuleID = moduleId }))["fields"].Single()["FieldID"];
            // Delhi joins Pune with Seqno 2, and the details at 189 list them in that order.
            await Post("InsertStaticValues", token, new { Userid = userid, FieldID = fieldId, Value = "Delhi", IsActive = true, Seqno = 2 });

            var details = await Post("GetFieldIDDetails", token, new { Userid = userid, ModuleID = moduleId, FieldID = fieldId });
            Assert.Equal("City", (string)details["dynamicuifields"]["FieldName"]);
            Assert.Equal(new[] { "Pune", "Delhi" }, details["dynamicuifields"]["staticfieldvalue"].Select(v => (string)v["Value"]).ToArray());
            Assert.Equal(2, (int)details["dynamicuifields"]["sectionsLists"].Single()["Sec_ColIDX"]);
            // UiSections groups the fields under their section, so City appears as the only value
            // of "Contact".
            Assert.Equal(fieldId, (int)details["UiSections"].Single()["SectionsValues"].Single()["FieldID"]);

            // A BUTTON carries its operation and colour in buttondetail, with no database column
            // or static values.
            var button = new
            {
                dynamicuifields = new { ModuleID = moduleId, FieldID = 0, FieldName = "Save", inputtype = "BUTTON", IsActive = true, Row_IDX = 5, Col_IDX = 1, FieldHeight = "30", FieldWidth = "80",
                    sectionsLists = sections, dependentFields = new object[0], dependentSectiononFieldValues = new object[0] },
                buttondetail = new { ButtonOperation = "SAVE", Buttoncolorcode = "#00f", UploadPathforfile = "", buttonFields = new object[0] }
            };
            // Reusing City's fieldId makes this an update. The field is renamed "Town" with no
            // static values, so the module still holds two fields.
            var bulkField = new { dynamicuifields = Field(moduleId, fieldId, "Town", sections, new object[0]) };
            // The field and the button are saved in one call. The bulk details list Town first and
            // the button second.
            await Post("Insert_Save_BulkFinalMappingFields", token, new { Userid = userid, bulkRequests = new object[] { button, bulkField } });
            var bulk = (await Post("GetBulkFieldIDDetails", token, new { Userid = userid, ModuleID = moduleId }))["bulkFieldRequests"];
            Assert.Equal(new[] { "Town", "Save" }, bulk.Select(b => (string)b["dynamicuifields"]["FieldName"]).ToArray());
            Assert.Equal("SAVE", (string)bulk[1]["buttondetail"]["ButtonOperation"]);
            Assert.Single(bulk[0]["dynamicuifields"]["sectionsLists"]);
            // The new button's section row is kept under the id the button was given.
            int buttonId = (int)(await Post("GetFieldID", token, new { Userid = userid, ModuleID = moduleId }))["fields"].Single(f => (string)f["FieldName"] == "Save")["FieldID"];
            // GROUP_CONCAT over the active rows other than Town's must give exactly one pair. For
            // example, section 12 and button 57 give "12|57". A second row would add a comma and
            // another pair.
            Assert.Equal(sectionId + "|" + buttonId, Db.Scalar("CommonDB_For_UI", "SELECT GROUP_CONCAT(CONCAT(SectionID, '|', FieldID)) FROM DynamicModuleSectionFields WHERE ModuleID = @m AND FieldID <> @f AND IsActive = 1", ("@m", moduleId), ("@f", fieldId)));
        }

        /// <summary>
        /// Checks that DeleteFieldID removes a dropdown together with its static values, and also
        /// removes a button, leaving GetFieldID empty each time.
        /// </summary>
        [Fact]
        public async Task DeletingAFieldOrButtonTakesItOutOfTheModule()
        {
            var (userid, token) = await Admin();
            int moduleId = await NewModule(userid, token, Unique("Claims"));
            await Post("Insert_Save_FinalMappingFields", token, new { Userid = userid, dynamicuifields = Field(moduleId, 0, "Amount", new object[0], new[] { new { Value = "1", IsActive = true, Seqno = 1 } }) });
            int fieldId = (int)(await Post("GetFieldID", token, new { Userid = userid, ModuleID = moduleId }))["fields"].Single()["FieldID"];

            // InputType tells the route what kind of field is being deleted. The button is deleted
            // at 230 with "BUTTON".
            var deleted = await Post("DeleteFieldID", token, new { Userid = userid, ModuleID = moduleId, FieldID = fieldId, InputType = "DROPDOWN" });
            Assert.Equal("Success", (string)deleted["Resp"]);
            Assert.Empty((await Post("GetFieldID", token, new { Userid = userid, ModuleID = moduleId }))["fields"]);
            // COUNT(*) comes back as a long, so it is converted and compared with 0L.
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("CommonDB_For_UI", "SELECT COUNT(*) FROM DynamicModuleStaticValues WHERE fieldid = @f", ("@f", fieldId))));

            // This button has only the properties the save needs: no placement, size or section.
            await Post("Insert_Save_FinalMappingFields", token, new
            {
                Userid = userid,
                dynamicuifields = new { ModuleID = moduleId, FieldID = 0, FieldName = "Pay", inputtype = "BUTTON", IsActive = true, sectionsLists = new object[0], dependentSectiononFieldValues = new object[0] },
                buttondetail = new { ButtonOperation = "PAY", buttonFields = new object[0] }
            });
            int buttonId = (int)(await Post("GetFieldID", token, new { Userid = userid, ModuleID = moduleId }))["fields"].Single()["FieldID"];
            await Post("DeleteFieldID", token, new { Userid = userid, ModuleID = moduleId, FieldID = buttonId, InputType = "BUTTON" });
            Assert.Empty((await Post("GetFieldID", token, new { Userid = userid, ModuleID = moduleId }))["fields"]);
        }

        /// <summary>
        /// Places one TabViewFields field in four layouts through Updatefieldproperty, then renames
        /// it through Updatefieldpropertyv2.
        /// </summary>
        [Fact]
        public async Task FieldPropertiesPlaceAFieldOnScreenCardPdfAndSearch()
        {
            var (userid, token) = await Admin();
            // No module row is created. The field properties are keyed only by this random
            // ModuleID in the range 100000 to 999998, which keeps them apart from other runs.
            int moduleId = new Random().Next(100000, 999999);
            // Properties are sent as Keyname and KeyValue pairs. FieldID "0" asks for a new field
            // row.
            var props = new[] { new { Keyname = "ModuleID", KeyValue = moduleId.ToString() }, new { Keyname = "FieldID", KeyValue = "0" }, new { Keyname = "DBNAME", KeyValue = "INSURANCE" },
                new { Keyname = "TABNAME", KeyValue = "leads" }, new { Keyname = "COLNAME", KeyValue = "city" }, new { Keyname = "FieldType", KeyValue = "TEXT" } };
            // The route answers with a bare string, "Success" or "Fail", rather than an object.
            Assert.Equal("Success", (string)await Post("Updatefieldpropertyv2", token, new { Userid = userid, fieldProperty = props }));
            // The new field's id is read from the table, found by module, column and type.
            int fieldId = Convert.ToInt32(Db.Scalar("CommonDB_For_UI", "SELECT FieldID FROM TabViewFields WHERE ModuleID = @m AND Colname = 'city' AND FieldType = 'TEXT'", ("@m", moduleId)));

            // Type "" with Rownum, Colnum, Height, Width and Zindex sets the on-screen placement.
            await Post("Updatefieldproperty", token, new { Userid = userid, ModuleId = moduleId, Type = "", fields = new[] { new { FieldID = fieldId, Rownum = "2", Colnum = "3", Height = "40", Width = "120", Zindex = 2 } } });
            await Post("Updatefieldproperty", token, new { Userid = userid, ModuleId = moduleId, Type = "CARD", fields = new[] { new { FieldID = fieldId, CardRownum = 1, CardColnum = 2, Height = "2", Width = "3" } } });
            // Type "PDF" uses the PDF-prefixed values for the printed layout.
            await Post("Updatefieldproperty", token, new { Userid = userid, ModuleId = moduleId, Type = "PDF", fields = new[] { new { FieldID = fieldId, PDFRownum = "4", PDFColnum = "5", PDFHeight = "10", PDFWidth = "50" } } });
            // A second Type "" call that sends only Search-prefixed values places the field in
            // search and leaves the screen placement from 244 as it was.
            await Post("Updatefieldproperty", token, new { Userid = userid, ModuleId = moduleId, Type = "", fields = new[] { new { FieldID = fieldId, SearchRownum = "7", SearchColnum = "1", SearchHeight = "20", SearchWidth = "90" } } });
            // Traced in column order: screen 2, 3, 40 and zindex 2; card 1 and 2; PDF 4, 5 and 10;
            // search row 7 and IsSearch 1. Height stays 40 after the card and search calls.
            // CONCAT_WS skips NULL columns, so a missing value would shift every later part.
            Assert.Equal("2|3|40|2|1|2|4|5|10|7|1", Db.Scalar("CommonDB_For_UI", "SELECT CONCAT_WS('|', Rownum, Colnum, Height, zindex, CardRownum, CardColnum, PDFRownum, PDFColnum, PDFHeight, SearchRownum, IsSearch) FROM TabViewFields WHERE FieldID = @f AND ModuleID = @m", ("@f", fieldId), ("@m", moduleId)));

            // With the field's real id, a single FieldName pair renames the existing row.
            var again = new[] { new { Keyname = "ModuleID", KeyValue = moduleId.ToString() }, new { Keyname = "FieldID", KeyValue = fieldId.ToString() }, new { Keyname = "FieldName", KeyValue = "Town" } };
            Assert.Equal("Success", (string)await Post("Updatefieldpropertyv2", token, new { Userid = userid, fieldProperty = again }));
            Assert.Equal("Town", Db.Scalar("CommonDB_For_UI", "SELECT FieldName FROM TabViewFields WHERE FieldID = @f AND ModuleID = @m", ("@f", fieldId), ("@m", moduleId)));
            // Without a FieldID pair the route answers "Fail".
            var none = new[] { new { Keyname = "ModuleID", KeyValue = moduleId.ToString() }, new { Keyname = "FieldName", KeyValue = "x" } };
            Assert.Equal("Fail", (string)await Post("Updatefieldpropertyv2", token, new { Userid = userid, fieldProperty = none }));
        }

        /// <summary>
        /// Reads the database browser's three levels: databases, tables of one database, and
        /// columns of the listed tables.
        /// </summary>
        [Fact]
        public async Task TheBrowserListsDatabasesTablesAndColumns()
        {
            var (userid, token) = await Admin();
            // Names are lowercased before checking, so the test does not depend on the case the
            // server reports. The mysql system database must not appear.
            var databases = (await Post("LoadDatabases", token, new { Userid = userid, type = "" }))["Databases"].Select(d => ((string)d["DatabaseName"]).ToLowerInvariant()).ToList();
            Assert.Contains("commondb_for_ui", databases);
            Assert.DoesNotContain("mysql", databases);
            var tables = (await Post("LoadDatabaseTables", token, new { Userid = userid, type = "", databaseName = "CommonDB_For_UI" }))["Tables"].Select(t => ((string)t["ColValue"]).ToLowerInvariant()).ToList();
            Assert.Contains("panellist", tables);
            // staff lives in INSURANCE, where Db.NewStaff writes it, so it must not be listed
            // under CommonDB_For_UI.
            Assert.DoesNotContain("staff", tables);
            var columns = (await Post("LoadDatabaseTableColumns", token, new { Userid = userid, type = "", databaseName = "CommonDB_For_UI", tablelist = new[] { new { Tablename = "PanelList" } } }))["ColumnsList"];
            Assert.Contains("PanelName", columns.Select(c => (string)c["ColumnName"]));
            // Every column returned belongs to PanelList, the only table asked for.
            Assert.All(columns, c => Assert.Equal("panellist", ((string)c["TableName"]).ToLowerInvariant()));
            Assert.Equal("commondb_for_ui", ((string)columns[0]["Dbname"]).ToLowerInvariant());
        }

        /// <summary>
        /// ConnectDB and GetDBTables answer only for one fixed set of connection details. Any other
        /// password or database gives "Details Incorrect".
        /// </summary>
        [Fact]
        public async Task ConnectDBAcceptsOnlyItsOwnTestServer()
        {
            var (userid, token) = await Admin();
            var db = new { Userid = userid, DbUrl = "http:\\localhost:1234", DbType = 1, UserName = "sa", DbPass = "test123" };
            // Exactly two databases are listed, in this order.
            Assert.Equal(new[] { "MYDB1", "TESTDB" }, (await Post("ConnectDB", token, db))["dbLists"].Select(d => (string)d["Dbname"]).ToArray());
            // "mydb1" is accepted although it is listed as "MYDB1", so the database name is
            // matched without regard to case.
            var tables = await Post("GetDBTables", token, new { db.Userid, db.DbUrl, db.DbType, db.UserName, db.DbPass, DBName = "mydb1" });
            Assert.Equal(new[] { "tab1", "tab2" }, tables["table"].Select(t => (string)t["Tablename"]).ToArray());
            Assert.Equal("Details Incorrect", (string)(await Post("ConnectDB", token, new { db.Userid, db.DbUrl, db.DbType, db.UserName, DbPass = "wrong" }))["ErrorMessage"]);
            // A database outside the fixed list is refused with the same message as a wrong
            // password.
            Assert.Equal("Details Incorrect", (string)(await Post("GetDBTables", token, new { db.Userid, db.DbUrl, db.DbType, db.UserName, db.DbPass, DBName = "other" }))["ErrorMessage"]);
        }
    }
}
