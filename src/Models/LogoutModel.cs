/*
 * Carries the user token and an int contentType for logging out.
 */
namespace Tools.Union.Models
{
    public class LogoutModel
    {
        public string userToken { get; set; }

        /// <summary>
        ///登录不需要传
        /// </summary>
        public int contentType { get; set; }
    }
}
