/*
 * Lists the consult items for one tab, filtered or unfiltered, with paging, and lets the user
 * reply in stock or out of stock on each row. Tab clicks, search buttons, pager changes and
 * successful replies all end in LoadData. LoadData reads the filter boxes on the UI thread, calls
 * the service on a background thread, and marshals the pager and grid updates back through the
 * Dispatcher. The pageShowAll field remembers whether the last query was unfiltered, so a page
 * change repeats the same kind of query. SetLoading shows the overlay at the start of each load or
 * reply, and the finished load hides it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Tools.Union.Api;
using Tools.Union.Models;

namespace Tools.Union.Pages
{
    /// <summary>
    /// ConsultPage.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultPage : Page
    {
        /// <summary>
        /// 页面是否初始化
        /// </summary>
        public bool isInitialized = false;

        /// <summary>
        /// 父窗体对象
        /// </summary>
        public MainWindow win { get; set; }

        /// <summary>
        /// 当前tab索引
        /// </summary>
        public int tabIndex { get; set; } = 1;

        /// <summary>
        /// 当前列表是否为显示全部，翻页时沿用
        /// </summary>
        private bool pageShowAll = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ConsultPage(MainWindow w)
        {
            InitializeComponent();
            this.win = w;
        }

        /// <summary>
        /// 页面加载完成时调用
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // 执行一次是否已初始化，和判断页面切换后，防止重复绑定事件
            if (!this.isInitialized)
            {
                // First load uses LoadData's defaults: the unfiltered query on page 1. The guard
                // stops handlers from being attached twice when the page is navigated back to.
                this.LoadData();
                // 标记为已初始化过
                this.isInitialized = true;
                // 处理datagrid滚轮滑动无效问题
                this.dgvList.PreviewMouseWheel += new MouseWheelEventHandler(this.DgvList_PreviewMouseWheel);
                // 监听 分页控件 改变时执行查询数据
                this.pagerControl.OnPagesChanged += new EventHandler<PagesChangedArgs>(this.PagerControl_OnPagesChanged);
                // 默认焦点
                Keyboard.Focus(txtbn);
            }
        }

        /// <summary>
        /// 处理datagrid滚轮滑动无效问题
        /// </summary>
        private void DgvList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Copies the wheel input into a new MouseWheelEvent raised from the grid itself, so
            // the event bubbles to the grid's ancestors.
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = UIElement.MouseWheelEvent;
            eventArg.Source = sender;
            dgvList.RaiseEvent(eventArg);
            // Marks the original preview event handled so the grid does not also process the
            // wheel.
            e.Handled = true;
        }

        /// <summary>
        /// 监听 分页控件 改变时执行查询数据
        /// </summary>
        private void PagerControl_OnPagesChanged(object sender, PagesChangedArgs e)
        {
            // Skips the reload when the pager reports the same page, for example when LoadData
            // itself sets CurrentPage.
            if (!e.NewPage.Equals(e.OldPage))
            {
                // Page changes keep the query of the rows being paged: "显示全部" or the filters.
                this.LoadData(this.pageShowAll, e.NewPage);
            }
        }

        /// <summary>
        /// 鼠标左键点击 Tab 按钮 切换 Tab分类查询数据
        /// </summary>
        private void MouseLeftButtonDown_TabSwitch(object sender, MouseButtonEventArgs e)
        {
            Label label = sender as Label;
            if (label == null)
            {
                return;
            }
            WrapPanel panel = label.Parent as WrapPanel;
            if (panel == null)
            {
                return;
            }

            // Resets every label in the tab strip to the inactive colours before the clicked one
            // is highlighted.
            foreach (var item in panel.Children)
            {
                Label _label = item as Label;
                _label.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF3F3F4"));
                _label.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#A7B1C2"));
            }

            label.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            label.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));

            // 根据tabIndex查询数据
            this.tabIndex = int.Parse(label.Tag.ToString());
            // A tab switch always restarts at page 1 with the current filter boxes applied,
            // because showAll is false.
            this.LoadData(false, 1);
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshData()
        {
            // On tab 1 this only reloads. On any other tab it goes through the tab-switch handler,
            // which needs the tab1 label and never reads the event argument, so null is passed.
            if (this.tabIndex == 1)
            {
                this.LoadData(false, 1);
            }
            else
            {
                // 切换至tab1，并加载数据
                this.MouseLeftButtonDown_TabSwitch(tab1, null);
            }
        }

        /// <summary>
        /// 查询按钮点击事件
        /// </summary>
        private void MouseLeftButtonDown_Search(object sender, MouseButtonEventArgs e)
        {
            Label label = sender as Label;
            if (label == null)
            {
                return;
            }

            // The label with this name runs the filtered query; any other search label runs the
            // unfiltered one.
            if (label.Name.Equals("btnSerachNotHandler"))
            {
                this.LoadData(false);
            }
            else
            {
                this.LoadData(true);
            }
        }

        /// <summary>
        /// 设置页面遮罩
        /// true/false
        /// </summary>
        private void SetLoading(bool show)
        {
            // Visibility is changed on a worker thread that marshals back to the UI, so a hide can
            // wait without blocking the interface.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                // 间隔1秒
                if (show == false)
                {
                    // Hiding waits one second; showing takes effect at once.
                    System.Threading.Thread.Sleep(1000);
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    _loading.Visibility = show ? Visibility.Visible : Visibility.Hidden;
                }));
            })
            {
                IsBackground = true
            };
            thread.Start();
        }

        #region 数据查询及处理

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="showAll">是否显示全部</param>
        /// <param name="pageIndex">当前查询的页</param>
        public void LoadData(bool showAll = true, int pageIndex = 1)
        {
            // The overlay is shown first and is hidden by the worker thread after the grid is
            // bound.
            SetLoading(true);
            // Stored before querying, so pager changes during or after this load reuse the same
            // mode.
            this.pageShowAll = showAll;

            // Dispatcher.Invoke makes the filter box reads happen on the UI thread even when
            // LoadData is called from elsewhere.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // UI线程取值，属性访问不能跨线程访问
                string _txtgoodsName = txtgoodsName.Text;
                string _txtbn = txtbn.Text;
                string _txtbrandName = txtbrandName.Text;
                string _txtstandard = txtstandard.Text;
                string _txtconsultBillId = txtconsultBillId.Text;

                // The service call blocks, so it runs on a background thread. tabIndex is read at
                // query time, not at call time.
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    // 查询数据
                    TodayConsultModel model = showAll
                        ? ApiFactory.service.todayConsult(AppGlobal.userToken, this.tabIndex, pageIndex, "", "", "", "", "")
                        : ApiFactory.service.todayConsult(AppGlobal.userToken, this.tabIndex, pageIndex, _txtgoodsName, _txtbn, _txtbrandName, _txtstandard, _txtconsultBillId);

                    // 空数据model
                    TodayConsultModel.Item nullModel = new TodayConsultModel.Item()
                    {
                        IsNull = true,
                    };

                    // A returned model updates the pager and grid. A null model, meaning no
                    // response, falls to the placeholder branch.
                    if (model != null)
                    {
                        // UI线程访问
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // Only the unfiltered query updates the pending count in the main
                            // window header, so a filtered total never replaces it.
                            if (showAll)
                            {
                                // 顶部提示正在处理数量
                                win.todayPendingConsultTotal.Content = string.Format("今日有询货单{0}单未处理", model.page.totalRecords);
                            }

                            // 设置当前页的总条数
                            pagerControl.PageSize = model.page.pageSize;
                            // 设置总条数
                            pagerControl.DataTotal = model.page.totalRecords;
                            // 设置当前页
                            pagerControl.CurrentPage = model.page.pageIndex;
                        }));

                        // 计算分页数量，UI线程访问
                        if (model.page.pageIndex == 1 && pageIndex.Equals(model.page.pageIndex))
                        {
                            // Page totals are recalculated only for a fresh query. For example,
                            // LoadData(false, 1) answered with page 1 recalculates, while paging
                            // to page 3 does not.
                            this.Dispatcher.Invoke(new Action(pagerControl.CalculatePageTotal));
                        }

                        // An empty result is replaced by one row flagged IsNull, so the grid
                        // always has a row to show.
                        if (model.list.Count == 0)
                        {
                            model.list.Add(nullModel);
                        }
                    }
                    else
                    {
                        // With no response, the grid gets a single placeholder row and the pager
                        // still recalculates its totals.
                        model = new TodayConsultModel();
                        model.list = new List<TodayConsultModel.Item>();
                        // 添加默认空
                        model.list.Add(nullModel);
                        // 计算分页数量，UI线程访问
                        this.Dispatcher.Invoke(new Action(pagerControl.CalculatePageTotal));
                    }

                    // UI线程改变list值
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // 绑定数据
                        dgvList.ItemsSource = model.list;
                    }));

                    // The one-second delayed hide runs after binding, on this worker thread's
                    // timeline.
                    SetLoading(false);
                })
                {
                    IsBackground = true
                };
                thread.Start();
            }));
        }

        /// <summary>
        /// 鼠标左键按下事件
        /// </summary>
        private void dgvList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // Only clicks on a TextBlock whose text is one of the two reply labels are
                    // handled. The TextBlock's Tag carries the row's itemId.
                    TextBlock block = e.OriginalSource as TextBlock;
                    if (block != null)
                    {
                        // 点击有无货按钮
                        if (block.Text.Equals("有货") || block.Text.Equals("无货"))
                        {
                            int itemId = int.Parse(block.Tag.ToString());
                            // Looks the item up in the list currently bound to the grid, so the
                            // reply uses the values typed into that row.
                            var list = (sender as DataGrid).ItemsSource as List<TodayConsultModel.Item>;
                            TodayConsultModel.Item item = null;
                            if (list != null && list.Count > 0)
                            {
                                item = list.Find(x => x.itemId == itemId);
                            }
                            if (item == null)
                            {
                                return;
                            }

                            if (block.Text.Equals("有货"))
                            {
                                // In stock needs both the nullable supply quantity and supply
                                // price filled in. For example, a quantity of 5 against a consult
                                // quantity of 3 is rejected by the next check.
                                if (item.supplyNum == null || item.supplyPrice == null)
                                {
                                    ToastShow("请填写供货数量和供货价格");
                                    return;
                                }
                                // 供货数不能大于询货数
                                if (item.supplyNum.Value > item.consultNum)
                                {
                                    ToastShow("供货数量不能大于询货数量");
                                    return;
                                }

                                this.SetLoading(true);
                                // The reply call runs synchronously on the UI thread. On success,
                                // the refresh takes over hiding the overlay; on failure, the
                                // overlay is hidden here.
                                if (ApiFactory.service.consultReply(AppGlobal.userToken, item.itemId, item.supplyNum.Value, item.supplyPrice.Value))
                                {
                                    ToastShow("操作成功");
                                    // 刷新数据; LoadData hides the overlay once the rows are back
                                    this.LoadData(false, 1);
                                }
                                else
                                {
                                    ToastShow("操作失败");
                                    SetLoading(false);
                                }
                            }
                            else if (block.Text.Equals("无货"))
                            {
                                // 询问是否确定无货
                                ConfirmWindow fm = new ConfirmWindow("确定无货？该货品的订单将不会再派发", null);
                                // 确认无货回调事件
                                fm.Callback += new ConfirmWindow.CallbackEvent((s, data) =>
                                {
                                    this.SetLoading(true);
                                    // Out of stock is sent as a reply with quantity 0 and price 0,
                                    // only after the user confirms the dialog.
                                    if (ApiFactory.service.consultReply(AppGlobal.userToken, item.itemId, 0, 0))
                                    {
                                        ToastShow("操作成功");
                                        // 刷新数据
                                        LoadData(false, 1);
                                    }
                                    else
                                    {
                                        ToastShow("操作失败");
                                        this.SetLoading(false);
                                    }
                                });
                                fm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                fm.Owner = win;
                                // The dialog is modal and centred on the main window; the reply
                                // happens only through its Callback.
                                fm.ShowDialog();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception here, such as a Tag that does not parse or a failed service call,
                // shows a failure toast and clears the overlay.
                ToastShow("操作失败");
                SetLoading(false);
            }
        }

        #endregion

        #region 页面点击事件
        // 鼠标按下事件，设置输入焦点
        private void Page_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Any left click on the page returns keyboard focus to the txtbn filter box.
                Keyboard.Focus(txtbn);
            }
        }

        /// <summary>
        /// Toast提示信息
        /// </summary>
        private void ToastShow(string text)
        {
            // Goes through the Dispatcher so toasts can be raised from worker threads and UI
            // handlers alike.
            this.Dispatcher.Invoke(new Action(() =>
            {
                Toast.SetMessage(text);
            }));
        }
        #endregion

    }
}
