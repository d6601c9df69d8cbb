/*
 * Login window that sends the credentials as one JSON message over MainWindow's socket client and
 * does not wait for a reply. SetMsg and SetFormDisplayStatus run their work through this window's
 * Dispatcher.Invoke, so code on other threads, such as the socket receive thread, can call them.
 * The last credentials are kept so that showing the window again can repeat the login. Closing
 * this window closes the main window too.
 */
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Media;
using Tools.Union.Models;
using Tools.Union.Utitls;

namespace Tools.Union
{
    /// <summary>
    /// 登录窗口：通过主窗体的socket发送登录信息，结果由主窗体收到LOGIN推送后回调
    /// </summary>
    public partial class LoginWindow : Window
    {
        private readonly MainWindow main;

        // 上次登录使用的用户名密码，自动重新登录时使用
        private string lastUserName;
        private string lastPassword;

        public LoginWindow(MainWindow main)
        {
            InitializeComponent();
            this.main = main;
            // This fills the shared main.configModel from config.json, or with defaults when the
            // file is missing or unreadable, before anything reads it.
            main.configModel = Common.LoadConfig();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            Login(txtUserName.Text.Trim(), txtPassword.Password);
        }

        private void Login(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                SetMsg("请输入用户名和密码");
                return;
            }
            // The credentials are stored before sending, so that SetFormDisplayStatus(true, true)
            // can replay this exact login.
            lastUserName = userName;
            lastPassword = password;
            main.LoginName = userName;
            main.LoginStatus = 1;
            main.LoginTime = DateTime.Now;
            SetMsg("正在登录...", true);
            // InitSocketClient is called before clientSocket is used, so the login goes over the
            // client it prepares.
            main.InitSocketClient();
            main.clientSocket.Send(JsonConvert.SerializeObject(new LoginModel
            {
                username = userName,
                password = password,
                userAgent = "Tools.Union/" + Environment.OSVersion
            }));
        }

        /// <summary>
        /// 显示提示信息（可在socket线程调用）
        /// </summary>
        public void SetMsg(string msg, bool success = false)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                lbMsg.Content = msg;
                lbMsg.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(success ? "#1AB394" : "#ED5565"));
            }));
        }

        /// <summary>
        /// 显示或隐藏登录窗口；isAutoLogin时用上次的用户名密码重新登录
        /// </summary>
        public void SetFormDisplayStatus(bool display, bool isAutoLogin = false)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Visibility = display ? Visibility.Visible : Visibility.Hidden;
                if (display && isAutoLogin)
                {
                    // Before any login the stored values are null, so this call only shows the
                    // prompt about missing input.
                    Login(lastUserName, lastPassword);
                }
            }));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            main.Close();
        }
    }
}
