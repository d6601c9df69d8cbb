/*
 * Lists supply bills from the API in a paged DataGrid, with tabs, search filters, per-row actions
 * and bulk actions. LoadData is the central path: it reads the filter controls on the UI thread,
 * queries supplyList on a background thread, then uses Dispatcher.Invoke to push the paging
 * figures and rows back and to re-mark rows whose ids are in CurrentCheckedBillIds. The tab index,
 * the pageShowAll flag and the checked-id list are shared state that outlive page changes,
 * searches and tab switches. Each API action shows the loading overlay, runs on a background
 * thread, and then either reloads through LoadData, which hides the overlay, or hides the overlay
 * itself on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json;
using ToastBox;
using Tools.Union.Api;
using Tools.Union.Models;



namespace Tools.Union.Pages
{
    /// <summary>
    /// SupplyBillPage.xaml 的交互逻辑.
    /// </summary>
    public partial class SupplyBillPage : Page
    {
        /// <summary>
        /// Sent to every supplyList query as the tab filter. It is set from the clicked tab label's
        /// Tag, stays 0 until a tab is clicked, and RefreshData treats the value 1 specially.
        /// </summary>
        public int tabIndex { get; set; }

        /// <summary>
        /// Rows from the latest LoadData result, or an empty list when the API returned null. The
        /// select-all, unselect-all and reset handlers change these items in place and rebind them,
        /// so those handlers rely on a load having finished.
        /// </summary>
        public List<Models.SupplyListModel.Item> CurrentPageItemsSource { get; set; }

        /// <summary>
        /// Owner of the confirm dialogs, which open centred on it.
        /// </summary>
        public MainWindow win { get; set; }

        /// <summary>
        /// Passed unchanged to every supplyList query and fixed at construction.
        /// </summary>
        public bool TodaySupplyStatus { get; set; }

        // 当前列表是否为显示全部，翻页时沿用
        private bool pageShowAll = true;

        /// <summary>
        /// Stops a second Loaded event, for example after navigating back to the page, from
        /// reloading and from subscribing the wheel and pager handlers twice.
        /// </summary>
        public bool isInitialized = false;    // 控件初始化状态

        // 当前已选择的要兑付的id(切换tab，测兑付后清空)
        public List<string> CurrentCheckedBillIds = new List<string>();

        /// <summary>
        /// Only stores state here; no data is requested until Page_Loaded.
        /// </summary>
        public SupplyBillPage(MainWindow w, bool isTodaySupply = false)
        {
            this.InitializeComponent();
            this.TodaySupplyStatus = isTodaySupply;
            this.win = w;
        }

        /// <summary>
        /// Events the handler.订单列表页载入完成事件
        /// </summary>
        /// <param name="sender">Sender(sender事件).</param>
        /// <param name="e">E(参数事件).</param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.isInitialized)
            {
                // The first load is unfiltered (showAll true) and asks for page 1.
                this.LoadData(true);  // 加载数据
                this.isInitialized = true;   // 完成先始化
                // Subscribed only once under the isInitialized guard; subscribing on every Loaded
                // would run each wheel and page event once per subscription.
                this.dgvList.PreviewMouseWheel += this.DgvList_PreviewMouseWheel;
                this.pagerControl.OnPagesChanged += this.PagerControl_OnPagesChanged;
            }
        }

        #region 分页Begin

        /// <summary>
        /// Events the handler.鼠标滚动事件
        /// </summary>
        /// <param name="sender">Sender(sender事件).</param>
        /// <param name="e">E(参数事件).</param>
        private void DgvList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Copies the wheel event and raises it on the grid as the bubbling MouseWheelEvent,
            // while marking the preview event handled. The grid's inner scroll viewer then never
            // receives the wheel, and the bubbling copy climbs to the grid's ancestors, so an
            // enclosing container scrolls instead of the grid.
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta); //new object.
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;

            this.dgvList.RaiseEvent(eventArg);
            e.Handled = true;
        }

        /// <summary>
        /// Events the handler.分页切换事件
        /// </summary>
        /// <param name="sender">Sender(sender事件).</param>
        /// <param name="e">E(参数事件).</param>
        private void PagerControl_OnPagesChanged(object sender, PagesChangedArgs e)
        {
            // The pager can raise this event without the page changing, and a reload is skipped in
            // that case. The new page keeps the query of the rows being paged.
            if (!e.NewPage.Equals(e.OldPage))
            {
                // LoadData reads the filter boxes again when it is called, so text typed after the
                // search but before paging applies to the new page.
                this.LoadData(this.pageShowAll, e.NewPage);
            }
        }

        #endregion

        #region loading窗口显示关闭Begin
        /// <summary>
        /// Sets the loading.
        /// </summary>
        /// <param name="show">If set to <c>true</c> show.</param>
        private void SetLoading(bool show)
        {
            // The work runs on its own thread so that the one-second wait before hiding never
            // blocks the UI. A show is applied as soon as the thread reaches the dispatcher.
            Thread thread = new Thread(() =>
            {
                // 如果隐藏就等1秒，防止加载速度太快，不好看效果
                if (!show)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                // Visibility is a control property, so it is changed only through the dispatcher,
                // never from this worker thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // 更新UI,并清空原有数据
                    this._loading.Visibility = show ? Visibility.Visible : Visibility.Hidden;
                }));
            });

            // As a background thread, a pending delayed hide does not keep the process alive on
            // exit.
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion

        #region API加载数据，绑定数据Begin

        /// <summary>
        /// Loads the data.
        /// </summary>
        /// <param name="showAll">是否显示全部.</param>
        /// <param name="pageIndex">上下一也跳转参数.</param>
        private void LoadData(bool showAll = true, int pageIndex = 1)
        {
            // The overlay is shown first; the worker thread below hides it after the rows are
            // bound.
            this.SetLoading(true);
            // Stored so that later pager events repeat the same filtered or unfiltered mode.
            this.pageShowAll = showAll;
            // LoadData is also called from worker threads (confirm callbacks, bulk actions), so
            // the text boxes are read inside Dispatcher.Invoke. When already on the UI thread,
            // Invoke runs the delegate at once.
            this.Dispatcher.Invoke(new Action(() =>
            {
                    // The filter values are copied into locals so the worker thread below never
                    // touches controls.
                    string _txtgoodsName = this.txtgoodsName.Text;
                    string _txtbrandName = this.txtbrandName.Text;
                    string _txtstandard = this.txtstandard.Text;
                    string _txtsupplyBillId = this.txtsupplyBillId.Text;
                    string _txtorderId = this.txtorderId.Text;
                    // The selected index is sent as a number: -1 when nothing is selected, while
                    // the unfiltered query sends 0.
                    int _txtsupplyMode = this.txtsupplyMode.SelectedIndex;
                    
                    new Thread(() =>
                    {
                        // With showAll, every filter is sent as an empty string plus 0, whatever
                        // the boxes hold. The btnSerachNotHandler search and tab switches pass
                        // false and send the box contents.
                        SupplyListModel model = showAll ? ApiFactory.service.supplyList(AppGlobal.userToken, this.TodaySupplyStatus,
                                                                                        this.tabIndex, pageIndex,
                                                                                        "", "", "", "", "", 0)
                    :  ApiFactory.service.supplyList(AppGlobal.userToken, this.TodaySupplyStatus, this.tabIndex, pageIndex, _txtgoodsName, _txtbrandName, _txtstandard, _txtsupplyBillId,
                                                                                    _txtorderId, _txtsupplyMode);

                        // A null model is treated as an empty result in the else branch instead of
                        // stopping the load.
                        if (model != null)
                        {
                            
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                // 分页绑定
                                this.pagerControl.PageSize = model.page.pageSize;
                                this.pagerControl.DataTotal = model.page.totalRecords;
                                this.pagerControl.CurrentPage = model.page.pageIndex;
                            }));
                            
                            // 查询重置分布时,避免 record为0时，api慢造成的闪烁
                            if (model.page.pageIndex == 1 && pageIndex.Equals(model.page.pageIndex))
                            {
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    this.pagerControl.CalculatePageTotal();
                                }));
                            }
                            
                        }
                        else
                        {
                            // 给空时，显示绑定
                            model = new SupplyListModel();
                            model.list = new List<SupplyListModel.Item>();
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                this.pagerControl.CalculatePageTotal();
                            }));
                        }

                        // 如果已选中的要兑付的ID被选中了，把选中状态重置为选中状态，避免翻页，查询后恢复
                        // The ids are changed by the UI thread, so they are read there too.
                        this.Dispatcher.Invoke(new Action(() => model.list.ForEach(v =>
                        {
                            if (this.CurrentCheckedBillIds.Contains(v.billId))
                            {
                                v.isSelected = true;
                            }
                        })));
                            

                        // Kept for the select-all and reset handlers. It is assigned from this
                        // worker thread before the grid is rebound.
                        this.CurrentPageItemsSource = model.list;

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.dgvList.ItemsSource = model.list;
                        }));
                        // SetLoading(false) adds its one-second delay before the overlay
                        // disappears.
                        this.SetLoading(false);
                    }) { IsBackground = true }.Start();
            }));
        }

        /// <summary>
        /// Resets the items source.
        /// </summary>
        /// <param name="ItemsSource">Items source.</param>
        private void ResetItemsSource(List<SupplyListModel.Item> ItemsSource)
        {
            // A new list instance is bound because assigning the same list reference to
            // ItemsSource would not change the property, and the grid would not redraw the rows
            // whose isSelected values changed. The items themselves are shared, not copied.
            List<SupplyListModel.Item> newData = new List<SupplyListModel.Item>();
            newData.AddRange(ItemsSource);
            this.dgvList.ItemsSource = newData;

            // 重置选择成功
            this.SetSelectedCount();
        }

        /// <summary>
        /// Sets the selected count.更新选择的id数量
        /// </summary>
        private void SetSelectedCount()
        {
            // Shows how many ids are checked across all pages and tabs, not only on this page.
            this.lbSelectedCount.Content = this.CurrentCheckedBillIds.Count();
        }
        #endregion

        #region 点击tab切换兑付标签事件Begin

        /// <summary>
        /// Mouses the left button down tab switch.点击切换兑付标签
        /// </summary>
        /// <param name="sender">Sender(sender对象).</param>
        /// <param name="e">E(参数事件).</param>
        private void MouseLeftButtonDown_TabSwitch(object sender, MouseButtonEventArgs e)
        {
            // Walks from the clicked label to its WrapPanel (one tab) and then to that panel's
            // WrapPanel parent (the tab strip). It returns quietly if the visual layout differs.
            var label = sender as Label;
            if (label == null)
            {
                return;
            }
            var childWrapPanel = label.Parent as WrapPanel;
            if (childWrapPanel == null)
            {
                return;
            }
            var wrapPanel = childWrapPanel.Parent as WrapPanel;
            if (wrapPanel == null)
            {
                return;
            }

            // 所有面板置为没选中
            foreach (var item in wrapPanel.Children)
            {
                var tbchild = item as WrapPanel;
                tbchild.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF3F3F4"));
                foreach (var item2 in tbchild.Children)
                {
                    var lb = item2 as Label;
                    if (lb != null)
                    {
                        lb.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#A7B1C2"));
                    }
                    var chk = item2 as CheckBox;
                    if (chk != null)
                    {
                        chk.Visibility = Visibility.Hidden;
                    }
                }
            }
            
            // 选中
            childWrapPanel.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            label.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            foreach (var item3 in childWrapPanel.Children)
            {
                var chk2 = item3 as CheckBox;
                if (chk2 != null)
                {
                    chk2.Visibility = Visibility.Visible;
                }
            }


            // 切换tab index
            this.tabIndex = int.Parse(label.Tag.ToString());
            // The new tab loads page 1 using the current filter boxes. CurrentCheckedBillIds is
            // left as it is.
            this.LoadData(false);
        }

        /// <summary>
        /// Refreshes the data.刷新数据
        /// </summary>
        public void RefreshData()
        {
            // Both branches reload page 1 with the filter boxes. On tab 1 only the data is
            // reloaded; otherwise tab1 is activated through the click handler, which also restyles
            // the tabs.
            if (this.tabIndex == 1)
            {
                this.LoadData(false);
            }
            else
            {
                // Passing null for the event args is harmless because the tab handler never reads
                // them.
                this.MouseLeftButtonDown_TabSwitch(this.tab1, null);
            }

        }
        #endregion

        #region 订单列表点击明细
        /// <summary>
        /// Dgvs the list mouse left button down.点击明细事件
        /// </summary>
        /// <param name="sender">Sender(sender对象).</param>
        /// <param name="e">E(参数事件).</param>
        private void dgvList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any exception from the row action is caught and ignored, so a failed click does
            // nothing visible.
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.dgvListOperation(sender, e);
                }
            }
            catch (Exception)
            {
            	
            }
        }
        /// <summary>
        /// Dgvs the list operation.点击接单事件
        /// </summary>
        /// <param name="sender">Sender(sender事件).</param>
        /// <param name="e">E(参数事件).</param>
        private void dgvListOperation(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the element actually clicked. Only a TextBlock whose text is one
            // of the three action labels reacts, and its Tag must hold the row's billId.
            var txt = e.OriginalSource as TextBlock;

            if (txt == null)
            {
                return;
            }

            if (txt.Text.Equals("接单") || txt.Text.Equals("确认开单") || txt.Text.Equals("无货"))
            {
                /* 接单 */
                string billId = txt.Tag.ToString();
                // The row is looked up in whatever list the grid is bound to. That works after
                // both LoadData and ResetItemsSource, because each binds a List of Item.
                List<SupplyListModel.Item> items = (sender as DataGrid).ItemsSource as List<SupplyListModel.Item>;
                
                SupplyListModel.Item _item = null;
                if (items != null && items.Count > 0)
                {
                    _item = items.Find(x => x.billId.Equals(billId));
                }

                if (_item == null)
                {
                    return;
                }

                Dictionary<string, object> data = new Dictionary<string, object>();
                string msg = "";
                if (txt.Text.Equals("接单"))
                {
                    // An accept is refused when the supply quantity exceeds the demand. With
                    // supplyNum 5 and totalNum 3, the message is shown with null data, so
                    // Confirm_Callback returns without calling the API.
                    if (_item.supplyNum > _item.totalNum)
                    {
                        msg = "供应数量不能大于需求数量";
                        data = null;
                    }
                    else
                    {
                        msg = "确定供应" + _item.supplyNum + "件？";
                        data["billId"] = _item.billId;
                        data["num"] = _item.supplyNum;
                    }
                }else if(txt.Text.Equals("确认开单"))
                {
                    // Billing one row skips the confirm dialog and calls the API directly.
                    this.btnBilled(_item.billId);
                    return;
                }
                else if (txt.Text.Equals("无货"))
                {
                    // No stock is sent through the same confirm call with num 0; totalNum goes
                    // into the dictionary but Confirm_Callback reads only billId and num.
                    data["billId"] = _item.billId;
                    data["totalNum"] = _item.totalNum;
                    data["num"] = 0;
                    msg = "确定无货？该货品的订单将不会再派发";
                }

                // The callback is attached before the modal ShowDialog, which blocks until the
                // dialog closes.
                var cm = new ConfirmWindow(msg, data);
                cm.Callback += this.Confirm_Callback;
                cm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                cm.Owner = this.win;
                cm.ShowDialog();
                
            }
        }

        /// <summary>
        /// Confirms the callback.确认框的回调
        /// </summary>
        /// <param name="obj">Object(参数)数组.</param>
        /// <param name="e">E(事件对象).</param>
        private void Confirm_Callback(object obj, EventArgs e)
        {
            // obj is null when the accept quantity check failed.
            if (obj == null)
            {
                return;
            }

            // The dictionary must contain billId and num; num is parsed from its string form.
            var data = obj as Dictionary<string, object>;

            this.SetLoading(true);
            
            new Thread(() =>
            {
                // Accept and no-stock share supplyConfirm and differ only in num (supplyNum or 0).
                if (ApiFactory.service.supplyConfirm(AppGlobal.userToken, data["billId"].ToString(),
                                                     int.Parse(data["num"].ToString())))
                {
                    // After a successful confirm the list goes back to page 1 with the filters
                    // kept; LoadData hides the overlay once the rows are back.
                    this.LoadData(false, 1);
                }
                else
                {
                    // On failure the overlay is hidden and no message is shown.
                    this.SetLoading(false);
                }
            })
            { IsBackground = true }.Start();
        }
        #endregion

        #region 搜索方法
        /// <summary>
        /// Mouses the left button down search.搜索标签点击事件
        /// </summary>
        /// <param name="sender">Sender(sender对象).</param>
        /// <param name="e">E(参数事件).</param>
        private void MouseLeftButtonDown_Search(object sender, MouseButtonEventArgs e)
        {
            var label = sender as Label;
            if (label == null)
            {
                return;
            }

            // The label named btnSerachNotHandler searches with the filter boxes; any other search
            // label reloads everything while ignoring the filters. Both start at page 1.
            if (label.Name.Equals("btnSerachNotHandler"))
            {
                this.LoadData(false);
            }
            else
            {
                this.LoadData();
            }
        }
        #endregion

        #region 全部接单
        // 全部接单
        private void btnallSupply_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The dialog carries null data, and the callback below ignores its arguments.
            var cm = new ConfirmWindow("确定全部接单？处理可能需要一点时间", null);
            cm.Callback += (object s, EventArgs data) =>
            {
                this.SetLoading(true);
                new Thread(() =>
                {
                    // Uses no row selection: the request names no bills, only the user token. On
                    // success, page 1 of the current tab is reloaded with the filters.
                    if (ApiFactory.service.supplyAllSupply(AppGlobal.userToken))
                    {
                        this.ToastShow("全部接单成功");
                        this.LoadData(false);
                    }
                    else
                    {
                        this.ToastShow("全部接单失败,接口异常，请联系服务端人员");
                        this.SetLoading(false);
                    }
                })
                { IsBackground = true }.Start();
            };
            cm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            cm.Owner = this.win;
            cm.ShowDialog();
        }

        /// <summary>
        /// Bulk actions report from worker threads, so the toast is set through the dispatcher.
        /// </summary>
        private void ToastShow(string text)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Toast.SetMessage(text);
            }));
        }

        // 批量接单
        private void btnbatchSupply_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the checked ids are sent. They can come from several pages and tabs and are
            // serialised as a JSON array of strings, for example ["a","b"].
            if (this.CurrentCheckedBillIds.Count > 0)
            {
                var cm = new ConfirmWindow("确定批量接单？处理可能需要一点时间!", null);
                cm.Callback += (object s, EventArgs data) =>
                {
                    this.SetLoading(true);
                    new Thread(() =>
                    {
                        // The id list is read on this worker thread at the moment the request is
                        // sent.
                        if (ApiFactory.service.supplyBatchConfirm(AppGlobal.userToken, JsonConvert.SerializeObject(this.CurrentCheckedBillIds)))
                        {
                            this.ToastShow("批量接单成功");
                            // The checked ids stay in place after a batch accept; only the billing
                            // actions reset them.
                            this.LoadData(false);
                        }
                        else
                        {
                            this.ToastShow("批量接单失败,接口异常，请联系服务端人员");
                            this.SetLoading(false);
                        }
                    })
                    { IsBackground = true }.Start();
                };
                cm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                cm.Owner = this.win;
                cm.ShowDialog();
            }
            else
            {
                this.ToastShow("请勾选要接的供应单");
            }
        }

        /// <summary>
        /// Mouses the left button down batched.批量开单，
        /// </summary>
        private void btnbatchBilled_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.CurrentCheckedBillIds.Count > 0)
            {
                var cm = new ConfirmWindow("确定批量开单？处理可能需要一点时间", null);
                cm.Callback += (object s, EventArgs data) =>
                {
                    this.SetLoading(true);
                    new Thread(() =>
                    {
                        if (ApiFactory.service.supplyBatchBilled(AppGlobal.userToken, JsonConvert.SerializeObject(this.CurrentCheckedBillIds)))
                        {
                            this.ToastShow("批量开单成功");
                            this.LoadData(false);

                            // After a successful batch billing, the selection is cleared on the UI
                            // thread, because the reset handler touches controls.
                            this.Dispatcher.Invoke(new Action(() => {
                                this.btnResetSelected_MouseLeftButtonDown(sender, e);

                            }));
                            

                        }
                        else
                        {
                            this.ToastShow("批量开单失败,接口异常，请联系服务端人员");
                            this.SetLoading(false);
                        }
                    })
                    { IsBackground = true }.Start();
                };
                cm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                cm.Owner = this.win;
                cm.ShowDialog();
            }
            else
            {
                this.ToastShow("请勾选要接的供应单");
            }
        }

        /// <summary>
        /// Mouses the left button down allbatched.全部开单
        /// </summary>
        private void btnallBilled_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var cm = new ConfirmWindow("确定全部开单？处理可能需要一点时间", null);
            cm.Callback += (object s, EventArgs data) =>
            {
                this.SetLoading(true);
                new Thread(() =>
                {
                    if (ApiFactory.service.supplyAllBilled(AppGlobal.userToken))
                    {
                        this.ToastShow("全部开单成功");
                        this.LoadData(false);

                        this.Dispatcher.Invoke(new Action(() => {
                            // Clears the checked ids and the row selection after billing
                            // everything, in the same way as batch billing.
                            this.btnResetSelected_MouseLeftButtonDown(sender, e);
                        }));
                    }
                    else
                    {
                        this.ToastShow("全部开单失败,接口异常，请联系服务端人员");
                        this.SetLoading(false);
                    }
                })
                { IsBackground = true }.Start();
            };
            cm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            cm.Owner = this.win;
            cm.ShowDialog();
        }

        /// <summary>
        /// Btns the billed.单条开单
        /// </summary>
        /// <param name="billId">Bill identifier.</param>
        private void btnBilled(string billId)
        {
            // Called from the row action with no confirm dialog. On success, page 1 is reloaded
            // with the filters.
            this.SetLoading(true);

            new Thread(() =>
            {
                if (ApiFactory.service.supplyBill(AppGlobal.userToken, billId))
                {
                    this.ToastShow("开单成功");
                    this.LoadData(false);
                }
                else
                {
                    this.ToastShow("开单失败,接口异常，请联系服务端人员");
                    this.SetLoading(false);
                }
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Mouses the left button down resets the selected.重置已选歘的项目
        /// </summary>
        private void btnResetSelected_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears the ids, the count label, the six header checkboxes and the isSelected flag
            // of the current rows, then rebinds the rows so the grid redraws them.
            this.CurrentCheckedBillIds.Clear();
            this.lbSelectedCount.Content = this.CurrentCheckedBillIds.Count();

            this.chk0.IsChecked = this.chk1.IsChecked = this.chk2.IsChecked = this.chk3.IsChecked = this.chk4.IsChecked =
                this.chk5.IsChecked = false;

            this.CurrentPageItemsSource.ForEach(item =>
            {
                item.isSelected = false;

            });

            this.ResetItemsSource(this.CurrentPageItemsSource);
            

        }

        /// <summary>
        /// Handles the Unchecked event of the CheckBox control.全选或反选按钮事件
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void CheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unselect-all affects only the current page: its rows are deselected and their ids
            // removed, while ids from other pages stay checked.
            this.CurrentPageItemsSource.ForEach(item =>
            {
                item.isSelected = false;
                if (!string.IsNullOrEmpty(item.billId)
                    && this.CurrentCheckedBillIds.Exists(r => r.Equals(item.billId)))
                {

                    this.CurrentCheckedBillIds.Remove(item.billId);
                }

            });

            this.ResetItemsSource(this.CurrentPageItemsSource);
        }

        /// <summary>
        /// Handles the Checked event of the CheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Select-all skips billed rows and adds ids without duplicates. For example, on a page
            // of three rows with one billed, two rows are selected and at most two ids are added.
            this.CurrentPageItemsSource.ForEach(item =>
            {
                // 不已开单状态的才能被设 为Check已选中状态
                if (!item.billed)
                {
                    item.isSelected = true;
                    if (!string.IsNullOrEmpty(item.billId)
                        && !this.CurrentCheckedBillIds.Exists(r => r.Equals(item.billId)))
                    {

                        this.CurrentCheckedBillIds.Add(item.billId);
                    }
                }
            });

            this.ResetItemsSource(this.CurrentPageItemsSource);
        }

        /// <summary>
        /// Chbs the checked.逐行单个选中后
        /// </summary>
        /// <param name="sender">Sender(sender对象).</param>
        /// <param name="e">E(参数事件).</param>
        private void chbChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The row checkbox's Tag carries the billId. Exists stops duplicates, so each id
            // appears in the list at most once.
            var chk = e.Source as CheckBox;
            if (chk != null && chk.Tag != null)
            {
                var billid = chk.Tag.ToString();
                if (!string.IsNullOrEmpty(billid)
                    && !this.CurrentCheckedBillIds.Exists(r => r.Equals(billid)))
                {

                    this.CurrentCheckedBillIds.Add(billid);
                }

                // 更新
                this.SetSelectedCount();
            }
        }

        /// <summary>
        /// Chbs the unchecked.逐行单个选中后取消
        /// </summary>
        /// <param name="sender">Sender(sender对象).</param>
        /// <param name="e">E(参数事件).</param>
        private void chbUnchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // List.Remove drops the first match, which is the only one because duplicates are
            // never added.
            var chk = e.Source as CheckBox;
            if (chk != null && chk.Tag != null)
            {
                var billid = chk.Tag.ToString();
                if (!string.IsNullOrEmpty(billid)
                    && this.CurrentCheckedBillIds.Exists(r => r.Equals(billid)))
                {

                    this.CurrentCheckedBillIds.Remove(billid);
                }

                // 更新
                this.SetSelectedCount();
            }
        }
        #endregion
    }
}
