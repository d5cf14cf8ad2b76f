/*
 * Settings window whose code-behind only builds its XAML.
 */
using System.Windows;

namespace ZalveLia
{
    /// <summary>
    /// SettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingWindow : Window
    {
        public SettingWindow()
        {
            InitializeComponent();
        }
    }
}
