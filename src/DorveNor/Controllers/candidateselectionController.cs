/*
 * Drives two decision screens for a position. select, for Admin and Recruiter, saves the selection
 * or moves a candidate through a Reject_<id> button. approve, for Admin and User, approves or
 * rejects one candidate through Approve_<id> or Reject_<id>. A non-positive position id redirects
 * to /position/viewposition. Each view is preceded by FillData so the lists show any change just
 * made. A MessageType of "danger" read back from the model stops further processing.
 */
using CommonFunc;
using DorveNor.Models.CandidatePool;
using System.Web.Mvc;
using DorveNor.Handlers;
using DorveNor.Models.CandidateSelection;

namespace DorveNor.Controllers
{
    public class candidateselectionController : Controller
    {
        [CustomAuthorize(Roles = "Admin, Recruiter")]
        public ActionResult select(int id)
        {
            SelectionModel sm = new SelectionModel();
            if (id > 0)
            {
                sm.PositionID = id;
            }
            else
            {
                return Redirect("/position/viewposition");
            }
            sm.FillData();
            return View(sm);
        }

        [CustomAuthorize(Roles = "Admin, Recruiter")]
        [HttpPost]
        public ActionResult select(SelectionModel sm, int id, string btnSubmit, string btnReject)
        {
            // When model validation fails, no button is handled and the page is refilled and shown
            // again.
            if (ModelState.IsValid)
            {

                if (id > 0)
                {
                    sm.PositionID = id;
                }
                else
                {
                    return Redirect("/position/viewposition");
                }

                if (btnSubmit == "Submit")
                {
                    sm.SaveData();
                    // A failed save returns at once, so a Reject button in the same post is not
                    // processed.
                    if (sm.MessageType == "danger")
                    {
                        sm.FillData();
                        return View(sm);
                    }
                }

                // "Reject_12" yields candidate 12 for MoveToSelect. A value with no id part gives
                // 0 and raises an alert.
                if ((btnReject != null) && (btnReject.Length > 0) && (btnReject.Split('_')[0] == "Reject"))
                {
                    string[] btnParts = btnReject.Split('_');
                    int candidateID = (btnParts.Length > 1 ? BasicFunc.ToInt32(btnParts[1]) : 0);
                    if (candidateID == 0) { sm.alert("Alert! Please try again", false); }
                    sm.MoveToSelect(candidateID);
                }

                


            }
            sm.FillData();
            return View(sm);
        }

        /// <summary>
        /// Loads the approval view for a positive position id. Any other id goes back to the
        /// position list.
        /// </summary>
        [CustomAuthorize(Roles = "Admin, User")]
        public ActionResult approve(int id)
        {
            ApprovalModel am = new ApprovalModel();
            if (id > 0)
            {
                am.PositionID = id;
            }
            else
            {
                return Redirect("/position/viewposition");
            }
            am.FillData();
            return View(am);
        }

        [CustomAuthorize(Roles = "Admin, User")]
        [HttpPost]
        public ActionResult approve(ApprovalModel am, int id, string btnApprove, string btnReject)
        {
            if (ModelState.IsValid)
            {

                if (id > 0)
                {
                    am.PositionID = id;
                }
                else
                {
                    return Redirect("/position/viewposition");
                }

                // Approve is handled before Reject within one post. For "Approve_9", ApproveCand
                // gets 9. A "danger" result refills and returns before any Reject value is looked
                // at.
                if ((btnApprove != null) && (btnApprove.Length > 0) && (btnApprove.Split('_')[0] == "Approve"))
                {
                    string[] btnParts = btnApprove.Split('_');
                    int candidateID = (btnParts.Length > 1 ? BasicFunc.ToInt32(btnParts[1]) : 0);
                    if (candidateID == 0) { am.alert("Alert! Please try again", false); }


                    am.ApproveCand(candidateID);
                    if (am.MessageType == "danger")
                    {
                        am.FillData();
                        return View(am);
                    }
                }

                if ((btnReject != null) && (btnReject.Length > 0) && (btnReject.Split('_')[0] == "Reject"))
                {
                    string[] btnParts = btnReject.Split('_');
                    int candidateID = (btnParts.Length > 1 ? BasicFunc.ToInt32(btnParts[1]) : 0);
                    if (candidateID == 0) { am.alert("Alert! Please try again", false); }
                    am.RejectCand(candidateID);

                }


            }
            // Reached after a button action or an invalid model state, so the view is built from
            // freshly loaded data.
            am.FillData();
            return View(am);
        }

    }
}
