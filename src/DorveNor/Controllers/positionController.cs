/*
 * Serves the position form, its post and the position list to the Admin and Recruiter roles. A
 * non-empty id means editing that position. A successful save goes to the list, and any other
 * outcome shows the form again with the model's message.
 */
using DorveNor.Handlers;
using DorveNor.Models.Position;
using System.Web.Mvc;

namespace DorveNor.Controllers
{
    [CustomAuthorize(Roles = "Admin, Recruiter")]
    public class positionController : Controller
    {
        public ActionResult addposition(string id)
        {
            PositionModel pm = new PositionModel();
            if ((id != null) && (id != ""))
            {
                // int.Parse throws on a non-numeric id. An id with no row sends the user to the
                // list.
                pm.PositionID = int.Parse(id);
                if (!pm.Filldata()) { return RedirectToAction("viewposition", "position"); }
            }
            return View(pm);
        }

        [HttpPost]
        public ActionResult addposition(PositionModel pm, string btnsubmit, string id)
        {
            // Clears posted state so the view renders the model's current values and message
            // instead of the posted ones.
            ModelState.Clear();
            // The id comes from the route, not the form. Without one, PositionID is 0.
            pm.PositionID = ((id != null) && (id != "")) ? int.Parse(id) : 0;
            if (btnsubmit == "Submit")
            {
                pm.SaveData();
                if (pm.MessageType == "success")
                {
                    return RedirectToAction("viewposition", "position");
                }
            }
            return View(pm);
        }

        public ActionResult viewposition()
        {
            PositionModel pm = new PositionModel();
            pm.dtPosition = pm.viewposition();
            return View(pm);
        }
    }
}
