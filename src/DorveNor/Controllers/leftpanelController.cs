/*
 * Returns the left panel page and, through leftmenu, a partial view for embedding in other pages.
 * Neither action has an authorization attribute.
 */
using DorveNor.Handlers;
using System;
using System.Web;
using System.Web.Mvc;


namespace DorveNor.Controllers
{
    public class leftpanelController : Controller
    {
        // GET: leftpanel
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult leftmenu()
        {
            return PartialView();
        }
    }
}
