/*
 * Request and response for recording a policy. The request holds user, dates, policy number,
 * product, insurer and file content as text. The response returns the record number, a message and
 * an integer error code.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class AddRecordPolicyReq
    {
        public string Userid { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }


        public string PolicyNo { get; set; }

        public string Product { get; set; }

        public string Insurer { get; set; }

        public string filedata { get; set; }

    }

    public class AddRecordPolicyResp
    {
        public string Recordno { get; set; }

        public string Message { get; set; }
        public int ErrorCode { get; set; }

    }
}
