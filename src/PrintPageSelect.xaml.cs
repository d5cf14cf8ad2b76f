/*
 * Page selection dialog for printing. OK only sets DialogResult to true, which closes a dialog
 * opened with ShowDialog and reports acceptance to the caller.
 */
using System.Windows;

namespace ZalveLia
{
    /// <summary>
    /// PrintPageSelect.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintPageSelect : Window
    {
        public PrintPageSelect()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
