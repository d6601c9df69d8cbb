/*
 * Holds the username, password and user agent for logging in, plus an int contentType.
 */
namespace Tools.Union.Models
{
    public class LoginModel
    {
        public string username { get; set; }

        public string password { get; set; }

        public string userAgent { get; set; }

        /// <summary>
        ///登录不需要传
        /// </summary>
        public int contentType { get; set; }
    }
}
