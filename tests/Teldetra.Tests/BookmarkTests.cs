/*
 * Tests for stored bookmark searches, each in its own temporary data folder. A new folder gets
 * four empty bookmarks in bookmarklists.xml, and a saved bookmark is read back by a fresh view
 * model. Applying a bookmark copies its conditions into the shared static search fields of
 * ViewModelBase, but it is refused while an edit flag is set.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using ZalveLia;
using ZalveLia.UControl;
using ZalveLia.ViewModel;

namespace Teldetra.Tests
{
    /// <summary>
    /// お気に入り検索
    /// </summary>
    public class BookmarkTests : DataFolder
    {
        [Fact]
        public void NewFolderGetsFourEmptyBookmarks()
        {
            var vm = new BookmarkWindowVM();

            Assert.Equal(4, XDocument.Load(dataPath + "/bookmarklists.xml").Root.Elements().Count());
            Assert.Equal(4, vm.BookmarkInfoList.Count);
            Assert.All(vm.BookmarkInfoList, b =>
            {
                Assert.Equal(DateType.ANYDAY, b.DateType);
                Assert.Equal("", b.PipsFromStr);
                Assert.Equal("", b.ProfitToStr);
                Assert.Equal(new[] { "" }, b.TagList);
            });
        }

        [Fact]
        public void SavedBookmarkIsReadBackAndEmptyRangesStayEmpty()
        {
            var vm = new BookmarkWindowVM();
            BookmarkInfo b = vm.BookmarkInfoList[1];
            b.DateType = DateType.LASTMONTH;
            b.PipsFromStr = "5";
            b.ProfitToStr = "10000";
            b.TagList = new ObservableCollection<string> { "", "USDJPY" };
            // The test relies on ModeChangeCommand with index 1 to write bookmark 1 to the file;
            // the new view model below then reads it back. Ranges that were never set come back as
            // empty strings, and the leading empty tag stays in TagList.
            vm.ModeChangeCommand.Execute(1);

            BookmarkInfo read = new BookmarkWindowVM().BookmarkInfoList[1];
            Assert.Equal(DateType.LASTMONTH, read.DateType);
            Assert.Equal("5", read.PipsFromStr);
            Assert.Equal("", read.PipsToStr);
            Assert.Equal("", read.LotFromStr);
            Assert.Equal("10000", read.ProfitToStr);
            Assert.Equal(new[] { "", "USDJPY" }, read.TagList);
            // TagEquationStr is trimmed, so only the visible tag text is checked, not its spacing.
            Assert.Equal("USDJPY", read.TagEquationStr.Trim());
        }

        [Fact]
        public void BookmarkOkSetsSearchFieldsAndRefusesWhileEditing()
        {
            // The shared list is reset first because static ViewModelBase state carries over from
            // earlier tests in the same run.
            ViewModelBase.TagEquationPartsInfoList = new ObservableCollection<TagEquationPartsInfo>();
            var vm = new BookmarkWindowVM();
            BookmarkInfo b = vm.BookmarkInfoList[2];
            b.DateType = DateType.THISMONTH;
            b.LotFromStr = "1";
            b.LotToStr = "3";
            b.TagList = new ObservableCollection<string> { "", "USDJPY" };
            vm.BookmarkType = BookmarkType.TYPE3;

            // While the first edit flag is set, bookmarkOK returns false even though bookmark
            // index 2 is chosen.
            vm.IsEditList[0] = true;
            Assert.False(vm.bookmarkOK());

            vm.IsEditList[0] = false;
            Assert.True(vm.bookmarkOK());
            // THISMONTH gives the first and last day of the current month: day 1, and day 1 of the
            // next month minus one day, for example day 30 in a 30-day month. pipsFrom stays empty
            // because it was never set.
            DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            Assert.Equal(first, ViewModelBase.dateFrom);
            Assert.Equal(first.AddMonths(1).AddDays(-1), ViewModelBase.dateTo);
            Assert.Equal("", ViewModelBase.pipsFrom);
            Assert.Equal("1", ViewModelBase.lotFrom);
            Assert.Equal("3", ViewModelBase.lotTo);
            Assert.Equal(new[] { "", "USDJPY" }, ViewModelBase.TagEquationPartsInfoList.Select(p => p.OriginName));
        }
    }
}
