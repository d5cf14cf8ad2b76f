/*
 * View model for the tag search-expression editor. The expression is a list of strings whose
 * element 0 is an empty placeholder, and cursorNew is the index of the currently selected part.
 * Each edit changes cursorNew first and then reassigns TagEquationPartsInfoList. The setter of
 * that list rebuilds ModifiedTagEquationParts, so the cursor flag shown is always taken from the
 * cursor value at assignment time. Tag buttons are loaded in nine groups, and IsEquationOK checks
 * the syntax by turning the parts into a DataTable expression.
 */
using ZalveLia.Command;
using ZalveLia.UControl;
using ZalveLia.Util;
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using ZalveLia.Properties;
using System.Windows.Forms;
using System.Data;

namespace ZalveLia.ViewModel
{
    public class CreateTagSearchVM : ViewModelBaseBase
    {
        private string[] _groups;
        private ObservableCollection<string> _tagEquationPartsInfoList;
        private ObservableCollection<TagEquationPartsInfo> _modifiedTagEquationParts;
        private ObservableCollection<TagButtonPart>[] _tagButtonPartsArr;
        public DelegateCommand<string> AddTagPartsCommand
        {
            get;
            set;
        }
        public DelegateCommand TagEaquationClearCommand
        {
            get;
            set;
        }
        public DelegateCommand<string> CursorMoveCommand
        {
            get;
            set;
        }
        public DelegateCommand TagEquationDeleteCommand
        {
            get;
            set;
        }
        public DelegateCommand TagEquationOKCommand
        {
            get;
            set;
        }
        public Action CloseWindow
        {
            get;
            set;
        }
        public string[] groups
        {
            get
            {
                return _groups;
            }
            set
            {
                _groups = value;
                OnPropertyChanged("groups");
            }
        }
        /// <summary>
        /// Zero-based index into TagEquationPartsInfoList; 0 means the cursor sits on the
        /// placeholder.
        /// </summary>
        private int cursorNew
        {
            get;
            set;
        }
        /// <summary>
        /// Assigning the same list instance again is how the methods below refresh the cursor
        /// marker. The flag is recomputed from cursorNew, which must already hold its new value.
        /// </summary>
        public ObservableCollection<string> TagEquationPartsInfoList
        {
            get
            {
                return _tagEquationPartsInfoList;
            }
            set
            {

                _tagEquationPartsInfoList = value;
                ModifiedTagEquationParts = modifyEquation(value);
                OnPropertyChanged("TagEquationPartsInfoList");
            }
        }
        public ObservableCollection<TagEquationPartsInfo> ModifiedTagEquationParts
        {
            get
            {
                return _modifiedTagEquationParts;
            }
            set
            {

                _modifiedTagEquationParts = value;
                OnPropertyChanged("ModifiedTagEquationParts");
            }
        }
        /// <summary>
        /// Flags only the element whose zero-based position equals cursorNew. A cursorNew of -1 or
        /// past the end flags nothing.
        /// </summary>
        private ObservableCollection<TagEquationPartsInfo> modifyEquation(ObservableCollection<string> strings)
        {
            var retStrings = new ObservableCollection<TagEquationPartsInfo>();
            var num = 0;
            foreach (string str in strings)
            {
                var cursorFlg = false;
                if (num == cursorNew)
                {
                    cursorFlg = true;
                }
                retStrings.Add(new TagEquationPartsInfo(str, cursorFlg));
                num++;
            }
            return retStrings;
        }
        public ObservableCollection<TagButtonPart>[] tagButtonPartsArr { get => _tagButtonPartsArr; set { _tagButtonPartsArr = value; OnPropertyChanged("tagButtonPartsArr"); } }
        
        /// <summary>
        /// Lists with one element or fewer, such as the placeholder alone, are accepted without
        /// checking. Otherwise operators map to and/or/not/parentheses and every tag becomes a
        /// string comparison. For example, ["", "A", AND, "B"] builds 'USDJPY'='A'and'USDJPY'='B'.
        /// Empty strings are skipped.
        /// </summary>
        public bool IsEquationOK()
        {
            try
            {
                if (TagEquationPartsInfoList.Count() > 1)
                {
                    var detectstr = string.Empty;
                    foreach (string str in TagEquationPartsInfoList)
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
                                // When NOT follows an operand, which ends in a quote, or a closing
                                // parenthesis, "and not" is emitted. So "A NOT B" is read as A and
                                // not B rather than two operands side by side.
                                if (!detectstr.EndsWith("'") && !detectstr.EndsWith(")"))
                                {
                                    detectstr += " not";
                                }
                                else
                                {
                                    detectstr += "and not";
                                }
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
                                // Single quotes inside the tag are doubled so the tag stays one
                                // string literal in the expression.
                                detectstr += "'USDJPY'='" + str.Replace("'", "''") + "'";
                            }
                        }
                    }
                    var dt = new DataTable();
                    // Compute throws on bad syntax, and the cast throws if the result is not
                    // boolean. Either failure lands in the catch block and returns false.
                    _ = (bool)dt.Compute(detectstr, "");
                }
                return true;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("検索式が不適です。検索式を再度見直してください",Resources.Caption.exclaim,MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                return false;
            }
        }
        
        /// <summary>
        /// Resets to the single empty placeholder with the cursor on it.
        /// </summary>
        public void TagEquationClear()
        {
            try
            {
                cursorNew = 0;
                TagEquationPartsInfoList = new ObservableCollection<string>() { "" };
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Resources.Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Inserts after the current part and moves the cursor onto the new one. For example, ["",
        /// "A"] with cursor 1 and tag "B" becomes ["", "A", "B"] with cursor 2. With cursor 0 the
        /// tag goes to index 1.
        /// </summary>
        public void AddTagParts(string tag)
        {
            try
            {
                cursorNew = cursorNew + 1;
                var retList = TagEquationPartsInfoList;
                retList.Insert(cursorNew, tag);
                TagEquationPartsInfoList = retList;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Resources.Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Removes the part under the cursor and moves left. For example, ["", "A", "B"] with
        /// cursor 1 becomes ["", "B"] with cursor 0. The placeholder at 0 is never removed.
        /// </summary>
        public void TagEquationOneClear()
        {
            try
            {
                if (cursorNew != 0)
                {
                    var retList = TagEquationPartsInfoList;
                    retList.RemoveAt(cursorNew);
                    cursorNew = cursorNew - 1;
                    TagEquationPartsInfoList = retList;
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Resources.Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// "L" moves left down to 0. Any other value moves right up to the last index. The list is
        /// then reassigned unchanged so the marker is redrawn.
        /// </summary>
        public void MoveCursor(string direction)
        {
            try
            {
                if (direction.Equals("L"))
                {
                    if (cursorNew != 0)
                    {
                        var retList = TagEquationPartsInfoList;
                        cursorNew = cursorNew - 1;
                        TagEquationPartsInfoList = retList;
                    }
                }
                else
                {
                    if (cursorNew != TagEquationPartsInfoList.Count() - 1)
                    {
                        var retList = TagEquationPartsInfoList;
                        cursorNew = cursorNew + 1;
                        TagEquationPartsInfoList = retList;
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Resources.Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Reads group names and tag lists for indexes 0 to 8 from tagXMLManager. Groups and
        /// buttons are published only after all nine have loaded.
        /// </summary>
        public void load()
        {
            var gr = new string[9];
            var tbpa = new ObservableCollection<TagButtonPart>[9];
            for (var i = 0; i < 9; i++)
            {
                gr[i] = tagXMLManager.getGroup(i);
                var tagList = tagXMLManager.getTag(i);
                var tagBtnPts = new ObservableCollection<TagButtonPart>();
                foreach (string str in tagList)
                {
                    // Each button gets its own command bound to AddTagParts. The
                    // AddTagPartsCommand property is left holding the last one created.
                    AddTagPartsCommand = new DelegateCommand<string>(AddTagParts);
                    var tbp = new TagButtonPart(str, AddTagPartsCommand);
                    tagBtnPts.Add(tbp);
                }
                tbpa[i] = tagBtnPts;
            }
            groups = gr;
            tagButtonPartsArr = tbpa;

        }
        /// <summary>
        /// Any failure, including in load, shows a message box and is then turned into
        /// CreateTagSearchOpenException, so the caller learns the editor could not be built.
        /// </summary>
        public CreateTagSearchVM(List<string> p_TagEquationPartsInfoList)
        {
            try
            {
                // Set before the list so the first rebuild flags the last element. An empty list
                // gives -1, and no part is flagged.
                cursorNew = p_TagEquationPartsInfoList.Count() - 1;
                TagEquationPartsInfoList = new ObservableCollection<string>(p_TagEquationPartsInfoList);
                tagButtonPartsArr = new ObservableCollection<TagButtonPart>[9] ;
                TagEaquationClearCommand = new DelegateCommand(TagEquationClear);
                CursorMoveCommand = new DelegateCommand<string>(MoveCursor);
                TagEquationDeleteCommand = new DelegateCommand(TagEquationOneClear);
                load();
            }
            catch (TagXMLException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, Resources.Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new CreateTagSearchOpenException();
            }
            catch (TagFileException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, Resources.Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new CreateTagSearchOpenException();
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Resources.Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new CreateTagSearchOpenException();
            }
        }
       
    }
    /// <summary>
    /// Raised by the CreateTagSearchVM constructor after it has already shown its own error
    /// message; carries a fixed user-facing text in its Message field.
    /// </summary>
    public class CreateTagSearchOpenException : Exception
    {
        public string Message = "タグ条件式設定ウィンドウの起動に失敗しました。";
        public CreateTagSearchOpenException() { }
    }
    /// <summary>
    /// Holds one collection of tag buttons and raises a change notification when the collection is
    /// replaced.
    /// </summary>
    class TagSearchPartVM:ViewModelBase
    {
        private ObservableCollection<TagButtonPart> _tagButtonParts;
        public ObservableCollection<TagButtonPart> tagButtonParts { get => _tagButtonParts; set { _tagButtonParts = value;OnPropertyChanged("tagButtonParts"); } }
    }
    /// <summary>
    /// Pairs a tag's text with a command that runs AddTagParts with whatever string parameter it is
    /// executed with.
    /// </summary>
    public class TagButtonPart : ViewModelBase
    {
        private string _tag;
        private DelegateCommand<string> _addTagPartsCommand;
        public string tag { get => _tag; set { _tag = value; OnPropertyChanged("tag"); } }
        public DelegateCommand<string> AddTagPartsCommand { get => _addTagPartsCommand; set { _addTagPartsCommand = value; OnPropertyChanged("AddTagPartsCommand"); } }
        public TagButtonPart(string tag,DelegateCommand<string> command)
        {
            this.tag = tag;
            AddTagPartsCommand = command;
        }
    }
}
