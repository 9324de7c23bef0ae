/*
 * At application start, runs WebApiConfig.Register once to set up Web API.
 */
using System.Web;
using System.Web.Http;

namespace AdminPanelAPI
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
