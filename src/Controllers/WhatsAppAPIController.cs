/*
 * Sends WhatsApp text messages through the Facebook Graph API messages endpoint for one configured
 * phone number id. SendMessageAsync posts a JSON payload with a bearer token and writes the
 * outcome to the console, swallowing any exception. The GET endpoint starts a fixed test send
 * without awaiting it and returns 200 at once, so the send's result never reaches the caller.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
namespace AdminPanelAPI.Controllers
{
    public class WhatsAppAPIController : ApiController
    {
        private static readonly string accessToken = "YOUR_WHATSAPP_ACCESS_TOKEN";
        private static readonly string phoneNumberId = "YOUR_PHONE_NUMBER_ID";
        /// <summary>
        /// Built once when the type initializes; the setting is concatenated directly with the
        /// version path, so it needs a trailing slash.
        /// </summary>
        private static readonly string apiUrl = System.Configuration.ConfigurationManager.AppSettings["FacebookGraphURL"] + $"v16.0/{phoneNumberId}/messages";
        public static async Task SendMessageAsync(string recipientPhoneNumber, string messageText)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Add("Authorization", $"Bearer {accessToken}");
                    // Serializes to
                    // {"messaging_product":"whatsapp","to":...,"type":"text","text":{"body":...}}.
                    var messagePayload = new
                    {
                        messaging_product = "whatsapp",
                        to = recipientPhoneNumber,
                        type = "text",
                        text = new { body = messageText }
                    };
                    string jsonPayload = Newtonsoft.Json.JsonConvert.SerializeObject(messagePayload);
                    var content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");
                    try
                    {
                        var response = await client.PostAsync(apiUrl, content);
                        // On a non-success status, the response body is read and printed along
                        // with the code.
                        if (response.IsSuccessStatusCode)
                        {
                            Console.WriteLine("Message sent successfully!");
                        }
                        else
                        {
                            var responseContent = await response.Content.ReadAsStringAsync();
                            Console.WriteLine($"Error: {response.StatusCode}, Details: {responseContent}");
                        }
                    }
                    catch (Exception e1)
                    {
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
        [HttpGet]
        [Route("api/Whatsapp/Send")]
        public IHttpActionResult SendText()
        {
            // The task is not awaited, so Ok is returned before the message is posted, and
            // failures are not reported to the caller.
            testfunc();
            return Ok();
        }
        private static async Task testfunc()
        {
            try
            {
                string recipientPhoneNumber = "+915550100199"; // Replace with the recipient's phone number
                string messageText = "Hello, this is a test message from WhatsApp API!";
                await SendMessageAsync(recipientPhoneNumber, messageText);
            }
            catch (Exception OE)
            {
            }
        }
    }
}
