/*
 * Nests calendar data four levels deep: a response holds calendars, each calendar holds dates,
 * each date holds typed events, and each event lists companies. Color rules travel with each
 * calendar beside its dates. The response can instead carry its payload as encrypted text, flagged
 * by IsEncrypted.
 */
using System;
using System.Collections.Generic;

namespace AdminPanelAPI.Models
{
    public class CalenderResp
    {
        public List<CalenderData> calenders { get; set; }
        public bool IsEncrypted { get; set; }
        public string Encryptedtext { get; set; }
        public int MenuID { get; set; }

    }
    public class ColorConfiguration
    {
        public string CalenderType { get; set; }
        public string CondName { get; set; }
        public string ColorName { get; set; }
        public string ColorCode { get; set; }
    }
    public class CalenderData
    {
        public string CalenderType { get; set; }
        public string ReportID { get; set; }
        public List<EventDates> eventDates { get; set; }
        public List<ColorConfiguration> colorsconfig { get; set; }
    }
    public class EventDates
    {
        /// <summary>
        /// EventDate is a string while EventDateUTC on each event is a DateTime, so the date key
        /// and the event timestamp are held in different forms.
        /// </summary>
        public string EventDate { get; set; }
        public List<EventTypes> eventTypes { get; set; }
    }
    public class EventTypes
    {
        public DateTime EventDateUTC { get; set; }
        public string EventType { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Each event carries its own color code as well as the calendar-level color rules.
        /// </summary>
        public string ColorCode { get; set; }
        public List<EventCompaniesNames> companiesNames { get; set; }
    }
    public class EventCompaniesNames
    {
        public string Sno { get; set; }
        public string Company { get; set; }
    }
}
