/*
 * Renders the dashboard view for any user CustomAuthorize admits, with no role list.
 */
using DorveNor.Handlers;
using System.Web.Mvc;

namespace DorveNor.Controllers
{
    [CustomAuthorize]
    public class dashboardController : Controller
    {
        // GET: dashboard
        public ActionResult Index()
        {

            return View();
        }
    }
}
