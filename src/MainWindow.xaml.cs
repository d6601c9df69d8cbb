/*
 * Main borderless window of a desktop client: it hides itself on load, shows a login window, and
 * becomes visible only after the socket server confirms the login. Server messages arrive through
 * ClientSocket_OnReciveMessage as JSON text, which drives login success or failure, forced logout,
 * and new-item notifications (sound, popup, taskbar flash and a blinking tray icon). Four tabs
 * share one Frame, and each tab's page is created once and cached in pages by image name. A
 * background thread compares the local and server versions at load and on request, and closing the
 * window sends a logout, releases the tray icon and kills the process.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Tools.Union.Models;
using Tools.Union.Utitls;
using Tools.Union.Pages;
using WF = System.Windows.Forms;
using Newtonsoft.Json;
using NLog;
using System.Windows.Interop;

namespace Tools.Union
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        /// <summary>
        /// Tab and title-bar images are shared statics, filled by InitSource at load and swapped
        /// between normal and "on" (highlighted or hovered) variants by the tab and hover handlers.
        /// </summary>
        private static ImageSource imageSourceHomeHigh;
        private static ImageSource imageSourceHome;
        private static ImageSource imageSourceSupplyHigh;
        private static ImageSource imageSourceSupply;
        private static ImageSource imageSourceConsultHigh;
        private static ImageSource imageSourceConsult;
        private static ImageSource imageSourceMySupplyHigh;
        private static ImageSource imageSourceMySupply;
        private static ImageSource imageSourceSmall;
        private static ImageSource imageSourceSmall_On;
        private static ImageSource imageSourceMax;
        private static ImageSource imageSourceMax_On;
        private static ImageSource imageSourceMaxOff;
        private static ImageSource imageSourceMaxOff_On;
        private static ImageSource imageSourceClose;
        private static ImageSource imageSourceClose_On;

        private static Logger log = LogManager.GetCurrentClassLogger();

        public string LoginName
        {
            get;
            set;
        }
        public ConfigModel configModel
        {
            get;
            set;
        }
        /// <summary>
        /// Replaced by InitSocketClient when absent or disconnected; ReLogin and Window_Closed
        /// close it and set it back to null.
        /// </summary>
        public SocketClient clientSocket;//socket
        public LoginWindow login;//登录窗口
        public int LoginStatus = 0;//用户登录状态,0=未登录;1=已发起登录;2=登录成功
        /// <summary>
        /// Set when a login succeeds; while a login is pending (status 1), an empty socket message
        /// more than 10 seconds after this time sends the user back to the login window.
        /// </summary>
        public DateTime LoginTime;//登录时间

        /// <summary>
        /// Hidden until SetFormDisplayStatus(true), so the tray icon is shown only while the main
        /// window is shown, apart from the close button, which hides the window but leaves the
        /// icon.
        /// </summary>
        private WF.NotifyIcon notifyIcon = null;//托盘
        /// <summary>
        /// defaultIcon and nullIcon are the two frames of the tray blink; nullIcon is loaded from
        /// none.ico next to the executable.
        /// </summary>
        private System.Drawing.Icon defaultIcon = null;
        private System.Drawing.Icon nullIcon = null;
        //通知栏右键菜单
        private WF.MenuItem ToolStripMenuItemShowMain = null;
        //通知栏闪烁定时器
        private System.Windows.Forms.Timer timer = null;
        /// <summary>
        /// Blink phase counter for Timer_Tick: 0 means the next tick shows the blank icon, 1 means
        /// it shows the default icon.
        /// </summary>
        private int i = 0;
        /// <summary>
        /// Page cache keyed by tab image name, so switching tabs reuses the same page objects and
        /// keeps their state.
        /// </summary>
        public List<FramePageModel> pages { get; set; }

        #region 构造函数
        /// <summary>
        /// Loaded once in the constructor so each notification sound plays from memory and the file
        /// is not read again.
        /// </summary>
        System.Media.SoundPlayer player = new System.Media.SoundPlayer();
        public MainWindow()
        {
            InitializeComponent();
            // With no border, a maximized window would cover the taskbar, so the maximum size is
            // capped at the work area.
            this.WindowStyle = WindowStyle.None;//无边框
            //最大化屏幕
            this.MaxHeight = System.Windows.SystemParameters.WorkArea.Height;
            this.MaxWidth = System.Windows.SystemParameters.WorkArea.Width;
            //先load到内存
            try
            {
                // The sound file sits in a sound folder under the startup directory; if it is
                // missing, the error is logged and the window still opens, and
                // StartNotifyIconflicker wraps Play in its own try as well.
                player.SoundLocation = WF.Application.StartupPath + "//sound//Sound.wav";
                player.Load();
            }
            catch (Exception e)
            {
                log.Error("缺少Sound.wav音频文件", e.ToString());
            }

        }
        /// <summary>
        ///  通知栏辅助
        /// </summary>
        private void CreateNotifyIcon()
        {
            // Builds the tray icon and its context menu, "打开" to restore the window and "退出" to
            // close it, which runs Window_Closed; double-clicking the icon does the same as "打开".
            notifyIcon = new WF.NotifyIcon();
            notifyIcon.Text = "刀具联盟";
            notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(WF.Application.ExecutablePath);
            // Stays invisible here; SetFormDisplayStatus makes it visible together with the main
            // window.
            notifyIcon.Visible = false;
            defaultIcon = notifyIcon.Icon;
            nullIcon = new System.Drawing.Icon(WF.Application.StartupPath + "/none.ico");
            ToolStripMenuItemShowMain = new WF.MenuItem("打开");
            ToolStripMenuItemShowMain.Click += new EventHandler(ToolStripMenuItemShowMain_Click);
            var ToolStripMenuItemExit = new WF.MenuItem("退出");
            ToolStripMenuItemExit.Click += new EventHandler(ToolStripMenuItemExit_Click);
            WF.MenuItem[] items = { ToolStripMenuItemShowMain, ToolStripMenuItemExit};
            notifyIcon.ContextMenu = new WF.ContextMenu(items);
            notifyIcon.MouseDoubleClick += new WF.MouseEventHandler(NotifyIcon_MouseDoubleClick);
        }
        /// <summary>
        /// 通知栏图标双击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotifyIcon_MouseDoubleClick(object sender, WF.MouseEventArgs e)
        {
            // Double-click reuses the "打开" handler so both paths restore the window and stop the
            // blinking the same way.
            ToolStripMenuItemShowMain_Click(sender, e);
        }
        /// <summary>
        /// 主窗体一loaded时弹出登录窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Order matters: the version check starts on its own thread, the main window hides,
            // and the login window appears. The tray icon is created only after the hide call,
            // which is why SetFormDisplayStatus checks notifyIcon for null.
            CheckVersion(true);
            SetFormDisplayStatus(false);
            login = new LoginWindow(this);
            login.Show();
            CreateNotifyIcon();
            InitSource();
        }
        /// <summary>
        /// 初始化资源图片
        /// </summary>
        private void InitSource()
        {
            // Relative URIs resolve to resources packaged with the application; the tab images are
            // needed only after login, when TabSwitch_click first runs.
            imageSourceHomeHigh = new BitmapImage(new Uri("/Resource/ic_home_on.png", UriKind.Relative));
            imageSourceHome = new BitmapImage(new Uri("/Resource/ic_home.png", UriKind.Relative));
            imageSourceConsultHigh = new BitmapImage(new Uri("/Resource/ic_xh_on.png", UriKind.Relative));
            imageSourceConsult = new BitmapImage(new Uri("/Resource/ic_xh.png", UriKind.Relative));
            imageSourceSupplyHigh = new BitmapImage(new Uri("/Resource/ic_gy_on.png", UriKind.Relative));
            imageSourceSupply = new BitmapImage(new Uri("/Resource/ic_gy.png", UriKind.Relative));
            imageSourceMySupplyHigh = new BitmapImage(new Uri("/Resource/ic_my_on.png", UriKind.Relative));
            imageSourceMySupply = new BitmapImage(new Uri("/Resource/ic_my.png", UriKind.Relative));
            imageSourceSmall = new BitmapImage(new Uri("/Resource/ic_small.png", UriKind.Relative));
            imageSourceSmall_On = new BitmapImage(new Uri("/Resource/ic_small_on.png", UriKind.Relative));
            imageSourceMax = new BitmapImage(new Uri("/Resource/ic_max.png", UriKind.Relative));
            imageSourceMax_On = new BitmapImage(new Uri("/Resource/ic_max_on.png", UriKind.Relative));
            imageSourceMaxOff = new BitmapImage(new Uri("/Resource/ic_maxoff.png", UriKind.Relative));
            imageSourceMaxOff_On = new BitmapImage(new Uri("/Resource/ic_maxoff_on.png", UriKind.Relative));
            imageSourceClose = new BitmapImage(new Uri("/Resource/ic_close.png", UriKind.Relative));
            imageSourceClose_On = new BitmapImage(new Uri("/Resource/ic_close_on.png", UriKind.Relative));
        }
        /// <summary>
        /// 关闭图片按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Hides without calling SetFormDisplayStatus, so the tray icon stays visible and
                // the window can be brought back from the tray; closing for real happens through
                // the tray "退出" item.
                this.Visibility = Visibility.Hidden;
                ToolStripMenuItemShowMain.Enabled = true;
            }

        }

        private void btnMaxWIndows_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                SwitchWindowStateMaximized();
            }
        }

        private void btnMinWIndow_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                WindowState = WindowState.Minimized;
            }
        }
        /// <summary>
        /// 布局自适应变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The right area is the window size minus a fixed 178 in width and 64 in height; for
            // example, a 1000 x 700 window gives a 822 x 636 right area, and the top line is
            // stretched to that width.
            this.rootContainer.Width = this.Width;
            this.rootContainer.Height = this.Height;
            this.rightContainer.Width = this.rootContainer.Width - 178;
            this.rightContainer.Height = this.rootContainer.Height - 64;
            this.topLine.X2 = this.rightContainer.Width;
            //Frame对象内容自适应变化
            if (WindowState == WindowState.Normal)
            {
                // In normal state the Frame keeps a 10-unit right margin; when maximized the
                // margin is removed.
                rightPageContent.Margin = new Thickness(0, 0, 10, 0);
            }
            else if (WindowState == WindowState.Maximized)
            {
                rightPageContent.Margin = new Thickness(0, 0, 0, 0);
            }
        }
        /// <summary>
        /// 主选项卡切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabSwitch_click(object sender, MouseButtonEventArgs e)
        {
            // Resets all four tabs to the unselected look before highlighting the clicked one, so
            // only one tab looks selected.
            this.btnMySupply.Background = this.btnSupply.Background = this.btnConsult.Background = this.btnHome.Background = null;
            this.lbHome.Foreground = this.lbConsult.Foreground = lbSupply.Foreground = this.lbMySupply.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5b5a5a"));
            this.picHome.Source = imageSourceHome;
            this.picConsult.Source = imageSourceConsult;
            this.picSupply.Source = imageSourceSupply;
            this.picMySupply.Source = imageSourceMySupply;
            // The sender may be the tab's Image or Label, whose parent Grid is the tab, or the
            // Grid itself; code paths such as login success pass btnHome directly with a null
            // event.
            Grid gridContainer = null;
            if (sender is Image)
            {
                gridContainer = (sender as Image).Parent as Grid;
            }
            else if (sender is Label)
            {
                gridContainer = (sender as Label).Parent as Grid;
            }
            else
            {
                gridContainer = sender as Grid;
            }
            gridContainer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4c4948"));
            if (pages == null)
            {
                pages = new List<FramePageModel>();
            }
            // Walks the selected tab's children: the Image's name picks the page to show and its
            // highlighted image, and every Label turns white.
            foreach (var c in gridContainer.Children)
            {
                if (c is Image)
                {
                    Image pictureBox = c as Image;
                    object page = null;
                    if (pictureBox.Name.Equals("picSupply"))
                    {
                        pictureBox.Source = imageSourceSupplyHigh;
                        // Both supply tabs use SupplyBillPage; picSupply creates it with
                        // isTodaySupply true, picMySupply with false, and opening either tab hides
                        // its tip marker where one exists.
                        page = getSupplyPageObject(pictureBox.Name, true);
                        picSupplyTip.Visibility = Visibility.Hidden;
                    }
                    else if (pictureBox.Name.Equals("picMySupply"))
                    {
                        pictureBox.Source = imageSourceMySupplyHigh;
                        page = getSupplyPageObject(pictureBox.Name);
                    }
                    else if (pictureBox.Name.Equals("picHome"))
                    {
                        pictureBox.Source = imageSourceHomeHigh;
                        // Creates HomePage on first visit and caches it; later visits navigate to
                        // the cached instance.
                        if (pages.FindIndex(r => r.key.Equals(pictureBox.Name)) < 0)
                        {
                            page = new HomePage(this);
                            pages.Add(new FramePageModel { key = pictureBox.Name, page = page });
                        }
                        else
                        {
                            page = pages.Find(r => r.key.Equals(pictureBox.Name)).page;
                        }
                    }
                    else if (pictureBox.Name.Equals("picConsult"))
                    {
                        pictureBox.Source = imageSourceConsultHigh;
                        picConsultTip.Visibility = Visibility.Hidden;
                        if (pages.FindIndex(r => r.key.Equals(pictureBox.Name)) < 0)
                        {
                            page = new ConsultPage(this);
                            pages.Add(new FramePageModel { key = pictureBox.Name, page = page });
                        }
                        else
                        {
                            page = pages.Find(r => r.key.Equals(pictureBox.Name)).page;
                        }
                    }

                    // Only an Image child with one of the four known names yields a page; the
                    // navigation happens inside the loop over the Grid's children.
                    if (page != null)
                    {
                        this.rightPageContent.Navigate(page);
                    }
                }
                else if (c is Label)
                {
                    (c as Label).Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                }
            }
        }
        
        /// <summary>
        /// Looks up the cached page by key, or builds a SupplyBillPage and caches it. isTodaySupply
        /// only matters on the first call for a key: a later call with a different flag still
        /// returns the page built the first time.
        /// </summary>
        private object getSupplyPageObject(string key, bool isTodaySupply = false)
        {
            object page = null;
            if (pages.FindIndex(r => r.key.Equals(key)) < 0)
            {
                page = new SupplyBillPage(this, isTodaySupply);
                pages.Add(new FramePageModel { key = key, page = page });
            }
            else
            {
                page = pages.Find(r => r.key.Equals(key)).page;
            }
            return page;
        }
        /// <summary>
        /// 窗体是否显示 true=显示 ,false=隐藏
        /// </summary>
        /// <param name="display"></param>
        public void SetFormDisplayStatus(bool display)
        {
            // Marshals to the UI thread so socket and login code on other threads can call it. The
            // tray icon is shown or hidden together with the window, and the null check covers
            // calls made before CreateNotifyIcon.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (this.Visibility != (display ? Visibility.Visible : Visibility.Hidden))
                {
                    this.Visibility = display ? Visibility.Visible : Visibility.Hidden;
                }
                if (null != notifyIcon)
                {
                    notifyIcon.Visible = display;
                }
            }));
        }
        /// <summary>
        /// 退出登录。回到登录界面
        /// </summary>
        public void ReLogin(string message = "", bool isAutoLogin = false)
        {
            // Resetting the status first stops the 10-second timeout check in the socket handler
            // from starting another re-login.
            LoginStatus = 0;
            try
            {
                // Any exception from closing the socket is ignored, so the main window is still
                // hidden and the login window still shown.
                if (null != clientSocket)
                {
                    clientSocket.Close();
                    clientSocket = null;
                }
            }
            catch (Exception)
            {

            }
            this.SetFormDisplayStatus(false);
            login.SetMsg(message);
            // isAutoLogin is passed straight to the login window; the socket handler sets it for a
            // LOGOUT message whose result code is 500.
            login.SetFormDisplayStatus(true, isAutoLogin);
        }
        #endregion

        private void ToolStripMenuItemExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ToolStripMenuItemShowMain_Click(object sender, EventArgs e)
        {
            showMainForm();
        }

        /// <summary>
        /// 显示到最上方
        /// </summary>
        private void showMainForm()
        {
            // Restoring always returns to Normal state, even if the window was maximized before it
            // was hidden, and stops the tray blink.
            this.SetFormDisplayStatus(true);
            WindowState = WindowState.Normal;
            this.Activate();
            StopNotityIconFlicker();
        }

        /// <summary>
        /// Opens the tab for the notification's type, then shows and activates the window.
        /// </summary>
        public void OnClickNotifyButton(Models.ResponseResultData NotifyData, EventArgs e)
        {
            NotifyShowTip(NotifyData,true);
            showMainForm();
        }
        /// <summary>
        /// 通知栏图标闪动
        /// </summary>
        public void StartNotifyIconflicker()
        {
            //声音提示
            try
            {
                // Sound plays only once configModel is set and disableSound is false; with no
                // config, nothing plays.
                if (configModel != null && !configModel.disableSound)
                {
                    player.Play();
                }
            }
            catch (Exception e)
            {
                log.Error("缺少Sound.wav音频文件", e.ToString());
            }
            try
            {
                // Minimized, maximized and normal are all the values WindowState has, so the
                // taskbar flash runs on every call.
                if (WindowState == WindowState.Minimized || WindowState == WindowState.Maximized || WindowState == WindowState.Normal)
                {
                    //任务栏图标闪烁10次
                    var flashHelper = new FlashWindowHelper();
                    flashHelper.Flash(10, 300, (new WindowInteropHelper(this)).Handle);
                }
            }
            catch (Exception e)
            {
                log.Error("任务栏图标闪烁异常", e.ToString());
            }
            // Only one blink timer exists at a time; further notifications during a blink play
            // sound and flash the taskbar without starting a second timer.
            if (timer != null)
            {
                return;
            }

            // This is a Windows Forms timer, so Tick runs on the thread that created it and the
            // tray icon is changed without extra marshalling.
            timer = new System.Windows.Forms.Timer();
            timer.Enabled = true;//是否启用Timer.
            timer.Interval = 500;//执行间隔时间,单位为毫秒
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Start();
        }
        /// <summary>
        /// 通知栏图标停止闪动
        /// </summary>
        public void StopNotityIconFlicker()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
                // Puts back the default icon and resets the phase so the next blink starts with
                // the blank frame.
                notifyIcon.Icon = defaultIcon;
                i = 0;
            }
        }
        /// <summary>
        /// 定时器，（用来控制闪动间隔）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Toggles every 500 ms: tick one shows the blank icon (i becomes 1), tick two restores
            // the default (i back to 0), so one blink cycle lasts 1 second.
            if (i < 1)
            {
                notifyIcon.Icon = nullIcon;
                i++;
            }
            else
            {
                notifyIcon.Icon = defaultIcon;
                i = 0;
            }
        }
        /// <summary>
        /// 检查最新版本
        /// </summary>
        private void CheckVersion(bool auto = true)
        {
            // Runs on a background thread so a slow update request does not block loading;
            // IsBackground lets the process exit while it is still running.
            Thread thread = new Thread(() =>
            {
                try
                {
                    VersionModel curversion = Common.GetCurrentClientVersion();
                    // Fallback used when no local version can be read. Any server version above
                    // 4.0 then counts as newer. Versions compare segment by segment.
                    Version local = new Version(4, 0);
                    bool hasNewVersion = false;
                    if (null != curversion)
                    {//4.0.0.0
                        // A version string such as "V4.1.2" becomes "4.1.2" before parsing; a
                        // malformed string throws and is logged by the catch below.
                        local = new Version(curversion.v.ToLower().Replace("v", ""));
                    }
                    VersionModel version = HttpRequestUtils.Instance.CheckUpdate(System.Configuration.ConfigurationManager.AppSettings["CheckUpdateUrl"]);
                    if (null != version)
                    {
                        Version ver = new Version(version.v.ToLower().Replace("v", ""));
                        // System.Version treats missing parts as lower than zero, so a server
                        // "4.0.0" is newer than the fallback 4.0, while "4.0.0" against a local
                        // "4.0.0" is not.
                        if (ver > local)
                        {
                            hasNewVersion = true;
                            ShowConfirm(version);
                        }
                    }

                    // auto is false only for a manual check from the version label, which is the
                    // only case that reports "already latest".
                    if (!auto && !hasNewVersion)
                    {
                        MessageBox.Show("已经是最新版本了！");
                    }
                    // The label belongs to the UI thread, so it is updated through the Dispatcher;
                    // it shows the local version and stays unchanged when none was read.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (null != curversion)
                        {
                            lbversion.Content = string.Format("版本号:{0}", curversion.v);
                        }
                    }));
                }
                catch (Exception exception)
                {
                    log.Error(exception);
                }

            });
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// 是否更新提示信息
        /// </summary>
        private void ShowConfirm(VersionModel version)
        {
            // upgradeType 0 lets the user choose; 1 only informs, then downloads and closes; any
            // other value shows nothing.
            if (version.upgradeType == 0)
            {
                if (MessageBox.Show("发现新版本" + version.v + "，是否马上下载更新?", "新版本提示",
                      MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    OpenDownloadUrl(version.url);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Close runs on the UI thread because ShowConfirm is called from the
                        // version-check thread, and it leads to Window_Closed, which ends the
                        // process.
                        this.Close();
                    }));
                }
            }
            else if (version.upgradeType == 1)
            {
                MessageBox.Show("发现新版本" + version.v + "，点击确定马上下载更新!", "新版本提示");
                OpenDownloadUrl(version.url);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Close();
                }));
            }
        }
        /// <summary>
        /// 打开更新下载地址（仅限http/https）
        /// </summary>
        private static void OpenDownloadUrl(string url)
        {
            Uri uri;
            // Only absolute http or https URLs are opened with the default handler; an empty,
            // relative or other-scheme URL is logged instead.
            if (!string.IsNullOrEmpty(url)
                && Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
            else
            {
                log.Error("更新下载地址无效：" + url);
            }
        }
        /// <summary>
        /// 主窗体Down事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WinForm_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the title area toggles maximize; a single press drags the window,
            // and only while it is visible and the left button is down, which DragMove requires.
            if (e.ClickCount == 2)
            {
                SwitchWindowStateMaximized();
            }
            else {
                if ((e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) && (this.Visibility == Visibility.Visible))
                {
                    this.DragMove();
                }
            }

        }

        private void WinForm_Left_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if ((e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) && (this.Visibility == Visibility.Visible))
            {
                this.DragMove();
            }
        }
        /// <summary>
        /// 最大最小化切换
        /// </summary>
        public void SwitchWindowStateMaximized()
        {
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                // A 5-unit border is kept in normal state and removed when maximized, so the
                // maximized window fills the work area to the edge.
                this.BorderThickness = new Thickness(5);
                this.WindowState = WindowState.Normal;
            }
            else
            {
                this.BorderThickness = new Thickness(0);
                WindowState = WindowState.Maximized;
            }
        }
        #region Socket客户端对象初始化
        /// <summary>
        /// Socket客户端对象初始化
        /// </summary>
        public void InitSocketClient()
        {
            // Runs on the UI thread; a new client is created and subscribed only when none exists
            // or the current one is disconnected, so a live connection is not replaced and the
            // handler is not added twice.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (clientSocket == null || !clientSocket.Connected)
                {
                    // SocketHost and SocketPort come from app settings; int.Parse throws if the
                    // port setting is missing or not a number.
                    clientSocket = new SocketClient(System.Configuration.ConfigurationManager.AppSettings["SocketHost"], int.Parse(System.Configuration.ConfigurationManager.AppSettings["SocketPort"]));
                    clientSocket.OnReciveMessage += new SocketClient.ReceiveEvent(ClientSocket_OnReciveMessage);
                }
            }));
        }
        /// <summary>
        /// 客户端Socket监听返回服务端内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClientSocket_OnReciveMessage(object sender, EventArgs e)
        {
            try
            {
                // The message text arrives as the sender; a null or empty message carries no data
                // and is only used to check the 10-second login timeout.
                if (null == sender || string.IsNullOrEmpty(sender.ToString()))
                {
                    //10秒连接超时，返回登录界面重新连接
                    if (LoginStatus == 1)
                    {
                        // For example, LoginTime 12:00:00 and an empty message at 12:00:11 is more
                        // than 10 seconds, so the user is sent back to log in.
                        if (DateTime.Now.CompareTo(LoginTime.AddSeconds(10)) > 0)
                        {
                            this.ReLogin("连接服务器超时，请重新登录！");
                        }
                    }
                    return;
                }
                // The JSON holds a result code and a data object whose notificationType picks the
                // branch; messages without data or with unknown types are ignored.
                var data = JsonConvert.DeserializeObject<Tools.Union.Models.ResponseResult>(sender.ToString());
                if (null != data)
                {
                    if (null == data.data)
                    {
                        return;
                    }
                    switch (data.data.notificationType)
                    {
                        case "LOGIN"://登录socket
                            // 2000 is treated as success: the login window hides, the main window
                            // shows, the token from the content field is stored globally and the
                            // Home tab opens.
                            if (data.resultCode == 2000)
                            {
                                this.login.SetMsg("登录成功", true);
                                this.login.SetFormDisplayStatus(false);
                                this.SetFormDisplayStatus(true);
                                LoginStatus = 2;
                                LoginTime = DateTime.Now;
                                Tools.Union.AppGlobal.userToken = data.data.content;
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    loginNameTitle.Content = string.Format("{0},您好", LoginName);
                                    this.TabSwitch_click(this.btnHome, null);
                                }));
                            }
                            else
                            {
                                // On any other code the status returns to 0 and the server's
                                // content text is shown on the login window.
                                LoginStatus = 0;
                                login.SetMsg(data.data.content);
                            }
                            break;
                        case "SUPPLY_CREATE"://新增供应单
                        case "CONSULT_CREATE":
                            // New supply or consult notices are shown only when the result code is
                            // 2000.
                            if (data.resultCode != 2000)
                            {
                                return;
                            }
                            NotifyShow(data.data);
                            break;
                        case "LOGOUT":
                            ReLogin(data.resultMsg, data.resultCode == 500);
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any parse or handling error is logged with the raw message and not rethrown into
                // the socket client.
                log.Error(exception + "  Message： 解析服务端发送的socket消息异常，内容：" + sender);
            }
        }
        #endregion

        #region 通知显示
        /// <summary>
        /// 清理和刷新当前页的所有选项卡的背景色
        /// </summary>
        public void NotifyShowTip(Models.ResponseResultData data, bool flag = false)
        {
            // With flag true, as when a notification is clicked, every tab is reset and the
            // notified tab is highlighted; with flag false, only that tab's tip marker is shown.
            if (flag)
            {
                this.btnMySupply.Background = this.btnSupply.Background = this.btnConsult.Background = this.btnHome.Background = null;
                this.lbHome.Foreground = this.lbConsult.Foreground = this.lbSupply.Foreground = this.lbMySupply.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5b5a5a"));
                this.picHome.Source = imageSourceHome;
                this.picConsult.Source = imageSourceConsult;
                this.picSupply.Source = imageSourceSupply;
                this.picMySupply.Source = imageSourceMySupply;
            }
            // Highlight colours match those TabSwitch_click uses for the selected tab.
            var defaultBackgroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4c4948"));
            var defaultFontForeColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            var notificationColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFF3A00"));
            object page = null;
            switch (data.notificationType)
            {
                case "CONSULT_CREATE":
                    if (flag)
                    {
                        btnConsult.Background = defaultBackgroundColor;
                        picConsult.Source = imageSourceConsultHigh;
                        lbConsult.Foreground = defaultFontForeColor;
                        // Relies on the page already being cached under its tab name, which
                        // NotifyShow's tab switch ensures for a notification that arrived earlier.
                        page = pages.Find(r => r.key.Equals("picConsult")).page;
                        // Navigates first, then refreshes the cached page so it shows the new item
                        // without being built again.
                        rightPageContent.Navigate(page);
                        if (null != page)
                        {
                            (page as ConsultPage).RefreshData();
                        }
                    }
                    picConsultTip.Visibility = flag ? Visibility.Hidden : Visibility.Visible;
                    break;
                case "SUPPLY_CREATE":
                    if (flag)
                    {
                        btnSupply.Background = defaultBackgroundColor;
                        picSupply.Source = imageSourceSupplyHigh;
                        lbSupply.Foreground = defaultFontForeColor;
                        page = pages.Find(r => r.key.Equals("picSupply")).page;
                        // Same as the consult case, for the cached supply page.
                        rightPageContent.Navigate(pages.Find(r => r.key.Equals("picSupply")).page);
                        if (null != page)
                        {
                            (page as Tools.Union.Pages.SupplyBillPage).RefreshData();
                        }
                    }
                    picSupplyTip.Visibility = flag ? Visibility.Hidden : Visibility.Visible;
                    break;
            }
        }
        /// <summary>
        /// 通知显示
        /// </summary>
        private void NotifyShow(ResponseResultData data)
        {
            // Socket messages arrive off the UI thread, so the method runs itself again through
            // the Dispatcher and returns.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<ResponseResultData>(NotifyShow), data);
                return;
            }
            //任务栏气泡提示
            if (null != configModel)
            {
                if (!configModel.disableAlert)
                {
                    MessageNotifyWindow.AnimateShow(this, data);
                }
            }
            //任务栏图标闪动
            this.StartNotifyIconflicker(); 
            // Switching to the tab also hides its tip marker and navigates to its cached page,
            // creating it on first use.
            switch (data.notificationType)
            {
                case "CONSULT_CREATE":
                    this.TabSwitch_click(btnConsult, null);
                    break;
                case "SUPPLY_CREATE":
                    this.TabSwitch_click(btnSupply, null);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 窗体关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Teardown order: send a logout message, close the socket, stop the blink, dispose the
            // tray resources, then shut down and kill the process.
            LoginStatus = 0;
            try
            {
                if (clientSocket != null)
                {
                    // LogoutModel is serialized to JSON and sent before the socket closes, so the
                    // server sees an explicit logout.
                    string sendmsg = JsonConvert.SerializeObject(new LogoutModel());
                    clientSocket.Send(sendmsg);
                    clientSocket.Close();
                    clientSocket = null;
                }
                this.StopNotityIconFlicker();
                // Releases the tray icon, which the killed process would leave behind.
                this.Dispose();
            }
            catch (Exception)
            {
            }
            Application.Current.Shutdown();
            // Kill ends the process even if background threads or other windows are still running
            // after Shutdown.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        private void btnSetting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens a modal window centred on the main window that shows the current login name.
            var logoutWindow = new LogoutWindow(this);
            logoutWindow.lbLoginName.Content = this.LoginName;
            logoutWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            logoutWindow.Owner = this;
            logoutWindow.ShowDialog();
        }

        private void btnSmall_MouseMove(object sender, MouseEventArgs e)
        {
            // Shared hover handler for the three title-bar image buttons, told apart by name; the
            // maximize button shows the restore image while the window is maximized.
            var obj = sender as Image;
            if (obj.Name.Equals("btnSmall"))
            {
                obj.Source = imageSourceSmall_On;
            }
            else if (obj.Name.Equals("btnMax"))
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    obj.Source = imageSourceMaxOff_On;
                }
                else
                {
                    obj.Source = imageSourceMax_On;
                }
            }
            else if (obj.Name.Equals("btnClose"))
            {
                obj.Source = imageSourceClose_On;
            }
        }

        private void btnSmall_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the non-hover images, using the same maximize-state rule as the hover
            // handler.
            var obj = sender as Image;
            if (obj.Name.Equals("btnSmall"))
            {
                obj.Source = imageSourceSmall;
            }
            else if (obj.Name.Equals("btnMax"))
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    obj.Source = imageSourceMaxOff;
                }
                else
                {
                    obj.Source = imageSourceMax;
                }
            }
            else if (obj.Name.Equals("btnClose"))
            {
                obj.Source = imageSourceClose;
            }
        }

        private void btnAbout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shows the About window modally, centred on the main window.
            var about = new About();
            about.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            about.Owner = this;
            about.ShowDialog();
        }

        #region 内存释放
        public void Dispose()
        {
            // SuppressFinalize is called because every release happens here and no finalizer work
            // is left.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeat calls do nothing; the tray fields must already exist, so
            // this expects CreateNotifyIcon to have run during load.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.ToolStripMenuItemShowMain.Dispose();
                    this.notifyIcon.Dispose();
                    this.nullIcon.Dispose();
                    this.player.Dispose();
                    // The blink timer is null unless a blink is in progress, hence the null check.
                    if (this.timer != null)
                    {
                        this.timer.Dispose();
                    }
                }
                this.disposedValue = true;
            }
        }
        /// <summary>
        /// Set once by Dispose(bool) and never reset.
        /// </summary>
        private bool disposedValue = false;

        #endregion

        private void lbversion_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A manual check, so the user is told when there is no newer version.
            CheckVersion(false);
        }
    }
}
