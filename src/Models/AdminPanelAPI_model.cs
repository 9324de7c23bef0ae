/*
 * Request and response shapes for an admin panel API, made only of auto-properties with no logic,
 * so nothing here checks, fills or links values. They cover field definitions and where those
 * fields sit in sections, bulk XML uploads and mail sending. FieldDetails is the hub: it holds raw
 * DataTables next to typed objects for static values, section lists and dependent tables. Callers
 * must fill both sides of each pair and read them themselves.
 */
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace AdminPanelAPI.Models
{
    //getBulkFieldvalue// admin panel

    public class GetBulkFieldDetailsResp
    {
        /// <summary>
        /// None of the lists has an initializer, so each stays null until it is assigned, and
        /// readers must check before they iterate.
        /// </summary>
        public List<BulkFieldRequest> bulkFieldRequests { get; set; }
        public string Userid { get; set; }
        public List<UISections>UiSections { get; set; }
        /// <summary>
        /// An int that is never set reads as 0, so a response built without a default section
        /// reports ID 0.
        /// </summary>
        public int DefaultSectionID { get; set; }
        public string DefaultSectionName { get; set; }
        public string ErrorMessage { get; set; }
    }
    public class UISections
    {
        /// <summary>
        /// SectionID is a string here but an int in SectionValuelist and SectionidFieldid, so
        /// copying between them needs a parse or ToString.
        /// </summary>
        public string SectionID { get; set; }
        public string SectionName { get; set; }
        public List<UISectionsValues> SectionsValues { get; set; }
    }

    //Add_UpdateFieldID   
    public class FieldDetails
    {
        /// <summary>
        /// Most flags here are int, with a value such as 1 or 0, while IsActive below is a bool, so
        /// mapping from a row needs a different conversion per flag.
        /// </summary>
        public int AutoIDDisplay { get; set; }
        public string Col_IDX { get; set; }
        public string ConditionalFields { get; set; }
        public string ConditionalFieldsColumns { get; set; }
       
        public string DBTablename { get; set; }
        public string DBColumnName { get; set; }
        public int DefaultVisibility { get; set; }
        public int DependentCol { get; set; }
        
        public string FieldHeight { get; set; }
        public int FieldID { get; set; }
        public string FieldName { get; set; }
        public string FieldWidth { get; set; }
        public int IsForMail { get; set; }
        public int IsHeaderField { get; set; }
        public bool IsActive { get; set; }
        public int IsAutoFill { get; set; }
        public int IsCalender { get; set; }
        public int IsCheckinDependentTable { get; set; }       
        public int IsClickEventAvailable { get; set; }       
        public int IsMandatory { get; set; }       
        public int IsToolTip { get; set; }
        public string Align { get; set; }
        public int MainFieldID { get; set; }
        public int ModuleID { get; set; }
        public string PlaceHolder_Label { get; set; }
        public int Row_IDX { get; set; }        
        public string SearchColumn { get; set; }
        public string SearchValueDropDown { get; set; }
        public string Tabname { get; set; }
        public string ToolTipText { get; set; }
        public int Values_static_db_api_computed { get; set; }
        public string ValueColumnname { get; set; }
        public string value_dbname { get; set; }
        public string value_tablename { get; set; }
        public string colspan { get; set; }
        public string inputtype { get; set; }
        public string Userid { get; set; }


        /// <summary>
        /// Each DataTable sits beside a typed object for the same data, and nothing keeps the two
        /// in step: changing one leaves the other as it was.
        /// </summary>
        public DataTable _staticfieldvalues { get; set; }
        public StaticFieldsValue staticFieldsValue { get; set; }

        public DataTable _sectionValuelist { get; set; }
        public AddBulkSectionRequest _addBulkSectionRequest { get; set; }

        public DependentTablefields _dependtbl { get; set; }
        public DependentFields dependentFields { get; set; }

        public DataTable _sectiondepenvalList { get; set; }
        public DependentSectiononFieldValue _dependentSectiononFieldValue{ get; set; }
    }
    /// <summary>
    /// Same shape as DependentLists plus ModuleID, so copying one into the other by name drops or
    /// leaves unset ModuleID.
    /// </summary>
    public class DependentTablefields
    {
        public string Dbname { get; set; }
        public int FieldVisible { get; set; }
        public int InsertCheck { get; set; }
        public int IsActive { get; set; }
        public string MainColValue { get; set; }
        public int MainFieldID { get; set; }
        public int ModuleID { get; set; }
        public int SubcolID { get; set; }
        public string Tabname { get; set; }
    }    
    public class SectionValuelist
    {
        public int SectionID { get; set; }
        public string SectionName { get; set; }
        public int Sec_ColIDX { get; set; }
        public int Sec_RowIDX { get; set; }
    }
    
   
    //FieldIDs
    public class GetFieldIDResp
    {
        public List<FieldIDs> fieldIDs { get; set; }
        public string ErrorMessage { get; set; }
    }
    public class FieldIDs
    {
        public int FieldID { get; set; }
        public string FieldName { get; set; }
        /// <summary>
        /// Here IsActive is a string, unlike the bool in FieldDetails, so the same flag needs
        /// converting between the two.
        /// </summary>
        public string IsActive { get; set; }
        public List<SectionidFieldid> Sections { get; set; }
    }
    public class SectionidFieldid
    {
        public int SectionID { get; set; }
        public string SectionName { get; set; }
        public int Sec_ColIDX { get; set; }
        public int Sec_RowIDX { get; set; }
    }

    /// <summary>
    /// The placement fields are Sec_Row and Sec_Col here but Sec_RowIDX and Sec_ColIDX elsewhere,
    /// so name-based mapping will not match them.
    /// </summary>
    public class AddBulkSectionRequest
    {
        public int FieldID { get; set; }
        public int SectionID { get; set; }
        public string sectionName { get; set; }
        public int Sec_Row { get; set; }
        public int Sec_Col { get; set; }
    }
    /// <summary>
    /// MainFieldID sits first here and ModuleID is absent, unlike DependentTablefields.
    /// </summary>
    public class DependentLists
    {
        public int MainFieldID { get; set; }
        public string Dbname { get; set; }
        public int FieldVisible { get; set; }
        public int InsertCheck { get; set; }
        public int IsActive { get; set; }
        public string MainColValue { get; set; }
        public int SubcolID { get; set; }
        public string Tabname { get; set; }
    }
    public class Add_UpdateFieldResp
    {
        public string Resp { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// The ID of the affected field, and 0 when never assigned.
        /// </summary>
        public int FieldID { get; set; }
    }


    #region SectionDetail
    #endregion SectionDetail

    #region Model For XML Add Bulk Field and Section
    public class XmlFile
    {
        public string Userid { get; set; }
        public int ModuleID { get; set; }
        /// <summary>
        /// Carries the upload as text, with Userid and ModuleID saying whose upload it is and which
        /// module it is for.
        /// </summary>
        public string base64string { get; set; }
    }
    public class XMLResp
    {
        public string ErrorMessage { get; set; }
    }
    #endregion Model For XML Add Bulk Field and Section


    #region SendMail

    /// <summary>
    /// C# names are case-sensitive, so pairs such as subject and Subject, draftmsgnum and
    /// Draftmsgnum, or Toemail and To are separate properties. Nothing here copies one into the
    /// other.
    /// </summary>
    public class SendMailReq
    {
        public string Toemail { get; set; }
        public string Ccemail { get; set; }
        public string BCCemail { get; set; }
        public string htmlstring { get; set; }
        public string subject { get; set; }
        public string tablename { get; set; }
        public string draftmsgnum { get; set; }
        public string Username { get; set; }
        public string pwd { get; set; }
        public string EmailType { get; set; }
        /// <summary>
        /// May be null or empty when there is nothing to attach, so loops over it need a null check
        /// first.
        /// </summary>
        public MailAttachments[] Attachments { get; set; }
        public string Userid { get; set; }
        public string EmailID { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public string BodyText { get; set; }
        public string Subject { get; set; }
        public string Draftmsgnum { get; set; }

    }
    #endregion SendMail
}
