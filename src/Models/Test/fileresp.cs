/*
 * One document metadata record: URL, company and product fields, file type, language, version,
 * titles, form number, page count, upload year and month, a readability score, lists of entities,
 * tags, related documents and header samples, and status and error strings. The lists have no
 * initializer and are null when absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models.Test
{
    public class fileresp
    {
        public string url { get; set; }
        public string company_name { get; set; }
        public string product_name { get; set; }
        public string product_type { get; set; }
        public string file_type { get; set; }
        public string language { get; set; }
        public string document_version_or_date { get; set; }
        public string base_document_type { get; set; }
        public string official_document_title { get; set; }
        public string form_no { get; set; }
        /// <summary>
        /// page_count and readability_score are ints, while upload_year and upload_month are
        /// strings.
        /// </summary>
        public int page_count { get; set; }
        public string upload_year { get; set; }
        public string upload_month { get; set; }
        public string url_status { get; set; }
        public List<string> key_entities { get; set; }
        public List<string> tags { get; set; }
        public int readability_score { get; set; }
        public List<string> related_docs { get; set; }
        public List<string> section_headers_sample { get; set; }
        public string file_name { get; set; }
        public string status { get; set; }
        public string error { get; set; }
    }
}
