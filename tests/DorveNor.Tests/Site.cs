/*
 * Drives the running web site over HTTP for end-to-end tests. Each Site owns one HttpClient with
 * its own cookie jar, so separate instances are separate sessions. Sign-in is a GET to /login with
 * the address as code, and the kept cookies carry the session into later calls. NewUser chains
 * these steps: it registers an account, has an admin approve it through the edit form found by Id,
 * then signs in again. Mails polls the SMTP log under .run so tests can check sent mail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;

namespace DorveNor.Tests
{
    /// <summary>One browser on the started program (./run.sh test starts it): cookies kept, redirects not followed.</summary>
    public class Site
    {
        /// <summary>
        /// DORVENOR_URL overrides the address; otherwise a local port is used.
        /// </summary>
        public static readonly string Url = Environment.GetEnvironmentVariable("DORVENOR_URL") ?? "http://127.0.0.1:8080";
        /// <summary>
        /// Redirects are not followed, so tests can read the status and the Location header
        /// themselves.
        /// </summary>
        readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(Url), Timeout = TimeSpan.FromMinutes(5) };

        public HttpResponseMessage Get(string path)
        {
            // Blocks on the task, so every call waits for the full response.
            return client.GetAsync(path).Result;
        }

        public HttpResponseMessage Post(string path, params string[] pairs)
        {
            // Arguments alternate name and value, and an odd last one is dropped: 5 arguments give
            // 5 / 2 = 2 pairs.
            var form = new FormUrlEncodedContent(Enumerable.Range(0, pairs.Length / 2).Select(i => new KeyValuePair<string, string>(pairs[2 * i], pairs[2 * i + 1])));
            return client.PostAsync(path, form).Result;
        }

        public string Page(string path)
        {
            return Get(path).Content.ReadAsStringAsync().Result;
        }

        public string PostPage(string path, params string[] pairs)
        {
            return Post(path, pairs).Content.ReadAsStringAsync().Result;
        }

        public static string Location(HttpResponseMessage response)
        {
            // OriginalString keeps a relative Location as it was sent instead of resolving it.
            return response.Headers.Location == null ? null : response.Headers.Location.OriginalString;
        }

        public static Site SignIn(string email)
        {
            Site site = new Site();
            site.Get("/login?code=" + Uri.EscapeDataString(email));
            return site;
        }

        public static Site Admin()
        {
            return SignIn("admin@dorvenor.local");
        }

        public static string Unique(string text)
        {
            // Eight hex characters of a new GUID keep names distinct between runs.
            return text + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>A new account, approved by the Admin with the role given (2 Recruiter, 3 User), signed in.</summary>
        public static Site NewUser(string role, out string email)
        {
            email = Unique("user") + "@example.com";
            // This first sign-in only serves to create the pending account, and its Site is
            // discarded.
            SignIn(email);
            // Each Admin() call opens a new signed-in session. One reads the pending list to find
            // the edit id after the address, and the other posts the approval form.
            Admin().Post("/user/edituser/" + Id(Admin().Page("/user/pendingusers"), email, "/user/edituser/"), "EmailID", email, "ddlRoles", role, "chkActive", "true", "btnsubmit", "Submit");
            return SignIn(email);
        }

        /// <summary>The id in the first link starting with link after text on the page.</summary>
        public static string Id(string html, string text, string link)
        {
            // Singleline lets .*? cross line breaks, and the lazy match picks the first link after
            // text.
            Match m = Regex.Match(html, Regex.Escape(text) + ".*?" + Regex.Escape(link) + @"(\d+)", RegexOptions.Singleline);
            if (!m.Success) { throw new Exception("no " + link + " after " + text); }
            return m.Groups[1].Value;
        }

        public static string Mails(string text)
        {
            // Goes three levels up from the test binaries into the .run folder.
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".run", "smtp.log");
            // Checks up to 20 times, 250 ms apart, about 5 seconds in all, then returns the whole
            // log whether or not text ever appeared.
            for (int i = 0; i < 20 && !File.ReadAllText(log).Contains(text); i++) { Thread.Sleep(250); }
            return File.ReadAllText(log);
        }
    }
}
