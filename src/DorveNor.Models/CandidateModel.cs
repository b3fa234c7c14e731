/*
 * Holds a candidate's form fields with their validation rules, and loads, saves, searches and
 * exports candidates. Filldata reads one row by CandidateID. SaveData validates, calls the save
 * procedure and reports through the inherited alert. Both search methods wrap the term in
 * wildcards. DownloadCandidate writes the current search as CSV straight into the response and
 * ends it.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using CommonFunc;

namespace DorveNor.Models.CandidatePool
{
    public class CandidateModel : BaseClass
    {
        DataLayer obj = DataLayer.Instance;
        public int CandidateID { get; set; }
        [Required(ErrorMessage = "Alert! Enter candidate name")]
        [StringLength(200, ErrorMessage = "Alert! Name is too long")]
        public string CandidateName { get; set; }
        [Required(ErrorMessage = "Alert! Enter e-mail")]
        [EmailAddress(ErrorMessage = "Alert! Enter a valid e-mail")]
        public string EmailID { get; set; }
        [StringLength(50, ErrorMessage = "Alert! Mobile is too long")]
        public string Mobile { get; set; }
        [StringLength(500, ErrorMessage = "Alert! Skills are too long")]
        public string Skills { get; set; }
        [StringLength(50, ErrorMessage = "Alert! Experience is too long")]
        public string Experience { get; set; }
        /// <summary>
        /// Search term bound from the form. SearchCandidate and DownloadCandidate both read it, so
        /// the export uses the same filter as the search.
        /// </summary>
        public string txtSearch { get; set; }
        public DataTable dtCandidate { get; set; }

        public bool Filldata()
        {
            DataTable dt = obj.SelectDatatable("Select * from tblCandidate where CandidateID=" + CandidateID);
            // A failed query and a missing row both return false, so callers can't tell them
            // apart.
            if (dt == null || dt.Rows.Count == 0) { return false; }
            DataRow dr = dt.Rows[0];
            CandidateName = BasicFunc.SetParamValue(dr, "CandidateName");
            EmailID = BasicFunc.SetParamValue(dr, "EmailID");
            Mobile = BasicFunc.SetParamValue(dr, "Mobile");
            Skills = BasicFunc.SetParamValue(dr, "Skills");
            Experience = BasicFunc.SetParamValue(dr, "Experience");
            return true;
        }

        public void SaveData()
        {
            validate V = ValidationFunc.ValidateModelData<CandidateModel>(this);
            // Stops before any database call when validation fails, sending the message as a
            // failure alert.
            if (!V.isValid) { alert(V.Message, false); return; }
            SqlParameter[] _param = new SqlParameter[7];
            _param[0] = new SqlParameter("@CandidateID", CandidateID);
            // Required validation above means name and e-mail are non-null here. The optional
            // fields below go as empty strings instead of null.
            _param[1] = new SqlParameter("@CandidateName", CandidateName.Trim());
            _param[2] = new SqlParameter("@EmailID", EmailID.Trim());
            _param[3] = new SqlParameter("@Mobile", Mobile ?? "");
            _param[4] = new SqlParameter("@Skills", Skills ?? "");
            _param[5] = new SqlParameter("@Experience", Experience ?? "");
            _param[6] = new SqlParameter("@CreatedBy", UserID);
            DataTable dt = obj.ExecuteStoreProcedure("proc_tblCandidate_Save", _param);
            // Any non-null table counts as success, even an empty one, because null comes back
            // only when the call throws.
            if (dt != null) { alert("<b>Success :</b> Candidate saved successfully.", true); }
            else { alert("<b>Error :</b> Please try again later.", false); }
        }

        public DataTable viewcandidate(string search)
        {
            // The term is trimmed and wrapped in % for a LIKE pattern. For example, " java "
            // becomes "%java%", and null or "" becomes "%%".
            return obj.ExecuteStoreProcedure("proc_tblCandidate_Search", new[] { new SqlParameter("@Search", "%" + (search ?? "").Trim() + "%") });
        }

        public DataTable SearchCandidate()
        {
            return viewcandidate(txtSearch);
        }

        public DataTable resetSearchCandidate()
        {
            // Clears the bound term so the redisplayed box is empty, then lists with "%%".
            txtSearch = "";
            return viewcandidate("");
        }

        public void DownloadCandidate()
        {
            DataTable dt = SearchCandidate();
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = "text/csv";
            response.AddHeader("Content-Disposition", "attachment; filename=candidates.csv");
            // Column names form an unquoted header line.
            response.Write(string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) + "\r\n");
            foreach (DataRow dr in dt.Rows)
            {
                // Every value is quoted with inner quotes doubled, so He said "hi" is written as
                // "He said ""hi""". DBNull values become "".
                response.Write(string.Join(",", dr.ItemArray.Select(v => "\"" + v.ToString().Replace("\"", "\"\"") + "\"")) + "\r\n");
            }
            // Response.End ends the request by throwing ThreadAbortException, so no view renders
            // after the file.
            response.End();
        }
    }
}
