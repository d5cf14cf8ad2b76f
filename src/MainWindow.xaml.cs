/*
 * Starts the application window. It makes sure a data folder is chosen and saved, prepares the
 * temp folder and the tag and trade XML stores, and seeds two sample trades on the first launch.
 * It then binds a MainWindowVM and clears leftover temp files. Settings.Default holds the data
 * path and a launch counter, which the constructor reads and writes. TagStyleConveter colours each
 * tag red, blue or black by looking it up in the tag groups whose indexes MainWindowVM exposes
 * statically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using System.Globalization;
using System.Drawing;
using ZalveLia.Util;
using ZalveLia.ViewModel;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace ZalveLia
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        MainWindowVM mainVM;
        
        /// <summary>
        /// Number of launches recorded before this one; 0 on a first run, because the setting
        /// defaults to 0.
        /// </summary>
        private int appCount
        {
            get { return Properties.Settings.Default.appCount; }
        }

        public MainWindow()
        {
            try
            {

                //起動時にパスの設定が内場合はパスを指定させてそれも記憶
                String strpath = Properties.Settings.Default.dataPath;
                // A missing or empty path opens the folder dialog before any UI is built. The
                // chosen folder is saved, so later launches skip the prompt.
                if (Directory.Exists(strpath) == false || strpath == "")
                {
                    System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                    fbd.Description = "データの保存先フォルダを選択してください。";
                    // Cancelling the dialog ends the process with code -1 rather than running
                    // without a data folder.
                    if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Properties.Settings.Default.dataPath = fbd.SelectedPath;
                        Properties.Settings.Default.Save();
                    }
                    else
                    {
                        // 起動せず落とす
                        Environment.Exit(-1);
                    }
                }

                InitializeComponent();

                // 一時データ保存用ディレクトリがなければ作る
                string tmppath = Properties.Settings.Default.dataPath + "/tmp";
                // The temp folder lives under the data path, so it can only be created once a path
                // has been chosen above.
                if (!Directory.Exists(tmppath))
                {
                    Directory.CreateDirectory(tmppath);
                }

                //タグが記録されたXMLファイルが無い場合に生成
                tagXMLManager.checkTradeXMLFile();
                //トレードが記録されたXMLが無い場合に生成
                TradeXMLManager.checkTradeXMLFile();
                // 古いXMLを更新
                XMLVerUp.Update();

                // 初回起動初期サンプルデータ作成
                if (appCount == 0 && TradeXMLManager.tradeMaxCount() == 1)
                {
                    // Seeding needs both conditions: appCount is 0 and tradeMaxCount() returns 1.
                    // The XML files were created and updated just above, so they exist at this
                    // point.
                    StartInit();
                }
                // The counter is incremented after the first-run check, so that check still sees 0
                // on the first launch. The next launch reads 1 and skips seeding.
                Properties.Settings.Default.appCount = appCount + 1;
                Properties.Settings.Default.Save();

                // ViewModel生成とDataContext設定
                this.mainVM = new MainWindowVM();
                this.DataContext = this.mainVM;

                // searchResult is given the same view model instance as the window.
                searchResult.DataContext = this.mainVM;

                // 起動時の毎回、記録フォルダの中の一時ファイルを削除する
                DirectoryInfo di = new DirectoryInfo(ViewModelBase.tmppath);

                // GetFiles lists only files directly in the folder, so subfolders survive this
                // cleanup, which runs on every launch.
                foreach (FileInfo fi in di.GetFiles())
                {
                    fi.Delete();
                }
            }
            catch (Exception ex)
            {
                // Any startup failure shows the message and the failing method, then exits with
                // -1, so the window never stays half-initialised.
                System.Windows.Forms.MessageBox.Show(ex.Message + " " + ex.TargetSite);
                Environment.Exit(-1);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            mainVM.ClosedWindowCommand.Execute(null);
        }

        /// <summary>
        /// 初回起動時の初期表示をサンプルトレードを表示する
        /// </summary>
        private void StartInit()
        {
            // Tag group 0 gets the currency pairs and group 1 the sample label. Each sample trade
            // below is tagged with one entry from each group.
            var tagCurrency = new List<String>(new String[] {"EURJPY","GBPJPY","USDJPY", "USDCAD"});
            var tagMain = new List<String>(new string[] { "サンプルトレード" });

            tagXMLManager.setTag(0, "通貨ペア", tagCurrency);
            tagXMLManager.setTag(1, "group1", tagMain);

            string explanation1 = "相場環境：D1上昇トレンドだが、188.6のラインで停滞、H4レンジ形成後、下にブレイク。売り目線。\n" +
                "H1戻り売りでエントリー。186.6がレジスタンス。\n" +
                "下位足：M15の三尊形成。\n" +
                "利確：リスクリワード１：２のポイントで半分利確。残りは山谷トレール。\n" +
                "総括：全体的には上昇トレンドなので、無理に伸ばさない戦略で正しかった。" +
                "\n※サンプルデータです。不要なら削除してください。";

            // Each trade gets four scores with indexes 0 to 3. The later entries are built from
            // their index alone.
            ObservableCollection<TradeScore> scoreList1 = new ObservableCollection<TradeScore>()
            {
                new TradeScore(0, DateTime.Parse("2023/02/01"), 19.9, 2, 3980d),
                new TradeScore(1, DateTime.Parse("2023/02/01"), 37.9, 2, 7580d),
                new TradeScore(2),
                new TradeScore(3),
            };

            Bitmap image1 = new Bitmap(Properties.Resources.SampleTrade1_H1);
            // Images are written into the data folder before the trade is added. Their names use
            // the fixed prefixes 1 and 2, not the value returned by tradeMaxCount().
            image1.Save(Properties.Settings.Default.dataPath + "/1_0.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            Bitmap image2 = new Bitmap(Properties.Resources.SampleTrade1_M15);
            image2.Save(Properties.Settings.Default.dataPath + "/1_1.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);

            // サンプルトレード１　成功例

            TradeXMLManager.addTrade(new TradeInfo(TradeXMLManager.tradeMaxCount(), scoreList1, explanation1, new List<String>(new String[] { "GBPJPY", "サンプルトレード" })));

            string explanation2 = "エントリー：ネックライン超えた後サポレジ切り替え、斜めラインブレイクでエントリー。すぐに逆行して損切。\n" +
                "総括：H1だと明らかに天井付近で相場環境が悪い（押しが浅いので押し目買いとは呼べない？)。" +
                "※サンプルデータです。不要なら削除してください。";


            // tradeMaxCount() is read again for this trade, so it sees the store after the first
            // addTrade call.
            ObservableCollection<TradeScore> scoreList2 = new ObservableCollection<TradeScore>()
            {
                new TradeScore(0, DateTime.Parse("2023/02/14"), -14, 1, -1400d),
                new TradeScore(1),
                new TradeScore(2),
                new TradeScore(3),
            };

            Bitmap image3 = new Bitmap(Properties.Resources.SampleTrade2);
            image3.Save(Properties.Settings.Default.dataPath + "/2_0.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            Bitmap image4 = new Bitmap(Properties.Resources.SampleTrade2_M15);
            image4.Save(Properties.Settings.Default.dataPath + "/2_1.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            Bitmap image5 = new Bitmap(Properties.Resources.SampleTrade2_H1);
            image5.Save(Properties.Settings.Default.dataPath + "/2_2.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);

            // サンプルトレード２　失敗例

            TradeXMLManager.addTrade(new TradeInfo(TradeXMLManager.tradeMaxCount(), scoreList2, explanation2, new List<String>(new String[] { "USDJPY", "サンプルトレード" })));
        }
    }

    /// <summary>
    /// One-way converter from a tag string to the brush used to draw it.
    /// </summary>
    public class TagStyleConveter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting a brush back to a tag is not supported.
            throw new NotSupportedException();
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            String tag = (String)value;

            // A selected index of 0 means no highlighted group and yields a list holding only an
            // empty string. Any other index n reads tag group n-1, so a selection of 2 reads group
            // 1.
            List<string> redTags = MainWindowVM.SelectedStrongTagIndexRed != 0 ? tagXMLManager.getTag(MainWindowVM.SelectedStrongTagIndexRed - 1) : new List<string>() { "" };
            List<string> blueTags = MainWindowVM.SelectedStrongTagIndexBlue != 0 ? tagXMLManager.getTag(MainWindowVM.SelectedStrongTagIndexBlue - 1) : new List<string>() { "" };

            // タグごとに色分け
            if (redTags.Contains(tag))
            {
                // Red is tested first, so a tag present in both highlighted groups is drawn red.
                return new SolidColorBrush(System.Windows.Media.Colors.Red);
            }
            else if (blueTags.Contains(tag))
            {
                return new SolidColorBrush(System.Windows.Media.Colors.Blue);
            }

            // Tags found in neither group are drawn black.
            return new SolidColorBrush(System.Windows.Media.Colors.Black);
        }
    }
}
