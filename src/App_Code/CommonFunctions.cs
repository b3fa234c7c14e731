/*
 * Looks up the e-mail addresses of active users in a role and sends HTML mail to such lists.
 * Failures come back as an empty string or false rather than as exceptions.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Mail;

/// <summary>
/// Mails of the application, sent through system.net/mailSettings.
/// </summary>
public static class CommonFunctions
{
    public static string getadminemailid(int RoleID)
    {
        DataTable dt = DataLayer.Instance.SelectDatatable("Select UserEmail from tblUserLogin where Status=1 and Role=" + RoleID);
        // Trimmed addresses are joined by commas, a form that MailAddressCollection.Add splits
        // into separate recipients. A failed query and a role with no active users both give an
        // empty string.
        return dt == null ? "" : string.Join(",", dt.AsEnumerable().Select(dr => dr["UserEmail"].ToString().Trim()));
    }

    public static bool Email_Send(string Subject, string To, string Body)
    {
        try
        {
            using (MailMessage mail = new MailMessage())
            using (SmtpClient smtp = new SmtpClient())
            {
                // An empty To, such as the one getadminemailid returns for a role with no users,
                // throws here and ends as false.
                mail.To.Add(To);
                mail.Subject = Subject;
                mail.Body = Body;
                mail.IsBodyHtml = true;
                smtp.Send(mail);
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
