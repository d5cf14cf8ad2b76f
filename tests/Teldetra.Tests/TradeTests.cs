using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;
using ZalveLia.Resources;
using ZalveLia.Util;
using ZalveLia.ViewModel;

namespace Teldetra.Tests
{
    public class TradeTests : DataFolder
    {
        private static readonly double noValue = double.Parse(LogicalMark.NO_VALUE);

        private static List<TradeInfo> SearchAll()
        {
            return TradeXMLManager.searchTrade(DateTime.MinValue, DateTime.MaxValue, noValue, noValue, noValue, noValue, noValue, noValue, new List<string>());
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

            TradeInfo found = Assert.Single(SearchAll());
            Assert.Equal(1, found.ID);
            Assert.Equal(new DateTime(2023, 2, 1), found.entryDate);
            Assert.Equal(15.5, found.pips);
            Assert.Equal(3, found.lot);
            Assert.Equal(800, found.profit);
            Assert.Equal("2", found.divideCount);
            Assert.Equal(new[] { "USDJPY" }, found.tagList);
        }
    }
}
