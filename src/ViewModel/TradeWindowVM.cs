/*
 * Backs the trade detail window: it holds the trade being edited, ten image slots per trade, and
 * the flags that switch the view between new entry, viewing and editing. Images live in two
 * folders. datapath holds saved images and tmppath holds a working copy. EditTrade and
 * TradeInfoReset copy saved images into tmppath, the image commands change only tmppath, and
 * SaveTrade or the closing handler move the tmppath images back over datapath. While IsEditMode is
 * true setTradeImage reads from tmppath, so the mode has to be set before images are reloaded.
 * Store and file errors become message boxes, except in the constructor, which shows the message
 * and then throws TradeWindowOpenException.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using ZalveLia.Command;
using ZalveLia.Properties;
using ZalveLia.Resources;
using ZalveLia.Util;
using ZalveLia.ViewModel;

namespace ZalveLia.ViewModel
{
    public class TradeWindowVM : ViewModelBase
    {
        #region Command
        public DelegateCommand DeleteTradeCommand { get; set; }
        public DelegateCommand MoveNextTradeCommand { get; set; }

        public DelegateCommand MovePrevTradeCommand { get; set; }

        /// <summary>
        /// Takes the index into EditTradeInfo.tradeScores that AutoInput fills from the clipboard.
        /// </summary>
        public DelegateCommand<int> AutoInputCommand { get; set; }

        public DelegateCommand AddMoreCommand { get; set; }

        public DelegateCommand EditTradeCommand { get; set; }

        public DelegateCommand SaveTradeCommand { get; set; }

        public DelegateCommand OpenTagSelectWindowCommand { get; set; }

        public DelegateCommand TradeInfoClearCommand {  get; set; }
        public DelegateCommand TradeInfoResetCommand { get; set; }
        public DelegateCommand PrintTradeCommand { get; set; }

        /// <summary>
        /// The image commands take the slot index, 0 to 9, which becomes the _N suffix of the image
        /// file name.
        /// </summary>
        public DelegateCommand<int> ImageClipBoardCommand { get; set; }

        public DelegateCommand<int> ImageAnotherWindowCommand { get; set; }

        public DelegateCommand<int> ImageDeleteCommand { get; set; }

        public DelegateCommand<int> ImageUploadCommand { get; set; }

        /// <summary>
        /// Receives the window's closing event arguments; executeClosing sets Cancel to keep the
        /// window open when a save on close fails or is refused.
        /// </summary>
        public DelegateCommand <System.ComponentModel.CancelEventArgs> ClosingCommand {  get; set; }
        #endregion

        /// <summary>
        /// Invoked by DeleteTrade after the last remaining trade of the window is deleted, so the
        /// view must assign it before that path can run.
        /// </summary>
        public Action CloseWindow { get; set; }
        public DelegateCommand OpenManualPageCommand { get; set; }


        #region "Property"
        private string _topTitle;
        public string TopTitle
        {
            get { return _topTitle; }
            set 
            { 
                _topTitle = value;
                OnPropertyChanged("TopTitle");
            }
        }

        /// <summary>
        /// Editing state: the score fields are writable and images are read from and written to
        /// tmppath rather than datapath.
        /// </summary>
        private bool _isEditMode;

        public bool IsEditMode
        {
            get { return _isEditMode; }
            set { 
                _isEditMode = value;
                OnPropertyChanged("IsEditMode");
                // IsReEditMode is derived from this flag, so its change is raised here as well.
                OnPropertyChanged("IsReEditMode");
            }
        }

        private bool _isViewMode;

        public bool IsViewMode
        {
            get { return _isViewMode; }
            set {
                _isViewMode = value;
                OnPropertyChanged("IsViewMode");
            }
        }

        /// <summary>
        /// Set after a trade created in New mode is saved once, so a later edit of it counts as a
        /// re-edit.
        /// </summary>
        private bool _isAddConfirmMode;

        public bool IsAddConfirmMode
        {
            get { return _isAddConfirmMode; }
            set
            {
                _isAddConfirmMode = value;
                OnPropertyChanged("IsAddConfirmMode");
                // IsReEditMode also depends on this flag and has no setter of its own to raise the
                // change.
                OnPropertyChanged("IsReEditMode");
            }
        }

        /// <summary>
        /// True only while editing a trade that already exists: either one reached from the search
        /// list, or a new trade that has just been saved.
        /// </summary>
        public bool IsReEditMode
        {
            get
            {
                    return IsEditMode && ( IsSearchViewMode || IsAddConfirmMode);

            }
        }

        /// <summary>
        /// True in every AppMode except New. No change is raised for it, so bindings see a new
        /// value only when another notification makes them read it again.
        /// </summary>
        public bool IsSearchViewMode
        {
            get
            {
                
                    if(AppMode == AppMode.New)
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
        }

        /// <summary>
        /// Separate from IsEditMode so the score inputs can be locked independently; it is set
        /// false on entering edit or add and true after a save or in the view-only constructor.
        /// </summary>
        private bool _scoreIsReadOnly;
        public bool ScoreIsReadOnly
        {
            get { return _scoreIsReadOnly; }
            set
            {
                _scoreIsReadOnly = value;
                OnPropertyChanged("ScoreIsReadOnly");
            }
        }

        private ObservableCollection<string> _checkedTags;



        private TradeInfo _editTradeInfo;
        public TradeInfo EditTradeInfo
        {
            get { return _editTradeInfo; }
            set
            { _editTradeInfo = value;
                OnPropertyChanged("EditTradeInfo");
            }
        }
        /// <summary>
        /// Always rebuilt with ten entries, one per slot. A slot with no file holds an empty
        /// BitmapImage, or null right after the New-mode constructor.
        /// </summary>
        private ObservableCollection<BitmapImage> _imageSourceList;
        public ObservableCollection<BitmapImage> ImageSourceList
        {
            get { return _imageSourceList; }
            set
            { 
                _imageSourceList = value;
                OnPropertyChanged("ImageSourceList");
            }
        }

        /// <summary>
        /// Parallel to ImageSourceList: entry i says whether image tab i can be used, as computed
        /// by SetTabEditable.
        /// </summary>
        private ObservableCollection<bool> _imageIsEditable;

        public ObservableCollection<bool> ImageIsEditable
        {
            get { return _imageIsEditable; }
            set
            {
                _imageIsEditable = value;
                OnPropertyChanged("ImageIsEditable");
            }
        }

        /// <summary>
        /// Its ImgKill is called in the finally blocks of most commands and its ImgOpen by
        /// OpenImageAnotherWindow.
        /// </summary>
        private ImageProcessHandler imageProcessHandler {  get; set; }
        /// <summary>
        /// Number of slot files setTradeImage found; SetTabEditable uses it to decide how many tabs
        /// to enable.
        /// </summary>
        private int imgMax;

        private int _tabSelectedIndex;
        public int TabSelectedIndex
        {
            get { return _tabSelectedIndex; }
            set { 
                _tabSelectedIndex = value;
                OnPropertyChanged("TabSelectedIndex");   
            }
        }

        /// <summary>
        /// Set by image, tag, clear and auto-input changes; together with EditTradeInfo.isChanged
        /// it decides whether closing offers to save.
        /// </summary>
        private bool isChange = false;


        #endregion
        /// <summary>
        /// Loads the ten slot images for EditTradeInfo.ID and counts them into imgMax. The folder
        /// depends on IsEditMode, so callers set the mode first.
        /// </summary>
        private void setTradeImage()
        {
            try
            {
                imgMax = 0;
                ObservableCollection<BitmapImage> listSource = new ObservableCollection<BitmapImage>();
                // Slots are fixed at 0 to 9, matching the ten-step loops used everywhere else in
                // this class.
                for (int i = 0; i < 10; i++)
                {
                    string getPath = $"{datapath}/{EditTradeInfo.ID}_{i}.jpg";
                    if (this.IsEditMode)
                    {
                        getPath = $"{tmppath}/{EditTradeInfo.ID}_{i}.jpg";
                    }

                    // A missing file gives an empty placeholder, so the list index always equals
                    // the slot number.
                    if (File.Exists(getPath))
                    {
                        BitmapImage bitmap = new BitmapImage();
                        using (FileStream fs = new FileStream(getPath, FileMode.Open, FileAccess.Read))
                        {
                            bitmap.BeginInit();
                            // OnLoad decodes the whole file during EndInit, so the stream can be
                            // closed and the file later moved or deleted without a lock from the
                            // bitmap.
                            bitmap.CacheOption = BitmapCacheOption.OnLoad;
                            bitmap.StreamSource = fs;
                            bitmap.EndInit();
                        }

                        // Freezing makes the bitmap read-only, which lets WPF share it across
                        // threads without change tracking.
                        bitmap.Freeze();
                        listSource.Add(bitmap);
                        // This counts existing files and does not check that they are contiguous.
                        // DeleteImage shifts files down to keep them packed from slot 0.
                        imgMax += 1;
                    }
                    else
                    {
                        listSource.Add(new BitmapImage());
                    }

                }
                // A new collection is assigned instead of changing the old one, so the setter
                // raises ImageSourceList and the bound view reloads.
                ImageSourceList = new ObservableCollection<BitmapImage>(listSource);
            }
            catch (DirectoryNotFoundException)
            {
                throw new ImgFileException();
            }
            catch (FileNotFoundException)
            {
                throw new ImgFileException();
            }
        }

        /// <summary>
        /// Enables image tabs from imgMax. In edit mode one extra empty slot is enabled so a new
        /// image can be added; in view mode only filled slots are enabled. Example with imgMax 3:
        /// edit mode enables 0 to 3, view mode enables 0 to 2.
        /// </summary>
        private void SetTabEditable()
        {
            ObservableCollection<bool> list = new ObservableCollection<bool>();
            for(int i = 0;i < 10;i++)
            {
                if (IsEditMode)
                {
                    // i > imgMax leaves slot imgMax itself enabled, which is the first free slot
                    // when images are packed from 0.
                    if (i > imgMax)
                    {
                        list.Add(false);
                    }
                    else
                    {
                        list.Add(true);

                    }
                }
                else
                {
                    // >= stops at the last filled slot, because nothing can be added while
                    // viewing.
                    if (i >= (imgMax))
                    {
                        list.Add(false);
                    }
                    else
                    {
                        list.Add(true);
                    }
                }

            }

            ImageIsEditable = new ObservableCollection<bool>(list);
        }

        /// <summary>
        /// Trade-count caps checked before saving: 30 when neither licence check passes, 300 when
        /// only checkNormalLicence passes. Passing checklicence removes the cap.
        /// </summary>
        private int noLicenseMax = 30;
        private int normalLicenseMax = 300;
        #region Method

        #region ２種
        /// <summary>
        /// Validates licence limits and field errors, stores EditTradeInfo, moves its temp images
        /// into datapath, then switches the window back to view mode. The New and search branches
        /// differ in how the trade is stored and how the search list is refreshed.
        /// </summary>
        public void SaveTrade()
        {
            // Compares the total stored count, not the count after saving, so with the 30 cap a
            // save is refused once 30 trades already exist. Example: 29 stored allows one more.
            if((!LicenceManager.checklicence(Settings.Default.licence)) && (!LicenceManager.checkNormalLicence(Settings.Default.licence)) && TradeXMLManager.tradeAllCount() >= noLicenseMax)
            {
                MessageBox.Show("試用期間のトレード数の限度に達しました。ライセンスをご購入ください。", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;

            }

            if ((!LicenceManager.checklicence(Settings.Default.licence)) && (LicenceManager.checkNormalLicence(Settings.Default.licence)) && TradeXMLManager.tradeAllCount() >= normalLicenseMax)
            {
                MessageBox.Show("通常ライセンスのトレード数の限度に達しました。無制限ライセンスをご購入ください。", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;

            }

            // isAllNoErr is checked after the licence tests, so a user at the limit sees the
            // licence message even with invalid fields.
            if (!EditTradeInfo.isAllNoErr)
            {
                MessageBox.Show("pips、枚数、収益に無効な値が存在します。", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;

            }
            if (AppMode == AppMode.New)
            {
                try
                {
                    // An ID equal to tradeMaxCount() is added as a new record; any other ID is
                    // treated as already stored and updated in place.
                    if (EditTradeInfo.ID == TradeXMLManager.tradeMaxCount())
                    {

                        TradeXMLManager.addTrade(EditTradeInfo);
                    }
                    else
                    {
                        TradeXMLManager.updateTrade(EditTradeInfo.ID, EditTradeInfo);

                    }
                    int id = EditTradeInfo.ID;
                    try
                    {
                        // データディレクトリ画像を削除して、テンポラリから移動（なければ何もしない。
                        for (int i = 0; i < 10; i++)
                        {
                            string tmpPath = $"{tmppath}/{id}_{i}.jpg";
                            string getPath = $"{datapath}/{id}_{i}.jpg";
                            // File.Delete does nothing for a missing file, but a missing folder
                            // throws DirectoryNotFoundException, which is turned into
                            // ImgFileException.
                            File.Delete(getPath);
                            if (File.Exists(tmpPath))
                            {
                                File.Move(tmpPath, getPath);
                            }
                        }
                    }
                    catch (DirectoryNotFoundException)
                    {
                        throw new ImgFileException();
                    }
                    catch (FileNotFoundException)
                    {
                        throw new ImgFileException();
                    }

                    // View-mode flags are set before setTradeImage so the images are reloaded from
                    // datapath, where the loop just moved them.
                    this.IsAddConfirmMode = true;
                    this.isChange = false;
                    IsEditMode = false;
                    IsViewMode = true;
                    setTradeImage();
                    SetTabEditable();
                    // CurrentTradeInfo is rebuilt from the saved edit so Reset and later edits
                    // start from the stored values.
                    CurrentTradeInfo = new TradeInfo(EditTradeInfo);
                    EditTradeInfo.AllAutoInputInvalid();
                    ScoreIsReadOnly = true;
                    SetLicenseResidual();
                    TopTitle = "トレード詳細";


                }
                catch (TradeXMLException tradeXMLException)
                {
                    System.Windows.Forms.MessageBox.Show(tradeXMLException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (TradeFileException tradeFileException)
                {
                    System.Windows.Forms.MessageBox.Show(tradeFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (ImgFileException imgFileException)
                {
                    System.Windows.Forms.MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            else
            {
                try
                {
                    // Search branch: the record is keyed by CurrentTradeInfo.ID, which is also the
                    // ID used for the image files below.
                    TradeXMLManager.updateTrade(CurrentTradeInfo.ID, EditTradeInfo);
                    try
                    {
                        // データディレクトリ画像を削除して、テンポラリから移動（なければ何もしない。
                        for (int i = 0; i < 10; i++)
                        {
                            string tmpPath = $"{tmppath}/{CurrentTradeInfo.ID}_{i}.jpg";
                            string getPath = $"{datapath}/{CurrentTradeInfo.ID}_{i}.jpg";
                            File.Delete(getPath);
                            if (File.Exists(tmpPath))
                            {
                                File.Move(tmpPath, getPath);
                            }
                        }
                    }
                    catch (DirectoryNotFoundException)
                    {
                        throw new ImgFileException();
                    }
                    catch (FileNotFoundException)
                    {
                        throw new ImgFileException();
                    }

                    this.isChange = false;
                    IsEditMode = false;
                    IsViewMode = true;
                    setTradeImage();
                    SetTabEditable();
                    CurrentTradeInfo = new TradeInfo(EditTradeInfo);
                    // The rebuilt object needs its own view command and replaces the entry at
                    // CurrentNum - 1 (CurrentNum counts from 1), so the search list shows the
                    // saved values.
                    CurrentTradeInfo.TradeOpenViewWindowCommand = new TradeViewCommand(this);
                    SearchResults[CurrentNum - 1] = CurrentTradeInfo;
                    EditTradeInfo.AllAutoInputInvalid();
                    TopTitle = "トレード詳細";
                    ScoreIsReadOnly = true;

                }
                catch (TradeXMLException tradeXMLException)
                {
                    System.Windows.Forms.MessageBox.Show(tradeXMLException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (TradeFileException tradeFileException)
                {
                    System.Windows.Forms.MessageBox.Show(tradeFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (ImgFileException imgFileException)
                {
                    System.Windows.Forms.MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Enters edit mode for the current trade: the edit copy is rebuilt from CurrentTradeInfo
        /// and the saved images are copied to tmppath, where every image command works.
        /// </summary>
        public void EditTrade()
        {
            try
            {
                // IsEditMode must be true before setTradeImage below, or the images would be read
                // from datapath instead of the temp copies.
                IsEditMode = true;
                IsViewMode = false;
                ScoreIsReadOnly = false;
                this.IsAddConfirmMode = false;
                EditTradeInfo = new TradeInfo(CurrentTradeInfo);
                EditTradeInfo.ChangeAutoInputInitial(true);
                TopTitle = "トレード編集";

                try
                {
                    // データディレクトリ画像をテンポラリに保存
                    for (int i = 0; i < 10; i++)
                    {
                        string getPath = $"{datapath}/{CurrentTradeInfo.ID}_{i}.jpg";
                        if (File.Exists(getPath))
                        {
                            string tmpPath = $"{tmppath}/{CurrentTradeInfo.ID}_{i}.jpg";
                            // File.Copy without the overwrite flag fails if the target exists; the
                            // temp folder is emptied on close and on TradeInfoReset before
                            // copying.
                            File.Copy(getPath, tmpPath);
                        }
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    throw new ImgFileException();
                }
                catch (FileNotFoundException)
                {
                    throw new ImgFileException();
                }
                setTradeImage();
                SetTabEditable();
                // The reloaded state matches what is saved, so nothing counts as changed yet.
                this.isChange = false;

            }
            catch (TradeXMLException tradeXMLException)
            {
                System.Windows.Forms.MessageBox.Show(tradeXMLException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (TradeFileException tradeFileException)
            {
                System.Windows.Forms.MessageBox.Show(tradeFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (ImgFileException imgFileException)
            {
                System.Windows.Forms.MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                imageProcessHandler.ImgKill();
            }
        }
        #endregion

        /// <summary>
        /// Prints with manager.print(false) directly in New mode. Otherwise it asks through
        /// PrintPageSelect; AllSearchResult, when checked, gives print(true) and takes precedence
        /// over ThisPage. Cancelling the dialog prints nothing.
        /// </summary>
        public void PrintTrade()
        {
            PrintManager manager = new PrintManager();
            if (AppMode == AppMode.New)
            {
                manager.print(false);
                return;
            }
            PrintPageSelect ps = new PrintPageSelect();
            var ans = ps.ShowDialog();
            if(ans == true)
            {
                if(ps.AllSearchResult.IsChecked == true)
                {
                    manager.print(true);
                    return;
                }
                if(ps.ThisPage.IsChecked == true)
                {
                    manager.print(false);
                }
            }
        }

        /// <summary>
        /// Resets the window for another new trade: edit mode, an empty TradeInfo whose ID is
        /// tradeMaxCount(), and the first image tab.
        /// </summary>
        public void AddMore()
        {
            try
            {
                // Edit mode is set first so the image reload below reads from tmppath.
                IsEditMode = true;
                IsViewMode = false;
                ScoreIsReadOnly = false;
                CurrentNum = TradeXMLManager.tradeMaxCount();
                TabSelectedIndex = 0;
                setTradeImage();
                SetTabEditable();
                imageProcessHandler.ImgKill();
                EditTradeInfo = new TradeInfo();
                // isChanged is cleared so an untouched blank trade does not trigger the save
                // prompt on close.
                EditTradeInfo.isChanged = false;
                EditTradeInfo.ID = TradeXMLManager.tradeMaxCount();
                EditTradeInfo.ChangeAutoInputInitial(true);
                IsAddConfirmMode = false;
                isChange = false;
                TopTitle = "トレードの新規作成";
            }
            catch (TradeXMLException tradeXMLException)
            {
                System.Windows.Forms.MessageBox.Show(tradeXMLException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (ImgFileException imgFileException)
            {
                System.Windows.Forms.MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                imageProcessHandler.ImgKill();
            }

        }

        /// <summary>
        /// After confirmation, replaces the edit data with a blank TradeInfo that keeps the current
        /// ID and deletes that ID's temp images. Saved data in datapath is left alone until a save.
        /// </summary>
        public void TradeInfoClear()
        {

            if (System.Windows.Forms.MessageBox.Show("画像を含むすべてのトレード情報がクリアされます。よろしいですか。", Caption.confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
            {
                try
                {
                    EditTradeInfo = new TradeInfo();
                    // Keeping the ID ties the blank record and its image paths to the same trade,
                    // so saving overwrites it rather than adding another.
                    EditTradeInfo.ID = CurrentTradeInfo.ID;

                    try
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            File.Delete($"{tmppath}/{EditTradeInfo.ID}_{i}.jpg");
                        }
                    }
                    catch (DirectoryNotFoundException)
                    {
                        throw new ImgFileException();
                    }
                    catch (FileNotFoundException)
                    {
                        throw new ImgFileException();
                    }
         

                    TabSelectedIndex = 0;
                    setTradeImage();
                    SetTabEditable();
                    // Marked as changed so closing offers to save the cleared state.
                    isChange = true;

                }
                catch (TradeXMLException tradeXMLException)
                {
                    System.Windows.Forms.MessageBox.Show(tradeXMLException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (ImgFileException imgFileException)
                {
                    System.Windows.Forms.MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    imageProcessHandler.ImgKill();
                }
            }

}

        /// <summary>
        /// Discards unsaved edits by rebuilding the edit data from CurrentTradeInfo and replacing
        /// the temp images with fresh copies of the saved ones.
        /// </summary>
        public void TradeInfoReset()
        {
            try
            {
                EditTradeInfo = new TradeInfo(CurrentTradeInfo);
                try
                {
                    // Clearing every temp slot first is required: File.Copy below does not
                    // overwrite, and leftover images in slots that have no saved file would
                    // otherwise survive.
                    for (int i = 0; i < 10; i++)
                    {
                        File.Delete($"{tmppath}/{EditTradeInfo.ID}_{i}.jpg");
                    }

                    for (int i = 0; i < 10; i++)
                    {
                        string getPath = $"{datapath}/{CurrentTradeInfo.ID}_{i}.jpg";
                        if (File.Exists(getPath))
                        {
                            string tmpPath = $"{tmppath}/{CurrentTradeInfo.ID}_{i}.jpg";
                            File.Copy(getPath, tmpPath);
                        }
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    throw new ImgFileException();
                }
                catch (FileNotFoundException)
                {
                    throw new ImgFileException();
                }
                setTradeImage();
                SetTabEditable();
                imageProcessHandler.ImgKill();
                // State again matches what is saved, so the close prompt is not shown.
                isChange = false;

            }
            catch (TradeXMLException tradeXMLException)
            {
                System.Windows.Forms.MessageBox.Show(tradeXMLException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (ImgFileException imgFileException)
            {
                System.Windows.Forms.MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                imageProcessHandler.ImgKill();
            }
        }

        /// <summary>
        /// After confirmation, deletes the trade record and its saved images. With more than one
        /// trade in the search list the window moves to a neighbour; otherwise it closes.
        /// </summary>
        public void DeleteTrade()
        {
            if(MessageBox.Show("このトレードを削除しますか",Caption.confirm,MessageBoxButtons.YesNo,MessageBoxIcon.Information) == DialogResult.Yes)
            {
                try
                {
                    // Stays open only for search views with another trade to show; a New-mode
                    // trade or the last search result goes to the closing branch.
                    if (IsSearchViewMode && TotalNum > 1)
                    {

                        // EditTradeInfo.ID is used as the key; in view mode it holds the ID of the
                        // displayed trade.
                        TradeXMLManager.deleteTrade(EditTradeInfo.ID);
                        SearchResults.RemoveAt(CurrentNum-1);
                        try
                        {
                            // データディレクトリ画像を削除
                            for (int i = 0; i < 10; i++)
                            {
                                string getPath = $"{datapath}/{EditTradeInfo.ID}_{i}.jpg";
                                File.Delete(getPath);

                            }
                        }
                        catch (DirectoryNotFoundException)
                        {
                            throw new ImgFileException();
                        }
                        catch (FileNotFoundException)
                        {
                            throw new ImgFileException();
                        }
                        // The list is replaced with a new collection so the setter raises the
                        // change and the bound list refreshes.
                        SearchResults = new ObservableCollection<TradeInfo>(SearchResults);
                        // Keeps the position valid after removal. Example: TotalNum 3 and
                        // CurrentNum 3 gives CurrentNum 2 and TotalNum 2, showing
                        // SearchResults[1]; deleting number 2 of 3 leaves CurrentNum 2, which now
                        // shows the trade that followed.
                        if(CurrentNum == TotalNum)
                        {
                            CurrentNum -= 1;
                        }
                        TotalNum -= 1;
                        CurrentTradeInfo = SearchResults[CurrentNum-1];
                        EditTradeInfo = new TradeInfo(CurrentTradeInfo);
                        setTradeImage();
                        SetTabEditable();
                    }
                    else
                    {

                        TradeXMLManager.deleteTrade(EditTradeInfo.ID);
                        try
                        {
                            // Removes the entry only when a search list exists; in New mode there
                            // may be none.
                            if(IsSearchViewMode && SearchResults != null && SearchResults.Count > 0)
                            {
                                SearchResults.RemoveAt(CurrentNum - 1);
                            }
    
                            // データディレクトリ画像を削除
                            for (int i = 0; i < 10; i++)
                            {
                                string getPath = $"{datapath}/{EditTradeInfo.ID}_{i}.jpg";
                                File.Delete(getPath);

                            }


                            // The window closes only after the record and images are gone; a file
                            // error before this keeps it open and shows a message.
                            CloseWindow();
                        }
                        catch (DirectoryNotFoundException)
                        {
                            throw new ImgFileException();
                        }
                        catch (FileNotFoundException)
                        {
                            throw new ImgFileException();
                        }
                        
    

                    }
                    // Refreshed after either branch since the stored trade count dropped.
                    SetLicenseResidual();
                }
                catch (TradeXMLException tradeXMLException)
                {
                    System.Windows.Forms.MessageBox.Show(tradeXMLException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (ImgFileException imgFileException)
                {
                    System.Windows.Forms.MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    imageProcessHandler.ImgKill();
                }

            }

        }

        /// <summary>
        /// Saves a clipboard image into temp slot IDX, replacing any image there, and reloads the
        /// slots. With no image on the clipboard nothing is written, but the reload still runs and
        /// isChange is still set.
        /// </summary>
        public void PasteImageClipboard(int IDX)
        {
            try
            {

                try
                {
                    System.Drawing.Image clipImage = System.Windows.Forms.Clipboard.GetImage();
                    if (clipImage != null)
                    {
                        string getPath = $"{tmppath}/{EditTradeInfo.ID}_{IDX}.jpg";
                        // The old file is removed before saving so the new image takes its place
                        // under the same name.
                        File.Delete(getPath);
                        clipImage.Save(getPath);
                        // Disposed after saving to release the image's resources before the slot
                        // is read again.
                        clipImage.Dispose();
                    }


                    setTradeImage();
                    SetTabEditable();
                    isChange = true;

                }
                catch (DirectoryNotFoundException)
                {
                    throw new ImgFileException();
                }
                catch (FileNotFoundException)
                {
                    throw new ImgFileException();
                }

            }
            catch (ImgFileException imgFileException)
            {
                System.Windows.Forms.MessageBox.Show(imgFileException.Message,Caption.err,MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Copies a user-picked jpg, png or bmp file into temp slot IDX. The target keeps the .jpg
        /// name whatever the source type, since every other method looks only for that name.
        /// </summary>
        public void PasteImageUpload(int IDX)
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Title = "ファイルを開く";
                ofd.InitialDirectory = @"C:\";
                ofd.FileName = "hoge.jpg";
                ofd.Filter = "イメージファイル(*.jpg;*.png;*.bmp)|*.jpg;*.png;*.bmp";
                ofd.FilterIndex = 1;
                DialogResult res = ofd.ShowDialog();
                if (res == DialogResult.OK)
                {
                    try
                    {
                        string getPath = $"{tmppath}/{EditTradeInfo.ID}_{IDX}.jpg";
                        string filename = ofd.FileName;
                        // Deleting first is required because File.Copy without the overwrite flag
                        // fails when the slot file exists.
                        File.Delete(getPath);
                        File.Copy(filename, getPath);
                    }
                    catch(DirectoryNotFoundException)
                    {
                        throw new ImgFileException();

                    }
                    catch(FileNotFoundException)
                    {
                        throw new ImgFileException();
                    }

                    setTradeImage();
                    SetTabEditable();
                    isChange = true;
                }
            }
            catch(ImgFileException imgFileException)
            {
                System.Windows.Forms.MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;

            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }


        /// <summary>
        /// Opens the chosen slot from datapath, not tmppath, so unsaved temp images are not shown;
        /// the names of all saved images of this trade are passed along with it.
        /// </summary>
        public void OpenImageAnotherWindow(int IDX)
        {
            // 設定した画像ビューアーで、このトレードの保存済み画像を開く
            var imglist = new DirectoryInfo(datapath).GetFiles($"{EditTradeInfo.ID}_*.jpg").Select(f => f.Name).ToList();
            imageProcessHandler.ImgOpen($"{datapath}/{EditTradeInfo.ID}_{IDX}.jpg", imglist);
        }

        /// <summary>
        /// After confirmation, deletes temp slot IDX and moves each later image down one slot so
        /// filled slots stay packed from 0. Example: slots 0 to 3 filled and IDX 1 gives 1 deleted,
        /// then 2 to 1 and 3 to 2, leaving 0 to 2.
        /// </summary>
        public void DeleteImage(int IDX)
        {
            try
            {
                if (MessageBox.Show("この画像を削除しますか", Caption.confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    try
                    {
                        File.Delete($"{tmppath}/{EditTradeInfo.ID}_{IDX}.jpg");
                        // Moving in rising order frees each target slot before it is reused: slot
                        // i-1 was emptied by the delete or by the previous move.
                        for (int i = IDX + 1; i < 10; i++)
                        {
                            string getPath = $"{tmppath}/{EditTradeInfo.ID}_{i}.jpg";
                            if (File.Exists(getPath))
                            {
                                string movePath = $"{tmppath}/{EditTradeInfo.ID}_{i - 1}.jpg";
                                File.Move(getPath, movePath);
                            }
                        }
                    }
                    catch(DirectoryNotFoundException)
                    {
                        throw new ImgFileException();

                    }
                    catch(FileNotFoundException)
                    {
                        throw new ImgFileException();
                    }
                    setTradeImage();
                    SetTabEditable();
                    isChange = true;
                }
            }
            catch(ImgFileException imgFileException)
            {
                System.Windows.Forms.MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                imageProcessHandler.ImgKill();
            }
        }

        /// <summary>
        /// Shows the next trade in SearchResults. CurrentNum counts from 1, so entry CurrentNum - 1
        /// is read after the increment. At the end of the list it only warns.
        /// </summary>
        public void MoveNext()
        {
            try
            {
                if(CurrentNum < TotalNum)
                {

                    // Clears IsSelected on every result first so that only the newly shown trade
                    // is marked.
                    selectedCancel();
                    CurrentNum += 1;
                    CurrentTradeInfo = SearchResults[CurrentNum - 1];
                    CurrentTradeInfo.IsSelected = true;
                    EditTradeInfo = new TradeInfo(CurrentTradeInfo);
                    // The edit copy is set to its non-auto-input state because navigation only
                    // views; EditTrade later turns auto input back on.
                    EditTradeInfo.AllAutoInputInvalid();
                    setTradeImage();
                    SetTabEditable();
                    imageProcessHandler.ImgKill();
                    TabSelectedIndex = 0;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("最後のトレードです。次へ進めません", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch(ImgFileException imgFileException)
            {
                System.Windows.Forms.MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                imageProcessHandler.ImgKill();
            }
        }

        // SearchResultsの時に使う

        public void MovePrev()
        {
            try
            {
                if (CurrentNum > 1)
                {

                    selectedCancel();
                    CurrentNum -= 1;
                    CurrentTradeInfo = SearchResults[CurrentNum - 1];
                    CurrentTradeInfo.IsSelected = true;
                    EditTradeInfo = new TradeInfo(CurrentTradeInfo);
                    EditTradeInfo.AllAutoInputInvalid();
                    setTradeImage();
                    SetTabEditable();
                    imageProcessHandler.ImgKill();
                    TabSelectedIndex = 0;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("最初のトレードです。前へ移動できません", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (ImgFileException imgFileException)
            {
                System.Windows.Forms.MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                imageProcessHandler.ImgKill();
            }
        }

        /// <summary>
        /// Jumps to the trade that getIDX maps num to, refreshing the selection marks, edit copy
        /// and images as MoveNext does.
        /// </summary>
        public void MoveTrade(int num)
        {
            try
            {

                selectedCancel();
                CurrentNum = getIDX(num);
                CurrentTradeInfo = SearchResults[CurrentNum - 1];
                CurrentTradeInfo.IsSelected = true;
                EditTradeInfo = new TradeInfo(CurrentTradeInfo);
                EditTradeInfo.AllAutoInputInvalid();
                setTradeImage();
                SetTabEditable();

                TabSelectedIndex = 0;
            }
            catch (Exception)
            {
                MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                imageProcessHandler.ImgKill();
            }
        }

        /// <summary>
        /// Clears the selection mark on every search result.
        /// </summary>
        private void selectedCancel()
        {
            foreach(var trade in SearchResults)
            {
                trade.IsSelected = false;
            }
        }

        /// <summary>
        /// Fills score row id from clipboard text made of exactly five comma-separated fields: two
        /// dates, then pips, lot and profit as numbers. Any other shape only warns. Only the first
        /// date and the three numbers are written.
        /// </summary>
        public void AutoInput(int id)
        {
            try
            {
                DateTime dt1, dt2;
                double pips = 0.0, lot = 0.0, prf = 0.0;
                IDataObject data = Clipboard.GetDataObject();
                if (data.GetDataPresent(DataFormats.Text))
                {
                    // Split(',') keeps empty fields, so "a,,b,c,d" still has five parts and then
                    // fails parsing instead of the count check.
                    string[] datalist = ((string)data.GetData(DataFormats.Text)).Split(',');
                    if (datalist.Count() == 5)
                    {
                        if (DateTime.TryParse(datalist[0], out dt1) && DateTime.TryParse(datalist[1], out dt2) && double.TryParse(datalist[2], out pips) && double.TryParse(datalist[3], out lot) && double.TryParse(datalist[4], out prf))
                        {
                            EditTradeInfo.tradeScores[id].divEntryDateEdit = dt1;
                            // Numbers are written back through ToString, so input such as "15.20"
                            // is stored as "15.2".
                            EditTradeInfo.tradeScores[id].divPipsEdit = pips.ToString();
                            EditTradeInfo.tradeScores[id].divLotEdit = lot.ToString();
                            EditTradeInfo.tradeScores[id].divProfitEdit = prf.ToString();
                            isChange = true;
                        }
                        else
                        {
                            MessageBox.Show("データの形式が不適です。コピーできません。", Caption.confirm, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        MessageBox.Show("データの形式が不適です。コピーできません。", Caption.confirm, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    MessageBox.Show("データの形式が不適です。コピーできません。", Caption.confirm, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }



        }

        /// <summary>
        /// Opens the tag dialog seeded with the current tag list, and replaces the list with the
        /// dialog's checked tags only when the dialog returns true.
        /// </summary>
        public void OpenTagSelect()
        {
            try
            {
                TagCheckBoxWindowVM vm = new TagCheckBoxWindowVM(this.EditTradeInfo.tagList);
                var view = new tagCheckBoxWindow()
                {
                    DataContext = vm
                };
                var dialog = view.ShowDialog();
                if (dialog == true)
                {
                    EditTradeInfo.tagList = vm.CheckedTags;
                    this.isChange = true;

                }
            }
            catch (TagXMLException tagXMLException)
            {
                MessageBox.Show(tagXMLException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            catch (TagFileException tagFileException)
            {
                MessageBox.Show(tagFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                imageProcessHandler.ImgKill();

            }

        }

        /// <summary>
        /// Opens the manual page through the shell's default handler for the address.
        /// </summary>
        public void OpenManual()
        {
            System.Diagnostics.Process.Start("https://manual.example/newrecord/");
        }

        /// <summary>
        /// Handles window closing. If there are unsaved changes in edit mode and the user agrees to
        /// save, it runs the same checks and store steps as SaveTrade, cancelling the close on any
        /// failure. It then switches AppMode to Search and empties the temp folder.
        /// </summary>
        private void executeClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (this.isChange || EditTradeInfo.isChanged)
            {
                // Answering No, or closing outside edit mode, skips saving; the temp cleanup below
                // then discards the edits.
                if ((this.IsEditMode) && System.Windows.Forms.MessageBox.Show("変更を保存しますか", Caption.confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    // Unlike SaveTrade, field errors are checked before the licence limits, and
                    // each refusal sets Cancel so the window stays open for correction.
                    if(!EditTradeInfo.isAllNoErr)
                    {
                        MessageBox.Show("pips、枚数、収益に無効な値が存在します。", Caption.confirm, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Cancel = true;
                        return;

                    }


                    if ((!LicenceManager.checklicence(Settings.Default.licence)) && (!LicenceManager.checkNormalLicence(Settings.Default.licence)) && TradeXMLManager.tradeAllCount() >= noLicenseMax)
                    {
                        MessageBox.Show("試用期間のトレード数の限度に達しました。ライセンスをご購入ください。", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Cancel = true;
                        return;

                    }

                    if ((!LicenceManager.checklicence(Settings.Default.licence)) && (LicenceManager.checkNormalLicence(Settings.Default.licence)) && TradeXMLManager.tradeAllCount() >= normalLicenseMax)
                    {
                        MessageBox.Show("通常ライセンスのトレード数の限度に達しました。無制限ライセンスをご購入ください。", Caption.exclaim, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Cancel = true;
                        return;

                    }
                    if (AppMode == AppMode.New)
                    {
                        try
                        {
                            // Same add-or-update rule as SaveTrade, with no view-mode refresh
                            // because the window is closing.
                            if (EditTradeInfo.ID == TradeXMLManager.tradeMaxCount())
                            {
                                TradeXMLManager.addTrade(EditTradeInfo);
                            }
                            else
                            {
                                TradeXMLManager.updateTrade(EditTradeInfo.ID, EditTradeInfo);
                              
                            }
                            int id = EditTradeInfo.ID;
                            try
                            {

                                // データディレクトリ画像を削除して、テンポラリから移動（なければ何もしない。
                                for (int i = 0; i < 10; i++)
                                {
                                    string tmpPath = $"{tmppath}/{id}_{i}.jpg";
                                    string getPath = $"{datapath}/{id}_{i}.jpg";
                                    File.Delete(getPath);
                                    if (File.Exists(tmpPath))
                                    {
                                        File.Move(tmpPath, getPath);
                                    }
                                }
                            }
                            catch (DirectoryNotFoundException)
                            {
                                throw new ImgFileException();
                            }
                            catch (FileNotFoundException)
                            {
                                throw new ImgFileException();
                            }

                        }
                        catch (ImgFileException imgFileException)
                        {
                            System.Windows.Forms.MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                        }
                        catch (TradeXMLException tradeXMLException)
                        {
                            System.Windows.Forms.MessageBox.Show(tradeXMLException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                        }
                        catch (TradeFileException tradeFileException)
                        {
                            System.Windows.Forms.MessageBox.Show(tradeFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                        }
                        catch (Exception)
                        {

                            System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                        }


                    }
                    else
                    {
                        try
                        {
                            TradeXMLManager.updateTrade(CurrentTradeInfo.ID, EditTradeInfo);
                            try
                            {
                                // データディレクトリ画像を削除して、テンポラリから移動（なければ何もしない。
                                for (int i = 0; i < 10; i++)
                                {
                                    string tmpPath = $"{tmppath}/{CurrentTradeInfo.ID}_{i}.jpg";
                                    string getPath = $"{datapath}/{CurrentTradeInfo.ID}_{i}.jpg";
                                    File.Delete(getPath);
                                    if (File.Exists(tmpPath))
                                    {
                                        File.Move(tmpPath, getPath);
                                    }
                                }
                            }
                            catch (DirectoryNotFoundException)
                            {
                                throw new ImgFileException();
                            }
                            catch (FileNotFoundException)
                            {
                                throw new ImgFileException();
                            }

                        }
                        catch (ImgFileException imgFileException)
                        {
                            System.Windows.Forms.MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                        }
                        catch (TradeXMLException tradeXMLException)
                        {
                            System.Windows.Forms.MessageBox.Show(tradeXMLException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                        }
                        catch (TradeFileException tradeFileException)
                        {
                            System.Windows.Forms.MessageBox.Show(tradeFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                        }
                        catch (Exception)
                        {

                            System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                        }


                    }
                    // A failed save returns before the temp cleanup, so the temp images survive
                    // for another attempt.
                    if (e.Cancel)
                    {
                        return;
                    }
                    SetLicenseResidual();

                }

            }
            // Runs whenever the close goes ahead, saved or not.
            AppMode = AppMode.Search;
            DirectoryInfo di = new DirectoryInfo(tmppath);
            try
            {
                // テンポラリディレクトリ画像を削除
                try
                {
                    // Deletes every file in the temp folder, including files of other trade IDs,
                    // so no working copy carries over to the next window.
                    foreach (FileInfo fi in di.GetFiles())
                    {
                        fi.Delete();
                    }
                }
                catch(DirectoryNotFoundException)
                {
                    throw new ImgFileException();
                }
                catch(FileNotFoundException)
                {
                    throw new ImgFileException();
                }
            }
            catch(ImgFileException imgFileException)
            {
                System.Windows.Forms.MessageBox.Show(imgFileException.Message,Caption.err,MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {

                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                imageProcessHandler.ImgKill();
            }


        }

        #endregion

        /// <summary>
        /// Wires the commands and sets the starting mode. isNew gives a blank trade whose ID is
        /// tradeMaxCount() with ten null image slots; otherwise the window starts read-only with
        /// next and previous navigation.
        /// </summary>
        public TradeWindowVM(bool isNew)
        {
            try
            {
                DeleteTradeCommand = new DelegateCommand(DeleteTrade);
                AutoInputCommand = new DelegateCommand<int>(AutoInput);
                AddMoreCommand = new DelegateCommand(AddMore);
                EditTradeCommand = new DelegateCommand(EditTrade);
                SaveTradeCommand = new DelegateCommand(SaveTrade);
                TradeInfoClearCommand = new DelegateCommand(TradeInfoClear);
                TradeInfoResetCommand = new DelegateCommand(TradeInfoReset);
                PrintTradeCommand = new DelegateCommand(PrintTrade);
                ImageClipBoardCommand = new DelegateCommand<int>(PasteImageClipboard);
                ImageAnotherWindowCommand = new DelegateCommand<int>(OpenImageAnotherWindow);
                ImageDeleteCommand = new DelegateCommand<int>(DeleteImage);
                ImageUploadCommand = new DelegateCommand<int>(PasteImageUpload);
                OpenManualPageCommand = new DelegateCommand(OpenManual);
                // Assigned through the setter so the IsReEditMode change is raised together with
                // it.
                IsAddConfirmMode = false;
                // Created before any step that could reach a finally calling ImgKill.
                imageProcessHandler = new ImageProcessHandler();
                ClosingCommand = new DelegateCommand<System.ComponentModel.CancelEventArgs>(executeClosing);

                TabSelectedIndex = 0;
                if (isNew)
                {
                    TopTitle = "トレードの新規作成";
                    // AppMode New makes IsSearchViewMode false, which decides the add-or-update
                    // path in SaveTrade and the close branch in DeleteTrade.
                    AppMode = AppMode.New;
                    CurrentNum = TradeXMLManager.tradeMaxCount();
                    CurrentTradeInfo = new TradeInfo();
                    EditTradeInfo = new TradeInfo(CurrentTradeInfo);
                    EditTradeInfo.ChangeAutoInputInitial(true);
                    // The ID is assigned after the copy is made, so CurrentTradeInfo keeps its
                    // default ID while EditTradeInfo takes tradeMaxCount().
                    EditTradeInfo.ID = TradeXMLManager.tradeMaxCount();
                    OpenTagSelectWindowCommand = new DelegateCommand(OpenTagSelect);

                    ImageSourceList = new ObservableCollection<BitmapImage>();
                    for (int i = 0; i < 10; i++)
                    {
                        ImageSourceList.Add(null);
                    }

                }
                else
                {
                    TopTitle = "トレード詳細";
                    ScoreIsReadOnly = true;
                    OpenTagSelectWindowCommand = new DelegateCommand(OpenTagSelect);
                    // Navigation commands exist only in the view branch; in New mode they stay
                    // null.
                    MoveNextTradeCommand = new DelegateCommand(MoveNext);
                    MovePrevTradeCommand = new DelegateCommand(MovePrev);

                }

                // Here imgMax is 0 and IsEditMode is still false, so every tab entry comes out
                // false until a later image reload recomputes them.
                SetTabEditable();
            }
            catch (TagXMLException tagXMLException)
            {
                MessageBox.Show(tagXMLException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Each failure is shown and then rethrown as TradeWindowOpenException so the
                // caller can give up opening the window.
                throw new TradeWindowOpenException();
            }
            catch (TagFileException tagFileException)
            {
                MessageBox.Show(tagFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new TradeWindowOpenException();

            }
            catch (TradeXMLException tradeXMLException)
            {
                MessageBox.Show(tradeXMLException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new TradeWindowOpenException();
            }
            catch (TradeFileException tradeFileException)
            {
                MessageBox.Show(tradeFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new TradeWindowOpenException();
            }
            catch (ImgFileException imgFileException)
            {
                MessageBox.Show(imgFileException.Message, Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new TradeWindowOpenException();
            }
            catch (Exception)
            {
                MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new TradeWindowOpenException();
            }
        }
    }
}
