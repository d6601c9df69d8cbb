/*
 * Flashes the taskbar entry of hwnd count times, interval milliseconds apart, and then makes one
 * last call with false. The work runs on a background thread, so the caller is not blocked and the
 * thread does not keep the process alive.
 */
using System;
using System.Threading;

namespace Tools.Union.Utitls
{
    /// <summary>
    /// 任务栏图标闪烁
    /// </summary>
    public class FlashWindowHelper
    {
        /// <summary>
        /// 后台线程闪烁count次，每次间隔interval毫秒，最后恢复
        /// </summary>
        public void Flash(int count, int interval, IntPtr hwnd)
        {
            new Thread(() =>
            {
                for (int n = 0; n < count; n++)
                {
                    Win32.FlashWindow(hwnd, true);
                    Thread.Sleep(interval);
                }
                Win32.FlashWindow(hwnd, false);
            })
            {
                IsBackground = true
            }.Start();
        }
    }
}
