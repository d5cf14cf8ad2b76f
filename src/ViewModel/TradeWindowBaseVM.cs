/*
 * TradeWindowBaseVM holds the editable fields of one trade record for an editing window, and each
 * setter raises OnPropertyChanged with its property name as a string literal. One constructor
 * fills the fields from a TradeInfo found in SearchResults and copies its score and tag lists into
 * new collections. The other starts a blank entry with only the ID, entry time and profit or loss
 * flag set.
 */
using System;
using System.Collections.ObjectModel;

namespace ZalveLia.ViewModel
{
    /// <summary>
    /// トレード情報編集ウインドウの基底ビューモデル
    /// </summary>
    public class TradeWindowBaseVM : ViewModelBase
    {
        /// <summary>
        /// トレード情報ID
        /// </summary>
        public int ID { get { return _ID; } set { _ID = value; OnPropertyChanged("ID"); } }
        private int _ID;

        /// <summary>
        /// トレード情報エントリー日
        /// </summary>
        public DateTime entryDate { get { return _entryDate; } set { _entryDate = value; OnPropertyChanged("entryDate"); } }
        private DateTime _entryDate;

        /// <summary>
        /// トレード情報獲得pips
        /// </summary>
        public double pips { get { return _pips; } set { _pips = value; OnPropertyChanged("pips"); } }
        private double _pips;

        /// <summary>
        /// トレード情報ロット数
        /// </summary>
        public double lot { get { return _lot; } set { _lot = value; OnPropertyChanged("lot"); } }
        private double _lot;

        /// <summary>
        /// トレード情報損益金額
        /// </summary>
        public double profit { get { return _profit; } set { _profit = value; OnPropertyChanged("profit"); } }
        private double _profit;

        /// <summary>
        /// トレード情報利確フラグ（TRUE=利益確定トレード FALSE=損失確定トレード）
        /// </summary>
        public bool divideFlg { get { return _divideFlg; } set { _divideFlg = value; OnPropertyChanged("divideFlg"); } }
        private bool _divideFlg;

        /// <summary>
        /// トレード情報コメント
        /// </summary>
        public string comment { get { return _comment; } set { _comment = value; OnPropertyChanged("comment"); } }
        private string _comment;

        /// <summary>
        /// トレード情報スコアリスト
        /// </summary>
        public ObservableCollection<TradeScore> tradeScores { get { return _tradeScores; } set { _tradeScores = value; OnPropertyChanged("tradeScores"); } }
        private ObservableCollection<TradeScore> _tradeScores;

        /// <summary>
        /// トレード情報選択プルダウンボックスリスト
        /// </summary>
        public ObservableCollection<String> tagList { get { return _tagList; } set { _tagList = value; OnPropertyChanged("tagList"); } }
        private ObservableCollection<String> _tagList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">引数に指定したトレード情報のビューモデルを生成する</param>
        public TradeWindowBaseVM(int id)
        {
            // The argument selects an entry in SearchResults, and ID is then copied from that
            // TradeInfo rather than from the argument itself.
            TradeInfo ti = SearchResults[id];
            this.ID = ti.ID;
            this.entryDate = ti.entryDate;
            this.pips = ti.pips;
            this.lot = ti.lot;
            this.profit = ti.profit;
            this.divideFlg = ti.divideFlg;
            this.comment = ti.comment;
            // The list is copied into a new collection, so adding or removing items in the window
            // does not change ti's own lists. If ti.tradeScores or ti.tagList is null, the
            // ObservableCollection constructor throws ArgumentNullException.
            this.tradeScores = new ObservableCollection<TradeScore>(ti.tradeScores);
            this.tagList = new ObservableCollection<string>(ti.tagList);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="divide">利確=true 損切=false</param>
        public TradeWindowBaseVM(bool divide)
        {
            // pips, lot and profit stay 0, and comment, tradeScores and tagList stay null on this
            // path. Bindings and later code must handle these null collections until they are
            // assigned.
            this.ID = 0;
            // DateTime.Now gives the local time including the time of day, not just the date.
            this.entryDate = System.DateTime.Now;
            this.divideFlg = divide;
        }
    }
}
