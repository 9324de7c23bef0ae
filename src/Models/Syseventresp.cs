namespace AdminPanelAPI.Models
{
    /// <summary>
    /// RAM and CPU readings, kept as text that already includes a label prefix.
    /// </summary>
    public class Syseventresp
    {
        public string RAMStatus { get; set; }
        public string CPUStatus { get; set; }
        
    }
}
