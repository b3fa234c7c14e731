/*
 * Shows and saves applicant comments under /applicants/comments/{ApplicantID}/{CommentID}, open to
 * any user CustomAuthorize admits without a role list. A missing CommentID goes straight to
 * BasicFunc.ToInt32. A non-numeric one sends the user to the applicant list.
 */
using System.Web;
using System.Web.Mvc;
using DorveNor.Handlers;
using CommonFunc;
using DorveNor.Models.Applicants;

namespace DorveNor.Controllers
{
    [CustomAuthorize]
    public class commentsController : Controller
    {
        // GET: comments

        [Route("~/applicants/comments/{ApplicantID}/{CommentID?}")]
        public ActionResult addcomments(int ApplicantID, string CommentID)
        {

            ApplicantsComment ac = new ApplicantsComment();
            ac.ApplicantID = ApplicantID;
            if (CommentID != null)
            {
                if (!CheckFunc.IsNumeric(CommentID))
                {
                    return RedirectToAction("index", "applicants");
                }

            }
            ac.CommentID = BasicFunc.ToInt32(CommentID);

            // A false result from FillData sends the user to the applicant list instead of showing
            // the form.
            bool res = ac.FillData();

            if (!res) { return RedirectToAction("index", "applicants"); }
            return View(ac);
        }

        [HttpPost]
        [Route("~/applicants/comments/{ApplicantID}/{CommentID?}")]
        public ActionResult addcomments(ApplicantsComment ac, int ApplicantID, string CommentID, string btnsubmit)
        {
            ac.ApplicantID = ApplicantID;
            if (CommentID != null)
            {
                if (!CheckFunc.IsNumeric(CommentID))
                {
                    return RedirectToAction("index", "applicants");
                }

            }
            ac.CommentID = BasicFunc.ToInt32(CommentID);

            // After a post, FillData runs whether or not a save happened, and its result is not
            // checked, so the page is always re-rendered.
            if (btnsubmit == "Submit")
            {                
                ac.SaveData();
            }            
            ac.FillData();
            return View(ac);
        }


    }
}
