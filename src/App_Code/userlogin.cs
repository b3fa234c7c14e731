/*
 * Signs a user in by storing any user object as JSON inside an encrypted forms-authentication
 * ticket cookie, and reads that object back on later requests. AuthoriseUser writes the cookie and
 * can redirect to a local return URL. getloginUserDetail decrypts the cookie and returns the
 * stored object, or the caller's default when no valid ticket exists.
 */
using System;
using System.Web;
using Newtonsoft.Json;
using System.Web.Security;
using System.Security.Cryptography;
using System.Data.SqlClient;
using CommonFunc;
/// <summary>
/// Summary description for userlogin
/// </summary>
public class Userlogin
{
    public static void AuthoriseUser<T>(T UserClass, string Email, bool RememberMe = false, string ReturnUrl = "", string CookieName = "")
    {
        string UserDetail = JsonConvert.SerializeObject(UserClass);
        // The timeout is in minutes: 5000 (about 3.5 days) with RememberMe, otherwise 60.
        var timeout = RememberMe == true ? 5000 : 60;
        FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, Email, DateTime.Now, DateTime.Now.AddMinutes(timeout), RememberMe, UserDetail);
        string encrypted = FormsAuthentication.Encrypt(ticket);
        string cookiename = CookieName != "" ? CookieName : FormsAuthentication.FormsCookieName;
        HttpCookie cookie = new HttpCookie(cookiename, encrypted);
        // Without RememberMe the cookie has no Expires value and stays a browser-session cookie,
        // while the ticket inside still lapses after 60 minutes.
        if (RememberMe)
        {
            cookie.Expires = ticket.Expiration;
        }
        HttpContext.Current.Response.Cookies.Add(cookie);
        if (ReturnUrl != "")
        {
            // Redirects only to paths that start with a single "/". Values beginning "//" or "/\"
            // are refused because browsers can read them as another host.
            // Response.Redirect(string) ends the response.
            if ((CheckFunc.IsLocalUrl(ReturnUrl) && ReturnUrl.Length > 1 && ReturnUrl.StartsWith("/")
                && !ReturnUrl.StartsWith("//") && !ReturnUrl.StartsWith("/\\")))
            {
                HttpContext.Current.Response.Redirect(ReturnUrl);
            }                
        }
    }
    public static T getloginUserDetail<T>(T UserClass,string CookieName="")
    {
        string cookiename = CookieName != "" ? CookieName : FormsAuthentication.FormsCookieName;
        HttpCookie authCookie = HttpContext.Current.Request.Cookies[cookiename];
        if (authCookie != null)
        {
            FormsAuthenticationTicket ticket = null;
            try
            {
                ticket = FormsAuthentication.Decrypt(authCookie.Value);
            }
            catch (Exception)
            {
                // an empty or tampered cookie: not signed in
            }
            // An expired ticket is ignored even when the cookie is still present. On success, the
            // deserialized object replaces UserClass entirely.
            if (ticket != null && !ticket.Expired)
            {
                UserClass = JsonConvert.DeserializeObject<T>(ticket.UserData);
            }
        }
        return UserClass;
    }
       
}
/// <summary>
/// Summary description for Users
/// </summary>
public class Users
{
    public static Users Instance = new Users();
	private Users()
	{
	}
    public static MembershipUser LoginDetail()
    {
        // Passes a fresh MembershipUser, so callers who are not signed in get an object with all
        // properties null rather than null itself.
        return Userlogin.getloginUserDetail<MembershipUser>(new MembershipUser());
    }
}
public class MembershipUser
{    
    public string UserEmail { get; set; }
    public string UserName { get; set; }
    public string UserID { get; set; }
    public string Roles { get; set; }
    public string RoleID { get; set; }
    public string pic { get; set; }   
}
