/*
 * Keeps trade records in tradelists_divide.xml under the configured data folder, with static
 * operations to create the file, add, replace and delete trades, rename or remove tags, and
 * search. Each public method loads the whole document from disk and queries or edits it with LINQ
 * to XML; when it changes something, it saves the document back. No state is held between calls,
 * so each call sees the last save. A trade holds totals, divideFlg, comment, a taglist and a
 * divTradeList of four divTrade slots with ids 0 to 3, and XML parse errors surface as
 * TradeXMLException while a missing file or folder surfaces as TradeFileException.
 */
using ZalveLia.Properties;
using ZalveLia.Resources;
using ZalveLia.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalveLia.Util
{
    public static class TradeXMLManager
    {
        private static string path => Settings.Default.dataPath + "/tradelists.xml";
        /// <summary>
        /// Read on every access, so a change to Settings.Default.dataPath takes effect on the next
        /// call.
        /// </summary>
        private static string dividePath => Settings.Default.dataPath + "/tradelists_divide.xml";

        /// <summary>
        /// Writes an empty document, with an empty tradelist and a ver of 3, only when the file is
        /// missing; an existing file is left as it is and not checked. XMLVerUp.Update looks for
        /// the ver element, so a file created here is never migrated.
        /// </summary>
        public static void checkTradeXMLFile()
        {
            if (!File.Exists(dividePath))
            {
                XDocument root = new XDocument(
                    new XDeclaration("1.0", "utf-8", "true"),
                    new XComment("LINQ to XML Sample http://samples.example"),
                    new XElement("root",
                        new XElement("tradelist"),
                        new XElement("ver", "3")
                    )
                );
                root.Save(dividePath);
            }
        }

        /// <summary>
        /// Returns the id for the next new trade: the id of the last trade in document order plus
        /// one, e.g. a last id of 7 gives 8. With an empty tradelist the null-conditional chain
        /// yields null, Convert.ToInt32 turns that into 0, and the result is 1. Using the last
        /// element rather than the largest id relies on new trades being appended at the end, as
        /// addTrade does.
        /// </summary>
        public static int tradeMaxCount()
        {
            try
            {
                return Convert.ToInt32(XDocument.Load(dividePath).Element("root")?.Element("tradelist")?.Elements()?.LastOrDefault()?.Element("id")?.Value)+1;
            }
            catch (XmlException)
            {
                throw new TradeXMLException();
            }
            catch (FileNotFoundException)
            {
                throw new TradeFileException();
            }
            catch (DirectoryNotFoundException)
            {
                throw new TradeFileException();
            }
        }

        /// <summary>
        /// Counts the trade elements. This chain has no null-conditional steps, so a document
        /// without root or tradelist raises NullReferenceException, which none of the catches wrap.
        /// </summary>
        public static int tradeAllCount()
        {
            try
            {
                return XDocument.Load(dividePath).Element("root").Element("tradelist").Elements().ToList().Count();
            }
            catch (XmlException)
            {
                throw new TradeXMLException();
            }
            catch (FileNotFoundException)
            {
                throw new TradeFileException();
            }
            catch (DirectoryNotFoundException)
            {
                throw new TradeFileException();
            }
        }

        /// <summary>
        /// The same id serves as the element's id and as the index into tradeScores, so the
        /// collection must hold at least id + 1 scores or the indexer throws.
        /// </summary>
        private static XElement getDivTrade(int id, ObservableCollection<TradeScore> tradeScores)
        {
            return new XElement("divTrade",
                                new XElement("id", id),
                                new XElement("date", tradeScores[id].divEntryDate),
                                new XElement("pips", tradeScores[id].divPips),
                                new XElement("lot", tradeScores[id].divLot),
                                new XElement("profit", tradeScores[id].divProfit)
                               );
        }

        /// <summary>
        /// Placeholder for an unused slot: DateTime.MinValue for the date and LogicalMark.NO_VALUE
        /// for the numbers, the marker that ScoreCheck reads as no value and XMLVerUp compares
        /// against.
        /// </summary>
        private static XElement getNoDataDivTrade(int id)
        {
            string noVal = LogicalMark.NO_VALUE;
            return new XElement("divTrade",
                                new XElement("id", id),
                                new XElement("date", DateTime.MinValue),
                                new XElement("pips", noVal),
                                new XElement("lot", noVal),
                                new XElement("profit", noVal)
                               );
        }

        /// <summary>
        /// In each trade, only the first tag whose text equals tagOld is renamed; further copies of
        /// tagOld in the same trade keep the old text. Every trade must have a taglist element,
        /// otherwise the lookup throws NullReferenceException.
        /// </summary>
        public static void ChangeTag(string tagOld, string tagNew)
        {
            try
            {
                XDocument root = XDocument.Load(dividePath);
                foreach (var trade in root.Element("root").Element("tradelist").Elements())
                {
                    var tagList = trade.Element("taglist").Elements().Where(s => s.Value == tagOld);
                    if (tagList != null && tagList.Count() != 0)
                    {
                        tagList.FirstOrDefault().Value = tagNew;
                    }
                }
                root.Save(dividePath);
            }
            catch (XmlException)
            {
                throw new TradeXMLException();
            }
            catch (FileNotFoundException)
            {
                throw new TradeFileException();
            }
            catch (DirectoryNotFoundException)
            {
                throw new TradeFileException();
            }
        }
        /// <summary>
        /// Removes every tag equal to tag from every trade's taglist, duplicates included; trades
        /// without a match are unchanged, but the file is saved in any case.
        /// </summary>
        public static void DeleteTag(string tag)
        {
            try
            {
                XDocument root = XDocument.Load(dividePath);
                foreach (var trade in root.Element("root").Element("tradelist").Elements())
                {
                    var tagList = trade.Element("taglist").Elements().Where(s => s.Value == tag);
                    if (tagList != null)
                    {
                        tagList.Remove();
                    }
                }
                root.Save(dividePath);
            }
            catch (XmlException)
            {
                throw new TradeXMLException();
            }
            catch (FileNotFoundException)
            {
                throw new TradeFileException();
            }
            catch (DirectoryNotFoundException)
            {
                throw new TradeFileException();
            }
        }
        /// <summary>
        /// Builds a trade element from tinfo and appends it at the end of tradelist, where
        /// tradeMaxCount looks for the last id.
        /// </summary>
        public static void addTrade(TradeInfo tinfo)
        {
            try
            {
                XDocument root = XDocument.Load(dividePath);
                // tradeMaxCount loads the file a second time, before the new trade is added. Its
                // TradeXMLException and TradeFileException derive from XmlException and
                // FileNotFoundException, so the catches below rewrap them as the same types.
                int maxId = tradeMaxCount();
                XElement tagTagList = new XElement("taglist");   
                foreach (string tag in tinfo.tagList)
                {
                    XElement tagElm = new XElement("tag", tag);
                    tagTagList.Add(tagElm);
                }

                List<XElement> divTradeList = new List<XElement>();
                // An undivided trade stores its only score in slot 0 and placeholders in slots 1
                // to 3, so tinfo.tradeScores needs one item; a divided trade needs four, read from
                // indexes 0 to 3.
                if (!tinfo.divideFlg)
                {
                    XElement divTradeElm;
                    for (int i = 0; i <= 3; i++)
                    {
                        if (i == 0)
                        {
                            divTradeElm = getDivTrade(0, tinfo.tradeScores);
                        }
                        else
                        {
                            divTradeElm = getNoDataDivTrade(i);
                        }
                        divTradeList.Add(divTradeElm);
                    }
                }
                else
                {
                    for (int i = 0; i <= 3; i++)
                    {
                        XElement divTradeElm = getDivTrade(i, tinfo.tradeScores);
                        divTradeList.Add(divTradeElm);
                    }
                }
                // The list always has four slots with ids 0 to 3, which ContainTrade's loop over x
                // < 4 relies on.
                var tagdivTradeList = new XElement("divTradeList", divTradeList[0], divTradeList[1], divTradeList[2], divTradeList[3]);
                // XElement writes the bool divideFlg as lowercase true or false, the text XMLVerUp
                // compares with "true".
                XElement tradeElm = new XElement("trade",
                    new XElement("id", maxId.ToString()),
                    new XElement("date", tinfo.entryDate),
                    new XElement("pips", tinfo.pips),
                    new XElement("lot", tinfo.lot),
                    new XElement("profit", tinfo.profit),
                    new XElement("divideFlg", tinfo.divideFlg),
                    new XElement("comment", tinfo.comment),
                    tagTagList,
                    tagdivTradeList
                );
                root.Element("root").Element("tradelist").Add(tradeElm);
                root.Save(dividePath);
            }
            catch (XmlException)
            {
                throw new TradeXMLException();
            }
            catch (FileNotFoundException)
            {
                throw new TradeFileException();
            }
            catch (DirectoryNotFoundException)
            {
                throw new TradeFileException();
            }
        }
        /// <summary>
        /// Replaces the stored trade with the given id by one rebuilt from tinfo, keeping its
        /// position in tradelist, so tradeMaxCount's last-element rule still holds. Unlike
        /// addTrade, the id comes from the argument rather than being generated.
        /// </summary>
        public static void updateTrade(int id, TradeInfo tinfo)
        {
            try
            {
                XDocument root = XDocument.Load(dividePath);
                XElement tagTagList = new XElement("taglist");
                foreach (string tag in tinfo.tagList)
                {
                    XElement tagElm = new XElement("tag", tag);
                    tagTagList.Add(tagElm);
                }
                // Ids are matched as text against id.ToString(), so a stored "07" does not match
                // 7.
                var trade = root.Element("root").Element("tradelist").Elements().Where(s => s.Element("id").Value == id.ToString());
                // This NullReferenceException is not among the caught types, so it reaches the
                // caller unwrapped, and nothing is saved.
                if (trade.Count() == 0) throw new NullReferenceException("idが存在しません。削除された可能性があります。");
                List<XElement> divTradeArray = new List<XElement>();
                XElement divideFlg;
                if (!tinfo.divideFlg)
                {
                    divideFlg = new XElement("divideFlg", false);
                }
                else 
                {
                    divideFlg = new XElement("divideFlg", true);
                }
                if (!tinfo.divideFlg)
                {
                    XElement divTradeElm;
                    for (int i = 0; i <= 3; i++)
                    {
                        if (i == 0)
                        {
                            divTradeElm = getDivTrade(0, tinfo.tradeScores);
                        }
                        else
                        {
                            divTradeElm = getNoDataDivTrade(i);
                        }
                        divTradeArray.Add(divTradeElm);
                    }
                }
                else
                {
                    for (int i = 0; i <= 3; i++)
                    {
                        XElement divTradeElm = getDivTrade(i, tinfo.tradeScores);
                        divTradeArray.Add(divTradeElm);
                    }
                }
                var divTrade = new XElement("divTradeList", divTradeArray[0], divTradeArray[1], divTradeArray[2], divTradeArray[3]);
                var tradeElm = new XElement("trade",
                    new XElement("id", id),
                    new XElement("date", tinfo.entryDate),
                    new XElement("pips", tinfo.pips),
                    new XElement("lot", tinfo.lot),
                    new XElement("profit", tinfo.profit),
                    divideFlg,
                    new XElement("comment", tinfo.comment),
                    tagTagList,
                    divTrade
                );

                // If several trades share the id, only the first is replaced.
                trade.FirstOrDefault().ReplaceWith(tradeElm);
                root.Save(dividePath);
            }
            catch (XmlException)
            {
                throw new TradeXMLException();
            }
            catch (FileNotFoundException)
            {
                throw new TradeFileException();
            }
            catch (DirectoryNotFoundException)
            {
                throw new TradeFileException();
            }
        }

        /// <summary>
        /// Removes every trade whose id text equals id; when none matches, the file is saved
        /// unchanged and no error is raised.
        /// </summary>
        public static void deleteTrade(int id)
        {
            try
            {
                var root = XDocument.Load(dividePath);
                root.Element("root").Element("tradelist").Elements().Where(s => s.Element("id").Value == id.ToString()).Remove();
                root.Save(dividePath);
            }
            catch (XmlException)
            {
                throw new TradeXMLException();
            }
            catch (FileNotFoundException)
            {
                throw new TradeFileException();
            }
            catch (DirectoryNotFoundException)
            {
                throw new TradeFileException();
            }
        }
        /// <summary>
        /// Tests whether the date, pips, lot and profit of ele, which can be a trade or a divTrade
        /// element, fall within inclusive ranges. LogicalMark.NO_VALUE, parsed as a double, acts as
        /// a marker: a bound equal to it is switched off, and a stored value equal to it fails
        /// every bound still in force. For example, pipsFrom 10 with pipsTo equal to the marker
        /// rejects pips 5 and accepts 12, and rejects a slot whose pips are the marker. ele must
        /// have all four children, and each must parse, otherwise Parse throws.
        /// </summary>
        private static bool ScoreCheck(
                DateTime dateFrom,
                DateTime dateTo,
                double pipsFrom,
                double pipsTo,
                double lotFrom,
                double lotTo,
                double profitFrom,
                double profitTo,
                XElement ele
            )
        {
            double noVal = double.Parse(LogicalMark.NO_VALUE);

            DateTime eleDate = DateTime.Parse(ele.Element("date").Value);
            double elePips = double.Parse(ele.Element("pips").Value);
            double eleLot = double.Parse(ele.Element("lot").Value);
            double eleProfit = double.Parse(ele.Element("profit").Value);

            // The date bounds have no marker and are always applied; only the calendar day is
            // compared, so a trade at 23:59 on dateTo's day still passes.
            if (eleDate.Date < dateFrom.Date || eleDate.Date > dateTo.Date)
            {
                return false;
            }

            if (pipsFrom != noVal && pipsTo != noVal)
            {
                if (elePips < pipsFrom || elePips > pipsTo || elePips == noVal)
                {
                    return false;
                }
            }
            if (pipsFrom != noVal)
            {
                if (elePips < pipsFrom || elePips == noVal)
                {
                    return false;
                }
            }
            if (pipsTo != noVal)
            {
                if (elePips > pipsTo || elePips == noVal)
                {
                    return false;
                }
            }

            if (lotFrom != noVal && lotTo != noVal)
            {
                if (eleLot < lotFrom || eleLot > lotTo || eleLot == noVal)
                {
                    return false;
                }
            }
            if (lotFrom != noVal)
            {
                if (eleLot < lotFrom || eleLot == noVal)
                {
                    return false;
                }
            }
            if (lotTo != noVal)
            {
                if (eleLot > lotTo || eleLot == noVal)
                {
                    return false;
                }
            }


            if (profitFrom != noVal && profitTo != noVal)
            {
                if (eleProfit < profitFrom || eleProfit > profitTo || eleProfit == noVal)
                {
                    return false;
                }
            }
            if (profitFrom != noVal)
            {
                if (eleProfit < profitFrom || eleProfit == noVal)
                {
                    return false;
                }
            }
            if (profitTo != noVal)
            {
                if (eleProfit > profitTo || eleProfit == noVal)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Decides whether trade xx satisfies a tag expression given as a token list. Operator
        /// tokens become and, or, not and parentheses; any other token is a tag name and becomes
        /// (1=1) if xx has a tag with exactly that text, otherwise (1=2). DataTable.Compute then
        /// evaluates the string, and an empty list means no tag filter and returns true.
        /// </summary>
        public static bool TagCheck(XElement xx, List<string> tagEquationList)
        {
            try
            {

                string equation = string.Empty;
                foreach (var s in tagEquationList)
                {
                    if (s == LogicalMark.AND)
                        equation = equation + "and";
                    else if (s == LogicalMark.OR)
                        equation = equation + "or";
                    else if (s == LogicalMark.NOT)
                    {
                        // A NOT directly after a closing parenthesis gets an implied and, so
                        // tokens [A, NOT, B] for a trade tagged A but not B build "(1=1)and
                        // not(1=2)", which reads as A and not B.
                        if (!equation.EndsWith(")"))
                        {
                            equation = equation + " not";
                        }
                        else
                        {
                            equation = equation + "and not";
                        }
                    }
                    else if (s == LogicalMark.LEFTPSIS)
                        equation = equation + "(";
                    else if (s == LogicalMark.RIGHTPSIS)
                        equation = equation + ")";
                    else if (xx.Element("taglist").Elements().Any(y => y.Value.Equals(s)))
                    {
                        equation = equation + "(1=1)";
                    }
                    else
                        equation = equation + "(1=2)";
                }

                DataTable dt = new DataTable();
                // Compute returns object; the cast to bool expects a boolean expression, and a
                // malformed token sequence such as an unbalanced parenthesis makes Compute throw.
                return (equation.Equals(string.Empty)) || (bool)dt.Compute(equation, "");
            }
            catch (Exception e)
            {
                // Any failure, from Compute or from a trade without a taglist, is passed on to the
                // caller.
                throw e;
            }
        }

        /// <summary>
        /// Returns the trades whose trade-level date, pips, lot and profit pass ScoreCheck and
        /// whose tags pass TagCheck, in file order, each rebuilt as a TradeInfo. Passing
        /// LogicalMark.NO_VALUE for a pips, lot or profit bound leaves it open, and an empty
        /// taglist means no tag filter.
        /// </summary>
        public static List<TradeInfo> searchTrade(
                DateTime dateFrom,
                DateTime dateTo,
                double pipsFrom,
                double pipsTo,
                double lotFrom,
                double lotTo,
                double profitFrom,
                double profitTo,
                List<string> taglist
                )
        {
            try
            {
                List<XElement> trades = XDocument.Load(dividePath).Element("root").Element("tradelist").Elements().ToList();
                // ScoreCheck runs first, so the tag expression is built and evaluated only for
                // trades already within the ranges.
                var selectTrades = trades.Where(x => ScoreCheck(dateFrom, dateTo, pipsFrom, pipsTo, lotFrom, lotTo, profitFrom, profitTo, x)).ToList().Where(x => TagCheck(x, taglist)).ToList();
                List<TradeInfo> tinfos = new List<TradeInfo>();
                foreach (XElement selectTrade in selectTrades)
                {
                    ObservableCollection<TradeScore> tradeScores = new ObservableCollection<TradeScore>();
                    // All four slots are rebuilt, placeholders included; their MinValue dates and
                    // NO_VALUE numbers parse like real values.
                    foreach (XElement divSelectTrade in selectTrade.Element("divTradeList").Elements())
                    {
                        TradeScore tScore = new TradeScore(
                            int.Parse(divSelectTrade.Element("id").Value),
                            DateTime.Parse(divSelectTrade.Element("date").Value),
                            double.Parse(divSelectTrade.Element("pips").Value),
                            double.Parse(divSelectTrade.Element("lot").Value),
                            double.Parse(divSelectTrade.Element("profit").Value),
                            null
                                );
                        tradeScores.Add(tScore);
                    }
                    // The trade-level totals and divideFlg serve only for filtering; TradeInfo
                    // receives the id, the slot scores, the comment and the tags.
                    TradeInfo tinfo = new TradeInfo(int.Parse(selectTrade.Element("id").Value),
                                                    tradeScores,
                                                    selectTrade.Element("comment").Value,
                                                    selectTrade.Element("taglist").Elements().Select(s => s.Value).ToList());
                    tinfos.Add(tinfo);
                }
                return tinfos;
            }
            catch (XmlException)
            {
                throw new TradeXMLException();
            }
            catch (FileNotFoundException)
            {
                throw new TradeFileException();
            }
            catch (DirectoryNotFoundException)
            {
                throw new TradeFileException();
            }
        }


        /// <summary>
        /// Returns true when some stored trade has a divTrade slot whose date falls on the same day
        /// as datefrom and whose pips, lot and profit equal the given values; passing each value as
        /// both bounds turns ScoreCheck into an equality test. When pair is not empty, the matching
        /// trade must also carry a tag equal to pair. An argument equal to LogicalMark.NO_VALUE
        /// switches that field's check off.
        /// </summary>
        public static bool ContainTrade(
                DateTime datefrom,
                double pips,
                double lot,
                double profit,
                string pair = ""
                )
        {
            try
            {
                List<XElement> trades = XDocument.Load(dividePath).Element("root").Element("tradelist").Elements().ToList();
                // Slots are tried by id, 0 to 3; every trade needs a divTrade with each of these
                // ids, otherwise FirstOrDefault yields null and ScoreCheck throws.
                for (int x = 0; x < 4; x++)
                {
                    var selectFilterdTrades = trades.Where(
                            y => ScoreCheck(
                                datefrom, datefrom,
                                pips, pips,
                                lot, lot,
                                profit, profit,
                                y.Element("divTradeList").Elements().Where(
                                    y3 => y3.Element("id").Value.Equals(x.ToString())
                                ).FirstOrDefault()
                            )
                    ).ToList();
                    if (selectFilterdTrades != null && selectFilterdTrades.Count > 0)
                    {
                        if (!pair.Equals(""))
                        {
                            // A one-token list makes TagCheck a plain test for the tag pair, built
                            // as (1=1) or (1=2).
                            var selectTrades = selectFilterdTrades.Where(
                                t => TagCheck(t, new List<string>() { pair })
                                ).ToList();
                            if (selectTrades.Count > 0)
                            {
                                return true;
                            }
                            // No trade matching this slot has the tag, so the next slot is tried.
                            continue;
                        }
                        return true;
                    }
                }
                return false;
            }
            catch (XmlException)
            {
                throw new TradeXMLException();
            }
            catch (FileNotFoundException)
            {
                throw new TradeFileException();
            }
            catch (DirectoryNotFoundException)
            {
                throw new TradeFileException();
            }
        }

    }
    
    /// <summary>
    /// Derives from XmlException, so a caller's catch for XmlException also catches it. Message is
    /// a public field that hides the inherited Message property, so its text is seen only through a
    /// TradeXMLException reference.
    /// </summary>
    public class TradeXMLException : XmlException
    {
        public string Message = "トレード設定ファイルの読み書き時にエラーが発生しました。";
    }
    /// <summary>
    /// Thrown for both a missing file and a missing folder; Message hides the inherited property in
    /// the same way.
    /// </summary>
    public class TradeFileException : FileNotFoundException
    {
        public string Message = "トレード設定ファイルが見つかりませんでした。保存フォルダを再設定してください。";
    }
}
