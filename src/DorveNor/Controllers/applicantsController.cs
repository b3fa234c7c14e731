/*
 * Serves the applicant pages. GET actions build an ApplicantsDetail or InterviewInputs model, load
 * its table or fields and render the view. POST actions rebind the posted model, restore ids from
 * the route, run the requested button action and reload the data before rendering. String ids are
 * checked with CheckFunc.IsNumeric, and a non-numeric value redirects to a listing. The
 * interviewer-input and edit actions take integer route ids and need them to be positive. Row
 * buttons carry the candidate id in their posted value, so one form can act on any row.
 */
using CommonFunc;
using System;
using System.Web;
using System.Web.Mvc;
using DorveNor.Handlers;
using DorveNor.Models.Applicants;

namespace DorveNor.Controllers

{ 
    public class applicantsController : Controller
    {
        // GET: applicants
        [CustomAuthorize(Roles = "Admin, Recruiter")]
        public ActionResult Index(string id)
        {
            // An empty or missing id is allowed and falls through to BasicFunc.ToInt32. Only an id
            // that is present but not numeric is sent back to the list with an empty id.
            if ((id != null) && (id != ""))
            {
                if (!CheckFunc.IsNumeric(id))
                {
                    return RedirectToAction("index", "applicants", new { id = "" });
                }
            }
            ApplicantsDetail ad = new ApplicantsDetail();
            ad.dtApplicant = ad.DisplayApplicants(BasicFunc.ToInt32(id));
            // An empty result redirects only when the model's PositionID is positive after
            // DisplayApplicants. An empty list with no position is still rendered rather than sent
            // back to /applicants again.
            if (((ad.dtApplicant == null) || (ad.dtApplicant.Rows.Count == 0)) && (ad.PositionID > 0))
            {
                return Redirect("/applicants");
            }
            return View(ad);
        }
                
        [CustomAuthorize(Roles = "Admin, Recruiter")]
        [HttpPost]
        public ActionResult Index(ApplicantsDetail ad, string id, string btnActivate)
        {
            if ((id != null) && (id != ""))
            {
                if (!CheckFunc.IsNumeric(id))
                {
                    return RedirectToAction("position", "applicants");
                }
                // The route id overrides any PositionID posted in the form, so the position
                // handled follows the URL.
                ad.PositionID = BasicFunc.ToInt32(id);
            }

            //reopen applicant
            if ((btnActivate != null) && (btnActivate.Length > 0) && (btnActivate.Split('_')[0] == "Activate"))
            {
                string[] btnParts = btnActivate.Split('_');
                int candidateID = (btnParts.Length > 1 ? BasicFunc.ToInt32(btnParts[1]) : 0);
                ad.ActivatereOpenApplicant(candidateID);
                // A value such as "Activate" with no id part gives candidateID 0, which also
                // raises an alert on the model.
                if (candidateID == 0) { ad.alert("Alert! Please try again", false); }
            }

            
             // The table is rebuilt after any reactivation so the rows reflect the change. This
             // uses DisplayApplicantsByPosition, unlike the GET's DisplayApplicants, and an empty
             // result leaves for the position list.
             ad.dtApplicant = ad.DisplayApplicantsByPosition(BasicFunc.ToInt32(id));
            if ((ad.dtApplicant == null) || (ad.dtApplicant.Rows.Count == 0))
            {
                return RedirectToAction("position", "applicants");
            }
            return View(ad);
        }


        /// <summary>
        /// Same id screening as Index, but it lists through DisplayApplicantsByPosition and also
        /// admits the User role. A non-numeric id, or an empty list for a positive position,
        /// redirects to position with an empty id.
        /// </summary>
        [CustomAuthorize(Roles = "Admin, Recruiter,User")]
        public ActionResult position(string id)
        {
            if ((id != null) && (id != ""))
            {
                if (!CheckFunc.IsNumeric(id))
                {
                    return RedirectToAction("position", "applicants", new { id = "" });
                }
            }
                ApplicantsDetail ad = new ApplicantsDetail();
            ad.dtApplicant = ad.DisplayApplicantsByPosition(BasicFunc.ToInt32(id));
            if (((ad.dtApplicant == null) || (ad.dtApplicant.Rows.Count == 0)) && (ad.PositionID > 0))
            {
                return RedirectToAction("position", "applicants", new { id = "" });
            }
            return View(ad);
        }

        [CustomAuthorize(Roles = "Admin, Recruiter,User")]
        [HttpPost]
        public ActionResult position(ApplicantsDetail ad, string id, string btnActivate)
        {
            if ((id != null) && (id != ""))
            {
                if (!CheckFunc.IsNumeric(id))
                {
                    return RedirectToAction("position", "applicants");
                }
                ad.PositionID = BasicFunc.ToInt32(id);
            }

            //reopen applicant
            if ((btnActivate != null) && (btnActivate.Length > 0) && (btnActivate.Split('_')[0] == "Activate"))
            {
                string[] btnParts = btnActivate.Split('_');
                int candidateID = (btnParts.Length > 1 ? BasicFunc.ToInt32(btnParts[1]) : 0);
                ad.ActivatereOpenApplicant(candidateID);
                if (candidateID == 0) { ad.alert("Alert! Please try again", false); }
            }

            
                ad.dtApplicant = ad.DisplayApplicantsByPosition(BasicFunc.ToInt32(id));
            if ((ad.dtApplicant == null) || (ad.dtApplicant.Rows.Count == 0))
            {
                return RedirectToAction("position", "applicants");
            }
            return View(ad);
        }

        /// <summary>
        /// The route pins ApplicantID to an integer, and zero or negative values return to the
        /// applicant list. The id is stored on InterviewInputs as a string before
        /// DisplayApplicantsStatus loads the applicant's status.
        /// </summary>
        [CustomAuthorize(Roles = "Admin, User")]
        [Route("~/applicants/Interviewerinputs/{ApplicantID}")]
        public ActionResult Interviewerinputs(int ApplicantID)
        {
            InterviewInputs inp = new InterviewInputs();            
            if (ApplicantID > 0)
            {
                inp.ApplicantID = ApplicantID.ToString();                
                inp.DisplayApplicantsStatus();
            }
            else
            {
                return RedirectToAction("index", "applicants");
            }

            return View(inp);
        }

        [HttpPost]
        [Route("~/applicants/Interviewerinputs/{ApplicantID}")]
        [CustomAuthorize(Roles = "Admin, User")]
        public ActionResult Interviewerinputs(InterviewInputs inp, int ApplicantID, string btnsubmit)
        {            
            if (ApplicantID > 0)
            {
                inp.ApplicantID = ApplicantID.ToString();
                
            }
            else
            {
                return RedirectToAction("index", "applicants");
            }

            // Only the Submit button saves. DisplayApplicantsStatus runs after SaveData, so the
            // view shows the state as saved.
            if (btnsubmit == "Submit")
            {
                inp.SaveData();
                
            }

            inp.DisplayApplicantsStatus();

            return View(inp);
        }

        /// <summary>
        /// Both route values must be positive. A false result from FillData also sends the user
        /// back to the applicant list.
        /// </summary>
        [CustomAuthorize(Roles = "Admin, Recruiter")]
        [Route("~/applicants/edit/{PositionID}/{candidateID}")]
        public ActionResult edit(int PositionID, int candidateID)
        {

            ApplicantsDetail ad = new ApplicantsDetail();
            if ((PositionID > 0) && (candidateID > 0))
            {
                ad.CandidateID = candidateID;
                ad.PositionID = PositionID;
                bool res = ad.FillData();
                if (!res) { return RedirectToAction("index", "applicants"); }

            }
            else
            {
                return RedirectToAction("index", "applicants");
            }



            return View(ad);
        }

        [HttpPost]
        [Route("~/applicants/edit/{PositionID}/{candidateID}")]
        [CustomAuthorize(Roles = "Admin, Recruiter")]
        public ActionResult edit(ApplicantsDetail ad, int PositionID, int candidateID, string btnSubmit)
        {

            if ((PositionID > 0) && (candidateID > 0))
            {
                ad.CandidateID = candidateID;
                ad.PositionID = PositionID;
            }
            else
            {
                return RedirectToAction("index", "applicants");
            }

            // A save whose MessageType is "success" ends on the selection page for the position,
            // e.g. /candidateselection/select/7 for PositionID 7. Otherwise FillData runs and the
            // form is shown again with the model's message.
            if (btnSubmit == "Submit")
            {
                ad.SaveData();
                if (ad.MessageType == "success")
                {
                    return Redirect("/candidateselection/select/" + PositionID);
                }
            }

            bool res = ad.FillData();

            // If FillData fails on a post, the user lands on the selection page rather than the
            // applicant list the GET uses.
            if (!res) { return Redirect("/candidateselection/select/" + PositionID); }

            return View(ad);
        }       

    }
}
