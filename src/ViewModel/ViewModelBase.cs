/*
 * Holds the state shared by every view model in static properties: license mode and labels, the
 * search result list and the position in it, the current trade, search filter inputs and tag
 * equation parts. Static setters raise StaticPropertyChanged, the event shape WPF uses for
 * bindings to static properties, while instance setters raise PropertyChanged. Changing
 * LicenseMode refreshes both license labels, and the residual label reads the stored trade count
 * from TradeXMLManager.
 */
using ZalveLia.UControl;
using ZalveLia.Util;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace ZalveLia.ViewModel
{
    /// <summary>
    /// The public Message field hides the inherited Exception.Message property, so this text is
    /// read only through a reference typed as ImgFileException.
    /// </summary>
    public class ImgFileException : DirectoryNotFoundException
    {
        public string Message = "画像保存フォルダが見つかりませんでした。保存フォルダを再設定してください。";
    }

    /// <summary>
    /// As with ImgFileException, Message is a field that hides Exception.Message.
    /// </summary>
    public class TradeWindowOpenException : Exception
    {
        public string Message = "トレード記録、詳細ウィンドウの起動に失敗しました。";
    }


    /// <summary>
    /// Pairs a sort order with the name shown for it in a selection list.
    /// </summary>
    public class SortOrderClass
    {
        public SortOrder Order { get; set; }
        public string OrderName { get; set; }

        public SortOrderClass(SortOrder p_order, string p_orderName)
        {
            Order = p_order;
            OrderName = p_orderName;
        }

    }

    public class ViewModelBase : INotifyPropertyChanged
    {
        #region ViewModelクラスの共通構成項目

        //Class共通処理===================

        //オブジェクト変数変化通知送信部
        public event PropertyChangedEventHandler PropertyChanged;
        //オブジェクト変数Val通知送信メソッド
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        //Static変数変化通知送信部
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;
        //StaticVal通知送信メソッド
        protected static void NotifyStaticPropertyChanged([CallerMemberName] string propertyName = "") =>
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));

        //============================================

        //記録フォルダパス
        public static string datapath => Properties.Settings.Default.dataPath;
        //記録フォルダ内テンポラリフォルダ
        public static string tmppath => Properties.Settings.Default.dataPath + "/tmp";

        //アプリケーション状態(検索画面/詳細画面)
        public static AppMode AppMode { get; set; }

        #region ライセンスモード関連

        //ライセンスモード
        private static LicenseMode _licenseMode;
        /// <summary>
        /// Setting the mode also sets LicenseName and rebuilds LicenseResidual, so both labels
        /// always match the current mode.
        /// </summary>
        public static LicenseMode LicenseMode
        {
            get { return _licenseMode; }
            set
            {
                _licenseMode = value;
                NotifyStaticPropertyChanged();
                if (value == LicenseMode.infinite)
                {
                    LicenseName = "無制限ライセンス適用済";
                }else if (value == LicenseMode.normal)
                {
                    LicenseName = "通常ライセンス適用済";
                }
                else
                {
                    LicenseName = "ライセンス未適用";
                }
                SetLicenseResidual();
            }
        }
        /// <summary>
        /// Record limits shown in the residual label: trialLimit applies to any mode other than
        /// infinite or normal.
        /// </summary>
        protected static int trialLimit = 30;
        protected static int normalLimit = 300;
        //ライセンスラベル
        private static string _licenseName;
        public static string LicenseName
        {
            get
            {
                return _licenseName;
            }
            set
            {
                _licenseName = value;
                NotifyStaticPropertyChanged();
            }
        }

        //残り記録数ラベル
        private static string _licenseResidual;
        public static string LicenseResidual
        {
            get
            {
                return _licenseResidual;
            }
            set
            {
                _licenseResidual = value;
                NotifyStaticPropertyChanged();
            }
        }

        //残り記録数
        public static void SetLicenseResidual()
        {
            // For example, in normal mode with 12 stored trades the label reads "記録数:12 記録可能数 :
            // 300"; in infinite mode it is empty.
            if (LicenseMode == LicenseMode.infinite)
            {
                LicenseResidual = "";
            }else if (LicenseMode == LicenseMode.normal)
            {
                LicenseResidual = string.Format("記録数:{0} 記録可能数 : {1}", TradeXMLManager.tradeAllCount(), normalLimit);
            }
            else
            {
                LicenseResidual = string.Format("記録数:{0} 記録可能数 : {1}", TradeXMLManager.tradeAllCount(), trialLimit);
            }
        }

        #endregion ライセンスモード関連


        //タグ
        private static ObservableCollection<TagEquationPartsInfo> _tagEquationPartsInfoList;

        /// <summary>
        /// Shared tag equation parts; the TagEquationSettingDone methods refill this collection in
        /// place, so it must be assigned first.
        /// </summary>
        public static ObservableCollection<TagEquationPartsInfo> TagEquationPartsInfoList
        {
            get { return _tagEquationPartsInfoList; }
            set { _tagEquationPartsInfoList = value; NotifyStaticPropertyChanged(); }
        }

        //トレードリスト
        private static ObservableCollection<TradeInfo> _searchResults;

        /// <summary>
        /// The current search results; getIDX looks up positions in this list.
        /// </summary>
        public static ObservableCollection<TradeInfo> SearchResults
        {
            get { return _searchResults; }
            set { _searchResults = value; NotifyStaticPropertyChanged(); }
        }

        private static int _currentNum;
        /// <summary>
        /// 1-based position; setting it also sets CurrentRealNum to the 0-based index, for example
        /// 3 gives 2.
        /// </summary>
        public static int CurrentNum
        {
            get { return _currentNum; }
            set {
                _currentNum = value;
                CurrentRealNum = value - 1; 
                NotifyStaticPropertyChanged(); 
            }
        }
        private static int _currentRealNum;
        private static int CurrentRealNum
        {
            get { return _currentRealNum; }
            set { _currentRealNum = value; NotifyStaticPropertyChanged(); }
        }

        private static int _totalNum;
        public static int TotalNum
        {
            get { return _totalNum; }
            set { _totalNum = value; NotifyStaticPropertyChanged(); }
        }

        private string _resultCount;

        private static TradeInfo _tradeInfo;

        /// <summary>
        /// The trade currently shown, shared by all view models.
        /// </summary>
        public static TradeInfo CurrentTradeInfo
        {
            get{ return _tradeInfo; }
            set
            {
                _tradeInfo = value;
                NotifyStaticPropertyChanged();
            }
        }

        /// <summary>
        /// Returns the 1-based position of the trade with the given ID in SearchResults. If no
        /// trade matches, FirstOrDefault gives null, IndexOf returns -1 and the result is 0.
        /// SearchResults must not be null.
        /// </summary>
        public static int getIDX(int num)
        {
            TradeInfo trade = SearchResults.Where(x => x.ID == num).FirstOrDefault();
            return SearchResults.IndexOf(trade) + 1;
        }

        ICommand _openTradeViewWindowCommand;

        private static DateTime _dateFrom;
        private static DateTime _dateTo;
        private static string _pipsFrom;
        private static string _pipsTo;
        private static string _lotFrom;
        private static string _lotTo;
        private static string _profitFrom;
        private static string _profitTo;

        /// <summary>
        /// Search filter inputs shared by all view models; the number ranges are kept as text.
        /// </summary>
        public static DateTime dateFrom
        {
            get { return _dateFrom; }
            set { _dateFrom = value; NotifyStaticPropertyChanged(); }
        }

        public static DateTime dateTo
        {
            get { return _dateTo; }
            set { _dateTo = value; NotifyStaticPropertyChanged(); }
        }

        public static string pipsFrom
        {
            get { return _pipsFrom; }
            set { _pipsFrom = value; NotifyStaticPropertyChanged(); }
        }

        public static string pipsTo
        {
            get { return _pipsTo; }
            set { _pipsTo = value; NotifyStaticPropertyChanged(); }
        }

        public static string lotFrom
        {
            get { return _lotFrom; }
            set { _lotFrom = value; NotifyStaticPropertyChanged(); }
        }

        public static string lotTo
        {
            get { return _lotTo; }
            set { _lotTo = value; NotifyStaticPropertyChanged(); }
        }

        public static string profitFrom
        {
            get { return _profitFrom; }
            set { _profitFrom = value; NotifyStaticPropertyChanged(); }
        }

        public static string profitTo
        {
            get { return _profitTo; }
            set { _profitTo = value; NotifyStaticPropertyChanged(); }
        }

        private SortOrder _selectedOrder;

        public ObservableCollection<SortOrderClass> SortOrderList {
            get
            {
                return _sortOrderList;
            }set
            {
                _sortOrderList = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<TradeScore> _tradeScores;

        private ObservableCollection<SortOrderClass> _sortOrderList;

        /// <summary>
        /// Per-instance sort choice, raised through PropertyChanged, not the static event.
        /// </summary>
        public SortOrder SelectedOrder
        {
            get
            {
                return _selectedOrder;
            }
            set
            {
                _selectedOrder = value;
                OnPropertyChanged();
            }
        }

        

        #endregion ViewModelクラスの共通構成項目

        /// <summary>
        /// Replaces the shared parts with the given ones, calling ChangeCursor(false) on each
        /// before it is added. The same collection instance is kept, so existing bindings stay
        /// attached.
        /// </summary>
        public void TagEquationSettingDone(ObservableCollection<TagEquationPartsInfo> p_tagEquationPartsInfos)
        {
            ViewModelBase.TagEquationPartsInfoList.Clear();
            foreach (TagEquationPartsInfo parts in p_tagEquationPartsInfos)
            {
                parts.ChangeCursor(false);
                ViewModelBase.TagEquationPartsInfoList.Add(parts);
            }
        }

        /// <summary>
        /// Rebuilds the shared parts from plain tag strings, creating one TagEquationPartsInfo per
        /// string in the same order.
        /// </summary>
        public static void TagEquationSettingDone(ObservableCollection<string> tagList)
        {
            ViewModelBase.TagEquationPartsInfoList.Clear();
            foreach (string parts in tagList)
            {
               ViewModelBase.TagEquationPartsInfoList.Add(new TagEquationPartsInfo(parts, false));
            }
        }
    }
}
