/*
 * Describes a dynamic UI field to save for a user. The description covers where the field sits
 * (module, row, column, sections), where its data lives (database, table, column), where its
 * choices come from (a static value list or a value database, table and column), and which fields
 * and sections depend on its value. ButtonDetails attaches a button with its operation, colour and
 * optional upload path, and links fields to database columns through ButtonFields. Many members
 * carry NullValueHandling.Ignore, which only drops string and list members that are null; int and
 * bool members are never null, so they are always written.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models
{
    /// <summary>
    /// A single save: default section id and name, one field, one button and the list of sections,
    /// with an ErrorMessage slot.
    /// </summary>
    public class SaveFieldRequest
    {
        public string Userid { get; set; }
        public int DefaultSectionID { get; set; }
        public string DefaultSectionName { get; set; }
        public DynamicUIFields dynamicuifields { get; set; }
        public ButtonDetails buttondetail { get; set; }
        public List<UISections> UiSections { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class DynamicUIFields
    {
        /// <summary>
        /// ModuleID and FieldID are ints, so a missing id reads as 0 and cannot be told apart from
        /// an explicit 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ModuleID { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int FieldID { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string FieldName { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string inputtype { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string PlaceHolder_Label { get; set; }
        /// <summary>
        /// IsMandatory, IsAutoFill, IsCalender and DefaultVisibility all read as false when the
        /// JSON omits them.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsMandatory { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsAutoFill { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsCalender { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool DefaultVisibility { get; set; }
        /// <summary>
        /// Row_IDX and Col_IDX place the field in a grid. If both are omitted, the position reads
        /// as row 0, column 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Row_IDX { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Col_IDX { get; set; }
        /// <summary>
        /// DBColumnName, Tabname and DBName name where the field's value is stored. They are plain
        /// strings, and nothing here checks that they exist.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DBColumnName { get; set; }
        /// <summary>
        /// DependentCol is a flag kept apart from the dependentFields list, and the model does not
        /// require one when the other is set.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool DependentCol { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Tabname { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DBName { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsActive { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int MainFieldID { get; set; }
        /// <summary>
        /// A plain int with no enum or range declared. It is sent alongside both staticfieldvalue
        /// and the value_dbname, value_tablename and ValueColumnname strings, and all of these may
        /// be set at once.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Values_static_db_api_computed { get; set; }
        /// <summary>
        /// List order follows the JSON array; Seqno is only a number on each entry and nothing here
        /// sorts by it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public List<StaticFieldsValue> staticfieldvalue { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string value_dbname { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string value_tablename { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ValueColumnname { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SearchColumn { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SearchValueDropDown { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool AutoIDDisplay { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsClickEventAvailable { get; set; }
        /// <summary>
        /// FieldHeight and FieldWidth are strings, so any units or percent signs pass through as
        /// text.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string FieldHeight { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string FieldWidth { get; set; }
        /// <summary>
        /// IsToolTip and ToolTipText are set independently, so text can be present while the flag
        /// is false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsToolTip { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ToolTipText { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsCheckinDependentTable { get; set; }
        /// <summary>
        /// Unlike this list property, the members of DependentFields have no JsonProperty
        /// attribute, so their null strings are written as null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public List<DependentFields> dependentFields { get; set; }
        /// <summary>
        /// ConditionalFields and ConditionalFieldsColumns are single strings, not lists.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ConditionalFields { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ConditionalFieldsColumns { get; set; }
        /// <summary>
        /// colspan and Align are strings, unlike the int grid indexes above.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string colspan { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Align { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsHeaderField { get; set; }
        /// <summary>
        /// IsForMail and sectionsLists have no JsonProperty attribute, so a null sectionsLists is
        /// written as null rather than dropped.
        /// </summary>
        public bool IsForMail { get; set; }
        public List<SectionsList> sectionsLists { get; set; }
        /// <summary>
        /// Each entry pairs a field id and value with a section id, name and visibility flag.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public List<DependentSectiononFieldValue> dependentSectiononFieldValues { get; set; }
    }
    /// <summary>
    /// Only the two string members can be dropped when null; buttonFields has no attribute, so a
    /// null list is written as null.
    /// </summary>
    public class ButtonDetails
    {
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ButtonOperation { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Buttoncolorcode { get; set; }
        /// <summary>
        /// IsButtonforFileUpload and UploadPathforfile are independent, so the path may be set
        /// while the flag is false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsButtonforFileUpload { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string UploadPathforfile { get; set; }
        
        public List<ButtonFields> buttonFields { get; set; }
    }


    /// <summary>
    /// Links a button id and field id to a database, table and column name. None of its members has
    /// a JsonProperty attribute.
    /// </summary>
    public class ButtonFields
    {
        public int buttonID { get; set; }
        public int FieldID { get; set; }
        public bool IsActive { get; set; }
        public string DBname { get; set; }
        public string Tabname { get; set; }
        public string Colname { get; set; }
    }
    /// <summary>
    /// MainFieldID and MainColValue identify the controlling field and its value; SubcolID with
    /// Tabname and Dbname names the dependent column's location.
    /// </summary>
    public class DependentFields
    {
        public int MainFieldID { get; set; }
        public string MainColValue { get; set; }

        public int ModuleID { get; set; }
        public int SubcolID { get; set; }
        public string Tabname { get; set; }
        public string Dbname { get; set; }
        public bool IsActive { get; set; }
        public bool FieldVisible { get; set; }
        /// <summary>
        /// InsertCheck and FieldVisible are separate flags, and both read as false when omitted.
        /// </summary>
        public bool InsertCheck { get; set; }
    }

    /// <summary>
    /// IsActive and Seqno are always written despite Ignore because they are value types; only a
    /// null Value is left out.
    /// </summary>
    public class StaticFieldsValue
    {
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Value { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsActive { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Seqno { get; set; }

    }

    public class DependentSectiononFieldValue
    {
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int MainFieldID { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string MainFieldValue { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SectionID { get; set; }
        /// <summary>
        /// SectionName alone lacks the attribute, so it is the one member here written out as null.
        /// </summary>
        public string SectionName { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool SectionVisibility { get; set; }
    }

    /// <summary>
    /// Sec_RowIDX and Sec_ColIDX place the section itself, separately from a field's Row_IDX and
    /// Col_IDX.
    /// </summary>
    public class SectionsList
    {
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SectionID { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SectionName { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Sec_RowIDX { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Sec_ColIDX { get; set; }
    }
}
