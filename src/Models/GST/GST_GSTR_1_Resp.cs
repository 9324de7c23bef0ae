/*
 * Maps GSTR-1 section data: Data111 wraps Data1, which carries fp, gstin, a message or Error1, and
 * the b2b, b2ba, cdn and cdna lists. Each list groups Inv or Nt entries per ctin, and both end in
 * Itm rows whose ItmDet holds the rate and tax amounts. Scalars start as empty strings or 0, so
 * absent keys read as "" or 0 instead of null. Lists and nested objects have no initializer and
 * stay null.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models.GST
{
    /// <summary>
    /// Data1 shares its simple name with Data1 in AdminPanelAPI.Models.GSTEinvoice, so a file
    /// importing both namespaces must qualify it.
    /// </summary>
    public class Data111
    {
        public Data1 data { get; set; }
    }

    public class Data1
    {
        public string fp { get; set; } = "";
        /// <summary>
        /// message and error share the object with the data lists, so callers reading the lists
        /// should also check these two.
        /// </summary>
        public string message { get; set; }
        public string gstin { get; set; } = "";
        public List<B2ba> b2ba { get; set; }
        public List<B2b> b2b { get; set; }
        public List<Cdn> cdn { get; set; }
        public List<Cdna> cdna { get; set; }
        public Error1 error { get; set; }
    }

    public class Error1
    {
        public string message { get; set; }
        public string error_cd { get; set; }
    }

    public class B2b
    {
        /// <summary>
        /// B2b and B2ba declare the same fields in a different order, and B2b, B2ba and B2b5 all
        /// reuse Inv, so a change to Inv reaches all three.
        /// </summary>
        public List<Inv> inv { get; set; }
        public string cfs { get; set; } = "";
        public string ctin { get; set; } = "";
        public string fldtr1 { get; set; } = "";
        public string cfs3b { get; set; } = "";
        public string flprdr1 { get; set; } = "";
        public string dtcancel { get; set; } = "";
    }

    public class B2ba
    {
        public List<Inv> inv { get; set; }
        public string cfs { get; set; } = "";
        public string ctin { get; set; } = "";
        public string dtcancel { get; set; } = "";
        public string fldtr1 { get; set; } = "";
        public string cfs3b { get; set; } = "";
        public string flprdr1 { get; set; } = "";
    }

    public class Cdn
    {
        public List<Nt> nt { get; set; }
        public string cfs { get; set; } = "";
        public string ctin { get; set; } = "";
        public string fldtr1 { get; set; } = "";
        public string cfs3b { get; set; } = "";
        public string flprdr1 { get; set; } = "";
        public string dtcancel { get; set; } = "";
    }

    public class Cdna
    {
        /// <summary>
        /// Cdna keeps only nt, ctin and cfs, unlike Cdn, which also has fldtr1, cfs3b, flprdr1 and
        /// dtcancel.
        /// </summary>
        public List<Nt> nt { get; set; }
        public string ctin { get; set; } =  "";
        public string cfs { get; set; } = "";
        
    }

    public class Inv
    {
        public List<Itm> itms { get; set; }
        public string chksum { get; set; } = "";
        public string inum { get; set; } = "";
        public string idt { get; set; } = "";
        /// <summary>
        /// val defaults to 0, so a missing invoice value cannot be told apart from a real zero.
        /// </summary>
        public double val { get; set; } = 0;
        public string pos { get; set; } = "";
        public string rchrg { get; set; } = "";
        public string inv_typ { get; set; } = "";
        public double diff_percent { get; set; } = 0;
        public string oidt { get; set; } = "";
    }

    public class Itm
    {
        /// <summary>
        /// itm_det has no initializer, so it is null when absent, while num falls back to 0.
        /// </summary>
        public ItmDet itm_det { get; set; }
        public int num { get; set; } = 0;
    }

    public class ItmDet
    {
        public double rt { get; set; } = 0;
        public double txval { get; set; } = 0;
        public double iamt { get; set; } = 0;
        public double camt { get; set; } = 0;
        public double samt { get; set; } = 0;
        public double csamt { get; set; } = 0;
    }

    public class Nt
    {
        public string chksum { get; set; } = "";
        public string ntty { get; set; } = "";
        public List<Itm> itms { get; set; }
        public string nt_num { get; set; } = "";
        public string nt_dt { get; set; } = "";
        public string p_gst { get; set; } = "";
        public string inum { get; set; } = "";
        public string idt { get; set; } = "";
        public double val { get; set; } = 0;
        public double diff_percent { get; set; } = 0;
        public string cflag { get; set; } = "";
        public string updby { get; set; } = "";
        public string d_flag { get; set; } = "";
        public string inv_typ { get; set; } = "";
        public string pos { get; set; } = "";
        public string rchrg { get; set; } = "";
        public string ont_num { get; set; } = "";
        public string ont_dt { get; set; } = "";
    }
}
