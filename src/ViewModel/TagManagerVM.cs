/*
 * Backs the tag manager window, which lists nine tag groups and lets the user rename groups and
 * add, rename or delete tags. The constructor reads each group's name and tags through
 * tagXMLManager into GroupList and TagListList, whose indexes match the group numbers 0 to 8. Each
 * edit shows an InputDialog or a confirmation, writes the group's whole tag list back with
 * tagXMLManager.setTag, and then updates the bound collections. Renames and deletes also update
 * saved trades through TradeXMLManager, and searchBookmarkTag blocks both for tags used by a
 * bookmarked search.
 */
using ZalveLia.Command;
using ZalveLia.ControlWindows;
using ZalveLia.Resources;
using ZalveLia.UControl;
using ZalveLia.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace ZalveLia.ViewModel
{
    public class TagManagerVM : ViewModelBaseBase
    {

        private ObservableCollection<string> _groupList;
        /// <summary>
        /// Array of nine per-group lists. Assigning one element does not go through the setter, so
        /// code that does so raises the TagListList notification itself.
        /// </summary>
        private ObservableCollection<TagPart>[] _tagListList;

        public System.Windows.GridLength BigListBoxHeight { get; set; }

        public TagDeleteCommand TagDeleteCommand { get; set; }

        public TagChangeCommand TagChangeCommand { get; set; }

        public DelegateCommand<int> TagAddCommand { get; set; }

        public DelegateCommand<int> GroupEditCommand { get; set; }

        public DelegateCommand OpenHelpCommand { get; set; }

        public Action CloseWindow { get; set; }

        /// <summary>
        /// Built from the current dataPath on each read, so a changed data folder is picked up
        /// without creating a new view model.
        /// </summary>
        public string fpath { get { return Properties.Settings.Default.dataPath + "/bookmarklists.xml"; } }

        public ObservableCollection<string> GroupList
        {
            get { return this._groupList; }
            set
            {
                this._groupList = value;
                this.OnPropertyChanged("GroupList");
            }
        }

        public ObservableCollection<TagPart>[] TagListList
        {
            get { return this._tagListList; }
            set
            {
                this._tagListList = value;
                this.OnPropertyChanged("TagListList");
            }
        }


        /// <summary>
        /// The dialog opens filled with the current group name, and in group mode checkTag rejects
        /// only an empty string. The file is written first with the group's current tag names, and
        /// GroupList changes only if setTag does not throw.
        /// </summary>
        public void GroupChange(int idx)
        {
            try
            {
                InputDialogVM inputDialogVM = new InputDialogVM(inputMode.group, this.GroupList[idx]);
                InputDialog inputDialogWindow = new InputDialog();
                inputDialogWindow.DataContext = inputDialogVM;
                bool? result = inputDialogWindow.ShowDialog();

                if (result == true)
                {
                    tagXMLManager.setTag(idx, inputDialogVM.Text, this.TagListList[idx].Select(x => x.Name).ToList());
                    this.GroupList[idx] = inputDialogVM.Text;
                }
            }
            catch (TagFileException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                // A TagFileException closes the whole window, while a TagXMLException only shows
                // its message and leaves the window open.
                this.CloseWindow.Invoke();
            }
            catch (TagXMLException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        public void TagAdd(int idx)
        {
            try
            {
                // Starts empty. In tagAdd mode, InputDialogVM.checkTag rejects an empty name and
                // any name already present in any group.
                InputDialogVM inputDialogVM = new InputDialogVM(inputMode.tagAdd, "");
                InputDialog inputDialogWindow = new InputDialog();
                inputDialogWindow.DataContext = inputDialogVM;
                bool? result = inputDialogWindow.ShowDialog();

                if (result == true)
                {
                    // The shared command properties are replaced with commands bound to this group
                    // index, and the new TagPart captures them, so its buttons act on group idx.
                    this.TagDeleteCommand = new TagDeleteCommand(this, idx);
                    this.TagChangeCommand = new TagChangeCommand(this, idx);

                    // The new tag is added to a copy, so the file is written before the bound
                    // collection changes; if setTag throws, the list on screen stays as it was.
                    ObservableCollection<TagPart> list = new ObservableCollection<TagPart>(this.TagListList[idx]);

                    TagPart tagPart = new TagPart(inputDialogVM.Text, this.TagDeleteCommand, this.TagChangeCommand);
                    list.Add(tagPart);
                    tagXMLManager.setTag(idx, this.GroupList[idx], list.Select(x => x.Name).ToList());
                    this.TagListList[idx].Add(tagPart);
                }
            }
            catch (TagFileException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                this.CloseWindow.Invoke();
            }
            catch (TagXMLException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

        }

        public void TagDelete(int idx, TagPart tag)
        {
            try
            {
                // Nothing happens unless the user presses OK, and the bookmark check then runs
                // before any write.
                if (System.Windows.Forms.MessageBox.Show("すべてのトレード情報から、タグ「" + tag.Name + "」が削除されます", "メッセージ", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.OK)
                {
                    if (searchBookmarkTag(tag.Name))
                    {
                        System.Windows.Forms.MessageBox.Show("お気に入り検索にタグ「" + tag.Name + "」が含まれています。タグを削除はできません。", "メッセージ", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        // As in TagAdd, the file is written from a copy first, so the bound list
                        // and saved trades change only after setTag succeeds.
                        ObservableCollection<TagPart> list = new ObservableCollection<TagPart>(this.TagListList[idx]);
                        list.Remove(tag);
                        tagXMLManager.setTag(idx, this.GroupList[idx], list.Select(x => x.Name).ToList());

                        this.TagListList[idx].Remove(tag);
                        this.OnPropertyChanged("TagListList");
                        // Saved trade records are updated last, after both the tag file and the
                        // bound list have dropped the tag.
                        TradeXMLManager.DeleteTag(tag.Name);
                    }
                }
            }
            catch (TagFileException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                this.CloseWindow.Invoke();
            }
            catch (TagXMLException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

        }

        public void TagChange(int idx, TagPart tag)
        {
            try
            {
                // The position is taken before the dialog opens, so the renamed TagPart can
                // replace the original in the same slot.
                int tagIndex = TagListList[idx].IndexOf(tag);


                InputDialogVM inputDialogVM = new InputDialogVM(inputMode.tagChange, tag.Name);
                InputDialog inputDialogWindow = new InputDialog();
                inputDialogWindow.DataContext = inputDialogVM;
                bool? result = inputDialogWindow.ShowDialog();

                // The bookmark check uses the old name and runs only after the user has confirmed
                // a new one. A cancelled dialog falls into the else branch and changes nothing.
                if (result == true && searchBookmarkTag(tag.Name))
                {
                    System.Windows.Forms.MessageBox.Show("お気に入り検索にタグ「" + tag.Name + "」が含まれています。タグを変更できません。", "メッセージ", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation);

                }
                else
                {
                    if (result == true)
                    {
                        ObservableCollection<TagPart> tagParts = TagListList[idx];
                        // Writes the group's list with the edited tag, matched by reference,
                        // swapped for the new name; for example, renaming B to D in [A, B, C]
                        // writes [A, D, C].
                        tagXMLManager.setTag(idx, this.GroupList[idx], tagParts.Select(x => x == tag ? inputDialogVM.Text : x.Name).ToList());
                        tag.Name = inputDialogVM.Text;
                        // A new TagPart with the same commands replaces the old one in place. The
                        // array slot then gets a fresh copy of the list, and TagListList is raised
                        // by hand because assigning an array element bypasses the setter.
                        tagParts[tagIndex] = new TagPart(tag.Name, tag.TagDeleteCommanda, tag.TagChangeCommanda);
                        this.TagListList[idx] = new ObservableCollection<TagPart>(tagParts);
                        this.OnPropertyChanged("TagListList");

                        // TextOld still holds the name given to the dialog's constructor, so saved
                        // trades are renamed from the old tag to the new one.
                        TradeXMLManager.ChangeTag(inputDialogVM.TextOld, inputDialogVM.Text);
                    }
                }

            }
            catch (TagFileException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                this.CloseWindow.Invoke();
            }
            catch (TagXMLException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        public bool searchBookmarkTag(string tag)
        {
            // When no bookmark file exists, the method reports that no tag is bookmarked.
            if (File.Exists(fpath))
            {
                XDocument doc = XDocument.Load(fpath);
                IEnumerable<XElement> blist = doc.Element("bookmarklist").Elements();
                // Looks at the bookmark elements whose id attribute is 1 to 4, reads each one's
                // tageqList children, and returns true as soon as one holds the exact tag name.
                for (int num = 1; num <= 4; num++)
                {
                    if (blist.Where(s => s.Attribute("id").Value == num.ToString()).FirstOrDefault().Element("tageqList").Elements().Select(s => s.Value).ToList().Contains(tag))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        public void OpenHelp()
        {
            System.Diagnostics.Process.Start("https://help.example/add-tags/");
        }

        public TagManagerVM()
        {
            try
            {
                this.BigListBoxHeight = new System.Windows.GridLength(16, System.Windows.GridUnitType.Star);
                this.GroupList = new ObservableCollection<string>();
                // Filled one index per group and only then assigned to TagListList, so the setter
                // raises a single notification for the whole array.
                ObservableCollection<TagPart>[] groupTagParts = new ObservableCollection<TagPart>[9];


                for (int i = 0; i < 9; i++)
                {

                    // These commands take the group index as their parameter, so they are not tied
                    // to a group; only the instances from the last pass are kept.
                    this.TagAddCommand = new DelegateCommand<int>(this.TagAdd);
                    this.GroupEditCommand = new DelegateCommand<int>(this.GroupChange);

                    this.GroupList.Add(tagXMLManager.getGroup(i));

                    // タグリスト TagListList
                    List<string> tags = tagXMLManager.getTag(i);
                    ObservableCollection<TagPart> tagParts = new ObservableCollection<TagPart>();

                    foreach (string tg in tags)
                    {
                        // Each tag gets its own pair of commands fixed to group i, and the shared
                        // properties end up holding the pair made for the last tag read.
                        this.TagDeleteCommand = new TagDeleteCommand(this, i);
                        this.TagChangeCommand = new TagChangeCommand(this, i);

                        tagParts.Add(new TagPart(tg, this.TagDeleteCommand, this.TagChangeCommand));
                    }
                    groupTagParts[i] = tagParts;
                }
                this.TagListList = groupTagParts;

                this.OpenHelpCommand = new DelegateCommand(this.OpenHelp);
            }
            catch (TagFileException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                // Every failure shows its message and is then rethrown as TagManagerOpenException,
                // so construction fails and no half-built instance is returned.
                throw new TagManagerOpenException();
            }
            catch (TagXMLException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                throw new TagManagerOpenException();
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                throw new TagManagerOpenException();
            }
           

        }
    }

    /// <summary>
    /// Thrown by the TagManagerVM constructor; its Message field holds a fixed notice that the tag
    /// manager failed to start.
    /// </summary>
    public class TagManagerOpenException: Exception
    {
        public string Message = "タグ　マネージャーの起動に失敗しました。";
        public TagManagerOpenException()
        {

        }
    }
}
