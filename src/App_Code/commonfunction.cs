/*
 * Provides unrelated static helpers: trimming and shortening text, spelling numbers in words,
 * string conversions with defaults, reflection-based property copying, an IP lookup over HTTP,
 * directory creation and removal with access-rule changes, and query-string editing. The classes
 * share no state. Each method works only on its arguments, the current HttpContext or the file
 * system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Net;
using System.Text.RegularExpressions;
using System.Data;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Collections;
using System.Reflection;
using System.Collections.Specialized;
using System.Text;
using System.Xml;

namespace CommonFunc
{
    public static class BasicFunc
    {

        #region Extension Methods

        /// <summary>
        ///  convert object data to string
        /// </summary>
        public static string SetParamValue(this DataRow row, string value)
        {
            // Reads the named column, turns DBNull into "", then trims and HTML-decodes the text;
            // for example, "  Tom &amp; Jerry " becomes "Tom & Jerry".
            return HttpUtility.HtmlDecode(Convert.ToString(row[value]).Trim());
        }

        // Get IP Details based on IP-Address
        public static IpProperties IPDetails(string ipAddress)
        {
            string xmlString = IPRequestHelper("http://ip-api.com/xml/" + ipAddress); //Request XML format from the URL given by ip-api.com

            using (TextReader reader = new StringReader(xmlString))
            {

                using (var ds = new DataSet())
                {
                    IpProperties IpDetails = new IpProperties();
                    // ReadXml infers the tables from the response. The fields below are read from
                    // the first row by column position 0 to 13, so the mapping depends on the
                    // element order of the response. DTDs are prohibited and no resolver is used.
                    ds.ReadXml(XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                    // When the first column reads "fail", the IpProperties object is returned
                    // without any fields set.
                    if (ds.Tables[0].Rows[0][0].ToString() != "fail")//If the API status is fail then it will not map Data
                    {

                        IpDetails.Status = ds.Tables[0].Rows[0][0].ToString();
                        IpDetails.Country = ds.Tables[0].Rows[0][1].ToString();
                        IpDetails.CountryCode = ds.Tables[0].Rows[0][2].ToString();
                        IpDetails.Region = ds.Tables[0].Rows[0][3].ToString();
                        IpDetails.RegionName = ds.Tables[0].Rows[0][4].ToString();
                        IpDetails.City = ds.Tables[0].Rows[0][5].ToString();
                        IpDetails.Zip = ds.Tables[0].Rows[0][6].ToString();
                        IpDetails.Lat = ds.Tables[0].Rows[0][7].ToString();
                        IpDetails.Lon = ds.Tables[0].Rows[0][8].ToString();
                        IpDetails.TimeZone = ds.Tables[0].Rows[0][9].ToString();
                        IpDetails.ISP = ds.Tables[0].Rows[0][10].ToString();
                        IpDetails.ORG = ds.Tables[0].Rows[0][11].ToString();
                        IpDetails.AS = ds.Tables[0].Rows[0][12].ToString();
                        IpDetails.Query = ds.Tables[0].Rows[0][13].ToString();

                    }

                    return IpDetails;

                }
            }

        }
        public static string IPRequestHelper(string url)
        {

            HttpWebRequest objRequest = (HttpWebRequest)System.Net.WebRequest.Create(url);
            // A synchronous GET. The using blocks dispose the response and reader, and an HTTP
            // error status surfaces as a WebException from GetResponse.
            using (HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse())
            using (StreamReader responseStream = new StreamReader(objResponse.GetResponseStream()))
            {
                string retVal = responseStream.ReadToEnd();

                responseStream.Close();
                return retVal;
            }
        }

        public static string GetIP4Address()
        {
            string ip = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];


            if (!string.IsNullOrEmpty(ip))
            {

                // X-Forwarded-For can list several comma-separated addresses, and only the first
                // entry is kept. When the header is absent or empty, the method falls back to
                // REMOTE_ADDR. No check on the address format is made.
                ip = ip.Split(',')[0];
            }
            else
            {

                ip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];

            }
            return ip;

        }

        /// <summary>
        /// Return Specific Total Number of Word in sentence
        /// </summary>
        public static string GetWord_Number(string text, int NoOfWords)
        {
            string word_num = "";
            if (text != null)
            {
                // Splits on single spaces, so doubled spaces yield empty entries that still count
                // as words. For ("one two three", 2) the result is "one two". NoOfWords must be at
                // least 1, or Substring(0, -1) throws.
                string[] wordArray = text.Split(' ');

                int TotalWords = wordArray.Length > NoOfWords ? NoOfWords : wordArray.Length;
                StringBuilder str = new StringBuilder();
                for (int i = 0; i < TotalWords; i++)
                {
                    str.Append(wordArray[i].ToString().Trim() + " ");
                }
                word_num = str.ToString().Substring(0, str.ToString().Length - 1);
            }
            return word_num;
        }

        /// <summary>
        /// Return Specific Character from the sentence within number of word
        /// </summary>
        public static string GetWord_CharacterLength(string text, int NoOfCharacter)
        {
            string word_Char = "";
            if (text != null)
            {
                int NoOfCh = text.ToString().Trim().Length > NoOfCharacter ? NoOfCharacter : text.Trim().Length;
                // Cuts the trimmed text to at most NoOfCharacter characters, so the cut can fall
                // mid-word: ("hello world", 7) gives "hello w". A negative count makes Substring
                // throw.
                text = text.ToString().Trim().Substring(0, NoOfCh).ToString().Trim();
                string[] wordArray = text.Split(' ');
                int TotalWords = wordArray.Length;
                StringBuilder str = new StringBuilder();
                for (int i = 0; i < TotalWords; i++)
                {
                    str.Append(wordArray[i].ToString().Trim() + " ");
                }
                word_Char = str.ToString().Substring(0, str.ToString().Length - 1);
            }

            return word_Char;
        }

        /// <summary>
        /// Return First Paragraph With Removed all tags from HTML Text
        /// </summary>
        public static string GetFirstParagraphText(string htmltext)
        {
            // Finds the first <p…>…</p> with non-empty content. Because "." skips newlines, the
            // element must sit on one line. If nothing matches, the input is returned unchanged.
            Match m = Regex.Match(htmltext, @"<p\s*(.*?)\s*>\s*(.+?)\s*</p>");
            if (m.Success)
            {
                string firstparagraph = m.Groups[0].Value.ToString().Trim();
                int startPosition = firstparagraph.IndexOf(">");
                // Skips up to the first '>' and drops the four characters of "</p>". For "<p
                // class=x>Hi</p>" (17 characters, '>' at index 10), Substring(11, 2) gives "Hi".
                // Tags nested inside the paragraph remain.
                string firstparagraphtext = firstparagraph.Substring(startPosition + 1, firstparagraph.Length - startPosition - 5);
                return firstparagraphtext;

            }

            return htmltext;
        }
        /// <summary>
        /// Return First Paragraph From HTML Text
        /// </summary>
        public static string GetFirstParagraph(string htmltext)
        {
            Match m = Regex.Match(htmltext, @"<p\s*(.*?)\s*>\s*(.+?)\s*</p>");
            if (m.Success)
            {
                // Returns the whole matched element, tags included.
                return m.ToString();
            }

            return htmltext;
        }

        public static string ShortenString_LastWord(string content, int noOfCharacter)
        {

            if (content.Trim().Length > noOfCharacter)
            {
                content = content.ToString().Trim();
                int LastIndexof = content.LastIndexOf(" ");
                string LastWord = content.Substring(LastIndexof + 1, content.Length - LastIndexof - 1);
                // Keeps the final word visible, and the result is exactly noOfCharacter long. For
                // ("The quick brown fox", 12), the last word is "fox", lenth = 12-3-3 = 6, and the
                // result is "The qu...fox".
                int lenth = noOfCharacter - LastWord.Length - 3;
                // With no space, LastIndexOf gives -1 and the whole text counts as the last word,
                // so lenth goes negative and a plain cut is used instead.
                if (lenth < 0) return ShortenString(content, noOfCharacter);
                string Tstatement = content.Substring(0, lenth);
                string statement = Tstatement + "..." + LastWord;
                return statement;
            }

            return content;
        }
        public static string ShortenString(string content, int noOfCharacter)
        {

            if (content.Trim().Length > noOfCharacter)
            {
                content = content.ToString().Trim();
                int lenth = noOfCharacter;
                // The result is noOfCharacter characters plus "...", for example ("Hello world",
                // 5) gives "Hello...". The length test uses the trimmed text.
                string Tstatement = content.Substring(0, lenth);
                string statement = Tstatement + "...";
                return statement;
            }

            return content;
        }

        public static String NumbersToWords(int inputNumber)
        {
            int inputNo = inputNumber;

            if (inputNo == 0)
                return "Zero";

            int[] numbers = new int[4];
            int first = 0;
            int u, h, t;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            if (inputNo < 0)
            {
                sb.Append("Minus ");
                inputNo = -inputNo;
            }

            string[] words0 = {"" ,"One ", "Two ", "Three ", "Four ",
        "Five " ,"Six ", "Seven ", "Eight ", "Nine "};
            string[] words1 = {"Ten ", "Eleven ", "Twelve ", "Thirteen ", "Fourteen ",
        "Fifteen ","Sixteen ","Seventeen ","Eighteen ", "Nineteen "};
            string[] words2 = {"Twenty ", "Thirty ", "Forty ", "Fifty ", "Sixty ",
        "Seventy ","Eighty ", "Ninety "};
            string[] words3 = { "Thousand ", "Lakh ", "Crore " };
            // Splits the number into lakh/crore groups: the last three digits, two digits of
            // thousands, two of lakhs, and the remainder as crores. For 1234567, the groups are
            // 567, 34, 12 and 0.
            numbers[0] = inputNo % 1000; // units
            numbers[1] = inputNo / 1000;
            numbers[2] = inputNo / 100000;
            numbers[1] = numbers[1] - 100 * numbers[2]; // thousands
            numbers[3] = inputNo / 10000000; // crores
            numbers[2] = numbers[2] - 100 * numbers[3]; // lakhs
            // first is the highest non-zero group above the units; it stays 0 when only units are
            // present.
            for (int i = 3; i > 0; i--)
            {
                if (numbers[i] != 0)
                {
                    first = i;
                    break;
                }
            }
            for (int i = first; i >= 0; i--)
            {
                if (numbers[i] == 0) continue;
                u = numbers[i] % 10; // ones
                t = numbers[i] / 10;
                h = numbers[i] / 100; // hundreds
                t = t - 10 * h; // tens

                if (h > 0) sb.Append(words0[h] + "Hundred ");
                if (u > 0 || t > 0)
                {
                    // "and" goes before tens and units after a hundred, or in the units group when
                    // a higher group was written; 1005 gives "One Thousand and Five". Full trace:
                    // 1234567 gives "Twelve Lakh Thirty Four Thousand Five Hundred and Sixty
                    // Seven".
                    if (h > 0 || (i == 0 && first > 0)) sb.Append("and ");
                    if (t == 0)
                        sb.Append(words0[u]);
                    else if (t == 1)
                        sb.Append(words1[u]);
                    else
                        sb.Append(words2[t - 2] + words0[u]);

                }
                // Appends the group name (Thousand, Lakh or Crore) after every non-zero group
                // above the units. The crore group can exceed 99, for example "Two Hundred and
                // Fourteen Crore".
                if (i != 0) sb.Append(words3[i - 1]);

            }

            return sb.ToString().TrimEnd();
        }

        public static ArrayList ArrayToArrayList(params string[] Content)
        {
            ArrayList array = new ArrayList();

            foreach (var item in Content)
            {
                array.Add(item);
            }
            return array;
        }
        #endregion

        public static T CopyPropertyValues<T>(T Destination, object Source)
        {
            Type Type = typeof(T); 
            // Includes static and non-public properties of T, but looks up only public instance
            // properties on Source's runtime type, with names matched case-insensitively.
            PropertyInfo[] Info = Type.GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (PropertyInfo item in Info)
            {
                string ParameterName = item.Name;
                object ParameterValue = Source.GetType().GetProperty(ParameterName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public) != null ? Source.GetType().GetProperty(ParameterName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public).GetValue(Source, null) : null;
                // Destination properties with no match on Source, or with no setter, keep their
                // values. A value of an unassignable type makes SetValue throw ArgumentException.
                // For a value-type T, the modified copy is what gets returned.
                if (item.CanWrite && Source.GetType().GetProperty(ParameterName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public) != null)
                    item.SetValue(Destination, ParameterValue, null);
            }

            return Destination;
        }

        public static int ToInt32(this string content)
        {

            // Null or "" gives 0, but a whitespace-only string trims to "" and makes Convert throw
            // FormatException. Parsing uses the current culture.
            if (content != null && content != "")
            {

                return Convert.ToInt32(content.Trim());
            }
            else
            {

                return 0;
            }
        }


        public static Int64 ToInt64(this string content)
        {

            if (content != null && content != "")
            {

                return Convert.ToInt64(content.Trim());
            }
            else
            {

                return 0;
            }
        }

        public static Double ToDouble(this string content)
        {

            // Parses with the current culture's decimal separator; null or "" gives 0.
            if (content != null && content != "")
            {

                return Convert.ToDouble(content.Trim());
            }
            else
            {

                return 0;
            }
        }

        public static DateTime ToDateTime(this string content)
        {

            if (content != null && content != "")
            {

                return Convert.ToDateTime(content.Trim());
            }
            else
            {

                // An empty input yields the current time rather than a fixed value.
                return DateTime.Now;
            }
        }

        public static String JoinArray(this string[] items, string delimeter, bool lastDelimeter = false)
        {
            var result = "";
            foreach (var item in items)
            {
                // Appends the delimiter after every item and then removes the final one unless
                // lastDelimeter is set. (["a","b"], ",") gives "a,b", or "a,b," when lastDelimeter
                // is true; an empty array gives "".
                result += item + delimeter;
            }
            if (!lastDelimeter && result.Length > 0)
            {
                result = result.Substring(0, result.Length - delimeter.Length);
            }

            return result;
        }
    }

    public class DirectoryFunc : IDisposable
    {
        SafeHandle handle = new SafeFileHandle(IntPtr.Zero, true);
        bool disposed = false;
        public static void Create(string DirectoryPath, string DirectoryName)
        {
            string DirPath = DirectoryPath + "/" + DirectoryName;
            // SetAccessRights runs only when the directory is newly created; an existing directory
            // is left untouched.
            if (!Directory.Exists(DirPath))
            {
                Directory.CreateDirectory(DirPath);
                SetAccessRights(DirectoryName, DirectoryPath);
            }
        }

        public static void SetAccessRights(string FileName, string FilePath)
        {
            string TheFullPath = FilePath + "/" + FileName;

            FileSecurity fileSecurity = File.GetAccessControl(TheFullPath);
            // Reads the path's rules, both explicit and inherited, with identities resolved to
            // account names.
            AuthorizationRuleCollection rules = fileSecurity.GetAccessRules(true, true, typeof(NTAccount));
            foreach (FileSystemAccessRule rule in rules)
            {
                string UserName = rule.IdentityReference.Value;
                // For each rule of the current Windows account that is not exactly FullControl, an
                // allow FullControl rule is added. The ACL is re-read before each change so that
                // each write starts from the stored state.
                if (rule.FileSystemRights != FileSystemRights.FullControl && UserName == WindowsIdentity.GetCurrent().Name)
                {
                    FileSecurity LatestfileSecurity = System.IO.File.GetAccessControl(TheFullPath);
                    FileSystemAccessRule UserAccountRule = new FileSystemAccessRule(UserName,
               FileSystemRights.FullControl, AccessControlType.Allow);
                    LatestfileSecurity.AddAccessRule(UserAccountRule);

                    File.SetAccessControl(TheFullPath, LatestfileSecurity);
                }
            }
        }

        public static void Remove(string DirectoryPath)
        {
            // Works depth-first: files are deleted first, then each subdirectory recursively, and
            // only then the now-empty directory. Directory.Delete without the recursive flag
            // requires the directory to be empty.
            string[] files = Directory.GetFiles(DirectoryPath);
            string[] dirs = Directory.GetDirectories(DirectoryPath);

            foreach (string file in files)
            {
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                Remove(dir);
            }

            Directory.Delete(DirectoryPath);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                handle.Dispose();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

            disposed = true;
        }

        private DirectoryFunc() { }
    }

    public static class UrlFunc
    {

        /// <summary>
        /// Remove QueryString By Key from url
        /// </summary>
        public static string RemoveQueryStringByKey(this Uri url, params string[] key)
        {
            // Parses the query into a collection whose ToString re-encodes it as a query string.
            var nv = HttpUtility.ParseQueryString(url.Query);

            for (int i = 0; i < key.Length; i++)
            {
                nv.Remove(key[i]);
            }


            string path = url.GetLeftPart(UriPartial.Path);

            // GetLeftPart keeps the scheme, host and path and drops both query and fragment. For
            // …/page?a=1&b=2 with key "a", the result is …/page?b=2, and with no keys left the "?"
            // is omitted.
            return nv.Count > 0 ? string.Format("{0}?{1}", path, nv) : path;
        }
        public static string RemoveQueryStringByKey(string url, params string[] key)
        {
            // Needs an absolute URL; a relative one makes the Uri constructor throw
            // UriFormatException.
            Uri uri = new Uri(url);
            var nv = HttpUtility.ParseQueryString(uri.Query);

            for (int i = 0; i < key.Length; i++)
            {
                nv.Remove(key[i]);
            }


            string path = uri.GetLeftPart(UriPartial.Path);

            return nv.Count > 0 ? string.Format("{0}?{1}", path, nv) : path;
        }
        /// <summary>
        /// Remove Querystring From Url
        /// </summary>
        public static string RemoveQueryString(this Uri url)
        {
            string path = url.GetLeftPart(UriPartial.Path);
            return path;

        }
        public static string RemoveQueryString(string url)
        {
            Uri uri = new Uri(url);
            string path = uri.GetLeftPart(UriPartial.Path);
            return path;

        }

        public static string ReplaceQueryStringParam(string currentPageUrl, string paramToReplace, string newValue)
        {
            // Splits at the first '?', so this also works on relative URLs. For "/list?page=2&q=x"
            // with page set to 3, the result is "/list?page=3&q=x", and a missing parameter is
            // appended.
            string baseUrl = currentPageUrl.IndexOf('?') >= 0 ? currentPageUrl.Substring(0, currentPageUrl.IndexOf('?')) : currentPageUrl;
            string queryString = currentPageUrl.IndexOf('?') >= 0 ? currentPageUrl.Substring(currentPageUrl.IndexOf('?')) : null;
            NameValueCollection query = queryString != null ? HttpUtility.ParseQueryString(queryString) : HttpUtility.ParseQueryString(string.Empty);

            if (query[paramToReplace] != null)
            {
                query[paramToReplace] = newValue;
            }
            else
            {
                query.Add(paramToReplace, newValue);
            }

            return string.Format("{0}?{1}", baseUrl, query);
        }
    }
}
