/*
 * Backs a single-line input dialog used for group names, new tags and tag renames. The constructor
 * picks the prompt from the mode and stores the starting text in both Text and TextOld, so TextOld
 * keeps the value from before editing. checkTag validates the entered text: to reject it, it shows
 * a message box and returns false. It relies on tagSearch, which scans the tag lists read through
 * tagXMLManager, to find duplicate tag names.
 */
using ZalveLia.Resources;
using ZalveLia.Util;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ZalveLia.ViewModel
{
    class InputDialogVM : ViewModelBaseBase
    {
        
        private string _message;
        private string _textOld;
        private string _text;
        private inputMode _mode;

        public string Message
        {
            get { return this._message; }
            set
            {
                this._message = value;
                this.OnPropertyChanged("Message");
            }
        }

        public string TextOld
        {
            get { return this._textOld; }
            set
            {
                this._textOld = value;
                this.OnPropertyChanged("TextOld");
            }
        }

        public string Text
        {
            get { return this._text; }
            set
            {
                this._text = value;
                this.OnPropertyChanged("Text");
            }
        }

        public inputMode Mode
        {
            get { return this._mode; }
            set
            {
                this._mode = value;
                this.OnPropertyChanged("Mode");
            }
        }

        public bool checkTag()
        {
            // Equals is called on Text itself, so Text must not be null here; the constructor
            // gives it "" when no text is passed.
            if (this.Text.Equals(""))
            {
                if (this.Mode == inputMode.group)
                {
                    System.Windows.Forms.MessageBox.Show("グループ名は空文字では登録できません。",Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("タグ名は空文字では登録できません。");
                }
                return false;
            }

            // Group names skip the duplicate check, so two groups may share a name; only tags must
            // be unique.
            if (this.Mode == inputMode.group)
            {
                return true;
            }

            if (tagSearch(this.Text))
            {
                System.Windows.Forms.MessageBox.Show("すでに同名のタグが存在します。同名のタグは複数登録することはできません。", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // A rename reaches this point only after passing the duplicate check. The user must
            // then confirm that the change applies to every saved trade, and Cancel returns false.
            if(this.Mode == inputMode.tagChange)
            {
                if (System.Windows.Forms.MessageBox.Show("すべての保存済みトレード情報のタグ「" + this.TextOld + "」が「" + this.Text + "」に変更になります。", Caption.confirm, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.OK)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
           
            return true;
        }


        private bool tagSearch(string tag)
        {
            // Scans groups 0 through 8 and returns true at the first group whose tag list holds
            // the exact string, using List.Contains with default, case-sensitive string equality.
            for (int i = 0; i < 9; i++)
            {
                if(tagXMLManager.getTag(i).Contains(tag))
                {
                    return true;
                }
            }

            return false;
        }


        public InputDialogVM(inputMode mode,string text = "")
        {
            this.Mode = mode;

            if (mode == inputMode.group)
            {
                this.Message = "グループ名を入力してください（最大15文字）";
            }
            else
            {
                this.Message = "タグを入力してください（最大15文字）";
            }
            this.Text = text;
            this.TextOld = text;
        }
       
    }
}
