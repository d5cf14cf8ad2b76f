/*
 * Tag search builder dialog. OK reports true to the caller only when IsEquationOK on the
 * CreateTagSearchVM accepts the current equation; otherwise the dialog stays open.
 */
using System.Windows;
using ZalveLia.ViewModel;

namespace ZalveLia
{
    /// <summary>
    /// createTagSearch.xaml の相互作用ロジック
    /// </summary>
    public partial class createTagSearch : Window
    {
        public createTagSearch()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (((CreateTagSearchVM)DataContext).IsEquationOK())
            {
                DialogResult = true;
            }
        }
    }
}
