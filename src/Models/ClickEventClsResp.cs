/*
 * Response to a click event: an error code and message, the fields it affects with their
 * visibility and values, and the sections whose visibility it sets. Fields are keyed by integer
 * FieldID and sections by integer SectionID.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class ClickEventClsResp
    {
        public string ErrorMsg { get; set; }
        public int ErrorCode { get; set; }
        public List<ClickEventItems> clickeventitems { get; set; }
        public List<DependentSectionsList> sectionsLists { get; set; }
    }
    public class ClickEventItems
    {
        public int FieldID { get; set; }
        public string FieldName { get; set; }
        public bool Visibility { get; set; }
        public List<ClickEventItemValues> clickeventitemvalues { get; set; }
        /// <summary>
        /// Table content rides along as one string rather than as typed rows.
        /// </summary>
        public string TableHtmlJson { get; set; }
    }
    public class ClickEventItemValues
    {
        public string UIValue { get; set; }
    }
    public class DependentSectionsList
    {
        public int SectionID { get; set; }
        public string SectionName { get; set; }
        public bool SectionVisibility { get; set; }
    }
}
