/*
 * Response for a dynamically built view or export. It holds display switches, page size, borders,
 * padding and file settings, header and footer rows of formatted cells, and form fields. It also
 * holds a data table with per-column settings and per-cell styling, action buttons, chart data and
 * an optional encrypted form. Most scalars carry initializers, so a new response already has a
 * usable layout. Nested objects and lists have none and stay null until assigned. Several
 * formatting classes repeat the same font and alignment members, with defaults that differ by
 * class.
 */
using System;
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    /// <summary>
    /// DefaultTabSelected====> mention the fieldname for displaying default tab; 
    /// </summary>
    public class DynamicPostResp
    {
        public bool IsDetailPopupOpen { get; set; } = true;
        public string DefaultTabSelected { get; set; } = "";
        /// <summary>
        /// Defaults to a fixed nonzero ID rather than zero, so a response names that field unless
        /// the caller overrides it.
        /// </summary>
        public int FieldID { get; set; } = 1996;
        public bool TabVisibility { get; set; } = true;
        public string NestedTab { get; set; } = "Table";
        public bool NestedTabVisibility { get; set; } = true;
        /// <summary>
        /// Pageitemscnt (50) and IsPagination (true) are set independently, so turning pagination
        /// off leaves the count as it was.
        /// </summary>
        public int Pageitemscnt { get; set; } = 50;
        public bool IsPagination { get; set; } = true;
        public bool IsFreezeHeader { get; set; } = true;
        public bool InsideBorder { get; set; } = true;
        public bool OutsideBorder { get; set; } = false;
        public string HeaderBackground { get; set; } = "";
        public string FooterBackground { get; set; } = "";
        /// <summary>
        /// Padding values are strings such as "0.2" and "0.1", not numbers, so any unit or parsing
        /// is left to the consumer.
        /// </summary>
        public string Padleft { get; set; } = "0.2";
        public string Padright { get; set; } = "0.2";
        public string Padtop { get; set; } = "0.1";
        public string Padbottom { get; set; } = "0.1";
        public string BorderColor { get; set; } = "";
        public bool IscheckBoxReq { get; set; } = false;
        /// <summary>
        /// Filename defaults to "filename" with no extension, unlike the list response's default,
        /// which includes one.
        /// </summary>
        public string Filename { get; set; } = "filename";
        public string Base64string { get; set; } = "";
        public string Orientation { get; set; } = "LANDSCAPE";
        public List<Rowscols> HeaderRows { get; set; }
        public List<Rowscols> FooterRows { get; set; }
        public List<RespFields> fields { get; set; }
        public string Message { get; set; }
        public string remarks { get; set; }
        /// <summary>
        /// Table is a DataTable, so rows travel with their column schema, and TableWidth holds
        /// per-column settings that name their column in Colname.
        /// </summary>
        public System.Data.DataTable Table { get; set; }
        public List<tabwidarray> TableWidth { get; set; }
        public List<TabledataProperty> tableproperty { get; set; }
        public List<TableButtons> tablebuttons { get; set; }
        /// <summary>
        /// TableFormatting and tabledefaultcss have no initializer, so their inner defaults (header
        /// size "12", body size "20") apply only once an instance is created.
        /// </summary>
        public TableHeaderFormatting TableFormatting { get; set; }
        public Tableformatting tabledefaultcss { get; set; }
        public List<ChartDatum> ChartData { get; set; }
        public List<ChartID> Chartids { get; set; }
        public Popup_Drawer popupdrawersettings { get; set; }
        public bool IsEncrypted { get; set; }
        public string Encryptedtext { get; set; }
    }
    /// <summary>
    /// Per-column settings: width and height as strings, a display flag and input type, the server,
    /// database, table and column to read from, link settings, and value and color pairs.
    /// </summary>
    public class tabwidarray
    {
        public int ModuleID { get; set; }
        public string Colname { get; set; }
        public string ColWidth { get; set; }
        public string height { get; set; }
        public int ButtonID { get; set; }
        public string Fieldname { get; set; }
        public bool IsDisplay { get; set; }
        public string UpdateDate { get; set; }
        public string UserID { get; set; }
        public string Inputtype { get; set; }
        public string ReadServerName { get; set; }
        public string ReadDBName { get; set; }
        public string ReadtableName { get; set; }
        public string ReadcolumnName { get; set; }
        public bool IsLink { get; set; }
        public string Linkopencolumn { get; set; }
        /// <summary>
        /// Pairs a cell value with a color; this type defines no rule for matching them.
        /// </summary>
        public List<tabcolor> Colors { get; set; }

    }
    public class tabcolor
    {
        public string Value { get; set; }
        public string Color { get; set; }
    }
    /// <summary>
    /// Header text defaults: size "12", centered, Arial, with bold, italic and underline all on.
    /// Color strings start empty.
    /// </summary>
    public class TableHeaderFormatting
    {
        public string FontSize { get; set; } = "12";
        public string Align { get; set; } = "CENTER";
        public bool IsBold { get; set; } = true;
        public bool IsItallic { get; set; } = true;
        public bool IsUnderline { get; set; } = true;
        public string FontName { get; set; } = "Arial";
        public string bgcolor { get; set; } = "";
        public string FontColor { get; set; } = "";
    }
    public class TableButtons
    {
        public string ButtonName { get; set; }
        /// <summary>
        /// Defaults to a fixed absolute endpoint, so a button carries that URL unless a caller sets
        /// another.
        /// </summary>
        public string APIURL { get; set; } = "https://panel.example/api/Login/PostDynamic";
        /// <summary>
        /// Lists the columns tied to a button, each wrapped in its own object.
        /// </summary>
        public List<ColList> columnnames { get; set; }
    }
    public class ColList
    {
        public string Colname { get; set; }
    }
    /// <summary>
    /// One form field for the response. FieldID is a string here, unlike the integer FieldID on the
    /// response itself.
    /// </summary>
    public class RespFields
    {
        public string FieldID { get; set; }
        public string Value { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public bool Visibility { get; set; }
        public List<AddMoreValues> addmorevalues { get; set; }
        /// <summary>
        /// AddMoreGroup and IsAddMore sit beside the addmorevalues list, and nothing here ties the
        /// flag to that list being non-empty.
        /// </summary>
        public string AddMoreGroup { get; set; }
        public bool IsAddMore { get; set; }

    }
    /// <summary>
    /// One formatted header or footer cell. It holds text or an image (default 120 wide and 90
    /// high), an icon class, a display flag, position and padding, with text defaults matching the
    /// table header's.
    /// </summary>
    public class HeaderData
    {
        public string ItemValue { get; set; }
        public string FontSize { get; set; } = "12";
        public string Align { get; set; } = "CENTER";
        public bool IsBold { get; set; } = true;
        public bool IsItallic { get; set; } = true;
        public bool IsUnderline { get; set; } = true;
        public string FontName { get; set; } = "Arial";
        public string bgcolor { get; set; } = "";
        public string FontColor { get; set; } = "";
        public string IMGUrl { get; set; } = "";
        public string ImgHeight { get; set; } = "90";
        public string ImgWidth { get; set; } = "120";
        public string Clsicon { get; set; } = "pe-7s-timer";
        public string Clsiconcolor { get; set; } = "";
        public bool IsDisplay { get; set; } = true;
        /// <summary>
        /// Position is a string defaulting to "0".
        /// </summary>
        public string Position { get; set; } = "0";
        public string Padleft { get; set; } = "0.2";
        public string Padright { get; set; } = "0.2";
        public string Padtop { get; set; } = "0.1";
        public string Padbottom { get; set; } = "0.1";
        public string Bordercolor { get; set; } = "";
    }


    /// <summary>
    /// Styling for one table cell or merged block, addressed by row and column index. Row and
    /// column spans have no initializer, so they default to zero.
    /// </summary>
    public class TabledataProperty
    {
        public int rowindex { get; set; }
        public int colindex { get; set; }
        public int rowspan { get; set; }
        public int colspan { get; set; }
        public string FontSize { get; set; } = "20";
        public string Align { get; set; } = "CENTER";
        public bool IsBold { get; set; } = true;
        public bool IsItallic { get; set; } = true;
        public bool IsUnderline { get; set; } = true;
        public string FontName { get; set; } = "Arial";
        public string bgcolor { get; set; } = "";
        public string FontColor { get; set; } = "";
        public string Clsicon { get; set; } = "pe-7s-sun";
        public string Clsiconcolor { get; set; } = "";
        public string RowHeight { get; set; } = "10";

    }
    /// <summary>
    /// Default body-cell style with the same style members as the per-cell styling, minus the index
    /// and span members.
    /// </summary>
    public class Tableformatting
    {
        public string FontSize { get; set; } = "20";
        public string Align { get; set; } = "CENTER";
        public bool IsBold { get; set; } = true;
        public bool IsItallic { get; set; } = true;
        public bool IsUnderline { get; set; } = true;
        public string FontName { get; set; } = "Arial";
        public string bgcolor { get; set; } = "";
        public string FontColor { get; set; } = "";
        public string Clsicon { get; set; } = "pe-7s-sun";
        public string Clsiconcolor { get; set; } = "";
        public string RowHeight { get; set; } = "10";
    }
    /// <summary>
    /// A header or footer row: its index and the list of cells in it.
    /// </summary>
    public class Rowscols
    {
        public int Index { get; set; }
        public List<HeaderData> Data { get; set; }
    }

    /// <summary>
    /// Wraps one chart field ID so that a list of them can be sent.
    /// </summary>
    public class ChartID
    {
        public int FieldID { get; set; }
    }
}
