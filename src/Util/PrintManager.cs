/*
 * Prints trade records through a Windows Forms print dialog: either the current trade alone, or
 * every trade in the search results after a summary page of the search conditions. print resets
 * the shared state and starts the job. The framework then calls pd_PrintPage once per sheet, and
 * that handler reads and advances two counters: tlistCount (which trade) and pagenumber (which
 * sheet of that trade). Each trade's images are found in the data folder by an ID prefix, and
 * setImg scales each one into a fixed box.
 */
using ZalveLia.Properties;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Printing;
using ZalveLia.ViewModel;
using ZalveLia.Resources;


namespace ZalveLia.Util
{
    class PrintManager : ViewModelBase
    {

        /// <summary>
        /// Folder that holds the trade images; an unset setting gives an empty string rather than
        /// null.
        /// </summary>
        public string imgpath
        {
            get
            {
                return Properties.Settings.Default.dataPath ?? "";
            }
        }

        /// <summary>
        /// File names of the current trade's images, rebuilt on every sheet and read by index in
        /// setImg.
        /// </summary>
        private List<string> imglist;

        /// <summary>
        /// Vertical space between images that are stacked on the sheets after a trade's first
        /// sheet.
        /// </summary>
        private int imggap = 30;

        /// <summary>
        /// Left offset of every image box.
        /// </summary>
        private int imgsidegap = 70;

        /// <summary>
        /// Height, and below it width, of the box each image is fitted into; 350 by 700 gives a box
        /// height-to-width ratio of 0.5, which each image's own ratio is compared against.
        /// </summary>
        private int height = 350;

        private int width = 700;

        /// <summary>
        /// Sheet of the current trade being drawn: 1 holds details, tags, comment and the first
        /// image; 2 holds images 1 to 3; 3 holds images 4 to 6; any higher value draws image 7
        /// onward.
        /// </summary>
        private int pagenumber;

        /// <summary>
        /// True when printing only the current trade; then no summary page and no page counter are
        /// drawn.
        /// </summary>
        private bool onlyThisPage = true;

        /// <summary>
        /// Index into printTradeList of the trade being printed; -1 means the summary page of an
        /// all-trades job has not been printed yet.
        /// </summary>
        private int tlistCount;

        private int tlistTotal;

        /// <summary>
        /// Trade drawn on the current sheet, chosen again at the start of each trade sheet.
        /// </summary>
        private TradeInfo tradeInfo;

        /// <summary>
        /// Trades for this job, captured after the dialog is accepted.
        /// </summary>
        private ObservableCollection<TradeInfo> printTradeList;

        /// <summary>
        /// Resets the job counters before any page event can run and refuses an all-trades print
        /// unless either licence check passes. It fills the list and calls Print only when the user
        /// confirms the dialog, so cancelling starts no job.
        /// </summary>
        public void print(bool isAll)
        {
            PrintDocument pd = new PrintDocument();

            pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);

            pagenumber = 1;


            onlyThisPage = !isAll;

            PrintDialog printd = new PrintDialog();
            printd.Document = pd;

            // Starting at -1 makes the first sheet of an all-trades job the search-condition
            // summary.
            tlistCount = -1;

            // Only printing all trades needs a licence. The warning offers OK and Cancel, but
            // either answer returns without printing.
            if(isAll && !LicenceManager.checklicence(Settings.Default.licence) && !LicenceManager.checkNormalLicence(Settings.Default.licence))
            {
                MessageBox.Show("この機能はライセンス登録が必要です。ライセンスをご購入ください。", Caption.exclaim, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                return;
            }

            if (printd.ShowDialog() == DialogResult.OK)
            {
                if (isAll)
                {
                    // A new collection is built from the results, so the job keeps its own list of
                    // trades.
                    printTradeList = new ObservableCollection<TradeInfo>(SearchResults);
                }
                else
                {
                    printTradeList = new ObservableCollection<TradeInfo>(new List<TradeInfo>() { CurrentTradeInfo });
                }

                pd.Print();
            }
        }

        /// <summary>
        /// Turns the logical-mark tokens of the tag expression into readable operators and
        /// parentheses; any other token, such as a tag name, is returned unchanged.
        /// </summary>
        private string logicalMarkToStr(string str)
        {
            if (str == LogicalMark.AND)
            {
                return "AND";
            }
            if (str == LogicalMark.OR)
            {
                return "OR";
            }
            if (str == LogicalMark.NOT)
            {
                return "NOT";
            }
            if (str == LogicalMark.RIGHTPSIS)
            {
                return ")";
            }
            if (str == LogicalMark.LEFTPSIS)
            {
                return "(";
            }

            return str;
        }

        /// <summary>
        /// Draws one sheet per call and sets e.HasMorePages. It also advances tlistCount and
        /// pagenumber so the next call knows what to draw. Each trade takes one sheet, plus further
        /// sheets only for images after the first.
        /// </summary>
        void pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            Font font = new Font("メイリオ", 12);
            Font builtFont = new Font("メイリオ", 12, FontStyle.Bold);
            Brush blackBrush = new SolidBrush(Color.Black);

            // Summary sheet, drawn once at the start of an all-trades job, before any trade.
            if (!onlyThisPage && tlistCount == -1)
            {
                e.Graphics.DrawString("検索条件", new Font("メイリオ", 16, FontStyle.Bold), blackBrush, new PointF(30, 30));
                e.Graphics.DrawString("日付", builtFont, blackBrush, new PointF(30, 70));
                e.Graphics.DrawString(ViewModelBase.dateFrom.ToString("yyyy/MM/dd") + " ～ " + dateTo.ToString("yyyy/MM/dd"), font, blackBrush, new PointF(140, 70));
                e.Graphics.DrawString("pips", builtFont, blackBrush, new PointF(30, 110));
                e.Graphics.DrawString(pipsFrom + " ～ " + pipsTo, font, blackBrush, new PointF(140, 110));
                e.Graphics.DrawString("枚数", builtFont, blackBrush, new PointF(30, 150));
                e.Graphics.DrawString(lotFrom + " ～ " + lotTo, font, blackBrush, new PointF(140, 150));
                e.Graphics.DrawString("収益(円)", builtFont, blackBrush, new PointF(30, 190));
                e.Graphics.DrawString(profitFrom + " ～ " + profitTo, font, blackBrush, new PointF(140, 190));
                e.Graphics.DrawString("タグ条件式", builtFont, blackBrush, new PointF(30, 230));
               
                string tagequ = "";

                // Joins the expression tokens with a trailing space each; a tag, the AND mark and
                // another tag become "tag1 AND tag2 ".
                foreach (string one in TagEquationPartsInfoList.Select(xx => xx.name).ToList())
                {
                    tagequ += logicalMarkToStr(one) + " ";
                }

                e.Graphics.DrawString(tagequ, font, blackBrush, new PointF(40, 270));
                e.Graphics.DrawString("検索結果：" + TotalNum.ToString() + "件", builtFont, blackBrush, new PointF(30, 310));

                // An empty result list ends the job after the summary; otherwise tlistCount moves
                // to 0 so the next sheet prints the first trade.
                e.HasMorePages = printTradeList.Count != 0;
                tlistCount++;
                return;
            }

            if (!onlyThisPage)
            {
                // In all-trades mode the trade comes from the job list by index, so tlistCount
                // must stay below its count.
                tradeInfo = printTradeList[tlistCount];
            }
            else
            {
                
                tradeInfo = CurrentTradeInfo;
            }

            //フォント

            Font bigTitleStyle = new Font("メイリオ", 9, FontStyle.Bold);

            Font titleStyle = new Font("メイリオ", 9, FontStyle.Bold);

            Font innerTitleStyle = new Font("メイリオ", 7.5f, FontStyle.Regular);

            Font someStyle = new Font("メイリオ", 6.5f);

            Font someStyle2 = new Font("メイリオ", 8.0f, FontStyle.Regular);

            DirectoryInfo dinfo = new DirectoryInfo(imgpath);
            
            // Takes every file in the data folder whose name starts with the trade ID and an
            // underscore; the order GetFiles returns decides which image counts as the first.
            imglist = dinfo.GetFiles(string.Format("{0}_*", tradeInfo.ID)).Select(f => f.Name).ToList();

            //横幅
            int daiWidth = 800;

            //文字列横幅
            int wordWidth = 470;

            //ドット横幅
            int dotwidth = 730;

            //1ページで終わるかどうか
            bool noMorePage = false;


            //トレード詳細
            int[] detailsx = { 60, 135, 205, 275 };

            //各トレードx座標
            int[] x = { detailsx[0] - 40, detailsx[1], detailsx[2], detailsx[3] };

            //ｙ座標基礎
            int yCoodBase = 50;

            //高さ
            int gap = 25;

            //各隊プリンy座標
            int[] y = { yCoodBase, yCoodBase + gap, yCoodBase + gap * 2, yCoodBase + gap * 3, yCoodBase + gap * 4, yCoodBase + gap * 5 };

            // Width of the detail-table frame, from x 17 to 347.
            int fourrecty = 330;

            // Height of the detail-table frame, 125, covering the four score rows and the totals
            // row.
            int fivetwoy = gap * 5;

            int dotrectx = 350;

            //ドット隊座標y
            int dotedgeheight = 50;

            // black pen (width = 1)
            Pen p = new Pen(Color.FromArgb(255, 0, 0, 0), 1.0f);


            #region imagix
            // First sheet of a trade: detail table, tags, comment and the first image.
            if (pagenumber == 1)
            {
                //4分割トレード表
                int fourrectgawa = 3;
                // Frames start 3 above and left of the text: x[0]-3 = 17 and y[1]-3 = 72. The y
                // rows are 50, 75, 100, 125, 150 and 175, so the headers sit at 50, the four
                // scores at 75 to 150 and the totals at 175.
                e.Graphics.DrawRectangle(p, x[0] - fourrectgawa, y[1] - fourrectgawa, fourrecty, fivetwoy);
                e.Graphics.DrawRectangle(p, x[1] - fourrectgawa, y[1] - fourrectgawa, x[2] - x[1], fivetwoy);
                e.Graphics.DrawRectangle(p, x[2] - fourrectgawa, y[1] - fourrectgawa, x[3] - x[2], fivetwoy);

                //5番目のタイトル部分
                e.Graphics.DrawRectangle(p, x[0] - fourrectgawa, y[5] - fourrectgawa, fourrecty, gap);
                e.Graphics.DrawString("トレード詳細", bigTitleStyle, blackBrush, new PointF(15, 15));                

                e.Graphics.DrawString("日付", titleStyle, blackBrush, new PointF(detailsx[0], y[0]));
                e.Graphics.DrawString("pips", titleStyle, blackBrush, new PointF(detailsx[1], y[0]));
                e.Graphics.DrawString("枚数", titleStyle, blackBrush, new PointF(detailsx[2], y[0]));
                e.Graphics.DrawString("収益(円)", titleStyle, blackBrush, new PointF(detailsx[3], y[0]));


                // tradeScores must hold at least four entries; each row prints one entry's date,
                // pips, lot and profit.
                e.Graphics.DrawString(tradeInfo.tradeScores[0].divEntryDateStr, innerTitleStyle, blackBrush, new PointF(x[0], y[1]));
                e.Graphics.DrawString(tradeInfo.tradeScores[0].divPipsStr, innerTitleStyle, blackBrush, new PointF(x[1], y[1]));
                e.Graphics.DrawString(tradeInfo.tradeScores[0].divLotStr, innerTitleStyle, blackBrush, new PointF(x[2], y[1]));
                e.Graphics.DrawString(tradeInfo.tradeScores[0].divProfitStr, innerTitleStyle, blackBrush, new PointF(x[3], y[1]));

                e.Graphics.DrawString(tradeInfo.tradeScores[1].divEntryDateStr, innerTitleStyle, blackBrush, new PointF(x[0], y[2]));
                e.Graphics.DrawString(tradeInfo.tradeScores[1].divPipsStr, innerTitleStyle, blackBrush, new PointF(x[1], y[2]));
                e.Graphics.DrawString(tradeInfo.tradeScores[1].divLotStr, innerTitleStyle, blackBrush, new PointF(x[2], y[2]));
                e.Graphics.DrawString(tradeInfo.tradeScores[1].divProfitStr, innerTitleStyle, blackBrush, new PointF(x[3], y[2]));

                e.Graphics.DrawString(tradeInfo.tradeScores[2].divEntryDateStr, innerTitleStyle, blackBrush, new PointF(x[0], y[3]));
                e.Graphics.DrawString(tradeInfo.tradeScores[2].divPipsStr, innerTitleStyle, blackBrush, new PointF(x[1], y[3]));
                e.Graphics.DrawString(tradeInfo.tradeScores[2].divLotStr, innerTitleStyle, blackBrush, new PointF(x[2], y[3]));
                e.Graphics.DrawString(tradeInfo.tradeScores[2].divProfitStr, innerTitleStyle, blackBrush, new PointF(x[3], y[3]));

                e.Graphics.DrawString(tradeInfo.tradeScores[3].divEntryDateStr, innerTitleStyle, blackBrush, new PointF(x[0], y[4]));
                e.Graphics.DrawString(tradeInfo.tradeScores[3].divPipsStr, innerTitleStyle, blackBrush, new PointF(x[1], y[4]));
                e.Graphics.DrawString(tradeInfo.tradeScores[3].divLotStr, innerTitleStyle, blackBrush, new PointF(x[2], y[4]));
                e.Graphics.DrawString(tradeInfo.tradeScores[3].divProfitStr, innerTitleStyle, blackBrush, new PointF(x[3], y[4]));


                e.Graphics.DrawString(tradeInfo.entryDateStr, titleStyle, blackBrush, new PointF(x[0], y[5]));
                e.Graphics.DrawString(tradeInfo.pipsStr, titleStyle, blackBrush, new PointF(x[1], y[5]));
                e.Graphics.DrawString(tradeInfo.lotStr, titleStyle, blackBrush, new PointF(x[2], y[5]));
                e.Graphics.DrawString(tradeInfo.profitStr, titleStyle, blackBrush, new PointF(x[3], y[5]));

                //タグリスト

                int tagy = dotedgeheight;

                int tagx = 30;

                int dottagx = 290;

                int dotx = dotrectx;

                //列カウンタ
                int tagcount = 0;

                int taggap = 25;

                int widthtag = 440;

                // Tag box, 440 wide and 120 high, whose top edge is at y 70, just under the
                // heading at y 50.
                e.Graphics.DrawRectangle(p, dotrectx+5, dotedgeheight+20, widthtag, 120);

                e.Graphics.DrawString("タグ", titleStyle, blackBrush, new PointF(dotrectx + 20, tagy));

                tagy += 30;

                // Tags run three per row. The column centres are 350 + 73, 350 + 220 and 350 + 366
                // (423, 570 and 716), and each tag starts 55 left of its centre, at 368, 515 or
                // 661. Every third tag after the first moves down 25 from y 80, so the fourth tag
                // lands at (368, 105).
                foreach (string one in tradeInfo.tagList)
                {

                    if (tagcount % 3 == 1)
                    {
                        dotx = dotrectx+widthtag/2;
                    }
                    else if(tagcount % 3 == 2)
                    {
                        dotx = dotrectx+widthtag*5/6;
                    }
                    else
                    {
                        dotx = dotrectx + widthtag/6;

                        if(tagcount!= 0)
                        {
                            tagy += taggap;
                        }
                    }

                    e.Graphics.DrawString(one, someStyle, blackBrush, dotx- widthtag/8, tagy);

                    tagcount++;
                }



                //ドット送り

                RectangleF dot = new RectangleF(tagx, dottagx, dotwidth, wordWidth);

                // The comment wraps inside a 730 by 470 rectangle at (30, 290), under a heading 25
                // above it.
                e.Graphics.DrawString("コメント", titleStyle, blackBrush, new PointF(20, dottagx-25));

                e.Graphics.DrawString(tradeInfo.comment, someStyle2, blackBrush, dot);

                e.Graphics.DrawString("画像", titleStyle, blackBrush, new PointF(20, 720));
                // The trade is assumed to fit on this sheet until a second image is found.
                noMorePage = true;

                if (imglist.Count != 0)
                {
                    //画像の元の大きさを取るとき
                    double imgkeisuu;

                    // The file is opened here only to read its height-to-width ratio; it is loaded
                    // again below for drawing.
                    using (FileStream fs = new FileStream(dinfo + "/" + imglist[0], FileMode.Open, FileAccess.Read))
                    {
                        System.Drawing.Image image = System.Drawing.Image.FromStream(fs);

                        imgkeisuu = (double)image.Height / image.Width;
                        image.Dispose();
                    }


                    //セットする時の四角
                    RectangleF myrec = new RectangleF(imgsidegap, 750, width, height);

                    //係数計算
                    int calheight = (int)(imgkeisuu * width);
                    int calwidth = (int)(height / imgkeisuu);

                    // A ratio below the box's 0.5 means a wide image, which fills the 700 width:
                    // 1920 by 800 (ratio about 0.417) gets height 291. Otherwise the image fills
                    // the 350 height: 800 by 1200 (ratio 1.5) gets width 233.
                    if (imgkeisuu < (double)height / width)
                    {
                        //横幅のみ
                        myrec = new RectangleF(imgsidegap, 750, width, calheight);
                    }
                    else
                    {
                        myrec = new RectangleF(imgsidegap, 750, calwidth, height);
                    }

                    Image img = Image.FromFile(dinfo + "/" + imglist[0]);

                    e.Graphics.DrawImage(img, myrec);

                    img.Dispose();

                    // More images send the trade on to image sheets, with tlistCount still on this
                    // trade.
                    if (imglist.Count != 1)
                    {
                        noMorePage = false;
                        pagenumber = 2;
                    }
                }

            }
            else if (pagenumber == 2)
            {
                int imgy = imggap;

                int count = 0;

                foreach (string one in imglist)
                {
                    // Images 1 to 3 stack at y 30, 410 and 790: each is 380 below the last, its
                    // 350 height plus the 30 gap.
                    if (count >= 1 && count <= 3)
                    {
                        setImg(count, imgy, dinfo, e);
                        imgy = imgy + height + imggap;

                        // With 5 images, image 3 still has a later image and there are more than
                        // four, so the next sheet is page 3. With exactly 4 images, image 3 is the
                        // last and the trade ends here.
                        if (count + 1 < imglist.Count)
                        {
                            noMorePage = false;

                            if (imglist.Count > 4)
                            {
                                pagenumber = 3;
                            }
                        }
                        else
                        {
                            noMorePage = true;
                        }
                    }
                    count++;
                }

            }
            else if (pagenumber == 3)
            {
                int imgy = imggap;

                int count = 0;

                foreach (string one in imglist)
                {
                    // Images 4 to 6 follow the same rule, with page 4 chosen when there are more
                    // than seven images.
                    if (count >= 4 && count <= 6)
                    {
                        setImg(count, imgy, dinfo, e);
                        imgy = imgy + height + imggap;
                        noMorePage = true;

                        if (count + 1 < imglist.Count)
                        {
                            noMorePage = false;

                            if (imglist.Count > 7)
                            {
                                pagenumber = 4;
                            }
                        }
                        else
                        {
                            noMorePage = true;
                        }
                    }
                    count++;
                }
            }
            else
            {
                int imgy = imggap;

                int count = 0;

                foreach (string one in imglist)
                {
                    // Every image from index 7 onward is stacked on this one sheet.
                    if (count >= 7)
                    {
                        setImg(count, imgy, dinfo, e);
                        imgy = imgy + height + imggap;
                    }
                    count++;
                }

                if (count + 1 < imglist.Count)
                {
                    noMorePage = false;
                }
                else
                {
                    noMorePage = true;
                }

                // The trade ends on this sheet in every case.
                noMorePage = true;
            }

            // A finished single trade returns here, leaving HasMorePages at its default false, so
            // the job ends.
            if (onlyThisPage && noMorePage)
            {
                return;
            }
            #endregion


            
            //ページカウンター
            if (!onlyThisPage)
            {
                // Shows the 1-based position of this trade against TotalNum at x 755; every sheet
                // of one trade shows the same number.
                e.Graphics.DrawString(string.Format("{0}/{1}", tlistCount + 1, TotalNum), innerTitleStyle, blackBrush, new PointF(daiWidth - 45, 10));
            }

            // The job ends only when the trade just drawn is the last one counted by TotalNum and
            // it has no image sheets left.
            if (ViewModelBase.TotalNum == tlistCount + 1 && noMorePage)
            {
                e.HasMorePages = false;
            }
            else
            {
                e.HasMorePages = true;
            }

            // After a finished trade the next call starts the next trade on its first sheet; while
            // image sheets remain, both counters stay so the same trade continues.
            if (noMorePage)
            {
                pagenumber = 1;
                tlistCount++;
            }
            
        }

        /// <summary>
        /// Draws the image at index count of imglist at height imgy, fitted into the 700 by 350 box
        /// by the same rule as the first image. imglist must already be filled for the current
        /// trade.
        /// </summary>
        public void setImg(int count,int imgy,DirectoryInfo target,PrintPageEventArgs e)
        {
            //画像の元の大きさを取るとき
            double imgkeisuu;

            

            // The stream is used only to read the size; the file is loaded again for drawing.
            using (FileStream fs = new FileStream(target + "/" + imglist[count], FileMode.Open, FileAccess.Read))
            {
                System.Drawing.Image image = System.Drawing.Image.FromStream(fs);

                imgkeisuu = (double)image.Height / image.Width;
                image.Dispose();
            }


            //セットする時の四角
            RectangleF myrec = new RectangleF(imgsidegap, imgy, width, height);

            //係数計算
            int calheight = (int)(imgkeisuu * width);
            int calwidth = (int)(height / imgkeisuu);

            // Wide images keep the 700 width and scale their height; others keep the 350 height
            // and scale their width.
            if (imgkeisuu < (double)height / width)
            {
                //横幅のみ
                myrec = new RectangleF(imgsidegap, imgy, width, calheight);
            }
            else
            {
                myrec = new RectangleF(imgsidegap, imgy, calwidth, height);
            }


            Image img = Image.FromFile(target + "/" + imglist[count]);

            e.Graphics.DrawImage(img, myrec);

            img.Dispose();
        }
    }

}
