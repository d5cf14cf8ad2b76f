/*
 * Stores nine tag groups in one XML file in the data folder. Each group is an element whose name
 * is the group's display name, whose id attribute is 0 to 8, and whose children are tag elements.
 * checkTradeXMLFile creates the file with nine empty groups when it is missing; the other methods
 * reload the file on every call, so they depend on it existing. XML errors are rethrown as
 * TagXMLException, and a missing file or folder as TagFileException, each carrying a message for
 * the user.
 */
using ZalveLia.Properties;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.IO;


namespace ZalveLia.Util
{
    //例外：XMLファイルの読み込み・保存に失敗したとき
    public class TagXMLException : XmlException
    {
        /// <summary>
        /// This field hides the inherited Message property instead of overriding it, so this text
        /// is seen only through a reference typed as TagXMLException.
        /// </summary>
        public string Message = "タグ設定ファイルの読み書き時にエラーが発生しました。";

    }

    public class TagFileException : FileNotFoundException
    {
        /// <summary>
        /// Also a field hiding the inherited Message property.
        /// </summary>
        public string Message = "タグ設定ファイルが見つかりませんでした。保存フォルダを再設定してください。";
    }

    class tagXMLManager
    {
        
        //パス
        private static string XMLpath
        {
            get
            {
                // The file always sits directly in the configured data folder.
                return Settings.Default.dataPath + "/taglists.xml";
            }
        }

        public static void checkTradeXMLFile()
        {
            try
            {
                // Nothing is written when the file already exists, so existing groups and tags are
                // kept.
                if (!File.Exists(XMLpath))
                {
                    XDocument xdoc = new XDocument
                      (
                      new XDeclaration("1.0", "utf-8", "true"),
                      new XComment("LINQ to XML Sample http://xmlsample.example"),
                      new XElement("taglist",
                          new XElement("group0", new XAttribute("id", "0")),
                          new XElement("group1", new XAttribute("id", "1")),
                          new XElement("group2", new XAttribute("id", "2")),
                          new XElement("group3", new XAttribute("id", "3")),
                          new XElement("group4", new XAttribute("id", "4")),
                          new XElement("group5", new XAttribute("id", "5")),
                          new XElement("group6", new XAttribute("id", "6")),
                          new XElement("group7", new XAttribute("id", "7")),
                          new XElement("group8", new XAttribute("id", "8")))
                      );

                    // A data folder that does not exist makes Save throw
                    // DirectoryNotFoundException, which becomes TagFileException.
                    xdoc.Save(XMLpath);
                }
            }
            catch(XmlException xe)
            {
                throw new TagXMLException();
            }
            catch(FileNotFoundException fe)
            {
                throw new TagFileException();
            }
            catch(DirectoryNotFoundException de)
            {
                throw new TagFileException();
            }
            
            
        }

        //任意のIDのグループ名を検索する
        public static string getGroup(int id)
        {

            try
            {
                XDocument xdoc = XDocument.Load(XMLpath);

                // Returns the element name, not an attribute, because setTag stores the group name
                // as the element name. If no group has this id, FirstOrDefault gives null and
                // reading Name throws NullReferenceException, which none of these catch blocks
                // convert.
                return xdoc.Element("taglist").Elements().Where(s => s.Attribute("id").Value == id.ToString()).FirstOrDefault().Name.ToString();
            }
            catch (XmlException xe)
            {
                throw new TagXMLException();
            }
            catch (FileNotFoundException fe)
            {
                throw new TagFileException();
            }
            catch(DirectoryNotFoundException de)
            {
                throw new TagFileException();
            }
            
        }

        //任意のIDのタグを検索する
        public static List<string> getTag(int id)
        {
            try
            {
                XDocument xdoc = XDocument.Load(XMLpath);

                List<string> tagList = new List<string>();

                // Collects every tag child of the matching group in document order; an id with no
                // group gives an empty list.
                var one = xdoc.Element("taglist").Elements().Where(s => s.Attribute("id").Value == id.ToString()).Elements();


                foreach (XElement e in one)
                {
                    tagList.Add(e.Value);
                }

                xdoc.Save(XMLpath);

                return tagList;
            }
            catch (XmlException xe)
            {
                throw new TagXMLException();
            }
            catch (FileNotFoundException fe)
            {
                throw new TagFileException();
            }
            catch (DirectoryNotFoundException de)
            {
                throw new TagFileException();
            }
        }

        //任意のIDのタグを編集する
        public static void setTag(int id, string groupname, List<string> taglist)
        {
            try
            {
                XDocument xdoc = XDocument.Load(XMLpath);

                // The group name becomes the element name, so it must be a valid XML name; a name
                // containing a space throws XmlException, which surfaces as TagXMLException.
                XElement xelem = new XElement(groupname, new XAttribute("id", id.ToString()));

                foreach (string one in taglist)
                {
                    // Tag ids come from IndexOf, so a repeated tag gets the index of its first
                    // copy: a, b, a is stored with ids 0, 1, 0.
                    XElement xe = new XElement("tag", new XAttribute("id", taglist.IndexOf(one)), one);
                    xelem.Add(xe);
                }


                // The whole matching group is replaced, so its old tags are dropped; an unknown id
                // changes nothing, but the file is still saved.
                foreach (XElement e in xdoc.Elements("taglist").Elements().Where(s => s.Attribute("id").Value == id.ToString()))
                {
                    e.ReplaceWith(xelem);
                }

                xdoc.Save(XMLpath);
            }
            catch (XmlException xe)
            {
                throw new TagXMLException();
            }
            catch (FileNotFoundException fe)
            {
                throw new TagFileException();
            }
            catch (DirectoryNotFoundException de)
            {
                throw new TagFileException();
            }

        }

        //9列のタグ名のコレクションを返す
        public static ObservableCollection<string> getGroupList()
        {
            ObservableCollection<string> groupList = new ObservableCollection<string>();

            // Reads ids 0 to 8 in order, loading the file once per id.
            for (int i = 0; i <= 8; i++)
            {
                groupList.Add(getGroup(i));
            }

            return groupList;
        }

    }


}
