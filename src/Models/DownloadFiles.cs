/*
 * Identifies a file to fetch by user, record ID, file type, type and file name.
 */
using System;

namespace AdminPanelAPI.Models
{
    public class DownloadFiles
    {
        public string Userid { get; set; }
        public string RecID { get; set; }
        public string FileType { get; set; }
        public string Type { get; set; }
        public string Filename { get; set; }
    }
}
