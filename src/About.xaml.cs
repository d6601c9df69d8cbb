/*
 * Shows the about dialog and fills its version label from the version in config.json, or "--" when
 * none is set.
 */
using System.Windows;
using Tools.Union.Models;
using Tools.Union.Utitls;

namespace Tools.Union
{
    /// <summary>
    /// 关于窗口：程序名称与当前版本
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            VersionModel version = Common.GetCurrentClientVersion();
            lbVersion.Content = string.Format("版本号:{0}", version != null ? version.v : "--");
        }
    }
}
