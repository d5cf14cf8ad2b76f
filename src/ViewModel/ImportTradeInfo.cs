/*
 * Holds one imported trade row for binding: a date, pair, pips, lot and profit, plus check, enable
 * and divide state that the view can edit. Each bindable property stores its value and then raises
 * OnPropertyChanged with its own name, so a bound view refreshes. ID, isValid and TradeScoreList
 * are plain auto-properties that raise nothing. The full constructor marks the row enabled and
 * valid, while the parameterless one builds a disabled, invalid row with zeroed numbers.
 */
using ZalveLia.Resources;
using System;
using System.Collections.ObjectModel;

namespace ZalveLia.ViewModel
{
    public class ImportTradeInfo: ViewModelBaseBase
    {

        private bool _isChecked;
        private bool _isDivide;
        private int _divideCount;
        private bool _isEnabled;
        private DateTime _dateFrom;
        private string _pair;
        private double _pips;
        private double _lot;
        private double _profit;

        /// <summary>
        /// Plain auto-property, so changing it after binding raises no change notification and a
        /// bound view will not refresh from it.
        /// </summary>
        public bool isValid { get; set; }

        public int ID { get; set; }

        public bool IsChecked
        {
            get { return this._isChecked; }
            set
            {
                this._isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        public bool IsDivide
        {
            get { return this._isDivide; }
            set
            {
                this._isDivide = value;
                this.OnPropertyChanged("IsDivide");
            }
        }

        /// <summary>
        /// Accepts any int, including zero or negatives, because nothing here clamps it; the full
        /// constructor defaults it to 1 when the caller omits it.
        /// </summary>
        public int DivideCount
        {
            get { return this._divideCount; }
            set
            {
                this._divideCount = value;
                this.OnPropertyChanged("DivideCount");
            }
        }

        public bool IsEnabled
        {
            get { return this._isEnabled; }
            set
            {
                this._isEnabled = value;
                this.OnPropertyChanged("IsEnabled");
            }
        }

        public DateTime DateFrom
        {
            get { return this._dateFrom; }
            set
            {
                this._dateFrom = value;
                this.OnPropertyChanged("DateFrom");
            }
        }

        public string Pair
        {
            get { return this._pair; }
            set
            {
                this._pair = value;
                this.OnPropertyChanged("Pair");
            }
        }

        public double Pips
        {
            get { return this._pips; }
            set
            {
                this._pips = value;
                this.OnPropertyChanged("Pips");
            }
        }

        public double Lot
        {
            get { return this._lot; }
            set
            {
                this._lot = value;
                this.OnPropertyChanged("Lot");
            }
        }

        public double Profit
        {
            get { return this._profit; }
            set
            {
                this._profit = value;
                this.OnPropertyChanged("Profit");
            }
        }


        /// <summary>
        /// Neither constructor assigns it, so it stays null until a caller sets a collection.
        /// </summary>
        public ObservableCollection<ImportTradeScore> TradeScoreList { get; set; }

        public ImportTradeInfo(int id, DateTime dateFrom, double pips, double lot, double profit, int divideCount = 1, string pair = "")
        {
            this.IsEnabled = true;
            this.isValid = true;
            this.ID = id;
            this.IsChecked = false;
            this.DivideCount = divideCount;
            this.DateFrom = dateFrom;
            this.Pair = pair;
            this.Pips = pips;
            this.Lot = lot;
            this.Profit = profit;
        }

        /// <summary>
        /// DivideCount stays 0 and Pair stays null here, because neither is assigned, unlike the
        /// full constructor's defaults of 1 and an empty string.
        /// </summary>
        public ImportTradeInfo()
        {
            this.IsEnabled = false;
            this.isValid = false;
            this.ID = 0;
            this.IsChecked = false;
            this.DateFrom = DateTime.MinValue;
            this.Pips = 0;
            this.Lot = 0;
            this.Profit = 0;
        }
    }
}
