/*
 * Code-behind for the bookmark dialog. The constructor sets a new BookmarkWindowVM as DataContext
 * before InitializeComponent, so the bindings find it. OK passes the checked condition's index to
 * the view model and closes only when bookmarkOK agrees.
 */
using System;
using System.Windows;
using ZalveLia.UControl;
using ZalveLia.ViewModel;

namespace ZalveLia
{
    /// <summary>
    /// BookmarkWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class BookmarkWindow : Window
    {
        private BookmarkWindowVM vm;

        public BookmarkWindow()
        {
            vm = new BookmarkWindowVM();
            DataContext = vm;
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            BookmarkSearchCondition[] conditions = { Bookmark1, Bookmark2, Bookmark3, Bookmark4 };
            // FindIndex gives 0 to 3 for the first checked control. With none checked it gives -1,
            // which the cast still accepts.
            vm.BookmarkType = (BookmarkType)Array.FindIndex(conditions, c => c.IsChecked);
            if (vm.bookmarkOK())
            {
                Close();
            }
        }
    }
}
