/*
 * Backs the user-approval screens: it lists users, loads one user for editing, saves the role and
 * status through a stored procedure, and mails the user on activation. All queries go through the
 * shared DataLayer instance, and the inherited alert method carries the save result back as the
 * view message. FillData needs ID set before the form is shown, and SaveData reads ID, ddlRoles,
 * chkActive and EmailID as bound from the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using ListItem = System.Web.UI.WebControls.ListItem;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Microsoft.ApplicationBlocks.Data;
using CommonFunc;
using System.Net.Mail;
using System.IO;
namespace DorveNor.Models.User
{
    public class UserModel : BaseClass
    {
        /// <summary>
        /// Shared DataLayer singleton used by every query in this model.
        /// </summary>
        DataLayer obj = DataLayer.Instance;
        public int ID { get; set; }
        public int UserType { get; set; }
        public string PageHeading { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string EmailID { get; set; }
        public bool chkActive { get; set; }
        public int Status { get; set; }
        [Required(ErrorMessage = "Alert! Select Roles")]
        public string ddlRoles { get; set; }
        public string backUrl { get; set; }
        public DataTable dtUser { get; set; }

        public DataTable ViewUser()
        {
            string qry = "Select t.*,t1.RoleName from tblUserLogin t left outer join tblMasterRole t1 on (t.role=t1.RoleID) where status!=0 and (Role is not null and Role!=0)";
            // UserType 0 selects the complementary set: users with status 0, role 0 or no role;
            // any other value lists users with non-zero status and a non-zero role.
            if (UserType == 0)
            {
                qry = "Select t.*,t1.RoleName from tblUserLogin t left outer join tblMasterRole t1 on (t.role=t1.RoleID) where status=0 or Role=0 or role is null";
            }
            return obj.SelectDatatable(qry);
        }
        public bool FillData()
        {
            bool valid = false;
            // ID is an int, so only its digits enter the query text.
            var qry = "Select UserName,UserEmail,Status,Role from tblUserLogin where UserID=" + ID;
            DataTable dt = obj.SelectDatatable(qry);
            // Returns false and leaves the fields unchanged when no row matches. Email and EmailID
            // both take UserEmail, and only a status of "1" checks chkActive.
            if (dt != null && dt.Rows.Count > 0)
            {
                valid = true;
                DataRow dr = dt.Rows[0];
                this.Email = BasicFunc.SetParamValue(dr, "UserEmail");
                this.EmailID = BasicFunc.SetParamValue(dr, "UserEmail");
                UserName = BasicFunc.SetParamValue(dr, "UserName");
                ddlRoles = BasicFunc.SetParamValue(dr, "Role");
                chkActive = BasicFunc.SetParamValue(dr, "status") == "1" ? true : false;
            }
            return valid;
        }
        public string RedirectUrl()
        {
            var request = System.Web.HttpContext.Current.Request;
            Uri PreviousPageUrl = request.UrlReferrer;
            // The referrer is used only when it is absolute and on the request's host, compared
            // case-insensitively; otherwise the pending-users page is the fallback.
            return (PreviousPageUrl != null && PreviousPageUrl.ToString() != "" && PreviousPageUrl.IsAbsoluteUri && string.Equals(PreviousPageUrl.Host, request.Url.Host, StringComparison.OrdinalIgnoreCase)) ? PreviousPageUrl.ToString() : "/user/pendingusers";
        }

        public void SaveData()
        {
            SaveData AD = new SaveData();
            // Status comes from the checkbox and is sent with ID and the chosen role.
            Status = chkActive ? 1 : 0;
            SqlParameter[] _param = new SqlParameter[3];
            _param[0] = new SqlParameter("@UserId", ID);
            _param[1] = new SqlParameter("@Role", ddlRoles);
            _param[2] = new SqlParameter("@Status", Status);
            DataTable dt = obj.ExecuteStoreProcedure("proc_tblUserLogin_Approve", _param);
            // Any non-null DataTable from the procedure counts as success; null means failure.
            if (dt != null)
            {
                AD.isSuccess = true;
                AD.Message = "<b>Success :</b> User activated successfully.";
            }
            else
            {
                AD.isSuccess = false;
                AD.Message = "<b>Error :</b> Please try again later.";
            }

            alert(AD.Message, AD.isSuccess);

            // The mail depends only on Status, not on whether the procedure succeeded. The
            // template content\mailer.html under the application base directory has its
            // $$Heading$$ and $$Content$$ placeholders replaced, the link taking the SiteUrl app
            // setting.
            if (Status == 1)
            {
                var mail = AppDomain.CurrentDomain.BaseDirectory + "content\\mailer.html";
                StreamReader str = File.OpenText(mail);
                string body = str.ReadToEnd();
                body = body.Replace("$$Heading$$", "Account Activated!");
                body = body.Replace("$$Content$$", "Your account in <b>DorveNor</b> application has been approved by the admin. <a href='" + System.Configuration.ConfigurationManager.AppSettings["SiteUrl"] + "' target=_blank>Click here</a> to login again.");
                str.Close();
                CommonFunctions.Email_Send("Signin Request Approval - DorveNor", EmailID, body);
            }
        }

        public List<SelectListItem> RolesList()
        {
            var qry = "Select RoleID, RoleName from tblMasterRole";
            // Options show RoleName and post RoleID.
            return Common.FillSelectList(qry, "RoleName", "RoleID", "");
        }

    }
}
