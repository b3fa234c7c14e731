/*
 * Manages the candidate pool, and the class-level attribute limits every action to Admin and
 * Recruiter. addcandidate creates or edits a CandidateModel keyed by the optional id, while
 * viewcandidate lists candidates and handles search, reset and download posts. Saving and listing
 * are left to the model; the controller sets CandidateID and picks a view or redirect from the
 * model's MessageType.
 */
using CommonFunc;
using DorveNor.Handlers;
using DorveNor.Models.CandidatePool;
using System.Web.Mvc;

namespace DorveNor.Controllers
{
    [CustomAuthorize(Roles = "Admin, Recruiter")]
    public class candidateController : Controller
    {
        // GET: addcandidate
        public ActionResult addcandidate(string id)
        {
            CandidateModel cm = new CandidateModel();
            if ((id != null) && (id != ""))
            {
                cm.CandidateID = int.Parse(id);
                bool res = cm.Filldata();
                if (!res) { return RedirectToAction("viewcandidate", "candidate"); }
            }
            return View(cm);
        }

        [HttpPost]
        public ActionResult addcandidate(CandidateModel cm, string btnsubmit, string id)
        {
            // Clearing ModelState makes the HTML helpers render the values set on the model in
            // this action, such as those from Filldata, instead of the posted form values.
            ModelState.Clear();
            if ((id != null) && (id != ""))
            {
                cm.CandidateID = int.Parse(id);
            }
            else
            {
                // No id marks a new candidate, with CandidateID 0.
                cm.CandidateID = 0;
            }

            if (btnsubmit == "Submit")
            {
               
                cm.SaveData();
                if (cm.MessageType == "success")
                {
                    return RedirectToAction("viewcandidate", "candidate");
                }
            }

            // After a failed save or a post without Submit, an existing candidate is reloaded with
            // Filldata before re-rendering. A new candidate skips this step.
            if (cm.CandidateID > 0)
            {
                cm.Filldata();
            }
            return View(cm);
        }

        public ActionResult viewcandidate()
        {
            CandidateModel cm = new CandidateModel();
            cm.dtCandidate = cm.viewcandidate("");
            return View(cm);
        }

        [HttpPost]
        public ActionResult viewcandidate(CandidateModel cm,string btnDownload,string btnSearch,string btnReset)
        {

            // The full list is loaded first, so a post with no recognised button still shows rows.
            // Download refreshes the list from SearchCandidate afterwards. When several buttons
            // match, the last branch sets dtCandidate.
            cm.dtCandidate = cm.viewcandidate("");
            if (btnDownload == "Download")
            {
                cm.DownloadCandidate();
                cm.dtCandidate = cm.SearchCandidate();

            }
            if (btnSearch == "Search")
            {
                cm.dtCandidate = cm.SearchCandidate();
            }
            if (btnReset == "Reset")
            {
                cm.dtCandidate = cm.resetSearchCandidate();
            }
            return View(cm);
        }
    }
}
