/*
 * Serves the dashboard and master-data endpoints, and holds the gzip and AES helpers behind the
 * encrypted dashboard variant. Each endpoint first checks that the user id in the request body
 * matches the authenticated identity's name, ignoring case. On a mismatch it returns only an error
 * message. GetDashBoard and GetDashBoardENC run the same steps: logging, category query, doTask.
 * The plain one returns the deserialized object, and the ENC one returns the same JSON compressed,
 * encrypted and Base64-encoded. Decompress and DecryptData undo CompressData and EncryptData, in
 * reverse order.
 */
using AdminPanelAPI.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Reverses EncryptData by building the key and IV the same way, so only output made with
        /// the same key string decrypts. The key's UTF-8 byte length must be 16, 24 or 32, or
        /// assigning Key throws. With the default CBC mode and PKCS7 padding, input that is not a
        /// whole number of 16-byte blocks, or was made with another key, fails while reading.
        /// </summary>
        public static byte[] DecryptData(byte[] encryptedData, string key)
        {
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Encoding.UTF8.GetBytes(key);
                aesAlg.IV = new byte[16];
                using (MemoryStream msDecrypt = new MemoryStream(encryptedData))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, aesAlg.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        using (MemoryStream msPlain = new MemoryStream())
                        {
                            csDecrypt.CopyTo(msPlain);
                            return msPlain.ToArray();
                        }
                    }
                }
            }
        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetDashBoard")]
        public HttpResponseMessage GetDashBoard(CommonCls commoncls)
        {

            DashBoardCls dashBoardCls = new DashBoardCls();
            var identity = (ClaimsIdentity)User.Identity;

            IEnumerable<string> claims = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            // A null Userid throws here, before any logging. The comparison is case-insensitive,
            // so "abc" in the body matches an identity named "ABC".
            if (commoncls.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication userAuthentication = new UserAuthentication();
                string Seniors = "";
                Seniors = userAuthentication.GetStaffListUsingProceduer(commoncls.Userid.ToUpper());


                UserAuthentication userAuthentication1 = new UserAuthentication();
                string msg = "";
                msg = "Dashboard API Called ";
                // The log records the IP address the client sent, because this call runs before
                // that value is replaced on the next line.
                userAuthentication1.SaveIPLogs(commoncls.Userid, "GetDashBoard", commoncls.IpAddress, msg, commoncls.Lat, commoncls.Lng);

                // From here on, the server-derived address replaces the client-supplied one, and
                // only it is passed to SaveIPInformation.
                commoncls.IpAddress = getIpAddress();
                SaveIPInformation(commoncls.IpAddress, commoncls.Userid);

                string dashboarduserid = "";
                // Exactly one user id gets the "ADMINISTRATOR" dashboard view, and every other
                // caller gets "EXECUTIVE", whatever role claims they hold.
                if (commoncls.Userid.ToUpper() == "ADMINUSER@TRAVELDESK.EXAMPLE")
                    dashboarduserid = "ADMINISTRATOR";
                else
                    dashboarduserid = "EXECUTIVE";

                string constr1 = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                // Fetches each dashboard category once, sorted by its sequence column, and skips
                // products that have no category.
                string aa = "select distinct(APIDashBoardCategory),APIDashBoardCategorySeq from products where APIDashBoardCategory is not null order by APIDashBoardCategorySeq";
                DataTable ds = new DataTable();
                ds.Reset();
                UserAuthentication userAuthentication2 = new UserAuthentication();
                ds = userAuthentication2.GetQueryData(aa, constr1, "");

                // doTask combines the Seniors string, the view name and the category table into a
                // JSON string. Its shape must match DashBoardCls, or the fields come back empty
                // after deserialization.
                string jsonres = doTask(Seniors, dashboarduserid, ds);
                dashBoardCls = JsonConvert.DeserializeObject<DashBoardCls>(jsonres);
            }
            else
            { dashBoardCls.ErrorMessage = "Invalid Userid Please Check the Userid"; }

            return Request.CreateResponse(HttpStatusCode.Created, dashBoardCls);

        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetDashBoardENC")]
        public HttpResponseMessage GetDashBoardENC(CommonCls commoncls)
        {

            DashBoardCls dashBoardCls = new DashBoardCls();
            var identity = (ClaimsIdentity)User.Identity;

            IEnumerable<string> claims = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            // Same identity check as GetDashBoard. A mismatch here returns a plain DashBoardCls
            // rather than an encrypted string, so clients must handle both response shapes.
            if (commoncls.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication userAuthentication = new UserAuthentication();
                string Seniors = "";
                Seniors = userAuthentication.GetStaffListUsingProceduer(commoncls.Userid.ToUpper());


                UserAuthentication userAuthentication1 = new UserAuthentication();
                string msg = "";
                msg = "Dashboard API Called ";
                userAuthentication1.SaveIPLogs(commoncls.Userid, "GetDashBoard", commoncls.IpAddress, msg, commoncls.Lat, commoncls.Lng);

                commoncls.IpAddress = getIpAddress();
                SaveIPInformation(commoncls.IpAddress, commoncls.Userid);

                string dashboarduserid = "";
                if (commoncls.Userid.ToUpper() == "ADMINUSER@TRAVELDESK.EXAMPLE")
                    dashboarduserid = "ADMINISTRATOR";
                else
                    dashboarduserid = "EXECUTIVE";

                string constr1 = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                string query = "select distinct(APIDashBoardCategory),APIDashBoardCategorySeq from products where APIDashBoardCategory is not null order by APIDashBoardCategorySeq";
                DataTable ds = new DataTable();
                ds.Reset();
                UserAuthentication userAuthentication2 = new UserAuthentication();
                ds = userAuthentication2.GetQueryData(query, constr1, "");

                string jsonres = doTask(Seniors, dashboarduserid, ds);
                // The configured PrivateKey is used directly as the AES key, so its UTF-8 length
                // must be 16, 24 or 32 bytes, or the encryption step throws.
                string key = ConfigurationManager.AppSettings["PrivateKey"].ToString();

                // Compression must come before encryption, because ciphertext barely compresses. A
                // client reverses the steps: Base64-decode, then DecryptData, then Decompress.
                byte[] compressedData = CompressData(jsonres);
                byte[] encryptedData = EncryptData(compressedData, key);
                string base64Data = Convert.ToBase64String(encryptedData);
                return Request.CreateResponse(HttpStatusCode.Created, base64Data);

            }
            else
            {
                dashBoardCls.ErrorMessage = "Invalid Userid Please Check the Userid";
                return Request.CreateResponse(HttpStatusCode.Created, dashBoardCls);
            }
        }

        /// <summary>
        /// Gzips the UTF-8 bytes of the text into a new array.
        /// </summary>
        private static byte[] CompressData(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (MemoryStream outputStream = new MemoryStream())
            {
                // The true argument keeps outputStream open after the gzip stream is disposed, so
                // ToArray still works below.
                using (GZipStream gzipStream = new GZipStream(outputStream,
                    CompressionMode.Compress, true))
                {
                    // Leaving this block disposes the gzip stream, which writes the final
                    // compressed block and the gzip footer. Reading the array inside the block
                    // would return truncated data.
                    gzipStream.Write(data, 0, data.Length);
                }
                return outputStream.ToArray();
            }
        }

        /// <summary>
        /// Gzip-decompresses the bytes and decodes them as UTF-8, so CompressData followed by
        /// Decompress returns the original string.
        /// </summary>
        public static string Decompress(byte[] compressedData)
        {
            using (MemoryStream inputStream = new MemoryStream(compressedData))
            using (GZipStream gzipStream = new GZipStream(inputStream, CompressionMode.Decompress))
            using (MemoryStream outputStream = new MemoryStream())
            {
                gzipStream.CopyTo(outputStream);
                return Encoding.UTF8.GetString(outputStream.ToArray());
            }
        }

        private static byte[] EncryptData(byte[] data, string key)
        {
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Encoding.UTF8.GetBytes(key);
                aesAlg.IV = new byte[16];
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    // Disposing the CryptoStream at the end of this block writes the final padded
                    // block. That is why ToArray is read only after the block closes.
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(data, 0, data.Length);
                    }
                    // The output length is the input rounded up to the next multiple of 16. For
                    // example, 20 compressed bytes become 32, and 32 bytes become 48, because a
                    // full block of padding is added.
                    return msEncrypt.ToArray();
                }
            }
        }
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetMasterData")]
        public HttpResponseMessage GetMasterData(MasterDataCls masterdatacls)
        {
            GetMasterDataResp getMasterDataResp = new GetMasterDataResp();
            getMasterDataResp.MasterData = new List<MasterDatum>();

            var identity = (ClaimsIdentity)User.Identity;

            IEnumerable<string> claims = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            // Same case-insensitive match between the body's user id and the identity name as the
            // dashboard endpoints. It throws if userid is null.
            if (masterdatacls.userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication userAuthentication = new UserAuthentication();
                DataTable ds = new DataTable();
                ds = userAuthentication.GetMasterDBfromDB(masterdatacls);
                // Maps each row's mastertext and mastervalue columns to a MasterDatum, in row
                // order. An empty table yields an empty list with an empty ErrorMessage, while a
                // user id mismatch yields an empty list plus the message.
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    MasterDatum masterDatum = new MasterDatum();
                    masterDatum.mastertext = ds.Rows[i]["mastertext"].ToString();
                    masterDatum.mastervalue = ds.Rows[i]["mastervalue"].ToString();
                    getMasterDataResp.MasterData.Add(masterDatum);
                }
                getMasterDataResp.ErrorMessage = "";
            }
            else
            { getMasterDataResp.ErrorMessage = "Invalid Userid Please Check the Userid"; }



            return Request.CreateResponse(HttpStatusCode.Created, getMasterDataResp);
        }
    }
}
