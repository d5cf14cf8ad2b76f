/*
 * Holds one set of filter criteria for data binding: a date mode, a date range, from/to bounds for
 * pips, lot and profit, and a tag expression. Each bound exists twice, as a typed property and as
 * a text property. Setting the text re-parses it into the typed value, so bound input keeps both
 * forms in step. Unparsable numeric text becomes the LogicalMark.NO_VALUE number, and unparsable
 * dates become DateTime.MinValue. Both constructors assign through the property setters, so those
 * setters decide the final state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalveLia.Resources;

namespace ZalveLia.ViewModel
{
    public class BookmarkInfo : ViewModelBaseBase
    {
        // 日付の抽出方法
        private DateType _dateType;

        // 日付の抽出方法(文字列)
        private string _dateTypeStr;



        // 抽出日付(開始)(文字列)
        private string _dateFromStr;

        // 抽出日付(終了)(文字列)
        private string _dateToStr;

        // pips(開始)(文字列)
        private string _pipsFromStr;

        // pips(終了)(文字列)
        private string _pipsToStr;

        // lot(開始)(文字列)
        private string _lotFromStr;

        // lot(終了)(文字列)
        private string _lotToStr;

        // profit(開始)(文字列)
        private string _profitFromStr;

        // profit(終了)(文字列)
        private string _profitToStr;

        // 抽出条件にヒットするタグのリスト
        private ObservableCollection<string> _tagList;

        // タグの抽出条件式(文字列)
        private string _tagEquationStr;

        // 何も設定されていない場合
        private double noval = Double.Parse(LogicalMark.NO_VALUE);
        /// <summary>
        /// Field initializers run before either constructor body, so noval and novalStr are ready
        /// when the constructors call the text setters.
        /// </summary>
        private string novalStr = LogicalMark.NO_VALUE;




        /// <summary>
        /// Typed constructor. Only the date mode and the two dates get their text forms here; the
        /// pips, lot and profit text properties and the tag list are not assigned.
        /// </summary>
        public BookmarkInfo(DateType p_dateType, DateTime p_dateFrom, DateTime p_dateTo, double p_pipsFrom, double p_pipsTo, double p_lotFrom, double p_lotTo, double p_profitFrom, double p_profitTo)
        {
            // Going through the DateType setter also fills DateTypeStr, e.g. DateType.LASTWEEK
            // gives "lastWeek".
            this.DateType   = p_dateType;
            this.dateFrom   = p_dateFrom;
            this.dateTo     = p_dateTo;
            this.pipsFrom   = p_pipsFrom;
            this.pipsTo     = p_pipsTo;
            this.lotFrom    = p_lotFrom;
            this.lotTo      = p_lotTo;
            this.profitFrom = p_profitFrom;
            this.profitTo   = p_profitTo;
            // Passing a date-only string through DateFromStr re-parses it, so the dateFrom
            // assigned above is overwritten with midnight of the same day and any time of day in
            // p_dateFrom is lost. The "/" in the pattern is the current culture's date separator,
            // matching the setter's TryParse.
            this.DateFromStr = p_dateFrom.ToString("yyyy/MM/dd");
            this.DateToStr = p_dateTo.ToString("yyyy/MM/dd");
        }


        /// <summary>
        /// String constructor for criteria kept as text, with NO_VALUE marking an unset numeric
        /// bound.
        /// </summary>
        public BookmarkInfo(string p_dateTypeStr, string p_dateFromStr, string p_dateToStr, string p_pipsFromStr, string p_pipsToStr, string p_lotFromStr, string p_lotToStr, string p_profitFromStr, string p_profitToStr, List<string> tagList)
        {
            // Comparisons are exact and case-sensitive, and a null p_dateTypeStr throws. A string
            // matching none of these skips the DateType setter, so DateType keeps its default.
            if (p_dateTypeStr.Equals("fixed"))
            {
                this.DateType = DateType.ANYDAY;
            }
            else if (p_dateTypeStr.Equals("lastYear"))
            {
                this.DateType = DateType.LASTYEAR;
            }
            else if (p_dateTypeStr.Equals("lastMonth"))
            {
                this.DateType = DateType.LASTMONTH;
            }
            else if (p_dateTypeStr.Equals("thisMonth"))
            {
                this.DateType = DateType.THISMONTH;
            }
            else if (p_dateTypeStr.Equals("lastWeek"))
            {
                this.DateType = DateType.LASTWEEK;
            }
            else if (p_dateTypeStr.Equals("thisWeek"))
            {
                this.DateType = DateType.THISWEEK;
            }

            // Parse throws FormatException on bad text, so every bound must be parseable here even
            // though the text setters below would tolerate it. Those setters then reassign these
            // same values.
            this.dateFrom   = DateTime.Parse(p_dateFromStr);
            this.dateTo     = DateTime.Parse(p_dateToStr);
            this.pipsFrom   = Double.Parse(p_pipsFromStr);
            this.pipsTo     = Double.Parse(p_pipsToStr);
            this.lotFrom    = Double.Parse(p_lotFromStr);
            this.lotTo      = Double.Parse(p_lotToStr);
            this.profitFrom = Double.Parse(p_profitFromStr);
            this.profitTo   = Double.Parse(p_profitToStr);
            // Replaces what the DateType setter wrote with the input as given, so an unrecognised
            // mode string is kept unchanged.
            this.DateTypeStr = p_dateTypeStr;
            this.DateFromStr = this.dateFrom.ToString("yyyy/MM/dd");
            this.DateToStr = this.dateTo.ToString("yyyy/MM/dd");
            // A NO_VALUE bound is shown as an empty box. "" then fails TryParse in the setter,
            // which stores noval again, so pipsFrom ends the same either way. Any other string is
            // kept as typed and re-parsed.
            this.PipsFromStr = p_pipsFromStr.Equals(novalStr) ? "" : p_pipsFromStr;
            this.PipsToStr = p_pipsToStr.Equals(novalStr) ? "" : p_pipsToStr;
            this.LotFromStr = p_lotFromStr.Equals(novalStr) ? "" : p_lotFromStr;
            this.LotToStr = p_lotToStr.Equals(novalStr) ? "" : p_lotToStr;
            this.ProfitFromStr = p_profitFromStr.Equals(novalStr) ? "" : p_profitFromStr;
            this.ProfitToStr = p_profitToStr.Equals(novalStr) ? "" : p_profitToStr;

            // Copies the list into a new collection, so later changes to tagList do not reach
            // TagList; a null tagList throws ArgumentNullException. The TagList setter already
            // builds TagEquationStr.
            this.TagList    = new ObservableCollection<string>(tagList);
            // Rebuilds the expression from the same tokens, giving the same text the setter
            // produced. Each append goes through the private setter, so OnPropertyChanged is
            // called once per token.
            TagEquationStr = "";
            foreach(string tag in tagList)
            {
                // Tokens are matched against the LogicalMark operator values by exact string
                // equality; a null entry throws.
                if (tag.Equals(LogicalMark.LEFTPSIS))
                {
                    TagEquationStr += "( ";
                }
                else if (tag.Equals(LogicalMark.RIGHTPSIS))
                {
                    TagEquationStr += ") ";
                }
                else if (tag.Equals(LogicalMark.AND))
                {
                    TagEquationStr += "AND ";
                }
                else if (tag.Equals(LogicalMark.OR))
                {
                    TagEquationStr += "OR ";
                }
                else if (tag.Equals(LogicalMark.NOT))
                {
                    TagEquationStr += "NOT ";
                }
                else
                {
                    // Any other token is treated as a tag name. Every token gets one trailing
                    // space, so [LEFTPSIS, "fx", OR, "stock", RIGHTPSIS] gives "( fx OR stock ) ".
                    TagEquationStr = TagEquationStr + tag + " ";
                }
            }
        }




        // 抽出日付(開始)
        public DateTime dateFrom { get; set; }

        // 抽出日付(終了)
        public DateTime dateTo { get; set; }

        // pips(開始)
        public double pipsFrom { get; set; }

        // pips(終了)
        public double pipsTo { get; set; }

        // lot(開始)
        public double lotFrom { get; set; }

        // lot(終了)
        public double lotTo { get; set; }

        // profit(開始)
        public double profitFrom { get; set; }

        // profit(終了)
        public double profitTo { get; set; }

        // 日付の抽出方法
        public DateType DateType
        {
            get { return _dateType; }
            // Maps the enum to the text key the string constructor reads, so the pair round-trips
            // through DateTypeStr.
            set
            {
                if (value.Equals(DateType.LASTMONTH))
                {
                    DateTypeStr = "lastMonth";
                }
                else if(value.Equals(DateType.LASTWEEK))
                {
                    DateTypeStr = "lastWeek";
                }
                else if(value.Equals(DateType.THISMONTH))
                {
                    DateTypeStr = "thisMonth";
                }
                else if(value.Equals(DateType.THISWEEK))
                {
                    DateTypeStr = "thisWeek";
                }
                else if(value.Equals(DateType.LASTYEAR))
                {
                    DateTypeStr = "lastYear";
                }
                else
                {
                    // ANYDAY and any unlisted enum value land here as "fixed", which the string
                    // constructor maps back to ANYDAY.
                    DateTypeStr = "fixed";
                }
                _dateType = value;
            }
        }

        // 日付の抽出方法(文字列)
        public string DateTypeStr
        {
            get { return _dateTypeStr; }
            set { _dateTypeStr = value; }
        }

        // 抽出日付(開始)(文字列)
        public string DateFromStr
        {
            get { return _dateFromStr; }
            set
            {
                _dateFromStr = value;

                DateTime d;
                // Empty or unparsable text sets dateFrom to DateTime.MinValue instead of throwing,
                // while the text stays as entered. The notification is sent in both cases.
                if (!DateTime.TryParse(value, out d))
                {
                    this.dateFrom = DateTime.MinValue;
                }
                else
                {
                    this.dateFrom = d;
                }

                OnPropertyChanged("DateFromStr");
            }
        }

        // 抽出日付(終了)(文字列)
        public string DateToStr
        {
            get { return _dateToStr; }
            set
            {
                _dateToStr = value;

                DateTime d;
                // Same rule as DateFromStr: bad text leaves dateTo at DateTime.MinValue.
                if (!DateTime.TryParse(value, out d))
                {
                    this.dateTo = DateTime.MinValue;
                }
                else
                {
                    this.dateTo = d;
                }
                OnPropertyChanged("DateToStr");
            }
        }

        // pips(開始)(文字列)
        public string PipsFromStr
        {
            get { return _pipsFromStr; }
            set
            {
                _pipsFromStr = value;
                double d;
                // Empty or non-numeric text such as "" or "abc" sets pipsFrom to noval, so an
                // empty box means no bound. Parsing uses the current culture.
                if (!Double.TryParse(value, out d))
                {
                    this.pipsFrom = noval;
                }
                else
                {
                    this.pipsFrom = d;
                }
                OnPropertyChanged("PipsFromStr");
            }
        }

        // pips(終了)(文字列)
        public string PipsToStr
        {
            get { return _pipsToStr; }
            set
            {
                _pipsToStr = value;
                double d;
                // Same rule as PipsFromStr; the raw text is stored before parsing.
                if (!Double.TryParse(value, out d))
                {
                    this.pipsTo = noval;
                }
                else
                {
                    this.pipsTo = d;
                }
                OnPropertyChanged("PipsToStr");
            }
        }

        // lot(開始)(文字列)
        public string LotFromStr
        {
            get { return _lotFromStr; }
            set
            {
                _lotFromStr = value;
                double d;
                if (!Double.TryParse(value, out d))
                {
                    // Unparsable lot text falls back to noval, as for pips.
                    this.lotFrom = noval;
                }
                else
                {
                    this.lotFrom = d;
                }
                OnPropertyChanged("LotFromStr");
            }
        }

        // lot(終了)(文字列)
        public string LotToStr
        {
            get { return _lotToStr; }
            set
            {
                _lotToStr = value;
                double d;
                if (!Double.TryParse(value, out d))
                {
                    this.lotTo = noval;
                }
                else
                {
                    this.lotTo = d;
                }
                OnPropertyChanged("LotToStr");
            }
        }

        // profit(開始)(文字列)
        public string ProfitFromStr
        {
            get { return _profitFromStr; }
            set
            {
                _profitFromStr = value;
                double d;
                if (!Double.TryParse(value, out d))
                {
                    // Unparsable profit text falls back to noval, as for pips.
                    this.profitFrom = noval;
                }
                else
                {
                    this.profitFrom = d;
                }
                OnPropertyChanged("ProfitFromStr");
            }
        }

        // profit(終了)(文字列)
        public string ProfitToStr
        {
            get { return _profitToStr; }
            set
            {
                _profitToStr = value;
                double d;
                if (!Double.TryParse(value, out d))
                {
                    // Same fallback to noval for the upper profit bound.
                    this.profitTo = noval;
                }
                else
                {
                    this.profitTo = d;
                }
                OnPropertyChanged("ProfitToStr");
            }
        }


        // 抽出条件にヒットするタグのリスト
        public ObservableCollection<string> TagList
        {
            get { return this._tagList; }
            set
            {
                // The field is stored and OnPropertyChanged("TagList") is called before the
                // expression is rebuilt. A null value is stored and then throws
                // NullReferenceException in the loop. The expression follows only replacement of
                // the whole collection, not Add or Remove on it.
                this._tagList = value;
                OnPropertyChanged("TagList");
                TagEquationStr = "";
                foreach (string tag in value)
                {
                    if (tag.Equals(LogicalMark.LEFTPSIS))
                    {
                        TagEquationStr += "( ";
                    }
                    else if (tag.Equals(LogicalMark.RIGHTPSIS))
                    {
                        TagEquationStr += ") ";
                    }
                    else if (tag.Equals(LogicalMark.AND))
                    {
                        TagEquationStr += "AND ";
                    }
                    else if (tag.Equals(LogicalMark.OR))
                    {
                        TagEquationStr += "OR ";
                    }
                    else if (tag.Equals(LogicalMark.NOT))
                    {
                        TagEquationStr += "NOT ";
                    }
                    else
                    {
                        TagEquationStr = TagEquationStr + tag + " ";
                    }
                }
            }
        }


        // タグの抽出条件式(文字列)
        public string TagEquationStr
        {
            get { return this._tagEquationStr; }
            // Private, so the expression changes only through TagList assignment or the string
            // constructor.
            private set
            {
                this._tagEquationStr = value;
                OnPropertyChanged("TagEquationStr");
            }
        }
    }
}
