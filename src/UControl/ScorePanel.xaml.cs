/*
 * Shows a list of trade scores with date, pips, lot and profit summary texts, passing each
 * dependency property on to a named child element when it changes. The list becomes
 * tradeScorePanel's ItemsSource, and IsReadOnly is passed to the same element. The four summary
 * strings are copied into text elements; property-changed callbacks do not fire for the
 * empty-string defaults, so those elements keep their initial text until a value is first set. A
 * button click starts editing on tradeScorePanel.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ZalveLia.ViewModel;

namespace ZalveLia.UControl {
    public partial class ScorePanel : UserControl {
        public static readonly DependencyProperty TradeScoreListProperty = DependencyProperty.Register(
            nameof(TradeScoreList),
            typeof(ObservableCollection<TradeScore>),
            typeof(ScorePanel),
            new PropertyMetadata(null, TradeScoreListChanged));

        public ObservableCollection<TradeScore> TradeScoreList {
            get { return (ObservableCollection<TradeScore>)GetValue(TradeScoreListProperty); }
            set { SetValue(TradeScoreListProperty, value); }
        }

        /// <summary>
        /// Assigns ItemsSource directly. Replacing the whole collection points the element at the
        /// new one, while adds and removes within the same collection reach it through the
        /// observable collection's change notifications.
        /// </summary>
        private static void TradeScoreListChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ScorePanel d = (ScorePanel)obj;
            d.tradeScorePanel.ItemsSource = d.TradeScoreList;
        }

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly),
            typeof(bool),
            typeof(ScorePanel),
            new PropertyMetadata(false, IsReadOnlyChanged));

        public bool IsReadOnly {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Mirrors the flag onto tradeScorePanel each time it changes.
        /// </summary>
        private static void IsReadOnlyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ScorePanel d = (ScorePanel)obj;
            d.tradeScorePanel.IsReadOnly = d.IsReadOnly;
        }
        
        public static readonly DependencyProperty DateSummaryProperty = DependencyProperty.Register(
            nameof(DateSummary),
            typeof(string),
            typeof(ScorePanel),
            new PropertyMetadata("", DateSummaryChanged));

        public string DateSummary {
            get { return (string)GetValue(DateSummaryProperty); }
            set { SetValue(DateSummaryProperty, value); }
        }

        /// <summary>
        /// PipsSummary, LotSummary and ProfitSummary below use the same copy-on-change pattern, and
        /// each writes only its own text element.
        /// </summary>
        private static void DateSummaryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ScorePanel d = (ScorePanel)obj;
            d.dateSummary.Text = d.DateSummary;
        }

        public static readonly DependencyProperty PipsSummaryProperty = DependencyProperty.Register(
            nameof(PipsSummary),
            typeof(string),
            typeof(ScorePanel),
            new PropertyMetadata("", PipsSummaryChanged));

        public string PipsSummary {
            get { return (string)GetValue(PipsSummaryProperty); }
            set { SetValue(PipsSummaryProperty, value); }
        }

        private static void PipsSummaryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ScorePanel d = (ScorePanel)obj;
            d.pipsSummary.Text = d.PipsSummary;
        }

        public static readonly DependencyProperty LotSummaryProperty = DependencyProperty.Register(
            nameof(LotSummary),
            typeof(string),
            typeof(ScorePanel),
            new PropertyMetadata("", LotSummaryChanged));

        public string LotSummary {
            get { return (string)GetValue(LotSummaryProperty); }
            set { SetValue(LotSummaryProperty, value); }
        }

        private static void LotSummaryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ScorePanel d = (ScorePanel)obj;
            d.lotSummary.Text = d.LotSummary;
        }

        public static readonly DependencyProperty ProfitSummaryProperty = DependencyProperty.Register(
            nameof(ProfitSummary),
            typeof(string),
            typeof(ScorePanel),
            new PropertyMetadata("", ProfitSummaryChanged));

        public string ProfitSummary {
            get { return (string)GetValue(ProfitSummaryProperty); }
            set { SetValue(ProfitSummaryProperty, value); }
        }

        private static void ProfitSummaryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            ScorePanel d = (ScorePanel)obj;
            d.profitSummary.Text = d.ProfitSummary;
        }


        public ScorePanel() {
            InitializeComponent();
        }
        /// <summary>
        /// Starts an edit on tradeScorePanel from a button click.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            this.tradeScorePanel.BeginEdit();
        }
    }
}
