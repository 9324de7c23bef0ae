/*
 * Carries the user, emulate and enquiry ids, a product and a return URL for a payment link.
 */
using System.Web;

namespace AdminPanelAPI.Models
{
    public class Paymentlinkreq
    {
        public string userId { get; set; }
        public string emulateId { get; set; }
        public string enquiryId { get; set; }
        public string product { get; set; }
        public string returnUrl { get; set; }
    }
}
