/*
 * Tag check box dialog. OK only sets DialogResult to true, which closes a dialog opened with
 * ShowDialog and reports acceptance.
 */
using System.Windows;

namespace ZalveLia
{
    /// <summary>
    /// tagCheckBoxWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class tagCheckBoxWindow : Window
    {
        public tagCheckBoxWindow()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
