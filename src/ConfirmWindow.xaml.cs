/*
 * Confirmation dialog: OK closes the window and then raises Callback with the constructor's data
 * as sender, so a handler can tell what was confirmed; Cancel only closes.
 */
using System;
using System.Windows;

namespace Tools.Union
{
    /// <summary>
    /// 确认框：确定时关闭并以data为sender回调，取消只关闭
    /// </summary>
    public partial class ConfirmWindow : Window
    {
        public delegate void CallbackEvent(object sender, EventArgs e);

        public event CallbackEvent Callback;

        private readonly object data;

        public ConfirmWindow(string msg, object data)
        {
            InitializeComponent();
            this.txtMessage.Text = msg;
            this.data = data;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // Callback fires after Close, so handlers run with the dialog already closed.
            Callback?.Invoke(data, EventArgs.Empty);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
