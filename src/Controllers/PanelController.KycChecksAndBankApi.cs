/*
 * Handles dynamic form posts that verify identity and tax numbers or query an account balance.
 * Each handler reads posted values by field ID and returns a DynamicPostResp whose fields list
 * sends values back to fixed field IDs. The balance path loads a credential row, gets a bearer
 * token, and builds an encrypted authentication header with OpenSSLEncrypt. It then decrypts the
 * reply with OpenSSLDecrypt; both helpers share DeriveKeyAndIV and the AES stream helpers and use
 * the OpenSSL "Salted__" layout. The Aadhaar check takes two calls and keeps the OTP reference in
 * a file between them. Every handler taking a PostDynamicRequest catches any exception and returns
 * whatever response it had built so far.
 */
using AdminPanelAPI.Models;
using AdminPanelAPI.Models.Fino;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web.Http;
using System.IO;
using AdminPanelAPI.Models.POS;
using AdminPanelAPI.Models.GST;
using System.Net;
using RestSharp;
using Newtonsoft.Json;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController: ApiController
    {
        /// <summary>
        /// Returns one Current Balance field whose value is the text from FetchBalanceFino: the
        /// amount, the provider's message string, or "Error". If no credential row exists or a step
        /// throws, the response comes back with null fields and no message.
        /// </summary>
        protected DynamicPostResp FetchBalance(PostDynamicRequest myclass)
        {
            DynamicPostResp dr = new DynamicPostResp();
            try
            {
                DataTable dt = new DataTable();
                UserAuthentication obj = new UserAuthentication();
                // Credentials are looked up under the fixed key "UAT", and only the first row is
                // used.
                dt = obj.GetCredFino("UAT");
                if(dt.Rows.Count > 0)
                {
                    // The token comes from a form post with the stored client ID, user name and
                    // password. FetchBalanceFino needs both this token and the auth key below.
                    string Token = GenerateTokenFino(dt.Rows[0]["clientid"].ToString(), dt.Rows[0]["password"].ToString(), dt.Rows[0]["username"].ToString(), dt.Rows[0]["tokenURL"].ToString());
                    // int.Parse throws on a non-numeric Authclientid; the catch then returns the
                    // empty response.
                    string AuthKey = GenerateAuthFino(int.Parse(dt.Rows[0]["Authclientid"].ToString()), dt.Rows[0]["AuthKey"].ToString(), dt.Rows[0]["HeaderEncKey"].ToString());
                    // The same clientid column serves as the token request's client_id and as the
                    // balance call's client_id header.
                    string ID = FetchBalanceFino(Token, dt.Rows[0]["FetchbalURL"].ToString(), AuthKey, dt.Rows[0]["clientid"].ToString(), dt.Rows[0]["ReqEncKey"].ToString());

                    dr.fields = new List<RespFields>();
                    RespFields f1 = new RespFields();
                    f1.FieldID = "2006";
                    f1.FieldName = "Current Balance";
                    f1.FieldType = "BOX";
                    f1.IsAddMore = false;
                    f1.Value = ID;
                    f1.Visibility = true;
                    dr.fields.Add(f1);
                    dr.Message = "Balance Fetched";
                    dr.remarks = "Balance Fetched";
                }
            }
            catch(Exception ex)
            {

            }
            return dr;
        }
        
        /// <summary>
        /// Serialises ClientId and AuthKey to JSON and encrypts it with the header key. Each call
        /// draws a new random salt, so the same inputs give a different string every time.
        /// </summary>
        protected string GenerateAuthFino(int ClientID,string Authkey,string Headerenckey)
        {
            Authkeyreq obj = new Authkeyreq();
            obj.ClientId= ClientID;
            obj.AuthKey= Authkey;            
            string authkey = OpenSSLEncrypt(JsonConvert.SerializeObject(obj).ToString(), Headerenckey, 256);
            return authkey;
        }
        /// <summary>
        /// Posts an already-encrypted payload with the same three headers as the balance call. It
        /// returns the raw response body, or "" on any failure, including a non-success status.
        /// </summary>
        protected string GenerateOTPFinoTrans(string EncData,string Auth,string ClientID,string Token,string URL)
        {
            try
            {
                // ServicePointManager is process-wide, so this setting affects every later
                // outbound connection in the application, not only this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                HttpClient httpClient = new HttpClient();
                HttpRequestMessage httpRequestMessage2 = new HttpRequestMessage(HttpMethod.Post, URL);
                httpRequestMessage2.Headers.Add("Authentication", Auth);
                httpRequestMessage2.Headers.Add("client_id", ClientID);
                httpRequestMessage2.Headers.Add("Authorization", "Bearer " + Token);
                // Wrapping the value in quotes makes the body a JSON string literal. No escaping
                // is done; a Base64 payload has no quote or backslash characters, so none is
                // needed for that input.
                string jsonstring = "\"" + EncData + "\"";
                httpRequestMessage2.Content = new StringContent(jsonstring, Encoding.UTF8, "application/json");
                try
                {
                    HttpResponseMessage response = httpClient.SendAsync(httpRequestMessage2).GetAwaiter().GetResult();
                    // A non-success status throws here; the inner catch writes the message to the
                    // console and control falls to the final return "".
                    response.EnsureSuccessStatusCode();
                    var ResponseContent = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    
                    return ResponseContent.ToString();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error occurred: " + ex.Message);
                }
            }
            catch (Exception ex)
            {
            }
            return "";
        }
        /// <summary>
        /// Sends a bodiless POST authenticated only by headers and unwraps the provider's envelope.
        /// ResponseCode 0 means ResponseData holds an encrypted JSON balance; any other code
        /// returns MessageString as is.
        /// </summary>
        protected string FetchBalanceFino(string Token, string URL, string Auth, string ClientID,string EncKey)
        {
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var client = new RestClient(URL);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Authentication", Auth);
                request.AddHeader("client_id", ClientID);
                request.AddHeader("Authorization", "Bearer " + Token);
                IRestResponse response = client.Execute(request);
                finoEncResp enc = new finoEncResp();
                // A body that is not JSON, or is empty, makes enc null or throws; either way the
                // catch leads to "Error".
                enc = JsonConvert.DeserializeObject<finoEncResp>(response.Content.ToString());
                if (enc.ResponseCode == 0)
                {
                    string req = enc.ResponseData;
                    // ResponseData uses the same salted OpenSSL layout as the auth header, but it
                    // is decrypted with the separate request key.
                    string JSON = OpenSSLDecrypt(req, EncKey, 256);
                    AvailBalResp obj = new AvailBalResp();
                    obj = JsonConvert.DeserializeObject<AvailBalResp>(JSON);
                    decimal Amount = obj.AvailableBalance;
                    // decimal.ToString uses the current culture, so 1500.50 may come out as
                    // "1500.50" or "1500,50" depending on the server setting.
                    return Amount.ToString();
                }
                else
                {
                    return enc.MessageString;
                }
            }
            catch (Exception ex)
            {
            }
            // Reached only when something above threw.
            return "Error";
        }

        protected string ComputeChecksum(string rawData)
        {
            // Create a SHA256   
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // ComputeHash - returns byte array  
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                // Convert byte array to a string   
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    // "x2" writes each byte as two lowercase hex digits, so the 32-byte SHA-256
                    // digest becomes a 64-character string.
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }
        /// <summary>
        /// Produces OpenSSL-compatible salted AES output: the ASCII marker "Salted__", an 8-byte
        /// random salt, then the CBC ciphertext, all Base64 encoded.
        /// </summary>
        protected string OpenSSLEncrypt(string plainText, string passphrase, int KeySize = 256)
        {
            byte[] key;
            byte[] iv;

            //8-byte salt
            var saltBytes = new byte[8];

            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                // GetNonZeroBytes fills the salt with random bytes in the range 1 to 255.
                rngCsp.GetNonZeroBytes(saltBytes);
            }
            // Key and IV come only from passphrase and salt, so a decryptor with the passphrase
            // can rebuild them from the salt stored in the output.
            DeriveKeyAndIV(passphrase, saltBytes, out key, out iv);
            byte[] encryptedBytes = EncryptStringToBytesAes(plainText, key, iv, KeySize);
            // Worked layout: a 20-byte UTF-8 plaintext pads to 32 ciphertext bytes. With 8 marker
            // bytes and 8 salt bytes that makes 48 bytes, which encodes as 64 Base64 characters.
            byte[] cipherBytes = new byte[saltBytes.Length + encryptedBytes.Length + 8];
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("Salted__"), 0, cipherBytes, 0, 8);
            Buffer.BlockCopy(saltBytes, 0, cipherBytes, 8, saltBytes.Length);
            Buffer.BlockCopy(encryptedBytes, 0, cipherBytes, saltBytes.Length + 8, encryptedBytes.Length);
            return Convert.ToBase64String(cipherBytes);
        }

        /// <summary>
        /// Reverses OpenSSLEncrypt. It takes bytes 8 to 15 as the salt and everything after byte 16
        /// as ciphertext. The first 8 bytes are skipped without checking that they read "Salted__".
        /// </summary>
        protected string OpenSSLDecrypt(string encrypted, string passphrase, int KeySize = 256)
        {
            byte[] key;
            byte[] iv;

            byte[] encryptedBytesWithSalt = Convert.FromBase64String(encrypted);
            byte[] salt = new byte[8];
            // For the 48-byte example above, this allocates 48 - 8 - 8 = 32 ciphertext bytes.
            // Input shorter than 16 bytes gives a negative size, and the allocation throws
            // OverflowException.
            byte[] encryptedBytes = new byte[encryptedBytesWithSalt.Length - salt.Length - 8];
            Buffer.BlockCopy(encryptedBytesWithSalt, 8, salt, 0, salt.Length);
            Buffer.BlockCopy(encryptedBytesWithSalt, salt.Length + 8, encryptedBytes, 0, encryptedBytes.Length);

            DeriveKeyAndIV(passphrase, salt, out key, out iv);
            return DecryptStringFromBytesAes(encryptedBytes, key, iv, KeySize);
        }

        /// <summary>
        /// Follows the OpenSSL EVP_BytesToKey scheme with MD5 and one round per block. Each block
        /// hashes the previous block, then the passphrase bytes, then the salt.
        /// </summary>
        protected void DeriveKeyAndIV(string passphrase, byte[] salt, out byte[] key, out byte[] iv)
        {
            List<byte> generatedData = new List<byte>(48);
            byte[] prev = new byte[0];
            byte[] curr;
            byte[] dataWithSalt;

            byte[] passphraseBytes = System.Text.Encoding.UTF8.GetBytes(passphrase);

            var md5 = MD5.Create();
            bool isComplete = false;


            // Each MD5 digest adds 16 bytes. Three passes give 48 bytes: the first pass hashes
            // passphrase+salt, and the next two prepend the previous digest.
            while (!isComplete)
            {
                dataWithSalt = new byte[prev.Length + passphraseBytes.Length + salt.Length];
                Buffer.BlockCopy(prev, 0, dataWithSalt, 0, prev.Length);
                Buffer.BlockCopy(passphraseBytes, 0, dataWithSalt, prev.Length, passphraseBytes.Length);
                Buffer.BlockCopy(salt, 0, dataWithSalt, prev.Length + passphraseBytes.Length, salt.Length);
                curr = md5.ComputeHash(dataWithSalt);
                prev = curr;
                generatedData.AddRange(curr);
                if (generatedData.Count >= 48)
                    isComplete = true;
            }

            // The first 32 bytes become the AES-256 key and bytes 32 to 47 the IV. The sizes are
            // fixed whatever KeySize the caller later passes.
            key = new byte[32];
            iv = new byte[16];
            generatedData.CopyTo(0, key, 0, 32);
            generatedData.CopyTo(32, iv, 0, 16);
            md5.Clear();
            md5 = null;
        }

        /// <summary>
        /// Encrypts the string as UTF-8 (the StreamWriter default, no BOM) with AES-CBC and the
        /// default PKCS7 padding. An empty or null string is rejected, so OpenSSLEncrypt cannot
        /// encrypt "".
        /// </summary>
        protected byte[] EncryptStringToBytesAes(string plainText, byte[] key, byte[] iv, int KeySize = 256)
        {
            int BlockSize = 128;

            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");
            if (iv == null || iv.Length == 0)
                throw new ArgumentNullException("iv");

            MemoryStream msEncrypt;
            RijndaelManaged aesAlg = null;

            try
            {
                // A 128-bit block size makes RijndaelManaged behave as AES. KeySize 256 requires
                // the 32-byte key that DeriveKeyAndIV supplies.
                aesAlg = new RijndaelManaged { Mode = CipherMode.CBC, KeySize = KeySize, BlockSize = BlockSize, Key = key, IV = iv };
                // Create a encryptor to perform the stream transform.
                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                msEncrypt = new MemoryStream();
                // Closing the writer closes the CryptoStream, which writes the final padded block.
                // ToArray must therefore run after these using blocks. It still works on the
                // closed MemoryStream.
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (var swEncrypt = new StreamWriter(csEncrypt))
                    {

                        //Write all data to the stream.
                        swEncrypt.Write(plainText);

                        swEncrypt.Flush();
                        swEncrypt.Close();
                    }
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }
            // Output length is the UTF-8 length rounded up to the next multiple of 16. A plaintext
            // that is already a multiple of 16 gains a full extra block: 16 bytes become 32.
            return msEncrypt.ToArray();
        }


        /// <summary>
        /// Decrypts AES-CBC bytes with PKCS7 padding and reads them back as text. A wrong key or IV
        /// usually shows up as a padding CryptographicException rather than garbled text.
        /// </summary>
        protected string DecryptStringFromBytesAes(byte[] cipherText, byte[] key, byte[] iv, int KeySize = 256)
        {
            int BlockSize = 128;

            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");
            if (iv == null || iv.Length == 0)
                throw new ArgumentNullException("iv");

            // Declare the RijndaelManaged object
            // used to decrypt the data.
            RijndaelManaged aesAlg = null;
            try
            {
                // Create a RijndaelManaged object
                // with the specified key and IV.
                aesAlg = new RijndaelManaged { Mode = CipherMode.CBC, KeySize = KeySize, BlockSize = BlockSize, Key = key, IV = iv };

                // Create a decrytor to perform the stream transform.
                var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (var msDecrypt = new MemoryStream(cipherText))
                {
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream and place them into the response buffer                            
                            string encrypted = srDecrypt.ReadToEnd();
                            srDecrypt.Close();
                            // Returning from inside the using blocks still disposes the streams
                            // and runs the finally that clears the algorithm object.
                            return encrypted;
                        }
                    }
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }
        }
        /// <summary>
        /// Requests an OAuth-style password grant as a form-encoded POST and returns access_token.
        /// There is no catch here; a missing token or a non-JSON reply throws to the caller, which
        /// catches it in FetchBalance.
        /// </summary>
        protected string GenerateTokenFino(string Clientid, string Pass, string username, string URL)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            var client = new RestClient(URL);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddParameter("grant_type", "password");
            request.AddParameter("client_id", Clientid);
            request.AddParameter("password", Pass);
            request.AddParameter("username", username);
            IRestResponse response = client.Execute(request);
            string TokenSting = response.Content.ToString();
            finotokenresp obj = new finotokenresp();
            obj = JsonConvert.DeserializeObject<finotokenresp>(TokenSting);
            return obj.access_token.ToString();
        }
        /// <summary>
        /// Runs in two requests keyed by the posted Aadhaar number. Without an OTP it asks for one,
        /// stores the returned ref_id in a file and shows an empty OTP field. With an OTP it reads
        /// that ref_id back, verifies, and fills name, address and photo fields.
        /// </summary>
        protected DynamicPostResp CheckAadhar(PostDynamicRequest myclass)
        {
            DynamicPostResp results = new DynamicPostResp();
            try
            {
                string aadharnum = "";
                string OTP = "";
                // If a field ID appears more than once, the last value wins.
                foreach (PostedJson pj in myclass.PostedJson)
                {
                    if (pj.FieldID == "1685")
                        aadharnum = pj.FieldValue;
                    if (pj.FieldID == "1783")
                        OTP = pj.FieldValue;
                }
                AadharOTPReq obj = new AadharOTPReq();
                string URL = "";
                // An empty OTP field selects step one; any non-empty value selects verification.
                if (OTP.Length == 0)
                {
                    URL = System.Configuration.ConfigurationManager.AppSettings["UtilityURL"] + "api/CommonFunctions/GenerateAadharOTP";
                    obj.aadhaar_number = aadharnum;
                    obj.IsUpdate = false;
                    string JSON = JsonConvert.SerializeObject(obj).ToString();
                    string response = Hitthirdpartyapi(JSON, URL);
                    OTPResp resp = new OTPResp();
                    resp = JsonConvert.DeserializeObject<OTPResp>(response);
                    results.fields = new List<RespFields>();
                    RespFields f = new RespFields();
                    f.FieldID = "1783";
                    f.FieldName = "OTP";
                    f.Visibility = true;
                    // Only the OTP field is returned, with no value, so the form shows an input
                    // for the code the user receives.
                    results.fields.Add(f);
                    results.Message = resp.message;
                    results.remarks = resp.message;
                    // The ref_id file is named after the Aadhaar number and overwrites any earlier
                    // one, so only the latest OTP request for a number can be verified.
                    // PathInFolder throws if the number contains path segments.
                    File.WriteAllText(PathInFolder(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\FILES\\", aadharnum + ".txt"), resp.ref_id);
                }
                else
                {
                    // If step one never ran for this number, the file is missing and ReadAllText
                    // throws; the catch then returns a response with no fields.
                    string RefID = File.ReadAllText(PathInFolder(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\FILES\\", aadharnum + ".txt"));
                    // The number, OTP and ref_id go into the query string as given.
                    URL = System.Configuration.ConfigurationManager.AppSettings["UtilityURL"] + "api/CommonFunctions/VerifyOTP?Aadharnum=" + aadharnum + "&OTPRecd=" + OTP + "&RefID=" + RefID;
                    string response = Hitthirdpartyapi_WithoutJSON(URL);
                    AadharResp resp = new AadharResp();
                    resp = JsonConvert.DeserializeObject<AadharResp>(response);
                    results.fields = new List<RespFields>();
                    RespFields f1 = new RespFields();
                    f1.FieldID = "1623";
                    f1.FieldName = "Name";
                    f1.Value = resp.Fname;
                    f1.Visibility = true;
                    results.fields.Add(f1);
                    RespFields f2 = new RespFields();
                    f2.FieldID = "1670";
                    f2.FieldName = "Surname";
                    f2.Value = resp.Lname;
                    f2.Visibility = true;
                    results.fields.Add(f2);
                    RespFields f3 = new RespFields();
                    f3.FieldID = "1642";
                    f3.FieldName = "Address";
                    f3.Value = resp.Add1;
                    f3.Visibility = true;
                    results.fields.Add(f3);
                    RespFields f4 = new RespFields();
                    f4.FieldID = "1643";
                    f4.FieldName = "Street";
                    f4.Value = resp.Add2;
                    f4.Visibility = true;
                    results.fields.Add(f4);
                    RespFields f5 = new RespFields();
                    f5.FieldID = "1644";
                    f5.FieldName = "City";
                    f5.Value = resp.city;
                    f5.Visibility = true;
                    results.fields.Add(f5);
                    RespFields f6 = new RespFields();
                    f6.FieldID = "1645";
                    f6.FieldName = "State";
                    f6.Value = resp.state;
                    f6.Visibility = true;
                    results.fields.Add(f6);

                    // The photo field is added only when the reply carries an image. The image is
                    // saved next to the ref_id file under the same number with a .jpg extension,
                    // and the field's value is a web path to that file.
                    if (resp.PhotoBase64string != null)
                    {
                        byte[] image = Convert.FromBase64String(resp.PhotoBase64string);
                        File.WriteAllBytes(PathInFolder(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\FILES\\", aadharnum + ".jpg"), image);
                        RespFields f7 = new RespFields();
                        f7.FieldID = "1784";
                        f7.FieldName = "LOGO";
                        f7.Value = "https://logpanel.oblaro.com/FILES/" + aadharnum + ".jpg";
                        f7.Visibility = true;
                        f7.FieldType = "IMAGE";
                        results.fields.Add(f7);
                    }
                }
            }
            catch(Exception ex)
            {

            }
            return results;
        }
        /// <summary>
        /// Makes two lookups for one PAN: the utility CheckPan call for the registered name, and a
        /// separate PAN-status call for status, financial year and allotment date. It returns six
        /// fields only when the first lookup has data.
        /// </summary>
        protected DynamicPostResp CheckPAN(PostDynamicRequest myclass)
        {
            DynamicPostResp results = new DynamicPostResp();
            try
            {
                string PanNum = "";
                string FirstName = "";
                string Surname = "";
                foreach (PostedJson pj in myclass.PostedJson)
                {
                    if (pj.FieldID == "1780")
                        PanNum = pj.FieldValue;
                    if (pj.FieldID == "1623")
                        FirstName = pj.FieldValue;
                    if (pj.FieldID == "1670")
                        Surname = pj.FieldValue;
                }
                CheckPanRequest panrequest = new CheckPanRequest();
                panrequest.Fname = FirstName;
                panrequest.Mname = "";
                panrequest.Lname = Surname;
                panrequest.Pannum = PanNum;
                panrequest.IsUpdate = false;
                panrequest.IsRaw = true;

                string JSON = JsonConvert.SerializeObject(panrequest).ToString();
                string response = Hitthirdpartyapi(JSON, System.Configuration.ConfigurationManager.AppSettings["UtilityURL"] + "api/CommonFunctions/CheckPan");
                PanRespRaw panrawresp = new PanRespRaw();
                panrawresp = JsonConvert.DeserializeObject<PanRespRaw>(response);

                // The second lookup gets its URL and API key from app settings and its token from
                // GSTController.GenerateToken.
                string URL = ConfigurationManager.AppSettings["PanStatusURL"].ToString();
                string APKKey = ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();
                GSTController obj = new GSTController();
                string Token = obj.GenerateToken();

                string PAN = PanNum;
                PanStatusReq reqsndbx = new PanStatusReq();
                reqsndbx.consent = "Y";
                reqsndbx.entity = "in.co.sandbox.tds.compliance.206ab_check.request";
                reqsndbx.pan = PAN;
                reqsndbx.reason = "TDS Verify";
                JSON = JsonConvert.SerializeObject(reqsndbx).ToString();
                // The outgoing status request is written to a file named after the PAN. It is
                // replaced on each check of the same PAN.
                File.WriteAllText(PathInFolder(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\SandBox\\", "PANVERIFYReq_" + PAN + ".txt"), JSON);
                var restclient = new POSController();
                response = restclient.HItPanAPI(Token, APKKey, URL, JSON);
                PanStatusResp PANStatusResp = new PanStatusResp();
                PANStatusResp = JsonConvert.DeserializeObject<PanStatusResp>(response);

                // With no data from the first lookup, results.fields stays null. The second
                // lookup's result is then not used.
                if (panrawresp.data != null)
                {
                    // Example: "AAA BBB CCC" gives first name "AAA" and surname "BBB CCC". The
                    // loop adds a trailing space after each part and Trim removes the last one. A
                    // single-word name leaves Surname as posted.
                    if (panrawresp.data.full_name.Contains(" "))
                    {
                        string[] spiltName = panrawresp.data.full_name.Split(' ');
                        FirstName = spiltName[0].ToString();
                        Surname = "";
                        for (int i = 1; i < spiltName.Length; i++)
                            Surname = Surname + spiltName[i].ToString() + " ";
                        Surname = Surname.Trim();
                    }
                    else
                        FirstName = panrawresp.data.full_name;

                    results.fields = new List<RespFields>();
                    RespFields f1 = new RespFields();
                    f1.FieldID = "1623";
                    f1.FieldName = "FirstName";
                    f1.Value = FirstName;
                    f1.Visibility = true;
                    results.fields.Add(f1);
                    RespFields f2 = new RespFields();
                    f2.FieldID = "1670";
                    f2.FieldName = "Surname";
                    f2.Visibility = true;
                    f2.Value = Surname;
                    results.fields.Add(f2);

                    RespFields f3 = new RespFields();
                    f3.FieldID = "2714";
                    f3.FieldName = "Name on Pan";
                    f3.Visibility = true;
                    f3.Value = panrawresp.data.full_name;
                    results.fields.Add(f3);

                    RespFields f4 = new RespFields();
                    f4.FieldID = "2715";
                    f4.FieldName = "PAN Status";
                    f4.Visibility = true;
                    // If the status reply has no data, this throws after the first three fields
                    // were added, and the caller gets those three only.
                    f4.Value = PANStatusResp.data.pan_status;
                    results.fields.Add(f4);

                    RespFields f5 = new RespFields();
                    f5.FieldID = "2716";
                    f5.FieldName = "Financial Year";
                    f5.Visibility = true;
                    f5.Value = PANStatusResp.data.financial_year;
                    results.fields.Add(f5);

                    var unixTime = PANStatusResp.data.pan_allotment_date;
                    // pan_allotment_date is milliseconds since the Unix epoch in UTC; for example,
                    // 86400000 becomes 1970-01-02.
                    var PanAllotDate = DateTimeOffset.FromUnixTimeMilliseconds(unixTime).UtcDateTime;
                    RespFields f6 = new RespFields();
                    f6.FieldID = "2717";
                    f6.FieldName = "PAN Alotment Date";
                    f6.Visibility = true;
                    f6.Value = PanAllotDate.ToString("yyyy-MM-dd");
                    results.fields.Add(f6);
                }
            }
            catch(Exception ex)
            {

            }
            return results;
        }
        /// <summary>
        /// Resolves fileName inside folder and throws ArgumentException if the resolved path lands
        /// outside it. For example, "..\x.txt" resolves to the parent folder and is refused.
        /// </summary>
        private static string PathInFolder(string folder, string fileName)
        {
            string baseDir = Path.GetFullPath(folder);
            // The trailing separator makes the prefix test match whole folder names, so a sibling
            // such as "FILES2" does not pass for "FILES".
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, fileName));
            // The comparison ignores case, matching the case-insensitive paths of Windows.
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Invalid file name.", "fileName");
            return fullPath;
        }
        /// <summary>
        /// Checks a vendor PAN with blank name parts and returns the PAN category and the
        /// registered name. The lookup's status goes into both remarks and Message.
        /// </summary>
        protected DynamicPostResp CheckVendorPAN(PostDynamicRequest myclass)
        {
            DynamicPostResp results = new DynamicPostResp();
            try
            {
                string PanNum = "";
                string FirstName = "";
                foreach (PostedJson pj in myclass.PostedJson)
                {
                    if (pj.FieldID == "2671")
                        PanNum = pj.FieldValue;
                    if (pj.FieldID == "1122")
                        FirstName = pj.FieldValue;
                }
                CheckPanRequest panrequest = new CheckPanRequest();
                panrequest.Fname = "";
                panrequest.Mname = "";
                panrequest.Lname = "";
                panrequest.Pannum = PanNum;
                panrequest.IsUpdate = false;
                panrequest.IsRaw = true;

                string JSON = JsonConvert.SerializeObject(panrequest).ToString();
                string response = Hitthirdpartyapi(JSON, System.Configuration.ConfigurationManager.AppSettings["UtilityURL"] + "api/CommonFunctions/CheckPan");
                PanRespRaw panrawresp = new PanRespRaw();
                panrawresp = JsonConvert.DeserializeObject<PanRespRaw>(response);
                // The list is created before any reply field is read. If data is null, the
                // exception leaves an empty list and no message.
                results.fields = new List<RespFields>();
                RespFields f1 = new RespFields();
                f1.FieldID = "2673";
                f1.FieldName = "pancateg";
                f1.Value = panrawresp.data.category;
                f1.Visibility = true;
                results.fields.Add(f1);
                RespFields f2 = new RespFields();
                f2.FieldID = "2672";
                f2.FieldName = "nameonpan";
                f2.Visibility = true;
                f2.Value = panrawresp.data.full_name;
                results.fields.Add(f2);
                results.remarks = panrawresp.data.status;
                results.Message = panrawresp.data.status;
            }
            catch (Exception ex)
            {

            }
            return results;
        }

        /// <summary>
        /// Checks a vendor GSTIN through the utility service and fills legal name, trade name and
        /// principal address. An exception's full text is put into both remarks and Message.
        /// </summary>
        protected DynamicPostResp CheckVendorGST(PostDynamicRequest myclass)
        {
            DynamicPostResp results = new DynamicPostResp();
            try
            {
                string GSTNum = "";
                string FirstName = "";
                foreach (PostedJson pj in myclass.PostedJson)
                {
                    if (pj.FieldID == "2674")
                        GSTNum = pj.FieldValue;
                    if (pj.FieldID == "1122")
                        FirstName = pj.FieldValue;
                }
                CheckPanRequest panrequest = new CheckPanRequest();
                panrequest.Fname = "";
                panrequest.Mname = "";
                panrequest.Lname = "";
                panrequest.GstNum = GSTNum;
                panrequest.IsUpdate = false;
                panrequest.IsRaw = true;

                string JSON = JsonConvert.SerializeObject(panrequest).ToString();
                string response = Hitthirdpartyapi(JSON, System.Configuration.ConfigurationManager.AppSettings["UtilityURL"] + "api/CommonFunctions/CheckGSTNum");
                CheckGSTResp panrawresp = new CheckGSTResp();
                panrawresp = JsonConvert.DeserializeObject<CheckGSTResp>(response);
                results.fields = new List<RespFields>();
                RespFields f1 = new RespFields();
                f1.FieldID = "2675";
                f1.FieldName = "propname";
                // ToString throws when lgnm is null. The catch then returns an empty field list
                // with the exception text as the message.
                f1.Value = panrawresp.data.data.lgnm.ToString();
                f1.Visibility = true;
                results.fields.Add(f1);

                // Address parts are joined with single spaces in a fixed order: building, number,
                // street, locality, district, state, PIN code. A null part adds nothing, which
                // leaves two spaces in a row.
                string address = panrawresp.data.data.pradr.addr.bnm + " "
                    + panrawresp.data.data.pradr.addr.bno + " "
                    + panrawresp.data.data.pradr.addr.st + " "
                    + panrawresp.data.data.pradr.addr.loc + " "
                    + panrawresp.data.data.pradr.addr.dst + " "
                    + panrawresp.data.data.pradr.addr.stcd + " "
                    + panrawresp.data.data.pradr.addr.pncd;
                RespFields f2 = new RespFields();
                f2.FieldID = "2676";
                f2.FieldName = "clientcompanyname";
                f2.Visibility = true;
                f2.Value = panrawresp.data.data.tradeNam;
                results.fields.Add(f2);
                RespFields f5 = new RespFields();
                f5.FieldID = "1130";
                f5.FieldName = "Supplier Address";
                f5.Visibility = true;
                f5.Value = address;
                results.fields.Add(f5);
                results.remarks = panrawresp.data.sts;
                results.Message = panrawresp.data.sts;
            }
            catch (Exception ex)
            {
                results.remarks = ex.ToString();
                results.Message = ex.ToString();
            }
            return results;
        }

        /// <summary>
        /// Same GSTIN lookup as CheckVendorGST but for a party form. It maps trade name to Company
        /// Name and legal name to Legal Name, and adds the principal address. Legal name is copied
        /// without ToString, so a null value passes through instead of throwing.
        /// </summary>
        protected DynamicPostResp CheckPartyGST(PostDynamicRequest myclass)
        {
            DynamicPostResp results = new DynamicPostResp();
            try
            {
                string GSTNum = "";
                string FirstName = "";
                foreach (PostedJson pj in myclass.PostedJson)
                {
                    if (pj.FieldID == "1684")
                        GSTNum = pj.FieldValue;
                }
                CheckPanRequest panrequest = new CheckPanRequest();
                panrequest.Fname = "";
                panrequest.Mname = "";
                panrequest.Lname = "";
                panrequest.GstNum = GSTNum;
                panrequest.IsUpdate = false;
                panrequest.IsRaw = true;

                string JSON = JsonConvert.SerializeObject(panrequest).ToString();
                string response = Hitthirdpartyapi(JSON, System.Configuration.ConfigurationManager.AppSettings["UtilityURL"] + "api/CommonFunctions/CheckGSTNum");
                CheckGSTResp panrawresp = new CheckGSTResp();
                panrawresp = JsonConvert.DeserializeObject<CheckGSTResp>(response);
                // The list is created before any reply field is read, so a failed parse returns an
                // empty list, with the exception text in remarks and Message.
                results.fields = new List<RespFields>();

                string address = panrawresp.data.data.pradr.addr.bnm + " "
                    + panrawresp.data.data.pradr.addr.bno + " "
                    + panrawresp.data.data.pradr.addr.st + " "
                    + panrawresp.data.data.pradr.addr.loc + " "
                    + panrawresp.data.data.pradr.addr.dst + " "
                    + panrawresp.data.data.pradr.addr.stcd + " "
                    + panrawresp.data.data.pradr.addr.pncd;

                RespFields f2 = new RespFields();
                f2.FieldID = "1683";
                f2.FieldName = "Company Name";
                f2.Visibility = true;
                f2.Value = panrawresp.data.data.tradeNam;
                results.fields.Add(f2);
                RespFields f3 = new RespFields();
                f3.FieldID = "2708";
                f3.FieldName = "Legal Name";
                f3.Visibility = true;
                f3.Value = panrawresp.data.data.lgnm;
                results.fields.Add(f3);
                RespFields f5 = new RespFields();
                f5.FieldID = "2718";
                f5.FieldName = "Company Address";
                f5.Visibility = true;
                f5.Value = address;
                results.fields.Add(f5);
                results.remarks = panrawresp.data.sts;
                results.Message = panrawresp.data.sts;
            }
            catch (Exception ex)
            {
                results.remarks = ex.ToString();
                results.Message = ex.ToString();
            }
            return results;
        }
    }
}
