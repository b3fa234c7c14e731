/*
 * Completes a Google sign-in. It fetches the profile for the returned code, takes the profile's
 * "account" e-mail and looks that address up. An unknown address is inserted and marked in
 * Session["NewUser"]. An address that is active and has a role is authorised and sent on to
 * ReturnUrl. Every other case, including a failed lookup that returns null, ends on the thank-you
 * page for that e-mail.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using ASPSnippets.GoogleAPI;
using CommonFunc;
using Newtonsoft.Json;

namespace DorveNor.Models.Login
{
    public class LoginModel
    {
        DataLayer obj = DataLayer.Instance;
        public bool IsAntiForgery { get; set; }

        public LoginModel()
        {
            // These are static settings on GoogleConnect, so each LoginModel construction rewrites
            // them for every request in the process.
            GoogleConnect.ClientId = ConfigurationManager.AppSettings["GoogleClientId"];
            GoogleConnect.ClientSecret = ConfigurationManager.AppSettings["GoogleClientSecret"];
            GoogleConnect.RedirectUri = ConfigurationManager.AppSettings["SiteUrl"] + "login";
        }

        public void GetUserprofile(string code, string ReturnUrl)
        {
            gplus profile = JsonConvert.DeserializeObject<gplus>(GoogleConnect.Fetch("me", code));
            string email = profile.Emails.Find(e => e.Type == "account").Value;
            DataTable dt = obj.ExecuteStoreProcedure("proc_tblUserLogin_Select", new[] { new SqlParameter("@UserEmail", email) });
            // A null dt skips both branches and goes straight to the thank-you redirect without
            // inserting the user.
            if (dt != null && dt.Rows.Count == 0)
            {
                SqlParameter[] _param = new SqlParameter[3];
                _param[0] = new SqlParameter("@UserName", profile.DisplayName);
                _param[1] = new SqlParameter("@UserEmail", email);
                _param[2] = new SqlParameter("@pic", profile.Image.url);
                obj.ExecuteStoreProcedure("proc_tblUserLogin_Insert", _param);
                HttpContext.Current.Session["NewUser"] = email;
            }
            else if (dt != null && BasicFunc.SetParamValue(dt.Rows[0], "Status") == "1" && BasicFunc.SetParamValue(dt.Rows[0], "RoleName") != "")
            {
                DataRow dr = dt.Rows[0];
                MembershipUser user = new MembershipUser
                {
                    UserEmail = email,
                    UserName = BasicFunc.SetParamValue(dr, "UserName"),
                    UserID = BasicFunc.SetParamValue(dr, "UserID"),
                    Roles = BasicFunc.SetParamValue(dr, "RoleName"),
                    RoleID = BasicFunc.SetParamValue(dr, "Role"),
                    pic = BasicFunc.SetParamValue(dr, "pic")
                };
                Userlogin.AuthoriseUser(user, email, false, ReturnUrl);
                // This return keeps the thank-you redirect below from overriding the redirect that
                // AuthoriseUser issues.
                return;
            }
            HttpContext.Current.Response.Redirect("/login/thankyou?email=" + HttpUtility.UrlEncode(email));
        }
    }
}
