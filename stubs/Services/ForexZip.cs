// Stand-in for the utility API's LRS zip maker (UtilityURL's api/Forex/Generatezip, /utility): for an enquiry
// it makes the LRS declaration zip and the AD form, keeps them in the file server's store (Files.cs) under
// Forex/<enquiry>/, where GET /files/<path> gives them, stores their links on FOREX's ForexEnquiry (MariaDB,
// 127.0.0.1:13306, as run.sh starts it) and answers them; no enquiry is refused.
using System.IO;
using System.IO.Compression;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using MySqlConnector;

namespace ServicesStandIn
{
    public static class ForexZip
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/utility/api/Forex/Generatezip", (HttpRequest request, string Enquiryno) =>
            {
                if (string.IsNullOrWhiteSpace(Enquiryno)) return Results.BadRequest(new { Message = "Enquiryno is needed" });
                string folder = "Forex/" + Enquiryno + "/", adform = "Form A2 (AD) for enquiry " + Enquiryno;
                using (var zip = new MemoryStream())
                {
                    using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                    using (var writer = new StreamWriter(archive.CreateEntry("LRS_" + Enquiryno + ".txt").Open()))
                        writer.Write("LRS declaration for enquiry " + Enquiryno);
                    Files.Stored[folder + "LRS.zip"] = zip.ToArray();
                }
                Files.Stored[folder + "ADForm.txt"] = Encoding.UTF8.GetBytes(adform);
                string files = request.Scheme + "://" + request.Host + "/files/" + folder;
                using (var connection = new MySqlConnection("Server=127.0.0.1;Port=13306;User ID=root;Password=;SslMode=None;Database=FOREX"))
                using (var command = new MySqlCommand("UPDATE ForexEnquiry SET lrslink = @l, Adformlink = @a WHERE Enquiryno = @e", connection))
                {
                    command.Parameters.AddWithValue("@l", files + "LRS.zip");
                    command.Parameters.AddWithValue("@a", files + "ADForm.txt");
                    command.Parameters.AddWithValue("@e", Enquiryno);
                    connection.Open();
                    command.ExecuteNonQuery();
                }
                return Results.Ok(new { Enquiryno, Lrslink = files + "LRS.zip", Adformlink = files + "ADForm.txt" });
            });
        }
    }
}
