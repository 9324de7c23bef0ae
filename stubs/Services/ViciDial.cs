// Stand-in for ViciDial's agent API (ViciDialURL, /vicidial/agc/api.php): keeps each agent's state
// in memory (paused or not, the number on the line) and carries out external_pause (PAUSE, RESUME),
// external_dial (only while paused), external_hangup (only with a call on the line) and
// external_status, answering "SUCCESS: ..." or "ERROR: ..." as text. Its non-agent API
// (viciurl, /vicidial/non_agent_api.php) answers agent_stats_export: a header line, then one
// "user|name|group|calls|login minutes:seconds" line per agent first seen in the asked period, logged
// in since then.
using System.Collections.Concurrent;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class ViciDial
    {
        private class Agent { public bool Paused; public string Number; public string Status; public System.DateTime FirstSeen = System.DateTime.Now; }

        private static readonly ConcurrentDictionary<string, Agent> Agents = new ConcurrentDictionary<string, Agent>();

        public static void Map(WebApplication app)
        {
            app.MapMethods("/vicidial/agc/api.php", new[] { "GET", "POST" }, (HttpRequest request) => Results.Text(Run(request.Query)));
            app.MapMethods("/vicidial/non_agent_api.php", new[] { "GET", "POST" }, (HttpRequest request) => Results.Text(Stats(request.Query)));
        }

        private static string Stats(IQueryCollection q)
        {
            if (string.IsNullOrEmpty(q["user"]) || string.IsNullOrEmpty(q["pass"])) return "ERROR: Invalid username or password";
            if (q["function"] != "agent_stats_export") return "ERROR: function not valid - " + q["function"];
            if (!System.DateTime.TryParse(q["datetime_start"], out System.DateTime from) || !System.DateTime.TryParse(q["datetime_end"], out System.DateTime to))
                return "ERROR: datetime_start and datetime_end are required";
            var lines = Agents.Where(a => (string.IsNullOrEmpty(q["agent_user"]) || a.Key == q["agent_user"]) && a.Value.FirstSeen >= from && a.Value.FirstSeen <= to)
                .Select(a => { int seconds = (int)(System.DateTime.Now - a.Value.FirstSeen).TotalSeconds; return a.Key + "|" + a.Key + "|AGENTS|0|" + seconds / 60 + ":" + (seconds % 60).ToString("00"); });
            return "user|full_name|user_group|calls|login_time\n" + string.Concat(lines.Select(l => l + "\n"));
        }

        private static string Run(IQueryCollection q)
        {
            string user = q["agent_user"], function = q["function"], value = q["value"];
            // Any non-empty user and pass are taken, where ViciDial checks them against its users.
            if (string.IsNullOrEmpty(q["user"]) || string.IsNullOrEmpty(q["pass"])) return "ERROR: Invalid username or password";
            if (string.IsNullOrEmpty(user)) return "ERROR: agent_user is not logged in";
            // Any agent_user counts as logged in and gets a fresh state on first use, where
            // ViciDial answers an error for an agent who is not logged in.
            var agent = Agents.GetOrAdd(user, _ => new Agent());
            lock (agent)
            {
                switch (function)
                {
                    case "external_pause":
                        if (value != "PAUSE" && value != "RESUME") return "ERROR: external_pause not valid - " + value + "|" + user;
                        agent.Paused = value == "PAUSE";
                        return "SUCCESS: external_pause function set - " + value + "|" + user;
                    case "external_dial":
                        if (string.IsNullOrEmpty(value) || !value.All(char.IsDigit)) return "ERROR: external_dial not valid - " + value + "|" + user;
                        if (!agent.Paused) return "ERROR: agent_user is not paused - " + user;
                        if (agent.Number != null) return "ERROR: agent_user is in a call - " + user + "|" + agent.Number;
                        agent.Number = value;
                        return "SUCCESS: external_dial function set - " + value + "|" + user + "|" + q["vendor_lead_code"];
                    case "external_hangup":
                        if (agent.Number == null) return "ERROR: agent_user has no call to hang up - " + user;
                        string number = agent.Number;
                        agent.Number = null;
                        return "SUCCESS: external_hangup function set - " + number + "|" + user;
                    case "external_status":
                        if (string.IsNullOrEmpty(value)) return "ERROR: external_status not valid|" + user;
                        agent.Status = value;
                        return "SUCCESS: external_status function set - " + value + "|" + user;
                    default:
                        return "ERROR: function not valid - " + function;
                }
            }
        }
    }
}
