/*
 * Converts tradelists_divide.xml to the layout marked by ver 3 that TradeXMLManager reads, and
 * does nothing when the document already has a ver element under root. Each old trade is copied
 * into a fresh document: a divided trade keeps its divTrade slots, with fully empty ones replaced
 * by standard placeholders, and an undivided trade gets its totals as slot 0 plus three
 * placeholders. The new document is saved over the same file. There is no exception handling, so
 * load failures reach the caller unwrapped.
 */
using ZalveLia.Properties;
using ZalveLia.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ZalveLia.Util
{
    class XMLVerUp
    {

        private static string dividePath => Settings.Default.dataPath + "/tradelists_divide.xml";

        public static void Update()
        {

            XDocument root = XDocument.Load(dividePath);
            string noVal = LogicalMark.NO_VALUE;
            // Any ver element, whatever its value, counts as already migrated.
            if (root.Element("root")?.Element("ver") == null)
            {
                XDocument newRoot = new XDocument(
                    new XDeclaration("1.0", "utf-8", "true"),
                    new XComment("LINQ to XML Sample http://samples.example"),
                    new XElement("root")
                );

                // root is the XDocument here, so the old file's top-level element must itself be
                // tradelist; the new file nests tradelist inside root.
                List<XElement> oldTradeList = root.Element("tradelist").Elements().ToList();
                XElement newTradeList = new XElement("tradelist");
                foreach (var oldTrade in oldTradeList)
                {
                    List<XElement> newDTL = new List<XElement>();
                    // Only the exact text "true", as XElement writes a bool, takes the divided
                    // branch.
                    if (oldTrade.Element("divideFlg").Value.Equals("true"))
                    {
                        foreach (var oldDTL in oldTrade.Element("divTradeList").Elements())
                        {
                            // The slot's position among its siblings, counted from 0, e.g. 2 for
                            // the third slot; it is used only for the placeholder.
                            int dTLId = oldDTL.ElementsBeforeSelf().Count();
                            var noDataDTLElm = new XElement("divTrade",
                                new XElement("id", dTLId),
                                new XElement("date", DateTime.MinValue),
                                new XElement("pips", noVal),
                                new XElement("lot", noVal),
                                new XElement("profit", noVal)
                            );
                            XElement DTLElm;
                            // A slot counts as empty only when pips, lot and profit all equal
                            // NO_VALUE; its old date is then replaced by DateTime.MinValue.
                            if (oldDTL.Element("pips").Value.Equals(noVal)
                                &&
                                oldDTL.Element("lot").Value.Equals(noVal)
                                &&
                                oldDTL.Element("profit").Value.Equals(noVal))
                            {
                                DTLElm = noDataDTLElm;
                            }
                            else
                            {
                                // A non-empty slot is kept with its old id; because it already has
                                // a parent, adding it to the new list copies it.
                                DTLElm = oldDTL;

                            }
                            newDTL.Add(DTLElm);
                        }
                    }
                    else
                    {
                        XElement DTLElm;
                        for (var i = 0; i <= 3; i++)
                        {
                            if (i == 0)
                            {
                                // The old trade's date, pips, lot and profit elements are copied
                                // in under their own names, so slot 0 carries the trade's totals.
                                DTLElm = new XElement("divTrade",
                                 new XElement("id", i),
                                 oldTrade.Element("date"),
                                 oldTrade.Element("pips"),
                                 oldTrade.Element("lot"),
                                 oldTrade.Element("profit")
                                    );
                            }
                            else
                            {
                                DTLElm = new XElement("divTrade",
                                 new XElement("id", i),
                                 new XElement("date", DateTime.MinValue),
                                 new XElement("pips", noVal),
                                 new XElement("lot", noVal),
                                 new XElement("profit", noVal)
                             );
                            }
                            newDTL.Add(DTLElm);
                        }
                    }
                    var oldTradeDate = oldTrade.Element("date").Value;
                    var oldTradePips = oldTrade.Element("pips").Value;
                    var oldTradeLot = oldTrade.Element("lot").Value;
                    var oldTradeProfit = oldTrade.Element("profit").Value;
                    var newDTLElm = new XElement("divTradeList", newDTL);
                    // Children are written in a different order than addTrade uses, which does not
                    // matter because TradeXMLManager reads every child by name.
                    var newTradeListElm = new XElement("trade",
                        new XElement("id", oldTrade.Element("id").Value),
                        new XElement("date", oldTradeDate),
                        new XElement("comment", oldTrade.Element("comment").Value),
                        new XElement("pips", oldTradePips),
                        new XElement("lot", oldTradeLot),
                        new XElement("profit", oldTradeProfit),
                        new XElement("divideFlg", oldTrade.Element("divideFlg").Value),
                        oldTrade.Element("taglist"),
                        newDTLElm
                    );
                    newTradeList.Add(newTradeListElm);
                }
                newRoot.Element("root").Add(newTradeList);
                // Adding ver makes later calls skip migration; checkTradeXMLFile writes the same
                // marker.
                newRoot.Element("root").Add(new XElement("ver", "3"));
                newRoot.Save(dividePath);
            }
        }

    }
}
