/*
 * Reads and writes config.json in the application's base directory with JSON.NET, and gets the
 * client version from it. Errors are logged through NLog instead of thrown, so LoadConfig always
 * returns a ConfigModel and SaveConfig never throws.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using Tools.Union.Models;

namespace Tools.Union.Utitls
{
    /// <summary>
    /// 公共方法：本地配置文件 config.json（程序目录下）的读写与当前版本
    /// </summary>
    public class Common
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        private static string ConfigPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json"); }
        }

        /// <summary>
        /// 读取配置；文件缺失或损坏时返回默认配置
        /// </summary>
        public static ConfigModel LoadConfig()
        {
            try
            {
                // A file that holds only the JSON literal null deserializes to null, so the ??
                // operator falls back to defaults then as well.
                return JsonConvert.DeserializeObject<ConfigModel>(File.ReadAllText(ConfigPath)) ?? new ConfigModel();
            }
            catch (Exception e)
            {
                log.Error(e, "读取配置文件失败");
                return new ConfigModel();
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public static void SaveConfig(ConfigModel config)
        {
            try
            {
                File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(config, Formatting.Indented));
            }
            catch (Exception e)
            {
                log.Error(e, "保存配置文件失败");
            }
        }

        /// <summary>
        /// 当前客户端版本（配置文件中的version），没有时返回null
        /// </summary>
        public static VersionModel GetCurrentClientVersion()
        {
            // The file is read again on every call. An empty or missing version gives null, which
            // About shows as "--".
            string version = LoadConfig().version;
            return string.IsNullOrEmpty(version) ? null : new VersionModel { v = version };
        }
    }
}
