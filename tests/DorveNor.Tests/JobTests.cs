/*
 * End-to-end tests that drive the running site over HTTP through Site. xUnit builds a new instance
 * for each test, so each test gets its own Site.Admin session and makes its own records with
 * Site.Unique names, which keeps tests independent of one another's data. Forms are posted as
 * alternating name and value arguments. Results are checked through the redirect Location or
 * through text in the returned HTML. Ids for later URLs are read back from list pages with
 * Site.Id.
 */
using System.Net;
using Xunit;

namespace DorveNor.Tests
{
    /// <summary>The jobs, used through HTTP on the started program.</summary>
    public class JobTests
    {
        readonly Site admin = Site.Admin();

        string AddPosition(string name)
        {
            // Posting the Submit button creates the position, and the new id is then read from its
            // edit link on the list page.
            admin.Post("/position/addposition", "PositionName", name, "Description", "C#, SQL Server", "btnsubmit", "Submit");
            return Site.Id(admin.Page("/position/viewposition"), name, "/position/addposition/");
        }

        string AddCandidate(string name, string skills = "C#, SQL Server")
        {
            // The e-mail is derived from the name. Kari's is later edited to a fixed address that
            // the CSV check looks for.
            admin.Post("/candidate/addcandidate", "CandidateName", name, "EmailID", name + "@example.com", "Mobile", "+47 900 00 000", "Skills", skills, "Experience", "3 years", "btnsubmit", "Submit");
            return Site.Id(admin.Page("/candidate/viewcandidate"), name, "/candidate/addcandidate/");
        }

        /// <summary>A position with two candidates selected for it: { position, first, second }.</summary>
        string[] Selection()
        {
            // Unique names let this be called by several tests without one test finding another's
            // position or candidates.
            string position = AddPosition(Site.Unique("Position")), first = AddCandidate(Site.Unique("ola")), second = AddCandidate(Site.Unique("kari"));
            // The repeated chkCandidate field posts both ids at once, the way two ticked check
            // boxes do.
            admin.Post("/candidateselection/select/" + position, "chkCandidate", first, "chkCandidate", second, "btnSubmit", "Submit");
            return new[] { position, first, second };
        }

        [Fact]
        public void Sign_in_lets_an_approved_account_in_and_keeps_a_new_one_waiting()
        {
            Site anonymous = new Site();
            // Unauthenticated requests are sent to login with the path in ReturnUrl, encoded with
            // a lowercase %2f.
            Assert.Equal("/login?ReturnUrl=%2fdashboard", Site.Location(anonymous.Get("/dashboard")));
            Assert.Contains("value=\"Login With Gmail\"", anonymous.Page("/login"));
            // Pressing the login button returns the sign-in form, whose e-mail field is named
            // "code".
            Assert.Contains("name=\"code\"", anonymous.PostPage("/login", "btnSubmit", "Login With Gmail"));

            Assert.Contains("Welcome, Admin", admin.Page("/dashboard"));
            // A local ReturnUrl is honoured after sign-in.
            Assert.Equal("/candidate/viewcandidate", Site.Location(new Site().Get("/login?code=admin%40dorvenor.local&ReturnUrl=%2fcandidate%2fviewcandidate")));
            // An absolute ReturnUrl pointing to another site is not followed, and sign-in falls
            // back to /dashboard.
            Assert.Equal("/dashboard", Site.Location(new Site().Get("/login?code=admin%40dorvenor.local&ReturnUrl=http%3A%2F%2Fexample.org%2F")));

            string stranger = Site.Unique("stranger") + "@example.com";
            // Only opening the thank-you page with an address must not sign that address up. The
            // check further down confirms no mail mentions it.
            new Site().Get("/login/thankyou?email=" + WebUtility.UrlEncode(stranger));
            string email = Site.Unique("new") + "@example.com";
            Site newcomer = new Site();
            // A first sign-in with an unknown address takes LoginModel's insert branch and lands
            // on the thank-you page.
            string thankyou = Site.Location(newcomer.Get("/login?code=" + WebUtility.UrlEncode(email)));
            Assert.Equal("/login/thankyou?email=" + email.Replace("@", "%40"), thankyou);
            Assert.Contains("waits for an Admin's approval", newcomer.Page(thankyou));
            Assert.Contains(email + " has been signed up", Site.Mails(email));
            Assert.DoesNotContain(stranger, Site.Mails(email));
            // A second sign-in still ends on thank-you, because the account has no approved status
            // or role yet.
            Assert.StartsWith("/login/thankyou", Site.Location(newcomer.Get("/login?code=" + WebUtility.UrlEncode(email))));
            Assert.StartsWith("/login?ReturnUrl", Site.Location(newcomer.Get("/dashboard")));

            var emptyCookie = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, Site.Url + "/dashboard");
            // Empty auth cookies must count as signed out. Cookie handling is turned off below so
            // that this header is sent exactly as written.
            emptyCookie.Headers.Add("Cookie", ".MONOAUTH=; .ASPXAUTH=");
            Assert.StartsWith("/login?ReturnUrl", Site.Location(new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }).SendAsync(emptyCookie).Result));
        }

        [Fact]
        public void Sign_out_asks_for_sign_in_again()
        {
            Assert.Equal(HttpStatusCode.OK, admin.Get("/dashboard").StatusCode);
            // Logout redirects to /login and ends the session, so the same Site is asked to sign
            // in again.
            Assert.Equal("/login", Site.Location(admin.Get("/login/logout")));
            Assert.Equal("/login?ReturnUrl=%2fdashboard", Site.Location(admin.Get("/dashboard")));
        }

        [Fact]
        public void Menu_and_pages_follow_the_role()
        {
            string email;
            // Role id 2 is Recruiter, as the approval test shows. Role id 3 is the role that
            // InterviewerList draws interviewers from. Both calls write the same e-mail variable;
            // only the two sessions are used afterwards.
            Site recruiter = Site.NewUser("2", out email), user = Site.NewUser("3", out email);
            string menu = recruiter.Page("/dashboard");
            Assert.Contains("/candidate/viewcandidate", menu);
            Assert.DoesNotContain("/user/pendingusers", menu);
            Assert.Contains("/user/pendingusers", admin.Page("/leftpanel"));
            Assert.Equal(HttpStatusCode.OK, recruiter.Get("/home").StatusCode);
            // A signed-in user who lacks the role is sent to /dashboard rather than to login.
            Assert.Equal("/dashboard", Site.Location(recruiter.Get("/user/pendingusers")));
            Assert.DoesNotContain("/candidate/viewcandidate", user.Page("/dashboard"));
            Assert.Equal("/dashboard", Site.Location(user.Get("/home")));
            Assert.Equal("/dashboard", Site.Location(user.Get("/candidate/viewcandidate")));
            // Role 3 still reaches the interviewer inputs page, even though most other pages
            // redirect it.
            Assert.Equal(HttpStatusCode.OK, user.Get("/applicants/Interviewerinputs/1").StatusCode);
        }

        [Fact]
        public void Admin_approves_a_pending_user_with_a_role()
        {
            string email = Site.Unique("rita") + "@example.com";
            // A first sign-in leaves the account pending, which puts it on the pending users list.
            Site.SignIn(email);
            string id = Site.Id(admin.Page("/user/pendingusers"), email, "/user/edituser/");
            // Submitting without a role fails validation, and the account stays pending.
            Assert.Contains("Alert! Select Roles", admin.PostPage("/user/edituser/" + id, "EmailID", email, "ddlRoles", "", "chkActive", "true", "btnsubmit", "Submit"));
            Assert.Contains(email, admin.Page("/user/pendingusers"));

            // After a successful save, the redirect follows the posted backUrl.
            var saved = admin.Post("/user/edituser/" + id, "EmailID", email, "backUrl", Site.Url + "/user/pendingusers", "ddlRoles", "2", "chkActive", "true", "btnsubmit", "Submit");
            Assert.Equal(Site.Url + "/user/pendingusers", Site.Location(saved));
            Assert.DoesNotContain(email, admin.Page("/user/pendingusers"));
            Assert.Contains(email + "</td><td>Recruiter", admin.Page("/user/activeusers"));
            Assert.Contains("To: " + email, Site.Mails("To: " + email));
            // A fresh sign-in after approval reaches the dashboard, which shows the granted role.
            Assert.Contains("(Recruiter)", Site.SignIn(email).Page("/dashboard"));
        }

        [Fact]
        public void Candidate_pool_adds_edits_searches_and_downloads()
        {
            string skill = Site.Unique("Skill");
            // Both invalid posts must be refused without creating a candidate; the next line
            // checks the list.
            Assert.Contains("Alert! Enter candidate name", admin.PostPage("/candidate/addcandidate", "CandidateName", "", "EmailID", "empty@example.com", "btnsubmit", "Submit"));
            Assert.Contains("Alert! Enter a valid e-mail", admin.PostPage("/candidate/addcandidate", "CandidateName", "Bad", "EmailID", "bad-address", "btnsubmit", "Submit"));
            Assert.DoesNotContain("empty@example.com", admin.Page("/candidate/viewcandidate"));

            string ola = Site.Unique("Ola"), kari = Site.Unique("Kari");
            AddCandidate(ola, "C#, " + skill);
            string id = AddCandidate(kari, "Java");
            // Editing redirects to the list. An unknown id redirects there too, as the check below
            // shows.
            Assert.Equal("/candidate/viewcandidate", Site.Location(admin.Post("/candidate/addcandidate/" + id, "CandidateName", kari, "EmailID", "kari@example.com", "Skills", "Java, " + skill, "btnsubmit", "Submit")));
            Assert.Contains("value=\"Java, " + skill, admin.Page("/candidate/addcandidate/" + id));
            Assert.Equal("/candidate/viewcandidate", Site.Location(admin.Get("/candidate/addcandidate/99999")));

            // The search uses the lowercased skill, so it must match case-insensitively, and it
            // finds exactly the two candidates that have the skill.
            string found = admin.PostPage("/candidate/viewcandidate", "txtSearch", skill.ToLower(), "btnSearch", "Search");
            Assert.Contains(ola, found);
            Assert.Contains(kari, found);
            Assert.DoesNotContain("empty@example.com", found);
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(found, "/candidate/addcandidate/\\d").Count);
            // Reset empties the search box and lists every candidate again, which is more than the
            // two found above.
            string reset = admin.PostPage("/candidate/viewcandidate", "txtSearch", skill, "btnReset", "Reset");
            Assert.Contains("name=\"txtSearch\" value=\"\"", reset);
            Assert.True(System.Text.RegularExpressions.Regex.Matches(reset, "/candidate/addcandidate/\\d").Count > 2);

            // Download exports the current search as CSV with quoted values: a header line plus
            // the two found candidates makes three lines.
            var file = admin.Post("/candidate/viewcandidate", "txtSearch", skill, "btnDownload", "Download");
            Assert.Equal("text/csv", file.Content.Headers.ContentType.MediaType);
            string csv = file.Content.ReadAsStringAsync().Result;
            Assert.StartsWith("CandidateID,CandidateName,EmailID", csv);
            Assert.Contains("\"" + kari + "\",\"kari@example.com\"", csv);
            Assert.Equal(3, csv.Trim().Split('\n').Length);
        }

        [Fact]
        public void Positions_are_added_edited_and_link_to_selection()
        {
            // An empty name fails validation. Each row of the list then links to selection,
            // approval and applicants for its position.
            Assert.Contains("Alert! Enter position name", admin.PostPage("/position/addposition", "PositionName", "", "btnsubmit", "Submit"));
            string name = Site.Unique("Backend"), id = AddPosition(name);
            Assert.Equal("/position/viewposition", Site.Location(admin.Post("/position/addposition/" + id, "PositionName", name + " senior", "Description", "Lead", "btnsubmit", "Submit")));
            string list = admin.Page("/position/viewposition");
            Assert.Contains(name + " senior", list);
            Assert.Contains("/candidateselection/select/" + id, list);
            Assert.Contains("/candidateselection/approve/" + id, list);
            Assert.Contains("/applicants/position/" + id, list);
        }

        [Fact]
        public void Candidates_are_selected_for_a_position_and_taken_back()
        {
            string position = AddPosition(Site.Unique("Position")), ola = AddCandidate(Site.Unique("ola"));
            // Position id 0 is refused with a redirect to the position list.
            Assert.Equal("/position/viewposition", Site.Location(admin.Get("/candidateselection/select/0")));
            Assert.Contains("Alert! Please select at least one candidate", admin.PostPage("/candidateselection/select/" + position, "btnSubmit", "Submit"));
            // A selected candidate loses its check box and gains a Reject button and an edit link.
            // Rejecting, as below, restores the check box.
            string page = admin.PostPage("/candidateselection/select/" + position, "chkCandidate", ola, "btnSubmit", "Submit");
            Assert.Contains("value=\"Reject_" + ola + "\"", page);
            Assert.Contains("/applicants/edit/" + position + "/" + ola, page);
            Assert.DoesNotContain("name=\"chkCandidate\" value=\"" + ola + "\"", page);
            page = admin.PostPage("/candidateselection/select/" + position, "btnReject", "Reject_" + ola);
            Assert.Contains("name=\"chkCandidate\" value=\"" + ola + "\"", page);
            Assert.DoesNotContain("Reject_" + ola, page);
        }

        [Fact]
        public void Selected_candidates_are_approved_or_rejected()
        {
            string[] s = Selection();
            string email;
            Site user = Site.NewUser("3", out email);
            Assert.Contains("value=\"Approve_" + s[1] + "\"", user.Page("/candidateselection/approve/" + s[0]));
            // A role-3 user approves the first candidate and rejects the second. With no undecided
            // candidate left, no Approve button remains, and the admin's select page shows the
            // same outcomes.
            user.Post("/candidateselection/approve/" + s[0], "btnApprove", "Approve_" + s[1]);
            string page = user.PostPage("/candidateselection/approve/" + s[0], "btnReject", "Reject_" + s[2]);
            Assert.Contains("<td>Approved</td>", page);
            Assert.Contains("<td>Rejected</td>", page);
            Assert.DoesNotContain("Approve_", page);
            string select = admin.Page("/candidateselection/select/" + s[0]);
            Assert.Contains("<td>Approved</td>", select);
            Assert.Contains("<td>Rejected</td>", select);
        }

        [Fact]
        public void Applicants_are_listed_and_a_rejected_one_reopened()
        {
            // Removing every applicant first makes the two listing pages load with no rows.
            DataLayer.Instance.SelectDatatable("Delete from tblApplicants");
            Assert.Equal(HttpStatusCode.OK, admin.Get("/applicants").StatusCode);
            Assert.Equal(HttpStatusCode.OK, admin.Get("/applicants/position").StatusCode);
            // A non-numeric or unknown position id redirects back to /applicants/position.
            Assert.Equal("/applicants/position", Site.Location(admin.Get("/applicants/position/abc")));

            string[] s = Selection();
            Assert.Equal("/applicants/position", Site.Location(admin.Get("/applicants/position/99999")));
            admin.Post("/candidateselection/approve/" + s[0], "btnReject", "Reject_" + s[1]);
            Assert.Contains("<td>Rejected</td>", admin.Page("/applicants/Index/" + s[0]));
            Assert.Contains("/applicants/position/" + s[0], admin.Page("/applicants"));
            string page = admin.Page("/applicants/position/" + s[0]);
            // Only the rejected applicant is offered Activate. Posting it calls
            // ActivatereOpenApplicant, after which no applicant on the page shows as rejected.
            Assert.Contains("value=\"Activate_" + s[1] + "\"", page);
            Assert.DoesNotContain("value=\"Activate_" + s[2] + "\"", page);
            page = admin.PostPage("/applicants/position/" + s[0], "btnActivate", "Activate_" + s[1]);
            Assert.Contains("Applicant reopened", page);
            Assert.DoesNotContain("Activate_", page);
            Assert.DoesNotContain("<td>Rejected</td>", page);
        }

        [Fact]
        public void An_applicant_gets_an_interview_date_and_interviewer()
        {
            string[] s = Selection();
            string email;
            // Creating a role-3 user makes sure the interviewer drop-down has at least one option
            // to pick.
            Site.NewUser("3", out email);
            string edit = "/applicants/edit/" + s[0] + "/" + s[1], interviewer = Site.Id(admin.Page(edit), "name=\"ddlInterviewer\"", "<option value=\"");
            Assert.Contains("Alert! Enter interview date", admin.PostPage(edit, "InterviewDate", "", "ddlInterviewer", interviewer, "Remarks", "First round", "btnSubmit", "Submit"));
            // A valid save redirects to the candidate selection page for the position. Reloading
            // the edit page shows the stored date in datetime-local form.
            Assert.Equal("/candidateselection/select/" + s[0], Site.Location(admin.Post(edit, "InterviewDate", "2026-12-20T10:00", "ddlInterviewer", interviewer, "Remarks", "First round", "btnSubmit", "Submit")));
            string page = admin.Page(edit);
            Assert.Contains("value=\"2026-12-20T10:00\"", page);
            Assert.Contains("First round", page);
            Assert.Contains("2026-12-20 10:00", admin.Page("/applicants/position/" + s[0]));
            // An unknown candidate makes FillData return false, and the edit page redirects to
            // /applicants.
            Assert.Equal("/applicants", Site.Location(admin.Get("/applicants/edit/" + s[0] + "/99999")));
        }

        [Fact]
        public void Interviewer_inputs_set_the_applicant_status()
        {
            string[] s = Selection();
            // The inputs URL is built from the link that follows the position's link on the
            // applicants page.
            string inputs = "/applicants/Interviewerinputs/" + Site.Id(admin.Page("/applicants/position/" + s[0]), "/applicants/position/" + s[0], "/applicants/Interviewerinputs/");
            Assert.Contains("Alert! Select status", admin.PostPage(inputs, "ddlStatus", "", "Feedback", "Good", "btnsubmit", "Submit"));
            // Saving a Rejected status shows the feedback with its author and the bold status. It
            // also makes Activate appear for the applicant.
            string page = admin.PostPage(inputs, "ddlStatus", "Rejected", "Feedback", "Not strong enough in SQL", "btnsubmit", "Submit");
            Assert.Contains("<td>Not strong enough in SQL</td><td>Admin</td>", page);
            Assert.Contains("<b>Rejected</b>", page);
            Assert.Contains("Activate_", admin.Page("/applicants/position/" + s[0]));
        }

        [Fact]
        public void Comments_are_added_listed_and_edited()
        {
            string[] s = Selection();
            string applicant = Site.Id(admin.Page("/applicants/position/" + s[0]), "/applicants/position/" + s[0], "/applicants/comments/"), path = "/applicants/comments/" + applicant;
            Assert.Contains("Alert! Enter comment", admin.PostPage(path, "Comment", "", "btnsubmit", "Submit"));
            // A dollar sign triggers a special-character check whose message appears exactly once
            // on the page.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(admin.PostPage(path, "Comment", "Costs $100", "btnsubmit", "Submit"), "Special Character not Allowed"));
            admin.PostPage(path, "Comment", "Good communication", "btnsubmit", "Submit");
            string page = admin.PostPage(path, "Comment", "Ask about notice period", "btnsubmit", "Submit");
            Assert.Contains("<td>Ask about notice period</td><td>Admin</td>", page);
            // The comment id is read from its edit link, and opening that URL loads the text into
            // the textarea.
            string comment = Site.Id(page, "Good communication", path + "/");
            Assert.Contains(">Good communication</textarea>", admin.Page(path + "/" + comment));
            // Saving under an existing id replaces that comment rather than adding a new one.
            page = admin.PostPage(path + "/" + comment, "Comment", "Very good communication", "btnsubmit", "Submit");
            Assert.Contains("<td>Very good communication</td>", page);
            Assert.DoesNotContain("<td>Good communication</td>", page);
            // An unknown comment id makes FillData return false, which redirects to /applicants.
            Assert.Equal("/applicants", Site.Location(admin.Get(path + "/99999")));
        }
    }
}
