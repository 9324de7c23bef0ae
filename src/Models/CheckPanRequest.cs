/*
 * Request to check a PAN together with name parts, optional Aadhaar, GST and bank details, plus
 * update and raw flags.
 */
namespace AdminPanelAPI.Models
{
    public class CheckPanRequest
    {
        public string Pannum { get; set; }
        public string Fname { get; set; }
        public string Mname { get; set; }
        public string Lname { get; set; }
        public bool IsUpdate { get; set; }
        /// <summary>
        /// Defaults to empty, so an omitted value reaches callers as empty rather than null.
        /// </summary>
        public string AadharNum { get; set; } = "";
        public bool IsRaw { get; set; }
        public string GstNum { get; set; }
        public string Accountno { get; set; }
        public string IfscCode { get; set; }
    }
}
