/*
 * Declares plain data-transfer classes with auto-properties only and no methods. They cover report
 * definitions, mail listing and reading, menu and header layout, login, forex bills and module
 * settings. None of the classes validates, links or computes anything. Several nest: a report
 * request holds column, file-type and database lists; a menu response holds headers, items,
 * submenus and a header bar; a dashboard response holds companies and their asset types.
 * Properties without initializers start as null or zero, while many flags, colors and sizes carry
 * explicit defaults.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    /// <summary>
    /// Describes one report definition: its identity, its menu placement, display options and the
    /// columns it shows. Lists and strings without initializers are null until assigned, so readers
    /// must handle a missing fileTypes, columnsArray or dbnameLists.
    /// </summary>
    public class DynamicReportRequest
    {
        /// <summary>
        /// The flag and the encrypted text sit beside the plain fields; nothing in this class ties
        /// them together or clears one when the other is set.
        /// </summary>
        public bool IsEncrypted { get; set; }
        public string Encryptedtext { get; set; }
        public string Userid { get; set; }
        public int reportid { get; set; }
        public bool IsExcelUpload { get; set; }
        /// <summary>
        /// Each entry wraps a single Filetype string, so an empty list and a null list are
        /// different states to a reader.
        /// </summary>
        public List<FileTypes> fileTypes { get; set; }
        public string reportName { get; set; }
        public string headings { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// The three mode flags default to false independently; the class does not stop more than
        /// one from being true.
        /// </summary>
        public bool IsAddNewButton { get; set; } = false;
        public bool IsCreateReport { get; set; } = false;
        public bool IsEditReport { get; set; } = false;
        public int MainMenuID { get; set; }
        public string MainMenuName { get; set; }
        public int MenuID { get; set; }
        public string MenuName { get; set; }    
        
        /// <summary>
        /// Free text with no default, so it is null unless the sender supplies it.
        /// </summary>
        public string ReportTitlePosition { get; set; }

        public bool isMultipleChart { get; set; }
        /// <summary>
        /// Per-column settings for the report; ColumnsArray carries its own sequence number, so
        /// list order need not match display order.
        /// </summary>
        public List<ColumnsArray> columnsArray { get; set; }
        /// <summary>
        /// Lets the same type double as a response that carries an error message back with the
        /// request data.
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Nested tree of database names, each with its own list of TablenameList entries; both
        /// levels may be null.
        /// </summary>
        public List<dbnameList> dbnameLists { get; set; }
        /// <summary>
        /// Defaults to false like the other mode flags, so an omitted value means no bulk edit.
        /// </summary>
        public bool IsBulkEdit { get; set; } = false;
    }

    /// <summary>
    /// Settings for one report column. The column is located by server, database, table and column
    /// name, and a separate Read set of four names can point at another location.
    /// </summary>
    public class ColumnsArray
    {
        public string ServerName { get; set; }
        public string dbName { get; set; }
        public string tableName { get; set; }
        public string columnName { get; set; }
        public string Inputtype { get; set; }
        public bool IsChecked { get; set; }
        public int seqNo { get; set; }
        /// <summary>
        /// The joining trio (joiningCol, joiningTable, joiningDb) is three loose strings; nothing
        /// here requires all three to be set together.
        /// </summary>
        public string joiningCol { get; set; }

        /// <summary>
        /// Every boolean option here defaults to false, so a column sent without them is treated as
        /// plain, not mandatory, not linked and not a filter.
        /// </summary>
        public bool IsMandtory { get; set; } = false;
        public bool IsHyperlink { get; set; } = false;
        public bool IsMaincol { get; set; } = false;
        /// <summary>
        /// Starts as an empty string rather than null, unlike most other strings in this class.
        /// </summary>
        public string RecordLinkPath { get; set; } = "";
        public bool ischartColumn { get; set; } = false;
        public string chartColumnTypes { get; set; }
        public string joiningTable { get; set; }
        public string joiningDb { get; set; }
        /// <summary>
        /// Also starts empty rather than null; chartColumnTypes, AggFuncApplied and ChartjoinCols
        /// have no default and start null.
        /// </summary>
        public string ChartOperationType { get; set; } = "";
        public bool MarkasFilter { get; set; } = false;
        public string AggFuncApplied { get; set; }
        public string ChartjoinCols { get; set; }
        /// <summary>
        /// The Read names have no defaults and are null unless set, independent of the ServerName,
        /// dbName, tableName and columnName above.
        /// </summary>
        public string ReadServerName { get; set; }
        public string ReadDBName { get; set; }
        public string ReadtableName { get; set; }
        public string ReadcolumnName { get; set; }
        /// <summary>
        /// Formula is a free string with no default, and the class does not require it to be set
        /// when IsFormulaApply is true.
        /// </summary>
        public bool IsFormulaApply { get; set; } = false;
        public string Formula { get; set; }

    }
    /// <summary>
    /// One database in the dbnameLists tree, with the tables chosen under it.
    /// </summary>
    public class dbnameList
    {
        public string Dbname { get; set; }
        public List<TablenameList> tablenameLists { get; set; }
    }
    public class TablenameList
    {
        public string Tablename { get; set; }
    }
    /// <summary>
    /// Wrapper holding a single file type string, used as the element type of
    /// DynamicReportRequest.fileTypes.
    /// </summary>
    public class FileTypes
    {
        public string Filetype { get; set; }
    }


    /// <summary>
    /// Pairs an encrypted payload string with a separate message string.
    /// </summary>
    public class EncData
    {
        public string EncryptedData { get; set; }
        public string Message { get; set; }
    }
    /// <summary>
    /// Response holding only an error message.
    /// </summary>
    public class ErrorResp
    {
        public string ErrorMessage {  get; set; }
    }




    /// <summary>
    /// Returns a list of ID and name pairs along with an error message; either can be null.
    /// </summary>
    public class FieldIDResp
    {
        public string ErrorMessage {  get; set; }   
        public List<FieldIDcls> fields { get; set; }
    }
    public class FieldIDcls
    {
        public int FieldID {  get; set; }
        public string FieldName { get; set; }
    }
    /// <summary>
    /// Reports a status text and a numeric error code; ErrorCode is zero when unset.
    /// </summary>
    public class FileCheckResp
    {
        public string Status {  get; set; }
        public int ErrorCode { get; set; }
    }
    /// <summary>
    /// Names a file path together with the requesting user.
    /// </summary>
    public class FileDownload
    {
        public string Filepath { get; set; }
        public string Userid { get; set; }
    }
    /// <summary>
    /// Mail search criteria together with paging. Dates and attachment size are strings, so this
    /// class does no parsing or range checking on them.
    /// </summary>
    public class FilterReq
    {
        public string Userid {  get; set; }
        public bool IsConversationView { get; set; }
        public string SearchByFrom {  get; set; }
        public string SearchByTo_CC { get; set; }
        public string SearchSubject {  get; set; }
        public bool HasAttachment {  get; set; }
        public string AttachmentSize {  get; set; }
        public string FileExtension {  get; set; }
        /// <summary>
        /// Start and end dates are free text; nothing here enforces a format or that the start
        /// comes before the end.
        /// </summary>
        public string StartDate {  get; set; }
        public string EndDate {  get; set; }
        public string EmailID { get; set; }
        /// <summary>
        /// PageNumber and MailCount are plain ints that default to zero, and nothing here rejects
        /// negative values.
        /// </summary>
        public int PageNumber { get; set; }
        public int MailCount { get; set; }
        /// <summary>
        /// Defaults to an empty string so that an omitted value is not null.
        /// </summary>
        public string SearchWords { get; set; } = "";
        /// <summary>
        /// The three lists of mapping types, vendor names and vendor tags each wrap single strings,
        /// and each is null unless supplied.
        /// </summary>
        public List<MappingTypes> mappingTypes {  get; set; }
        public List<VendorNames> vendorNames { get; set; }
        public List<VendorTag> vendorTag {  get; set; }

        /// <summary>
        /// MailFolderName and Priority default to empty strings, and IsTransfer and IsStarredMail
        /// to false, matching the same defaults in GetMailListReq.
        /// </summary>
        public string MailFolderName { get; set; } = "";
        public bool IsTransfer { get; set; } = false;
        public string Priority { get; set; } = "";
        public bool IsStarredMail { get; set; } = false;
    }
    public class MappingTypes
    {
        public string MappingType {  get; set; }
    }
    public class VendorNames
    {
        public string VendorName {  get; set; } 
    }
    public class VendorTag
    {
        public string Tagname {  get; set; }
    }
    /// <summary>
    /// Save request for a forex bill header. Every field is a string, including dates, amounts and
    /// counts, so the class itself parses nothing.
    /// </summary>
    public class Forexmastbillsavereq
    {
        public string FM_SERIAL {  get; set; }
        public string FM_DATE {  get; set; }
        public string FM_NAME {  get; set; }
        public string FM_PASSPOR {  get; set; }
        public string FM_NATION {  get; set; }
        public string FM_PROC_TO {  get; set; }
        public string FM_PUR_SOL {  get; set; }
        public string FM_PU_SL_T {  get; set; }
        public string FM_PUR_VIS {  get; set; }
        public string FM_MEM_DTE {  get; set; }
        public string FM_REMARKS {  get; set; }
        public string FM_I_PLACE {  get; set; }
        public string FM_DTE_ISU {  get; set; }
        public string FM_TKT_NO {  get; set; }
        public string FM_ADDRESS {  get; set; }
        public string FM_STREET {  get; set; }
        public string FM_CITY {  get; set; }
        public string FM_STATE {  get; set; }
        public string FM_BTQ_LER {  get; set; }
        public string FM_PHONE {  get; set; }
        public string FM_AIRLINE {  get; set; }
        public string FM_TRVL_DT {  get; set; }
        public string FM_CSH_BNK {  get; set; }
        public string FM_CB_CODE {  get; set; }
        public string FM_VOC_TYP {  get; set; }
        public string FM_CUR_PVG {  get; set; }
        public string FM_CUR_COD {  get; set; }
        public string FM_TITLE {  get; set; }
        public string FM_SUR_NME {  get; set; }
        public string FM_OREF_NO {  get; set; }
        public string FM_FILE_NO {  get; set; }
        public string FM_NO_DAYS { get; set; }
        public string FM_STAX_AMT {  get; set; }
    }


    /// <summary>
    /// Save request for one forex transaction line; amount, rate and date are strings as well.
    /// </summary>
    public class Forextranssavereq
    {
        public string FT_TYPE {  get; set; }
        public string FT_SERIAL {  get; set; }
        public string FT_DATE {  get; set; }
        public string FT_CURENCY {  get; set; }
        public string FT_AMOUNT {  get; set; }
        public string FT_RATE {  get; set; }
        public string FT_RS_EQUL {  get; set; }
        public string FT_PUR_SOL {  get; set; }
        public string FT_PU_SL_T {  get; set; }
        public string FT_CARD_REFNO {  get; set; }
    }
    /// <summary>
    /// Carries the user ID and a type string for an OTP request.
    /// </summary>
    public class GenerateOTPReq 
    { 
        public string Userid {  get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// Groups one DynamicUIFields object with one ButtonDetails object, and either may be null.
    /// </summary>
    public class BulkFieldRequest
    {
        public DynamicUIFields dynamicuifields { get; set; }
        public ButtonDetails buttondetail { get; set; }
    }
    /// <summary>
    /// Request for one page of a mailbox. PageNumber defaults to zero when omitted.
    /// </summary>
    public class GetMailListReq
    {
        public string Userid { get; set; }
        public string MailboxType { get; set; }
        public int PageNumber { get; set; }
        public string EmailID { get; set; }
        public bool IsTransfer {  get; set; } = false;
        public string Priority { get; set; } = "";
        public bool IsStarredMail { get; set; } = false;
    }
    /// <summary>
    /// Identifies a single message by user, mailbox, folder and message number; all four are
    /// strings.
    /// </summary>
    public class GetmailreadReq
    {
        public string UserID {  get; set; }
        public string EmailID {  get; set; }
        public string Foldername {  get; set; }
        public string Msgnum { get; set; }
    }
    /// <summary>
    /// List of text and value pairs plus an error message.
    /// </summary>
    public class GetMasterDataResp
    {
        public List<MasterDatum> MasterData { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class MasterDatum
    {
        public string mastertext {  get; set; }
        public string mastervalue {  get; set; }
    }
    /// <summary>
    /// Holds a list of messages for a conversation; errors come back in Error rather than
    /// ErrorMessage.
    /// </summary>
    public class GetMessageConversationResponse
    {
        public List<GetMessageResponse> MessageResponses { get; set; }
        public string Error {  get; set; }
    }

    /// <summary>
    /// Request for a message. Subject, GroupNum and EmailID default to empty strings, so omitting
    /// them yields empty strings rather than nulls.
    /// </summary>
    public class GetMessageReq
    {
        public string Userid { get; set; }
        public string Msgnum { get; set; }
        public string FolderName { get; set; }
        /// <summary>
        /// Only these trailing string fields have defaults; Userid, Msgnum and FolderName are null
        /// unless sent.
        /// </summary>
        public string Subject { get; set; } = "";
        public string GroupNum { get; set; } = "";
        public string EmailID { get; set; } = "";
        public bool IsTransfer { get; set; } = false;

    }
    /// <summary>
    /// One mail message as returned, including dates and times as strings, vendor mapping data and
    /// an attachment list.
    /// </summary>
    public class GetMessageResponse
    {
        public string Msgnum { get; set; }
        public string Subject { get; set; }
        public string FromMail { get; set; }
        public string Tomail { get; set; }
        public string CC { get; set; }
        public string Bcc { get; set; }
        public string RecieveDate { get; set; }
        public string TextBody { get; set; }
        public string HtmlBodyPath { get; set; }
        public string VendorName { get; set; }
        public string VendorTag { get; set; }
        public string MappingType { get; set; }
        public string EndTime { get; set; }
        public string TaskID { get; set; }
        public string TransferTime {  get; set; }
        /// <summary>
        /// Null when not set; each element carries a file name, two download strings and a size
        /// string.
        /// </summary>
        public List<MessageAttachments> Attachments { get; set; }
        public string ErrorMessage { get; set; }

    }
    /// <summary>
    /// One attachment entry. FileSize is text, so this class applies no unit or number format.
    /// </summary>
    public class MessageAttachments
    {
        public string Filename { get; set; }
        public string DownloadURL { get; set; }
        public string DownloadLink2 { get; set; }
        public string FileSize { get; set; }
    }
    /// <summary>
    /// Request to load or change a report's columns. It carries column, table, join and condition
    /// lists alongside the IsUpdateReportCol flag.
    /// </summary>
    public class GetReportRequest
    {
        public string Userid {  get; set; }
        public int ReportID { get; set; }
        public bool IsUpdateReportCol {  get; set; }
        /// <summary>
        /// Column entries use Dbname, Tabname and Colname rather than the names used in
        /// ColumnsArray.
        /// </summary>
        public List<ReportsColumns> reportsColumns { get; set; }
        public List<Selected_DB_Tables> selected_DB_Tables {  get; set; }
        /// <summary>
        /// Each join pairs a main database, table and column with a join database, table and
        /// column.
        /// </summary>
        public List<JoiningColumns> joiningColumns { get; set; }
        /// <summary>
        /// Each condition names a database, table and column, a condition type string and a list of
        /// values.
        /// </summary>
        public List<ConditionalColsList> conditionalColsLists { get; set; }
    }

    /// <summary>
    /// A report column with its chart settings. The string fields have no defaults here, unlike the
    /// matching fields in ColumnsArray.
    /// </summary>
    public class ReportsColumns
    {
        public string ServerName {  get; set; }
        public string Dbname { get; set; }
        public string Tabname { get; set; }
        public string Colname { get; set; }
        public bool ischartColumn {  get; set; }    
        public string chartColumnTypes {  get; set; }

        public string ChartOperationType {  get; set; }
		public string AggFuncApplied {  get; set; }
        public string ChartjoinCols {  get; set; }
        public string RecordLinkPath { get; set; }
        public bool IsChartValuecol { get; set; }
    }
    /// <summary>
    /// One selected database and table pair.
    /// </summary>
    public class Selected_DB_Tables
    {
        public string SelectedDb { get; set; }
        public string SelectedTab { get; set; }
    }

    /// <summary>
    /// One filter condition; the values list may be null or hold several ConditionValues entries.
    /// </summary>
    public class ConditionalColsList
    {
        public string ConditionDbname { get; set; }
        public string ConditionTabname { get; set; }
        public string ConditionColumn { get; set; }
        public string ConditionTypeApply { get; set; }
        public List<ConditionValues> conditionValues { get; set; }
    }
    public class ConditionValues
    {
        public string ConditionValue { get; set; }
    }
    /// <summary>
    /// Two column references joined together, each given as database, table and column names.
    /// </summary>
    public class JoiningColumns
    {
        public string MainDbname { get; set; }
        public string MainTabname { get; set; }
        public string MainColname { get; set; }
        public string JoinDbname { get; set; }
        public string JoinTabname { get; set; }
        public string JoinColname { get; set; }
    }
    /// <summary>
    /// Connection details for listing tables. DbType is a plain int whose allowed values are not
    /// checked here.
    /// </summary>
    public class GetTableReq
    {
        public string Userid { get; set; }
        public string DbUrl { get; set; }
        public int DbType { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// The password travels as a plain string property like the other connection fields.
        /// </summary>
        public string DbPass { get; set; }
        public string DBName { get; set; }
    }
    /// <summary>
    /// Table names come back as TableList entries along with an error message.
    /// </summary>
    public class GetTableResp
    {
        public List<TableList> table { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class TableList
    {
        public string Tablename { get; set; }
    }
    /// <summary>
    /// Carries a user, a GST number, a panel ID and an OTP, all as strings.
    /// </summary>
    public class gstoptclassreq
    {
        public string Userid { get; set; }
        public string GstNum { get; set; }
        public string GSTPanelID { get; set; }
        public string OTP { get; set; }
    }





    /// <summary>
    /// Header list response with the same encryption flag and text pair used by
    /// DynamicReportRequest.
    /// </summary>
    public class HeaderListResp
    {
        public bool IsEncrypted {  get; set; }
        public string Encryptedtext {  get; set; }
        public List<HeadersList> headersLists { get; set; }
        public string ErrorMessage { get; set; }
    }
    /// <summary>
    /// One header with its main menus. ModuleID starts at a fixed non-zero default rather than zero
    /// when the sender omits it.
    /// </summary>
    public class HeadersList
    {
        public int HeaderID {  get; set; }
        public string HeaderName { get; set; }
        /// <summary>
        /// Default of 321 applies only when the value is not set by the sender or caller.
        /// </summary>
        public int ModuleID { get; set; } = 321;
        public List<MainMenuList> mainMenuLists { get; set; }
    }
    public class MainMenuList
    {
        public int MainMenuID { get; set; }
        public string MainMenuName { get; set; }
    }
    /// <summary>
    /// Create or update request for a menu header and its menus.
    /// </summary>
    public class HeaderNameReq
    {
        public string Userid { get; set; }
        public int MenuHeaderID { get; set; }
        public string MenuHeaderName { get; set; }   
        /// <summary>
        /// SortOrder defaults to 99 here, while MenuHeader.SortOrder defaults to 0.
        /// </summary>
        public int SortOrder {  get; set; } = 99;
        public bool IsActive { get; set; }
        public int PanelID {  get; set; }   
        public List<MenuList> menuLists { get; set; }  
    }
    public class MenuList
    {
        public int MenuID { get; set; }
        public string MenuName { get; set; }
    }


    /// <summary>
    /// Both fields are strings, including IsHold, so any true or false meaning comes from its text.
    /// </summary>
    public class holdpayconfirm
    {
        public string EnquiryNo {  get; set; }
        public string IsHold {  get; set; }
    }
    /// <summary>
    /// Costs are doubles. Error is typed as object, so it can hold whatever shape is placed in it.
    /// </summary>
    public class holdpayconfirmresp
    {
        public string SessionTime {  get; set; }
        public string PNR {  get; set; }
        public string Status {  get; set; }
        public double TotalCost {  get; set; }
        public double TotalCostCom {  get; set; }
        /// <summary>
        /// Left null unless an error value is assigned.
        /// </summary>
        public object Error {  get; set; }
    }
    /// <summary>
    /// Names an HTML body file path for a user, and the matching response returns the HTML as a
    /// string.
    /// </summary>
    public class htmlbodyreq
    {
        public string Userid { get; set; }
        public string Filepath { get; set; }
    }
    public class htmlbodyresp
    {
        public string HtmlString { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Inserts a static value for a field, with an active flag and a sequence number.
    /// </summary>
    public class InsertStaticReq
    {
        public string Userid {  get; set; }
        public int FieldID { get; set; }
        public string Value { get; set; }
        public bool IsActive { get; set; }
        public int  Seqno {  get; set; }  
    }

    /// <summary>
    /// Transfer of one message to a list of TransferPersons entries. TransferComments defaults to
    /// empty, while Priority has no default.
    /// </summary>
    public class InternalTransferReq
    {
        public string UserID {  get; set; }
        public string Msgnum {  get; set; }
        public string EmailID {  get; set; }
        public string Priority { get; set; }
        public string TransferComments { get; set; } = "";
        public List<TransferPersons> transferPersons {  get; set; }
    }
    /// <summary>
    /// Geolocation details for an IP address, with lowercase property names and latitude and
    /// longitude as doubles.
    /// </summary>
    public class IpinfoReq
    {
        public string status { get; set; }
        public string country { get; set; }
        public string countryCode { get; set; }
        public string region { get; set; }
        public string regionName { get; set; }
        public string city { get; set; }
        public string zip { get; set; }
        public double lat { get; set; }
        public double lon { get; set; }
        public string timezone { get; set; }
        public string isp { get; set; }
        public string org { get; set; }
        /// <summary>
        /// The @ prefix is needed because as is a C# keyword; the property's name is still as.
        /// </summary>
        public string @as { get; set; }
        public string query { get; set; }
    }



    /// <summary>
    /// Login credentials with session and device data. DeviceType and DeviceToken default to empty
    /// strings.
    /// </summary>
    public class LoginReq
    {
        public string Userid {  get; set; }
        public string password { get; set; }
        public string sessionid { get; set; }
        public string DeviceType { get; set; } = "";
        public string DeviceToken { get; set; } = "";
    }

    /// <summary>
    /// Token response fields alongside error fields, page settings and a list of active sessions.
    /// </summary>
    public class LoginResponse
    {
        /// <summary>
        /// These snake_case names follow the OAuth 2.0 token response fields; expires_in is an int,
        /// so it is zero when unset.
        /// </summary>
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public int ErrorCode { get; set; }
        public string error {  get; set; }
        public string error_description {  get; set; }
        public string IframeURL {  get; set; }
        public string PageBackground { get; set; } = "";
        public string PageBackgroundURL { get; set; } = "";
        /// <summary>
        /// A fixed path is the default home page unless it is overwritten.
        /// </summary>
        public string Homepageurl { get; set; } = "/autocall/58/292";
        public bool IsAllAPIEncrypted { get; set; }
        /// <summary>
        /// Null unless filled; each entry describes one session's device, browser and times, with
        /// times held as strings.
        /// </summary>
        public List<LoginSessionDetails> loginsessiondetails { get; set; }
    }

    /// <summary>
    /// One login session. Login, expiry and active times are strings, so this class does no date
    /// handling.
    /// </summary>
    public class LoginSessionDetails
    {
        public int SessionID { get; set; }
        public string IPAddress { get; set; }
        public string Browser { get; set; }
        public string BrowserVersion { get; set; }
        public string SessionActiveon { get; set; }
        public bool IsMobile { get; set; }
        public string Platform { get; set; }
        public string LoginTime { get; set; }
        public string ExpireTime { get; set; }
        public string UserAgent { get; set; }
    }

    /// <summary>
    /// List of main menu items plus an error message.
    /// </summary>
    public class MainMenuListResp
    {
        public string ErrorMessage { get; set; }
        public List<MainMenuItems> mainMenuItems {  get; set; }
    }
    public class MainMenuItems
    {
        public int PanelID { get; set; }
        public int MainMenuID { get; set; }
        public string MainMenuName { get; set; }
        public string MainMenuLogopath { get; set; }
        public bool IsActive { get; set; }
        public string IconHeight { get; set; }
        public string IconWidth { get; set; }
        public string IconClassName { get; set; }
        public int MenuSequenceNo { get; set; }
        public int HeaderID { get; set; }
        public string HeaderName { get; set; }
        public string ServerName { get; set; }
        public string DefaultDBname { get; set; }
        public string DefaultTableName { get; set; }
    }
    /// <summary>
    /// Pairs a user ID with a request type string.
    /// </summary>
    public class MasterDataCls
    {
        public string userid { get; set; }
        public string ReqType { get; set; }
    }
    /// <summary>
    /// Full menu layout response: headers, items, header bar, colors and edit flags. The color
    /// fields default to fixed hex strings, so they hold values even when the sender omits them.
    /// </summary>
    public class MenuItemClsResp
    {
        public bool IsEncrypted {  get; set; }
        public string Encryptedtext {  get; set; }
        public List<MenuHeader> MenuHeaders { get; set; }
        public List<MenuItems> menuitems { get; set; }
        /// <summary>
        /// The three colors are CSS-style hex strings and only apply as defaults; any assignment
        /// replaces them.
        /// </summary>
        public string Hovercolor {  get; set; }=  "#2563EB";
        public string Searchboxbgcolor {  get; set; } = "#111827";
        public string Menubgcolor {  get; set; } = "#0F172A";
        public bool DisplayVertical { get; set; }
        public string ErrorMsg { get; set; }
        public int Errorcode { get; set; }
        /// <summary>
        /// Both editor fields default to fixed text values until they are assigned.
        /// </summary>
        public string EditorKey {  get; set; } = "YOUR_EDITOR_API_KEY";
        public string EditorClientID {  get; set; } = "YOUR_EDITOR_CLIENT_ID";
        public bool IsIconDisplay { get; set; }
        public string LogoPath { get; set; }
        /// <summary>
        /// Header bar settings, with its own items and the values under each item; it is null
        /// unless set.
        /// </summary>
        public HeaderBar headerbar { get; set; }
        /// <summary>
        /// All three edit flags default to false.
        /// </summary>
        public bool IsHeaderedit {  get; set; } = false;
        public bool Ismenuedit { get; set; } = false;
        public bool IsSubmenuedit { get; set; } = false;
    }
    /// <summary>
    /// One menu entry with styling and children. Font size is a string, defaulting to 18, and the
    /// colors default to hex strings.
    /// </summary>
    public class MenuItems
    {
        public int MenuHeaderID { get; set; }
        public string MenuHeaderName { get; set; }
        public string IconClscolor {  get; set; } = "#9a1f1f";
        public string PanelName { get; set; }
        public int MainMenuID { get; set; }
        public string MainMenuName { get; set; }
        public string DefaultServername { get; set; }
        public string DefaultDbname { get; set; }
        public string DefaultTablename { get; set; }
        public bool IsSubmenu { get; set; }
        public string IconPathUrl { get; set; }
        public string IconWidth { get; set; }
        public string IconHeight { get; set; }
        public string IconClassName { get; set; }
        public string FontColor {  get; set; } = "#3d2211";
        public string BgColor {  get; set; }  = "#28c9b4";
        public string FontSize {  get; set; } = "18";
        public string FontName {  get; set; } = "Calibri";
        public bool IsBold {  get; set; }
        public bool IsItallic {  get; set; }
        public bool IsUnderline { get; set; }
        public string activecolor {  get; set; } = "#1D4ED8";
        public int ModuleID {  get; set; }
        /// <summary>
        /// Flat list of submenu items under this entry.
        /// </summary>
        public List<SubmenuItems> submenuitems { get; set; }
        /// <summary>
        /// Grouped form of the same data: each Submenu has a name and its own list of SubmenuItems.
        /// Both lists can be set at once.
        /// </summary>
        public List<Submenu> submenu { get; set; }

    }

    /// <summary>
    /// One submenu link with styling. Its defaults differ from MenuItems: font size 16, white font
    /// and an empty background.
    /// </summary>
    public class SubmenuItems
    {
        public int MenuID { get; set; }
        public string SubMenuIconClscolor { get; set; } = "#9a1f1f";
        public string activecolor {  get; set; } = "#2563EB";
        public string SubMenuIconClsName { get; set; }
        public string SubmenuName { get; set; }
        public int SubMenuSequenceNo { get; set; }
        public string SubmenuIconPathUrl { get; set; }
        public bool IsSubmenuActive { get; set; }
        public string ServerName { get; set; }
        public string DefaultDbname { get; set; }
        public string DefaultTablename { get; set; }
        public string PathUrl { get; set; }
        public string FontColor {  get; set; } = "#FFFFFF";
        public string BgColor {  get; set; } = "";
        public string FontSize {  get; set; } = "16";
        public string FontName {  get; set; } = "Calibri";
        public int HeadingID {  get; set; }
        public string LinkURL {  get; set; }
        public bool IsBold {  get; set; }
        public bool IsItalic {  get; set; }
        public bool IsUnderline {  get; set; }
        public int ModuleID {  get; set; }
    }
    /// <summary>
    /// A named group of submenu items.
    /// </summary>
    public class Submenu
    {
        public string SubMenuName { get; set; }
        public List<SubmenuItems> submenuitems { get; set; }
    }
    /// <summary>
    /// Header bar styling with nested items. Each item holds a list of values, each value with its
    /// own icon path.
    /// </summary>
    public class HeaderBar
    {
        public string Headerbgcolor {  get; set; } = "";
        public string HeaderFontColor { get; set; } = "#FFFFFF";
        public string FontSize { get; set; } = "12";
        public string FontName { get; set; } = "Calibri";
        public List<HeaderBarItems> headerbaritems { get; set; }
    }
    /// <summary>
    /// One header bar item. ItemType is free text and is not checked here.
    /// </summary>
    public class HeaderBarItems
    {
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public string ItemType { get; set; }
        public string ItemIconPath { get; set; }
        public List<HeaderItemValues> headeritemvalues { get; set; }
    }
    /// <summary>
    /// One value shown under a header bar item.
    /// </summary>
    public class HeaderItemValues
    {
        public int ValueID { get; set; }
        public string Headervalues { get; set; }
        public string HeadervalueICONPath { get; set; }
    }
    /// <summary>
    /// One menu header's style. SortOrder defaults to 0, and the font and icon colors default to
    /// fixed hex strings.
    /// </summary>
    public class MenuHeader
    {
        public int MenuHeaderID { get; set; }
        public string MenuHeaderName { get; set; }
        public string Headerbgcolor {  get; set; } = "";
        public string HeaderFontColor { get; set; } = "#FFFFFF";
        public string FontSize { get; set; } = "12";
        public string FontName { get; set; } = "Calibri";
        public string IconClassName { get; set; }
        public string IconClscolor { get; set; } = "#9a1f1f";
        public bool IsBold {  get; set; }
        public bool IsItallic { get; set; }
        public bool Isunderline { get; set; }
        /// <summary>
        /// With a default of 0, headers sent without an order all share the same value.
        /// </summary>
        public int SortOrder { get; set; } = 0;
        public int ModuleID {  get; set; }
    }

    /// <summary>
    /// Requests details for one module by its integer ID.
    /// </summary>
    public class ModuleDetailsReq
    {
        public int ModuleID {  get; set; }
        public string Userid {  get; set; }
    }

    /// <summary>
    /// Module settings: ID generation, tabular display and SEO text fields. The SEO values are
    /// plain strings with no defaults.
    /// </summary>
    public class ModuleDetailsResp
    {
        public string ErrorMessage { get; set; }
        public int PanelID {  get; set; }
        public int MainMenuID { get; set; }
        public int ModuleID { get; set; }
        public string ModuleName { get; set;}
        public bool IsActive { get; set; }
        public int MenuID { get; set; }
        public bool DisplayTabular { get; set; }
        public bool IsIDGenerate { get; set; }
        public string IDPrefix { get; set; }
        public string IDTypeSearch { get; set;}
        public string SeoPageTitle { get; set; }
        public string SeoMetaKeywords { get; set; }
        public string SeoMetaDescription { get; set;}
        public string SeoCopyRight { get; set; }
        public string SeoContentType { get; set; }
        public string SeoRobots { get; set;}
        public string SeoViewPort { get; set; }
        public string SeoCharset { get; set; }
        public bool IsForMail { get;set; }
    }

    /// <summary>
    /// List of modules with an error message.
    /// </summary>
    public class ModuleListResp
    {
        public string ErrorMessage {  get; set; }
        public List<Modules> modules { get; set; }
    }
    public class Modules
    {
        /// <summary>
        /// ModuleID is a string in this class.
        /// </summary>
        public string ModuleID { get; set; }
        public string ModuleName { get; set; }
    }

    /// <summary>
    /// Moves a mail folder from one path to another for a given user and mailbox.
    /// </summary>
    public class MoveFolderReq
    {
        public string userid {  get; set; }
        public string Oldfolderpath {  get; set;}
        public string Newfolderpath {  get; set; }
        public string EmailID {  get; set; }
    }
    public class MoveFolderResp
    {
        public string ErrorMessage {  get; set; }
        public string Message {  get; set; }
    }

    /// <summary>
    /// Dashboard tree in which companies hold asset types and each asset type holds a list of
    /// AssetValues.
    /// </summary>
    public class NewDashboardResp
    {
        public List<CompaniesList> companiesLists { get; set; }
        public string ErrorMessage { get; set; }
    }
    /// <summary>
    /// One company with its asset types.
    /// </summary>
    public class CompaniesList
    {
        public string Companyname { get; set; }
        public List<AssetTypes> assetTypes { get; set; }
    }
    /// <summary>
    /// One asset type with its values list, which is null unless set.
    /// </summary>
    public class AssetTypes
    {
        public string Assetname {  get; set; }
        public List<AssetValues> assetValues { get; set; }
    }



}
