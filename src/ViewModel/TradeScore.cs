/*
 * Represents one split entry of a trade as the screen sees it. Each field is held three ways: a
 * value (the noval marker or DateTime.MinValue when empty, err when the text failed to parse), a
 * display string that is a hyphen when there is no usable value, and an edit form bound to input.
 * Setting an edit form parses it, updates the value and display string, and then asks the owning
 * TradeInfo, if any, to recompute the matching total. isValid and IsBtnValid turn true in the
 * constructor whenever any field holds a value.
 */
using ZalveLia.Resources;
using ZalveLia.Util;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZalveLia.ViewModel
{
    /// <summary>
    /// 画面から見た一記録
    /// </summary>
    public class TradeScore : INotifyPropertyChanged
    {

        #region フィールド

        /// <summary>
        /// The owning record, or null; when null, edits do not update any totals.
        /// </summary>
        private TradeInfo _tradeInfo;
        private bool _isValid;
        private bool _isBtnValid;

        /// <summary>
        /// Same LogicalMark markers as TradeInfo: noval is an empty field and err is a failed
        /// parse.
        /// </summary>
        private double noval = double.Parse(LogicalMark.NO_VALUE);
        private double err = double.Parse(LogicalMark.ERROR);

        private string hyphen = "-";

        private string _divEntryDateStr;
        private string _divPipsStr;
        private string _divLotStr;
        private string _divProfitStr;

        public TradeScore(int iD, DateTime p_divEntryDate, double divPips, double divLot, double divProfit, TradeInfo tradeInfo = null)
        {
            // Both flags start false; each field below that holds a value turns them on, so one
            // filled field is enough.
            isValid = false;
            IsBtnValid = false;

            ID = iD;
            _tradeInfo = tradeInfo;
            // Set first, then written again through divEntryDateEdit, which also sets the display
            // string and calls the owner's SetDate.
            this.divEntryDate = p_divEntryDate;
            // DateTime.MinValue means no date.
            if (p_divEntryDate.Equals(DateTime.MinValue))
            {
                this.divEntryDateEdit = p_divEntryDate;
                this.divEntryDateStr = hyphen;
            }
            else
            {
                this.divEntryDateEdit = p_divEntryDate;
                this.divEntryDateStr = p_divEntryDate.ToString("yyyy/MM/dd");
                isValid = true;
                IsBtnValid = true;
            }

            // Stored before the check; the Edit assignment below parses the text again and stores
            // the result.
            this.divPips = divPips;
            if (divPips == noval)
            {
                this.divPipsEdit = string.Empty;
                this.divPipsStr = hyphen;
            }
            else
            {
                // Goes through the edit setter, which parses the text back and calls the owner's
                // SetPips; for example 12.5 gives divPips 12.5 and "12.5".
                this.divPipsEdit = divPips.ToString();
                this.divPipsStr = divPips.ToString();
                isValid = true;
                IsBtnValid = true;
            }

            this.divLot = divLot;
            if (divLot == noval)
            {
                this.divLotEdit = string.Empty;
                this.divLotStr = hyphen;
            }
            else
            {
                // Same path as pips, calling the owner's SetLot.
                this.divLotEdit = divLot.ToString();
                this.divLotStr = divLot.ToString();
                isValid = true;
                IsBtnValid = true;
            }

            this.divProfit = divProfit;
            if (divProfit == noval)
            {
                this.divProfitEdit = string.Empty;
                this.divProfitStr = hyphen;
            }
            else
            {
                // Same path as pips, calling the owner's SetProfit.
                this.divProfitEdit = divProfit.ToString();
                this.divProfitStr = divProfit.ToString();
                isValid = true;
                IsBtnValid = true;
            }
        }

        /// <summary>
        /// Builds an empty slot with no owner, so no totals are recomputed.
        /// </summary>
        public TradeScore(int id)
        {
            ID = id;
            // The edit setters run first and set the values as a side effect, for example
            // divEntryDate becomes the current time. The assignments that follow reset everything
            // to empty, so this order must be kept.
            divEntryDateEdit = DateTime.Now;
            divPipsEdit = string.Empty;
            divLotEdit = string.Empty;
            divProfitEdit = string.Empty;
            divEntryDate = DateTime.MinValue;
            divPips = noval;
            divLot = noval;
            divProfit = noval;
            divEntryDateStr = hyphen;
            divPipsStr = hyphen;
            divLotStr = hyphen;
            divProfitStr = hyphen;
            isValid = false;
            IsBtnValid = false;
        }

        #endregion

        #region フィールド

        //オブジェクト変数変化通知送信部
        public event PropertyChangedEventHandler PropertyChanged;
        //オブジェクト変数val通知送信メソッド
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public int ID { get; set; }

        /// <summary>
        /// Private setters: outside this class the values change only through the edit properties.
        /// </summary>
        public DateTime divEntryDate { get; private set; }

        public double divPips { get; private set; }
        public double divLot { get; private set; }
        public double divProfit { get; private set; }

        #endregion フィールド


        //Str (トレード画面表示用文字列)
        public string divEntryDateStr
        {
            get
            {
                return _divEntryDateStr;
            }
            set
            {
                _divEntryDateStr = value;
                OnPropertyChanged();
            }
        }

        public string divPipsStr
        {
            get
            {
                return _divPipsStr;
            }
            set
            {
                _divPipsStr = value;
                OnPropertyChanged();
            }
        }

        public string divLotStr
        {
            get
            {
                return _divLotStr;
            }

            set
            {
                _divLotStr = value;
                OnPropertyChanged();
            }
        }

        public string divProfitStr
        {
            get
            {
                return _divProfitStr;
            }

            set
            {
                _divProfitStr = value;
                OnPropertyChanged();
            }
        }

        #region Edit (トレード画面編集用文字列)
        public DateTime divEntryDateEdit
        {
            get
            {
                // An empty slot shows the current time in the editor instead of DateTime.MinValue.
                if (divEntryDate.Equals(DateTime.MinValue))
                {
                    return DateTime.Now;
                }
                return divEntryDate;
            }
            set
            {
                if (value.Equals(DateTime.MinValue))
                {
                    this.divEntryDateStr = hyphen;
                    this.divEntryDate = value;
                }
                else
                {
                    this.divEntryDateStr = value.ToString("yyyy/MM/dd");
                    this.divEntryDate = value;
                }
                // Only a slot with an owner updates the record's earliest date.
                if (_tradeInfo != null)
                {
                    _tradeInfo.SetDate();
                }
                OnPropertyChanged();
            }
        }
        private string _divPipsEdit;
        public string divPipsEdit
        {
            get
            {
                return _divPipsEdit;
            }
            set
            {
                _divPipsEdit = value;
                // value must not be null, since Equals is called on it. Empty text clears the
                // field to noval.
                if (value.Equals(string.Empty))
                {
                    divPips = noval;
                    this.divPipsStr = hyphen;
                }
                else
                {
                    double parsed;

                    // For example "abc" fails to parse, so divPips becomes err and the display
                    // shows a hyphen; isNoErr then turns false.
                    if (!double.TryParse(value, out parsed))
                    {
                        divPips = err;
                        this.divPipsStr = hyphen;

                    }
                    else
                    {
                        divPips = parsed;
                        this.divPipsStr = parsed.ToString();
                    }
                }
                // Recomputes the owner's pips total after every edit.
                if (_tradeInfo != null)
                {
                    _tradeInfo.SetPips();
                }
                OnPropertyChanged();
            }
        }
        private string _divLotEdit;
        public string divLotEdit
        {
            get
            {
                return _divLotEdit;
            }
            set
            {
                _divLotEdit = value;
                if (value.Equals(string.Empty))
                {
                    divLot = noval;
                    divLotStr = hyphen;
                }
                else
                {
                    double parsed;

                    // Same parsing rule as divPipsEdit.
                    if (!double.TryParse(value, out parsed))
                    {
                        divLot = err;
                        this.divLotStr = hyphen;

                    }
                    else
                    {
                        divLot = parsed;
                        this.divLotStr = parsed.ToString();
                    }
                }
                if (_tradeInfo != null)
                {
                    _tradeInfo.SetLot();
                }

                OnPropertyChanged();
            }
        }
        private string _divProfitEdit;
        public string divProfitEdit
        {
            get
            {
                return _divProfitEdit;
            }
            set
            {
                _divProfitEdit = value;
                if (value.Equals(string.Empty))
                {
                    divProfit = noval;
                    divProfitStr = hyphen;
                }
                else
                {
                    double parsed;
                    // Same parsing rule as divPipsEdit.
                    if (!double.TryParse(value, out parsed))
                    {
                        divProfit = err;
                        this.divProfitStr = hyphen;

                    }
                    else
                    {
                        divProfit = parsed;
                        this.divProfitStr = parsed.ToString();
                    }
                }
                if (_tradeInfo != null)
                {
                    _tradeInfo.SetProfit();
                }

                OnPropertyChanged();
            }
        }
        #endregion Edit (トレード画面編集用文字列)

        //レート自動取得ボタンが今押せるかどうか
        public bool isValid
        {
            // Set true in the constructor when any field holds a value; TradeInfo counts these to
            // pick divideCount and keeps only valid slots.
            get
            {
                return _isValid;
            }
            set
            {
                _isValid = value;
                OnPropertyChanged();
            }
        }

        //レート自動取得ボタンが有効かどうかの一時変数
        public bool IsBtnValid
        {
            // Bound state of the auto-input button; TradeInfo can turn it off for all slots or
            // switch it for the first.
            get
            {
                return _isBtnValid;
            }

            set
            {
                _isBtnValid = value;
                OnPropertyChanged();
            }
        }

        //レート数値が正しいかどうか
        public bool isNoErr
        {
            get
            {
                // False when any of pips, lot or profit holds the err marker from a failed parse;
                // empty fields count as no error.
                if (this.divPips == err
                    || this.divLot == err
                    || this.divProfit == err)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Attaches the owner after construction so later edits update its totals.
        /// </summary>
        public void SetTradeInfo(TradeInfo tradeInfo)
        {
            this._tradeInfo = tradeInfo;
        }
    }
}
