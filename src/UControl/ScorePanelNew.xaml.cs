/*
 * A WPF user control that shows four trade rows, each with a date, pips, lot and profit entry,
 * plus a summary line for each of those four columns. Every row entry exists twice, as a read-only
 * TextBlock and as an editable DatePicker or TextBox, and the IsReadOnly callback shows one of
 * each pair and collapses the other. The summary strings and the auto-input command are not bound
 * in this code; change callbacks copy them onto named elements. Each auto-input button gets the
 * same command, with its row index as the parameter.
 */
using ZalveLia.ViewModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ZalveLia.UControl
{
    /// <summary>
    /// ScorePanelNew.xaml の相互作用ロジック
    /// </summary>
    public partial class ScorePanelNew : UserControl
    {
        public ScorePanelNew()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so no callback runs; nothing in this code-behind reads the
        /// list after it is set.
        /// </summary>
        public static readonly DependencyProperty TradeScoreListProperty = DependencyProperty.Register(
            nameof(TradeScoreList), typeof(ObservableCollection<TradeScore>), typeof(ScorePanelNew));

        public ObservableCollection<TradeScore> TradeScoreList
        {
            get => (ObservableCollection<TradeScore>)GetValue(TradeScoreListProperty);
            set => SetValue(TradeScoreListProperty, value);
        }

        /// <summary>
        /// Default false. WPF does not call the change callback for the default value, so the
        /// elements keep the visibility given in markup until IsReadOnly first changes.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(ScorePanelNew), new PropertyMetadata(false, IsReadOnlyChanged));

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }
        /// <summary>
        /// Reads the current IsReadOnly value rather than e.NewValue, which gives the same result
        /// inside the callback. The cast holds because the property is registered only on
        /// ScorePanelNew.
        /// </summary>
        private static void IsReadOnlyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ScorePanelNew control = (ScorePanelNew)obj;

            if (control.IsReadOnly)
            {
                // Read-only mode: all 16 TextBlocks (4 columns × 4 rows) become visible.
                control.dateTextBlock1.Visibility = Visibility.Visible;
                control.dateTextBlock2.Visibility = Visibility.Visible;
                control.dateTextBlock3.Visibility = Visibility.Visible;
                control.dateTextBlock4.Visibility = Visibility.Visible;
                control.pipsTextBlock1.Visibility = Visibility.Visible;
                control.pipsTextBlock2.Visibility = Visibility.Visible;
                control.pipsTextBlock3.Visibility = Visibility.Visible;
                control.pipsTextBlock4.Visibility = Visibility.Visible;
                control.lotTextBlock1.Visibility = Visibility.Visible;
                control.lotTextBlock2.Visibility = Visibility.Visible;
                control.lotTextBlock3.Visibility = Visibility.Visible;
                control.lotTextBlock4.Visibility = Visibility.Visible;
                control.profitTextBlock1.Visibility = Visibility.Visible;
                control.profitTextBlock2.Visibility = Visibility.Visible;
                control.profitTextBlock3.Visibility = Visibility.Visible;
                control.profitTextBlock4.Visibility = Visibility.Visible;

                // Their editable twins are Collapsed, not Hidden, so they take no layout space and
                // the TextBlock fills the slot alone.
                control.datePicker1.Visibility = Visibility.Collapsed;
                control.datePicker2.Visibility = Visibility.Collapsed;
                control.datePicker3.Visibility = Visibility.Collapsed;
                control.datePicker4.Visibility = Visibility.Collapsed;
                control.pipsTextBox1.Visibility = Visibility.Collapsed;
                control.pipsTextBox2.Visibility = Visibility.Collapsed;
                control.pipsTextBox3.Visibility = Visibility.Collapsed;
                control.pipsTextBox4.Visibility = Visibility.Collapsed;
                control.lotTextBox1.Visibility = Visibility.Collapsed;
                control.lotTextBox2.Visibility = Visibility.Collapsed;
                control.lotTextBox3.Visibility = Visibility.Collapsed;
                control.lotTextBox4.Visibility = Visibility.Collapsed;
                control.profitTextBox1.Visibility = Visibility.Collapsed;
                control.profitTextBox2.Visibility = Visibility.Collapsed;
                control.profitTextBox3.Visibility = Visibility.Collapsed;
                control.profitTextBox4.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Editable mode mirrors the branch above: the 16 TextBlocks collapse and the
                // pickers and text boxes appear.
                control.dateTextBlock1.Visibility = Visibility.Collapsed;
                control.dateTextBlock2.Visibility = Visibility.Collapsed;
                control.dateTextBlock3.Visibility = Visibility.Collapsed;
                control.dateTextBlock4.Visibility = Visibility.Collapsed;
                control.pipsTextBlock1.Visibility = Visibility.Collapsed;
                control.pipsTextBlock2.Visibility = Visibility.Collapsed;
                control.pipsTextBlock3.Visibility = Visibility.Collapsed;
                control.pipsTextBlock4.Visibility = Visibility.Collapsed;
                control.lotTextBlock1.Visibility = Visibility.Collapsed;
                control.lotTextBlock2.Visibility = Visibility.Collapsed;
                control.lotTextBlock3.Visibility = Visibility.Collapsed;
                control.lotTextBlock4.Visibility = Visibility.Collapsed;
                control.profitTextBlock1.Visibility = Visibility.Collapsed;
                control.profitTextBlock2.Visibility = Visibility.Collapsed;
                control.profitTextBlock3.Visibility = Visibility.Collapsed;
                control.profitTextBlock4.Visibility = Visibility.Collapsed;

                control.datePicker1.Visibility = Visibility.Visible;
                control.datePicker2.Visibility = Visibility.Visible;
                control.datePicker3.Visibility = Visibility.Visible;
                control.datePicker4.Visibility = Visibility.Visible;
                control.pipsTextBox1.Visibility = Visibility.Visible;
                control.pipsTextBox2.Visibility = Visibility.Visible;
                control.pipsTextBox3.Visibility = Visibility.Visible;
                control.pipsTextBox4.Visibility = Visibility.Visible;
                control.lotTextBox1.Visibility = Visibility.Visible;
                control.lotTextBox2.Visibility = Visibility.Visible;
                control.lotTextBox3.Visibility = Visibility.Visible;
                control.lotTextBox4.Visibility = Visibility.Visible;
                control.profitTextBox1.Visibility = Visibility.Visible;
                control.profitTextBox2.Visibility = Visibility.Visible;
                control.profitTextBox3.Visibility = Visibility.Visible;
                control.profitTextBox4.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Default is an empty string, so the callback first runs only when a different value is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty DateSummaryProperty = DependencyProperty.Register(
            nameof(DateSummary), typeof(string), typeof(ScorePanelNew), new PropertyMetadata("", DateSummaryChanged));

        public string DateSummary
        {
            get => (string)GetValue(DateSummaryProperty);
            set => SetValue(DateSummaryProperty, value);
        }

        /// <summary>
        /// A one-way copy: editing dateSummary.Text directly does not flow back into DateSummary.
        /// </summary>
        private static void DateSummaryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ScorePanelNew control = (ScorePanelNew)obj;
            control.dateSummary.Text = control.DateSummary;
        }

        public static readonly DependencyProperty PipsSummaryProperty = DependencyProperty.Register(
            nameof(PipsSummary), typeof(string), typeof(ScorePanelNew), new PropertyMetadata("", PipsSummaryChanged));

        public string PipsSummary
        {
            get => (string)GetValue(PipsSummaryProperty);
            set => SetValue(PipsSummaryProperty, value);
        }

        /// <summary>
        /// Same one-way copy as DateSummaryChanged, for the pips column.
        /// </summary>
        private static void PipsSummaryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ScorePanelNew control = (ScorePanelNew)obj;
            control.pipsSummary.Text = control.PipsSummary;
        }

        public static readonly DependencyProperty LotSummaryProperty = DependencyProperty.Register(
            nameof(LotSummary), typeof(string), typeof(ScorePanelNew), new PropertyMetadata("", LotSummaryChanged));

        public string LotSummary
        {
            get => (string)GetValue(LotSummaryProperty);
            set => SetValue(LotSummaryProperty, value);
        }

        /// <summary>
        /// Same one-way copy, for the lot column.
        /// </summary>
        private static void LotSummaryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ScorePanelNew control = (ScorePanelNew)obj;
            control.lotSummary.Text = control.LotSummary;
        }

        public static readonly DependencyProperty ProfitSummaryProperty = DependencyProperty.Register(
            nameof(ProfitSummary), typeof(string), typeof(ScorePanelNew), new PropertyMetadata("", ProfitSummaryChanged));

        public string ProfitSummary
        {
            get => (string)GetValue(ProfitSummaryProperty);
            set => SetValue(ProfitSummaryProperty, value);
        }

        /// <summary>
        /// Same one-way copy, for the profit column.
        /// </summary>
        private static void ProfitSummaryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ScorePanelNew control = (ScorePanelNew)obj;
            control.profitSummary.Text = control.ProfitSummary;
        }

        /// <summary>
        /// Default null, so the buttons have no command until one is assigned.
        /// </summary>
        public static readonly DependencyProperty AutoInputCommandProperty = DependencyProperty.Register(
            nameof(AutoInputCommand), typeof(System.Windows.Input.ICommand), typeof(ScorePanelNew), new PropertyMetadata(null, AutoInputCommandChanged));

        public System.Windows.Input.ICommand AutoInputCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(AutoInputCommandProperty);
            set => SetValue(AutoInputCommandProperty, value);
        }

        /// <summary>
        /// Setting the property back to null also clears the command on all four buttons.
        /// </summary>
        private static void AutoInputCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ScorePanelNew control = (ScorePanelNew)obj;
            control.autoInputButton1.Command = control.AutoInputCommand;
            control.autoInputButton2.Command = control.AutoInputCommand;
            control.autoInputButton3.Command = control.AutoInputCommand;
            control.autoInputButton4.Command = control.AutoInputCommand;

            // Boxed int row indices starting at zero, so the command can tell the rows apart:
            // pressing autoInputButton3 runs the shared command with parameter 2. They are
            // reassigned on every change, always to the same values.
            control.autoInputButton1.CommandParameter = 0;
            control.autoInputButton2.CommandParameter = 1;
            control.autoInputButton3.CommandParameter = 2;
            control.autoInputButton4.CommandParameter = 3;
        }
    }
}
