/*
 * Base class for the tests. Each instance makes a unique folder under the system temp path and
 * points Settings.Default.dataPath at it. Dispose, which xUnit calls after each test, deletes the
 * folder with all its contents. Helpers prepare the data files as at startup, and they add or
 * search trades through TradeXMLManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xunit;
using ZalveLia.Properties;
using ZalveLia.Resources;
using ZalveLia.Util;
using ZalveLia.ViewModel;

// テストは静的な状態と Properties.Settings を共有するため、一つずつ実行する
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Teldetra.Tests
{
    /// <summary>
    /// テストごとの一時データフォルダ
    /// </summary>
    public abstract class DataFolder : IDisposable
    {
        /// <summary>
        /// NO_VALUE parsed as a double. The search helpers pass it to leave a bound unset.
        /// </summary>
        protected static readonly double noValue = double.Parse(LogicalMark.NO_VALUE);

        /// <summary>
        /// xUnit makes one instance per test, and each instance draws a new GUID, so no two tests
        /// share a folder.
        /// </summary>
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "teldetra-" + Guid.NewGuid().ToString("N"));

        protected DataFolder()
        {
            Directory.CreateDirectory(dataPath);
            Settings.Default.dataPath = dataPath;
        }

        // 起動時と同じ、データファイルの用意
        protected void Start()
        {
            // Creates tmp first, then runs the tag and trade file checks, then XMLVerUp. The
            // old-file test relies on XMLVerUp to upgrade an existing trade file to version 3.
            Directory.CreateDirectory(dataPath + "/tmp");
            tagXMLManager.checkTradeXMLFile();
            TradeXMLManager.checkTradeXMLFile();
            XMLVerUp.Update();
        }

        // 分割なしのトレードを記録する
        protected static void AddTrade(DateTime date, double pips, double lot, double profit, params string[] tags)
        {
            // The trade gets four score slots with values only in slot 0, so it is stored as not
            // divided. Its ID is tradeMaxCount, which the trade tests show is the next free ID.
            var scores = new ObservableCollection<TradeScore> { new TradeScore(0, date, pips, lot, profit), new TradeScore(1), new TradeScore(2), new TradeScore(3) };
            TradeXMLManager.addTrade(new TradeInfo(TradeXMLManager.tradeMaxCount(), scores, "", tags.ToList()));
        }

        // 条件を指定して検索し、IDを返す
        protected static int[] SearchIds(DateTime from, DateTime to, double pipsFrom, double pipsTo, double lotFrom, double lotTo, double profitFrom, double profitTo, List<string> tags)
        {
            return TradeXMLManager.searchTrade(from, to, pipsFrom, pipsTo, lotFrom, lotTo, profitFrom, profitTo, tags).Select(t => t.ID).ToArray();
        }

        protected static List<TradeInfo> SearchAll()
        {
            // The full date range, NO_VALUE for every bound and an empty tag list together return
            // every stored trade.
            return TradeXMLManager.searchTrade(DateTime.MinValue, DateTime.MaxValue, noValue, noValue, noValue, noValue, noValue, noValue, new List<string>());
        }

        public void Dispose()
        {
            Directory.Delete(dataPath, true);
        }
    }
}
