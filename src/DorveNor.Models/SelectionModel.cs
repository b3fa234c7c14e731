/*
 * Manages which candidates are attached to a position as applicants. FillData loads the position's
 * name, the candidates not yet attached, and the attached ones with their status. SaveData inserts
 * each ticked candidate, MoveToSelect removes one, and ApprovalModel sets Approved or Rejected.
 * All of these build parameters with Param and report through SetStatus or alert, so PositionID
 * must be set before any of them run.
 */
using System.Data;
using System.Data.SqlClient;
using CommonFunc;

namespace DorveNor.Models.CandidateSelection
{
    public class SelectionModel : BaseClass
    {
        /// <summary>
        /// Protected so ApprovalModel can reach it.
        /// </summary>
        protected DataLayer obj = DataLayer.Instance;
        public int PositionID { get; set; }
        public string PositionName { get; set; }
        /// <summary>
        /// Ids ticked in the form. This is null when none are posted.
        /// </summary>
        public int[] chkCandidate { get; set; }
        public DataTable dtCandidate { get; set; }
        public DataTable dtSelected { get; set; }

        public void FillData()
        {
            DataTable dt = obj.SelectDatatable("Select PositionName from tblPosition where PositionID=" + PositionID);
            // A failed lookup or unknown id leaves an empty name rather than null.
            PositionName = (dt != null && dt.Rows.Count > 0) ? BasicFunc.SetParamValue(dt.Rows[0], "PositionName") : "";
            // A candidate appears here only while no tblApplicants row links it to this position,
            // so it moves to dtSelected once inserted.
            dtCandidate = obj.SelectDatatable("Select CandidateID, CandidateName, EmailID, Skills, Experience from tblCandidate where CandidateID not in (Select CandidateID from tblApplicants where PositionID=" + PositionID + ") order by CandidateName");
            dtSelected = obj.SelectDatatable("Select t.CandidateID, t1.CandidateName, t1.EmailID, t.Status from tblApplicants t inner join tblCandidate t1 on (t.CandidateID=t1.CandidateID) where t.PositionID=" + PositionID + " order by t1.CandidateName");
        }

        public void SaveData()
        {
            if (chkCandidate == null || chkCandidate.Length == 0)
            {
                alert("Alert! Please select at least one candidate", false);
                return;
            }
            // Inserts run one at a time without a transaction. If the third of five fails, the
            // first two stay inserted and only the error alert shows.
            foreach (int CandidateID in chkCandidate)
            {
                if (obj.ExecuteStoreProcedure("proc_tblApplicants_Insert", Param(CandidateID, new SqlParameter("@CreatedBy", UserID))) == null)
                {
                    alert("<b>Error :</b> Please try again later.", false);
                    return;
                }
            }
            // Reached only when every insert returned a table.
            alert("<b>Success :</b> Candidates selected successfully.", true);
        }

        public void MoveToSelect(int CandidateID)
        {
            SetStatus("proc_tblApplicants_Delete", Param(CandidateID), "Candidate moved back to the pool.");
        }

        protected SqlParameter[] Param(int CandidateID, params SqlParameter[] more)
        {
            SqlParameter[] _param = new SqlParameter[2 + more.Length];
            _param[0] = new SqlParameter("@PositionID", PositionID);
            _param[1] = new SqlParameter("@CandidateID", CandidateID);
            // Extras start at index 2, after the two fixed parameters. An empty params array
            // copies nothing.
            more.CopyTo(_param, 2);
            return _param;
        }

        protected void SetStatus(string procedure, SqlParameter[] _param, string message)
        {
            if (obj.ExecuteStoreProcedure(procedure, _param) != null) { alert("<b>Success :</b> " + message, true); }
            else { alert("<b>Error :</b> Please try again later.", false); }
        }
    }

    public class ApprovalModel : SelectionModel
    {
        public void ApproveCand(int CandidateID)
        {
            // Approve and reject call the same procedure and differ only in the @Status text.
            SetStatus("proc_tblApplicants_Status", Param(CandidateID, new SqlParameter("@Status", "Approved")), "Candidate approved.");
        }

        public void RejectCand(int CandidateID)
        {
            SetStatus("proc_tblApplicants_Status", Param(CandidateID, new SqlParameter("@Status", "Rejected")), "Candidate rejected.");
        }
    }
}
