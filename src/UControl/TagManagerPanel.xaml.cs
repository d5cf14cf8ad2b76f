/*
 * A tag-group panel whose dependency properties push their values into named XAML elements through
 * change callbacks: the group label text, the tag list box source, the list row height, and the
 * commands on the add and rename buttons. ListIDX is parsed as an integer and handed to both
 * buttons as their command parameter, so a command knows which group was clicked. IsDragOK starts
 * true, turns false while the mouse is over the button panel, and turns true again on leaving it
 * or on entering the main stack panel.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalveLia.UControl
{
    /// <summary>
    /// TagManagerPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class TagManagerPanel : UserControl
    {
        // グループ名
        public static readonly DependencyProperty GroupProperty = DependencyProperty.Register("Group", typeof(string), typeof(TagManagerPanel)
                                                                   , new PropertyMetadata("", new PropertyChangedCallback(GroupChanged)));
        // ドラッグ可能フラグ（パネル内のボタン操作中はfalse、そうでなければtrue）
        public static readonly DependencyProperty IsDragOKProperty = DependencyProperty.Register("IsDragOK", typeof(bool), typeof(TagManagerPanel)
                                                                   , new PropertyMetadata(false));
        // タグリスト
        public static readonly DependencyProperty TagListProperty = DependencyProperty.Register("TagList", typeof(ObservableCollection<TagPart>), typeof(TagManagerPanel)
                                                                  , new PropertyMetadata(null, new PropertyChangedCallback(TagListChanged)));
        // インデックス
        public static readonly DependencyProperty ListIDXProperty = DependencyProperty.Register("ListIDX", typeof(string), typeof(TagManagerPanel)
                                                                   , new PropertyMetadata(string.Empty, new PropertyChangedCallback(ListIDXChanged)));
        // リスト表示エリアの高さ
        public static readonly DependencyProperty ListBoxHeightProperty = DependencyProperty.Register("ListBoxHeight", typeof(GridLength), typeof(TagManagerPanel)
                                                                        , new PropertyMetadata(new GridLength(8, GridUnitType.Star), new PropertyChangedCallback(ListBoxHeightChanged)));
        // タグの追加コマンドバインド用
        public static readonly DependencyProperty TagAddCommandProperty = DependencyProperty.Register("TagAddCommand", typeof(ICommand), typeof(TagManagerPanel)
                                                                        , new PropertyMetadata(null, new PropertyChangedCallback(AddTagCommandChanged)));
        // タグのグループ名編集コマンドバインド用
        public static readonly DependencyProperty GroupEditCommandProperty = DependencyProperty.Register("GroupEditCommand", typeof(ICommand), typeof(TagManagerPanel)
                                                                           , new PropertyMetadata(null, new PropertyChangedCallback(GroupEditCommandChanged)));
        public TagManagerPanel()
        {
            InitializeComponent();

            // IsDragOK is registered with a default of false, so setting it here makes a new panel
            // start out draggable until the pointer reaches the button panel.
            this.IsDragOK = true;
        }

        // ドラッグ可能フラグ（パネル内のボタン操作中はfalse、そうでなければtrue）
        public bool IsDragOK
        {
            get { return (bool)GetValue(IsDragOKProperty); }
            set { SetValue(IsDragOKProperty, value); }
        }

        // グループ名
        public string Group
        {
            get { return (string)GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }

        /// <summary>
        /// The default is an empty string, and WPF runs this callback only when the value changes,
        /// so until Group is set GroupText keeps whatever text the XAML gives it.
        /// </summary>
        private static void GroupChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TagManagerPanel ctrl = obj as TagManagerPanel;

            ctrl.GroupText.Text = ctrl.Group;
        }

        // タグリスト
        public ObservableCollection<TagPart> TagList
        {
            get { return (ObservableCollection<TagPart>)GetValue(TagListProperty); }
            set { SetValue(TagListProperty, value); }
        }

        /// <summary>
        /// Only assigning a different collection runs this; adds and removes inside the same
        /// ObservableCollection reach TagListBox through its own change notifications.
        /// </summary>
        private static void TagListChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TagManagerPanel ctrl = obj as TagManagerPanel;

            ctrl.TagListBox.ItemsSource = ctrl.TagList;
        }

        // インデックス
        public string ListIDX
        {
            get { return (string)GetValue(ListIDXProperty); }
            set { SetValue(ListIDXProperty, value); }
        }

        /// <summary>
        /// ListIDX must be integer text, because Int32.Parse throws for anything else, including a
        /// return to the empty default. For example, "2" sets TagListBox.Uid to "2" and gives
        /// AddTagButton and GroupEditButton the int 2 as CommandParameter, so one shared command
        /// can tell the groups apart.
        /// </summary>
        private static void ListIDXChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TagManagerPanel ctrl = obj as TagManagerPanel;

            ctrl.TagListBox.Uid = ctrl.ListIDX;

            // タグ追加/グループ名変更ボタンのコマンドパラメータにグループ番号設定
            ctrl.AddTagButton.CommandParameter = Int32.Parse(ctrl.ListIDX);
            ctrl.GroupEditButton.CommandParameter = Int32.Parse(ctrl.ListIDX);
        }

        // リスト表示エリアの高さ
        public GridLength ListBoxHeight
        {
            get { return (GridLength)GetValue(ListBoxHeightProperty); }
            set { SetValue(ListBoxHeightProperty, value); }
        }

        /// <summary>
        /// The default is 8 star units; the value becomes the Height of the ListBoxHeightDef row
        /// definition, so star sizes split the space in proportion with the other rows.
        /// </summary>
        private static void ListBoxHeightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TagManagerPanel ctrl = obj as TagManagerPanel;

            ctrl.ListBoxHeightDef.Height = ctrl.ListBoxHeight;
        }

        // タグの追加コマンドバインド用
        public ICommand TagAddCommand
        {
            get { return (ICommand)GetValue(TagAddCommandProperty); }
            set { SetValue(TagAddCommandProperty, value); }
        }

        /// <summary>
        /// The command and its parameter are set by separate callbacks, so TagAddCommand and
        /// ListIDX may be assigned in either order.
        /// </summary>
        private static void AddTagCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TagManagerPanel ctrl = obj as TagManagerPanel;

            ctrl.AddTagButton.Command = ctrl.TagAddCommand;
        }

        // タグのグループ名編集コマンドバインド用
        public ICommand GroupEditCommand
        {
            get { return (ICommand)GetValue(GroupEditCommandProperty); }
            set { SetValue(GroupEditCommandProperty, value); }
        }

        /// <summary>
        /// GroupEditButton follows the same pattern as the add button: it gets the command here and
        /// its group number from ListIDXChanged.
        /// </summary>
        private static void GroupEditCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TagManagerPanel ctrl = obj as TagManagerPanel;

            ctrl.GroupEditButton.Command = ctrl.GroupEditCommand;
        }

        // パネル内のボタン上でのマウスイベント処理
        private void BtnPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            this.IsDragOK = false;
        }

        private void BtnPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            this.IsDragOK = true;
        }

        // StackPanel（タグを含む大きい方）上でのマウスイベント処理
        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering the larger stack panel also sets the flag true, a second path back to
            // draggable besides leaving the button panel.
            this.IsDragOK = true;
        }
    }
}
