/*
 * HTTP helper that posts URL-encoded UTF-8 forms to the ApiBaseUrl app setting plus a path and
 * parses each reply into ApiResult. It also maps ApiResult.data onto typed models and fetches the
 * update check. Post and CheckUpdate log any exception and return null, so callers must check for
 * null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using Tools.Union.Models;

namespace Tools.Union.Utitls
{
    /// <summary>
    /// HTTP请求工具：表单POST到服务端接口，返回值解析为ApiResult
    /// </summary>
    public class HttpRequestUtils
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public static HttpRequestUtils Instance { get; } = new HttpRequestUtils();

        /// <summary>
        /// 以UTF-8表单提交到 ApiBaseUrl + path；请求失败或返回无法解析时记录日志并返回null
        /// </summary>
        public ApiResult Post(string path, Dictionary<string, string> dic)
        {
            // A missing ApiBaseUrl setting gives null, which joins as an empty string and leaves
            // path alone as the URL.
            string url = ConfigurationManager.AppSettings["ApiBaseUrl"] + path;
            try
            {
                // Each key and value is percent-escaped and the pairs are joined as k=v&k=v. A
                // null value is sent as empty, so {token: null} becomes "token=".
                string body = string.Join("&", dic.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? "")));
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded; charset=UTF-8";
                    return JsonConvert.DeserializeObject<ApiResult>(client.UploadString(url, body));
                }
            }
            catch (Exception e)
            {
                log.Error(e, "[" + url + "]请求失败");
                return null;
            }
        }

        /// <summary>
        /// ApiResult.data 转为指定类型
        /// </summary>
        public T Resolve<T>(object data)
        {
            // The data is round-tripped through JSON because it arrives as a loosely typed object,
            // such as a JObject, and has to be mapped onto T's fields.
            return data == null ? default(T) : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(data));
        }

        /// <summary>
        /// 检查更新，返回服务端最新版本；失败返回null
        /// </summary>
        public VersionModel CheckUpdate(string url)
        {
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    ApiResult result = JsonConvert.DeserializeObject<ApiResult>(client.DownloadString(url));
                    // Only resultCode 2000 counts as success. Any other code, a null reply or null
                    // data gives null.
                    TempVersionModel temp = result != null && result.resultCode == 2000 ? Resolve<TempVersionModel>(result.data) : null;
                    if (temp == null)
                    {
                        return null;
                    }
                    return new VersionModel { v = temp.version, url = temp.url, desc = temp.appDesc, upgradeType = temp.upgradeType };
                }
            }
            catch (Exception e)
            {
                log.Error(e, "[" + url + "]检查更新失败");
                return null;
            }
        }
    }
}
