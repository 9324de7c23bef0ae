/*
 * Refund check shapes. RefunccheckReq names an enquiry and user, plus IsFull or a Sectors list
 * that picks passenger IDs per sector. RefundCheckResponse returns one Detail of amount strings
 * per sector, and FinalRefundResp carries a refund amount or an Error for an enquiry.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models.Refunds
{
    /// Final Check Refund Resp Models
   
 
    public class FinalRefundResp
    {
        public string EnquiryNo { get; set; }
        public string RefundAmount { get; set; }
        public string Error { get; set; }
    }


    /// <summary>
    /// Refund From Any Service Check Models start
    /// </summary>
    public class RefunccheckReq
    {
        public string EnquiryNo { get; set; }
        public string Userid { get; set; }
        /// <summary>
        /// IsFull defaults to false, and Sectors has no initializer, so it is null unless the
        /// caller sends it.
        /// </summary>
        public bool IsFull { get; set; } = false;
        public List<Sector1> Sectors { get; set; }
    }

    public class Sector1
    {
        public string Sector { get; set; }
        public List<string> PaxIds { get; set; }
    }

    public class RefundCheckResponse
    {
        public List<Detail> details { get; set; }
    }

    public class Detail
    {
        public string Sector { get; set; }
        public string BookingAmount { get; set; }
        public string CancelAmount { get; set; }
        public string CommAmt { get; set; }
        public string Discount { get; set; }
        /// <summary>
        /// Gstcomm is typed object while the other amounts are strings, so it holds whatever value
        /// the deserializer produces for that key, including null.
        /// </summary>
        public object Gstcomm { get; set; }
        public string Servicechg { get; set; }
        public string Servicechggst { get; set; }
        public string TotalAmount { get; set; }
    }
    /// <summary>
    /// Refund From Any Service Check Models End
    /// </summary>
}
