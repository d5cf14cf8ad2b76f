/*
 * Two commands pass the TagPart they receive to TagManagerVM's TagDelete or TagChange, together
 * with a group index fixed when the command is built. TagSettingVM holds a group list and nested
 * tag collections, and each setter raises a change notification.
 */
using ZalveLia.UControl;
using System.Collections.ObjectModel;

namespace ZalveLia.ViewModel
{
    public class TagDeleteCommand : Command.CommandBase
    {
        TagManagerVM tagManagerVM;
        int IDX;   //どのグループの削除を行うのかを指示する

        /// <summary>
        /// Each command instance is bound to one index, so a separate instance is needed for each
        /// group.
        /// </summary>
        public TagDeleteCommand(TagManagerVM p_tagManagerVM, int iDX)
        {
            tagManagerVM = p_tagManagerVM;
            IDX = iDX;
        }

        public override void Execute(object parameter)
        {
            // Any other parameter, including null, is ignored, and the command does nothing.
            if(parameter is TagPart tagpart)
            {
                tagManagerVM.TagDelete(IDX, tagpart) ;
            }

        }
    }

    public class TagChangeCommand : Command.CommandBase
    {
        TagManagerVM tagManagerVM;
        int IDX;   //どのグループの変更を行うのかを指示する

        public TagChangeCommand(TagManagerVM p_tagManagerVM, int iDX)
        {
            tagManagerVM = p_tagManagerVM;
            IDX = iDX;
        }

        public override void Execute(object parameter)
        {
            if (parameter is TagPart tagpart)
            {
                tagManagerVM.TagChange(IDX, tagpart);
            }

        }
    }

    /// <summary>
    /// タグ設定画面のビューモデル
    /// </summary>
    public class TagSettingVM: ViewModelBase
    {
        /// <summary>
        /// グループリスト
        /// </summary>
        public string[] groups { get { return _groups; } set { _groups = value; OnPropertyChanged("groups"); } }
        private string[] _groups;

        /// <summary>
        /// タグ
        /// </summary>
        public ObservableCollection<ObservableCollection<string>> Tags
        {
            get { return _tags; }
            set { _tags = value; OnPropertyChanged("Tags"); }
        }
        private ObservableCollection<ObservableCollection<string>> _tags;


        /// <summary>
        /// Assigning through the property raises the Tags notification, while groups stays null
        /// until something sets it.
        /// </summary>
        public TagSettingVM(ObservableCollection<ObservableCollection<string>> tags) 
        {
            Tags = tags;
        }
    }
}
