/*
 * Shows up to four imported trades and a summary row, writing each field into a fixed text
 * element. When the list property changes, its first four entries fill rows 1 to 4. A valid trade
 * shows its start date as yyyy/MM/dd plus pips, lot and profit, and an invalid one shows a dash in
 * all four cells. The summary property is handled the same way using its isValid flag. Both
 * callbacks read only the new property value, so the display refreshes when the list or summary
 * object is replaced, not when something inside it changes.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ZalveLia.ViewModel;

namespace ZalveLia.UControl {
    public partial class ScorePanelImport : UserControl {
        public static readonly DependencyProperty ImportTradeScoreListProperty = DependencyProperty.Register(
            nameof(ImportTradeScoreList),
            typeof(ObservableCollection<ImportTradeScore>),
            typeof(ScorePanelImport),
            new PropertyMetadata(null, ImportTradeScoreListChanged));

        public ObservableCollection<ImportTradeScore> ImportTradeScoreList {
            get { return (ObservableCollection<ImportTradeScore>)GetValue(ImportTradeScoreListProperty); }
            set { SetValue(ImportTradeScoreListProperty, value); }
        }

        /// <summary>
        /// Requires a non-null list of at least four entries: indexes 0 to 3 are read without a
        /// check, so a shorter list throws ArgumentOutOfRangeException, and entries after the
        /// fourth are ignored. Example: if the second entry has isValidTrade false, rows 1, 3 and 4
        /// show real values and row 2 shows dashes.
        /// </summary>
        private static void ImportTradeScoreListChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ScorePanelImport d = (ScorePanelImport)obj;
            if(d != null) {
                ImportTradeScore tradeScore1 = d.ImportTradeScoreList[0];
                ImportTradeScore tradeScore2 = d.ImportTradeScoreList[1];
                ImportTradeScore tradeScore3 = d.ImportTradeScoreList[2];
                ImportTradeScore tradeScore4 = d.ImportTradeScoreList[3];

                // The date cell uses DateFrom only; the numbers use their default ToString
                // formatting.
                if (tradeScore1.isValidTrade == true) {
                    d.Date1.Text = tradeScore1.DateFrom.ToString("yyyy/MM/dd");
                    d.Pips1.Text = tradeScore1.Pips.ToString();
                    d.Lot1.Text = tradeScore1.Lot.ToString();
                    d.Profit1.Text = tradeScore1.Profit.ToString();
                }
                else {
                    d.Date1.Text = "-";
                    d.Pips1.Text = "-";
                    d.Lot1.Text = "-";
                    d.Profit1.Text = "-";
                }

                if (tradeScore2.isValidTrade == true) {
                    d.Date2.Text = tradeScore2.DateFrom.ToString("yyyy/MM/dd");
                    d.Pips2.Text = tradeScore2.Pips.ToString();
                    d.Lot2.Text = tradeScore2.Lot.ToString();
                    d.Profit2.Text = tradeScore2.Profit.ToString();
                }
                else {
                    d.Date2.Text = "-";
                    d.Pips2.Text = "-";
                    d.Lot2.Text = "-";
                    d.Profit2.Text = "-";
                }

                if (tradeScore3.isValidTrade == true) {
                    d.Date3.Text = tradeScore3.DateFrom.ToString("yyyy/MM/dd");
                    d.Pips3.Text = tradeScore3.Pips.ToString();
                    d.Lot3.Text = tradeScore3.Lot.ToString();
                    d.Profit3.Text = tradeScore3.Profit.ToString();
                }
                else {
                    d.Date3.Text = "-";
                    d.Pips3.Text = "-";
                    d.Lot3.Text = "-";
                    d.Profit3.Text = "-";
                }

                if (tradeScore4.isValidTrade == true) {
                    d.Date4.Text = tradeScore4.DateFrom.ToString("yyyy/MM/dd");
                    d.Pips4.Text = tradeScore4.Pips.ToString();
                    d.Lot4.Text = tradeScore4.Lot.ToString();
                    d.Profit4.Text = tradeScore4.Profit.ToString();
                }
                else {
                    d.Date4.Text = "-";
                    d.Pips4.Text = "-";
                    d.Lot4.Text = "-";
                    d.Profit4.Text = "-";
                }
            }
        }

        public static readonly DependencyProperty TradeScoreSummaryProperty = DependencyProperty.Register(
            nameof(TradeScoreSummary),
            typeof(ImportTradeInfo),
            typeof(ScorePanelImport),
            new PropertyMetadata(null, TradeScoreSummaryChanged));

        public ImportTradeInfo TradeScoreSummary {
            get { return (ImportTradeInfo)GetValue(TradeScoreSummaryProperty); }
            set { SetValue(TradeScoreSummaryProperty, value); }
        }

        /// <summary>
        /// Expects a non-null summary object, because it is read without a check. A valid summary
        /// fills the Sum cells the same way as a trade row; otherwise all four cells show a dash.
        /// </summary>
        private static void TradeScoreSummaryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ScorePanelImport d = (ScorePanelImport)obj;
            if (d.TradeScoreSummary.isValid == true) {
                d.SumDate.Text = d.TradeScoreSummary.DateFrom.ToString("yyyy/MM/dd");
                d.SumPips.Text = d.TradeScoreSummary.Pips.ToString();
                d.SumLot.Text = d.TradeScoreSummary.Lot.ToString();
                d.SumProfit.Text = d.TradeScoreSummary.Profit.ToString();
            }
            else {
                d.SumDate.Text = "-";
                d.SumPips.Text = "-";
                d.SumLot.Text = "-";
                d.SumProfit.Text = "-";
            }
                   
        }

        public ScorePanelImport() {
            InitializeComponent();
        }
    }
}
