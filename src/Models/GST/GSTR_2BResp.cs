/*
 * Maps a GSTR-2B response: GSTR_2BResp wraps a Data2, and Data2 holds a further Data2 plus the
 * return fields, so one type serves both the envelope level and the payload level. Supplier rows
 * (B2b2) with their invoices (Inv2) and per-rate items (Item2) appear in the docdata and cpsumm
 * lists. They also appear as a single object at the end of the ITC summary path itcsumm, then
 * itcavl, then nonrevsup. Non-nullable numbers read 0 when their key is absent.
 */
using System.Collections.Generic;

namespace AdminPanelAPI.Models.GST
{
    public class GSTR_2BResp
    {
        public string transaction_id { get; set; }
        public int code { get; set; }
        public Data2 data { get; set; }
        public long timestamp { get; set; }
    }
    public class B2b2
    {
        public double sgst { get; set; }
        public double cgst { get; set; }
        public double cess { get; set; }
        public double igst { get; set; }
        public List<Inv2> inv { get; set; }
        public string trdnm { get; set; }
        public string supfildt { get; set; }
        public string supprd { get; set; }
        public string ctin { get; set; }
        public int ttldocs { get; set; }
        public double txval { get; set; }
    }
    public class Cpsumm2
    {
        public List<B2b2> b2b { get; set; }
    }
    public class Data2
    {
        /// <summary>
        /// Self-referencing property: the outer object's data holds the inner payload, so code that
        /// walks data must stop when it is null.
        /// </summary>
        public Data2 data { get; set; }
        public string chksum { get; set; }
        public Itcsumm2 itcsumm { get; set; }
        public string rtnprd { get; set; }
        public Docdata2 docdata { get; set; }
        public string gendt { get; set; }
        public string gstin { get; set; }
        public string version { get; set; }
        public Cpsumm2 cpsumm { get; set; }
    }
    public class Docdata2
    {
        public List<B2b2> b2b { get; set; }
    }
    public class Inv2
    {
        public string dt { get; set; }
        public double val { get; set; }
        public string rev { get; set; }
        public string itcavl { get; set; }
        public int diffprcnt { get; set; }
        public string pos { get; set; }
        public string typ { get; set; }
        public string inum { get; set; }
        public string rsn { get; set; }
        public List<Item2> items { get; set; }
        public string irn { get; set; }
        public string irngendate { get; set; }
        public string srctyp { get; set; }
    }
    public class Itcavl2
    {
        public Nonrevsup2 nonrevsup { get; set; }
    }
    public class Itcsumm2
    {
        public Itcavl2 itcavl { get; set; }
    }
    public class Item2
    {
        public double sgst { get; set; }
        public int rt { get; set; }
        public int num { get; set; }
        public double txval { get; set; }
        public double cgst { get; set; }
        public double cess { get; set; }
        /// <summary>
        /// igst alone is nullable, so a missing value reads as null here, while sgst, cgst and cess
        /// read as 0.
        /// </summary>
        public double? igst { get; set; }
    }
    public class Nonrevsup2
    {
        public double sgst { get; set; }
        public B2b2 b2b { get; set; }
        public double cgst { get; set; }
        public double cess { get; set; }
        public double igst { get; set; }
    }
}
