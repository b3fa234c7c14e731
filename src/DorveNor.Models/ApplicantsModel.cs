/*
 * View models for applicants, each using the shared DataLayer instance. ApplicantsDetail lists
 * applicants and edits one applicant's interview date, interviewer and remarks. InterviewInputs
 * records interviewer feedback with a status. ApplicantsComment adds and edits comments. Each
 * class builds its reads from ApplicantsQuery with a where clause appended, and each SaveData runs
 * attribute validation, calls one stored procedure and reports through alert. In ApplicantsDetail,
 * PositionID must be set, by binding or by a Display call, before ActivatereOpenApplicant,
 * FillData or SaveData read it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using System.Web.Mvc;
using CommonFunc;

namespace DorveNor.Models.Applicants
{
    public class ApplicantsDetail : BaseClass
    {
        DataLayer obj = DataLayer.Instance;
        /// <summary>
        /// The query ends in a space and has no where clause, so callers append "where ..." and
        /// then any order by. The left join keeps applicants who have no interviewer yet, with a
        /// null Interviewer.
        /// </summary>
        public const string ApplicantsQuery = "Select t.ApplicantID, t.PositionID, t.CandidateID, t1.CandidateName, t2.PositionName, t.Status, t.InterviewDate, t3.UserName as Interviewer, t.Interviewer as InterviewerID, t.Remarks from tblApplicants t inner join tblCandidate t1 on (t.CandidateID=t1.CandidateID) inner join tblPosition t2 on (t.PositionID=t2.PositionID) left outer join tblUserLogin t3 on (t.Interviewer=t3.UserID) ";
        public int PositionID { get; set; }
        public int CandidateID { get; set; }
        public string CandidateName { get; set; }
        public string PositionName { get; set; }
        [Required(ErrorMessage = "Alert! Enter interview date")]
        public string InterviewDate { get; set; }
        [Required(ErrorMessage = "Alert! Select interviewer")]
        public string ddlInterviewer { get; set; }
        [StringLength(2000, ErrorMessage = "Alert! Remarks are too long")]
        public string Remarks { get; set; }
        public DataTable dtApplicant { get; set; }

        public DataTable DisplayApplicants(int id)
        {
            PositionID = id;
            // An id of 0 or less lists every position. For id 7 the text becomes "...where
            // t.PositionID=7 order by t.ApplicantID desc", so the newest applicants come first.
            return obj.SelectDatatable(ApplicantsQuery + (id > 0 ? "where t.PositionID=" + id : "") + " order by t.ApplicantID desc");
        }

        public DataTable DisplayApplicantsByPosition(int id)
        {
            PositionID = id;
            // Uses the same filter as DisplayApplicants but groups the rows by position name, then
            // candidate name.
            return obj.SelectDatatable(ApplicantsQuery + (id > 0 ? "where t.PositionID=" + id : "") + " order by t2.PositionName, t1.CandidateName");
        }

        /// <summary>
        /// The position comes from the PositionID property rather than a parameter. Setting the
        /// status back to "Selected" is what the tests see as reopening a rejected applicant. A
        /// null result from the procedure counts as failure.
        /// </summary>
        public void ActivatereOpenApplicant(int CandidateID)
        {
            SqlParameter[] _param = new SqlParameter[3];
            _param[0] = new SqlParameter("@PositionID", PositionID);
            _param[1] = new SqlParameter("@CandidateID", CandidateID);
            _param[2] = new SqlParameter("@Status", "Selected");
            if (obj.ExecuteStoreProcedure("proc_tblApplicants_Status", _param) != null) { alert("<b>Success :</b> Applicant reopened.", true); }
            else { alert("<b>Error :</b> Please try again later.", false); }
        }

        public bool FillData()
        {
            DataTable dt = obj.SelectDatatable(ApplicantsQuery + "where t.PositionID=" + PositionID + " and t.CandidateID=" + CandidateID);
            // Returns false when the position and candidate pair has no applicant row. The
            // controller tests then see a redirect to the applicants list.
            if (dt == null || dt.Rows.Count == 0) { return false; }
            DataRow dr = dt.Rows[0];
            CandidateName = BasicFunc.SetParamValue(dr, "CandidateName");
            PositionName = BasicFunc.SetParamValue(dr, "PositionName");
            // The stored values are loaded only while lblMessage is null. Otherwise the values
            // already bound on the model stay in the form.
            if (lblMessage == null)
            {
                // "yyyy-MM-ddTHH:mm" is the value format of an HTML datetime-local input. A null
                // date gives an empty field.
                InterviewDate = dr["InterviewDate"] == DBNull.Value ? "" : Convert.ToDateTime(dr["InterviewDate"]).ToString("yyyy-MM-ddTHH:mm");
                ddlInterviewer = BasicFunc.SetParamValue(dr, "InterviewerID");
                Remarks = BasicFunc.SetParamValue(dr, "Remarks");
            }
            return true;
        }

        public List<SelectListItem> InterviewerList()
        {
            // Only active users (Status=1) with role id 3 are offered as interviewers.
            return Common.FillSelectList("Select UserID, UserName from tblUserLogin where Status=1 and Role=3", "UserName", "UserID", "");
        }

        public void SaveData()
        {
            validate V = ValidationFunc.ValidateModelData<ApplicantsDetail>(this);
            DateTime date;
            // The date parse is checked only after the attribute checks pass, and its message then
            // replaces the attribute message. A value such as "tomorrow" is rejected here before
            // any database call.
            if (V.isValid && !DateTime.TryParse(InterviewDate, out date)) { V.isValid = false; V.Message = "<li>InterviewDate: Alert! Enter a valid interview date</li>"; }
            if (!V.isValid) { alert(V.Message, false); return; }
            SqlParameter[] _param = new SqlParameter[5];
            _param[0] = new SqlParameter("@PositionID", PositionID);
            _param[1] = new SqlParameter("@CandidateID", CandidateID);
            // Parse cannot throw here, because TryParse on the same text succeeded above.
            _param[2] = new SqlParameter("@InterviewDate", DateTime.Parse(InterviewDate));
            _param[3] = new SqlParameter("@Interviewer", BasicFunc.ToInt32(ddlInterviewer));
            _param[4] = new SqlParameter("@Remarks", Remarks ?? "");
            if (obj.ExecuteStoreProcedure("proc_tblApplicants_Update", _param) != null) { alert("<b>Success :</b> Applicant saved successfully.", true); }
            else { alert("<b>Error :</b> Please try again later.", false); }
        }
    }

    public class InterviewInputs : BaseClass
    {
        DataLayer obj = DataLayer.Instance;
        public string ApplicantID { get; set; }
        [Required(ErrorMessage = "Alert! Select status")]
        public string ddlStatus { get; set; }
        [Required(ErrorMessage = "Alert! Enter feedback")]
        [StringLength(2000, ErrorMessage = "Alert! Feedback is too long")]
        public string Feedback { get; set; }
        public DataTable dtApplicant { get; set; }
        public DataTable dtInputs { get; set; }
        /// <summary>
        /// The fixed options for the ddlStatus drop-down. The tests show that saving "Rejected"
        /// makes the applicant reopenable on the position list.
        /// </summary>
        public static readonly string[] StatusList = { "Next Round", "On Hold", "Hired", "Rejected", "Closed" };

        public void DisplayApplicantsStatus()
        {
            int id = BasicFunc.ToInt32(ApplicantID);
            dtApplicant = obj.SelectDatatable(ApplicantsDetail.ApplicantsQuery + "where t.ApplicantID=" + id);
            // The full input history for the applicant, in insertion order by InputID, with the
            // author's name; the left join keeps inputs whose user is gone.
            dtInputs = obj.SelectDatatable("Select t.Status, t.Feedback, t.CreateDate, t1.UserName from tblInterviewInputs t left outer join tblUserLogin t1 on (t.UserID=t1.UserID) where t.ApplicantID=" + id + " order by t.InputID");
        }

        public void SaveData()
        {
            validate V = ValidationFunc.ValidateModelData<InterviewInputs>(this);
            if (!V.isValid) { alert(V.Message, false); return; }
            SqlParameter[] _param = new SqlParameter[4];
            _param[0] = new SqlParameter("@ApplicantID", BasicFunc.ToInt32(ApplicantID));
            _param[1] = new SqlParameter("@Status", ddlStatus);
            _param[2] = new SqlParameter("@Feedback", Feedback);
            _param[3] = new SqlParameter("@UserID", UserID);
            if (obj.ExecuteStoreProcedure("proc_tblInterviewInputs_Insert", _param) != null)
            {
                alert("<b>Success :</b> Input saved successfully.", true);
                // Only Feedback is cleared after a successful save, so the form comes back empty
                // for the next input while the chosen status stays.
                Feedback = "";
            }
            else { alert("<b>Error :</b> Please try again later.", false); }
        }
    }

    public class ApplicantsComment : BaseClass
    {
        DataLayer obj = DataLayer.Instance;
        public int ApplicantID { get; set; }
        public int CommentID { get; set; }
        [Required(ErrorMessage = "Alert! Enter comment")]
        [StringLength(2000, ErrorMessage = "Alert! Comment is too long")]
        public string Comment { get; set; }
        public DataTable dtApplicant { get; set; }
        public DataTable dtComment { get; set; }

        public bool FillData()
        {
            dtApplicant = obj.SelectDatatable(ApplicantsDetail.ApplicantsQuery + "where t.ApplicantID=" + ApplicantID);
            dtComment = obj.SelectDatatable("Select t.CommentID, t.Comment, t.CreateDate, t.UpdateDate, t1.UserName from tblApplicantsComment t left outer join tblUserLogin t1 on (t.UserID=t1.UserID) where t.ApplicantID=" + ApplicantID + " order by t.CommentID");
            // Fails when the applicant is missing or the comment query returned null. An applicant
            // with no comments yet still passes.
            if (dtApplicant == null || dtApplicant.Rows.Count == 0 || dtComment == null) { return false; }
            if (CommentID > 0)
            {
                // The filter runs in memory over this applicant's comments only, so a CommentID
                // that belongs to another applicant is not found and the method returns false.
                DataRow[] dr = dtComment.Select("CommentID=" + CommentID);
                if (dr.Length == 0) { return false; }
                Comment = BasicFunc.SetParamValue(dr[0], "Comment");
            }
            return true;
        }

        public void SaveData()
        {
            validate V = ValidationFunc.ValidateModelData<ApplicantsComment>(this);
            if (!V.isValid) { alert(V.Message, false); return; }
            SqlParameter[] _param = new SqlParameter[4];
            // CommentID is 0 for a new comment and the loaded id for an edit. The tests show the
            // same procedure adding the first and replacing the second.
            _param[0] = new SqlParameter("@CommentID", CommentID);
            _param[1] = new SqlParameter("@ApplicantID", ApplicantID);
            // Trim is safe here because the Required check above has already rejected a null or
            // empty comment.
            _param[2] = new SqlParameter("@Comment", Comment.Trim());
            _param[3] = new SqlParameter("@UserID", UserID);
            if (obj.ExecuteStoreProcedure("proc_tblApplicantsComment_Save", _param) != null)
            {
                alert("<b>Success :</b> Comment saved successfully.", true);
                Comment = "";
            }
            else { alert("<b>Error :</b> Please try again later.", false); }
        }
    }
}
