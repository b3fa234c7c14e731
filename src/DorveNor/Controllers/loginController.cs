/*
 * Handles Google sign-in through ASPSnippets GoogleConnect. The form post starts authorization,
 * and Index GET passes a returned code and the return URL to LoginModel.GetUserprofile before
 * redirecting. thankyou emails the admin about a new sign-up, and logout ends both the forms
 * authentication ticket and the Google connection.
 */
using DorveNor.Models.Login;
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

using ASPSnippets.GoogleAPI;

namespace DorveNor.Controllers
{
    public class loginController : Controller
    {
        // GET: login

        public ActionResult Index(string code, string ReturnUrl)
        {
            LoginModel lm = new LoginModel();
            if (code != null && code != "")
            {

                // ReturnUrl is set to "" when null before GetUserprofile gets it. The redirect
                // then uses ReturnUrl only when it is non-empty and IsLocalUrl accepts it,
                // otherwise /dashboard.
                ReturnUrl = ReturnUrl == null ? "" : ReturnUrl;
                lm.GetUserprofile(code, ReturnUrl);
                string url = ((ReturnUrl != null && ReturnUrl != "" && CommonFunc.CheckFunc.IsLocalUrl(ReturnUrl)) ? ReturnUrl : "/dashboard");
                return Redirect(url);
                

            }
            return View(lm);
        }


        [HttpPost]
        public ActionResult Index(LoginModel lm, string btnSubmit)
        {
            if (ModelState.IsValid)
            {
                if (btnSubmit == "Login With Gmail")
                {
                   
                    lm.IsAntiForgery = true;
                    // Authorization is requested for the profile and email scopes.
                    GoogleConnect.Authorize("profile","email");
                }




            }

            return View(lm);
        }

        public ActionResult thankyou()
        {
            // code for sending emailid to admin
       
            string getadminemailid = CommonFunctions.getadminemailid(1);
            // The mail goes out only with an admin address and when the session's NewUser matches
            // the email in the query string. NewUser is removed after sending, so reloading the
            // page does not send it again.
            if (getadminemailid.Length > 0 && Session["NewUser"] != null && Session["NewUser"].ToString() == Request.QueryString["email"])
            {
                string filepath = System.AppDomain.CurrentDomain.BaseDirectory + "content\\mailer.html";

                StreamReader str = System.IO.File.OpenText(filepath);

                string mailbody = str.ReadToEnd();
                // The template's $$Heading$$ and $$Content$$ placeholders are filled in. The email
                // comes from the query string, so it is HTML-encoded before it goes into the HTML
                // body.
                mailbody = mailbody.Replace("$$Heading$$", "New User Sign-In!");
                
                mailbody = mailbody.Replace("$$Content$$", HttpUtility.HtmlEncode(Request.QueryString["email"]) + " has been signed up on DorveNor application, Please review and assign a role.");

                str.Close();
                CommonFunctions.Email_Send("New Signin Request - DorveNor", getadminemailid, mailbody);
                Session.Remove("NewUser");

            }

            
            return View();
        }

        public ActionResult logout()
        {
            
            try
            {
               
                // Signing out of forms authentication alone would leave the Google connection in
                // place. GoogleConnect.Clear removes that too before returning to the login page.
                FormsAuthentication.SignOut();
               
                GoogleConnect.Clear();
               
                return RedirectToAction("index", "login");
            }
            catch
            {
                throw;
            }
        }
    }
}
