/*
 * About window. After InitializeComponent has created VersionText, it fills VersionText with the
 * executing assembly's version, read through reflection. The Close button closes the window.
 */
using System.Reflection;
using System.Windows;

namespace ZalveLia
{
    /// <summary>
    /// VersionInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class VersionInfo : Window
    {
        public VersionInfo()
        {
            InitializeComponent();
            VersionText.Text = "バージョン " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
