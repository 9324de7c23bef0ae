// Stand-in for ViciDial's agent API (ViciDialURL, /vicidial/agc/api.php): keeps each agent's state
// in memory (paused or not, the number on the line) and carries out external_pause (PAUSE, RESUME),
// external_dial (only while paused), external_hangup (only with a call on the line) and
// external_status, answering "SUCCESS: ..." or "ERROR: ..." as text.
using System.Collections.Concurrent;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class ViciDial
    {
        private class Agent { public bool Paused; public string Number; public string Status; }

        private static readonly ConcurrentDictionary<string, Agent> Agents = new ConcurrentDictionary<string, Agent>();

        public static void Map(WebApplication app)
        {
            app.MapMethods("/vicidial/agc/api.php", new[] { "GET", "POST" }, (HttpRequest request) => Results.Text(Run(request.Query)));
        }

        private static string Run(IQueryCollection q)
        {
            string user = q["agent_user"], function = q["function"], value = q["value"];
            if (string.IsNullOrEmpty(q["user"]) || string.IsNullOrEmpty(q["pass"])) return "ERROR: Invalid username or password";
            if (string.IsNullOrEmpty(user)) return "ERROR: agent_user is not logged in";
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
