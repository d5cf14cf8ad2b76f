/*
 * Input dialog. OK sets DialogResult to true, which closes the dialog, only when checkTag on the
 * InputDialogVM in DataContext accepts the text; otherwise the dialog stays open.
 */
using System.Windows;
using ZalveLia.ViewModel;

namespace ZalveLia.ControlWindows
{
    /// <summary>
    /// InputDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class InputDialog : Window
    {
        public InputDialog()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (((InputDialogVM)DataContext).checkTag())
            {
                DialogResult = true;
            }
        }
    }
}
