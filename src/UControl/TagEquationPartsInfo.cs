/*
 * One display element of a tag equation, whose properties raise change notifications on every
 * assignment. The constructor turns the logical-mark strings into spaced keywords drawn in green;
 * any other text is kept as is and drawn in black. It then builds the cursor arrow line, and
 * ChangeCursor rebuilds it later.
 */
using System;
using System.Text;

namespace ZalveLia.UControl
{
    public class TagEquationPartsInfo : ViewModel.ViewModelBaseBase
    {
        // 元の数式の各要素の内容
        private string _originName;
        public string OriginName
        {
            get => _originName;
            set
            {
                _originName = value;
                OnPropertyChanged(nameof(OriginName));
            }
        }

        private string _name;
        public string name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(name));
            }
        }

        private string _arrow;
        public string arrow
        {
            get => _arrow;
            set
            {
                _arrow = value;
                OnPropertyChanged(nameof(arrow));
            }
        }

        private string _textColor;
        public string textColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                OnPropertyChanged(nameof(textColor));
            }
        }

        /// <summary>
        /// Two spaces then the arrow, appended after the padding that ChangeCursor computes.
        /// </summary>
        private string arrowStr = "  ↑";

        public TagEquationPartsInfo(string originname, bool isCursor) : base()
        {
            OriginName = originname;
            // Green is set first; only the fallback branch below overrides it with black.
            textColor = "green";
            // 字面で比較
            if (originname.Equals(ZalveLia.Resources.LogicalMark.LEFTPSIS))
            {
                name = "( ";
            }
            else if (originname.Equals(ZalveLia.Resources.LogicalMark.RIGHTPSIS))
            {
                name = ") ";
            }
            else if (originname.Equals(ZalveLia.Resources.LogicalMark.AND))
            {
                name = "AND ";
            }
            else if (originname.Equals(ZalveLia.Resources.LogicalMark.OR))
            {
                name = "OR ";
            }
            else if (originname.Equals(ZalveLia.Resources.LogicalMark.NOT))
            {
                name = "NOT ";
            }
            else
            {
                // originname must not be null, since the first Equals call above is made on it.
                // These comparisons are ordinal and case-sensitive.
                name = originname;
                textColor = "black";
            }
            // カーソルの矢印を作っておく
            ChangeCursor(isCursor);
        }

        /// <summary>
        /// Depends on name, so it must run after name is set. Changing name later does not move the
        /// arrow until this is called again.
        /// </summary>
        public void ChangeCursor(bool isCursor)
        {
            if (isCursor)
            {
                // The padding is the UTF-16 byte count, which is two per character. For "AND " (4
                // chars) that gives 8 bytes, so arrow becomes 8 spaces followed by "  ↑".
                arrow = "".PadRight(Encoding.Unicode.GetByteCount(name)) + arrowStr;
            }
            else
            {
                arrow = "";
            }
        }
    }
}
