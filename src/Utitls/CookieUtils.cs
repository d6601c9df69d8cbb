/*
 * Copies System.Net cookies into CefSharp's global cookie manager so that a CEF browser sends them
 * for a given URL. Each method builds one CEF Cookie per input cookie, forces its path to "/",
 * passes it to SetCookieAsync and then spins until the task ends, which blocks the calling thread.
 * SetCefCookies keeps each cookie's own domain and first points cookie storage at the current
 * directory. SetCefCookie takes the domain from the URL's host instead.
 */
using CefSharp;
using System;

namespace Tools.Union.Utitls
{
    /// <summary>
    /// 使用CEF控件打开网页时需要导入Cookie，由此进行该操作
    /// </summary>
    public class CookieUtils
    {
        /// <summary>
        /// 设置网页Cookies
        /// </summary>
        public static void SetCefCookies(string url, System.Net.CookieCollection cookies)
        {
            // The true flag asks CEF to persist session cookies too, and this runs again on every
            // call.
            Cef.GetGlobalCookieManager().SetStoragePath(Environment.CurrentDirectory, true);
            foreach (System.Net.Cookie cookie in cookies)
            {
                Cookie cef_cookie = new Cookie();
                cef_cookie.Creation = System.DateTime.Now;
                cef_cookie.Domain = cookie.Domain;
                cef_cookie.Name = cookie.Name;
                cef_cookie.Value = cookie.Value;
                // A session cookie has no expiry (DateTime.MinValue) and stays one.
                cef_cookie.Expires = cookie.Expires == DateTime.MinValue ? (DateTime?)null : cookie.Expires;
                // The source cookie's path is dropped, so the cookie applies to every path on its
                // domain.
                cef_cookie.Path = "/";
                var r = Cef.GetGlobalCookieManager().SetCookieAsync(url, cef_cookie);
                while (!r.IsCompleted);
                // Reading Result rethrows any failure of the set operation as an
                // AggregateException.
                var ret = r.Result;
            }
        }
        /// <summary>
        /// 设置网页Cookie
        /// </summary>
        public static void SetCefCookie(string url, System.Net.Cookie cookie)
        {
            Uri myUri = new Uri(url);
            Cookie cef_cookie = new Cookie();
            cef_cookie.Creation = System.DateTime.Now;
            cef_cookie.Domain = myUri.Host;
            cef_cookie.Name = cookie.Name;
            cef_cookie.Value = cookie.Value;
            cef_cookie.Expires = cookie.Expires == DateTime.MinValue ? (DateTime?)null : cookie.Expires;
            cef_cookie.Path = "/";
            var r = Cef.GetGlobalCookieManager().SetCookieAsync(url, cef_cookie);
            while (!r.IsCompleted) ;
            var ret = r.Result;
        }
    }
}
