/*
 * Builds the data for the tag selection window. For each of nine groups it reads the group name
 * and tags through tagXMLManager and creates one WPF CheckBox per tag. groups and
 * tagGroupCheckBoxList are filled in the same loop, so index i of each refers to the same group.
 * CheckedTags reads the boxes back and returns the names of the ticked tags.
 */
using ZalveLia.Util;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace ZalveLia.ViewModel
{
    public class TagCheckBoxWindowVM : INotifyPropertyChanged
    {
        private ObservableCollection<ObservableCollection<CheckBox>> _tagGroupCheckBoxList;
        private ObservableCollection<string> _groups;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // PropertyChanged イベントハンドラが null でなければ通知する
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }

        public TagCheckBoxWindowVM(ObservableCollection<string> checkedTags)
        {
            tagGroupCheckBoxList = new ObservableCollection<ObservableCollection<CheckBox>>();
            groups = new ObservableCollection<string>();

            for (int i = 0; i < 9; i++)
            {
                ObservableCollection<CheckBox> cb_items = new ObservableCollection<CheckBox>();
                // CheckBoxリスト
                foreach (string item in tagXMLManager.getTag(i))
                {
                    CheckBox cb = new CheckBox();
                    cb.Content = item;
                    // A null checkedTags starts every box unticked. A tag name that appears in
                    // several groups is ticked in each of them.
                    if(checkedTags != null && checkedTags.Contains(item))
                    {
                        cb.IsChecked = true;
                    }
                    else
                    {
                        cb.IsChecked = false;
                    }
                    cb_items.Add(cb);
                }
                tagGroupCheckBoxList.Add(cb_items);
                groups.Add(tagXMLManager.getGroup(i));
            }
        }

        public ObservableCollection<ObservableCollection<CheckBox>> tagGroupCheckBoxList
        {
            get { return this._tagGroupCheckBoxList; }
            set
            {
                this._tagGroupCheckBoxList = value;
                this.OnPropertyChanged("tagGroupCheckBoxList");
            }
        }

        public ObservableCollection<string> groups
        {
            get { return this._groups; }
            set
            {
                this._groups = value;
                this.OnPropertyChanged("groups");
            }
        }

        public ObservableCollection<string> CheckedTags
        {
            get
            {
                List<string> checkedTags = new List<string>();

                foreach (ObservableCollection<CheckBox> items in this._tagGroupCheckBoxList)
                {
                    // IsChecked is a nullable bool, so comparing it with true skips both unchecked
                    // and indeterminate boxes.
                    List<string> tags = items.Where(x => x.IsChecked == true).Select(x => x.Content.ToString()).ToList();
                    checkedTags.AddRange(tags);
                }
                // Recomputed on every read into a new collection, ordered by group and then by
                // tag. For example, ticking B in group 0 and A in group 2 gives [B, A]; a name
                // ticked in two groups appears twice.
                return new ObservableCollection<string>(checkedTags);
            }
        }
    }
}
