/*
 * Trade window that hands the Closing event's CancelEventArgs to the view model's ClosingCommand,
 * so the view model can keep the window open by setting Cancel.
 */
using System.ComponentModel;
using System.Windows;
using ZalveLia.ViewModel;

namespace ZalveLia
{
    /// <summary>
    /// TradeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class TradeWindow : Window
    {
        public TradeWindow()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ((TradeWindowVM)DataContext).ClosingCommand.Execute(e);
        }
    }
}
