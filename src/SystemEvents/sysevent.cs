using System;
using AdminPanelAPI.Models;
using System.Diagnostics;
using System.IO;

namespace AdminPanelAPI.SystemEvents
{
    /// <summary>
    /// Reads machine status through performance counters.
    /// </summary>
    public class Sysevent
    {
        public Syseventresp GetDiskSpace()
        {
            Syseventresp syseventresp = new Syseventresp();
            string str = "";
            try
            {
                DriveInfo driveInfo = new DriveInfo(System.Configuration.ConfigurationManager.AppSettings["SystemDrive"]);
                // Integer division truncates, so 5.9 GB free is reported as 5 GB.
                str = "Free Disk: " + ((driveInfo.AvailableFreeSpace) / (1024L * 1024L * 1024L)) + " GB";
                syseventresp.DiskStatus = str;

                PerformanceCounter ramCounter = new PerformanceCounter("Mono Memory", "Available Physical Memory");
                syseventresp.RAMStatus = "Available RAM" + ramCounter.NextValue();

                PerformanceCounter cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                // The first NextValue on a new "% Processor Time" counter has no earlier sample to
                // compare with and reads 0, so the counter is read again a second later.
                cpuCounter.NextValue();
                System.Threading.Thread.Sleep(1000);
                syseventresp.CPUStatus = "CPU:" + cpuCounter.NextValue();
            }
            catch (Exception ex)
            {
                 str = ex.ToString();

            }

            return syseventresp;
            
            
        }
    }
}
