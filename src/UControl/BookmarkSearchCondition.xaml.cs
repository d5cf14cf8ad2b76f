/*
 * Backs a user control that shows a saved search condition (a date period, pips, lot and profit
 * ranges, and a tag expression) and can switch it into an edit mode. Each value is a dependency
 * property whose change callback copies the text into named elements created by
 * InitializeComponent. DateTypeChange, DateFrom and DateTo all feed DateStr, which in turn feeds
 * DateTB. EditButton_Click flips IsEdit and IsView. When leaving edit mode it reads the input
 * boxes and pickers back into the properties, and those callbacks then refresh the displayed text.
 * Two string parameters are parsed into int command parameters for two buttons.
 */
using ZalveLia.UControl;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalveLia.UControl
{
    /// <summary>
    /// BookmarkSearchCondition.xaml の相互作用ロジック
    /// </summary>
    public partial class BookmarkSearchCondition : UserControl
    {
        /// <summary>
        /// IsView's registered default is false, so this constructor is what starts the control in
        /// view mode. IsEdit and IsView are set as opposites here and in EditButton_Click, and
        /// BtnText starts on the 編集 label that goes with view mode.
        /// </summary>
        public BookmarkSearchCondition()
        {
            // This must run before any property with a change callback is set, because those
            // callbacks write to named elements that this call creates.
            InitializeComponent();
            IsEdit = false;
			IsView = true;
            BtnText = "編集";
        }

        /// <summary>
        /// Label for the edit/save button, swapped between 編集 and 保存 by EditButton_Click. It has no
        /// change callback, so nothing in this class pushes it to a control.
        /// </summary>
        public static readonly DependencyProperty BtnTextProperty =
            DependencyProperty.Register(
                "BtnText",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata(""));

        public string BtnText
        {
            get { return (string)GetValue(BtnTextProperty); }
            set { SetValue(BtnTextProperty, value); }
        }

        /// <summary>
        /// Bindings to IsChecked are two-way unless they state a mode. Nothing in this class reads
        /// or writes it.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(
                "IsChecked",
                typeof(bool),
                typeof(BookmarkSearchCondition),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// True while the control is in edit mode. Only the constructor and EditButton_Click set it
        /// here, and neither registration has a callback, so both flags take effect only through
        /// whatever binds to them.
        /// </summary>
        public static readonly DependencyProperty IsEditProperty =
            DependencyProperty.Register(
                "IsEdit",
                typeof(bool),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata(false));

        public bool IsEdit
        {
            get { return (bool)GetValue(IsEditProperty); }
            set { SetValue(IsEditProperty, value); }
        }

        public static readonly DependencyProperty IsViewProperty =
            DependencyProperty.Register(
                "IsView",
                typeof(bool),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata(false));

        public bool IsView
        {
            get { return (bool)GetValue(IsViewProperty); }
            set { SetValue(IsViewProperty, value); }
        }

        /// <summary>
        /// The お気に入り default reaches BookmarkCB only once the value changes. WPF does not call the
        /// change callback for a registered default, so until ComboboxText is set,
        /// BookmarkCB.Content keeps what the markup gives it.
        /// </summary>
        public static readonly DependencyProperty ComboboxTextProperty =
            DependencyProperty.Register(
                "ComboboxText",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata("お気に入り", new PropertyChangedCallback(ComboboxTextChanged)));

        public string ComboboxText
        {
            get { return (string)GetValue(ComboboxTextProperty); }
            set { SetValue(ComboboxTextProperty, value); }
        }

        private static void ComboboxTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition condition = (BookmarkSearchCondition)obj;
            condition.BookmarkCB.Content = condition.ComboboxText;
        }

        /// <summary>
        /// Two-way by default, like IsChecked. The callback turns the enum value into the text held
        /// in DateStr.
        /// </summary>
        public static readonly DependencyProperty DateTypeChangeProperty =
            DependencyProperty.Register(
                "DateTypeChange",
                typeof(DateType),
                typeof(BookmarkSearchCondition),
                new FrameworkPropertyMetadata(
                    DateType.THISWEEK,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(DateTypeChangeChanged)));

        public DateType DateTypeChange
        {
            get { return (DateType)GetValue(DateTypeChangeProperty); }
            set { SetValue(DateTypeChangeProperty, value); }
        }

        /// <summary>
        /// Maps each fixed DateType to a label in DateStr. For ANYDAY it builds "DateFrom ～
        /// DateTo", so "a" and "b" give "a ～ b". A value that matches no branch leaves DateStr as
        /// it was. Because the callback runs only on an actual change, the THISWEEK default never
        /// fills DateStr by itself, and DateStr stays empty until something is set.
        /// </summary>
        private static void DateTypeChangeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition condition = (BookmarkSearchCondition)obj;
            if (condition.DateTypeChange.Equals(DateType.THISWEEK))
            {
                condition.DateStr = "今週";
            }
            else if (condition.DateTypeChange.Equals(DateType.LASTWEEK))
            {
                condition.DateStr = "先週";
            }
            else if (condition.DateTypeChange.Equals(DateType.THISMONTH))
            {
                condition.DateStr = "今月";
            }
            else if (condition.DateTypeChange.Equals(DateType.LASTMONTH))
            {
                condition.DateStr = "先月";
            }
            else if (condition.DateTypeChange.Equals(DateType.LASTYEAR))
            {
                condition.DateStr = "直近1年";
            }
            else if (condition.DateTypeChange.Equals(DateType.ANYDAY))
            {
                // Uses the current strings. If no range has been set yet both are empty, and the
                // result is just " ～ ".
                condition.DateStr = condition.DateFrom + " ～ " + condition.DateTo;
            }
        }

        public static readonly DependencyProperty DateFromProperty =
            DependencyProperty.Register(
                "DateFrom",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata("", new PropertyChangedCallback(DateFromChanged)));

        public string DateFrom
        {
            get { return (string)GetValue(DateFromProperty); }
            set { SetValue(DateFromProperty, value); }
        }

        /// <summary>
        /// Keeps the start picker and the summary text in step with DateFrom. DateFrom must be text
        /// that DateTime.Parse accepts under the current culture, or the parse throws before either
        /// one is updated. The summary is rewritten as a range whatever DateTypeChange is, so
        /// setting DateFrom while a fixed period is selected replaces that period's label.
        /// </summary>
        private static void DateFromChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition condition = (BookmarkSearchCondition)obj;
            condition.DateFromPicker.SelectedDate = DateTime.Parse(condition.DateFrom);
            condition.DateStr = condition.DateFrom + " ～ " + condition.DateTo;
        }

        public static readonly DependencyProperty DateToProperty =
            DependencyProperty.Register(
                "DateTo",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata("", new PropertyChangedCallback(DateToChanged)));

        public string DateTo
        {
            get { return (string)GetValue(DateToProperty); }
            set { SetValue(DateToProperty, value); }
        }

        /// <summary>
        /// Mirror of DateFromChanged for the end of the range, with the same parsing rule and the
        /// same overwrite of DateStr.
        /// </summary>
        private static void DateToChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition condition = (BookmarkSearchCondition)obj;
            condition.DateToPicker.SelectedDate = DateTime.Parse(condition.DateTo);
            condition.DateStr = condition.DateFrom + " ～ " + condition.DateTo;
        }

        public static readonly DependencyProperty DateStrProperty =
            DependencyProperty.Register(
                "DateStr",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata("", new PropertyChangedCallback(DateStrChanged)));

        public string DateStr
        {
            get { return (string)GetValue(DateStrProperty); }
            set { SetValue(DateStrProperty, value); }
        }

        /// <summary>
        /// Final step of every date path: DateTypeChange, DateFrom and DateTo all write DateStr,
        /// and only this callback copies it to DateTB.
        /// </summary>
        private static void DateStrChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition condition = (BookmarkSearchCondition)o;
            condition.DateTB.Text = condition.DateStr;
        }

        public static readonly DependencyProperty PipsFromProperty =
            DependencyProperty.Register(
                "PipsFrom",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata("", new PropertyChangedCallback(PipsFromChanged)));

        public string PipsFrom
        {
            get { return (string)GetValue(PipsFromProperty); }
            set { SetValue(PipsFromProperty, value); }
        }

        /// <summary>
        /// Each range bound follows this pattern: the value goes both to a …TB element and to a
        /// …TBox element. EditButton_Click reads back only the …TBox ones, so the boxes hold the
        /// current value when editing starts.
        /// </summary>
        private static void PipsFromChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition condition = (BookmarkSearchCondition)obj;
            condition.PipsFromTB.Text = condition.PipsFrom;
            condition.PipsFromTBox.Text = condition.PipsFrom;
        }

        public static readonly DependencyProperty PipsToProperty =
            DependencyProperty.Register(
                "PipsTo",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata("", new PropertyChangedCallback(PipsToChanged)));

        public string PipsTo
        {
            get { return (string)GetValue(PipsToProperty); }
            set { SetValue(PipsToProperty, value); }
        }

        private static void PipsToChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition condition = (BookmarkSearchCondition)obj;
            condition.PipsToTB.Text = condition.PipsTo;
            condition.PipsToTBox.Text = condition.PipsTo;
        }

        /// <summary>
        /// Same display-plus-input-box handling as PipsFrom, applied to the lot range.
        /// </summary>
        public static readonly DependencyProperty LotFromProperty =
            DependencyProperty.Register(
                "LotFrom",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata("", new PropertyChangedCallback(LotFromChanged)));

        public string LotFrom
        {
            get { return (string)GetValue(LotFromProperty); }
            set { SetValue(LotFromProperty, value); }
        }

        private static void LotFromChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition condition = (BookmarkSearchCondition)obj;
            condition.LotFromTB.Text = condition.LotFrom;
            condition.LotFromTBox.Text = condition.LotFrom;
        }

        public static readonly DependencyProperty LotToProperty =
            DependencyProperty.Register(
                "LotTo",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata("", new PropertyChangedCallback(LotToChanged)));

        public string LotTo
        {
            get { return (string)GetValue(LotToProperty); }
            set { SetValue(LotToProperty, value); }
        }

        private static void LotToChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition condition = (BookmarkSearchCondition)obj;
            condition.LotToTB.Text = condition.LotTo;
            condition.LotToTBox.Text = condition.LotTo;
        }

        /// <summary>
        /// Same display-plus-input-box handling as PipsFrom, applied to the profit range.
        /// </summary>
        public static readonly DependencyProperty ProfitFromProperty =
            DependencyProperty.Register(
                "ProfitFrom",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata("", new PropertyChangedCallback(ProfitFromChanged)));

        public string ProfitFrom
        {
            get { return (string)GetValue(ProfitFromProperty); }
            set { SetValue(ProfitFromProperty, value); }
        }

        private static void ProfitFromChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition condition = (BookmarkSearchCondition)obj;
            condition.ProfitFromTB.Text = condition.ProfitFrom;
            condition.ProfitFromTBox.Text = condition.ProfitFrom;
        }

        public static readonly DependencyProperty ProfitToProperty =
            DependencyProperty.Register(
                "ProfitTo",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata("", new PropertyChangedCallback(ProfitToChanged)));

        public string ProfitTo
        {
            get { return (string)GetValue(ProfitToProperty); }
            set { SetValue(ProfitToProperty, value); }
        }

        private static void ProfitToChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition condition = (BookmarkSearchCondition)obj;
            condition.ProfitToTB.Text = condition.ProfitTo;
            condition.ProfitToTBox.Text = condition.ProfitTo;
        }

        public static readonly DependencyProperty TagEquationStrProperty =
            DependencyProperty.Register(
                "TagEquationStr",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata("", new PropertyChangedCallback(TagEquationStrChanged)));

        public string TagEquationStr
        {
            get { return (string)GetValue(TagEquationStrProperty); }
            set { SetValue(TagEquationStrProperty, value); }
        }

        /// <summary>
        /// Unlike the range values, the tag expression has only a TB display and is not read back
        /// by EditButton_Click, so it changes only when the property is set from outside.
        /// </summary>
        private static void TagEquationStrChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition condition = (BookmarkSearchCondition)obj;
            condition.TagEquationTB.Text = condition.TagEquationStr;
        }

        /// <summary>
        /// Toggles between view and edit. Entering edit mode only flips the flags and the button
        /// label. Leaving it (the 保存 state) commits the inputs by assigning each property, which
        /// runs that property's change callback and refreshes its display text. A property whose
        /// text is unchanged raises no callback, and its display already matches.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsEdit)
            {
                IsEdit = false;
				IsView = true;
                BtnText = "編集";

                // The pickers are read back only for a custom range. For a fixed period their
                // selections are ignored and DateStr keeps the period label.
                if (DateTypeChange.Equals(DateType.ANYDAY))
                {
                    // A picker with no selection keeps the previous string. The formatted text is
                    // parsed again in DateFromChanged. DateFrom is assigned before DateTo, so
                    // DateStr is rebuilt twice and ends up holding both new ends.
                    DateFrom = DateFromPicker.SelectedDate?.ToString("yyyy/MM/dd") ?? DateFrom;
                    DateTo = DateToPicker.SelectedDate?.ToString("yyyy/MM/dd") ?? DateTo;
                }

                // Box text is copied as typed, with no numeric check. An empty box sets the value
                // to an empty string.
                PipsFrom = PipsFromTBox.Text;
                PipsTo = PipsToTBox.Text;
                LotFrom = LotFromTBox.Text;
                LotTo = LotToTBox.Text;
                ProfitFrom = ProfitFromTBox.Text;
                ProfitTo = ProfitToTBox.Text;
            }
            else
            {
                IsEdit = true;
				IsView = false;
                BtnText = "保存";
            }
        }

        /// <summary>
        /// Only stored. This class neither executes the command nor assigns it to a button.
        /// </summary>
        public static readonly DependencyProperty ModeChangeCommandProperty =
            DependencyProperty.Register(
                "ModeChangeCommand",
                typeof(System.Windows.Input.ICommand),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata(null));

        public System.Windows.Input.ICommand ModeChangeCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(ModeChangeCommandProperty); }
            set { SetValue(ModeChangeCommandProperty, value); }
        }

        public static readonly DependencyProperty ModeChangeParamProperty =
            DependencyProperty.Register(
                "ModeChangeParam",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata(null, new PropertyChangedCallback(ModeChangeParamChanged)));

        public string ModeChangeParam
        {
            get { return (string)GetValue(ModeChangeParamProperty); }
            set { SetValue(ModeChangeParamProperty, value); }
        }

        /// <summary>
        /// Converts the string parameter into an int CommandParameter for ModeChangeButton, so "2"
        /// becomes 2. The text must be an integer that int.Parse accepts. The callback does not run
        /// for the null default, so the button's parameter is left untouched until a value is set.
        /// </summary>
        private static void ModeChangeParamChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition win = (BookmarkSearchCondition)obj;
            win.ModeChangeButton.CommandParameter = int.Parse(win.ModeChangeParam);
        }

        /// <summary>
        /// Only stored, like ModeChangeCommand.
        /// </summary>
        public static readonly DependencyProperty OpenTagSettingWindowCommandProperty =
            DependencyProperty.Register(
                "OpenTagSettingWindowCommand",
                typeof(System.Windows.Input.ICommand),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata(null));

        public System.Windows.Input.ICommand OpenTagSettingWindowCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(OpenTagSettingWindowCommandProperty); }
            set { SetValue(OpenTagSettingWindowCommandProperty, value); }
        }

        public static readonly DependencyProperty OpenTagSettingWindowParamProperty =
            DependencyProperty.Register(
                "OpenTagSettingWindowParam",
                typeof(string),
                typeof(BookmarkSearchCondition),
                new PropertyMetadata(null, new PropertyChangedCallback(OpenTagSettingWindowParamChanged)));

        public string OpenTagSettingWindowParam
        {
            get { return (string)GetValue(OpenTagSettingWindowParamProperty); }
            set { SetValue(OpenTagSettingWindowParamProperty, value); }
        }

        /// <summary>
        /// Same conversion as ModeChangeParamChanged, applied to TagSettingButton, with the same
        /// requirement that the text be an integer.
        /// </summary>
        private static void OpenTagSettingWindowParamChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BookmarkSearchCondition win = (BookmarkSearchCondition)obj;
            win.TagSettingButton.CommandParameter = int.Parse(win.OpenTagSettingWindowParam);
        }
    }
}
