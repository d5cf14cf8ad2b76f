using System;
using System.IO;
using Xunit;
using ZalveLia.Properties;
using ZalveLia.Util;

// テストは静的な状態と Properties.Settings を共有するため、一つずつ実行する
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Teldetra.Tests
{
    /// <summary>
    /// テストごとの一時データフォルダ
    /// </summary>
    public abstract class DataFolder : IDisposable
    {
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "teldetra-" + Guid.NewGuid().ToString("N"));

        protected DataFolder()
        {
            Directory.CreateDirectory(dataPath);
            Settings.Default.dataPath = dataPath;
        }

        // 起動時と同じ、データファイルの用意
        protected void Start()
        {
            Directory.CreateDirectory(dataPath + "/tmp");
            tagXMLManager.checkTradeXMLFile();
            TradeXMLManager.checkTradeXMLFile();
            XMLVerUp.Update();
        }

        public void Dispose()
        {
            Directory.Delete(dataPath, true);
        }
    }
}
