/*
 * A tag display control for the trade edit view. TagItemsSource is forwarded to tagWrapPanel as
 * its ItemsSource whenever it changes. openTagSetting and isEdit are plain stored dependency
 * properties with no callback, so this code-behind does nothing with them when they change.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalveLia.UControl
{
    /// <summary>
    /// TradeEditViewTags.xaml の相互作用ロジック
    /// </summary>
    public partial class TradeEditViewTags : UserControl
    {
        public TradeEditViewTags()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered under the lowercase name openTagSetting with a null default, so any XAML or
        /// binding that refers to it must use that spelling.
        /// </summary>
        public static readonly DependencyProperty openTagSettingProperty = DependencyProperty.Register("openTagSetting", typeof(ICommand), typeof(TradeEditViewTags)
                                                                         , new PropertyMetadata(null));

        public ICommand openTagSetting
        {
            get { return (ICommand)GetValue(openTagSettingProperty); }
            set { SetValue(openTagSettingProperty, value); }
        }

        public static readonly DependencyProperty TagItemsSourceProperty = DependencyProperty.Register("TagItemsSource", typeof(ObservableCollection<string>), typeof(TradeEditViewTags)
                                                                         , new PropertyMetadata(null, new PropertyChangedCallback(TagItemsSourceChanged)));

        public ObservableCollection<string> TagItemsSource
        {
            get { return (ObservableCollection<string>)GetValue(TagItemsSourceProperty); }
            set { SetValue(TagItemsSourceProperty, value); }
        }

        /// <summary>
        /// Assigning a new collection replaces the panel's source, while adds and removes on the
        /// same ObservableCollection reach the panel through its change notifications, not through
        /// this callback.
        /// </summary>
        private static void TagItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TradeEditViewTags ctrl = obj as TradeEditViewTags;

            if (ctrl != null)
            {
                ctrl.tagWrapPanel.ItemsSource = ctrl.TagItemsSource;
            }
        }

        /// <summary>
        /// isEdit defaults to false, and nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty isEditProperty = DependencyProperty.Register("isEdit", typeof(bool), typeof(TradeEditViewTags)
                                                                         , new PropertyMetadata(false));

        public bool isEdit {
            get { return (bool)GetValue(isEditProperty); }
            set { SetValue(isEditProperty, value); }
        }
    }
}
