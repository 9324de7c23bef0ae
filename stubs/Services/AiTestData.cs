// Stand-in for the AI test-data service (UtilityExampleURL's api/Test/testdata, /utility): takes a
// mail of a mailbox's inbox table (msgnum, tablename, ai) for AI processing, counts how often each
// mail was taken and answers that count.
using System;
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class AiTestData
    {
        private static readonly ConcurrentDictionary<string, int> Taken = new ConcurrentDictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public static void Map(WebApplication app)
        {
            app.MapGet("/utility/api/Test/testdata", (string msgnum, string tablename, string ai) =>
            {
                if (string.IsNullOrEmpty(msgnum) || string.IsNullOrEmpty(tablename))
                    return Results.BadRequest(new { Message = "msgnum and tablename are needed" });
                int count = Taken.AddOrUpdate(tablename + "/" + msgnum, 1, (_, n) => n + 1);
                Program.Log("testdata: " + tablename + " mail " + msgnum + " ai " + ai + " taken " + count);
                return Results.Ok(new { msgnum, tablename, ai, Taken = count });
            });
        }
    }
}
