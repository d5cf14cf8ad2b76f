/*
 * Command that opens the trade view from a search result, using the trade ID passed as the
 * parameter. In view mode it moves the existing TradeWindowVM to that trade. In search mode it
 * builds a new TradeWindow bound to the same view model, shows it and switches the app mode to
 * View.
 */
using System;
using ZalveLia.Command;
using System.Windows;
using ZalveLia.Resources;

namespace ZalveLia.ViewModel
{
    /// <summary>
    /// 検索結果からトレード画面に遷移するコマンド
    /// </summary>
    public class TradeViewCommand : CommandBase
    {
        TradeWindowVM _tradeWindowVM;

        public TradeViewCommand(TradeWindowVM tradeWindowVM)
        {
            _tradeWindowVM = tradeWindowVM;
        }

        //コマンド本体 クリックアクション
        public override void Execute(object parameter)
        {
            // The parameter must be a boxed int; anything else throws on this cast.
            int id = (int)parameter;

            if (ViewModelBase.AppMode.Equals(AppMode.View))
            {
                _tradeWindowVM.IsEditMode = false;
                _tradeWindowVM.IsViewMode = true;
                _tradeWindowVM.MoveTrade(id);
            }else if (ViewModelBase.AppMode.Equals(AppMode.Search))
            {
                // Created before the try so the TradeWindowOpenException handler can close it.
                TradeWindow newWindow = new TradeWindow();
                try
                {
                    _tradeWindowVM.IsEditMode = false;
                    _tradeWindowVM.IsViewMode = true;
                    _tradeWindowVM.MoveTrade(id);
                    newWindow.DataContext = _tradeWindowVM;
                    // Lets the view model close this specific window later.
                    _tradeWindowVM.CloseWindow = () =>
                    {
                        newWindow.Close();
                    };

                    newWindow.Show();
                    // Switched only after Show returns, so a failure leaves the mode as Search.
                    ViewModelBase.AppMode = AppMode.View;
                }
                catch(TradeWindowOpenException)
                {
                    newWindow.Close();
                }
                catch (Exception)
                {
                    // For any other exception the window is never shown and the mode stays
                    // unchanged.
                    System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }
    }
}
