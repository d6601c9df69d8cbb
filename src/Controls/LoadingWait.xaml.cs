/*
 * Loading overlay control whose only code loads its XAML layout.
 */
using System.Windows.Controls;

namespace Tools.Union.Controls
{
    /// <summary>
    /// 加载遮罩
    /// </summary>
    public partial class LoadingWait : UserControl
    {
        public LoadingWait()
        {
            InitializeComponent();
        }
    }
}
