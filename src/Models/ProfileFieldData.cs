/*
 * Data shapes for a configurable profile screen. ProfileFieldData describes one field: its place
 * in the form, search, PDF and card layouts, its styling, validation, storage and read locations,
 * drawer or popup behavior, formulas, API calls and nested structures. Initializers fill in any
 * style or layout value that is not supplied. Small helper classes carry its lists of chart data,
 * dependent and button field IDs, JSON tags, dropdown splits and add-more values. The file also
 * holds request and response shapes for vendor tagging of mail, WhatsApp messages and year-wise
 * party or vendor ledgers, which reference none of the profile classes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography.X509Certificates;

namespace AdminPanelAPI.Models
{
    public class ProfileFieldData
    {
        /// <summary>
        /// FieldID is a string here, while ButtonFieldsUpload, DependentFieldsUpload and
        /// Dropdownsplit hold field IDs as int, so matching them needs a conversion.
        /// </summary>
        public string  FieldID {  get; set; }
        public string  FieldName { get; set; }
        public int     Moduleid { get; set; }
        public string  Fieldbgcolor { get; set; }
        public string  TextFontname { get; set; }
        /// <summary>
        /// Styling defaults apply to any field created without explicit styling. Colors are hex
        /// strings, and FontSize is the string "14", not a number.
        /// </summary>
        public string  Bgcolor { get; set; } = "#e6e4dc";
        public string  fontcolor { get; set; } = "#0a0904";
        public string  FontSize { get; set; } = "14";
        public string  Fontname { get; set; } = "Forte";
        /// <summary>
        /// Main-grid and search coordinates are ints, while the PDF and card coordinates further
        /// down are strings, so they cannot be compared without parsing.
        /// </summary>
        public int     Rownum { get; set; }
        public int     Colnum { get; set; }   
        public int     SearchRownum { get; set; }       
        public int     SearchColnum { get; set; }
        public string  SearchHeight { get; set; }
        public string  SearchWidth { get; set; }
        public string  PDFRownum { get; set; }
        public string  PDFColnum { get; set; }
        public string  PDFHeight { get; set; }
        public string  PDFWidth { get; set; }
        /// <summary>
        /// Borders are on unless IsBorderApply is cleared, and bordercolor has no initializer, so
        /// it stays null unless set.
        /// </summary>
        public bool    IsBorderApply { get; set; } = true;
        public string bordercolor { get; set; } 
        /// <summary>
        /// The pattern and its message are separate properties with no defaults; either one can be
        /// null on its own.
        /// </summary>
        public string  Regex { get; set; }
        public string  RegexMessage { get; set; }
        public string  Linkmoduleid { get; set; }
        /// <summary>
        /// LinkOpenType defaults to DRAWER, and the drawer settings further down default to RIGHT
        /// and "80", so a field that sets none of them gets that combination.
        /// </summary>
        public string  LinkOpenType { get; set; } = "DRAWER";
        public string  StructureModuleID { get; set; }
        public string  FieldValue { get; set; }
        public string  FieldType { get; set; }
        public string  ValueType { get; set; }
        public bool     IsReadonly { get; set; }
        /// <summary>
        /// This write-side location set (server, database, table, column) is kept apart from the
        /// Read* set further down, so the two can name different places.
        /// </summary>
        public string  ServerName { get; set; }
        public string  Dbname { get; set; }
        public string  Tabname { get; set; }
        public string  Colname { get; set; }
        public string  Link { get; set; }
        public string  Linkcol { get; set; }
        /// <summary>
        /// TimelineData is a DataTable rather than a typed list, so its columns are known only at
        /// run time.
        /// </summary>
        public DataTable TimelineData  { get; set; }
        public bool     IsSideDrawer { get; set; }
        public bool     IsPopUpOpen { get; set; }
        /// <summary>
        /// Shape defaults to an empty string rather than null.
        /// </summary>
        public string  Shape { get; set; } = "";
        public bool    IsEdit { get; set; }
        public string  EditIconclass { get; set; }
        public bool IsMainCol { get; set; }
        public string Align { get; set; }
        public bool    IsFormulaApply { get; set; } = false;
        /// <summary>
        /// Formula holds Formulas entries and has no initializer, so it stays null even when
        /// IsFormulaApply is set, until a list is assigned.
        /// </summary>
        public List<Formulas> Formula { get; set; }
        public string  ParentIDFormula { get; set; }
        public bool IscalcapiCall { get; set; }
        public string  SideDrawerPos { get; set; } = "RIGHT";
        public string  SideDrawerWidth { get; set; } = "80";
        public string  Height { get; set; }
        public string  Width { get; set; }
        public string  LabelDirection { get; set; }
        public bool    IsFieldNamePrint { get; set; } = false;
        /// <summary>
        /// Fields are mandatory and visible by default, so a field only becomes optional or hidden
        /// when these flags are cleared.
        /// </summary>
        public bool    IsMandatory { get; set; } = true;
        public bool    IsWatermarkPrint { get; set; } = false;
        /// <summary>
        /// WatermarkText starts empty rather than null, so it can be used as a string even when
        /// IsWatermarkPrint is off.
        /// </summary>
        public string  WatermarkText { get; set; } = "";
        public bool    DefaultVisible { get; set; } = true;
        public string  MWidth { get; set; }
        /// <summary>
        /// Zindex starts at 0 when not supplied.
        /// </summary>
        public int     Zindex { get; set; } = 0;
        public string  ToolTip { get; set; }
        public string  msgbox { get; set; }
        public bool    IsConfirmCheck { get; set; } = false;
        public bool    IsSplit { get; set; } = false;
        /// <summary>
        /// Free-form name and value tag pairs, kept beside NewJson, which is a separate raw string.
        /// </summary>
        public List<JsonTags> jsonTags { get; set; }
        public string NewJson { get; set; }
        public List<DependentFieldsUpload> dependentFieldsUploads { get; set; }
        public List<ButtonFieldsUpload> buttonFields { get; set; }
        /// <summary>
        /// These filter coordinates are strings that default to "0", unlike the int Rownum and
        /// Colnum above.
        /// </summary>
        public string Rownumfilter {get;set;}="0";
        public string Colnumfilter {get;set;}="0";
        public List<Dropdownsplit> DropDownSplitData { get; set; }
        public string ClsIcon { get; set; } = "pe-7s-sun";
        /// <summary>
        /// Parent field IDs wrapped in ParentFields1 objects; the list is null unless assigned.
        /// </summary>
        public List<ParentFields1> parentFields { get; set; }
        /// <summary>
        /// IsAddMore comes with AddMoreGroup and addmorevalues; all of them are independent
        /// properties, and only IsAddMore has a default.
        /// </summary>
        public bool    IsAddMore { get; set; } = false;
        public string  AddMoreGroup { get; set; }
        /// <summary>
        /// API call settings: two URL strings, a method string and the apifields DataTable, whose
        /// columns are fixed only at run time.
        /// </summary>
        public bool    IsAPICall { get; set; }
        public string  APIURL { get; set; }
        public string  APIURL2 { get; set; }
        public string  APIMethod { get; set; }
        public DataTable apifields { get; set; }
        public List<AddMoreValues> addmorevalues { get; set; }
        /// <summary>
        /// Popup size defaults are strings that both read "1000".
        /// </summary>
        public string PopupHeight { get; set; }= "1000";
        public string PopupWidth { get; set; }= "1000";
        /// <summary>
        /// A second text styling set with no defaults, separate from the Fontname, FontSize and
        /// fontcolor defaults above.
        /// </summary>
        public string TextFontSize { get; set; }
        public string TextFontColor { get; set; }
        public string TextBgcolor { get; set; }
        public string TextAlignment { get; set; }
        public bool IsTextBold { get; set; }
        public bool IsTextItalic { get; set; }
        public bool IsTextUnderLine { get; set; }
        public List<ChartDatum> ChartData  { get; set; }
        public string ControlImageUrl { get; set; }
        public string ControlImageHeight { get; set; }
        public string ControlImageWidth { get; set; }
        /// <summary>
        /// Card placement, span and background values are all strings, apart from the IsCardApply
        /// flag.
        /// </summary>
        public bool IsCardApply { get; set; }
        public string  CardAlign { get; set; }
        public string  CardRowspan { get; set; }
        public string  CardColspan { get; set; }
        public string  CardRownum { get; set; }
        public string  CardColnum { get; set; }
        public string  CardBackgroundImg { get; set; }
        public string  CardBackgroundImgHeight { get; set; }
        public string  CardBackgroundImgWidth { get; set; }
        public string  ReadServername { get; set; }
        public string  ReadDbname { get; set; }
        public string  ReadTabname { get; set; }
        public string  ReadColname { get; set; }
        /// <summary>
        /// These bold, italic and underline flags are separate properties from IsTextBold,
        /// IsTextItalic and IsTextUnderLine; nothing here keeps the two sets in sync.
        /// </summary>
        public bool    IsBold { get; set; }
        public bool    IsItallic { get; set; }
        public bool IsUnderline { get; set; }
        /// <summary>
        /// CardFields reuses ButtonFieldsUpload, so each card entry is just an int FieldID.
        /// </summary>
        public List<ButtonFieldsUpload> CardFields { get; set; }
        /// <summary>
        /// Child fields are held as ProfileFields, which is a different type from ProfileFieldData.
        /// </summary>
        public List<ProfileFields> NestedStructure { get; set; }
        public bool IsReportCol { get; set; }
        public bool IsPDFCol { get; set; } = false;
        public bool MarkasFilter { get; set; }
        /// <summary>
        /// Future dates are off by default, and EndDate defaults to a fixed date string in
        /// year-month-day form.
        /// </summary>
        public bool EnableFutureDate { get; set; } = false;
        public string EndDate { get; set; } = "2025-11-27";
    }
     /// <summary>
     /// Chart column values are decimal, and their Color defaults to a hex string when not given.
     /// </summary>
     public class ChartColumn 
    {
        public string Colname { get; set; }
        public decimal Value { get; set; }
        public string Color { get; set; } = "#f0df13";
    }
    /// <summary>
    /// One named series, holding its list of ChartColumn values.
    /// </summary>
    public class ChartDatum 
    {

        public string Name { get; set; }
        public List<ChartColumn> Columns { get; set; }
        
    }
    /// <summary>
    /// This class and the single-int classes below each wrap one ID, so a list of them serializes
    /// as objects with one key each rather than as a plain number array.
    /// </summary>
    public class ParentFields1{  
        public int ParentID { get; set; }
    }
    public class ButtonFieldsUpload 
    {
        public int FieldID { get; set; }            
    }

    public class DependentFieldsUpload
    {
        public int FieldID {  get; set; }
    }

    public class JsonTags
    {
        public string Tagname { get; set; }
        public string TagValue { get; set; }
    }

    public class Dropdownsplit
    {
        /// <summary>
        /// Index gives the position linked to FieldID.
        /// </summary>
        public int FieldID { get; set; }
        public int Index { get; set; }
    }
    public class AddMoreValues
    {
        /// <summary>
        /// Each entry ties one FieldValue to a field, identified by FieldID_N and FieldName_N, at
        /// position ValIndex.
        /// </summary>
        public int ValIndex { get; set; }
        public string FieldValue { get; set; }
        public int FieldID_N { get; set; }
        public string FieldName_N { get; set; }
    }

    public class PDFSizes
    {
        /// <summary>
        /// Page type and dimensions are all strings.
        /// </summary>
        public string PageType { get; set; }
        public string PageHeight { get; set; }
        public string PageWidth { get; set; }

    }

    /// <summary>
    /// Tagging request for one mail message. The optional strings default to empty, but Userid,
    /// Msgnum, FolderName, VendorName and VendorTag have no initializer and are null unless sent.
    /// </summary>
    public class VendorTagRequest
    {
        public string Userid { get; set; }
        public string EmailID { get; set; } = "";
        public string Msgnum { get; set; }
        public string FolderName { get; set; }
        public string VendorName { get; set; }
        public string VendorTag { get; set; }
        public string MappingType { get; set; } = "";
        public bool IsMappOld { get; set; } = false;
        public string Subject { get; set; } = "";
        public string Domain { get; set; } = "";
        public string RecordID { get; set; } = "";
        public bool IsFutureVendor { get; set; } = false;
    }

    /// <summary>
    /// Bulk form: Userid and EmailID are given once, and each VendorReq in the list carries the
    /// per-message fields. VendorReq has no IsMappOld, Subject or Domain, unlike VendorTagRequest.
    /// </summary>
    public class VendorTagRequestBulk
    {
        public string Userid { get; set; }
        public string EmailID { get; set; } = "";
        public List <VendorReq> vendorreq { get; set; }
       
    }
    public class VendorReq
    {
        public string Msgnum { get; set; }
        public string FolderName { get; set; }
        public string VendorName { get; set; }
        public string VendorTag { get; set; }
        public string MappingType { get; set; } = "";
        public string RecordID { get; set; } = "";
        public bool IsFutureVendor { get; set; } = false;
    }
    public class VendorTagResp
    {
        /// <summary>
        /// The response nests three levels: each mapping type lists companies, and each company
        /// lists tag names.
        /// </summary>
        public List<MappingType> MappingTypes { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class MappingType
    {
        public string mappingtype { get; set; }
        public List<CompanyName> CompanyNames { get; set; }
    }
    public class CompanyName
    {
        public string company { get; set; }
        public List<Tagname> Tagnames { get; set; }
    }
    public class Tagname
    {
        public string tagname { get; set; }
    }
    
    public class Whatsappmessage
    {
        public string phone { get; set; }
        public string message { get; set; }
    }
    
    /// <summary>
    /// Same as Whatsappmessage plus a base64 string for an attached image.
    /// </summary>
    public class Whatsappmessageimg
    {
        public string phone { get; set; }
        public string message { get; set; }
        public string base64 { get; set; }
    }

    /// <summary>
    /// Ledger lookup request in which every filter, including Year, is a string.
    /// </summary>
    public class Yearwisepartyvendordetailsreq
    {
        public string Userid { get; set; }
        public string Company { get; set; }
        public string Type { get; set; }
        public string Code { get; set; }
        public string Year { get; set; }
        public string TransactionType { get; set; }
    }

    public class YearWisePartyVendorResponse
    {
        public string ErrorMessage { get; set; }
        public List<Years> years { get; set; }
    }

    public class TransType
    {
        public string TransactionType { get; set; }
        public string Amount { get; set; }
    }

    /// <summary>
    /// Opening, Closing and amounts are strings. TransactionType here is a list of TransType
    /// entries, while on the request it is a single string.
    /// </summary>
    public class Years
    {
        public string Year { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Opening { get; set; }
        public string Closing { get; set; }
        public List<TransType> TransactionType { get; set; }
    }
}
