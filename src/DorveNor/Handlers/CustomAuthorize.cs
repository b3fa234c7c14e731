using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace DorveNor.Handlers
{
    /// <summary>
    /// Lets in the signed-in user whose role name or role id is in Roles (any signed-in user when Roles is empty).
    /// </summary>
    public class CustomAuthorize : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            MembershipUser user = global::Users.LoginDetail();
            if (string.IsNullOrEmpty(user.UserID)) { return false; }
            return string.IsNullOrEmpty(Roles) || Roles.Split(',').Select(r => r.Trim()).Any(r => r == user.Roles || r == user.RoleID);
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            bool signedIn = !string.IsNullOrEmpty(global::Users.LoginDetail().UserID);
            filterContext.Result = new RedirectResult(signedIn ? "/dashboard" : "/login?ReturnUrl=" + HttpUtility.UrlEncode(filterContext.HttpContext.Request.RawUrl));
        }
    }
}
