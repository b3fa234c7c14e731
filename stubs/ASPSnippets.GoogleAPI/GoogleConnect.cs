// Stand-in for the package ASPSnippets.GoogleAPI (not served here) and Google's sign-in: only the
// members DorveNor calls. Authorize shows a plain form with one e-mail field that goes back to
// RedirectUri with ?code=...; Fetch("me", code) returns that account's profile. It signs in
// whoever types an address.
using System.Web;
using Newtonsoft.Json;

namespace ASPSnippets.GoogleAPI
{
    public static class GoogleConnect
    {
        public static string ClientId { get; set; }
        public static string ClientSecret { get; set; }
        public static string RedirectUri { get; set; }

        public static void Authorize(params string[] scopes)
        {
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.Write("<!DOCTYPE html><html><body><h3>Sign in (Google stand-in)</h3><form method=\"get\" action=\"" + HttpUtility.HtmlAttributeEncode(RedirectUri)
                + "\"><input type=\"email\" name=\"code\" placeholder=\"E-mail\" required> <button type=\"submit\">Next</button></form></body></html>");
            response.End();
        }

        public static string Fetch(string userId, string code)
        {
            return JsonConvert.SerializeObject(new
            {
                id = code,
                displayName = code.Split('@')[0],
                image = new { url = "", isDefault = true },
                emails = new[] { new { value = code, type = "account" } }
            });
        }

        public static void Clear()
        {
        }
    }
}
