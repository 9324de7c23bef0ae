/*
 * Flight enquiry shapes. Passenger1 names a traveller with a type and a ticket number, and
 * FlightEnqResp carries route stations, dates, carrier codes, per-type passenger counts, filter
 * lists and an earlier enquiry number.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models.Flight
{
    public class Passenger1
    {


        public string passenger_Title { get; set; }
        public string passenger_firstname { get; set; }
        public string passenger_lastname { get; set; }
        public string passenger_type { get; set; }
        public string ticketnumber { get; set; }
    }
    public class FlightEnqResp
    {
        public string Userid { get; set; }
        public string EmulateID { get; set; }
        public string DepartureStation { get; set; }
        public string ArrivalStation { get; set; }
        /// <summary>
        /// BeginDate is a DateTime but EndDate is a string, so only the start date must parse as a
        /// date when bound.
        /// </summary>
        public DateTime BeginDate { get; set; }
        public string EndDate { get; set; }
        public List<String> CarrierCodes { get; set; }
        public string PaxAdultCount { get; set; }
        public string PaxChildCount { get; set; }
        public string PaxInfantCount { get; set; }
        /// <summary>
        /// Vendors, PromoCodes and ProductClasses are List&lt;Object&gt;, so their entries stay
        /// untyped.
        /// </summary>
        public List<Object> Vendors { get; set; }
        public List<Object> PromoCodes { get; set; }
        public List<String> FareTypes { get; set; }
        public List<Object> ProductClasses { get; set; }
        public List<String> FareClasses { get; set; }
        public string OldEnquiryNo { get; set; }
    }
}
