/*
 * Settings window. Its checkboxes start from main.configModel, and Setting_Click writes both back
 * and saves config.json. Logout sends a LogoutModel with the current token over the socket, closes
 * this window and then calls main.ReLogin.
 */
using Newtonsoft.Json;
using System.Windows;
using Tools.Union.Models;
using Tools.Union.Utitls;

namespace Tools.Union
{
    /// <summary>
    /// 设置窗口：通知开关（保存到配置文件）与退出登录
    /// </summary>
    public partial class LogoutWindow : Window
    {
        private readonly MainWindow main;

        public LogoutWindow(MainWindow main)
        {
            InitializeComponent();
            this.main = main;
            chkDisableAlert.IsChecked = main.configModel.disableAlert;
            chkDisableSound.IsChecked = main.configModel.disableSound;
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            // The "== true" test turns an unchecked or indeterminate (null) box into false.
            main.configModel.disableAlert = chkDisableAlert.IsChecked == true;
            main.configModel.disableSound = chkDisableSound.IsChecked == true;
            Common.SaveConfig(main.configModel);
        }

        private void btnLogout_Click(object sender, RoutedEventArgs e)
        {
            main.clientSocket.Send(JsonConvert.SerializeObject(new LogoutModel
            {
                userToken = AppGlobal.userToken,
                contentType = (int)Enums.ContentTypeEnum.注销
            }));
            this.Close();
            main.ReLogin();
        }
    }
}
