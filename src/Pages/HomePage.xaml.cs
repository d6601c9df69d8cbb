/*
 * Shows dashboard totals. On each load it fetches counts on a background thread, fills the labels
 * through the Dispatcher, and writes the pending consult count into the main window header.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Tools.Union.Api;
using Tools.Union.Models;

namespace Tools.Union.Pages
{
    /// <summary>
    /// HomePage.xaml 的交互逻辑
    /// </summary>
    public partial class HomePage : Page
    {
        /// <summary>
        /// 页面是否初始化
        /// </summary>
        public bool isInitialized = false;

        /// <summary>
        /// 父窗体对象
        /// </summary>
        public MainWindow mainWindow { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public HomePage(MainWindow w)
        {
            InitializeComponent();
            this.mainWindow = w;
        }
        public string Message { get; set; }

        /// <summary>
        /// 页面加载完成时调用
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every load, not only the first, so the totals refresh each time the page is
            // shown.
            new System.Threading.Thread(() =>
            {
                var model = LoadData();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // A null result, which LoadData returns on any exception, leaves the labels
                    // unchanged.
                    if (model != null)
                    {
                        pendingConsultTotal.Content = model.pendingConsultTotal;
                        pendingSupplyTotal.Content = model.pendingSupplyTotal;
                        todayConsultTotal.Content = model.todayConsultTotal;
                        todaySupplyTotal.Content = model.todaySupplyTotal;
                        yesterdayConsultTotal.Content = model.yesterdayConsultTotal;
                        yesterdaySupplyTotal.Content = model.yesterdaySupplyTotal;
                        // 顶部提示正在处理数量
                        mainWindow.todayPendingConsultTotal.Content = string.Format("今日有询货单{0}单未处理", model.pendingConsultTotal);
                    }
                }));
            })
            {
                IsBackground = true
            }.Start();
        }

        #region 数据查询及处理

        /// <summary>
        /// Only the two pending totals are set here; the other four fields keep HomeModel's
        /// defaults. The pending consult count is the total records of tab 1 with no filters, and a
        /// null response from either call counts as 0.
        /// </summary>
        private HomeModel LoadData()
        {
            try
            {
                var consultModel = ApiFactory.service.todayConsult(AppGlobal.userToken, 1, 1, "", "", "", "", "");
                var supplyModel = ApiFactory.service.supplyList(AppGlobal.userToken, false, 1, 1, "","", "","","",0);
                return new HomeModel()
                {
                    pendingConsultTotal = consultModel != null ? consultModel.page.totalRecords : 0,
                    pendingSupplyTotal = supplyModel != null ? supplyModel.page.totalRecords : 0,
                };
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion


    }
}
