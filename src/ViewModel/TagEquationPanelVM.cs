/*
 * View model for a panel that displays a saved tag search expression. The raw parts in
 * tagEquationSettingParts are turned into display items, with operators shown as fixed green text
 * and tags in black, plus an optional arrow marker under the cursor position. Only assigning
 * tagEquationSettingParts rebuilds the display list. Changing cursor or isArrowVisible alone does
 * not redraw the marker until the parts are assigned again.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Linq;
using ZalveLia.Command;
using ZalveLia.Properties;
using ZalveLia.ViewModel;
using System.Data;

namespace ZalveLia.ViewModel
{
    public class TagEquationPanelVM : ViewModelBaseBase
    {
        private ObservableCollection<string> _tagEquationSettingParts;
        private ObservableCollection<equationPartsInfo> _modifiedTagEquationParts;
        private bool _isArrowVisible;
        private int _cursor;
        private bool cursorDisplay;
        public bool isArrowVisible
        {
            get
            {
                return _isArrowVisible;
            }
            set
            {
                _isArrowVisible = value;
                OnPropertyChanged("isArrowVisible");
            }
        }
        /// <summary>
        /// The setter reads isArrowVisible and cursor, so they must be set before the parts for the
        /// marker to appear where expected.
        /// </summary>
        public ObservableCollection<string> tagEquationSettingParts
        {
            get
            {
                return _tagEquationSettingParts;
            }
            set
            {

                _tagEquationSettingParts = value;
                modifiedTagEquationParts =  modifyEquation(value);
                OnPropertyChanged("tagEquationSettingParts");
            }
        }
        public ObservableCollection<equationPartsInfo> modifiedTagEquationParts
        {
            get
            {
                return _modifiedTagEquationParts;
            }
            set
            {
                
                _modifiedTagEquationParts = value;
                OnPropertyChanged("modifiedTagEquationParts");
            }
        }
        /// <summary>
        /// One-based position of the marked part, unlike the zero-based cursor in
        /// CreateTagSearchVM.
        /// </summary>
        public int cursor
        {
            get
            {
                return _cursor;
            }
            set
            {
                _cursor = value;
                OnPropertyChanged("cursor");
            }
        }
        /// <summary>
        /// The parts are assigned while cursor is still 0 and the arrow is hidden, so no marker is
        /// built. The cursor is then placed on the last part without rebuilding.
        /// </summary>
        public TagEquationPanelVM(ObservableCollection<string> p_tagEquationSettingParts) 
        {
            tagEquationSettingParts = p_tagEquationSettingParts;
            cursor = tagEquationSettingParts.Count();
        }
        
        /// <summary>
        /// Counting starts at 1 to match the one-based cursor. For example, cursor 2 marks the
        /// second part.
        /// </summary>
        private ObservableCollection<equationPartsInfo> modifyEquation(ObservableCollection<string> strings)
        {
            var retStrings = new ObservableCollection<equationPartsInfo>();
            var num = 1;
            foreach (string str in strings)
            {
                var cursorFlg = false;
                if (isArrowVisible && num == cursor)
                {
                    cursorFlg = true;
                }
                // Resource operator strings are replaced by fixed display text, and any other
                // string is shown as-is as a tag.
                if (str.Equals(Properties.Resources.AND))
                {
                    retStrings.Add(new equationPartsInfo("AND", "Green", cursorFlg));
                }
                else if (str.Equals(Properties.Resources.OR))
                {
                    retStrings.Add(new equationPartsInfo("OR", "Green", cursorFlg));
                }
                else if (str.Equals(Properties.Resources.NOT))
                {
                    retStrings.Add(new equationPartsInfo("NOT", "Green", cursorFlg));
                }
                else if (str.Equals(Properties.Resources.LEFTPSIS))
                {
                    retStrings.Add(new equationPartsInfo("(", "Green", cursorFlg));
                }
                else if (str.Equals(Properties.Resources.RIGHTPSIS))
                {
                    retStrings.Add(new equationPartsInfo(")", "Green", cursorFlg));
                }
                else
                {
                    retStrings.Add(new equationPartsInfo(str, "Black", cursorFlg));
                }
                num++;
            }
            return retStrings;
        }
        /// <summary>
        /// Validates only when at least one non-empty part exists. Unlike CreateTagSearchVM, NOT is
        /// always emitted as a bare "not", so "A NOT B" becomes two operands joined only by not.
        /// </summary>
        public bool isEquationOK()
        {
            try
            {
                if (tagEquationSettingParts.Any(x => !x.Equals("")))
                {
                    var detectstr = string.Empty;
                    foreach (string str in tagEquationSettingParts)
                    {
                        if (!str.Equals(""))
                        {
                            if (str.Equals(Properties.Resources.AND))
                            {
                                detectstr += "and";
                            }
                            else if (str.Equals(Properties.Resources.OR))
                            {
                                detectstr += "or";
                            }
                            else if (str.Equals(Properties.Resources.NOT))
                            {
                                detectstr += "not";
                            }
                            else if (str.Equals(Properties.Resources.LEFTPSIS))
                            {
                                detectstr += "(";
                            }
                            else if (str.Equals(Properties.Resources.RIGHTPSIS))
                            {
                                detectstr += ")";
                            }
                            else
                            {
                                detectstr += "'USDJPY'='" + str.Replace("'", "''") + "'";
                            }
                        }
                    }
                    var dt = new DataTable();
                    // A syntax error or a non-boolean result throws, and the catch block shows a
                    // message and returns false.
                    _ = (bool)dt.Compute(detectstr, "");
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("検索式が不適です。検索式を再度見直してください");
                return false;
            }
        }
        
    }
	/// <summary>
	/// One display item: the text, its colour name, and an arrow line used as a marker beneath it.
	/// </summary>
	public class equationPartsInfo : ViewModelBaseBase
	{
		private string _name;
        private string _textColor;
        private string _arrow;

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("name");
            }
        }
        public string arrow
        {
            get
            {
                return _arrow;
            }
            set
            {
                _arrow = value;
                OnPropertyChanged("arrow");
            }
        }
        public string textColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                _textColor = value;
                OnPropertyChanged("textColor");
            }
        }

        public equationPartsInfo(string name,string textColor,bool isCursor)
		{
			this.name = name;
            if (isCursor)
            {
                // Pads with one space per UTF-16 byte, which is two per character, before the
                // arrow. For example, "AND" is 6 bytes, giving six spaces followed by " ↑".
                arrow = "".PadRight(System.Text.Encoding.Unicode.GetByteCount(name)) + " ↑";
            }
            else
            {
                arrow = "";
            }
            this.textColor = textColor;
        }

	}
}
