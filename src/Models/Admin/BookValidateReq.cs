/*
 * Request shape for booking validation, carrying user, product and EmulateID strings plus two
 * decimal amounts.
 */
namespace AdminPanelAPI.Models.Admin
{
    public class BookValidateReq
    {
        public string Userid { get; set; }
        public string Product { get; set; }
        public decimal BookingAmount { get; set; }
        public decimal DiffAmount { get; set; }
        public string EmulateID { get; set; }
    }
}
