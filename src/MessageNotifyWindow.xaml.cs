/*
 * Corner popup for one pushed notification. AnimateShow builds it through the private constructor,
 * shows it, fades it from opacity 0 to 1 over 500 ms and starts a six-second timer that closes it.
 * A click passes the data to main.OnClickNotifyButton and then closes the popup.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Tools.Union.Models;

namespace Tools.Union
{
    /// <summary>
    /// 右下角消息弹窗：淡入显示，点击打开对应页面，数秒后自动关闭
    /// </summary>
    public partial class MessageNotifyWindow : Window
    {
        private readonly MainWindow main;
        private readonly ResponseResultData data;
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(6) };

        private MessageNotifyWindow(MainWindow main, ResponseResultData data)
        {
            InitializeComponent();
            this.main = main;
            this.data = data;
            // Any notificationType other than SUPPLY_CREATE gets the inquiry title.
            this.txtTitle.Text = data.notificationType == "SUPPLY_CREATE" ? "新供应单" : "新询货单";
            this.txtContent.Text = data.content;
            // The popup sits 10 pixels in from the bottom-right corner of the work area, which
            // leaves out the taskbar. The position uses the window's designed Width and Height.
            this.Left = SystemParameters.WorkArea.Right - this.Width - 10;
            this.Top = SystemParameters.WorkArea.Bottom - this.Height - 10;
            this.Opacity = 0;
            timer.Tick += (s, e) => this.Close();
            this.Closed += (s, e) => timer.Stop();
        }

        public static void AnimateShow(MainWindow main, ResponseResultData data)
        {
            var window = new MessageNotifyWindow(main, data);
            window.Show();
            window.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(500)));
            window.timer.Start();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            main.OnClickNotifyButton(data, EventArgs.Empty);
            this.Close();
        }
    }
}
