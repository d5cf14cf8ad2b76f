/*
 * A plain data holder for one tag: its name plus optional delete and rename commands. The
 * one-argument constructor leaves both commands null, while the three-argument constructor stores
 * all three values as given.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalveLia.UControl
{
    public class TagPart
    {
        // タグ
        public string Name
        {
            get;
            set;
        }

        // タグ削除コマンド
        public ViewModel.TagDeleteCommand TagDeleteCommanda
        {
            get;
            set;
        }

        // タグ名変更コマンド
        public ViewModel.TagChangeCommand TagChangeCommanda
        {
            get;
            set;
        }

        // コンストラクタ
        public TagPart(string name)
        {
            Name = name;
        }

        public TagPart(string name, ViewModel.TagDeleteCommand tagDeleteCommand, ViewModel.TagChangeCommand tagChangeCommand)
        {
            Name = name;
            TagDeleteCommanda = tagDeleteCommand;
            TagChangeCommanda = tagChangeCommand;
        }
    }
}
