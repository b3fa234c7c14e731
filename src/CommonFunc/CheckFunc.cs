/*
 * Holds result types for validation and saving, plus static string checks. These cover number
 * parsing, e-mail shape, a local-URL test, and character patterns for form inputs. Null passes
 * every SpecialCharacterFunc check, while IsEmail rejects it.
 */
using System;
using System.Text.RegularExpressions;

namespace CommonFunc
{
    public class validate
    {
        /// <summary>
        /// A new result counts as valid until a check sets this false.
        /// </summary>
        public bool isValid { get; set; } = true;
        public string Message { get; set; }
    }

    public class SaveData
    {
        public bool isSuccess { get; set; }
        public string Message { get; set; }
    }

    public static class CheckFunc
    {
        public static bool IsNumeric(string value)
        {
            int number;
            return int.TryParse(value, out number);
        }

        public static bool IsDouble(string value)
        {
            double number;
            // Parses with the current culture, so the separators follow the server's culture, and
            // exponent forms like "1e3" also pass.
            return double.TryParse(value, out number);
        }

        public static bool IsEmail(string value)
        {
            return value != null && Regex.IsMatch(value, @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");
        }

        public static bool IsLocalUrl(string url)
        {
            // Accepts "/" alone, paths with one leading slash, and "~/" paths. "//host" and
            // "/\host" fail, because browsers treat them as links to another host.
            return !string.IsNullOrEmpty(url) && ((url[0] == '/' && (url.Length == 1 || (url[1] != '/' && url[1] != '\\'))) || url.StartsWith("~/"));
        }
    }

    public static class SpecialCharacterFunc
    {
        private static bool Allowed(string text, string pattern)
        {
            return text == null || Regex.IsMatch(text, pattern);
        }

        public static bool TextBoxString(string text)
        {
            // Rejects any of < > { } [ ] \ ^ ~ | ` $ anywhere in the text. An empty string passes.
            return Allowed(text, @"^[^<>{}\[\]\\^~|`$]*$");
        }

        public static bool TextAreaString(string text)
        {
            // Works by blocking rather than allowing. Text fails only if it opens or closes one of
            // these tags, has a javascript: scheme, or has an on...= attribute after whitespace.
            // Other HTML passes.
            return text == null || !Regex.IsMatch(text, @"<\s*/?\s*(script|iframe|object|embed|form)|javascript\s*:|\son\w+\s*=", RegexOptions.IgnoreCase);
        }

        public static bool Title(string text)
        {
            return Allowed(text, @"^[\w\s.,:;!?&()'""/#+@-]*$");
        }

        public static bool Alias(string text)
        {
            return Allowed(text, @"^[a-zA-Z0-9-]*$");
        }

        public static bool SpecialCharFileNameString(string text)
        {
            return Allowed(text, @"^[\w\s.()-]*$");
        }
    }
}
