/*
 * Holds one trade record for the screen: up to four split entries (TradeScore slots) and totals
 * derived from them, a comment and a tag list. Each slot keeps a reference back to this record,
 * and its edit setters call SetDate, SetPips, SetLot or SetProfit here, so the totals follow every
 * edit. Setting divideCount rebuilds the slots through DivideCountChanged, keeping only the first
 * N filled ones. The three constructors build the four slots first and then set divideCount,
 * because that rebuild reads the existing slots by index.
 */
using ZalveLia.Command;
using ZalveLia.UControl;
using ZalveLia.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using ZalveLia.Resources;

namespace ZalveLia.ViewModel
{
    ///トレード記録クラス
    public class TradeInfo : INotifyPropertyChanged
    {
        #region フィールド
        /// <summary>
        /// Always four slots (indexes 0 to 3) once a constructor has run; divideFlg, isAllNoErr and
        /// DivideCountChanged index them directly.
        /// </summary>
        private ObservableCollection<TradeScore> _tradeScores;

        private double _pips;
        private double _lot;
        private double _profit;

        private string _entryDateStr;
        private string _pipsStr;
        private string _lotStr;
        private string _profitStr;

        private string _comment;

        private int _index;
        private bool _isSelected;

        private string _divideCount;
        private string[] _divideCountList;

        /// <summary>
        /// Marker values parsed from LogicalMark: noval means an empty field and err means a failed
        /// parse; both are compared with == and left out of every total.
        /// </summary>
        private double noval = double.Parse(LogicalMark.NO_VALUE);
        private double err = double.Parse(LogicalMark.ERROR);

        /// <summary>
        /// Shown in place of a date or number when the slot or total has no value.
        /// </summary>
        private string hyphen = "-";

        private ObservableCollection<string> _tagList;

        #endregion フィールド

        #region コンストラクタ

        //複製用コンストラクタ
        public TradeInfo(TradeInfo tradeInfo)
        {
            // Builds an independent copy: the scores are rebuilt as new TradeScore objects and the
            // tag list is copied into a new collection, so editing the copy leaves the source
            // alone.
            ID = tradeInfo.ID;
            tradeScores = new ObservableCollection<TradeScore>();
            foreach (TradeScore score in tradeInfo.tradeScores)
            {
                // Passing this as the owner makes edits on the copied slots update this record's
                // totals, not the source's.
                tradeScores.Add(new TradeScore(score.ID, score.divEntryDate, score.divPips, score.divLot, score.divProfit, this));
            }
            comment = tradeInfo.comment;
            tagList = new ObservableCollection<string>(tradeInfo.tagList);
            divideCountList = new string[] { "1", "2", "3", "4" };
            // The divideCount setter runs DivideCountChanged, which rebuilds the slots again, so
            // tradeScores must already be filled here.
            divideCount = tradeInfo.divideCount;
            SetDate();
            SetPips();
            SetLot();
            SetProfit();
            // Cleared after the Set* calls because the pips, lot and profit setters they use set
            // isChanged to true.
            isChanged = false;
            IsSelected = false;
        }

        //記録読み込み用コンストラクタ
        public TradeInfo(int iD, ObservableCollection<TradeScore> tradeScores, string comment, List<string> tagList)
        {
            ID = iD;
            this.tradeScores = new ObservableCollection<TradeScore>();
            foreach (TradeScore score in tradeScores)
            {
                this.tradeScores.Add(new TradeScore(score.ID, score.divEntryDate, score.divPips, score.divLot, score.divProfit, this));
            }
            this.comment = comment;
            this.tagList = new ObservableCollection<string>(tagList);
            divideCountList = new string[] { "1", "2", "3", "4" };
            // Counts the filled slots in the passed list; for example valid, valid, empty, empty
            // gives "2". DivideCountChanged then keeps slots 0 and 1 by index, so only the first N
            // slots are kept.
            divideCount = tradeScores.Count(x => x.isValid).ToString();
            // Runs after divideCount because DivideCountChanged creates new scores whose
            // constructor turns IsBtnValid on for filled slots.
            AllAutoInputInvalid();
            SetDate();
            SetPips();
            SetLot();
            SetProfit();
            isChanged = false;
            IsSelected = false;
        }

        //新規記録用コンストラクタ
        public TradeInfo()
        {
            ID = 0;
            // Created without an owner: its constructor calls the owner's Set* methods, which
            // iterate tradeScores, and that collection is not assigned yet. Today's date alone
            // makes this slot valid, so divideCount "1" keeps it.
            TradeScore firstScore = new TradeScore(0, DateTime.Today, noval, noval, noval, null);
            tradeScores = new ObservableCollection<TradeScore>() { firstScore, new TradeScore(1), new TradeScore(2), new TradeScore(3) };
            foreach (TradeScore score in tradeScores)
            {
                // Owners are attached only after tradeScores exists.
                score.SetTradeInfo(this);
            }
            comment = string.Empty;
            tagList = new ObservableCollection<string>();
            divideCountList = new string[] { "1", "2", "3", "4" };
            // Rebuilds the slots with one active slot and recomputes the totals.
            divideCount = "1";
            // Unlike the other two constructors, isChanged is not cleared, so a new record starts
            // with isChanged true from the total setters.
            SetDate();
            SetPips();
            SetLot();
            SetProfit();
        }

        #endregion コンストラクタ
        
        //オブジェクト変数変化通知送信部
        public event PropertyChangedEventHandler PropertyChanged;
        //オブジェクト変数val通知送信メソッド
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        //トレードID
        public int ID { get; set; }
        //エントリー時刻
        public DateTime entryDate { get; set; }
        //変更があったかどうか
        public bool isChanged { get; set; }

        //pips
        public double pips
        {
            get
            {
                return _pips;
            }
            set
            {
                _pips = value;
                // Keeps the text in step with the number; SetPips may replace it with a hyphen
                // right after.
                pipsStr = _pips.ToString();
                OnPropertyChanged();
                isChanged = true;
            }
        }
        //lot
        public double lot
        {
            get
            {
                return _lot;
            }
            set
            {
                _lot = value;
                lotStr = _lot.ToString();
                OnPropertyChanged();
                isChanged = true;
            }
        }
        //profit
        public double profit
        {
            get
            {
                return _profit;
            }
            set
            {
                _profit = value;
                profitStr = _profit.ToString();
                OnPropertyChanged();
                isChanged = true;
            }
        }
        //Strプロパティ　エントリー時刻
        //都合上分けている
        public string entryDateStr
        {
            get
            {
                return _entryDateStr;
            }
            set
            {
                _entryDateStr = value;
                OnPropertyChanged();
            }
        }
        //Strプロパティ　Pips
        public string pipsStr
        {
            get
            {
                return _pipsStr;
            }
            set
            {
                _pipsStr = value;
                OnPropertyChanged();
            }
        }
        //Strプロパティ　Lot
        public string lotStr
        {
            get
            {
                return _lotStr;
            }
            set
            {
                _lotStr = value;
                OnPropertyChanged();
            }
        }
        //Strプロパティ　Profit
        public string profitStr
        {
            get
            {
                return _profitStr;
            }
            set
            {
                _profitStr = value;
                OnPropertyChanged();
            }
        }

        #region setter

        //この取引の最小のエントリー時刻
        public void SetDate()
        {
            // Finds the earliest date among the slots that have one. If no slot has a date,
            // entryDate becomes DateTime.MinValue and the text becomes a hyphen.
            DateTime minEntry = DateTime.MaxValue;
            bool isExist = false;
            foreach (TradeScore score in tradeScores)
            {
                // DateTime.MinValue marks a slot with no date.
                if (!score.divEntryDate.Equals(DateTime.MinValue))
                {
                    if (score.divEntryDate < minEntry)
                    {
                        minEntry = score.divEntryDate;
                    }
                    isExist = true;
                }
            }
            if (isExist)
            {
                this.entryDate = minEntry;
                this.entryDateStr = minEntry.ToString("yyyy/MM/dd");
            }
            else
            {
                this.entryDate = DateTime.MinValue;
                this.entryDateStr = hyphen;
            }
        }

        //全区画の合計pips
        public void SetPips()
        {
            // Sums every slot whose pips is neither noval nor err; for example 10, -3.5, noval and
            // err give 6.5.
            double sum = 0;
            bool isExist = false;
            foreach (var score in tradeScores)
            {
                // A slot with text that failed to parse is skipped, not counted as zero.
                if (score.divPips != noval && score.divPips != err)
                {
                    sum += score.divPips;
                    isExist = true;
                }
            }
            if (isExist)
            {
                this.pips = sum;
                this.pipsStr = this.pips.ToString();
            }
            else
            {
                // With no usable slot, the total itself becomes the noval marker, so callers
                // comparing with noval can tell "no data" from a real zero.
                this.pips = noval;
                this.pipsStr = hyphen;
            }

        }
        //全区画の合計lot
        public void SetLot()
        {
            // Same rule as SetPips, applied to lot.
            double sum = 0;
            bool isExist = false;
            foreach (var score in tradeScores)
            {
                if (score.divLot != noval && score.divLot != err)
                {
                    sum += score.divLot;
                    isExist = true;
                }
            }
            if (isExist)
            {
                this.lot = sum;
                this.lotStr = this.lot.ToString();
            }
            else
            {
                this.lot = noval;
                this.lotStr = hyphen;
            }

        }
        //全区画の合計プロフィット
        public void SetProfit()
        {
            // Same rule as SetPips, applied to profit.
            double sum = 0;
            bool isExist = false;
            foreach (var score in tradeScores)
            {
                if (score.divProfit != noval && score.divProfit != err)
                {
                    sum += score.divProfit;
                    isExist = true;
                }
            }
            if (isExist)
            {
                this.profit = sum;
                this.profitStr = this.profit.ToString();
            }
            else
            {
                this.profit = noval;
                this.profitStr = hyphen;
            }
        }

        //コメント
        public string comment
        {
            get
            {
                return _comment;
            }
            set
            {
                _comment = value;
                OnPropertyChanged();
                isChanged = true;
            }
        }
        //タグ
        public ObservableCollection<string> tagList
        {
            get
            {
                return _tagList;
            }
            set
            {
                _tagList = value;
                OnPropertyChanged();
            }
        }

        //検索結果一覧番号
        public int index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
                OnPropertyChanged();
            }
        }
        //選択中かどうか
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        //分割数判別用
        //1のとき分割はなし
        public bool divideFlg
        {
            get
            {
                // True when any slot other than the first holds a value, which means the trade is
                // split.
                if (tradeScores[1].isValid
                    || tradeScores[2].isValid
                    || tradeScores[3].isValid)
                {
                    return true;
                }
                return false;
            }
        }

        //分割数    
        //1=分割なし
        public string divideCount
        {
            get
            {
                return _divideCount;
            }
            set
            {
                _divideCount = value;
                //----
                DivideCountChanged();
                //----
                OnPropertyChanged();
            }
        }
        //分割数変更時メソット
        public void DivideCountChanged()
        {
            // Snapshot of the current slots, needed because the loop below overwrites tradeScores
            // in place.
            ObservableCollection<TradeScore> scoresavetemp = new ObservableCollection<TradeScore>(tradeScores);
            for (int i = 0; i < 4; i++)
            {
                // Every slot is first reset to an empty score with no owner, so slots past the new
                // count hold no values and are left out of the totals.
                tradeScores[i] = new TradeScore(i);
            }
            // divideCount must parse as an integer and, for the indexing below, not exceed the
            // four slots; divideCountList offers "1" to "4".
            for (int i = 0; i < int.Parse(divideCount); i++)
            {

                if (scoresavetemp[i].isValid)
                {
                    // The score's constructor already calls this record's Set* through its edit
                    // setters while the slot still holds the reset score, so the totals are only
                    // correct after the calls at the end.
                    tradeScores[i] = new TradeScore(i, scoresavetemp[i].divEntryDate, scoresavetemp[i].divPips, scoresavetemp[i].divLot, scoresavetemp[i].divProfit, this);
                }
                else
                {
                    // A slot inside the count that was empty gets today's date and no numbers. For
                    // example, going from "1" to "2" fills slot 1 this way.
                    tradeScores[i] = new TradeScore(i, DateTime.Today, noval, noval, noval, this);
                }
            }
            // Recomputes all totals from the final slots.
            SetDate();
            SetPips();
            SetLot();
            SetProfit();
        }

        //分割数選択スクロールコレクション
        public string[] divideCountList
        {
            get
            {
                return _divideCountList;
            }
            set
            {
                _divideCountList = value;
                OnPropertyChanged();
            }
        }

        //全て数値が正しいかどうか
        public bool isAllNoErr
        {
            get
            {
                // False as soon as any of the four slots holds an err marker in pips, lot or
                // profit.
                if (!tradeScores[0].isNoErr
                    || !tradeScores[1].isNoErr
                    || !tradeScores[2].isNoErr
                    || !tradeScores[3].isNoErr)
                {
                    return false;
                }
                return true;
            }
        }


        //自動読み込みボタンを再有効にするメソッド
        public void ChangeAutoInputInitial(bool isBtnValid)
        {
            // Changes only the first slot's auto-input button.
            tradeScores[0].IsBtnValid = isBtnValid;
        }
        //全て自動読み込みボタンを無効にするメソッド
        public void AllAutoInputInvalid()
        {
            // Turns off the auto-input button on every slot.
            for (int i = 0; i < tradeScores.Count; i++)
            {
                tradeScores[i].IsBtnValid = false;
            }
        }

        #endregion setter

        #region 画面変化処理
        //トレードスコア（分割記録まとめオブジェクト）
        public ObservableCollection<TradeScore> tradeScores
        {
            get
            {
                return _tradeScores;
            }

            set
            {
                _tradeScores = value;
                OnPropertyChanged();
            }
        }

        //検索結果アイテム選択時の処理
        public TradeViewCommand TradeOpenViewWindowCommand
        {

            get
            {
                return _openTradeViewWindowCommand;
            }

            set
            {
                _openTradeViewWindowCommand = value;
                OnPropertyChanged();
            }
        }
        private TradeViewCommand _openTradeViewWindowCommand;

        #endregion 画面変化処理
    }
}
