/*
 * Turns the hidden input markup from Html.AntiForgeryToken() into just the token value, returned
 * as unencoded HTML.
 */
using System;
using System.Web.Mvc;

namespace CommonFunc
{
    public static class Antiforgery
    {
        public static MvcHtmlString AntiForgeryTokenForAjaxPost(this HtmlHelper helper)
        {
            var tokenOutput = helper.AntiForgeryToken().ToString();
            var stripInputGarbage = tokenOutput.Replace("<input name=\"__RequestVerificationToken\" type=\"hidden\" value=\"", "");
            var stripEnd = stripInputGarbage.Replace("\" />", "");

            // Throws when either the input prefix or the closing tag was not found, since the
            // result would not be a bare token.
            if (tokenOutput == stripInputGarbage || stripInputGarbage == stripEnd)
                throw new InvalidOperationException("Oops! The Html.AntiForgeryToken() method seems to return something I did not expect.");

            return new MvcHtmlString(stripEnd);
        }
    }
}
