/*
 * Two calls to the enc_decp endpoint: one encrypts a string for the demo user and decrypts it
 * back, and the other expects an empty answer for any other user.
 */
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace AdminPanelAPI.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public async Task EncDecpEncryptsForTheDemoUserAndDecryptsBack()
        {
            const string text = "Invoice 42 for Asha Rao, ₹ 1,250.00";
            var (status, encrypted) = await Site.PostJson("enc_decp", new { Userid = "demo@quavaro", ValueType = "ENCRYPT", Value = text });
            Assert.Equal(HttpStatusCode.Created, status);
            string cipher = (string)encrypted["Resp"];
            Assert.False(string.IsNullOrEmpty(cipher));
            Assert.NotEqual(text, cipher);

            // The user id and ValueType differ in case from the first call. The round trip still
            // succeeds, so the endpoint compares both without regard to case.
            var (status2, decrypted) = await Site.PostJson("enc_decp", new { Userid = "DEMO@quavaro", ValueType = "decrypt", Value = cipher });
            Assert.Equal(HttpStatusCode.Created, status2);
            Assert.Equal(text, (string)decrypted["Resp"]);
        }

        [Fact]
        public async Task EncDecpAnswersAnotherUserWithAnEmptyResp()
        {
            var (status, body) = await Site.PostJson("enc_decp", new { Userid = "someone@else", ValueType = "ENCRYPT", Value = "secret" });
            Assert.Equal(HttpStatusCode.Created, status);
            // The call still answers 201 Created. The only sign of refusal is that Resp is null.
            Assert.Null((string)body["Resp"]);
        }
    }
}
