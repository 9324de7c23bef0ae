/*
 * Maps an e-invoice reply in three layers. EinvResp wraps Data1, whose int Status and untyped
 * error and info sit beside Data2. Data2 is the document result with Irn, AckNo, AckDt and the
 * signed invoice and QR strings.
 */
namespace AdminPanelAPI.Models.GSTEinvoice
{
    public class EinvResp
    {
        public string transaction_id { get; set; }
        public int code { get; set; }
        public Data1 data { get; set; }
        public string timestamp { get; set; }
    }

    public class Data1
    {
        public int Status { get; set; }
        public Data2 Data { get; set; }
        public object ErrorDetails { get; set; }
        public object InfoDtls { get; set; }
    }

    public class Data2
    {
        /// <summary>
        /// Status is a string here but an int one level up in Data1, so the two cannot be compared
        /// directly.
        /// </summary>
        public string Status { get; set; }
        public object EwbNo { get; set; }
        public object EwbDt { get; set; }
        public string Irn { get; set; }
        public object EwbValidTill { get; set; }
        public object Remarks { get; set; }
        public string SignedQRCode { get; set; }
        public long AckNo { get; set; }
        public string AckDt { get; set; }
        public string SignedInvoice { get; set; }
    }
}
