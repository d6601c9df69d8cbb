/*
 * Banner that shows a message and hides itself two seconds later. SetMessage stops and restarts
 * the one timer, so a new message gets a full two seconds instead of the time left over from the
 * last one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ToastBox
{
    /// <summary>
    /// 提示信息，显示约2秒后自动隐藏
    /// </summary>
    public partial class Toast : UserControl
    {
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };

        public Toast()
        {
            InitializeComponent();
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                Visibility = Visibility.Collapsed;
            };
        }

        public void SetMessage(string text)
        {
            txtMessage.Text = text;
            Visibility = Visibility.Visible;
            timer.Stop();
            timer.Start();
        }
    }
}
