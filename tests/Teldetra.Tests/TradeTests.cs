/*
 * Tests for TradeInfo and TradeScore arithmetic and for storing trades. Typed entry fields update
 * a trade's earliest date and totals, and lowering divideCount empties the later slots. A divided
 * trade goes through add, search, editing a copy, update and delete in the trade file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using ZalveLia.Util;
using ZalveLia.ViewModel;

namespace Teldetra.Tests
{
    /// <summary>
    /// トレードの記録・閲覧・編集・削除
    /// </summary>
    public class TradeTests : DataFolder
    {
        [Fact]
        public void TypedEntriesSetTradeSumsAndBadNumbersAreErrors()
        {
            var trade = new TradeInfo();
            trade.divideCount = "2";
            // With divideCount 2, the first two score slots count toward the trade.
            TradeScore first = trade.tradeScores[0], second = trade.tradeScores[1];
            Assert.Equal(1, second.ID);
            first.divEntryDateEdit = new DateTime(2023, 3, 5);
            first.divPipsEdit = "10";
            first.divLotEdit = "1.5";
            first.divProfitEdit = "1500";
            second.divEntryDateEdit = new DateTime(2023, 3, 2);
            second.divPipsEdit = "-4";
            second.divLotEdit = "1";
            second.divProfitEdit = "-400";

            // The trade takes the earliest entry date and the sums: pips 10 + (-4) = 6, lot 1.5 +
            // 1 = 2.5, profit 1500 - 400 = 1100.
            Assert.Equal(new DateTime(2023, 3, 2), trade.entryDate);
            Assert.Equal(6, trade.pips);
            Assert.Equal(2.5, trade.lot);
            Assert.Equal(1100, trade.profit);
            Assert.Equal("1100", trade.profitStr);
            Assert.True(trade.isAllNoErr);

            // Unreadable pips text sets the error state and drops that entry from the pips sum,
            // leaving 10. The entry's pips are shown as "-".
            second.divPipsEdit = "abc";
            Assert.False(trade.isAllNoErr);
            Assert.Equal(10, trade.pips);
            Assert.Equal("-", second.divPipsStr);

            // 検索と同じく、空の区画を読み込んでも日付は空のまま
            Assert.Equal(DateTime.MinValue, new TradeScore(3, DateTime.MinValue, noValue, noValue, noValue).divEntryDate);
        }

        [Fact]
        public void ChangingDivideCountKeepsFirstEntriesAndEmptiesTheRest()
        {
            var scores = new ObservableCollection<TradeScore>
            {
                new TradeScore(0, new DateTime(2023, 3, 1), 1, 1, 100),
                new TradeScore(1, new DateTime(2023, 3, 2), 2, 1, 200),
                new TradeScore(2, new DateTime(2023, 3, 3), 4, 1, 400),
                new TradeScore(3),
            };
            var trade = new TradeInfo(1, scores, "", new List<string>());
            // Three filled slots give a divideCount of "3".
            Assert.Equal("3", trade.divideCount);

            // Lowering to 2 keeps slots 0 and 1 and resets slot 2 to NO_VALUE and invalid, so the
            // totals become 1 + 2 = 3 pips and 300 profit. At 1 the trade is no longer divided,
            // and pips is 1.
            trade.divideCount = "2";

            Assert.Equal(2, trade.tradeScores[1].divPips);
            Assert.Equal(new DateTime(2023, 3, 2), trade.tradeScores[1].divEntryDate);
            Assert.False(trade.tradeScores[2].isValid);
            Assert.Equal(noValue, trade.tradeScores[2].divPips);
            Assert.Equal(3, trade.pips);
            Assert.Equal(300, trade.profit);
            Assert.True(trade.divideFlg);

            trade.divideCount = "1";
            Assert.False(trade.divideFlg);
            Assert.Equal(1, trade.pips);
        }

        [Fact]
        public void DividedTradeIsAddedUpdatedAndDeleted()
        {
            Start();
            var scores = new ObservableCollection<TradeScore>
            {
                new TradeScore(0, new DateTime(2023, 2, 3), 10, 1, 1000),
                new TradeScore(1, new DateTime(2023, 2, 1), 5.5, 2, -200),
                new TradeScore(2),
                new TradeScore(3),
            };
            TradeXMLManager.addTrade(new TradeInfo(TradeXMLManager.tradeMaxCount(), scores, "メモ", new List<string> { "USDJPY" }));
            // Two filled entries make the stored divideFlg true.
            Assert.Equal("true", XDocument.Load(dataPath + "/tradelists_divide.xml").Descendants("divideFlg").Single().Value);

            TradeInfo found = Assert.Single(SearchAll());
            Assert.Equal(1, found.ID);
            // The search gives the earliest date and the sums: 10 + 5.5 = 15.5 pips, 3 lots and
            // 1000 - 200 = 800 profit. tradeMaxCount of 2 is the next ID, and tradeAllCount counts
            // one trade.
            Assert.Equal(new DateTime(2023, 2, 1), found.entryDate);
            Assert.Equal(15.5, found.pips);
            Assert.Equal(3, found.lot);
            Assert.Equal(800, found.profit);
            Assert.Equal("2", found.divideCount);
            Assert.Equal(new[] { "USDJPY" }, found.tagList);
            Assert.Equal(2, TradeXMLManager.tradeMaxCount());
            Assert.Equal(1, TradeXMLManager.tradeAllCount());

            // 閲覧から編集して保存（TradeWindowVM と同じく複製を編集する）
            var edit = new TradeInfo(found);
            edit.tagList.Add("勝ち");
            Assert.Equal(new[] { "USDJPY" }, found.tagList);
            edit.tradeScores[1].divProfitEdit = "300";
            edit.comment = "変更";
            edit.tagList = new ObservableCollection<string> { "EURJPY", "勝ち" };
            // With the second entry's profit now 300, the update gives 1000 + 300 = 1300 profit
            // and keeps pips at 15.5. The comment and tags are replaced.
            TradeXMLManager.updateTrade(found.ID, edit);

            TradeInfo updated = Assert.Single(SearchAll());
            Assert.Equal(1300, updated.profit);
            Assert.Equal(15.5, updated.pips);
            Assert.Equal("変更", updated.comment);
            Assert.Equal(new[] { "EURJPY", "勝ち" }, updated.tagList);

            AddTrade(new DateTime(2023, 2, 10), 3, 1, 300);
            // Deleting trade 1 leaves only trade 2. tradeMaxCount stays 3, so ID 1 is not reused
            // for the next trade.
            TradeXMLManager.deleteTrade(1);

            Assert.Equal(new[] { 2 }, SearchAll().Select(t => t.ID));
            Assert.Equal(1, TradeXMLManager.tradeAllCount());
            Assert.Equal(3, TradeXMLManager.tradeMaxCount());
        }
    }
}
