/*
 * A user control that shows one tag group for searching. Setting Group writes the text into
 * groupLabel, and setting tagButtonList makes that list the ItemsSource of tagDataGrid. Both
 * callbacks check that the owner really is a TagSearchPart before touching its elements, and do
 * nothing otherwise.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ZalveLia.ViewModel;

namespace ZalveLia.UControl
{
    /// <summary>
    /// TagSearchPart.xaml の相互作用ロジック
    /// </summary>
    public partial class TagSearchPart : UserControl
    {
        // グループ名
        public static readonly DependencyProperty GroupProperty = DependencyProperty.Register("Group", typeof(string), typeof(TagSearchPart)
                                                                  , new FrameworkPropertyMetadata("グループ名", new PropertyChangedCallback(OnGroupChanged)));
        // TagButtonリスト
        public static readonly DependencyProperty TagButtonListProperty = DependencyProperty.Register("tagButtonList", typeof(ObservableCollection<TagButtonPart>), typeof(TagSearchPart)
                                                                  , new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnTagButtonListChanged)));

        public string Group
        {
            get { return (string)GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }

        /// <summary>
        /// The default is the group-name placeholder text, but WPF calls this only when the value
        /// changes, so the placeholder is never copied into the label and the label shows its XAML
        /// content until Group is set.
        /// </summary>
        private static void OnGroupChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TagSearchPart ctrl = obj as TagSearchPart;
            
            if (ctrl != null)
            {
                ctrl.groupLabel.Content = ctrl.Group;
            }
        }

        public TagSearchPart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The property is registered under the lowercase name tagButtonList, so XAML and bindings
        /// must use that exact spelling; the callback only swaps the grid's source when a new
        /// collection is assigned.
        /// </summary>
        public ObservableCollection<TagButtonPart> tagButtonList
        {
            get { return (ObservableCollection<TagButtonPart>)GetValue(TagButtonListProperty); }
            set { SetValue(TagButtonListProperty, value); }
        }

        private static void OnTagButtonListChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TagSearchPart ctrl = obj as TagSearchPart;

            if (ctrl != null)
            {
                ctrl.tagDataGrid.ItemsSource = ctrl.tagButtonList;
            }
        }
    }
}
