/*
 * Pager control that keeps the current page and the page count, and shows both with the record
 * total in one label. The owner sets PageSize and DataTotal and then calls CalculatePageTotal. The
 * prev and next buttons move CurrentPage one step within 1..pageTotal. Every assignment to
 * CurrentPage redraws the label and raises OnPagesChanged with the old and new page, so the owner
 * can load that page's data.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Tools.Union.Controls
{
    /// <summary>
    /// 分页控件：上一页、下一页，“第 x/y 页 共 n 条”
    /// </summary>
    public partial class PagingControl : UserControl
    {
        private int currentPage = 1;

        /// <summary>
        /// 总页数，由 CalculatePageTotal 计算
        /// </summary>
        private int pageTotal = 1;

        public event EventHandler<PagesChangedArgs> OnPagesChanged;

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; } = 10;

        /// <summary>
        /// 总条数
        /// </summary>
        public int DataTotal { get; set; }

        /// <summary>
        /// 当前页，设置时触发 OnPagesChanged
        /// </summary>
        public int CurrentPage
        {
            get { return currentPage; }
            // The setter has no range or equality check, so assigning the same page, or one
            // outside 1..pageTotal, still raises the event.
            set
            {
                int oldPage = currentPage;
                currentPage = value;
                ShowPageInfo();
                OnPagesChanged?.Invoke(this, new PagesChangedArgs(oldPage, value));
            }
        }

        public PagingControl()
        {
            InitializeComponent();
            ShowPageInfo();
        }

        /// <summary>
        /// 根据总条数和每页条数计算总页数（至少1页）
        /// </summary>
        public void CalculatePageTotal()
        {
            // This is ceiling division. For example, DataTotal 25 and PageSize 10 give (25+9)/10 =
            // 3 pages, and DataTotal 0 gives 0, which Math.Max raises to 1. A PageSize of 0 or
            // less gives 1 instead of dividing by zero.
            pageTotal = PageSize > 0 ? Math.Max(1, (DataTotal + PageSize - 1) / PageSize) : 1;
            ShowPageInfo();
        }

        private void ShowPageInfo()
        {
            lbPageInfo.Content = string.Format("第 {0}/{1} 页 共 {2} 条", currentPage, pageTotal, DataTotal);
        }

        private void btnPrev_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (currentPage > 1)
            {
                CurrentPage = currentPage - 1;
            }
        }

        private void btnNext_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (currentPage < pageTotal)
            {
                CurrentPage = currentPage + 1;
            }
        }
    }
}

namespace Tools.Union
{
    /// <summary>
    /// 页码改变参数
    /// </summary>
    public class PagesChangedArgs : EventArgs
    {
        public int OldPage { get; private set; }

        public int NewPage { get; private set; }

        public PagesChangedArgs(int oldPage, int newPage)
        {
            OldPage = oldPage;
            NewPage = newPage;
        }
    }
}
