/*
 * Renders the home view, limited by CustomAuthorize to the roles listed as "1,2".
 */
using DorveNor.Handlers;
using System.Web.Mvc;

namespace DorveNor.Controllers
{

    [CustomAuthorize(Roles = "1,2")]
    public class homeController : Controller
    {
        // GET: home
        public ActionResult Index()
        {

            return View();
        }
    }
}
