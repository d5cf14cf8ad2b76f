/*
 * A panel that shows a list of equation parts in a ListBox. Its change callback assigns the
 * collection straight to PanelListBox.ItemsSource. It also holds a cursor position for its caller.
 */
using ZalveLia.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Collections.ObjectModel;

namespace ZalveLia.UControl
{
    /// <summary>
    /// TagEquationPanelNew.xaml の相互作用ロジック
    /// </summary>
    public partial class TagEquationPanelNew : UserControl
    {
        // カーソルの位置を保持するプロパティ
        public int cursor { get; set; }

        public static readonly DependencyProperty TagEquationPartsListProperty = DependencyProperty.Register(
            nameof(TagEquationPartsList), typeof(ObservableCollection<TagEquationPartsInfo>), typeof(TagEquationPanelNew),
            new FrameworkPropertyMetadata(null, TagEquationPartsListChanged)
            );

        public ObservableCollection<TagEquationPartsInfo> TagEquationPartsList
        {
            get => (ObservableCollection<TagEquationPartsInfo>)GetValue(TagEquationPartsListProperty);
            set => SetValue(TagEquationPartsListProperty, value);
        }

        private static void TagEquationPartsListChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // sender に設定されているオブジェクトをキャストして TagEquationPanelNew に
            TagEquationPanelNew panel = (TagEquationPanelNew)obj;
            // The collection instance itself becomes the ItemsSource, so later adds and removes
            // show up without another callback. Only assigning a different instance, or null, runs
            // this again; null empties the list.
            panel.PanelListBox.ItemsSource = panel.TagEquationPartsList;
        }

        public TagEquationPanelNew()
        {
            InitializeComponent();
        }
    }
}
