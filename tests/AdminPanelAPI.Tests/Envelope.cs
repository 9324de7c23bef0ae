/*
 * Builds and reads the request and response envelope exactly as the API does, so tests can send
 * sealed text and check sealed answers. Seal compresses and then encrypts, and Open undoes the
 * same steps in reverse order. Both use one key, which is read once from the nearest Web.config
 * above the test binaries.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace AdminPanelAPI.Tests
{
    // The API's envelope as a client builds it: UTF-8 text, gzip, AES with the shared key (appSettings
    // PrivateKey) and a zero IV, then base64.
    public static class Envelope
    {
        /// <summary>
        /// The key is the UTF-8 bytes of the config value. AES accepts only 16, 24 or 32 bytes, so
        /// a key of any other length makes setting aes.Key throw.
        /// </summary>
        private static readonly byte[] Key = Encoding.UTF8.GetBytes(ReadPrivateKey());

        public static string Seal(string text)
        {
            var packed = new MemoryStream();
            // The gzip stream must be disposed before packed.ToArray(). Disposing writes the final
            // compressed block and footer; reading the buffer earlier would give a truncated
            // stream.
            using (var gzip = new GZipStream(packed, CompressionMode.Compress))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                gzip.Write(bytes, 0, bytes.Length);
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = new byte[16];
                byte[] plain = packed.ToArray();
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Open(string sealedText)
        {
            byte[] cipher = Convert.FromBase64String(sealedText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = new byte[16];
                // TransformFinalBlock removes the padding that Seal's encryptor added, leaving
                // exactly the gzip bytes.
                byte[] packed = aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length);
                using (var gzip = new GZipStream(new MemoryStream(packed), CompressionMode.Decompress))
                using (var reader = new StreamReader(gzip, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }

        private static string ReadPrivateKey()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs one parent folder at a time from the test output folder until it finds a
            // Web.config.
            while (!File.Exists(Path.Combine(dir.FullName, "Web.config")))
                dir = dir.Parent;
            // First throws if no add element has the key PrivateKey.
            return XDocument.Load(Path.Combine(dir.FullName, "Web.config")).Descendants("add")
                .First(e => (string)e.Attribute("key") == "PrivateKey").Attribute("value").Value;
        }
    }
}
