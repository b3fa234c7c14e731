/*
 * Flags HTTP requests whose URL, query string, posted form or cookie values contain markers such
 * as angle-bracketed text, protocol prefixes, or the words javascript and alert.
 * IsPotentialXssAttack is the entry point and stops at the first hit. It first matches the raw URL
 * against a fixed word list, then runs one case-insensitive regex over the query string, the POST
 * body and each cookie value.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

/// <summary>
/// Summary description for XSS
/// </summary>
public static class XSS
{
    /// <summary>
    /// Built once from the constant below. A const is a compile-time value, so its position after
    /// this initializer does not matter.
    /// </summary>
    private static readonly Regex PotentialXssAttackRegex = new Regex(PotentialXssAttackExpression, RegexOptions.IgnoreCase);
       
    /// <summary>
    /// Matches any of these: http or ftp (with any run of s) followed by a colon or %3a; the words
    /// javascript or alert; or a &lt; … &gt; pair, literal or as %3C/%3E, on one line.
    /// </summary>
    public const string PotentialXssAttackExpression = @"(http(s)*(%3a|:))|(ftp(s)*(%3a|:))|(javascript)|(alert)|(((\%3C)|<)[^\n]+((\%3E)|>))";

    public static bool IsXssAttack(string Url="")
    {
        
        if (Url==null || Url=="")
        {
            // When no URL is passed, the current request's full URL is checked, which needs
            // HttpContext.Current.
            Url = HttpContext.Current.Request.Url.ToString().Trim();
        }

        string[] Match = { "<", ">", "alert", "script", "<embed", "<form", "iframe", "<object", "<layer" };
        bool sMatch = true;
        bool BMatch = true;
        if (Url != null && Url != "")
        {
            
                foreach (var item in Match)
                {
                    // Each word is used as a case-sensitive regex pattern and also in URL-encoded
                    // form; for example, "<" is also looked for as "%3c", while "alert" encodes to
                    // itself.
                    sMatch = Regex.IsMatch(Url, item);
                    BMatch = Regex.IsMatch(Url, HttpUtility.UrlEncode(item));
                    if (sMatch | BMatch)
                    {
                        return true;
                    }
                }
            

        }
        return false;
    }
    public static bool IsPotentialXssAttack()
    {
        HttpRequest request = HttpContext.Current.Request;

        if (request == null) return false;
        if (IsXssAttack()) return true;
        if (request.isPotentialXssAttackQuery()) return true;
        if (request.isPotentialXssAttackFormOrAnything()) return true;
        if (request.isPotentialXssAttackCookie()) return true;


        return false;
    }
    public static bool isPotentialXssAttackQuery(this HttpRequest request)
    {
        string querystring = request.QueryString.ToString();

        if (isMatch(querystring)) return true;

        return false;
    }
    public static bool isMatch(string input)
    {
        if (string.IsNullOrEmpty(input)) return false;
        return PotentialXssAttackRegex.IsMatch(input);
    }
    public static bool isPotentialXssAttackFormOrAnything(this HttpRequest request)
    {
        // Only POST requests have their form body inspected; other verbs return false here.
        if (!request.HttpMethod.Equals("post", StringComparison.InvariantCultureIgnoreCase)) return false;

        string form = request.Form.ToString();

        if (isMatch(form)) return true;

        return false;
    }
    public static bool isPotentialXssAttackCookie(this HttpRequest request)
    {
        if (!(request.Cookies.Count > 0)) return false;

        // Walks cookies by name and skips any whose value is null.
        foreach (string item in request.Cookies)
        {
            if (request.Cookies[item].Value != null)
            {
                if (isMatch(request.Cookies[item].Value.ToString()))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
