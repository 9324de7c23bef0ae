/*
 * Shapes for an autofill lookup. The request carries a user, a search keyword and an email. The
 * response returns an error message and a list of item strings. autocllresp holds a record number
 * that defaults to empty text.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class autocllresp
    {
        public string RecordNo { get; set; } = "";
    }

    public class AutofillReq
    {
        public string Userid { get; set; }

        public string SearchKeyword { get; set; }

        public string EmailID { get; set; }
    }

    public class AutoFillResp
    {
        public string ErrorMessage { get; set; }

        public List<AutofillItems> autofillItems { get; set; }


    }

    public class AutofillItems
    {
        public string Items { get; set; }

    }
}
