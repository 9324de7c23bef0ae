/*
 * Two data-only JSON shapes. The request writes its entity under the "@entity" key and comes with
 * preset entity, consent and reason values. The response carries a person's split name, two
 * address lines, city, state, pincode, birth date and a photo as base64 text.
 */
using Newtonsoft.Json;

namespace AdminPanelAPI.Models
{
    public class AadharOTPReq
    {
        [JsonProperty("@entity")]
        public string entity { get; set; } = "in.co.sandbox.kyc.aadhaar.okyc.otp.request";
        public string aadhaar_number { get; set; }

        public string consent { get; set; } = "y";

        public string reason { get; set; } = "For KYC";




        /// <summary>
        /// Defaults to false, so a request that leaves it out is read as a new entry rather than an
        /// update.
        /// </summary>
        public bool IsUpdate { get; set; } = false;
    }

    public class AadharResp
    {
        public string Fname { get; set; }

        public string Mname { get; set; }

        public string Lname { get; set; }

        public string Add1 { get; set; }

        public string Add2 { get; set; }
        public string city { get; set; }

        public string state { get; set; }
         public string pincode { get; set; }
        public string dob { get; set; }
        public string PhotoBase64string { get; set; }



    }
}
