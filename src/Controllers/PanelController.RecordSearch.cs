/*
 * Serves an authorized POST search. The posted user id must match the signed-in identity; the code
 * then looks up the user's company "PARTY" record through UserAuthentication, runs the search
 * scoped by that record's Aldevex value, and returns the named result tables.
 */
using AdminPanelAPI.Models;
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/SearchData")]
        public HttpResponseMessage SearchData(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            DataSet resultset = new DataSet();
            // Both sides are uppercased, so "abc" matches "ABC". On a mismatch no lookup runs.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication repo = new UserAuthentication();
                DataTable active = new DataTable();
                active = repo.GetYatraname(myclass.Company, myclass.Userid,"PARTY");
                // Takes the first row's trip; an empty result gets a not-found response.
                if (active == null || active.Rows.Count == 0)
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, "No trip found");
                }
                string Aldevex = active.Rows[0]["Aldevex"].ToString();
                // The search combines the user id, the first row's Aldevex, and the posted input
                // type and value.
                resultset = repo.GetSearchData(myclass.Userid, Aldevex, myclass.InputType, myclass.Value);
                // An APPROVAL search names two tables, so its result set needs at least two. Other
                // input types name only the first.
                if (myclass.InputType.ToUpper()=="APPROVAL")  {
                    resultset.Tables[0].TableName = "SearchData";
                    resultset.Tables[1].TableName = "SearchFiles";
                }
                else {
                    resultset.Tables[0].TableName = "SearchData";
                }
                    return Request.CreateResponse(HttpStatusCode.Created, resultset);
            }
            else
            {
                // A mismatched user still gets status Created, with a message instead of data.
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
            }
        }
    }
}
