/*
 * Response for a dynamic list view: cards placed by row, column, height and width, each holding
 * fields with their own placement and link. It also carries raw tables as a DataSet and a
 * column-width table. Placement values are strings, so layout numbers are parsed by whatever
 * renders them.
 */
using System.Data;
using System;
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class DynamicListResponse
    {
        public List<CardData> cardData { get; set; }
        public bool IsDetailPopupOpen { get; set; } = false;
        public string DefaultTabSelected { get; set; } = "";
        /// <summary>
        /// Unlike its neighbours this is a public field, not a property, so serializers that bind
        /// only properties by default, such as System.Text.Json, skip it unless field handling is
        /// enabled.
        /// </summary>
        public String Filename= "filename.xlsx";
        public DataSet Tables { get; set; }
        public DataTable TableWidth { get; set; }
       
    }
    public class CardData
    {
        public int FieldID { get; set; }
        public string FieldName { get; set; }
        public string Height { get; set; }
        public string Width { get; set; }
        public string Rownum { get; set; }
        public string Colnum { get; set; }
        public bool IsModalPopup { get; set; }
        public bool IsBrowser { get; set; }
        public bool IsTab { get; set; }
        /// <summary>
        /// Defaults to 4 when the caller does not set it.
        /// </summary>
        public int Gridcnt { get; set; } = 4;
        public List<CardFields> cardFields { get; set; }
    }
    public class CardFields
    {
        /// <summary>
        /// Each card field has its own FieldID and placement, apart from the card's, and IsMain
        /// marks a field within the card.
        /// </summary>
        public int FieldID { get; set; }
        public bool IsMain { get; set; }
        public string Colname { get; set; }
        public string Height { get; set; }
        public string Width { get; set; }
        public string Rownum { get; set; }
        public string Colnum { get; set; }
        public string LinkURL { get; set; }
    }
}
