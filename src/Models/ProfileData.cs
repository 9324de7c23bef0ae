/*
 * Builds a user profile from four sections (personal details, hierarchy, financial and HR stats)
 * plus uploaded files and two commission lists. Each section repeats the same set of nested types
 * named boxitems, Calender, RadioItems and dropdownitems. Because each set is nested in its own
 * outer class, Hierarchy.boxitems and Financial.boxitems are distinct types with distinct members.
 * A property typed boxitems always refers to the one inside its own section. Of the Calender,
 * RadioItems, dropdownitems and Checkboxitems types, only PersonalDetails.Calender has a member.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models
{
    public class ProfileData
    {
        public string ErrorMsg { get; set; }
        public PersonalDetails personalDetails { get; set; }
        public Hierarchy hierarchy { get; set; }
        public Financial financial { get; set; }
        /// <summary>
        /// A flag sent beside HRStats; nothing in the model hides or clears HRStats when it is
        /// false.
        /// </summary>
        public bool IsDisplaySalaryinfo { get; set; }
        public HRstats HRStats { get; set; }
        public List<UserFiles> UserUploadedFiles { get; set; }
        /// <summary>
        /// commissions and Products share the Commission type, so both lists have the same
        /// per-product shape of a name plus its rows.
        /// </summary>
        public List<Commission> commissions { get; set; }
       public List<Commission> Products { get; set; }
    }

    /// <summary>
    /// Superior, department, phone and mail login strings, along with the other lookup fields, all
    /// sit in boxitems as plain strings.
    /// </summary>
    public class Hierarchy
    {
        public dropdownitems Dropdownitems { get; set; }
        public RadioItems radioItems { get; set; }
        public Calender calender { get; set; }
        public boxitems Boxitems { get; set; }
        /// <summary>
        /// Separate from Financial.boxitems and the other types of the same name, so members added
        /// here appear only under Hierarchy.
        /// </summary>
        public class boxitems
        {
            public string SUPERIORID { get; set; }
            public string SuperiorPhone { get; set; }
            public string Department { get; set; }
            public string ViciUser { get; set; }
            public string ViciPass { get; set; }
            public string PhoneLogin { get; set; }
            public string PhonePass { get; set; }
            public string AldevexCode { get; set; }
            public string EmailHostedon { get; set; }
            public string EmailPassword { get; set; }
        }
        /// <summary>
        /// Has no members, so it is written as an empty JSON object when set and as null when left
        /// unset.
        /// </summary>
        public class Calender
        {
        }
        public class RadioItems
        {
        }
        public class dropdownitems
        {
        }
    }

    /// <summary>
    /// Wallet balance, credit limit, available limit, group, member and user type are all kept as
    /// strings. Any limit arithmetic therefore needs parsing first.
    /// </summary>
    public class Financial
    {
        public dropdownitems Dropdownitems { get; set; }
        public RadioItems radioItems { get; set; }
        public Calender calender { get; set; }
        public boxitems Boxitems { get; set; }
        public class boxitems
        {
            public string WalletBal { get; set; }
            public string CreditLimit { get; set; }
            public string AvailableLimit { get; set; }
            public string GroupName { get; set; }
            public string MemberID { get; set; }
            public string Balance { get; set; }
            public string UserType { get; set; }
        }
        public class dropdownitems
        {
        }
        public class RadioItems
        {
        }
        public class Calender
        {
        }
    }

    /// <summary>
    /// Pay, leave and mediclaim data; this is the only section whose boxitems has numeric members.
    /// </summary>
    public class HRstats
    {
        public dropdownitems Dropdownitems { get; set; }
        public RadioItems radioItems { get; set; }
        public Calender calender { get; set; }
        public boxitems Boxitems { get; set; }
        public class boxitems
        {
            /// <summary>
            /// Basic, Hra, Conv and Gross are separate decimals. Nothing here derives Gross from
            /// the others or checks their sum.
            /// </summary>
            public decimal Basic { get; set; }
            public decimal Hra { get; set; }
            public decimal Conv { get; set; }
            public decimal Gross { get; set; }
            public string Salarytype { get; set; }
            public string Weeklyoff { get; set; }
            public string Fortnightoff { get; set; }
            public string Monthlyoff { get; set; }
            public string Weekday { get; set; }
            public string payrolltype { get; set; }
            public string DailyJobHours { get; set; }
            /// <summary>
            /// Plain ints with no rule in the model tying BalanceLeaves to TotalEL or TotalCL; each
            /// is 0 when the JSON omits it.
            /// </summary>
            public int TotalEL { get; set; }
            public int TotalCL { get; set; }
            public int BalanceLeaves { get; set; }
            /// <summary>
            /// bonusapply is a string kept beside the decimal bonus, and the two are not tied
            /// together here.
            /// </summary>
            public string bonusapply { get; set; }
            public decimal bonus { get; set; }
            public string WeekDays { get; set; }
            public string MediclaimPolicyno { get; set; }
            /// <summary>
            /// ValidFrom and ValidTo are text, so their order and format are not checked here.
            /// </summary>
            public string ValidFrom { get; set; }
            public string ValidTo { get; set; }
            public string PolicyType { get; set; }
            public string NoofPerson { get; set; }
            public string Suminsured { get; set; }
            public string CompanyName { get; set; }
        }
        public class dropdownitems
        {
        }
        public class RadioItems
        {
        }
        public class Calender
        {
        }
    }

    /// <summary>
    /// One uploaded file with its links, uploader, upload time, status and accuracy percentage as
    /// strings, plus a list of file type names.
    /// </summary>
    public class UserFiles
    {
        public string Type { get; set; }
        public string Filename { get; set; }
        public string FileLink { get; set; }
        public string Uploadedon { get; set; }
        public string UploadedBy { get; set; }
        public string Dellink { get; set; }
        public string Approvelink { get; set; }
        public string AccuracyPer { get; set; }
        public string Status { get; set; }
        public List<FileType> fileTypes { get; set; }
    }

    public class FileType
    {
        public string FileTypeName { get; set; }
    }

    /// <summary>
    /// Groups commission rows under a product name.
    /// </summary>
    public class Commission
    {
        public string Productname { get; set; }
        public List<CommissionValues> commissionValues { get; set; }
    }

    /// <summary>
    /// Every rate is a string: BasicPer, YQPer and FlatCom each sit beside their own class-category
    /// field, so readers must parse them before any calculation.
    /// </summary>
    public class CommissionValues
    {
        public string CommissionType { get; set; }
        public string ProductCode { get; set; }
        public string Sector { get; set; }
        public string ClsCategory { get; set; }
        public string BasicPer { get; set; }
        public string ClsCategoryyq { get; set; }
        public string YQPer { get; set; }
        public string ClsCategoryflat { get; set; }
        public string FlatCom { get; set; }

    }

    /// <summary>
    /// The only section with a Checkboxitems member and a Calender that holds a value.
    /// </summary>
    public class PersonalDetails
    {
        public dropdownitems Dropdownitems { get; set; }
        public RadioItems radioItems { get; set; }
        public Calender calender { get; set; }
        public Checkboxitems checkboxitems { get; set; }
        public boxitems Boxitems { get; set; }
        /// <summary>
        /// Identity, address, bank, tax and status fields, all strings. This includes the Verified
        /// flags, so readers compare text rather than booleans.
        /// </summary>
        public class boxitems
        {
            public string AadharNumber { get; set; }
            public string ADDRESS1 { get; set; }
            public string ADDRESS2 { get; set; }
            public string Age { get; set; }
            public string AlternateNumber { get; set; }
            public string BankAccountNumber { get; set; }
            public string BankName { get; set; }
            public string BankVerified { get; set; }
            public string BranchName { get; set; }
            public string City { get; set; }
            public string Company { get; set; }
            public string CompanyType { get; set; }
            public string COUNTRY { get; set; }
            public string Email { get; set; }
            public string Firstname { get; set; }
            public string Gender { get; set; }
            public string Gstname { get; set; }
            public string GstNumber { get; set; }
            public string GSTVerified { get; set; }
            public string GuardianNumber { get; set; }
            public string KycVerified { get; set; }
            public string Lastname { get; set; }
            public string LicenseNumber { get; set; }
            public string Mobile { get; set; }
            public string NameonBankAccount { get; set; }
            public string NAME_ON_PAN { get; set; }
            public string Panno { get; set; }
            public string PanVerified { get; set; }
            public string Pincode { get; set; }
            public string RoleName { get; set; }
            public string State { get; set; }
            public string Title { get; set; }
            public string TradeName { get; set; }
            public string UserID { get; set; }
            public string TrainingStdate { get; set; }
            public string TrainingEnddate { get; set; }
            public string ExamDate { get; set; }
            public string ActivationDate { get; set; }
            public string Status { get; set; }
        }
        public class Calender
        {
            /// <summary>
            /// Date of birth is held as a string in whatever format the producer wrote. Age in
            /// boxitems is a separate string and is not computed from it.
            /// </summary>
            public string DateofBirth { get; set; }
        }
        public class Checkboxitems
        {
        }
        public class RadioItems
        {
        }
        public class dropdownitems
        {
        }
    }
}
