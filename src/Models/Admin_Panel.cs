/*
 * Request and response shapes for passing mail between users. A list response groups email
 * addresses under priority names, with a count at each level. A transfer request names one message
 * by Msgnum, its folder and priority, and the addresses it goes to.
 */
using MySql.Data.MySqlClient;
using Org.BouncyCastle.Security;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Net.Mail;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;
using static AdminPanelAPI.Models.Suppliers;
using static Google.Apis.Requests.BatchRequest;
using static System.Net.Mime.MediaTypeNames;

namespace AdminPanelAPI.Models
{
    /// <summary>
    /// Root of the list response. Each entry in priorityNames carries its own nested list of
    /// addresses with per-address counts.
    /// </summary>
    public class TranferPanelMailListResp
    {
        public List<PriorityNames> priorityNames { get; set; }
    }

    public class PriorityNames
    {
        public string Priority { get; set; }
        public int Priorcount { get; set; }
        public List<EmailsID> EmailList { get; set; }
    }

    public class EmailsID
    {
        public string Email { get; set; }
        public int MailCount { get; set; }
    }

    /// <summary>
    /// TransferComments starts as an empty string, so it reads as empty rather than null when a
    /// caller leaves it out. transferPersons has no initializer and stays null until set.
    /// </summary>
    public class TransferEmailReq
    {
        public string UserID { get; set; }
        public string Msgnum { get; set; }
        public string EmailID { get; set; }
        public string FolderName { get; set; }
        public string Priority { get; set; }
        public List<TransferPersons> transferPersons { get; set; }
        public string TransferComments { get; set; } = "";
    }

    public class TransferPersons
    {
        public string TransferToEmail { get; set; }
    }
}
