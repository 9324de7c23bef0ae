/*
 * Lists accounts for a group beside an error message. Each account has a code, type, group,
 * current and last opening and closing figures, and five age buckets named by day ranges, all held
 * as strings.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models
{
    public class partyvendorgroupwisedetailsresp
    {
        public string ErrorMessage { get; set; }
        public List<AccountName> accountNames { get; set; }
    }

    public class AccountName
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Type { get; set; }
        public string GroupName { get; set; }
        public string LastOpening { get; set; }
        public string LastClosing { get; set; }
        public string Closing { get; set; }
        public string Opening { get; set; }
        public string Last15days { get; set; }
        public string Last16_30days { get; set; }
        public string Last31_45days { get; set; }
        public string Last46_60days { get; set; }
        public string Above60days { get; set; }
    }
}
