namespace AdminPanelAPI.Models
{
    /// <summary>
    /// Free disk, RAM and CPU readings, kept as text that already includes a label prefix.
    /// </summary>
    public class Syseventresp
    {
        public string DiskStatus { get; set; }
        public string RAMStatus { get; set; }
        public string CPUStatus { get; set; }
        
    }
}
