/*
 * Returns an authorized caller's own profile as a nested response. The posted user id must match
 * the signed-in identity name. One stored-data call returns a DataSet whose tables are reshaped
 * into tabs, nested tabs and field values, the user's uploaded files with the allowed file types,
 * and the name of the main column. Commission rows from a second call are grouped by product, and
 * airline rows with a zero basic rate are split into one entry per distinct class-level basic
 * rate. The same grouping fills both the commissions and Products lists, and two static helpers
 * build short random uppercase codes.
 */
using AdminPanelAPI.Models;
using MimeKit;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using System.Xml;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Only callers holding at least one of these role claims reach the method; the role list
        /// read below is not consulted again inside the method body.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetUserProfile1")]
        public HttpResponseMessage GetUserProfile1(MyClass myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                                .Where(c => c.Type == ClaimTypes.Role)
                                .Select(c => c.Value);
            DataSet userprofile = new DataSet();
            UserProfileNewResponse userprofileres = new UserProfileNewResponse();
            string jsoncdata;
            // Compares the posted user id with the authenticated name case-insensitively by
            // upper-casing both, so "jsmith" and "JSmith" both match an identity named "JSMITH".
            // This keeps a caller from loading anyone else's profile.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                HttpRequest Request = HttpContext.Current.Request;
                string bTest = System.Security.Principal.WindowsIdentity.GetCurrent().Token.ToString();
                System.Collections.Specialized.NameValueCollection collection = HttpContext.Current.Request.Headers;
                string[] arr1 = collection.AllKeys;
                string valBinders = "", valParams = "";
                foreach (string s in arr1)
                {
                    var list = collection[s];
                    valBinders = valBinders + s + "|" + list + "^";
                }
                System.Collections.Specialized.NameValueCollection param = HttpContext.Current.Request.Params;
                string[] publics = param.AllKeys;
                foreach (string s in publics)
                {
                    var list = param[s];
                    valParams = valParams + s + "|" + list + "^";
                }
                string browser = Request.Browser.Browser;
                string version = Request.Browser.Version;
                string platform = Request.Browser.Platform;
                string myipAddress = getIpAddress();
                UserAuthentication log = new UserAuthentication();
                // The returned DataSet is read by position, so it must hold at least seven tables.
                // The layout is 0 for the user's values in row 0, 1 for files, 2 for field
                // definitions, 3 for groups, 4 for nested tabs per group, 5 for the main column
                // name in row 0, and 6 for file types. A shorter set or an empty table 0 or 5
                // throws here or further down.
                userprofile = log.GetUserDetails1(myclass.Userid);
                // Renaming tables 0 and 1 only changes their TableName. The loops below still
                // reach every table by index.
                userprofile.Tables[0].TableName = "UserDetails";
                userprofile.Tables[1].TableName = "UserFiles";
                userprofileres.MainCol = userprofile.Tables[5].Rows[0]["Colname"].ToString();
                userprofileres.Data = new List<profiledata>();
                // Builds one tab per row of table 3. Each tab then scans all of table 4 and keeps
                // the nested tabs whose group name matches it case-insensitively, so a group with
                // no nested tabs yields a tab with an empty Fields list.
                for (int i = 0; i < userprofile.Tables[3].Rows.Count; i++)
                {
                    profiledata p = new profiledata();
                    p.Tabname = userprofile.Tables[3].Rows[i]["Groupname"].ToString();
                    p.Fields = new List<ProfileFields>();
                    for (int j = 0; j < userprofile.Tables[4].Rows.Count; j++)
                    {
                        if (userprofile.Tables[4].Rows[j]["Groupname"].ToString().ToUpper() == p.Tabname.ToUpper())
                        {
                            ProfileFields pf = new ProfileFields();
                            pf.Nestedtab = userprofile.Tables[4].Rows[j]["NestedTab"].ToString();
                            pf.Values = new List<ProfileFieldData>();
                            // Clone copies only the schema of the field-definition table. The
                            // Select below picks the rows belonging to this group and nested tab,
                            // and ImportRow copies them in, giving a small table of just this
                            // nested tab's fields.
                            DataTable dt = userprofile.Tables[2].Clone();
                            DataRow[] dr1 = userprofile.Tables[2].Select("Groupname='" + p.Tabname + "' and NestedTab='" + pf.Nestedtab + "'");
                            foreach (DataRow dr in dr1)
                                dt.ImportRow(dr);
                            for (int k = 0; k < dt.Rows.Count; k++)
                            {
                                ProfileFieldData pd = new ProfileFieldData();
                                var boolValue = false;
                                // bool.TryParse accepts only "True" or "False" in any letter case.
                                // A stored value such as "1", "Y" or an empty string leaves the
                                // flag false rather than throwing.
                                bool.TryParse(dt.Rows[k]["IsReadonly"].ToString(), out boolValue);
                                pd.Colname = dt.Rows[k]["Colname"].ToString();
                                pd.Dbname = dt.Rows[k]["Dbname"].ToString();
                                pd.FieldName = dt.Rows[k]["FieldName"].ToString();
                                pd.FieldType = dt.Rows[k]["FieldType"].ToString();
                                pd.ValueType = dt.Rows[k]["ValueType"].ToString();
                                pd.ToolTip = dt.Rows[k]["ToolTip"].ToString();
                                pd.IsReadonly = boolValue;
                                pd.Tabname = dt.Rows[k]["Tabname"].ToString();
                                // The field's value comes from row 0 of the user-details table,
                                // looked up by the column name the field definition carries. Every
                                // Colname in table 2 must therefore exist as a column of table 0,
                                // or this line throws.
                                pd.FieldValue = userprofile.Tables[0].Rows[0][pd.Colname].ToString();
                                pd.ServerName = dt.Rows[k]["ServerName"].ToString();
                                var boolValue1 = false;
                                // IsMaincol is parsed the same forgiving way as IsReadonly, so any
                                // text other than a true/false word counts as false.
                                bool.TryParse(dt.Rows[k]["IsMaincol"].ToString(), out boolValue1);
                                pd.IsMainCol = boolValue1;
                                pf.Values.Add(pd);
                            }
                            p.Fields.Add(pf);
                        }
                    }
                    userprofileres.Data.Add(p);
                }
                userprofileres.UserUploadedFiles = new List<UserFiles>();
                // Each row of table 1 becomes one uploaded-file entry, holding only its type, link
                // and file name.
                for (int i = 0; i < userprofile.Tables[1].Rows.Count; i++)
                {
                    UserFiles up = new UserFiles();
                    up.Type = userprofile.Tables[1].Rows[i]["Type"].ToString();
                    up.FileLink = userprofile.Tables[1].Rows[i]["FileLink"].ToString();
                    up.Filename = userprofile.Tables[1].Rows[i]["Filename"].ToString();
                    userprofileres.UserUploadedFiles.Add(up);
                }
                // An extra UserFiles entry is appended after the real files. It carries only the
                // list of allowed file types from table 6, and its Type, FileLink and Filename are
                // left unset. Clients reading UserUploadedFiles therefore always see one trailing
                // entry, even when the user has no files.
                UserFiles up1 = new UserFiles();
                up1.fileTypes = new List<FileType>();
                for (int j = 0; j < userprofile.Tables[6].Rows.Count; j++)
                {
                    FileType up2 = new FileType();
                    up2.FileTypeName = userprofile.Tables[6].Rows[j]["filetype"].ToString();
                    up1.fileTypes.Add(up2);
                }
                userprofileres.UserUploadedFiles.Add(up1);
                userprofileres.commissions = new List<Commission>();
                DataTable commissiondt = new DataTable();
                UserAuthentication Loginfunction = new UserAuthentication();
                // Commission rows for the same user id. When none come back, the branch below is
                // skipped and commissions stays an empty list rather than null.
                commissiondt = Loginfunction.GetcommissionData(myclass.Userid);
                if(commissiondt.Rows.Count > 0)
                {
                    DataView view = new DataView(commissiondt);
                    // ToTable with distinct set to true keeps one row per product name, so each
                    // product gets exactly one Commission entry. For example, rows for AIRLINE,
                    // AIRLINE and HOTEL give two entries.
                    DataTable products = view.ToTable(true, "Product");
                    for (int i = 0; i < products.Rows.Count; i++)
                    {
                        Commission commission = new Commission();
                        string product = products.Rows[i]["Product"].ToString();
                        commission.Productname = product;
                        commission.commissionValues = new List<CommissionValues>();
                        DataTable productwise = new DataTable();
                        productwise = commissiondt.Clone();
                        // Collects this product's rows into productwise, a copy of the commission
                        // schema, so the loops below only see one product at a time.
                        DataRow[] dr1 = commissiondt.Select("product='" + products.Rows[i]["product"].ToString() + "'");
                        foreach (DataRow dr in dr1)
                           productwise.ImportRow(dr);
                        // Only the product named AIRLINE, in any letter case, gets the per-class
                        // split. Every other product maps one row to one entry.
                        if(product.ToUpper()== "AIRLINE")
                        {
                            for(int j=0;j < productwise.Rows.Count;j++)
                            {
                                // A zero basic rate marks a row whose basic commission is stored
                                // per class in columns named like X_BASIC. decimal.Parse throws on
                                // a value that is not a number, including an empty value from a
                                // database null.
                                if (decimal.Parse(productwise.Rows[j]["basic"].ToString()) == 0)
                                {
                                    DataTable basics = new DataTable();
                                    basics.Columns.Add("Value", typeof(string));
                                    DataTable yq = new DataTable();
                                    yq.Columns.Add("Value", typeof(string));
                                    DataTable flats = new DataTable();
                                    flats.Columns.Add("Value", typeof(string));
                                    for (int c = 0; c < productwise.Columns.Count; c++)
                                    {
                                        // Collects the value of every column whose upper-cased
                                        // name contains "_BASIC", except SC_BASIC itself. The
                                        // basics table ends up with one row per class column for
                                        // this commission row.
                                        if (productwise.Columns[c].ColumnName.ToUpper().Contains("_BASIC") && productwise.Columns[c].ColumnName.ToUpper() != "SC_BASIC")
                                        {
                                            string column = productwise.Columns[c].ColumnName;
                                            DataRow dts = basics.NewRow();
                                            dts["Value"] = productwise.Rows[j][column].ToString();
                                            basics.Rows.Add(dts);
                                        }
                                        if (productwise.Columns[c].ColumnName.ToUpper().Contains("_YQ") && productwise.Columns[c].ColumnName.ToUpper() != "SC_YQ")
                                        {
                                            string column = productwise.Columns[c].ColumnName;
                                            DataRow dts = yq.NewRow();
                                            dts["Value"] = productwise.Rows[j][column].ToString();
                                            yq.Rows.Add(dts);
                                        }
                                        if (productwise.Columns[c].ColumnName.ToUpper().Contains("_FLAT") && productwise.Columns[c].ColumnName.ToUpper() != "SC_FLAT")
                                        {
                                            string column = productwise.Columns[c].ColumnName;
                                            DataRow dts = flats.NewRow();
                                            dts["Value"] = productwise.Rows[j][column].ToString();
                                            flats.Rows.Add(dts);
                                        }
                                    }
                                    DataView basicview = new DataView(basics);
                                    // Reduces the collected class rates to their distinct values,
                                    // so each distinct rate becomes one output entry.
                                    DataTable dt = basicview.ToTable(true, "Value");
                                    string basicstring = "";
                                    // For each distinct rate, scans the class columns again and
                                    // appends the part of the column name before the first
                                    // underscore whenever that column holds the rate. For example,
                                    // Y_BASIC=5, C_BASIC=7 and J_BASIC=5 give two entries: rate 5
                                    // with ",Y,J" and rate 7 with ",C".
                                    for (int k = 0; k < dt.Rows.Count; k++)
                                    {
                                        // Reset per distinct rate so that each entry lists only
                                        // the classes sharing its own rate. The string always
                                        // starts with a comma when at least one class matched.
                                        basicstring = "";
                                        for (int c = 0; c < productwise.Columns.Count; c++)
                                        {
                                            if (productwise.Columns[c].ColumnName.ToUpper().Contains("_BASIC") && productwise.Columns[c].ColumnName.ToUpper() != "SC_BASIC")
                                            {
                                                string column = productwise.Columns[c].ColumnName;
                                                string[] val = column.Split('_');
                                               // The comparison is between the stored text of each
                                               // value, so "5" and "5.00" count as different rates.
                                               if((productwise.Rows[j][column].ToString())== (dt.Rows[k]["value"].ToString()))
                                                    basicstring = basicstring + ","+ val[0].ToString();
                                            }
                                        }
                                        CommissionValues commissionvalues = new CommissionValues();
                                        commissionvalues.BasicPer = dt.Rows[k]["value"].ToString();
                                        // Split entries carry only the basic rate. The YQ and flat
                                        // amounts are sent as empty strings.
                                        commissionvalues.YQPer = "";
                                        commissionvalues.FlatCom = "";
                                        commissionvalues.CommissionType = productwise.Rows[j]["commissionType"].ToString();
                                        commissionvalues.ProductCode = productwise.Rows[j]["airlinecode"].ToString();
                                        commissionvalues.Sector = productwise.Rows[j]["trip"].ToString();
                                        commissionvalues.ClsCategory = basicstring;
                                        commission.commissionValues.Add(commissionvalues);
                                    }
                                }
                                else
                                {
                                    // A non-zero basic rate applies to all classes. The row passes
                                    // through as a single entry with its basic, yq and com_flat
                                    // values and the category "ALL".
                                    CommissionValues commissionvalues = new CommissionValues();
                                    commissionvalues.BasicPer = productwise.Rows[j]["basic"].ToString();
                                    commissionvalues.YQPer = productwise.Rows[j]["yq"].ToString();
                                    commissionvalues.FlatCom = productwise.Rows[j]["com_flat"].ToString();
                                    commissionvalues.CommissionType = productwise.Rows[j]["commissionType"].ToString();
                                    commissionvalues.ProductCode = productwise.Rows[j]["airlinecode"].ToString();
                                    commissionvalues.Sector = productwise.Rows[j]["trip"].ToString();
                                    commissionvalues.ClsCategory = "ALL";
                                    commission.commissionValues.Add(commissionvalues);
                                }
                            }
                        }
                        else
                        {
                            // Non-airline products are never split. Each row becomes one entry
                            // marked "ALL", in the same shape as an airline row with a non-zero
                            // basic rate.
                            for (int j = 0; j < productwise.Rows.Count; j++)
                            {
                                CommissionValues commissionvalues = new CommissionValues();
                                commissionvalues.BasicPer = productwise.Rows[j]["basic"].ToString();
                                commissionvalues.YQPer = productwise.Rows[j]["yq"].ToString();
                                commissionvalues.FlatCom = productwise.Rows[j]["com_flat"].ToString();
                                commissionvalues.CommissionType = productwise.Rows[j]["commissionType"].ToString();
                                commissionvalues.ProductCode = productwise.Rows[j]["airlinecode"].ToString();
                                commissionvalues.Sector = productwise.Rows[j]["trip"].ToString();
                                commissionvalues.ClsCategory = "ALL";
                                commission.commissionValues.Add(commissionvalues);
                            }
                        }
                        userprofileres.commissions.Add(commission);
                    }
                }
                /////Products
                userprofileres.Products = new List<Commission>();
                // Builds the Products list from the same commission rows by the same grouping and
                // splitting steps, so its entries match those in commissions. Like commissions, it
                // stays an empty list when no commission rows exist.
                if (commissiondt.Rows.Count > 0)
                {
                    DataView view = new DataView(commissiondt);
                    DataTable products = view.ToTable(true, "Product");
                    for (int i = 0; i < products.Rows.Count; i++)
                    {
                        Commission commission = new Commission();
                        string product = products.Rows[i]["Product"].ToString();
                        commission.Productname = product;
                        commission.commissionValues = new List<CommissionValues>();
                        DataTable productwise = new DataTable();
                        productwise = commissiondt.Clone();
                        DataRow[] dr1 = commissiondt.Select("product='" + products.Rows[i]["product"].ToString() + "'");
                        foreach (DataRow dr in dr1)
                            productwise.ImportRow(dr);
                        if (product.ToUpper() == "AIRLINE")
                        {
                            for (int j = 0; j < productwise.Rows.Count; j++)
                            {
                                if (decimal.Parse(productwise.Rows[j]["basic"].ToString()) == 0)
                                {
                                    DataTable basics = new DataTable();
                                    basics.Columns.Add("Value", typeof(string));
                                    DataTable yq = new DataTable();
                                    yq.Columns.Add("Value", typeof(string));
                                    DataTable flats = new DataTable();
                                    flats.Columns.Add("Value", typeof(string));
                                    for (int c = 0; c < productwise.Columns.Count; c++)
                                    {
                                        if (productwise.Columns[c].ColumnName.ToUpper().Contains("_BASIC") && productwise.Columns[c].ColumnName.ToUpper() != "SC_BASIC")
                                        {
                                            string column = productwise.Columns[c].ColumnName;
                                            DataRow dts = basics.NewRow();
                                            dts["Value"] = productwise.Rows[j][column].ToString();
                                            basics.Rows.Add(dts);
                                        }
                                        if (productwise.Columns[c].ColumnName.ToUpper().Contains("_YQ") && productwise.Columns[c].ColumnName.ToUpper() != "SC_YQ")
                                        {
                                            string column = productwise.Columns[c].ColumnName;
                                            DataRow dts = yq.NewRow();
                                            dts["Value"] = productwise.Rows[j][column].ToString();
                                            yq.Rows.Add(dts);
                                        }
                                        if (productwise.Columns[c].ColumnName.ToUpper().Contains("_FLAT") && productwise.Columns[c].ColumnName.ToUpper() != "SC_FLAT")
                                        {
                                            string column = productwise.Columns[c].ColumnName;
                                            DataRow dts = flats.NewRow();
                                            dts["Value"] = productwise.Rows[j][column].ToString();
                                            flats.Rows.Add(dts);
                                        }
                                    }
                                    DataView basicview = new DataView(basics);
                                    DataTable dt = basicview.ToTable(true, "Value");
                                    string basicstring = "";
                                    for (int k = 0; k < dt.Rows.Count; k++)
                                    {
                                        basicstring = "";
                                        for (int c = 0; c < productwise.Columns.Count; c++)
                                        {
                                            if (productwise.Columns[c].ColumnName.ToUpper().Contains("_BASIC") && productwise.Columns[c].ColumnName.ToUpper() != "SC_BASIC")
                                            {
                                                string column = productwise.Columns[c].ColumnName;
                                                string[] val = column.Split('_');
                                                if ((productwise.Rows[j][column].ToString()) == (dt.Rows[k]["value"].ToString()))
                                                    basicstring = basicstring + "," + val[0].ToString();
                                            }
                                        }
                                        CommissionValues commissionvalues = new CommissionValues();
                                        commissionvalues.BasicPer = dt.Rows[k]["value"].ToString();
                                        commissionvalues.YQPer = "";
                                        commissionvalues.FlatCom = "";
                                        commissionvalues.CommissionType = productwise.Rows[j]["commissionType"].ToString();
                                        commissionvalues.ProductCode = productwise.Rows[j]["airlinecode"].ToString();
                                        commissionvalues.Sector = productwise.Rows[j]["trip"].ToString();
                                        commissionvalues.ClsCategory = basicstring;
                                        commission.commissionValues.Add(commissionvalues);
                                    }
                                }
                                else
                                {
                                    CommissionValues commissionvalues = new CommissionValues();
                                    commissionvalues.BasicPer = productwise.Rows[j]["basic"].ToString();
                                    commissionvalues.YQPer = productwise.Rows[j]["yq"].ToString();
                                    commissionvalues.FlatCom = productwise.Rows[j]["com_flat"].ToString();
                                    commissionvalues.CommissionType = productwise.Rows[j]["commissionType"].ToString();
                                    commissionvalues.ProductCode = productwise.Rows[j]["airlinecode"].ToString();
                                    commissionvalues.Sector = productwise.Rows[j]["trip"].ToString();
                                    commissionvalues.ClsCategory = "ALL";
                                    commission.commissionValues.Add(commissionvalues);
                                }
                            }
                        }
                        else
                        {
                            for (int j = 0; j < productwise.Rows.Count; j++)
                            {
                                CommissionValues commissionvalues = new CommissionValues();
                                commissionvalues.BasicPer = productwise.Rows[j]["basic"].ToString();
                                commissionvalues.YQPer = productwise.Rows[j]["yq"].ToString();
                                commissionvalues.FlatCom = productwise.Rows[j]["com_flat"].ToString();
                                commissionvalues.CommissionType = productwise.Rows[j]["commissionType"].ToString();
                                commissionvalues.ProductCode = productwise.Rows[j]["airlinecode"].ToString();
                                commissionvalues.Sector = productwise.Rows[j]["trip"].ToString();
                                commissionvalues.ClsCategory = "ALL";
                                commission.commissionValues.Add(commissionvalues);
                            }
                        }
                        userprofileres.Products.Add(commission);
                    }
                }
            }
            else
            {
                // The rejection path fills only this message. Data, the file lists, commissions
                // and Products are all left null.
                userprofileres.ErrorMsg = "Invalid Userid Please Check the Userid";
            }
            jsoncdata = JsonConvert.SerializeObject(userprofileres, Newtonsoft.Json.Formatting.Indented);

            // The response is sent with status 201 (Created) on both the success and the user-id
            // mismatch paths. Clients must therefore check ErrorMsg rather than the status code.
            return Request.CreateResponse(HttpStatusCode.Created, userprofileres);
        }
        /// <summary>
        /// Produces a short uppercase hex code from a fresh GUID's string hash.
        /// </summary>
        internal static string UsingGuid()
        {
            // GetHashCode yields a 32-bit int, and the "x" format prints it without leading zeros.
            // The code is up to eight hex digits: a hash of 255 gives "FF", and a negative hash
            // such as -1 gives "FFFFFFFF".
            string guidResult = Guid.NewGuid().ToString().GetHashCode().ToString("x").ToUpper();
            return guidResult;
        }

        /// <summary>
        /// Returns a five-character code drawn from uppercase letters and digits using
        /// cryptographic random bytes.
        /// </summary>
        internal static string RNGCharacterMask()
        {
            int maxSize = 5;
            char[] chars = new char[62];
            string a;
            a = "ABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890";
            chars = a.ToCharArray();
            int size = maxSize;
            byte[] data = new byte[1];
            System.Security.Cryptography.RNGCryptoServiceProvider crypto = new System.Security.Cryptography.RNGCryptoServiceProvider();
            crypto.GetNonZeroBytes(data);
            size = maxSize;
            // Five non-zero random bytes, one per output character. The builder below is sized to
            // the same count.
            data = new byte[size];
            crypto.GetNonZeroBytes(data);
            System.Text.StringBuilder result = new System.Text.StringBuilder(size);
            foreach (byte b in data)
            { result.Append(chars[b % (chars.Length - 1)]); }
            return result.ToString();
        }
    }

}
