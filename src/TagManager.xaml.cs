/*
 * Tag manager window whose code-behind only builds its XAML and closes on the Close button.
 */
using System.Windows;

namespace ZalveLia
{
    /// <summary>
    /// TagManager.xaml の相互作用ロジック
    /// </summary>
    public partial class TagManager : Window
    {
        public TagManager()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
