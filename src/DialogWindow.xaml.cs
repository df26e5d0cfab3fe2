/*
 * Window that, on construction, shows a fixed message saying graphics card information could not
 * be read.
 */
using System.Windows;

namespace GameLauncher
{
    /// <summary>
    /// DialogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DialogWindow : Window
    {
        public DialogWindow()
        {
            InitializeComponent();
            tips.Content = "获取显卡信息失败，请升级显卡驱动或者添加官方QQ群联系客服。（QQ群：123456789）";
        }
    }
}
