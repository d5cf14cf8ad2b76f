/*
 * Backs the settings window. The constructor loads the image viewer path, data folder, start-up
 * sort order and recent-search flag from the application settings and wires up the commands.
 * OpenDialogCommand and OpenFolderDialogCommand call back into this view model to show a file or
 * folder picker and store the chosen path. On OK, clickOK copies the values back to the settings,
 * prepares the data folder, saves, and closes the window through CloseWindow, which the view must
 * assign.
 */
using ZalveLia.Command;
using ZalveLia.Resources;
using ZalveLia.Util;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace ZalveLia.ViewModel
{
    public class SettingWindowVM : ViewModelBase
    {
        private string _saveDirectory;
        private string _imgViewAppPath;
        private OpenDialogCommand _openDialogCommand;
        private OpenFolderDialogCommand _openFolderDialogCommand;
        private SortOrderStart _sortOrderStart;
        private bool _resentSearchOnStart;

        /// <summary>
        /// Must be set before OK is used, because clickOK calls it directly. The constructor's
        /// error path uses ?. because the view cannot have set it yet.
        /// </summary>
        public Action CloseWindow { get; set; }

        public string SaveDirectory
        {
            get { return this._saveDirectory; }
            set
            {
                this._saveDirectory = value;
                this.OnPropertyChanged("SaveDirectory");
            }
        }

        public string ImgViewAppPath
        {
            get { return this._imgViewAppPath; }
            set
            {
                this._imgViewAppPath = value;
                this.OnPropertyChanged("ImgViewAppPath");
            }
        }

        public OpenDialogCommand OpenDialogCommand
        {
            get { return this._openDialogCommand; }
            set
            {
                this._openDialogCommand = value;
                this.OnPropertyChanged("OpenDialogCommand");
            }
        }

        public OpenFolderDialogCommand OpenFolderDialogCommand
        {
            get { return this._openFolderDialogCommand; }
            set
            {
                this._openFolderDialogCommand = value;
                this.OnPropertyChanged("OpenFolderDialogCommand");
            }
        }

        public DelegateCommand<CancelEventArgs> OKCommand { get; set; }

        public SortOrderStart SortOrderStart
        {
            get
            {
                return this._sortOrderStart;
            }
            set
            {
                this._sortOrderStart = value;
                this.OnPropertyChanged("SortOrderStart");
            }
        }

        public bool ResentSearchOnStart
        {
            get { return _resentSearchOnStart; }
            set
            {
                _resentSearchOnStart = value;
                this.OnPropertyChanged("ResentSearchOnStart");
            }
        }

        /// <summary>
        /// Only an OK result updates ImgViewAppPath; cancelling leaves the previous path as it was.
        /// </summary>
        public void OpenDialog()
        {
            //OpenFileDialogクラスのインスタンスを作成
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();

            //はじめのファイル名を指定する
            //はじめに「ファイル名」で表示される文字列を指定する
            ofd.FileName = "hoge.exe";
            //はじめに表示されるフォルダを指定する
            ofd.InitialDirectory = @"C:\";
            //[ファイルの種類]に表示される選択肢を指定する
            ofd.Filter = "すべてのファイル|*.*";
            //[ファイルの種類]ではじめに「すべてのファイル」が選択されているようにする
            ofd.FilterIndex = 1;
            //タイトルを設定する
            ofd.Title = "ファイルを開く";
            //ダイアログを表示する
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //OKボタンがクリックされたとき
                this.ImgViewAppPath = ofd.FileName;
            }
        }

        /// <summary>
        /// Same pattern for the data folder: SaveDirectory changes only when the user presses OK.
        /// </summary>
        public void OpenFolderDialog()
        {
            //FolderBrowserDialogクラスのインスタンスを作成
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();

            //上部に表示する説明テキストを指定する
            fbd.Description = "データの保存先フォルダを選択してください。";
            //ダイアログを表示する
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //OKボタンがクリックされたとき、選択されたディレクトリを保存先にする
                this.SaveDirectory = fbd.SelectedPath;
            }
        }

        private void clickOK(CancelEventArgs e)
        {
            // These two settings are written before the try block, so they stay changed in memory
            // even when a later step fails, although Save is then never reached.
            Properties.Settings.Default.DefaultSortOrder = (int)SortOrderStart;
            Properties.Settings.Default.notStartShowResent = ResentSearchOnStart;
            try
            {
                Properties.Settings.Default.imgViewPath = ImgViewAppPath;
                Properties.Settings.Default.dataPath = SaveDirectory;

                // Appends a forward slash to dataPath; for example, a dataPath of C:\data gives
                // C:\data/tmp, which the Windows file APIs accept as a path separator.
                string tmppath = Properties.Settings.Default.dataPath + "/tmp";
                if (!Directory.Exists(tmppath))
                {
                    Directory.CreateDirectory(tmppath);
                }
                // These run after dataPath is assigned in memory, so any of them that reads that
                // setting sees the new folder. Save runs only when all three return without
                // throwing.
                tagXMLManager.checkTradeXMLFile();
                TradeXMLManager.checkTradeXMLFile();
                XMLVerUp.Update();
                Properties.Settings.Default.Save();
                // The window closes before SetLicenseResidual runs, so an exception from that call
                // is handled here after the window is already gone.
                this.CloseWindow.Invoke();
                SetLicenseResidual();
            }
            catch (FileNotFoundException fnfe)
            {
                // Only missing-file and missing-directory errors are caught. When one is thrown
                // before CloseWindow, the window stays open for the user to correct the path;
                // other exception types propagate to the command's caller.
                System.Windows.Forms.MessageBox.Show("画像ファイルのパス\n" + fnfe.FileName + "が見つかりません", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (DirectoryNotFoundException)
            {
                System.Windows.Forms.MessageBox.Show("保存先のディレクトリが見つかりません。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public SettingWindowVM()
        {
            try
            {
                ImgViewAppPath = Properties.Settings.Default.imgViewPath;
                SaveDirectory = Properties.Settings.Default.dataPath;

                this.OpenDialogCommand = new OpenDialogCommand(this);
                this.OpenFolderDialogCommand = new OpenFolderDialogCommand(this);
                this.OKCommand = new DelegateCommand<CancelEventArgs>(clickOK);
                ResentSearchOnStart = Properties.Settings.Default.notStartShowResent;
                // The stored int is cast to the enum without a range check, so a value outside the
                // defined members yields an undefined SortOrderStart rather than an exception.
                this.SortOrderStart = (SortOrderStart)Properties.Settings.Default.DefaultSortOrder;
            }
            catch(Exception e)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Caption.err, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.CloseWindow?.Invoke();
            }
        }
    }

    /// <summary>
    /// Adapts OpenDialog to a bindable command: the view model is passed to the constructor, and
    /// Execute ignores its parameter.
    /// </summary>
    public class OpenDialogCommand : CommandBase
    {
        private SettingWindowVM settingWindowVM;
        public OpenDialogCommand(SettingWindowVM p_settingWindowVM)
        {
            this.settingWindowVM = p_settingWindowVM;
        }
        public override void Execute(object parameter)
        {
            this.settingWindowVM.OpenDialog();
        }
    }
    /// <summary>
    /// Same adapter for OpenFolderDialog.
    /// </summary>
    public class OpenFolderDialogCommand : CommandBase
    {
        private SettingWindowVM settingWindowVM;
        public OpenFolderDialogCommand(SettingWindowVM p_settingWindowVM)
        {
            this.settingWindowVM = p_settingWindowVM;
        }
        public override void Execute(object parameter)
        {
            this.settingWindowVM.OpenFolderDialog();
        }
    }
}
