/*
 * Keeps four saved search bookmarks in an XML file in the configured data folder and exposes them
 * to a window as observable collections. The constructor first calls newxdoc, which writes a
 * default file with four empty bookmarks if none exists. It then reads the bookmarks with id
 * attributes 1 to 4 into BookmarkInfoList in that order, so list index n always pairs with id n+1.
 * SaveBookmark writes one entry back to the file, and OpenTagSettingWindow edits one entry's tag
 * list in a modal dialog. bookmarkOK turns the entry chosen by BookmarkType into search dates,
 * bounds and tags. IsEditList gates both saving and applying.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using ZalveLia.Command;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ZalveLia.Resources;

namespace ZalveLia.ViewModel
{
    class BookmarkWindowVM : ViewModelBase
    {
        #region フィールド

        /// <summary>
        /// One BookmarkInfo per bookmark, in id order; index 0 is id 1.
        /// </summary>
        private ObservableCollection<BookmarkInfo> _bookmarkInfoList;
        /// <summary>
        /// The constructor adds one false per bookmark.
        /// </summary>
        private ObservableCollection<bool> _isEditBookmarkList;
        /// <summary>
        /// The constructor adds one true per bookmark.
        /// </summary>
        private ObservableCollection<bool> _isViewBookmarkList;

        /// <summary>
        /// Written as the datePeriod of every default bookmark that newxdoc creates.
        /// </summary>
        private const String periodFixed = "fixed";
        /// <summary>
        /// Loaded from the startBookmarkSearch setting in the constructor; bookmarkOK writes it
        /// back only on success.
        /// </summary>
        private bool isBookmarkStart;
        /// <summary>
        /// One flag per bookmark; bookmarkOK reads indices 0 to 3 and SaveBookmark reads its
        /// parameter index, so this list needs at least four entries.
        /// </summary>
        private ObservableCollection<bool> _isEditList;
        /// <summary>
        /// Cast to int, this selects the BookmarkInfoList entry that bookmarkOK applies.
        /// </summary>
        private BookmarkType _bookmarkType;
        private ObservableCollection<DateType> _dateTypeList;
        /// <summary>
        /// Runs SaveBookmark with the bookmark index as its parameter.
        /// </summary>
        public DelegateCommand<int> ModeChangeCommand { get; set; }
        /// <summary>
        /// Runs OpenTagSettingWindow with the bookmark index as its parameter.
        /// </summary>
        public DelegateCommand<int> OpenTagSettingWindowCommandMain { get; set; }

        public string fpath
        {
            get
            {
                // The path is rebuilt from the setting on each read, so a changed dataPath takes
                // effect at the next load or save.
                return Properties.Settings.Default.dataPath + "/bookmarklists.xml";
            }
        }
        #endregion

        public bool IsBookmarkStart
        {
            get { return isBookmarkStart; }
            set
            {
                isBookmarkStart = value;
                OnPropertyChanged("IsBookmarkStart");
            }
        }
        public ObservableCollection<bool> IsEditList
        {
            get
            {
                return _isEditList;
            }
            set
            {
                _isEditList = value;
                OnPropertyChanged("IsEditList");
            }
        }
        public BookmarkType BookmarkType
        {
            get
            {
                return _bookmarkType;
            }
            set
            {
                _bookmarkType = value;
                OnPropertyChanged("BookmarkType");
            }
        }
        public ObservableCollection<DateType> DateTypeList
        {
            get
            {
                return _dateTypeList;
            }
            set
            {
                _dateTypeList = value;
                OnPropertyChanged("DateTypeList");
            }
        }

        /// <summary>
        /// Returns true only after copying the selected bookmark into the search fields and saving
        /// the start setting. It returns false when any of the four bookmarks is in edit mode, or
        /// after an error message.
        /// </summary>
        public Boolean bookmarkOK()
        {
            if (!IsEditList[0] && !IsEditList[1] && !IsEditList[2] && !IsEditList[3])
            {

                try
                {
                    // An index outside the list throws here and lands in the catch below.
                    var bookmarkInfo = BookmarkInfoList[(int)this.BookmarkType];
                    var periodEnum = bookmarkInfo.DateType;
                    //開始日
                    var dayNowTmp = DateTime.Today;

                    // The range is a one-year span ending today. It starts on the day after
                    // today's date one year earlier and ends on today.
                    if (periodEnum.Equals(DateType.LASTYEAR))
                    {
                        //期間が前年
                        var regisDatePrevious = dayNowTmp.AddYears(-1);
                        dateFrom = regisDatePrevious.AddDays(1);
                        dateTo = dayNowTmp;

                    }
                    else if (periodEnum.Equals(DateType.LASTWEEK))
                    {
                        // DayOfWeek counts Sunday as 0. On a Wednesday (3) this gives today-10 to
                        // today-4, the previous Sunday through Saturday. On a Sunday it gives
                        // today-7 to today-1.
                        dateFrom = dayNowTmp.AddDays(-7 - (int)dayNowTmp.DayOfWeek);
                        dateTo = dayNowTmp.AddDays(-1 - (int)dayNowTmp.DayOfWeek);
                    }
                    else if (periodEnum.Equals(DateType.THISWEEK))
                    {
                        // On a Wednesday this gives today-3 to today+3, Sunday through Saturday,
                        // so the range can end in the future.
                        dateFrom = dayNowTmp.AddDays(0 - (int)dayNowTmp.DayOfWeek);
                        dateTo = dayNowTmp.AddDays(6 - (int)dayNowTmp.DayOfWeek);
                    }
                    else if (periodEnum.Equals(DateType.LASTMONTH))
                    {
                        // Moving back one month from the first of this month gives the first of
                        // the previous month.
                        var regisDatePrevious = new DateTime(dayNowTmp.Year, dayNowTmp.Month, 1);
                        dateFrom = regisDatePrevious.AddMonths(-1);

                        regisDatePrevious = new DateTime(dayNowTmp.Year, dayNowTmp.Month, 1);
                        // Going one day back from the first of this month gives the previous
                        // month's last day, whether that month has 28, 29, 30 or 31 days.
                        dateTo = regisDatePrevious.AddDays(-1);
                    }
                    else if (periodEnum.Equals(DateType.THISMONTH))
                    {
                        // The range runs from the first to the last day of the current month. The
                        // last day is the first of next month minus one, and AddMonths rolls
                        // December over into January of the next year.
                        dateFrom = new DateTime(dayNowTmp.Year, dayNowTmp.Month, 1);
                        var regisDatePrevious = new DateTime(dayNowTmp.Year, dayNowTmp.Month, 1);
                        regisDatePrevious = regisDatePrevious.AddMonths(1);
                        dateTo = regisDatePrevious.AddDays(-1);
                    }
                    else
                    {
                        // Any other period, such as a fixed one, uses the dates stored in the
                        // bookmark.
                        dateFrom = bookmarkInfo.dateFrom;
                        dateTo = bookmarkInfo.dateTo;
                    }

                    // The pips, lot and profit bounds are copied in their string forms.
                    pipsFrom = bookmarkInfo.PipsFromStr;
                    pipsTo = bookmarkInfo.PipsToStr;
                    lotFrom = bookmarkInfo.LotFromStr;
                    lotTo = bookmarkInfo.LotToStr;
                    profitFrom = bookmarkInfo.ProfitFromStr;
                    profitTo = bookmarkInfo.ProfitToStr;

                    TagEquationSettingDone(bookmarkInfo.TagList);

                    // The start-search checkbox is persisted only on this success path.
                    Properties.Settings.Default.startBookmarkSearch = IsBookmarkStart;
                    Properties.Settings.Default.Save();
                    return true;
                }
                catch (Exception e)
                {
                    // Fields assigned before the failure keep their new values.
                    System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Resources.Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// param is the bookmark index.
        /// </summary>
        public void OpenTagSettingWindow(int param)
        {
            // The window is created before the try so that the CreateTagSearchOpenException
            // handler can close it.
            var tagSearchModWin = new createTagSearch();
            try
            {
                var indiv = BookmarkInfoList[param];
                // ToList makes a copy, so the dialog's edits reach the bookmark only when the
                // dialog returns true.
                List<string> tmpTag = indiv.TagList.ToList();
                // The copy always starts with an empty string. An empty list becomes [""],
                // ["A","B"] becomes ["","A","B"], and ["","A"] stays as it is.
                if (tmpTag != null && tmpTag.Count == 0)
                {
                    tmpTag.Add("");
                }
                else if (tmpTag != null && !tmpTag[0].Equals(""))
                {
                    tmpTag.Insert(0, "");
                }
                var tagSearchModwinVM = new CreateTagSearchVM(tmpTag);
                tagSearchModWin.DataContext = tagSearchModwinVM;
                // ShowDialog blocks until the window closes and returns a nullable bool.
                var dialogResult = tagSearchModWin.ShowDialog();

                if (dialogResult == true)
                {
                    // Only a true result replaces the tag list. The new list is the dialog view
                    // model's list, as it is, and the file is not saved here.
                    BookmarkInfoList[param].TagList = tagSearchModwinVM.TagEquationPartsInfoList;
                }
            }
            catch (CreateTagSearchOpenException e)
            {
                // This closes the dialog without showing a message.
                tagSearchModWin.Close();
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Resources.Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Writes bookmark param back to the file, using id param+1. For example, param 2 loads the
        /// file, finds the element with id="3", replaces it with a new bookmark3 element and saves
        /// the whole file. Nothing is written while that bookmark's IsEditList flag is true.
        /// </summary>
        public void SaveBookmark(int param)
        {
            if (!IsEditList[param])
            {
                try
                {
                    int id = param + 1;
                    XDocument xDoc = XDocument.Load(fpath);

                    // This query is lazy and runs at FirstOrDefault below. A child element without
                    // an id attribute throws inside the Where.
                    IEnumerable<XElement> bookmarks = xDoc
                        .Element("bookmarklist")
                        .Elements()
                        .Where(s => s.Attribute("id").Value == id.ToString());

                    // One tag element is added per string, including a leading empty string.
                    XElement tageqList = new XElement("tageqList");
                    foreach (String tags in BookmarkInfoList[param].TagList)
                    {
                        XElement tag = new XElement("tag", tags);
                        tageqList.Add(tag);
                    }

                    BookmarkInfo indiv = BookmarkInfoList[param];
                    // The element name is rebuilt from the id, so the replacement keeps the
                    // bookmarkN naming that newxdoc uses.
                    XElement xElement = new XElement(string.Format("bookmark{0}", id),
                        new XAttribute("id", id),
                        new XElement("datePeriod", indiv.DateTypeStr),
                        new XElement("dateFrom", indiv.DateFromStr),
                        new XElement("dateTo", indiv.DateToStr),
                        new XElement("pipsFrom", indiv.pipsFrom),
                        new XElement("pipsTo", indiv.pipsTo),
                        new XElement("lotFrom", indiv.lotFrom),
                        new XElement("lotTo", indiv.lotTo),
                        new XElement("profitFrom", indiv.profitFrom),
                        new XElement("profitTo", indiv.profitTo),
                        tageqList);
                    // If no element has the id, FirstOrDefault yields null. The
                    // NullReferenceException that follows goes to the general catch, which only
                    // shows a message.
                    bookmarks.FirstOrDefault().ReplaceWith(xElement);
                    // This overwrites the whole file, including the other three bookmarks as they
                    // were loaded.
                    xDoc.Save(fpath);

                }
                catch (System.Xml.XmlException)
                {
                    System.Windows.Forms.MessageBox.Show("お気に入り検索設定ファイルの読み書き時にエラーが発生しました。", Resources.Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    throw new BookmarkWindowOpenException();
                }
                catch (FileNotFoundException)
                {
                    System.Windows.Forms.MessageBox.Show("お気に入り検索設定ファイルが見つかりませんでした。保存フォルダを再設定してください。", Resources.Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    throw new BookmarkWindowOpenException();
                }
                catch (DirectoryNotFoundException)
                {
                    System.Windows.Forms.MessageBox.Show("お気に入り検索設定ファイルが見つかりませんでした。保存フォルダを再設定してください。", Resources.Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    throw new BookmarkWindowOpenException();
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Resources.Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                }
            }
        }


        /// <summary>
        /// Writes a default file only when fpath does not exist, and leaves an existing file
        /// untouched even if its content is unreadable.
        /// </summary>
        public void newxdoc()
        {
            if (!File.Exists(fpath))
            {
                // The file gets four bookmarks with ids 1 to 4 and the same content. Each has a
                // fixed period, both dates set to the current time, every numeric bound set to
                // NO_VALUE, and one empty tag.
                XDocument doc = new XDocument(
                    new XDeclaration("1.0", "utf-8", "true"),
                    new XComment("LINQ to XML Sample http://linqsample.example"),
                    new XElement("bookmarklist",
                        new XElement("bookmark1",
                            new XAttribute("id", "1"),
                            new XElement("datePeriod", periodFixed),
                            new XElement("dateFrom", System.DateTime.Now),
                            new XElement("dateTo", System.DateTime.Now),
                            new XElement("pipsFrom", Resources.LogicalMark.NO_VALUE),
                            new XElement("pipsTo", Resources.LogicalMark.NO_VALUE),
                            new XElement("lotFrom", Resources.LogicalMark.NO_VALUE),
                            new XElement("lotTo", Resources.LogicalMark.NO_VALUE),
                            new XElement("profitFrom", Resources.LogicalMark.NO_VALUE),
                            new XElement("profitTo", Resources.LogicalMark.NO_VALUE),
                            new XElement("tageqList",
                                new XElement("tag", ""))
                        ),
                        new XElement("bookmark2",
                            new XAttribute("id", "2"),
                            new XElement("datePeriod", periodFixed),
                            new XElement("dateFrom", System.DateTime.Now),
                            new XElement("dateTo", System.DateTime.Now),
                            new XElement("pipsFrom", Resources.LogicalMark.NO_VALUE),
                            new XElement("pipsTo", Resources.LogicalMark.NO_VALUE),
                            new XElement("lotFrom", Resources.LogicalMark.NO_VALUE),
                            new XElement("lotTo", Resources.LogicalMark.NO_VALUE),
                            new XElement("profitFrom", Resources.LogicalMark.NO_VALUE),
                            new XElement("profitTo", Resources.LogicalMark.NO_VALUE),
                            new XElement("tageqList",
                                new XElement("tag", ""))
                        ),
                            new XElement("bookmark3",
                            new XAttribute("id", "3"),
                            new XElement("datePeriod", periodFixed),
                            new XElement("dateFrom", System.DateTime.Now),
                            new XElement("dateTo", System.DateTime.Now),
                            new XElement("pipsFrom", Resources.LogicalMark.NO_VALUE),
                            new XElement("pipsTo", Resources.LogicalMark.NO_VALUE),
                            new XElement("lotFrom", Resources.LogicalMark.NO_VALUE),
                            new XElement("lotTo", Resources.LogicalMark.NO_VALUE),
                            new XElement("profitFrom", Resources.LogicalMark.NO_VALUE),
                            new XElement("profitTo", Resources.LogicalMark.NO_VALUE),
                            new XElement("tageqList",
                                new XElement("tag", ""))
                        ),
                                new XElement("bookmark4",
                            new XAttribute("id", "4"),
                            new XElement("datePeriod", periodFixed),
                            new XElement("dateFrom", System.DateTime.Now),
                            new XElement("dateTo", System.DateTime.Now),
                            new XElement("pipsFrom", Resources.LogicalMark.NO_VALUE),
                            new XElement("pipsTo", Resources.LogicalMark.NO_VALUE),
                            new XElement("lotFrom", Resources.LogicalMark.NO_VALUE),
                            new XElement("lotTo", Resources.LogicalMark.NO_VALUE),
                            new XElement("profitFrom", Resources.LogicalMark.NO_VALUE),
                            new XElement("profitTo", Resources.LogicalMark.NO_VALUE),
                            new XElement("tageqList",
                                new XElement("tag", ""))
                        )
                    )
                    );
                // Save throws DirectoryNotFoundException if the data folder is missing, and the
                // constructor's catch handles it.
                doc.Save(fpath);

            }
        }

        /// <summary>
        /// The constructor fills this with four entries; SaveBookmark and OpenTagSettingWindow
        /// index into it by bookmark number.
        /// </summary>
        public ObservableCollection<BookmarkInfo> BookmarkInfoList
        {
            get
            {
                return _bookmarkInfoList;
            }
            set
            {
                _bookmarkInfoList = value;
                OnPropertyChanged("BookmarkInfoList");
            }
        }
        public ObservableCollection<bool> IsEditBookmarkList
        {
            get
            {
                return _isEditBookmarkList;
            }
            set
            {
                _isEditBookmarkList = value;
                OnPropertyChanged("IsEditBookmarkList");
            }
        }
        public ObservableCollection<bool> IsViewBookmarkList
        {
            get
            {
                return _isViewBookmarkList;
            }
            set
            {
                _isViewBookmarkList = value;
                OnPropertyChanged("IsViewBookmarkList");
            }
        }

        /// <summary>
        /// Order matters here: newxdoc must run before Load so that the file exists. The
        /// collections and commands are created only after a successful load, so a load failure
        /// leaves them null.
        /// </summary>
        public BookmarkWindowVM()
        {
            try
            {
                newxdoc();
                //XML読込
                IEnumerable<XElement> settings = XDocument.Load(fpath)
                        .Element("bookmarklist")
                        .Elements();

                BookmarkInfoList = new ObservableCollection<BookmarkInfo>();
                IsEditBookmarkList = new ObservableCollection<bool>();
                IsViewBookmarkList = new ObservableCollection<bool>();
                ModeChangeCommand = new DelegateCommand<int>(SaveBookmark, null);
                OpenTagSettingWindowCommandMain = new DelegateCommand<int>(OpenTagSettingWindow, null);

                // Ids run from 1 to 4, so each entry lands at index id-1, the same mapping
                // SaveBookmark uses.
                for (int id = 1; id <= 4; id++)
                {
                    // A missing id gives null here, and the Element calls below then throw. The
                    // general catch only shows a message, so the constructor finishes with fewer
                    // than four entries.
                    var bookmarks = settings
                       .Where(s => s.Attribute("id").Value == id.ToString())
                       .FirstOrDefault();

                    var bookmarkInfo = new BookmarkInfo(
                            bookmarks.Element("datePeriod").Value,
                            bookmarks.Element("dateFrom").Value,
                            bookmarks.Element("dateTo").Value,
                            bookmarks.Element("pipsFrom").Value,
                            bookmarks.Element("pipsTo").Value,
                            bookmarks.Element("lotFrom").Value,
                            bookmarks.Element("lotTo").Value,
                            bookmarks.Element("profitFrom").Value,
                            bookmarks.Element("profitTo").Value,
                                bookmarks.Element("tageqList").Elements()
                                .Select(s => s.Value).ToList()
                        );
                    BookmarkInfoList.Add(bookmarkInfo);
                    IsEditBookmarkList.Add(false);
                    IsViewBookmarkList.Add(true);
                }



                // This selects the first bookmark for bookmarkOK.
                BookmarkType = BookmarkType.TYPE1;
                DateTypeList = new ObservableCollection<DateType>
                    {
                        DateType.ANYDAY,
                        DateType.ANYDAY,
                        DateType.ANYDAY,
                        DateType.ANYDAY,
                    };
                // Four false flags let bookmarkOK read indices 0 to 3 and let SaveBookmark write.
                IsEditList = new ObservableCollection<bool> { false, false, false, false };
                IsBookmarkStart = Properties.Settings.Default.startBookmarkSearch;


            }
            catch (System.Xml.XmlException)
            {
                System.Windows.Forms.MessageBox.Show("お気に入り検索設定ファイルの読み書き時にエラーが発生しました。", Resources.Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                throw new BookmarkWindowOpenException();
            }
            catch (FileNotFoundException)
            {
                System.Windows.Forms.MessageBox.Show("お気に入り検索設定ファイルが見つかりませんでした。保存フォルダを再設定してください。", Resources.Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                throw new BookmarkWindowOpenException();
            }
            catch (DirectoryNotFoundException)
            {
                System.Windows.Forms.MessageBox.Show("お気に入り検索設定ファイルが見つかりませんでした。保存フォルダを再設定してください。", Resources.Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                throw new BookmarkWindowOpenException();
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Resources.Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

        }
    }


    /// <summary>
    /// Thrown by the constructor and SaveBookmark after they have shown their own message.
    /// </summary>
    public class BookmarkWindowOpenException : System.Exception
    {
        /// <summary>
        /// This public field hides the inherited Message property. Its text is seen only through a
        /// BookmarkWindowOpenException-typed reference; read through Exception, Message returns the
        /// base default text.
        /// </summary>
        public String Message = "お気に入り検索ウィンドウの起動に失敗しました。";
        public BookmarkWindowOpenException() : base()
        {
        }
    }
}
