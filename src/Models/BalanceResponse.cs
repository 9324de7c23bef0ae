/*
 * Holds one looked-up number with two balances and an error message, all as plain strings, so no
 * numeric parsing happens here.
 */
namespace AdminPanelAPI.Models
{
    public class BalanceResponse
    {
        public string Number { get; set; }
        public string AldevexBalance { get; set; }
        public string APBalance { get; set; }
        public string ErrorMessage { get; set; }
    }
}
