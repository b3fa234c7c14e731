/*
 * Base for view models holding the logged-in user's ID, read from Users.LoginDetail() on every
 * construction, and message fields; alert stores a message and maps success to "success" or
 * "danger".
 */
using System;
using System.Web;

namespace DorveNor.Models
{
    public class BaseClass
    {
        public string UserID { get; set; }
        public string FilePath { get; set; }
        public string Active { get; set; }
        public string lblMessage { get; set; }
        public bool Display { get; set; }
        public string SetCSS { get; set; }
        public string MessageType { get; set; }
        public BaseClass()
        {
            UserID = Users.LoginDetail().UserID.ToString().Trim();
        }
        public void alert(string message, bool success)
        {
            lblMessage = message;
            MessageType = success ? "success" : "danger";
        }
    }
}
