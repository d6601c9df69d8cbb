namespace Tools.Union.Models
{
    /// <summary>
    /// User settings; both switches default to off, so alerts and sound start enabled.
    /// </summary>
    public class ConfigModel
    {
        /// <summary>
        /// 关闭弹窗
        /// </summary>
        public bool disableAlert { get; set; } = false;

        /// <summary>
        /// 关闭声音通知
        /// </summary>
        public bool disableSound { get; set; } = false;

        /// <summary>
        /// 版本
        /// </summary>
        public string version { get; set; }
    }
}
