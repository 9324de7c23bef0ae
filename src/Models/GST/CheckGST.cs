/*
 * Plain data shapes for the JSON exchanged with a GST lookup service. A taxpayer check response
 * nests CheckGSTResp, GSTData, TaxpayerData, Pradr1 and Addr1. A GSTR1 summary response nests
 * GSTR1_SummaryResp, Data3, SecSum1 and CptySum1, and there are also an OTP request and a GSTR2A
 * response envelope. No property carries a renaming attribute, so each property name is the key
 * that a name-based serializer matches.
 */
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models.GST
{
    public class CheckGSTResp
    {
        public int code { get; set; }
        /// <summary>
        /// This timestamp is a long, while GSTR1_SummaryResp.timestamp is a string, so the two
        /// envelopes cannot share handling code that expects one type.
        /// </summary>
        public long timestamp { get; set; }
        public string transaction_id { get; set; }
        public GSTData data { get; set; }
    }

    public class Pradr1
    {   public Addr1 addr { get; set; }
        public string ntr { get; set; }
    }


    public class GSTOTP_Req
    {
        public string username {  get; set; }
        public string gstin { get; set; }
    }

    public class GSTR1_SummaryResp
    {
        public int code { get; set; }
        public string timestamp { get; set; }
        public string transaction_id { get; set; }
        public Data3 data { get; set; }
    }

    public class Data3
    {
        public string ret_period { get; set; }
        public List<SecSum1> sec_sum { get; set; }
        public string gstin { get; set; }
        public string chksum { get; set; }
    }

    public class SecSum1
    {
        public string sec_nm { get; set; }
        public string chksum { get; set; }
        /// <summary>
        /// The non-nullable totals would be 0 without these initializers. The initializers matter
        /// for the nullable counts and amounts below: those stay 0 when their key is missing and
        /// become null only if null is assigned, for example from an explicit JSON null.
        /// </summary>
        public double ttl_igst { get; set; } = 0.0;
        public double ttl_cgst { get; set; } = 0.0;
        public double ttl_cess { get; set; } = 0.0;
        public double ttl_tax { get; set; } = 0.0;
        public double ttl_val { get; set; } = 0.0;
        public int ttl_rec { get; set; } = 0;
        public double ttl_sgst { get; set; } = 0.0;
        public int? ttl_doc_issued { get; set; } = 0;
        public int? net_doc_issued { get; set; } = 0 ;
        public int? ttl_doc_cancelled { get; set; } = 0;
        public double? ttl_nilsup_amt { get; set; } = 0.0;
        public double? ttl_expt_amt { get; set; } = 0.0;
        public double? ttl_ngsup_amt { get; set; } = 0.0;
        /// <summary>
        /// Per-counterparty entries, each holding the same total fields as the section under its
        /// own ctin and chksum. The list has no initializer, so it is null when the payload omits
        /// it.
        /// </summary>
        public List<CptySum1> cpty_sum { get; set; }
    }

    public class CptySum1
    {
        public string ctin { get; set; }
        public string chksum { get; set; }
        public double ttl_igst { get; set; } = 0.0;
        public double ttl_cgst { get; set; } = 0.0;
        public double ttl_cess { get; set; } = 0.0;
        public double ttl_tax { get; set; } = 0.0;
        public double ttl_val { get; set; } = 0.0;
        public int ttl_rec { get; set; } = 0;
        public double ttl_sgst { get; set; } = 0.0;
    }

    /// <summary>
    /// code and transaction_id have initializers, so a payload missing them leaves 0 and an empty
    /// string instead of a null transaction_id.
    /// </summary>
    public class GSTR2A_Response
    {
        public int code { get; set; } = 0;
        public long timestamp { get; set; }
        public string transaction_id { get; set; } = "";
        public Data111 data { get; set; }
    }

    public class GSTData
    {
        public string sts { get; set; }
        /// <summary>
        /// The taxpayer record sits one level below sts, and its address sits two levels lower
        /// under pradr.addr, so each step can be null when the service omits it.
        /// </summary>
        public TaxpayerData data { get; set; }
    }

    public class TaxpayerData
    {
        public string lgnm { get; set; }
        public string tradeNam { get; set; }
        public Pradr1 pradr { get; set; }
    }

    public class Addr1
    {
        public string bnm { get; set; }
        public string bno { get; set; }
        public string st { get; set; }
        public string loc { get; set; }
        public string dst { get; set; }
        public string stcd { get; set; }
        public string pncd { get; set; }
    }
}
