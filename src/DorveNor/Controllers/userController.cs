/*
 * Lists pending or active users and edits one user, for the Admin role only. Both list actions
 * render the shared viewuser view with a different user type and heading. Editing loads the user
 * and keeps a back URL. A successful save redirects there, and any other outcome reloads the user
 * and shows the form again.
 */
using CommonFunc;
using DorveNor.Handlers;
using DorveNor.Models.User;
using System.Web.Mvc;

namespace DorveNor.Controllers
{
    [CustomAuthorize(Roles = "Admin")]
    public class userController : Controller
    {
        public ActionResult pendingusers()
        {
            // UserType 0 is paired with pending users and 1 with active ones.
            return viewuser(0, "Pending users");
        }

        public ActionResult activeusers()
        {
            return viewuser(1, "Active users");
        }

        private ActionResult viewuser(int UserType, string PageHeading)
        {
            UserModel um = new UserModel();
            um.UserType = UserType;
            um.PageHeading = PageHeading;
            um.dtUser = um.ViewUser();
            return View("viewuser", um);
        }

        public ActionResult edituser(int id)
        {
            UserModel um = new UserModel();
            um.ID = id;
            // The back URL is set before loading, so a user that FillData can't load is redirected
            // there.
            um.backUrl = um.RedirectUrl();
            if (!um.FillData()) { return Redirect(um.backUrl); }
            return View(um);
        }

        [HttpPost]
        public ActionResult edituser(UserModel um, int id, string btnsubmit)
        {
            // Clears posted state so the reloaded values and the alert are what the view renders.
            ModelState.Clear();
            um.ID = id;
            if (btnsubmit == "Submit")
            {
                // Validation runs here in the controller, while the position and candidate models
                // validate inside their own SaveData.
                validate V = ValidationFunc.ValidateModelData<UserModel>(um);
                if (!V.isValid)
                {
                    um.alert(V.Message, false);
                }
                else
                {
                    um.SaveData();
                    // backUrl arrives with the posted model. When it is missing, RedirectUrl is
                    // computed again.
                    if (um.MessageType == "success") { return Redirect(um.backUrl ?? um.RedirectUrl()); }
                }
            }
            // Reached when validation fails, the save fails, or the button wasn't Submit.
            um.FillData();
            return View(um);
        }
    }
}
