/*
 * Maps a GSTR-1 response envelope: GSTR_1_Response carries a transaction id, numeric code and
 * timestamp around Data55. Data55 holds either a nested Data5 payload or a direct b2b list. Data5
 * groups per-ctin entries into b2b, cdnr and b2ba lists, and their invoices and notes end in item
 * lists with ItmDet amounts. Inv, B2b and ItmDet are declared in GST_GSTR_1_Resp.cs, so changes
 * there alter this shape too.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models.GST
{
    public class GSTR_1_Response
    {
        public string transaction_id { get; set; }
        public int code { get; set; }
        public Data55 data { get; set; }
        public long timestamp { get; set; }
    }
    public class B2b5
    {
        public string ctin { get; set; }
        public string cfs { get; set; }
        public List<Inv> inv { get; set; }
    }
    public class Data55
    {
        public Data5 data { get; set; }
        public string status_cd { get; set; }
        /// <summary>
        /// Data55 offers two places for b2b data, this typed B2b list and Data5.b2b of B2b5, so
        /// readers must know which one the payload fills.
        /// </summary>
        public List<B2b> b2b { get; set; }
    }
    public class Data5
    {
        public List<B2b5> b2b { get; set; }
        public List<Cdnr> cdnr { get; set; }
        public List<B2ba1> b2ba { get; set; }
    }
    
    public class B2ba1
    {
        public List<Inv5> inv { get; set; }
        public string cfs { get; set; }
        public string ctin { get; set; }
    }
    
    public class Cdnr
    {
        public string cfs { get; set; }
        public List<Nt1> nt { get; set; }
        public string ctin { get; set; }
        
    }

    public class Nt1
    {
        public List<Itm5> itms { get; set; }
        public double val { get; set; }
        public string flag { get; set; }
        public string updby { get; set; }
        public string d_flag { get; set; }
        public string nt_num { get; set; }
        public string cflag { get; set; }
        public string nt_dt { get; set; }
        public string inv_typ { get; set; }
        public string pos { get; set; }
        public string ntty { get; set; }
        public string rchrg { get; set; }
        public string chksum { get; set; }
    }
    public class Itm5
    {
        /// <summary>
        /// num is decimal here while Itm.num is int, so the two item types cannot be swapped
        /// without a conversion.
        /// </summary>
        public decimal num { get; set; }
        public ItmDet itm_det { get; set; }
    }
    public class Inv5
    {
        public List<Itm5> itms { get; set; }
        public string chksum { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public double val { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        public string inv_typ { get; set; }
        public string oinum { get; set; }
        public string oidt { get; set; }
    }
}
