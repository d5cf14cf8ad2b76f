/*
 * CSV import window whose code-behind only builds its XAML and closes on the Close button.
 */
using System.Windows;

namespace ZalveLia
{
    /// <summary>
    /// ImportFromCsv.xaml の相互作用ロジック
    /// </summary>
    public partial class ImportFromCsv : Window
    {
        public ImportFromCsv()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
