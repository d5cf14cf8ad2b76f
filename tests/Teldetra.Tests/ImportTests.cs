/*
 * Tests for importing CSV rows. Single-unit rows move between the CSV list and the import list,
 * and checked rows can be combined into one divided trade. ContainTrade matches a stored entry on
 * its date, values and tag. The view model is built directly from ImportTradeInfo rows without
 * reading a file. The tests then check the IsChecked and IsEnabled flags, RecordCount and the
 * summary of the working list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;
using ZalveLia.Util;
using ZalveLia.ViewModel;

namespace Teldetra.Tests
{
    /// <summary>
    /// CSVからのインポート
    /// </summary>
    public class ImportTests : DataFolder
    {
        // DoImport が CSV の行から作るのと同じ一覧
        private static ImportFromCsvVM ImportWith(params ImportTradeInfo[] rows)
        {
            return new ImportFromCsvVM { CsvTradeInfoList = new ObservableCollection<ImportTradeInfo>(rows) };
        }

        [Fact]
        public void SingleUnitTradesMoveToImportListAndBack()
        {
            Start();
            var rows = new[]
            {
                new ImportTradeInfo(0, new DateTime(2023, 4, 1), 10, 1, 1000, 1, "USDJPY"),
                new ImportTradeInfo(1, new DateTime(2023, 4, 2), 5, 1, 500, 1, "USDJPY"),
                new ImportTradeInfo(2, new DateTime(2023, 4, 3), -3, 1, -300, 1, "EURJPY"),
            };
            ImportFromCsvVM vm = ImportWith(rows);
            rows[0].IsChecked = true;
            rows[2].IsChecked = true;

            // Checked rows 0 and 2 move to the import list and are disabled in the CSV list, while
            // row 1 stays enabled. RecordCount is 2 and ResidualCount 28; the two add up to 30
            // here.
            vm.SelectSingleUnitTradeCommand.Execute(null);
            Assert.Equal(new[] { false, true, false }, rows.Select(r => r.IsEnabled));
            Assert.Equal(new[] { 0, 2 }, vm.ImportTradeInfoList.Select(t => t.ID));
            Assert.Equal(2, vm.RecordCount);
            Assert.Equal(28, vm.ResidualCount);

            vm.ImportTradeInfoList[0].IsChecked = true;
            // Excluding the checked import row removes it, re-enables its CSV row and lowers
            // RecordCount to 1.
            vm.ExcludeSingleUnitTradeCommand.Execute(null);
            Assert.Equal(new[] { 2 }, vm.ImportTradeInfoList.Select(t => t.ID));
            Assert.True(rows[0].IsEnabled);
            Assert.Equal(1, vm.RecordCount);

            // Reset empties the import list and leaves every CSV row enabled and unchecked.
            vm.ResetCommand.Execute(null);
            Assert.Empty(vm.ImportTradeInfoList);
            Assert.All(rows, r => Assert.True(r.IsEnabled && !r.IsChecked));
            Assert.Equal(0, vm.RecordCount);
        }

        [Fact]
        public void DividedRowsBecomeOneTradeWithEarliestDateAndSums()
        {
            Start();
            var rows = new[]
            {
                new ImportTradeInfo(0, new DateTime(2023, 4, 3), 10, 1, 1000, 1, "USDJPY"),
                new ImportTradeInfo(1, new DateTime(2023, 4, 1), -5, 2, -1000, 1, "USDJPY"),
                new ImportTradeInfo(2, new DateTime(2023, 4, 2), 7, 1, 700, 1, "USDJPY"),
                new ImportTradeInfo(3, new DateTime(2023, 4, 5), 4, 1, 400, 1, "EURJPY"),
                new ImportTradeInfo(4, new DateTime(2023, 4, 4), 2, 1, 200, 1, "EURJPY"),
            };
            ImportFromCsvVM vm = ImportWith(rows);
            rows[0].IsChecked = true;
            rows[1].IsChecked = true;

            // Rows 0 and 1 enter the working list ImportTradeScoreTmp as two valid entries and are
            // disabled in the CSV list.
            vm.SelectDivideTradeCommand.Execute(null);
            Assert.Equal(2, vm.ImportTradeScoreTmp.Count(s => s.isValidTrade));
            Assert.False(rows[1].IsEnabled);

            // The combined trade takes the earliest date and the sums: pips 10 + (-5) = 5, lot 1 +
            // 2 = 3, profit 1000 + (-1000) = 0. No valid entries remain in the working list
            // afterwards.
            vm.SelectDivideImportCommand.Execute(null);
            ImportTradeInfo trade = Assert.Single(vm.ImportTradeInfoList);
            Assert.True(trade.IsDivide);
            Assert.Equal(2, trade.DivideCount);
            Assert.Equal(new DateTime(2023, 4, 1), trade.DateFrom);
            Assert.Equal(5, trade.Pips);
            Assert.Equal(3, trade.Lot);
            Assert.Equal(0, trade.Profit);
            Assert.Equal(new[] { 0, 1 }, trade.TradeScoreList.Select(s => s.ID).OrderBy(i => i));
            Assert.Equal(1, vm.RecordCount);
            Assert.DoesNotContain(vm.ImportTradeScoreTmp, s => s.isValidTrade);

            // 作業用の一覧に残したトレードだけが、次の分割トレードの集計になる
            rows[2].IsChecked = rows[3].IsChecked = rows[4].IsChecked = true;
            vm.SelectDivideTradeCommand.Execute(null);
            vm.ImportTradeScoreTmp.Single(s => s.ID == 4).IsChecked = false;
            // Row 4 is unchecked, so rows 2 and 3 become the second import entry and row 4 stays
            // in the working list. The summary then shows only row 4: its date, 2 pips and EURJPY.
            vm.SelectDivideImportCommand.Execute(null);
            Assert.Equal(2, vm.ImportTradeInfoList.Count);
            Assert.Equal(new DateTime(2023, 4, 4), vm.TradeScoreSummary.DateFrom);
            Assert.Equal(2, vm.TradeScoreSummary.Pips);
            Assert.Equal("EURJPY", vm.TradeScoreSummary.Pair);
        }

        [Fact]
        public void ContainTradeFindsRecordedEntryOnly()
        {
            Start();
            // A divided trade with two filled entries and two empty slots is stored first.
            var scores = new ObservableCollection<TradeScore>
            {
                new TradeScore(0, new DateTime(2023, 4, 1), -5, 2, -1000),
                new TradeScore(1, new DateTime(2023, 4, 3), 10, 1, 1000),
                new TradeScore(2),
                new TradeScore(3),
            };
            TradeXMLManager.addTrade(new TradeInfo(TradeXMLManager.tradeMaxCount(), scores, "", new List<string> { "USDJPY" }));

            // A stored trade matches on any one of its entries. Entry 0's date and values with the
            // trade's tag match. The same values with another tag, a profit off by one or another
            // date do not match. With no tag argument, entry 1 matches too.
            Assert.True(TradeXMLManager.ContainTrade(new DateTime(2023, 4, 1), -5, 2, -1000, "USDJPY"));
            Assert.False(TradeXMLManager.ContainTrade(new DateTime(2023, 4, 1), -5, 2, -1000, "EURJPY"));
            Assert.True(TradeXMLManager.ContainTrade(new DateTime(2023, 4, 3), 10, 1, 1000));
            Assert.False(TradeXMLManager.ContainTrade(new DateTime(2023, 4, 1), -5, 2, -999));
            Assert.False(TradeXMLManager.ContainTrade(new DateTime(2023, 4, 2), -5, 2, -1000));
        }
    }
}
