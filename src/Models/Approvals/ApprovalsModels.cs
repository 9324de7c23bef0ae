/*
 * Plain data shapes for approvals, with no behaviour of their own: a flat record list, a nested
 * dashboard summary and two kinds of bulk update request. The dashboard holds two status lists,
 * each status carrying per-company counts, plus a year-wise breakdown that nests years, then
 * sub-heads, then per-PaymentFor rows. Update requests pair one user id either with a list of
 * approval rows or, for dynamic fields, with a module id, an operation string and per-record field
 * lists. Most counts and amounts are strings, so any arithmetic needs parsing first; only Year,
 * count and ModuleID are integers.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models.Approvals
{
    /// <summary>
    /// Records has no initializer, so it stays null until a caller assigns a list.
    /// </summary>
    public class ApprovalRecordsResp
    {
        public List<ApprovalsRecords> Records { get; set; }
    }
    /// <summary>
    /// One approval in flat form; every field, including amounts, dates and tax values, is a
    /// string, so no format is enforced here.
    /// </summary>
    public class ApprovalsRecords
    {
        public string app_id { get; set; }
        public string checker { get; set; }
        public string payment_type { get; set; }
        public string amount { get; set; }
        public string EntryDate { get; set; }
        public string due_date { get; set; }
        public string PaymentFor { get; set; }
        public string remarks { get; set; }
        public string status { get; set; }
        public string Company { get; set; }
        public string period_frm { get; set; }
        public string period_to { get; set; }
        public string payment_date { get; set; }
        public string Detail1 { get; set; }
        public string Detail2 { get; set; }
        public string Detail3 { get; set; }
        public string Detail4 { get; set; }
        public string gst_input { get; set; }
        public string bill_amount { get; set; }
        public string gst_on { get; set; }
        public string gst_rate { get; set; }
        public string CGST { get; set; }
        public string SGST { get; set; }
        public string IGST { get; set; }
        public string Bank_chg_apply { get; set; }
        public string Month_chg_apply { get; set; }
        public string Monthly_charges { get; set; }
        public string gst_frm { get; set; }
        public string gst_to { get; set; }
        public string billno { get; set; }
        public string billdate { get; set; }
        public string vengstnumber { get; set; }
        public string gst_verify { get; set; }
        public string AldevexCode { get; set; }
    }
    /// <summary>
    /// ErrorMessage sits beside the data lists, so a response can hold an error text and data
    /// together; nothing here ties the two.
    /// </summary>
    public class ApprovalsDashboardResp
    {
        public string ErrorMessage { get; set; }
        public List<ApprovalStatus> AllApprovals { get; set; }
        /// <summary>
        /// Uses the same ApprovalStatus shape as AllApprovals, so the type alone does not tell the
        /// two lists apart.
        /// </summary>
        public List<ApprovalStatus> StatusApprovals { get; set; }
        /// <summary>
        /// YearWise reuses ApprovalsDetailsResp, so it carries its own ErrorMessage in addition to
        /// the outer one.
        /// </summary>
        public ApprovalsDetailsResp YearWise { get; set; }
    }
    public class ApprovalStatus
    {
        public string Status { get; set; }
        /// <summary>
        /// Count is text, for example "12"; summing the companies' Count values needs parsing, and
        /// nothing checks that they add up to it.
        /// </summary>
        public string Count { get; set; }
        public List<ApprovalsCompanies> companies { get; set; }
    }
    public class ApprovalsCompanies
    {
        public string CompanyName { get; set; }
        public string Count { get; set; }
    }

    public class ApprovalsDetailsResp
    {
        public string ErrorMessage { get; set; }
        public List<ApprovalsYears> years { get; set; }
    }
    public class ApprovalsYears
    {
        /// <summary>
        /// Year is an int while YearCount is a string, so a JSON serializer writes one as a number
        /// and the other as text.
        /// </summary>
        public int Year { get; set; }
        public string YearCount { get; set; }
        public List<ApprovalSubHead> subHeads { get; set; }
    }
    public class ApprovalSubHead
    {
        public string SubHead { get; set; }
        public string SubHeadCount { get; set; }
        public List<ApprovalSubheadData> approvalHeadData { get; set; }
    }
    public class ApprovalSubheadData
    {
        public string PaymentFor { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        /// <summary>
        /// count is the only integer at this depth; Value1 and Value2 are free strings with no
        /// fixed meaning in this type.
        /// </summary>
        public int count { get; set; }
    }
    /// <summary>
    /// One Userid goes with the whole list of rows, because ApprovalsDataList itself has no Userid
    /// field.
    /// </summary>
    public class UpdateApproval
    {
        public string Userid { get; set; }
        public List<ApprovalsDataList> approvalsDataLists { get; set; }
    }
    /// <summary>
    /// Not a copy of ApprovalsRecords: it adds comment, verifier, payment and charge fields but
    /// lacks EntryDate, payment_date, PaymentFor, checker and Detail1 to Detail4, and spells
    /// company in lower case, so mapping between them needs care.
    /// </summary>
    public class ApprovalsDataList
    {
        public string app_id { get; set; }
        public string payment_type { get; set; }
        public string amount { get; set; }
        public string due_date { get; set; }
        public string company { get; set; }
        public string remarks { get; set; }
        public string status { get; set; }
        public string admin_comment { get; set; }
        public string verifier { get; set; }
        public string verifier_comment { get; set; }
        public string account_of { get; set; }
        public string person_id { get; set; }
        public string person_comments { get; set; }
        public string period_frm { get; set; }
        public string period_to { get; set; }
        public string sub_drpdwn { get; set; }
        public string label1 { get; set; }
        public string label2 { get; set; }
        public string label3 { get; set; }
        public string amount_paid { get; set; }
        public string credit_point { get; set; }
        public string close_point { get; set; }
        public string gst_input { get; set; }
        public string CGST { get; set; }
        public string SGST { get; set; }
        public string IGST { get; set; }
        public string Bank_chg_apply { get; set; }
        public string Bank_charges { get; set; }
        public string Month_chg_apply { get; set; }
        public string Monthly_charges { get; set; }
        public string gst_frm { get; set; }
        public string gst_to { get; set; }
        public string billno { get; set; }
        public string billdate { get; set; }
        public string vengstnumber { get; set; }
        public string yatravouchno { get; set; }
        public string gst_verify { get; set; }
        public string gst_verify_by { get; set; }
        public string gst_verify_date { get; set; }
        public string gst_on { get; set; }
        public string yatravouchertype { get; set; }
        public string gst_verifier_comments { get; set; }
        public string gst_rate { get; set; }
        public string report_type { get; set; }
        public string bill_amount { get; set; }
        public string reco_type { get; set; }
        public string aldevex_bal { get; set; }
        public string gtnumber { get; set; }
        public string JURVouchersApply { get; set; }
        public string AldevexCode { get; set; }
        public string telephoneexpense { get; set; }
        public string CCPass { get; set; }
        public string FilePeriodFrom { get; set; }
        public string FilePeriodTo { get; set; }
    }
    public class UpdateDynamicFieldBulkReq
    {
        public string Userid { get; set; }
        public int ModuleID { get; set; }
        /// <summary>
        /// Operation is a free string and ModuleID a plain int; nothing here limits their values.
        /// </summary>
        public string Operation { get; set; }
        public List<RecordsWise> recordsbulk { get; set; }
    }
    /// <summary>
    /// Each RecordsWise holds one record's field list, so recordsbulk is in effect a list of lists
    /// of FieldsDataNew.
    /// </summary>
    public class RecordsWise
    {
        public List<FieldsDataNew> fieldsDatanew { get; set; }
    }

}
