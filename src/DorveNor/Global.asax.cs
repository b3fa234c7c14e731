/*
 * At application start, sets en-US as the default thread culture so numbers format with a period
 * decimal separator, then registers areas before the application routes.
 */
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Globalization;
using System.Web.Routing;
using System.Web.Mvc;

namespace DorveNor
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CreateSpecificCulture("en-US"); //To show decimal places
            AreaRegistration.RegisterAllAreas();
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
