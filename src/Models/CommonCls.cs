/*
 * One wide request shape shared by many operations. Besides user identity and location, it carries
 * menu, module, field and report identifiers, period and exam values, GST credentials, an
 * emulation pair and an optional encrypted payload. Each call fills only the members it needs, and
 * the rest stay at their defaults. Several string members default to empty, so an omitted value
 * arrives as empty rather than null; the other strings and the PostedJson list stay null.
 */
using System;
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class CommonCls
    {
        public string EncryptedData { get; set; }
        public string Userid { get; set; }
        public string EmailID { get; set; } = "";
        public string IpAddress { get; set; }
        public string Lat { get; set; }
        public string Lng { get; set; }
        public string Product { get; set; }
        public string Value { get; set; } = "";
        /// <summary>
        /// Integer identifiers such as PanelID, ModuleID, FieldID and ReportID default to zero when
        /// omitted, so a zero cannot be told apart from an absent value.
        /// </summary>
        public int PanelID { get; set; }
        public string ValueType { get; set; }
        public string FileType { get; set; }
        public string Msgnum { get; set; } = "";
        public int ModuleID { get; set; }
        public int FieldID { get; set; }
        public string InputType { get; set; }
        public string RecordID { get; set; }
        public string PaymentFor { get; set; } = "";
        public string MainMenuID { get; set; }
        public string MenuID { get; set; }
        public string Value1 { get; set; } = "";
        public int ReportID { get; set; }
        /// <summary>
        /// Month and Year, like the period and exam time members, are strings, so no range or
        /// format check happens here.
        /// </summary>
        public string Month { get; set; }
        public string Year { get; set; }
        public string Company { get; set; }
        public string GstNum { get; set; }
        public string GSTPanelID { get; set; }
        public string OTP { get; set; }
        public string SubHead { get; set; }
        public string TrainingToken { get; set; }
        public int SlideNumber { get; set; }
        public string ExamRefCode { get; set; }
        public string SearchKey { get; set; } = "";
        public string ModuleCode { get; set; }
        public string QuestionNumber { get; set; }
        public string ExamDate { get; set; }
        public string ExamHours { get; set; }
        public string Exammins { get; set; }
        public string ExamToken { get; set; }
        public string Min { get; set; }
        public string Seconds { get; set; }
        public string Enquiryno { get; set; }
        public string CalcType { get; set; }
        public string AddIn { get; set; }
        public string AirCode { get; set; }
        public string EmulateID { get; set; }
        public string EmulateUserId { get; set; }
        /// <summary>
        /// File content travels as text in this string, and this type places no limit on its size.
        /// </summary>
        public string Base64string { get; set; }
        public string PeriodFrm { get; set; }
        public string PeriodTo { get; set; }
        public string GSTUsername { get; set; }
        public string GSTPassword { get; set; }
        public string RecID { get; set; } = "";
        public string FileName { get; set; }
        public string OldValue { get; set; }
        /// <summary>
        /// Null unless the caller sends it, so code reading it must handle null.
        /// </summary>
        public List<PostedJson> PostedJson { get; set; }
    }
}
