/*
 * Sets up Web API so that routes come from attributes on controllers and replies go out as JSON
 * rather than XML.
 */
using System.Net.Http.Headers;
using System.Web.Http;

namespace AdminPanelAPI
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();
            config.Formatters.Remove(config.Formatters.XmlFormatter);
            // A client that asks for text/html, as a browser does, still gets the JSON formatter's
            // output.
            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
        }
    }
}
