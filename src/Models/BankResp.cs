/*
 * Carries a bank lookup result as three strings: the name on the bank record, a status and the
 * bank name.
 */
namespace AdminPanelAPI.Models
{
    public class BankResp
    {
        public string NameonBank { get; set; }
        public string Status { get; set; }
        public string Bankname { get; set; }
    }
}
