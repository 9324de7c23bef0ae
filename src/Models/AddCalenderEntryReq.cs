/*
 * Holds one calendar entry as plain strings. The date arrives twice: split into month, day and
 * year, and as a single EventDate. The entry also carries timing, description, type and subtype,
 * company, remarks and instructions, and nothing here parses or checks any value.
 */
using System;
using System.Web;

namespace AdminPanelAPI.Models
{
    public class AddCalenderEntryReq
    {
        public string Month { get; set; }
        public string Date { get; set; }
        public string Year { get; set; }
        public string Timing { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string SubType { get; set; }
        public string Regulatation { get; set; }
        public string Company_Name { get; set; }
        public string Remarks { get; set; }
        public string colname { get; set; }
        public string EventDate { get; set; }
        public string CalenderType { get; set; }
        public string instructions { get; set; }

    }
}
