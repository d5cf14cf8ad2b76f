/*
 * Tests for the data files at startup and for numeric search. The settings dialog prepares an
 * empty data folder and stores its settings. An old trade file with no version element is upgraded
 * to version 3. Range bounds are inclusive at both ends, and NO_VALUE means no bound. A missing
 * folder or a broken file raises the program's own exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using ZalveLia.Properties;
using ZalveLia.Util;
using ZalveLia.ViewModel;

namespace Teldetra.Tests
{
    /// <summary>
    /// 起動時のデータファイルと検索
    /// </summary>
    public class StartTests : DataFolder
    {
        [Fact]
        public void SettingsOkPreparesEmptyDataFolderAndKeepsSettings()
        {
            // CloseWindow is set to an empty action so that OK can run without a real window.
            var vm = new SettingWindowVM { CloseWindow = () => { } };
            vm.SaveDirectory = dataPath;
            vm.ImgViewAppPath = "/usr/bin/viewer";
            vm.SortOrderStart = SortOrderStart.DateDesc;
            vm.ResentSearchOnStart = true;
            // OK on the empty folder is expected to create tmp and a tag file with nine groups,
            // group0 to group8. It also creates a version 3 trade file with no trades and stores
            // the path, viewer, sort order and notStartShowResent in Settings.
            vm.OKCommand.Execute(null);

            Assert.True(Directory.Exists(dataPath + "/tmp"));
            Assert.Equal(9, XDocument.Load(dataPath + "/taglists.xml").Root.Elements().Count());
            Assert.Equal("group8", tagXMLManager.getGroupList()[8]);
            Assert.Equal("3", XDocument.Load(dataPath + "/tradelists_divide.xml").Root.Element("ver").Value);
            Assert.Empty(SearchAll());
            Assert.Equal(dataPath, Settings.Default.dataPath);
            Assert.Equal("/usr/bin/viewer", Settings.Default.imgViewPath);
            Assert.Equal((int)SortOrderStart.DateDesc, Settings.Default.DefaultSortOrder);
            Assert.True(Settings.Default.notStartShowResent);
        }

        [Fact]
        public void OldTradeFileIsUpgradedAndSearchable()
        {
            // The old file holds two trades without a version element: a plain one with one tag,
            // and a divided one with two filled entries followed by two more.
            new XDocument(new XElement("tradelist",
                new XElement("trade",
                    new XElement("id", 1), new XElement("date", new DateTime(2022, 5, 10)),
                    new XElement("pips", 12.5), new XElement("lot", 2), new XElement("profit", 2500),
                    new XElement("divideFlg", "false"), new XElement("comment", "旧形式"),
                    new XElement("taglist", new XElement("tag", "EURJPY"))),
                new XElement("trade",
                    new XElement("id", 2), new XElement("date", new DateTime(2022, 6, 1)),
                    new XElement("pips", 15), new XElement("lot", 3), new XElement("profit", 1500),
                    new XElement("divideFlg", "true"), new XElement("comment", "分割"), new XElement("taglist"),
                    new XElement("divTradeList",
                        OldEntry(0, new DateTime(2022, 6, 1), 10, 1, 1000), OldEntry(1, new DateTime(2022, 6, 2), 5, 2, 500),
                        OldEntry(2, new DateTime(2022, 6, 1), -10, -10, -10), OldEntry(3, new DateTime(2022, 6, 1), -10, -10, -10))))).Save(dataPath + "/tradelists_divide.xml");

            Start();

            Assert.Equal("3", XDocument.Load(dataPath + "/tradelists_divide.xml").Root.Element("ver").Value);
            List<TradeInfo> trades = SearchAll();
            // After the upgrade both trades are found in ID order, and tradeMaxCount is 3, one
            // past the highest ID of 2.
            Assert.Equal(2, trades.Count);
            TradeInfo trade = trades[0];
            Assert.Equal(new DateTime(2022, 5, 10), trade.entryDate);
            Assert.Equal(12.5, trade.pips);
            Assert.Equal(2, trade.lot);
            Assert.Equal(2500, trade.profit);
            Assert.Equal("旧形式", trade.comment);
            Assert.Equal(new[] { "EURJPY" }, trade.tagList);
            Assert.Equal(3, TradeXMLManager.tradeMaxCount());

            // 空の区画は新しい空の区画に置き換わる
            TradeInfo divided = trades[1];
            // divideCount is 2 because two entries hold values, and pips 15 matches 10 + 5. The
            // last divTradeList in the file then holds four entries with IDs 0 to 3.
            Assert.Equal("2", divided.divideCount);
            Assert.Equal(15, divided.pips);
            Assert.Equal(new[] { "0", "1", "2", "3" }, XDocument.Load(dataPath + "/tradelists_divide.xml").Descendants("divTradeList").Last().Elements().Select(d => d.Element("id").Value));
        }

        private static XElement OldEntry(int id, DateTime date, double pips, double lot, double profit)
        {
            return new XElement("divTrade", new XElement("id", id), new XElement("date", date), new XElement("pips", pips), new XElement("lot", lot), new XElement("profit", profit));
        }

        [Fact]
        public void SearchRangesHoldAtBothEndsAndNoValueIsNoBound()
        {
            Start();
            AddTrade(new DateTime(2023, 1, 10), 10, 1, 1000);
            AddTrade(new DateTime(2023, 1, 20), 20, 2, 2000);
            AddTrade(new DateTime(2023, 1, 30), 30, 3, 3000);
            var all = new List<string>();
            DateTime min = DateTime.MinValue, max = DateTime.MaxValue;

            // Every bound is inclusive. Dates from the first to the second trade keep trades 1 and
            // 2, and pips 10 to 20 keeps 1 and 2. A lone pips lower bound of 20 keeps 2 and 3.
            // Profit 3000 to 3000 keeps only 3, and 1001 to 1999 lies between stored profits and
            // finds none.
            Assert.Equal(new[] { 1, 2, 3 }, SearchIds(min, max, noValue, noValue, noValue, noValue, noValue, noValue, all));
            Assert.Equal(new[] { 1, 2 }, SearchIds(new DateTime(2023, 1, 10), new DateTime(2023, 1, 20), noValue, noValue, noValue, noValue, noValue, noValue, all));
            Assert.Equal(new[] { 1, 2 }, SearchIds(min, max, 10, 20, noValue, noValue, noValue, noValue, all));
            Assert.Equal(new[] { 2, 3 }, SearchIds(min, max, 20, noValue, noValue, noValue, noValue, noValue, all));
            Assert.Equal(new[] { 1, 2 }, SearchIds(min, max, noValue, 20, noValue, noValue, noValue, noValue, all));
            Assert.Equal(new[] { 2, 3 }, SearchIds(min, max, noValue, noValue, 2, 3, noValue, noValue, all));
            Assert.Equal(new[] { 1 }, SearchIds(min, max, noValue, noValue, noValue, 1, noValue, noValue, all));
            Assert.Equal(new[] { 3 }, SearchIds(min, max, noValue, noValue, noValue, noValue, 3000, 3000, all));
            Assert.Empty(SearchIds(min, max, noValue, noValue, noValue, noValue, 1001, 1999, all));
        }

        [Fact]
        public void MissingFolderAndBrokenFileGiveTradeExceptions()
        {
            // A folder that does not exist gives TradeFileException, while a file that is not
            // valid XML gives TradeXMLException.
            Settings.Default.dataPath = dataPath + "/missing";
            Assert.Throws<TradeFileException>(() => TradeXMLManager.tradeAllCount());

            Settings.Default.dataPath = dataPath;
            // An unclosed root element makes the file unreadable as XML.
            File.WriteAllText(dataPath + "/tradelists_divide.xml", "<root><tradelist>");
            Assert.Throws<TradeXMLException>(() => SearchAll());
        }
    }
}
