/*
 * Request shape for updating contacts: one Userid together with a list of mobile-number and name
 * pairs.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models.ChatApp
{
    public class UpdateContactReq
    {
        public string Userid { get; set; }
        public List<Mobileno> mobilenolist { get; set; }

    }
    public class Mobileno
    {
        public string Mobile { get; set; }
        public string Name { get; set; }
    }
}
