/*
 * Property-only data classes used as request and response shapes for staff lists, supplier trees,
 * statistics, tokens, dynamic page layouts, field structures, profile and mail updates, file
 * uploads and profile pages. Many nest into trees: supplier data runs product, product type,
 * supplier, branch, department, person, and statistics run year, company, stat. In page layouts,
 * accordions, tabs, popups and card boxes hold lists of one another. Many scalar properties have
 * initializers, so a new object already carries those strings, colors, flags or sizes. No list
 * property is initialized, so every list stays null until assigned.
 */
using MySql.Data.MySqlClient;
using Org.BouncyCastle.Asn1.X509;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Web;
using static AdminPanelAPI.Models.Suppliers;

namespace AdminPanelAPI.Models
{
    /// <summary>
    /// Wraps a list of profiledata, the same tab type used by UserProfileNewResponse.Data. NoofCols
    /// is a separate integer that starts at 0 and is not derived from the list.
    /// </summary>
    public class SideDrawerresponse
    {
        public List<profiledata> Data { get; set; }
        public int NoofCols { get; set; }
    }

    /// <summary>
    /// ErrorMessage sits alongside the list, so a response can carry both a message and rows.
    /// Neither property has a default.
    /// </summary>
    public class StaffListResponse
    {
        public string ErrorMessage { get; set; }
        public List<StaffList> staffLists { get; set; }
    }

    public class StaffList
    {
        public string Userid { get; set; }
        public string Fname { get; set; }
        public string Lname { get; set; }
        public string Department { get; set; }
        public string Company { get; set; }
    }

    /// <summary>
    /// Statistics detail tree in which each sub-head carries its own code, name and amount plus the
    /// heads beneath it. Amounts are strings here, so any parsing or totalling of them happens
    /// outside these classes.
    /// </summary>
    public class Statdetailsresponse
    {
        public List<SubHeadDetail> subHeadDetails { get; set; }
    }

    public class SubHeadDetail
    {
        public string SubheadCode { get; set; }
        public string SubheadName { get; set; }
        public string SubheadAmount { get; set; }
        public List<StatHeadDetail> headDetails { get; set; }
    }
    public class StatHeadDetail
    {
        public string Headname { get; set; }
        public string HeadCode { get; set; }
        public string Amount { get; set; }
    }
    /// <summary>
    /// Statistics summary grouped by company. CompaniesName is shared with StatsYearWiseResp, which
    /// adds a year level above it.
    /// </summary>
    public class StatsResponse
    {
        public List<CompaniesName> companiesNames { get; set; }
    }

    public class CompaniesName
    {
        public string Companyname { get; set; }
        public List<Stats> stats { get; set; }
    }
    public class Stats
    {
        public string StatCode { get; set; }
        public string StatName { get; set; }
        public string Amount { get; set; }
    }

    /// <summary>
    /// Same company and stat tree as StatsResponse, one level deeper: year, then company, then
    /// stat.
    /// </summary>
    public class StatsYearWiseResp
    {
        public List<YearsList> Years { get; set; }
    }
    public class YearsList
    {
        public string YearName { get; set; }
        public List<CompaniesName> companiesNames { get; set; }
    }

    /// <summary>
    /// Error starts as an empty string rather than null, while Message and Value have no default
    /// and FieldID starts at 0.
    /// </summary>
    public class StatusResp
    {
        public string Message { get; set; }
        public string Value { get; set; }
        public string Error { get; set; } = "";
        public int FieldID { get; set; }
    }
    /// <summary>
    /// Issuccess is false until set, because bool defaults to false, so an untouched instance reads
    /// as a failure.
    /// </summary>
    public class StructureResp
    {
        public bool Issuccess { get; set; }
        public string Message { get; set; }
    }
    /// <summary>
    /// Root of the supplier tree for one user. Nesting runs Products, ProductTypes, Suppliers,
    /// Branches, DepartmentTypes, SuppliersPerson. ProductTypes holds its product names and its
    /// suppliers as two side-by-side lists.
    /// </summary>
    public class SupplierResp
    {
        public string UserID { get; set; }
        public List<Products> products { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class Products
    {
        public string product { get; set; }
        public List<ProductTypes> productTypes { get; set; }
    }

    public class ProductTypes
    {
        public string producttype { get; set; }
        public List<ProductNames> productNames { get; set; }
        public List<Suppliers> suppliers { get; set; }
    }

    public class ProductNames
    {
        public string ProdName { get; set; }
    }

    /// <summary>
    /// BranchCountNew here and BranchCount on each branch are plain integers. Nothing in these
    /// classes keeps them equal to the length of any list.
    /// </summary>
    public class Suppliers
    {
        public string SupplierName { get; set; }
        public int BranchCountNew { get; set; }
        public List<Branches> branches { get; set; }
    }

    public class Branches
    {
        public string SupID { get; set; }
        public string BranchName { get; set; }
        public int BranchCount { get; set; }
        public List<DepartmentTypes> departmentTypes { get; set; }
    }

    /// <summary>
    /// PersonCount is likewise an independent integer, not computed from suppliersperson.
    /// </summary>
    public class DepartmentTypes
    {
        public string DepartmentName { get; set; }
        public int PersonCount { get; set; }
        public List<SuppliersPerson> suppliersperson { get; set; }
    }

    public class SuppliersPerson
    {
        public string PersonName { get; set; }
        public string PersonID { get; set; }
        public string EmailSentType { get; set; }
        public string PersonPhone { get; set; }
    }



    /// <summary>
    /// Property names mirror the OAuth 2.0 token response fields in snake_case, so a serializer
    /// that binds by exact property name can fill them directly. expires_in is an integer, and
    /// error and error_description stay null on a successful reply unless set.
    /// </summary>
    public class TokenResponse
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string error { get; set; }
        public string error_description { get; set; }
    }

    /// <summary>
    /// Root of a dynamic page layout for one module. It holds the grid size in Maxrow and Maxcol,
    /// the default section, and flat lists of items and container kinds. Page-wide style and header
    /// data sit beside them. Containers nest further through their own lists, so code that reads
    /// this shape has to walk it recursively.
    /// </summary>
    public class UIDisplayclsResp
    {
        public string ModuleHeading { get; set; }
        public int ModuleID { get; set; }
        public int DefaultSectionID { get; set; }
        public string DefaultSectionName { get; set; }
        public int Maxrow { get; set; }
        public int Maxcol { get; set; }
        public List<UISections> UiSections { get; set; }
        public List<UIItems> uiitems { get; set; }
        public List<ExtraControls> extracols { get; set; }
        public List<Accordion> accordion { get; set; }
        public List<TabContain> tabcontain { get; set; }
        public List<Carousel> carousel { get; set; }
        public List<TableData> tabledata { get; set; }
        public List<PopUp> popup { get; set; }
        public List<CardBox> cardbox { get; set; }
        public CommonStyle commonstyle { get; set; }
        public PageHeaderClass pageheaderclass { get; set; }
    }


    /// <summary>
    /// Places one field, by FieldID, at a row and column index inside a section.
    /// </summary>
    public class UISectionsValues
    {
        public int FieldID { get; set; }
        public int Sec_RowIDX { get; set; }
        public int Sec_ColIDX { get; set; }
    }

    /// <summary>
    /// One control on the layout, placed by RowIDX and ColIDX. Height, width and colspan are
    /// strings. IsForMail is set to false explicitly, the same as the bool default. ClickEventURL
    /// and ButtonEventURL each sit beside a flag naming whether an event applies. uibuttonfields
    /// refers to other fields only by FieldID, not by embedding them.
    /// </summary>
    public class UIItems
    {
        public int FieldID { get; set; }
        public string FieldName { get; set; }
        public string inputtype { get; set; }
        public string PlaceHolder_Label { get; set; }
        public bool IsMandatory { get; set; }
        public bool IsAutoFill { get; set; }
        public bool IsCalender { get; set; }
        public bool IsForMail { get; set; } = false;
        public int RowIDX { get; set; }
        public int ColIDX { get; set; }
        public string FieldHeight { get; set; }
        public string FieldWidth { get; set; }
        public string colspan { get; set; }
        public List<UIItemsValues> uiitemsvalues { get; set; }
        public bool IsClickEventAvailable { get; set; }
        public string ClickEventURL { get; set; }
        public bool DefaultVisibility { get; set; }
        public bool IsToolTip { get; set; }
        public string ToolTiptext { get; set; }
        public string Align { get; set; }
        public bool IsHeaderField { get; set; }
        public string ConditionalFields { get; set; }
        public string ButtonOperation { get; set; }
        public bool IsButtonforFileUpload { get; set; }
        public string ButtonEventURL { get; set; }
        public List<SectionsList> sectionsLists { get; set; }
        public List<UIButtonFields> uibuttonfields { get; set; }
        public UIstyleItems uIstyleItems { get; set; }
    }

    /// <summary>
    /// Each entry wraps one string, so an item's values arrive as a list of single-property objects
    /// rather than a plain string list.
    /// </summary>
    public class UIItemsValues
    {
        public string UIValue { get; set; }
    }

    public class UIButtonFields
    {
        public int FieldID { get; set; }
    }

    /// <summary>
    /// Extra control placed by row and column like UIItems. Each sub-item carries a Seqno, an
    /// optional click URL, and its own list of UIItems.
    /// </summary>
    public class ExtraControls
    {
        public int ControlID { get; set; }
        public string ControlType { get; set; }
        public int RowIDX { get; set; }
        public int ColIDX { get; set; }
        public List<ExtraSubcontrolsItems> extrasubcontrolitems { get; set; }
    }

    public class ExtraSubcontrolsItems
    {
        public int SubcontrolID { get; set; }
        public string SubcontrolitemName { get; set; }
        public int Seqno { get; set; }
        public bool IsClickEvent { get; set; }
        public string ClickEventURL { get; set; }
        public List<UIItems> uiitems { get; set; }
    }

    /// <summary>
    /// Accordion, TabContain, PopUp and CardBox each hold lists of items and of other containers,
    /// with a suffix per kind: _acc, _tab, _p, _popup. Accordion lists tabs but not accordions.
    /// </summary>
    public class Accordion
    {
        public List<UIItems> uiitems_acc { get; set; }
        public List<TabContain> tabcontain_acc { get; set; }
        public List<Carousel> carousel_acc { get; set; }
        public List<TableData> tabledata_acc { get; set; }
        public List<PopUp> popup_acc { get; set; }
        public List<CardBox> cardbox_acc { get; set; }
    }

    /// <summary>
    /// TabContain lists accordions but not other tabs. A tab reaches a further tab only through an
    /// accordion, popup or card box, which all list tabs.
    /// </summary>
    public class TabContain
    {
        public List<UIItems> uiitems_tab { get; set; }
        public List<Accordion> accodian_tab { get; set; }
        public List<Carousel> carousel_tab { get; set; }
        public List<TableData> tabledata_tab { get; set; }
        public List<PopUp> popup_tab { get; set; }
        public List<CardBox> cardbox_tab { get; set; }
    }
    /// <summary>
    /// A table is carried as one JSON string rather than as typed rows.
    /// </summary>
    public class TableData
    {
        public string TableJson { get; set; }
    }
    /// <summary>
    /// PopUp can hold further popups directly but has no card box list.
    /// </summary>
    public class PopUp
    {
        public List<UIItems> uiitems_p { get; set; }
        public List<Accordion> accodian_p { get; set; }
        public List<Carousel> carousel_p { get; set; }
        public List<TableData> tabledata_p { get; set; }
        public List<TabContain> tabcontain_p { get; set; }
        public List<PopUp> popup_p { get; set; }
    }

    /// <summary>
    /// Carousel has no properties, so each carousel entry carries no data of its own.
    /// </summary>
    public class Carousel
    {

    }
    /// <summary>
    /// CardBox names its lists with the _popup suffix and can hold nested card boxes, but it has no
    /// list of PopUp objects.
    /// </summary>
    public class CardBox
    {
        public List<UIItems> uiitems_popup { get; set; }
        public List<Accordion> accodian_popup { get; set; }
        public List<Carousel> carousel_popup { get; set; }
        public List<TableData> tabledata_popup { get; set; }
        public List<TabContain> tabcontain_popup { get; set; }
        public List<CardBox> cardbox_popup { get; set; }
    }

    /// <summary>
    /// Page-wide style values, all strings. UIstyleItems below holds the per-item counterparts plus
    /// bold, italic and underline flags and four margins.
    /// </summary>
    public class CommonStyle
    {
        public string Commonbgcolorcode { get; set; }
        public string Commonforecolorcode { get; set; }
        public string CommonFontSize { get; set; }
        public string CommonFontName { get; set; }
        public string pagecolor { get; set; }
    }

    public class UIstyleItems
    {
        public string bgcolorcode { get; set; }
        public string forecolorcode { get; set; }
        public string FontSize { get; set; }
        public string FontName { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderLine { get; set; }
        public string Height { get; set; }
        public string Width { get; set; }
        public string LeftMgn { get; set; }
        public string RightMgn { get; set; }
        public string TopMgn { get; set; }
        public string BottomMgn { get; set; }
    }

    public class PageHeaderClass
    {
        public string SeoPageTitle { get; set; }
        public string SeoMetaKeywords { get; set; }
        public string SeoMetaDescription { get; set; }
        public string SeoCopyRight { get; set; }
        public string SeoContentType { get; set; }
        public string SeoRobots { get; set; }
        public string SeoViewPort { get; set; }
        public string SeoCharset { get; set; }
    }

    /// <summary>
    /// Questions and Content share the Question type, one string per entry. The remaining values,
    /// including dkey and Recordno, are plain strings beside a single IsSourcelocal flag.
    /// </summary>
    public class UI_AIReq
    {
        public List<Question> Questions { get; set; }
        public List<Question> Content { get; set; }
        public bool IsSourcelocal { get; set; }
        public string PathURL { get; set; }
        public string dkey { get; set; }
        public string Source { get; set; }
        public string Recordno { get; set; }
    }


    public class Question
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// Update request for a module's dynamic fields. Isencrypted and EncryptedData travel together
    /// with the plain field and table lists, and nothing in this class ties one form to the other.
    /// Operation is a free string.
    /// </summary>
    public class UpdateDynamicFieldNewReq
    {
        public bool Isencrypted { get; set; }
        public string EncryptedData { get; set; }
        public string Userid { get; set; }
        public int ModuleID { get; set; }
        public string Operation { get; set; }
        public List<FieldsDataNew> fieldsDatanew { get; set; }
        public List<Tables> tabledata { get; set; }
    }

    /// <summary>
    /// Table values are grouped by column: each Tables entry is one field, each ColumnsList is one
    /// column, and its Values list holds that column's cells as colvalues objects. For example, a
    /// table with two columns and three rows arrives as two ColumnsList entries with three
    /// colvalues each.
    /// </summary>
    public class Tables
    {
        public int FieldID { get; set; }
        public List<ColumnsList> Cols { get; set; }
    }

    public class ColumnsList
    {
        public string Colname { get; set; }
        public List<colvalues> Values { get; set; }
    }

    public class colvalues
    {
        public string Values { get; set; }
    }
    /// <summary>
    /// FieldValue starts empty and IsAddMore false, so a plain field needs neither set. For
    /// repeated entries, AddMoreGroup names a group and each Addmrval pairs an integer ValIndex
    /// with its string Value.
    /// </summary>
    public class FieldsDataNew
    {
        public int FieldID { get; set; }
        public string Fieldname { get; set; }
        public string Colname { get; set; }
        public string FieldValue { get; set; } = "";
        public bool IsMain { get; set; }
        public bool IsAddMore { get; set; } = false;
        public string AddMoreGroup { get; set; }
        public List<Addmrval> addmorevalues { get; set; }
    }

    public class Addmrval
    {
        public int ValIndex { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// ModuleID is a string here, while each FieldData carries its own ModuleID as a double. Table2
    /// carries control widths, and IsExcelUpload defaults to false.
    /// </summary>
    public class UpdateFieldStructure_NEW
    {
        public string Userid { get; set; }
        public string ModuleID { get; set; }
        public List<FieldData> Fields { get; set; }
        public List<FormattingData> Table2 { get; set; }
        public bool IsExcelUpload { get; set; } = false;

    }

    public class FormattingData
    {
        public string ControlName { get; set; }
        public string DefaultWidth { get; set; }
    }

    /// <summary>
    /// FieldID, ModuleID and Seqno are doubles, so a FieldID of 12 is held as 12.0 and needs
    /// conversion before any integer use. The string defaults mean an unset field reads Height "0",
    /// ParentID "0" and empty read and watermark strings rather than null. DefaultVisible starts
    /// true, while IsDependent and both print flags start false.
    /// </summary>
    public class FieldData
    {
        public double FieldID { get; set; }
        public double ModuleID { get; set; }
        public string ModuleName { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public string ServerName { get; set; }
        public string Dbname { get; set; }
        public string TabName { get; set; }
        public string Colname { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public string Createdon { get; set; }
        public double Seqno { get; set; }
        public bool IsMainCol { get; set; }
        public string Width { get; set; }
        public string Height { get; set; } = "0";
        public bool IsMandatory { get; set; }
        public string ValueType { get; set; }
        public int LeftPos { get; set; }
        public int TopPos { get; set; }
        public bool IsDependent { get; set; } = false;
        public string ParentID { get; set; } = "0";
        public bool DefaultVisible { get; set; } = true;
        public List<Formulas> Formula { get; set; }
        public string ReadServername { get; set; } = "";
        public string ReadDbname { get; set; } = "";
        public string ReadTablename { get; set; } = "";
        public string Readcolname { get; set; } = "";
        public bool IsFieldNamePrint { get; set; } = false;
        public bool IsWatermarkPrint { get; set; } = false;
        public string WatermarkText { get; set; } = "";
    }

    public class Formulas
    {
        public string label { get; set; }
    }

    /// <summary>
    /// Every profile value is a string, including DOB, PinCode and Mobile, so this class does no
    /// date or number checking.
    /// </summary>
    public class UpdateProfile
    {
        public string Userid { get; set; }
        public string Name { get; set; }
        public string MidName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PinCode { get; set; }
        public string DOB { get; set; }
        public string Gender { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }
    }

    /// <summary>
    /// EmailID starts empty and IsStarred false, so a request that omits IsStarred reads as false.
    /// </summary>
    public class UpdateStarredEmailReq
    {
        public string UserID { get; set; }
        public string Msgnum { get; set; }
        public string EmailID { get; set; } = "";
        public string Foldername { get; set; }
        public bool IsStarred { get; set; } = false;
    }

    /// <summary>
    /// Status, Priority and Comments are free strings with no defaults.
    /// </summary>
    public class UpdateTransferMailReq
    {
        public string Msgnum { get; set; }
        public string UserID { get; set; }
        public string EmailID { get; set; }
        public string Status { get; set; }
        public string Priority { get; set; }

        public string Comments { get; set; }
    }

    /// <summary>
    /// File content travels as a Base64 string together with its file name and target path.
    /// </summary>
    public class UploadFileReq
    {
        public string Base64string { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }

    /// <summary>
    /// Each MappedColumns entry pairs one OurColumn with one excelcolname. The file itself comes as
    /// a Base64 string beside InputType and Recordno.
    /// </summary>
    public class UploadTransMapping
    {
        public string Userid { get; set; }
        public string InputType { get; set; }
        public string Recordno { get; set; }
        public string Base64string { get; set; }
        public List<MappedColumns> MappedCols { get; set; }
    }

    public class MappedColumns
    {
        public string OurColumn { get; set; }

        public string excelcolname { get; set; }
    }


    /// <summary>
    /// Profile page response. Pagebgcolor defaults to a hex color and IsSocketCall to false.
    /// SocketURL, PageBackground and IframeURL default to empty strings, so these read as those
    /// values rather than null when unset. commissions and Products both use the Commission type,
    /// and dsfaq carries a whole DataSet.
    /// </summary>
    public class UserProfileNewResponse
    {
        public bool Isencypted { get; set; }
        public string ErrorMsg { get; set; }
        public string MainCol { get; set; }
        public List<profiledata> Data { get; set; }
        public string Barbuttonbgcolor { get; set; }
        public List<BarButtons> barbuttons { get; set; }
        public List<ProfileFieldData> BarButtons1 { get; set; }
        public List<UserFiles> UserUploadedFiles { get; set; }
        public List<TableButtons> tablebuttons { get; set; }

        public string Pagebgcolor { get; set; } = "#E9FFAB";
        public bool IsSocketCall { get; set; } = false;
        public string SocketURL { get; set; } = "";
        public string PageBackground { get; set; } = "";
        public List<Commission> commissions { get; set; }

        public List<Commission> Products { get; set; }

        public string IframeURL { get; set; } = "";

        public DataSet dsfaq { get; set; }
        public List<PDFSizes> pdfsizes { get; set; }
        public List<Tableouterbuttonscss> Tablebuttoncss { get; set; }
        public Popup_Drawer popupdrawersettings { get; set;}
    }

    /// <summary>
    /// Popup and side-drawer flags sit side by side. Both sizes and Pos_Trans are strings.
    /// </summary>
    public class Popup_Drawer
    {
        public bool IsPopup { get; set; }
        public bool IsSidedrawer { get; set; }
        public string popheight { get; set; }
        public string popupwidth { get; set; }
        public string Pos_Trans { get; set; }
    }

    /// <summary>
    /// Table button settings. IsAutocall and visibility start true, IsSubmitAPI and IsPostDynamic
    /// start false, and the icon class and icon color start as fixed strings.
    /// </summary>
    public class Tableouterbuttonscss
    {
        public int ButtonID { get; set; }
        public string Buttonname { get; set; }
        public string buttoncolor { get; set; }
        public string buttonfontcolor { get; set; }
        public string buttonshape { get; set; }
        public string buttonfontsize { get; set; }
        public string buttonfontname { get; set; }
        public bool IsSubmitAPI { get; set; } = false;
        public string ButtonURL { get; set; }
        public List<ButtonFieldsUpload> buttonFields { get; set; }

        public bool IsAutocall { get; set; } = true;
        public bool IsPostDynamic { get; set; } = false;
        public string iconcls { get; set; } = "pe-7s-rocket";
        public string iconclscolor { get; set; } = "#bf2e9d";
        public bool visibility { get; set; } = true;
    }


    public class AddMoreGroupsList
    {
        public string Groupname { get; set; }
    }
    /// <summary>
    /// One tab of a profile page. PageWidth and PageHeight default to "100" and StrucureModuleID to
    /// 319, and StructureURL has a fixed default. Colors and icon class names are also preset, so a
    /// new instance carries all of these unless overwritten. IsDisplaySingleUpdateButton starts
    /// true, while IsVerticaltab, IsAccordion, IsStepper and IsUpdateTabWise start false.
    /// </summary>
    public class profiledata
    {
        public List<AddMoreGroupsList> addmoregroupslist { get; set; }
        public string Tabname { get; set; }
        public List<ProfileFields> Fields { get; set; }
        public string outertabtype { get; set; }
        public bool IsReport { get; set; }
        public string Hovercolor { get; set; }
        public string FontName { get; set; }
        public bool Isbold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderline { get; set; }
        public string Height { get; set; }
        public string Width { get; set; }
        public string PageWidth { get; set; } = "100";
        public string PageHeight { get; set; } = "100";
        public int StrucureModuleID { get; set; } = 319;
        public string StructureURL { get; set; } = "https://logpanel.example/api/Login/AutoCall";
        public bool IsDisplaySingleUpdateButton { get; set; } = true;
        public bool IsVerticaltab { get; set; } = false;
        public bool IsAccordion { get; set; } = false;
        public bool IsStepper { get; set; } = false;
        public bool IsUpdateTabWise { get; set; } = false;
        public string Bgcolor { get; set; } = "#FFFFFF";
        public string fontcolor { get; set; } = "#1976d2";
        public string FontSize { get; set; } = "14";
        public string Clsname { get; set; } = "pe-7s-sun";
        public string clscolor { get; set; } = "#002aff";
        public string ActiveColor { get; set; } = "#ff0000";
        public string InActiveColor { get; set; } = "#0022ff";
    }

    /// <summary>
    /// Bar button settings. PopupHeight and PopupWidth default to "50" and iconheight and iconwidth
    /// to "40", all as strings.
    /// </summary>
    public class BarButtons
    {
        public string BarButtonName { get; set; }
        public string BarButtonCls { get; set; }
        public string BarbuttonURL { get; set; }
        public int ButtonID { get; set; }
        public string APIURL { get; set; }
        public bool IsShow { get; set; }
        public string APIMethod { get; set; }
        public string ValueType { get; set; }
        public string FontSize { get; set; }
        public string FontName { get; set; }
        public string Bgcolor { get; set; }
        public string FontColor { get; set; }
        public bool IsBold { get; set; }
        public bool IsUnderline { get; set; }
        public bool IsItalic { get; set; }
        public string PopupHeight { get; set; } = "50";
        public string PopupWidth { get; set; } = "50";
        public List<ButtonFieldsUpload> buttonFields { get; set; }
        public string iconheight { get; set; } = "40";
        public string iconwidth { get; set; } = "40";
    }
    /// <summary>
    /// A field group within a tab. Besides Values, it can carry DataTable objects for data, footer,
    /// properties and chart, with ChartRow and ChartCol as strings. TabType defaults to
    /// "UNDERLINE", Bgcolor and fontcolor to hex colors, and TableHeight and TableWidth to "100".
    /// buttonFields reuses the button field type from BarButtons.
    /// </summary>
    public class ProfileFields
    {
        public string Nestedtab { get; set; }
        public string TabAliasName { get; set; }
        public List<ProfileFieldData> Values { get; set; }
        public DataTable ds { get; set; }
        public string KeyName { get; set; }
        public string TabType { get; set; } = "UNDERLINE";
        public bool IsAddMore { get; set; }
        public string nestdtabsecbgcolor { get; set; }
        public string TabBackground { get; set; } = "";
        public string Bgcolor { get; set; } = "#808080";
        public string fontcolor { get; set; } = "#FFFFFF";
        public string FontSize { get; set; } = "";
        public string FontName { get; set; } = "";
        public bool Isbold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderline { get; set; }
        public string Hovercolor { get; set; }
        public DataTable TableData { get; set; }
        public bool IsTableDisplay { get; set; }
        public bool IsTimeline { get; set; }
        public string SubmenuHeight { get; set; }
        public string SubmenuWidth { get; set; }
        public bool IsFileUpload { get; set; }
        public DataTable TableFooter { get; set; }
        public DataTable TableProperty { get; set; }
        public string clsicon { get; set; } = "pe-7s-sun";
        public string clscolor { get; set; } = "#002aff";
        public string ActiveColor { get; set; } = "#ff0000";
        public string InActiveColor { get; set; } = "#0022ff";
        public string TableHeight { get; set; } = "100";
        public string TableWidth { get; set; } = "100";
        public string ActivetabBordercolor { get; set; } = "#ed2711";
        public DataTable dtchart { get; set; }
        public string ChartRow { get; set; }
        public string ChartCol { get; set; }
        public int Tabid { get; set; }
        public bool IsAPICall { get; set; }
        public string APIURL { get; set; }
        public string APIMethod { get; set; }
        public List<ButtonFieldsUpload> buttonFields { get; set; }
    }
}
