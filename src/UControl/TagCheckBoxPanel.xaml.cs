/*
 * A user control that holds a collection of CheckBoxes and reports which are checked. It also
 * pushes a configurable height into a row definition named ListBoxHeightDef. The group value is
 * stored but never read here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ZalveLia.UControl
{
    /// <summary>
    /// TagCheckBoxPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class TagCheckBoxPanel : UserControl
    {
        public TagCheckBoxPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a new list on every read. IsChecked == true skips both false and the
        /// indeterminate null state. tagCheckBox must be set first, because Where on a null source
        /// throws. Each checked box needs non-null Content.
        /// </summary>
        public List<string> selectedTag
        {
            get
            {
                return tagCheckBox.Where(tag => tag.IsChecked == true).Select(tag => tag.Content.ToString()).ToList();
            }
        }

        public static readonly DependencyProperty groupProperty = DependencyProperty.Register(
            nameof(group), typeof(string), typeof(TagCheckBoxPanel)
            );
        public string group
        {
            get => (string)GetValue(groupProperty);
            set => SetValue(groupProperty, value);
        }

        public static readonly DependencyProperty tagCheckBoxProperty = DependencyProperty.Register(
            nameof(tagCheckBox), typeof(ObservableCollection<CheckBox>), typeof(TagCheckBoxPanel)
            );
        public ObservableCollection<CheckBox> tagCheckBox
        {
            get => (ObservableCollection<CheckBox>)GetValue(tagCheckBoxProperty);
            set => SetValue(tagCheckBoxProperty, value);
        }

        /// <summary>
        /// Defaults to 8* (star sizing). The callback fires only on change, so the row keeps its
        /// markup height until this is set.
        /// </summary>
        public static readonly DependencyProperty ListBoxHeightProperty = DependencyProperty.Register(
            nameof(ListBoxHeight), typeof(GridLength), typeof(TagCheckBoxPanel),
            new PropertyMetadata(new GridLength(8, GridUnitType.Star), ListBoxHeightChanged)
            );

        public GridLength ListBoxHeight
        {
            get => (GridLength)GetValue(ListBoxHeightProperty);
            set => SetValue(ListBoxHeightProperty, value);
        }

        /// <summary>
        /// Copies the value onto the grid row definition so that the list area resizes.
        /// </summary>
        private static void ListBoxHeightChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            TagCheckBoxPanel panel = (TagCheckBoxPanel)obj;
            panel.ListBoxHeightDef.Height = panel.ListBoxHeight;
        }
    }
}
