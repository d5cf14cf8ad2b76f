/*
 * Builds the list of trades to save from a broker history CSV file and, on confirmation, writes
 * them to the trade store as new trades. DoImport parses the file into CsvTradeInfoList. From
 * there, rows either become single-trade entries in ImportTradeInfoList, or go through a four-slot
 * work area (ImportTradeScoreTmp) and are merged into one divided entry via TradeScoreSummary.
 * Each move disables the source CSV row, and each undo or Reset matches rows by ID to enable them
 * again. RecordCount tracks how many entries are pending, and against the license limit it gives
 * ResidualCount, which CreateTrade checks before it writes anything.
 */
using ZalveLia.Command;
using ZalveLia.Resources;
using ZalveLia.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ZalveLia.ViewModel
{
    class ImportFromCsvVM : ViewModelBaseBase
    {
        /// <summary>
        /// 閉じるイベント
        /// </summary>
        public Action CloseWindow { get; set; }

        #region Public変数
        /// <summary>
        /// リスト
        /// </summary>
        public ObservableCollection<ImportTradeInfo> CsvTradeInfoList
        {
            // Holds the rows parsed from the chosen CSV file. A row with IsEnabled false is either
            // already in the trade store or has been moved into the import list or the work area,
            // and the undo methods find rows here by ID.
            get { return _csvTradeInfoList; }
            set
            {
                _csvTradeInfoList = value;
                OnPropertyChanged("CsvTradeInfoList");
            }
        }
        private ObservableCollection<ImportTradeInfo> _csvTradeInfoList;

        /// <summary>
        /// インポート元リスト
        /// </summary>
        public ObservableCollection<ImportTradeInfo> ImportTradeInfoList
        {
            // Holds the entries CreateTrade will save: copies of single rows (DivideCount 1) and
            // divided entries whose TradeScoreList holds their parts. Methods rebuild it sorted by
            // ID and assign it back through this setter, so the view is notified.
            get { return _importTradeInfoList; }
            set
            {
                _importTradeInfoList = value;
                OnPropertyChanged("ImportTradeInfoList");
            }
        }
        private ObservableCollection<ImportTradeInfo> _importTradeInfoList;

        /// <summary>
        /// リストの４トレードスコア
        /// </summary>
        public ObservableCollection<ImportTradeScore> ImportTradeScoreTmp
        {
            // Work area for building a divided trade. Every method that rebuilds it pads it with
            // blank ImportTradeScore entries up to four, so the view shows a fixed four slots.
            get { return importTradeScoreTmp; }
            set
            {
                importTradeScoreTmp = value;
                OnPropertyChanged("ImportTradeScoreTmp");
            }
        }
        private ObservableCollection<ImportTradeScore> importTradeScoreTmp;

        /// <summary>
        /// 分割作業トレード
        /// </summary>
        public ImportTradeInfo TradeScoreSummary
        {
            // Aggregate of the valid work-area entries, recomputed by SetSummary after each change
            // to the work area; SelectDivideImport copies it into the new divided entry.
            get { return _tradeScoreSummary; }
            set
            {
                _tradeScoreSummary = value;
                OnPropertyChanged("TradeScoreSummary");
            }
        }
        private ImportTradeInfo _tradeScoreSummary;       

        /// <summary>
        /// ライセンスモード
        /// </summary>
        public LicenseMode LicenseMode
        {
            get { return _licenseMode; }
            set
            {
                _licenseMode = value;
                NotifyStaticPropertyChanged("LicenseMode");
                // Sets both the mode and the display text. Only the normal and no-license texts
                // show the count already stored, read from TradeXMLManager when the mode is set.
                if(value == LicenseMode.infinite)
                {
                    LicenseName = "無制限ライセンス適用済 記録制限なし";
                }
                else if(value == LicenseMode.normal)
                {
                    // Format and concatenation together give a text with the limit of 300 followed
                    // by the stored count, for example 120 when tradeAllCount returns 120.
                    LicenseName = String.Format("通常ライセンス適用済 上限数：300 " + "記録済：{0}", TradeXMLManager.tradeAllCount());
                }
                else
                {
                    LicenseName = String.Format("ライセンス未適用　上限数：30 " + "記録済：{0}", TradeXMLManager.tradeAllCount());
                }
            }
        }
        private LicenseMode _licenseMode;

        /// <summary>
        /// ライセンス名
        /// </summary>
        public string LicenseName
        {
            get { return _licenseName; }
            set
            {
                _licenseName = value;
                OnPropertyChanged("LicenseName");
            }
        }
        private string _licenseName;

        /// <summary>
        /// 記録数
        /// </summary>
        public int RecordCount
        {
            get { return _recordCount; }
            set
            {
                _recordCount = value;
                // The remaining-count string is set before the notification below, and only the
                // normal and no-license modes recompute ResidualCount; under the infinite mode it
                // keeps its last value.
                RecordCountStr = value.ToString() + "件";
                if (LicenseMode.Equals(LicenseMode.normal))
                {
                    // Example: with 250 trades stored and 3 pending, 300 - 3 - 250 gives 47; a
                    // negative result makes CreateTrade refuse to save.
                    ResidualCount = 300 - value - TradeXMLManager.tradeAllCount();
                }
                else if (LicenseMode.Equals(LicenseMode.nolicense))
                {
                    ResidualCount = 30 - value - TradeXMLManager.tradeAllCount();
                }
                OnPropertyChanged("RecordCount");
            }
        }
        private int _recordCount;

        /// <summary>
        /// 未記録分
        /// </summary>
        public int ResidualCount
        {
            get { return _residualCount; }
            set
            {
                _residualCount = value;
                // Under the infinite mode the value is stored, but neither the text nor the change
                // notification is updated.
                if (!LicenseMode.Equals(LicenseMode.infinite))
                {
                    ResidualCountStr = " 上限まで：" + value.ToString() + "件";
                    OnPropertyChanged("ResidualCount");
                }
            }
        }
        private int _residualCount;

        /// <summary>
        /// 未記録分文字列
        /// </summary>
        public string ResidualCountStr
        {
            get { return _residualCountStr; }
            set
            {
                _residualCountStr = value;               
                OnPropertyChanged("ResidualCountStr");
            }
        }
        private string _residualCountStr;

        /// <summary>
        /// 記録予定分文字列
        /// </summary>
        public string RecordCountStr
        {
            get { return _recordCountStr; }
            set
            {
                _recordCountStr = value;                
                OnPropertyChanged("RecordCountStr");
            }
        }
        private string _recordCountStr;

        #region ビューから呼び出されるコマンド
        /// <summary>
        /// インポートボタン
        /// </summary>
        public DelegateCommand TradeImportCommand
        {
            get;
            set;
        }

        /// <summary>
        /// トレードを作成してクローズ
        /// </summary>
        public DelegateCommand<CancelEventArgs> CreateTradeCommand
        {
            get;
            set;
        }

        /// <summary>
        /// トレード選択・表示トレードに移行
        /// </summary>
        public DelegateCommand SelectSingleUnitTradeCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 取り消しトレード
        /// </summary>
        public DelegateCommand ExcludeSingleUnitTradeCommand
        {
            get;
            set;
        }

        /// <summary>
        /// トレード選択・分割トレードに移行
        /// </summary>
        public DelegateCommand SelectDivideTradeCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 取り消し分割トレード
        /// </summary>
        public DelegateCommand ExcludeDivideTradeCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 分割作業データをインポート
        /// </summary>
        public DelegateCommand SelectDivideImportCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 分割作業データをリストから削除
        /// </summary>
        public DelegateCommand ExcludeDivideImportCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 記録リセットボタン
        /// </summary>
        public DelegateCommand ResetCommand
        {
            get;
            set;
        }
        #endregion

        #endregion

        #region Index0 AddTradeButton
        /// <summary>
        /// ファイルをインポートして一覧を作成
        /// </summary>
        public void DoImport()
        {
            // RestoreDirectory puts the working directory back after the dialog closes, and
            // FilterIndex 1 selects the first filter entry.
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.RestoreDirectory = true;
            //ダイアログのタイトルを指定します。
            dlg.Title = "ファイルを開く";
            dlg.FileName = "filename.csv";
            dlg.FilterIndex = 1;
            //ダイアログを表示します。
            //OKボタンがクリックされたとき、選択されたファイルを読み取り専用で開きます。
            if (dlg.ShowDialog() == DialogResult.OK)
            {           
                try
                {
                    string csvpath = dlg.FileName;
                    // Only a path ending in this exact file name is read. With any other file the
                    // dialog closes without a message, and the current list stays as it was.
                    if(csvpath.EndsWith("TeldetraHistory.csv") == true)
                    {
                        // The file is decoded as Shift_JIS, and the using block closes the reader
                        // even when a parse step throws.
                        using (System.IO.StreamReader streamReader = new System.IO.StreamReader(csvpath, Encoding.GetEncoding("Shift_JIS")))
                        {
                            // Each import replaces the CSV list, which drops the earlier rows.
                            // ImportTradeInfoList and the work area are not cleared, and the undo
                            // methods look up their IDs in this new list.
                            CsvTradeInfoList = new ObservableCollection<ImportTradeInfo>();
                            // IDs grow only for accepted lines, so rows are numbered 0, 1, 2...
                            // without gaps even when lines in between are skipped. All later
                            // matching between lists relies on these IDs.
                            int id = 0;
                            while (streamReader.EndOfStream == false)
                            {
                                DateTime from, to;
                                double points = 0;
                                double lot = 0;
                                double profit = 0;
                                string[] aryData = streamReader.ReadLine().Split(',');
                                // A line is accepted only with exactly seven comma-separated
                                // fields. Column 1 is the pair, columns 2 and 3 must parse as
                                // dates, and columns 4 to 6 are points, lot and profit. Any other
                                // line, such as a header, is skipped without an error.
                                if (aryData.Count() == 7)
                                {
                                    string tradePair = "";
                                    if (DateTime.TryParse(aryData[2], out from) && DateTime.TryParse(aryData[3], out to))
                                    {
                                        if (double.TryParse(aryData[4], out points) && double.TryParse(aryData[5], out lot) && double.TryParse(aryData[6], out profit))
                                        {
                                            // Scans tag groups 0 through 8 and takes column 1 as
                                            // the pair only if some group labelled as the
                                            // currency-pair group lists it. Otherwise the pair
                                            // stays an empty string.
                                            for(int i = 0; i <= 8; i++)
                                            {
                                                List<string> tagListTmp = tagXMLManager.getTag(i);
                                                if (tagXMLManager.getGroup(i) == "通貨ペア")
                                                {
                                                    if (tagListTmp.Contains(aryData[1]))
                                                    {
                                                        tradePair = aryData[1];
                                                        break;
                                                    }
                                                }
                                            }
                                            // from.Date drops the time of day, so the stored date
                                            // and the duplicate check below both work on the
                                            // calendar day only; 1 is the divide count of a single
                                            // trade.
                                            ImportTradeInfo t = new ImportTradeInfo(id, from.Date, points, lot, profit, 1, tradePair);

                                            // A row whose day, points, lot, profit and pair
                                            // already match a stored trade is still listed, but
                                            // disabled so it cannot be selected again.
                                            if (TradeXMLManager.ContainTrade(from.Date, points, lot, profit, tradePair))
                                            {
                                                t.IsEnabled = false;
                                            }
                                            CsvTradeInfoList.Add(t);
                                            id++;
                                        }
                                    }                                    
                                }
                            }
                        }
                    }                    
                }
                catch (TradeXMLException ex)
                {
                    // Each store- or tag-related exception shows its own message; any other
                    // failure shows a generic error. A failure mid-file leaves the rows added
                    // before it in the list.
                    System.Windows.Forms.MessageBox.Show(ex.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (TagFileException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (TagXMLException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (TradeFileException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// トレード選択・表示トレードに移行
        /// </summary>
        public void SelectSingleUnitTrade()
        {            
            try
            {
                // Snapshots the checked rows first, because the loops below clear IsChecked. When
                // no file has been imported yet the list is null, and the resulting exception
                // falls into the generic error message.
                var SelectImportTradeList = new ObservableCollection<ImportTradeInfo>(CsvTradeInfoList.Where(x => x.IsChecked).ToList());

                foreach (ImportTradeInfo cti in CsvTradeInfoList)
                {
                    if (cti.IsChecked)
                    {
                        cti.IsChecked = true;
                        // Disabling the source row keeps it from being picked again, whether for a
                        // single trade or for the work area.
                        cti.IsEnabled = false;
                    }
                }

                foreach (ImportTradeInfo t in SelectImportTradeList)
                {
                    t.IsChecked = false;
                    // A new object is added instead of the CSV row itself, so checking entries in
                    // the import list does not change the CSV list. Each added entry raises
                    // RecordCount by one, and through it ResidualCount.
                    ImportTradeInfo t2 = new ImportTradeInfo(t.ID, t.DateFrom, t.Pips, t.Lot, t.Profit, 1, t.Pair);
                    t2.IsChecked = false;
                    ImportTradeInfoList.Add(t2);
                    RecordCount++;
                }

                // Re-sorting by ID and assigning through the property both orders the list and
                // raises its change notification.
                ImportTradeInfoList = new ObservableCollection<ImportTradeInfo>(ImportTradeInfoList.OrderBy(x => x.ID).ToList());
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Index1 AddDivisionTradeButton
        /// <summary>
        /// 選択トレードを分離して４トレードを作る
        /// </summary>
        public void SelectDivideTrade()
        {
            try
            {
                // Snapshots the checked CSV rows and the work-area slots that already hold a valid
                // trade; blank padding slots are not counted.
                ObservableCollection<ImportTradeInfo> SelectImportTradeList = new ObservableCollection<ImportTradeInfo>(CsvTradeInfoList.Where(x => x.IsChecked).ToList());
                //リスト４トレードのうち、存在するトレードの一覧を作る
                ObservableCollection<ImportTradeScore> TradeScoreInfoList = new ObservableCollection<ImportTradeScore>(ImportTradeScoreTmp.Where(x => x.isValidTrade));

                // A divided trade holds at most four parts. For example, with two slots filled,
                // selecting three more gives 5 and only the warning is shown, with nothing
                // changed.
                if (SelectImportTradeList.Count + TradeScoreInfoList.Count <= 4)
                {
                    foreach (ImportTradeInfo cti in CsvTradeInfoList)
                    {
                        if (cti.IsChecked)
                        {
                            cti.IsChecked = true;
                            cti.IsEnabled = false;
                        }
                    }

                    foreach (ImportTradeInfo p in SelectImportTradeList)
                    {
                        p.IsChecked = false;
                        // New work-area entries start checked, so a later SelectDivideImport takes
                        // them without the user ticking them again.
                        ImportTradeScore t = new ImportTradeScore(p.ID, p.DateFrom, p.Pips, p.Lot, p.Profit, p.Pair);
                        t.IsChecked = true;
                        TradeScoreInfoList.Add(t);
                    }

                    //リストの最小IDを取得
                    //リストの最小日付を取得
                    //リストの通貨ペアを取得
                    //リストの累計を取得
                    SetSummary(TradeScoreInfoList);
                    //リストの数が4に達するまで空のリストをつくる
                    while (TradeScoreInfoList.Count < 4)
                    {
                        ImportTradeScore t = new ImportTradeScore();
                        TradeScoreInfoList.Add(t);
                    }

                    // The summary is taken before padding, from the kept valid slots plus the new
                    // ones. The list is then padded to four, sorted by ID and assigned to the
                    // property.
                    ImportTradeScoreTmp = new ObservableCollection<ImportTradeScore>(TradeScoreInfoList.OrderBy(x => x.ID).ToList());
                    OnPropertyChanged("ImportTradeScoreTmp");

                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("分割トレードとしての記録可能数は４つまでです。", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Index0 ExcludeTradeButton
        /// <summary>
        /// インポート対象から除外
        /// </summary>
        public void ExcludeSingleUnitTrade()
        {
            try
            {
                // Splits the import list into checked entries to undo and unchecked entries to
                // keep. The kept part becomes the new list at once.
                ObservableCollection<ImportTradeInfo> SelectImportTradeList = new ObservableCollection<ImportTradeInfo>(ImportTradeInfoList.Where(x => x.IsChecked).ToList());
                ImportTradeInfoList = new ObservableCollection<ImportTradeInfo>(ImportTradeInfoList.Where(x => !x.IsChecked).ToList());
                foreach(ImportTradeInfo cti in SelectImportTradeList)
                {
                    // A divided entry came from several CSV rows, so each part is looked up by ID
                    // in its TradeScoreList; a single entry is looked up by its own ID. Either way
                    // the source rows become selectable again.
                    if(cti.DivideCount > 1)
                    {
                        foreach(ImportTradeScore tscore in cti.TradeScoreList)
                        {
                            // A missing ID leaves the lookup null, and the resulting exception
                            // stops the loop and shows the generic error; entries already
                            // processed stay restored.
                            ImportTradeInfo cti2 = CsvTradeInfoList.Where(x => x.ID == tscore.ID).FirstOrDefault();
                            cti2.IsEnabled = true;
                            cti2.IsChecked = false;
                        }
                    }
                    else
                    {
                        ImportTradeInfo cti3 = CsvTradeInfoList.Where(x => x.ID == cti.ID).FirstOrDefault();
                        cti3.IsEnabled = true;
                        cti3.IsChecked = false;
                    }
                    // A divided entry counts as one record, so each removed entry lowers
                    // RecordCount by one whatever its number of parts.
                    RecordCount--;
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Index1 ExcludeDivisionTradeButton
        /// <summary>
        /// 分割対象記録を外す
        /// </summary>
        public void ExcludeDivideTrade()
        {
            // Checked work-area slots are removed and unchecked ones kept, blanks included. The
            // summary is rebuilt from the kept valid slots only, the list is padded back to four,
            // and then the source rows of the removed slots are enabled again by ID.
            try
            {
                //操作前の分割対象記録リストを保管
                ObservableCollection<ImportTradeScore> ExcludeDivisionTradeList = new ObservableCollection<ImportTradeScore>
                    (ImportTradeScoreTmp.Where(x => x.IsChecked).ToList());

                //分割対象記録リスト
                ObservableCollection<ImportTradeScore> RemainDivisionTradeList = new ObservableCollection<ImportTradeScore>
                    (ImportTradeScoreTmp.Where(x => !x.IsChecked).ToList());

                //付加情報を更新
                SetSummary(new ObservableCollection<ImportTradeScore>(RemainDivisionTradeList.Where(x => x.isValidTrade).ToList()));

                //分割対象記録リストにブランクトレードを埋める
                while (RemainDivisionTradeList.Count < 4)
                {
                    ImportTradeScore ts = new ImportTradeScore();
                    RemainDivisionTradeList.Add(ts);                    
                }
                ImportTradeScoreTmp = new ObservableCollection<ImportTradeScore>(RemainDivisionTradeList.OrderBy(x => x.ID).ToList());
                OnPropertyChanged("ImportTradeScoreTmp");

                foreach(ImportTradeScore csvTradeInfo in ExcludeDivisionTradeList)
                {
                    ImportTradeInfo cti = CsvTradeInfoList.Where(x => x.ID == csvTradeInfo.ID).FirstOrDefault();
                    cti.IsEnabled = true;
                    cti.IsChecked = false;
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Index0 SelectDivideImportButton
        /// <summary>
        /// 分割記録作成用データを分割記録に移行
        /// </summary>
        public void SelectDivideImport()
        {
            try
            {
                // Nothing happens without a summary, or when the summary is not enabled; the blank
                // summary SetSummary makes for an empty work area is expected to fall under the
                // second check.
                if(TradeScoreSummary != null)
                {
                    if (TradeScoreSummary.IsEnabled)
                    {
                        //対象リストを分割記録に変換
                        ImportTradeInfo tradeInfo = new ImportTradeInfo(TradeScoreSummary.ID, TradeScoreSummary.DateFrom, TradeScoreSummary.Pips, TradeScoreSummary.Lot,
                            TradeScoreSummary.Profit, TradeScoreSummary.DivideCount, TradeScoreSummary.Pair);
                        // The new entry copies the summary's ID, earliest date, totals, part count
                        // and pair, and keeps the checked work-area slots as its parts for
                        // CreateTrade and for the undo methods.
                        tradeInfo.IsDivide = true;
                        tradeInfo.TradeScoreList = new ObservableCollection<ImportTradeScore>(ImportTradeScoreTmp.Where(x => x.IsChecked));
                        // At least two parts are needed. With one part or none only the warning is
                        // shown, and the work area and counts stay unchanged.
                        if(tradeInfo.TradeScoreList.Count() > 1)
                        {
                            // After the entry is added and the list re-sorted, the work area is
                            // cut down to its unchecked slots through the backing field.
                            // SetSummary then sees only the slots that are left, and the padded,
                            // sorted list is assigned through the property so the view updates
                            // once.
                            ImportTradeInfoList.Add(tradeInfo);
                            ImportTradeInfoList = new ObservableCollection<ImportTradeInfo>(ImportTradeInfoList.OrderBy(x => x.ID).ToList());
                            //リスト４トレードのうち、存在するトレードの一覧を更新する
                            importTradeScoreTmp = new ObservableCollection<ImportTradeScore>(ImportTradeScoreTmp.Where(x => !x.IsChecked));

                            //リストの最小IDを取得
                            //リストの最小日付を取得
                            //リストの通貨ペアを取得
                            //リストの累計を取得
                            SetSummary(new ObservableCollection<ImportTradeScore>(ImportTradeScoreTmp.Where(x => x.isValidTrade).ToList()));
                            //リストの数が4に達するまで空のリストをつくる
                            while (ImportTradeScoreTmp.Count < 4)
                            {
                                ImportTradeScore t = new ImportTradeScore();
                                ImportTradeScoreTmp.Add(t);
                            }

                            ImportTradeScoreTmp = new ObservableCollection<ImportTradeScore>(ImportTradeScoreTmp.OrderBy(x => x.ID).ToList());
                            OnPropertyChanged("ImportTradeInfoList");
                            // The whole divided entry adds one record. Its source CSV rows stay
                            // disabled, because they now belong to this entry.
                            RecordCount++;
                            
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("分割トレードとして記録する場合、２つ以上のトレードを選択してください。", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
                
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Index1 ExcludeDivisionImportButton
        /// <summary>
        /// インポート対象から除外
        /// </summary>
        public void ExcludeDivideImport()
        {
            try
            {
                // Takes only the checked entries that are divided ones; checked single entries are
                // ignored here.
                ObservableCollection<ImportTradeInfo> SelectDivideImportTradeList = new ObservableCollection<ImportTradeInfo>
                    (ImportTradeInfoList.Where(x => x.IsChecked && x.IsDivide).ToList());

                //リスト４トレードのうち、存在するトレードの一覧を作る
                if(ImportTradeScoreTmp.Where(x => x.isValidTrade).Count() != 0)
                {
                    // The parts of the entry are loaded back into the work area, so the work area
                    // must be free of valid trades first. After that, exactly one divided entry
                    // must be selected.
                    System.Windows.Forms.MessageBox.Show("分割トレード（作業用）にトレードがある状態でこの操作はできません。", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (SelectDivideImportTradeList.Count() == 0)
                {
                    System.Windows.Forms.MessageBox.Show("分割数２以上のトレードを選択してください。", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (SelectDivideImportTradeList.Count() != 1)
                {
                    System.Windows.Forms.MessageBox.Show("選択できる分割トレードは１つのみです。", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    ImportTradeInfo tradeInfo = SelectDivideImportTradeList.FirstOrDefault();
                    // Removes the entry and re-sorts the rest. The entry's parts are copied into a
                    // new list, so padding them to four does not change the removed entry's own
                    // list.
                    ImportTradeInfoList.Remove(tradeInfo);
                    ImportTradeInfoList = new ObservableCollection<ImportTradeInfo>(ImportTradeInfoList.OrderBy(x => x.ID).ToList());

                    ObservableCollection<ImportTradeScore> ImportTradeScoreListTmp = new ObservableCollection<ImportTradeScore>(tradeInfo.TradeScoreList);

                    SetSummary(new ObservableCollection<ImportTradeScore>(ImportTradeScoreListTmp.Where(x => x.isValidTrade).ToList()));
                    //リストの数が4に達するまで空のリストをつくる
                    while (ImportTradeScoreListTmp.Count < 4)
                    {
                        ImportTradeScore t = new ImportTradeScore();
                        ImportTradeScoreListTmp.Add(t);
                    }

                    ImportTradeScoreTmp = new ObservableCollection<ImportTradeScore>(ImportTradeScoreListTmp.OrderBy(x => x.ID).ToList());
                    OnPropertyChanged("ImportTradeScoreTmp");
                    // One record fewer. The source CSV rows stay disabled, because their parts are
                    // back in the work area, where ExcludeDivideTrade can release them.
                    RecordCount--;
                }        
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
        #region ツールボタン
        /// <summary>
        /// Starting value for the minimum-ID search in SetSummary; any entry ID below it replaces
        /// it.
        /// </summary>
        private int idMax = 99999999;
        /// <summary>
        /// 分割用記録リストの付加情報を作成
        /// </summary>
        private void SetSummary(ObservableCollection<ImportTradeScore> tradeScores)
        {
            // Takes the smallest ID, the earliest date, the sums of points, lot and profit, and
            // the number of entries given. The pair comes from the last entry in order.
            int cnt = 0;
            int id = idMax;
            string pair = "";
            DateTime date = DateTime.MaxValue;
            double pips = 0;
            double lot = 0;
            double profit = 0;
            // The flag starts true and goes false as soon as any entry is a valid trade; when it
            // stays true, as with an empty list, a blank summary is set instead.
            bool valid = true;

            foreach (ImportTradeScore it in tradeScores)
            {
                if (it.isValidTrade)
                {
                    valid = false;
                }

                if (it.ID < id)
                {
                    id = it.ID;
                }

                if (it.DateFrom < date)
                {
                    date = it.DateFrom;
                }

                pair = it.Pair;

                pips = pips + it.Pips;
                lot = lot + it.Lot;
                profit = profit + it.Profit;

                cnt++;
            }
            if (valid)
            {
                TradeScoreSummary = new ImportTradeInfo();
            }
            else
            {
                // Example: entries with IDs 5 and 2, points 10 and -4, on two different days give
                // ID 2, the earlier day, points 6 and a count of 2.
                TradeScoreSummary = new ImportTradeInfo(id, date, pips, lot, profit, cnt, pair);
            }

        }

        /// <summary>
        /// リセットボタンを叩いたときの処理
        /// </summary>
        private void Reset()
        {
            try
            {
                // Copies the import list and empties it; then, as in ExcludeSingleUnitTrade, it
                // enables each entry's source rows and lowers RecordCount once per entry.
                ObservableCollection<ImportTradeInfo> TradeTmpList = new ObservableCollection<ImportTradeInfo>(ImportTradeInfoList);

                ImportTradeInfoList = new ObservableCollection<ImportTradeInfo>();

                foreach(ImportTradeInfo tinfo in TradeTmpList)
                {
                    if(tinfo.DivideCount > 1)
                    {
                        foreach(ImportTradeScore tscore in tinfo.TradeScoreList)
                        {
                            ImportTradeInfo cti2 = CsvTradeInfoList.Where(x => x.ID == tscore.ID).FirstOrDefault();
                            cti2.IsEnabled = true;
                            cti2.IsChecked = false;
                        }                        
                    }
                    else
                    {
                        ImportTradeInfo cti3 = CsvTradeInfoList.Where(x => x.ID == tinfo.ID).FirstOrDefault();
                        cti3.IsEnabled = true;
                        cti3.IsChecked = false;
                    }
                    RecordCount--;
                }

                // The enabled work-area slots are noted before the work area is replaced, so their
                // source rows can still be found below.
                ObservableCollection<ImportTradeScore> TradeScoreTmpList = new ObservableCollection<ImportTradeScore>(ImportTradeScoreTmp.Where(x => x.IsEnabled));

                ObservableCollection<ImportTradeScore> blankTradeScores = new ObservableCollection<ImportTradeScore>();
                // Filtering a new empty list passes no entries, so SetSummary sets a blank
                // summary; the work area then becomes four blank slots.
                SetSummary(new ObservableCollection<ImportTradeScore>(blankTradeScores.Where(x => x.isValidTrade).ToList()));
                while (blankTradeScores.Count < 4)
                {
                    ImportTradeScore t = new ImportTradeScore();
                    blankTradeScores.Add(t);
                }

                ImportTradeScoreTmp = new ObservableCollection<ImportTradeScore>(blankTradeScores.OrderBy(x => x.ID).ToList());
                OnPropertyChanged("ImportTradeScoreTmp");

                // Enables again, by ID, the CSV rows that were sitting in the work area.
                foreach (ImportTradeScore tinfo in TradeScoreTmpList)
                {
                    ImportTradeInfo cti4 = CsvTradeInfoList.Where(x => x.ID == tinfo.ID).FirstOrDefault();
                    cti4.IsEnabled = true;
                    cti4.IsChecked = false;
                }
                                                                
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// インポートボタンを叩いてトレードを作成してクローズ
        /// </summary>
        public void CreateTrade(CancelEventArgs e)
        {
            //無制限ライセンスでなく、残記録数がマイナスだった場合
            if ((!LicenseMode.Equals(LicenseMode.infinite)) && ResidualCount < 0)
            {
                // Saving is refused when a limited license has a negative remaining count. This
                // happens before the try block, so nothing is written and the window stays open.
                System.Windows.Forms.MessageBox.Show("トレード記録可能数を超えています。記録数を再調整してください。", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                // Each pending entry becomes one stored trade with four score slots, numbered 0 to
                // 3.
                foreach (ImportTradeInfo tradeInfo in ImportTradeInfoList)
                {
                    ObservableCollection<TradeScore> tscore = new ObservableCollection<TradeScore>();

                    //単体トレードの場合
                    if (tradeInfo.TradeScoreList == null || tradeInfo.TradeScoreList.Count() == 0)
                    {
                        // A single entry fills slot 0 with its date, points, lot and profit and
                        // leaves slots 1 to 3 empty.
                        tscore.Add(new TradeScore(0, tradeInfo.DateFrom, tradeInfo.Pips, tradeInfo.Lot, tradeInfo.Profit, null));
                        tscore.Add(new TradeScore(1));
                        tscore.Add(new TradeScore(2));
                        tscore.Add(new TradeScore(3));
                    }
                    //分割トレードの場合
                    else
                    {
                        // A divided entry numbers its parts from 0 in list order, and the loop
                        // below fills the rest up to four; for example three parts take slots 0 to
                        // 2, and slot 3 is empty.
                        int idTmp = 0;
                        foreach (ImportTradeScore tinfo in tradeInfo.TradeScoreList)
                        {
                            TradeScore ts = new TradeScore(idTmp, tinfo.DateFrom, tinfo.Pips, tinfo.Lot, tinfo.Profit, null);
                            tscore.Add(ts);
                            idTmp++;
                        }
                        for (int i = idTmp; i < 4; i++)
                        {
                            tscore.Add(new TradeScore(i));
                        }
                    }
                    // The new trade's ID comes from tradeMaxCount at the moment of each add, and
                    // its tag list holds only the entry's pair.
                    TradeInfo ti = new TradeInfo(TradeXMLManager.tradeMaxCount(), tscore, "", new List<string> { tradeInfo.Pair });
                    TradeXMLManager.addTrade(ti);
                }
                // The window closes before the count message is shown. Then the shared
                // remaining-count display of the main view model is refreshed.
                CloseWindow();
                System.Windows.Forms.MessageBox.Show(String.Format("{0} 件のトレードを保存しました。", ImportTradeInfoList.Count()), Caption.confirm, MessageBoxButtons.OK, MessageBoxIcon.Information);

                ViewModelBase.SetLicenseResidual();
            }
            catch (TradeXMLException ex)
            {
                // On a failure the window is also closed; trades already passed to addTrade before
                // the failure are not rolled back here.
                System.Windows.Forms.MessageBox.Show(ex.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                CloseWindow();
            }
            catch (TradeFileException ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                CloseWindow();
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                CloseWindow();
            }
        }
        #endregion
        #region コンストラクタ
        /// <summary>
        /// Wires each command to its method, sets up an empty import list and a work area of four
        /// blank slots, and picks the license mode from the stored license setting.
        /// </summary>
        internal ImportFromCsvVM()
        {
            try
            {
                //コマンド
                TradeImportCommand = new DelegateCommand(DoImport);
                //●コマンド●
                CreateTradeCommand = new DelegateCommand<CancelEventArgs>(CreateTrade);
                //●コマンド●
                SelectSingleUnitTradeCommand = new DelegateCommand(SelectSingleUnitTrade);
                //●コマンド●
                ExcludeSingleUnitTradeCommand = new DelegateCommand(ExcludeSingleUnitTrade);
                //●コマンド●
                SelectDivideTradeCommand = new DelegateCommand(SelectDivideTrade);
                //●コマンド●
                ExcludeDivideTradeCommand = new DelegateCommand(ExcludeDivideTrade);
                //●コマンド●
                SelectDivideImportCommand = new DelegateCommand(SelectDivideImport);
                //●コマンド●
                ExcludeDivideImportCommand = new DelegateCommand(ExcludeDivideImport);
                //●コマンド●
                ResetCommand = new DelegateCommand(Reset);
                //各リスト初期化
                ImportTradeInfoList = new ObservableCollection<ImportTradeInfo>();
                // Starting with four blanks keeps the invariant the later methods rely on, so
                // SelectDivideTrade sees four slots and no valid trade.
                ImportTradeScoreTmp = new ObservableCollection<ImportTradeScore>
                {
                    new ImportTradeScore(),
                    new ImportTradeScore(),
                    new ImportTradeScore(),
                    new ImportTradeScore()
                };
                //ライセンスモードを確認
                if (LicenceManager.checklicence(Properties.Settings.Default.licence))
                {
                    // The full license is checked first, then the normal one; if neither matches,
                    // the mode is no license.
                    LicenseMode = LicenseMode.infinite;
                }
                else if (LicenceManager.checkNormalLicence(Properties.Settings.Default.licence))
                {
                    LicenseMode = LicenseMode.normal;
                }
                else
                {
                    LicenseMode = LicenseMode.nolicense;
                }

                // Must come after LicenseMode is set, because the RecordCount setter picks the
                // limit from the current mode to compute the first ResidualCount.
                RecordCount = 0;
                
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                CloseWindow();
            }
        }
        #endregion
    }
}
