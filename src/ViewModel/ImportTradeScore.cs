/*
 * Holds one trade score row, where only IsChecked and IsEnabled raise change notifications and the
 * data values are plain auto-properties. The full constructor marks the row valid and enabled. The
 * parameterless one builds a disabled, invalid row whose ID is idMax and whose pips, lot and
 * profit are the parsed no-value marker.
 */
using ZalveLia.Resources;
using System;

namespace ZalveLia.ViewModel
{
    public class ImportTradeScore: ViewModelBaseBase
    {

        private bool _isChecked;
        private bool _isEnabled;

        private int idMax = 99999999;
        /// <summary>
        /// Parsed from LogicalMark.NO_VALUE for each new instance. Field initializers run before
        /// either constructor body, so a string that double.Parse cannot read makes every
        /// construction throw.
        /// </summary>
        private double noval = double.Parse(LogicalMark.NO_VALUE);

        public bool IsChecked
        {
            get { return this._isChecked; }
            set
            {
                this._isChecked = value;
                this.OnPropertyChanged("IsChecked");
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

        public int ID { get; set; }

        public bool isValidTrade { get; set; }

        public DateTime DateFrom { get; set; }

        public string Pair { get; set; }

        public double Pips { get; set; }

        public double Lot { get; set; }

        public double Profit { get; set; }

        public ImportTradeScore(int id, DateTime dateFrom, double pips, double lot, double profit, string pair = "")
        {
            this.ID = id;
            this.isValidTrade = true;
            this.IsEnabled = true;
            this.IsChecked = false;
            this.DateFrom = dateFrom;
            this.Pips = pips;
            this.Lot = lot;
            this.Profit = profit;
            this.Pair = pair;
        }

        public ImportTradeScore()
        {
            this.ID = idMax;
            this.isValidTrade = false;
            this.IsEnabled = false;
            this.IsChecked = false;
            this.DateFrom = DateTime.MinValue;
            this.Pips = noval;
            this.Lot = noval;
            this.Profit = noval;
        }
    }
}
