/*
 * Describes one billing record as a tree of plain data objects. BillingAIResponse is the root: it
 * holds contact and booking fields, a passengers list, a list of Sector entries that each group
 * their Flight legs, and one FareCalculation with its Taxis list. No member runs logic, so the
 * property names must match the incoming payload key by key for binding to fill them. Every scalar
 * is a string, so dates, times and amounts reach callers as raw text and must be parsed before
 * comparison or arithmetic.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models.Flight
{
    public class BillingAIResponse
    {
        public string ID { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string airline { get; set; }
        public string flight_type { get; set; }
        public string triptype { get; set; }
        /// <summary>
        /// Collection properties have no initializer, so they stay null when the payload omits
        /// them, and callers must check before iterating.
        /// </summary>
        public List<Passenger1> passengers { get; set; }
        public string booking_reference { get; set; }
        public string issue_office { get; set; }
        public string issue_date { get; set; }
        public List<Sector> sectors { get; set; }
        public string payment_method { get; set; }
        public FareCalculation fare_calculation { get; set; }
    }

    public class Sector
    {
        public string sector { get; set; }
        public List<Flight> flights { get; set; }
    }
    public class Taxis
    {
        public string tax_code { get; set; }
        public string tax_amount { get; set; }
    }
    public class FareCalculation
    {
        public string Basefare { get; set; }
        public string YQ { get; set; }
        public string YR { get; set; }
        public string K3 { get; set; }
        public List<Taxis> taxes { get; set; }
        /// <summary>
        /// TotalAmount is stored as given; nothing here checks it against Basefare, YQ, YR, K3 and
        /// the taxes list.
        /// </summary>
        public string TotalAmount { get; set; }
    }
    public class Flight
    {
        public string sector { get; set; }
        public string flight_number { get; set; }
        public string departure_time { get; set; }
        public string departure_date { get; set; }
        public string arrival_time { get; set; }
        public string arrival_date { get; set; }
        public string travel_class { get; set; }
        public string operated_by { get; set; }
        public string marketed_by { get; set; }
        public string departure_city { get; set; }
        public string departure_airport { get; set; }
        public string departure_terminal { get; set; }
        public string departure_code { get; set; }
        public string arrival_city { get; set; }
        public string arrival_airport { get; set; }
        public string arrival_terminal { get; set; }
        public string arrival_code { get; set; }
        public string baggage_allowance { get; set; }
        public string fare_basis { get; set; }
        public string booking_status { get; set; }
        public string not_valid_before { get; set; }
        public string not_valid_after { get; set; }
        public string flight_duration { get; set; }
        public string seat_assignment { get; set; }
        public string JourneyType { get; set; }
    }
}
