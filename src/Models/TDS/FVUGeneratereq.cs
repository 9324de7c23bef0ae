/*
 * Request and response shapes for TDS report jobs. FVUGeneratereq is posted with financial year,
 * form, quarter, TAN and filing type. FVUResp returns an FVUData job record with job_id, status
 * and two upload URLs, and tdsjobresp reduces that to JobID and Status. TDSSheet_req describes a
 * workbook as sheets of blocks, each block carrying items, a header and rows.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Web;

namespace AdminPanelAPI.Models.TDS
{
    public class FVUGeneratereq
    {
        [JsonProperty("@entity")]
        public string entity { get; set; } = "in.co.sandbox.tds.reports.request";
        public string financial_year { get; set; }
        public string form { get; set; }
        public string quarter { get; set; }
        public string tan { get; set; }
        public string filing_type { get; set; }
    }
    public class FVUResp
    {
        public int code { get; set; }
        public long timestamp { get; set; }
        public string transaction_id { get; set; }
        public FVUData data { get; set; }
    }
    public class FVUData
    {
        [JsonProperty("@entity")]
        public string entity { get; set; }
        public string job_id { get; set; }
        public string tan { get; set; }
        public string financial_year { get; set; }
        public string quarter { get; set; }
        public string form { get; set; }
        public string filing_type { get; set; }
        public string status { get; set; }
        /// <summary>
        /// created_at is a numeric long and is not converted to a date here.
        /// </summary>
        public long created_at { get; set; }
        public string  txt_file_upload_url { get; set; }
        public string csi_file_upload_url { get; set; }
    }
    public class tdsjobresp
    {
        public string JobID { get; set; }
        public string Status { get; set; }
    }
    public class TDSSheet_req
    {
        public string name { get; set; }
        [JsonProperty("@entity")]
        public string entity { get; set; }
        public List<Sheet> sheets { get; set; }
    }

    public class Sheet
    {
        public string name { get; set; }
        [JsonProperty("@entity")]
        public string entity { get; set; }
        public List<Block> blocks { get; set; }
    }

    public class Block
    {
        public string name { get; set; }
        [JsonProperty("@entity")]
        public string entity { get; set; }
        public List<Item> items { get; set; }
        public List<string> header { get; set; }
        /// <summary>
        /// header gives the column names, and each row is a list of object, so cells can mix
        /// numbers, strings and nulls.
        /// </summary>
        public List<List<Object>> rows { get; set; }
    }

    /// <summary>
    /// Every party detail, including postal_code and mobile, is a string, so leading zeros survive.
    /// </summary>
    public class Item
    {
        public string name { get; set; }
        public string designation { get; set; }
        public string tan { get; set; }
        public string pan { get; set; }
        public string branch { get; set; }
        public string gstin { get; set; }
        public string street { get; set; }
        public string area { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string postal_code { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }
    }
}
