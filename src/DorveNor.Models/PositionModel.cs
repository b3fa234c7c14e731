/*
 * Holds a position's form fields and validation rules, and lists, reads and saves positions
 * through the shared DataLayer. Filldata loads one row by PositionID and returns false when none
 * is found. SaveData validates, sends the fields to the save procedure and reports the outcome
 * through alert. The controller then checks MessageType to decide whether to redirect.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using CommonFunc;

namespace DorveNor.Models.Position
{
    public class PositionModel : BaseClass
    {
        DataLayer obj = DataLayer.Instance;
        public int PositionID { get; set; }
        [Required(ErrorMessage = "Alert! Enter position name")]
        [StringLength(200, ErrorMessage = "Alert! Name is too long")]
        public string PositionName { get; set; }
        [StringLength(2000, ErrorMessage = "Alert! Description is too long")]
        public string Description { get; set; }
        public DataTable dtPosition { get; set; }

        public DataTable viewposition()
        {
            // Returns null when the query fails, and the controller stores that as-is in
            // dtPosition.
            return obj.SelectDatatable("Select PositionID, PositionName, Description from tblPosition order by PositionName");
        }

        public bool Filldata()
        {
            DataTable dt = obj.SelectDatatable("Select * from tblPosition where PositionID=" + PositionID);
            // A failed query and an unknown id both return false.
            if (dt == null || dt.Rows.Count == 0) { return false; }
            PositionName = BasicFunc.SetParamValue(dt.Rows[0], "PositionName");
            Description = BasicFunc.SetParamValue(dt.Rows[0], "Description");
            return true;
        }

        public void SaveData()
        {
            validate V = ValidationFunc.ValidateModelData<PositionModel>(this);
            if (!V.isValid) { alert(V.Message, false); return; }
            SqlParameter[] _param = new SqlParameter[4];
            _param[0] = new SqlParameter("@PositionID", PositionID);
            _param[1] = new SqlParameter("@PositionName", PositionName.Trim());
            // The name passed Required validation, so trimming can't meet null. The optional
            // description goes as "" instead of null.
            _param[2] = new SqlParameter("@Description", Description ?? "");
            _param[3] = new SqlParameter("@CreatedBy", UserID);
            // Success only means the procedure ran without throwing. An empty result table still
            // counts.
            if (obj.ExecuteStoreProcedure("proc_tblPosition_Save", _param) != null) { alert("<b>Success :</b> Position saved successfully.", true); }
            else { alert("<b>Error :</b> Please try again later.", false); }
        }
    }
}
