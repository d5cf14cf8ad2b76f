/*
 * Acts as the view model of the main search window: it holds the search conditions, the result
 * list and the tag-group pick lists, and exposes one command per toolbar action. The constructor
 * fills every bound value, wires each command to a method of this class, sets the license mode and
 * may then run a first search, either from the bookmark with id 1 or as a latest-20 listing.
 * TradeSearch checks AppMode and the range inputs, then fills SearchResults through
 * TradeXMLManager. DataClear, SearchResultCopy and OpenTagManagerWindow read or reset that same
 * state. Each dialog opener builds a window, gives it its view model and a CloseWindow delegate,
 * and shows it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using ZalveLia.Command;
using ZalveLia.Resources;
using ZalveLia.UControl;
using ZalveLia.Util;

namespace ZalveLia.ViewModel {
    /// <summary>
    /// メインウィンドウのコマンド処理
    /// </summary>
    public class MainWindowVM : ViewModelBase {
        #region コマンド 

        /// <summary>
        /// Each command property is assigned once in the constructor and calls the method of the
        /// same role further down; the comment after each one gives that role.
        /// </summary>
        public DelegateCommand SearchCommand { get; set; }/* 検索 */

        public DelegateCommand ClearCommand { get; set; }/* クリア */

        public DelegateCommand BookmarkWindowCommand { get; set; }/* お気に入りウィンドウ */

        public DelegateCommand TradeWindowCommand { get; set; }/* トレードウィンドウ */

        public DelegateCommand TagManagerWindowCommand { get; set; }/* タグマネージャウィンドウ */

        public DelegateCommand OpenSettingWindowCommand { get; set; }/* 設定ウインドウ */

        public DelegateCommand OpenLicenseInputCommand { get; set; }/* ライセンス入力ウインドウ */

        public DelegateCommand TagConditionWindowCommand { get; set; }/* タグ条件検索ウインドウ */

        public DelegateCommand ImportWindowCommand { get; set; }/* CSVからインポート */

        public DelegateCommand SearchResultCopyCommand { get; set; }/* 検索結果コピー */

        public DelegateCommand TagSelectionChangedCommand { get; set; }/* タグのセレクトリストのの検索 */

        public DelegateCommand ClosedWindowCommand { get; set; }/* ウインドウが閉じられたときの操作 */

        public DelegateCommand VersionInfoCommand { get; set; }/* バージョン情報ウインドウを開く */

        public DelegateCommand OpenManualPageCommand { get; set; }/* マニュアルページを開く */
        #endregion

        #region バインディング
        /// <summary>
        /// Backing text for the heading above the result list; TradeSearch rewrites it with the
        /// result count or a notice about truncation.
        /// </summary>
        private string _resultCount;

        public string resultCount {
            get { return _resultCount; }
            set {
                _resultCount = value;
                OnPropertyChanged("resultCount");
            }
        }

        /// <summary>
        /// The blue and red lists are filled by separate getGroupList calls, so they are two
        /// separate collections with the same content and a blank entry at index 0.
        /// </summary>
        private ObservableCollection<string> _strongTagSelectListBlue;

        public ObservableCollection<string> StrongTagSelectListBlue {
            get { return _strongTagSelectListBlue; }
            set {
                _strongTagSelectListBlue = value;
                OnPropertyChanged("StrongTagSelectListBlue");
            }
        }

        private ObservableCollection<string> _strongTagSelectListRed;

        public ObservableCollection<string> StrongTagSelectListRed {
            get { return _strongTagSelectListRed; }
            set {
                _strongTagSelectListRed = value;
                OnPropertyChanged("StrongTagSelectListRed");
            }
        }

        /// <summary>
        /// The selected indexes are static, so every MainWindowVM instance shares them, and change
        /// notice goes through the static notifier rather than OnPropertyChanged.
        /// </summary>
        private static int _selectedStrongTagIndexRed;

        public static int SelectedStrongTagIndexRed {
            get { return _selectedStrongTagIndexRed; }
            set {
                _selectedStrongTagIndexRed = value;
                NotifyStaticPropertyChanged("SelectedStrongTagIndexRed");
            }
        }

        private static int _selectedStrongTagIndexBlue;

        public static int SelectedStrongTagIndexBlue {
            get { return _selectedStrongTagIndexBlue; }
            set {
                _selectedStrongTagIndexBlue = value;
                NotifyStaticPropertyChanged("SelectedStrongTagIndexBlue");
            }
        }
        #endregion
        #region データ操作系
        private TradeViewCommand _tradeViewCommand;

        /// <summary>
        /// 検索結果をクリアする
        /// </summary>
        public void DataClear() {
            // Only the plain search mode may be reset; while a trade new, edit or view window is
            // open, the reset is refused and nothing changes.
            if (AppMode == AppMode.Search) {
                try {
                    resultCount = "検索結果"; //全体の見出し
                    dateFrom = DateTime.Now; //検索範囲日付
                    dateTo = DateTime.Now;
                    pipsFrom = String.Empty; //検索範囲ピップス数
                    pipsTo = String.Empty;
                    lotFrom = String.Empty; //検索範囲枚数
                    lotTo = String.Empty;
                    profitFrom = String.Empty; //検索範囲収益
                    profitTo = String.Empty;
                    // The tag equation is cleared and then given one blank part, which is the same
                    // starting state the constructor builds, so bound editors always have one row.
                    TagEquationPartsInfoList.Clear();
                    TagEquationPartsInfoList.Add(new TagEquationPartsInfo("", false));

                    SearchResults.Clear(); //検索結果
                    // TotalNum drops back to 0 here, and OpenTagManagerWindow checks for that
                    // value before it opens the tag manager.
                    TotalNum = 0; //検索結果数
                } catch (Exception ee) {
                    System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            } else {
                System.Windows.Forms.MessageBox.Show("すでにトレードの新規作成、編集、閲覧画面が開いている場合、この操作はできません。", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// お気に入り
        /// </summary>
        public void OpenBookmarkWindow() {
            // Either license check is enough to open this window. A BookmarkWindowOpenException is
            // caught and ignored with no message, while any other error shows the generic error
            // box.
            if (LicenceManager.checklicence(Properties.Settings.Default.licence)||LicenceManager.checkNormalLicence(Properties.Settings.Default.licence)) {
                try {
                    BookmarkWindow window = new BookmarkWindow();
                    window.ShowDialog();
                } catch (BookmarkWindowOpenException) {
                } catch (Exception ee) {
                    System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            } else {
                System.Windows.Forms.MessageBox.Show("この機能はライセンスが必要です。", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning); ;
            }
        }

        #region 検索系
        /// <summary>
        /// トレードの検索
        /// </summary>
        public void TradeSearch() {
            // These start at 0 because double.TryParse writes 0 into its out value when parsing
            // fails, and the range checks below read them only after parsing has passed.
            double pipsFromToDouble = 0;
            double pipsToToDouble = 0;
            double lotFromToDouble = 0;
            double lotToToDouble = 0;
            double profitFromToDouble = 0;
            double profitToToDouble = 0;
            try {
                // The guards are checked in order and the first that fails shows its warning and
                // ends the search with the old results still in place.
                if (AppMode == AppMode.New) {
                    System.Windows.Forms.MessageBox.Show("新規作成画面が表示されているときはこの操作はできません", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                } else if (AppMode == AppMode.View) {
                    System.Windows.Forms.MessageBox.Show("トレードの閲覧、編集画面が表示されているときはこの操作はできません", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                } else if (dateFrom > dateTo) {
                    System.Windows.Forms.MessageBox.Show("検索期間の開始日が、終了日よりも日付があとになっています", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                } else if ((!double.TryParse(pipsFrom, out pipsFromToDouble) && !String.IsNullOrEmpty(pipsFrom))
                    || (!double.TryParse(pipsTo, out pipsToToDouble) && !String.IsNullOrEmpty(pipsTo))
                    || (!double.TryParse(lotFrom, out lotFromToDouble) && !String.IsNullOrEmpty(lotFrom))
                    || (!double.TryParse(lotTo, out lotToToDouble) && !String.IsNullOrEmpty(lotTo))
                    || (!double.TryParse(profitFrom, out profitFromToDouble) && !String.IsNullOrEmpty(profitFrom))
                    || (!double.TryParse(profitTo, out profitToToDouble) && !String.IsNullOrEmpty(profitTo))) {
                    System.Windows.Forms.MessageBox.Show("pips,枚数および収益は半角数字である必要があります。", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                } else if (pipsFromToDouble > pipsToToDouble && !String.IsNullOrEmpty(pipsFrom) && !String.IsNullOrEmpty(pipsTo)) {
                    System.Windows.Forms.MessageBox.Show("pipsの検索下限が、検索上限よりも値が大きくなっています。", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                } else if (lotFromToDouble > lotToToDouble && !String.IsNullOrEmpty(lotFrom) && !String.IsNullOrEmpty(lotTo)) {
                    System.Windows.Forms.MessageBox.Show("枚数の検索下限が、検索上限よりも値が大きくなっています。", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                } else if (profitFromToDouble > profitToToDouble && !String.IsNullOrEmpty(profitFrom) && !String.IsNullOrEmpty(profitTo)) {
                    System.Windows.Forms.MessageBox.Show("収益の検索下限が、検索上限よりも値が大きくなっています。", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                } else {
                    // Each blank bound is replaced by the parsed LogicalMark.NO_VALUE, the marker
                    // that searchTrade receives in place of a limit.
                    double noValue = double.Parse(LogicalMark.NO_VALUE);
                    if (String.IsNullOrEmpty(pipsFrom)) pipsFromToDouble = noValue;
                    if (String.IsNullOrEmpty(pipsTo)) pipsToToDouble = noValue;
                    if (String.IsNullOrEmpty(lotFrom)) lotFromToDouble = noValue;
                    if (String.IsNullOrEmpty(lotTo)) lotToToDouble = noValue;
                    if (String.IsNullOrEmpty(profitFrom)) profitFromToDouble = noValue;
                    if (String.IsNullOrEmpty(profitTo)) profitToToDouble = noValue;

                    // Old results are cleared before the sort order is read, so even the
                    // no-sort-order warning below leaves an empty list.
                    SearchResults.Clear(); //以前の検索結果消去
                    CurrentNum = 4;

                    // One TradeWindowVM is made per search and shared by the view command of every
                    // result row.
                    TradeWindowVM tradeWindowVM = new TradeWindowVM(false);


                  
                        // Latest20 ignores all entered conditions: it searches from
                        // DateTime.MinValue to MaxValue with the NO_VALUE marker for every bound
                        // and an empty tag list.
                        if (SelectedOrder == SortOrder.Latest20) { 
                            var searchedResult = TradeXMLManager.searchTrade(DateTime.MinValue, DateTime.MaxValue, noValue, noValue, noValue, noValue, noValue, noValue, new List<string>()); //検索
                            //Tradeを検索結果リストに保存
                            foreach (TradeInfo d in searchedResult) {
                            d.TradeOpenViewWindowCommand = new TradeViewCommand(tradeWindowVM);
                            d.ChangeAutoInputInitial(false);
                            SearchResults.Add(d);
                            // The list is rebuilt after every add, sorted by ID from high to low
                            // and cut to 20, so when the loop ends it holds the 20 highest IDs in
                            // descending order.
                            SearchResults = new ObservableCollection<TradeInfo>(SearchResults.OrderByDescending(t => t.ID).Take(20));
                            }
                            resultCount = String.Format("最新保存されたトレード：{0}件を表示します。", SearchResults.Count());

                        } else if (SelectedOrder == SortOrder.NONE) {
                        System.Windows.Forms.MessageBox.Show("ソート順を指定してください。", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);

                         }else {
                            // Blank tag parts are dropped, so the starting single blank row sends
                            // an empty tag list to the search.
                            var searchedResult = TradeXMLManager.searchTrade(dateFrom, dateTo, pipsFromToDouble, pipsToToDouble, lotFromToDouble, lotToToDouble, profitFromToDouble, profitToToDouble, new List<string>(TagEquationPartsInfoList.Select(xx => xx.OriginName).Where(x => !x.Equals("")).ToList())); //検索
                            //Tradeを検索結果リストに保存
                            foreach (TradeInfo d in searchedResult) {

                            d.TradeOpenViewWindowCommand = new TradeViewCommand(tradeWindowVM);
                            d.ChangeAutoInputInitial(false);
                            SearchResults.Add(d);
                            }

                            // With the id order no re-sort is done, and the rows stay in the order
                            // searchTrade returned them.
                            if (SelectedOrder == SortOrder.DateAsc) {
                                SearchResults = new ObservableCollection<TradeInfo>(SearchResults.OrderBy(d => d.entryDate).ToList());
                            } else if (SelectedOrder == SortOrder.DateDesc) {
                                SearchResults = new ObservableCollection<TradeInfo>(SearchResults.OrderByDescending(d => d.entryDate).ToList());
                            }
                            TotalNum = SearchResults.Count();
                            // Sorting comes before the cut, so of 200 matches in date-descending
                            // order the 150 newest are kept and TotalNum is set to 150.
                            if (TotalNum > 150) {　
                                SearchResults = new ObservableCollection<TradeInfo>(SearchResults.Take(150));
                                resultCount = "検索結果が多すぎます。最初の150件を表示します。";
                                TotalNum = 150;
                            } else {
                                resultCount = String.Format("検索結果：{0}件", SearchResults.Count());
                            }


                        }               
                    // Runs after every branch, so TotalNum always equals the displayed row count,
                    // including 0 after the no-sort-order warning.
                    TotalNum = SearchResults.Count();
                }


            } catch(TagXMLException tex) {
                System.Windows.Forms.MessageBox.Show(tex.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            } catch (TagFileException ex) {
                System.Windows.Forms.MessageBox.Show(ex.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            } catch (TradeXMLException ex) {
                System.Windows.Forms.MessageBox.Show(ex.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            } catch (TradeFileException ex) {
                System.Windows.Forms.MessageBox.Show(ex.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            } catch (Exception ee) {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 検索結果コピー
        /// </summary>
        public void SearchResultCopy() {
            //Exceldに貼り付けられるようにタグはスペース区切り
            String clip = "";
            // Builds tab-separated text with CRLF line ends: first a block of search conditions,
            // then a column header row, then one row per result with a running profit total.
            String lot;
            String pips;
            String profit;
            double totalProfit = 0;
            bool dateAscFlag = true;
            try {

                //タグの分割文字をスペース"引用符" "に変更
                string TagSeparatedBySpaceString = string.Empty;
                // Every part name is followed by one space, so the joined equation always ends
                // with a trailing space.
                foreach (TagEquationPartsInfo k in TagEquationPartsInfoList) {
                    TagSeparatedBySpaceString += k.name;
                    TagSeparatedBySpaceString += " ";
                }

                //条件・収支ヘッダ部
                clip += "タグ条件式" + "\t";
                clip += TagSeparatedBySpaceString + "\t" + "\r\n";
                clip += "日付" + "\t";
                clip += dateFrom.ToString("yyyy/MM/dd") + "\t";
                clip += "～" + "\t" + dateTo.ToString("yyyy/MM/dd") + "\r\n";
                clip += "pips" + "\t" + pipsFrom + "\t";
                clip += "～" + "\t" + pipsTo + "\r\n";
                clip += "枚数" + "\t" + lotFrom + "\t";
                clip += "～" + "\t" + lotTo + "\r\n";
                clip += "収益" + "\t" + profitFrom + "\t";
                clip += "～" + "\t" + profitTo + "\r\n";
                clip += "日付" + "\t" + "pips" + "\t" + "枚数" + "\t" + "収益" + "\t" + "累計" + "\r\n";

                #region 日付が昇順になっているかを確認
                // Compares each row to the latest in-order date seen so far; one earlier date is
                // enough to clear dateAscFlag, and an empty or one-row list counts as ascending.
                int i = 0;
                DateTime oldDate = DateTime.Now.Date;
                foreach (TradeInfo d in SearchResults) {
                    if (i == 0) {
                        oldDate = d.entryDate;
                        i++;
                        continue;
                    }

                    if (oldDate > d.entryDate) {
                        dateAscFlag = false;//"日付昇順"になっていないときfalseに戻す
                        i++;
                    } else {
                        oldDate = d.entryDate;
                    }
                }
                #endregion

                // When the rows are not in ascending date order, nothing is copied; when the list
                // is empty, nothing is copied and no message is shown.
                if (!dateAscFlag) {
                    System.Windows.Forms.MessageBox.Show("検索結果を\"日付昇順\"に並び替えてください。", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                } else if (SearchResults != null && SearchResults.Count() > 0) {
                    foreach (TradeInfo d in SearchResults) {
                        // A value equal to the NO_VALUE marker is written as "-" instead of the
                        // number.
                        lot = d.lot == double.Parse(LogicalMark.NO_VALUE) ? "-" : d.lot.ToString();
                        pips = d.pips == double.Parse(LogicalMark.NO_VALUE) ? "-" : d.pips.ToString();
                        if (d.profit == double.Parse(LogicalMark.NO_VALUE)) {
                            profit = "-";
                        } else {
                            profit = d.profit.ToString();
                            // Only real profits add to the total. For profits 100, NO_VALUE and
                            // -30, the total column reads 100, 100 and 70, and the middle row
                            // shows "-".
                            totalProfit += d.profit;
                        }

                        profit = d.profit == double.Parse(LogicalMark.NO_VALUE) ? "-" : d.profit.ToString();//収支"-"は取引追加前の状態

                        // Dates are cut to the day and written as yyyy/MM/dd, so rows match the
                        // condition block format.
                        clip += d.entryDate.Date.ToString("yyyy/MM/dd") + "\t" + pips + "\t" + lot + "\t" + profit + "\t" + totalProfit + "\r\n"; //クリップボードにタブ区切りで出力

                    }

                    // The clipboard is cleared first and written after a 100 ms pause; the text is
                    // only placed there once every row is built.
                    System.Windows.Forms.Clipboard.Clear();
                    Thread.Sleep(100);//ないとエラー
                    System.Windows.Forms.Clipboard.SetData(System.Windows.Forms.DataFormats.Text, clip);
                    System.Windows.Forms.MessageBox.Show("検索結果をコピーしました。", Caption.confirm, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            } catch (Exception) {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        #endregion

        /// <summary>
        /// トレードウインドウを開く
        /// </summary>
        public void OpenTradeWindow() {
            // A new-trade window is refused while any trade window is open; each refusal returns
            // before a window is created.
            if (AppMode == AppMode.New) {
                System.Windows.Forms.MessageBox.Show("新規作成ウィンドウは２重起動できません", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            } else if (AppMode == AppMode.View) {
                System.Windows.Forms.MessageBox.Show("トレードの閲覧ウィンドウが開いているときに新規作成はできません", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            // The window is created before the try so the catch can close it if the view model
            // throws TradeWindowOpenException.
            TradeWindow tradeWindow = new TradeWindow();
            try {
                TradeWindowVM vm = new TradeWindowVM(true);
                vm.IsEditMode = true; //削除ボタンの表記を変更
                vm.IsViewMode = false; //削除ボタンの表記を変更
                // The CloseWindow delegate lets the view model close its own window without
                // holding a reference to the view.
                vm.CloseWindow = () => tradeWindow.Close();
                tradeWindow.DataContext = vm;
                // Show is modeless, so this method returns at once while the trade window stays
                // open.
                tradeWindow.Show();
            } catch (TradeWindowOpenException) {
                tradeWindow.Close();
            }
        }

        /// <summary>
        /// タグ条件検索ウィンドウを開く
        /// </summary>
        public void OpenTagConditionWindow() {
            // Created outside the try so that the CreateTagSearchOpenException handler can close
            // it.
            createTagSearch window = new createTagSearch();
            try {
                // The current part names, blank ones included, are passed in so the dialog opens
                // with the existing equation.
                CreateTagSearchVM vm = new CreateTagSearchVM(TagEquationPartsInfoList.Select(XX => XX.OriginName).ToList()); //式の復元

                window.DataContext = vm;

                vm.CloseWindow = () => window.Close();
                var dialogResult = window.ShowDialog();

                // The edited parts are applied only when the dialog returns true; cancel or close
                // leaves the equation as it was.
                if(dialogResult == true) {
                    TagEquationSettingDone(vm.ModifiedTagEquationParts);
                }

            } catch (CreateTagSearchOpenException) {
                window.Close();
            } catch (Exception ex) {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 設定ウインドウを開く
        /// </summary>
        public void OpenSettingWindow() {
            // Unlike the other openers this one has no try, so an exception here reaches the
            // command caller.
            SettingWindowVM vm = new SettingWindowVM();
            SettingWindow window = new SettingWindow();
            vm.CloseWindow = () => window.Close();
            window.DataContext = vm;
            window.ShowDialog();
        }

        /// <summary>
        /// ライセンス入力画面を開く
        /// </summary>
        public void OpenLicenseInputWindow() {
            LicenseInput window = new LicenseInput();
            window.ShowDialog();
        }

        /// <summary>
        /// CSVからインポート
        /// </summary>
        public void OpenImportWindow() {
            // Same license gate as the bookmark window: either license check passes.
            if (LicenceManager.checklicence(Properties.Settings.Default.licence)||LicenceManager.checkNormalLicence(Properties.Settings.Default.licence)) {
                ImportFromCsv window = new ImportFromCsv();
                try {
                    ImportFromCsvVM vm = new ImportFromCsvVM();
                    vm.CloseWindow = () => window.Close();
                    window.DataContext = vm;
                    window.ShowDialog();
                } catch (Exception ee) {
                    System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            } else {
                System.Windows.Forms.MessageBox.Show("この機能はライセンスが必要です。", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning); ;
            }
        }

        /// <summary>
        /// タグマネージャウインドウを開く
        /// </summary>
        public void OpenTagManagerWindow() {
            // The tag manager opens only when TotalNum is 0, which holds after DataClear or a
            // search with no hits.
            if (TotalNum == 0) { //検索結果が0のとき
                TagManager window = new TagManager();
                try {
                    TagManagerVM vm = new TagManagerVM();
                    vm.CloseWindow = () => window.Close();
                    window.DataContext = vm;
                    window.ShowDialog();
                } catch (TagManagerOpenException) {
                    window.Close();
                } catch (Exception error) {
                    System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            } else {
                System.Windows.Forms.MessageBox.Show("検索結果が表示されているときはこの操作はできません。検索条件をクリアしてください", "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// マニュアルページを開く
        /// </summary>
        public void OpenManual() {
            // Hands the address to the operating system's default handler through Process.Start;
            // no window of this program is created.
            System.Diagnostics.Process.Start("https://manual.example/search/");
        }

        /// <summary>
        /// バージョン情報ウインドウを開く
        /// </summary>
        public void OpenVersionInfoWindow() {
            VersionInfo window = new VersionInfo();
            // Shown modeless, so several version windows can be open at once.
            window.Show();
        }

        /// <summary>
        /// アプリケーションウィンドウを、ユーザーが閉じられたとき
        /// </summary>
        public void ClosedWindow() {
            // Ends the whole process with exit code -1 instead of closing only this window.
            Environment.Exit(-1);
        }
        #endregion

        /// <summary>
        /// MainWindowVM　コンストラクタ　初期化
        /// </summary>
        public MainWindowVM() {
            // Any error while setting the starting state shows a message and ends the process, so
            // the view never binds to a half-built model.
            try {
                resultCount = "検索結果"; //全体の見出し
                dateFrom = DateTime.Now; //検索範囲日付
                dateTo = DateTime.Now;
                pipsFrom = String.Empty; //検索範囲ピップス数
                pipsFrom = String.Empty;
                pipsTo = String.Empty;
                lotFrom = String.Empty; //検索範囲枚数
                lotTo = String.Empty;
                profitFrom = String.Empty; //検索範囲収益
                profitTo = String.Empty;
                // Starts with one blank tag part, the same state DataClear restores.
                TagEquationPartsInfoList = new ObservableCollection<TagEquationPartsInfo>() { new TagEquationPartsInfo("", false) };
                SearchResults = new ObservableCollection<TradeInfo>(); //検索結果

                // Search mode must be set before the startup searches below, because TradeSearch
                // refuses to run in New or View mode.
                AppMode = AppMode.Search;

                // Offers four sort choices; NONE is not among them, so only a setting value that
                // maps to NONE would trigger its warning.
                SortOrderList = new ObservableCollection<SortOrderClass>() { new SortOrderClass(SortOrder.id, "ID順"), new SortOrderClass(SortOrder.DateAsc, "日付昇順"), new SortOrderClass(SortOrder.DateDesc, "日付降順"), new SortOrderClass(SortOrder.Latest20, "最新20件") };
                SelectedOrder = (SortOrder)(Properties.Settings.Default.DefaultSortOrder + 1); //起動時の並び順（SortOrderStart 0～2 が SortOrder 1～3）

                StrongTagSelectListBlue = tagXMLManager.getGroupList();//タググループのセレクトリスト
                // Blank entry at index 0, which is the index selected just below, so no group is
                // picked at first.
                StrongTagSelectListBlue.Insert(0, ""); //空要素を挿入
                StrongTagSelectListRed = tagXMLManager.getGroupList();
                StrongTagSelectListRed.Insert(0, ""); //空要素を挿入
                SelectedStrongTagIndexRed = 0;
                SelectedStrongTagIndexBlue = 0;

                //コマンド初期化
                SearchCommand = new DelegateCommand(TradeSearch, null);/* 検索 */
                ClearCommand = new DelegateCommand(DataClear, null);/* クリア */
                BookmarkWindowCommand = new DelegateCommand(OpenBookmarkWindow, null);/* お気に入りウィンドウ */
                TradeWindowCommand = new DelegateCommand(OpenTradeWindow, null);/* トレードウィンドウ */
                TagManagerWindowCommand = new DelegateCommand(OpenTagManagerWindow, null);/* タグマネージャウィンドウ */
                OpenSettingWindowCommand = new DelegateCommand(OpenSettingWindow, null);/* 設定ウインドウ */
                OpenLicenseInputCommand = new DelegateCommand(OpenLicenseInputWindow, null);/* ライセンス入力ウインドウ */
                TagConditionWindowCommand = new DelegateCommand(OpenTagConditionWindow, null);/* タグ条件検索ウインドウ */
                ImportWindowCommand = new DelegateCommand(OpenImportWindow, null);/* CSVからインポート */
                SearchResultCopyCommand = new DelegateCommand(SearchResultCopy, null);/* 検索結果コピー */
                ClosedWindowCommand = new DelegateCommand(ClosedWindow, null);/* ウインドウが閉じられたときの操作 */
                VersionInfoCommand = new DelegateCommand(OpenVersionInfoWindow, null);/* バージョン情報ウインドウを開く */
                OpenManualPageCommand = new DelegateCommand(OpenManual, null);/* マニュアルページを開く */


            } catch (Exception ee) {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。プログラムを終了します。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                Environment.Exit(-1);
            }

            // The first check wins, so a key that passes both checks gives the infinite mode.
            if (LicenceManager.checklicence(Properties.Settings.Default.licence)) {
                LicenseMode = LicenseMode.infinite;
            } else if (LicenceManager.checkNormalLicence(Properties.Settings.Default.licence)) {
                LicenseMode = LicenseMode.normal;
            } else {
                LicenseMode = LicenseMode.nolicense;
            }


            //お気に入りから起動する
            if (Properties.Settings.Default.startBookmarkSearch && LicenceManager.checklicence(Properties.Settings.Default.licence)) {
                    try {
                        string xmlPath = datapath + "/bookmarklists.xml"; //XMLファイル名　

                        XDocument xml = XDocument.Load(xmlPath);　//XMLファイルを開く
                        var bookmarkList = xml.Element("bookmarklist").Elements(); //ブックマークリストの要素を取得

                        // Attribute values are compared as text with the string "1", and
                        // FirstOrDefault takes the first match.
                        var bookmarkElem = bookmarkList.Where(s => s.Attribute("id").Value == 1.ToString()); //IDが1のお気に入りを検索
                        XElement bookmark = bookmarkElem.FirstOrDefault(); //該当する要素が複数ある場合は、おそらくファイルの編集ミスです。その場合最初の要素を使用します。


                        BookmarkInfo bi = new BookmarkInfo(
                        bookmark.Element("datePeriod").Value, bookmark.Element("dateFrom").Value, bookmark.Element("dateTo").Value,
                        bookmark.Element("pipsFrom").Value, bookmark.Element("pipsTo").Value,
                        bookmark.Element("lotFrom").Value, bookmark.Element("lotTo").Value,
                        bookmark.Element("profitFrom").Value, bookmark.Element("profitTo").Value,
                        bookmark.Element("tageqList").Elements().Select(s => s.Value).ToList());
                        // Days run Sunday to Saturday. If today is a Wednesday (DayOfWeek 3), last
                        // week is today minus 10 days through today minus 4, that is Sunday to
                        // Saturday.
                        if (bi.DateType.Equals(DateType.LASTWEEK)) {
                            dateFrom = DateTime.Today.AddDays(-7 - (double)DateTime.Today.DayOfWeek);
                            dateTo = DateTime.Today.AddDays(-1 - (double)DateTime.Today.DayOfWeek);
                        } else if (bi.DateType.Equals(DateType.THISWEEK)) {
                            // This week is Sunday (today minus DayOfWeek) through Saturday (six
                            // days later).
                            dateFrom = DateTime.Today.AddDays(0 - (double)DateTime.Today.DayOfWeek);
                            dateTo = DateTime.Today.AddDays(6 - (double)DateTime.Today.DayOfWeek);
                        } else if (bi.DateType.Equals(DateType.LASTMONTH)) {
                            DateTime now = DateTime.Today;
                            // Both ends come from the first day of the current month: one month
                            // earlier gives the start, and the day before it gives the last day of
                            // the previous month.
                            dateFrom = new DateTime(now.Year, now.Month, 1).AddMonths(-1);
                            dateTo = new DateTime(now.Year, now.Month, 1).AddDays(-1);
                        } else if (bi.DateType.Equals(DateType.THISMONTH)) {
                            DateTime now = DateTime.Today;
                            dateFrom = new DateTime(now.Year, now.Month, 1);

                            // Adds one month to the first of this month and steps back one day to
                            // land on this month's last day, whatever its length.
                            dateTo = new DateTime(now.Year, now.Month, 1).AddMonths(1).AddDays(-1);

                        } else if (bi.DateType.Equals(DateType.LASTYEAR)) {
                            // Covers one year ending today; a year back plus one day keeps the
                            // same date from being counted twice.
                            dateFrom = DateTime.Today.AddYears(-1).AddDays(1);
                            dateTo = DateTime.Today;
                        } else {
                            // Any other type uses the fixed dates stored in the bookmark.
                            dateFrom = bi.dateFrom;
                            dateTo = bi.dateTo;
                        }

                        pipsFrom = bi.PipsFromStr;
                        pipsTo = bi.PipsToStr;
                        lotFrom = bi.LotFromStr;
                        lotTo = bi.LotToStr;
                        profitFrom = bi.ProfitFromStr;
                        profitTo = bi.ProfitToStr;

                        // The bookmark's tag list goes through the same apply step as the tag
                        // condition dialog, before the search reads it.
                        TagEquationSettingDone(bi.TagList);

                        // Any error in loading or searching the bookmark is caught below with its
                        // own message, and startup goes on.
                        TradeSearch(); //検索

                    } catch (Exception ex) {
                        System.Windows.Forms.MessageBox.Show("お気に入り検索時にエラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
            } else if (!Properties.Settings.Default.notStartShowResent) {
                    SelectedOrder = SortOrder.Latest20;
                    TradeSearch();
                }
            }
        }
    }
