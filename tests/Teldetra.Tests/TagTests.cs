/*
 * Tests for tag groups, renaming and deleting tags on trades, the input dialog check and the tag
 * equation builder. The last test builds equations part by part as the dialog does. It then runs
 * them through the trade search to check AND, OR, NOT and parentheses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalveLia.Resources;
using ZalveLia.Util;
using ZalveLia.ViewModel;

namespace Teldetra.Tests
{
    /// <summary>
    /// タグ マネージャーとタグ条件式
    /// </summary>
    public class TagTests : DataFolder
    {
        /// <summary>
        /// Gets one trade's tags by its ID through a search over all trades.
        /// </summary>
        private static List<string> Tags(int id)
        {
            return SearchAll().Single(t => t.ID == id).tagList.ToList();
        }

        [Fact]
        public void SetTagRenamesGroupAndStoresItsTags()
        {
            Start();
            // setTag renames group 2 and stores its tags. The other groups keep their default
            // names, and group 1 stays empty.
            tagXMLManager.setTag(2, "通貨ペア", new List<string> { "USDJPY", "EURJPY" });

            Assert.Equal(new[] { "USDJPY", "EURJPY" }, tagXMLManager.getTag(2));
            Assert.Equal("通貨ペア", tagXMLManager.getGroup(2));
            Assert.Equal(new[] { "group0", "group1", "通貨ペア" }, tagXMLManager.getGroupList().Take(3));
            Assert.Empty(tagXMLManager.getTag(1));
        }

        [Fact]
        public void ChangeTagAndDeleteTagTouchOnlyTradesWithTheTag()
        {
            Start();
            AddTrade(new DateTime(2023, 1, 1), 1, 1, 1, "USDJPY", "勝ち");
            AddTrade(new DateTime(2023, 1, 2), 1, 1, 1, "EURJPY");
            AddTrade(new DateTime(2023, 1, 3), 1, 1, 1, "USDJPY");

            // Only trades holding the tag change, and the renamed tag keeps its place in the list.
            // DeleteTag then removes it, which leaves trade 3 with no tags.
            TradeXMLManager.ChangeTag("USDJPY", "ドル円");
            Assert.Equal(new[] { "ドル円", "勝ち" }, Tags(1));
            Assert.Equal(new[] { "EURJPY" }, Tags(2));
            Assert.Equal(new[] { "ドル円" }, Tags(3));

            TradeXMLManager.DeleteTag("ドル円");
            Assert.Equal(new[] { "勝ち" }, Tags(1));
            Assert.Equal(new[] { "EURJPY" }, Tags(2));
            Assert.Empty(Tags(3));
        }

        [Fact]
        public void InputDialogAgreesToNewNames()
        {
            Start();
            tagXMLManager.setTag(0, "通貨ペア", new List<string> { "USDJPY" });

            // checkTag returns true in tagAdd mode for a name not yet stored. It also returns true
            // in group mode with the group name 通貨ペア and the text USDJPY.
            Assert.True(new InputDialogVM(inputMode.tagAdd) { Text = "EURJPY" }.checkTag());
            Assert.True(new InputDialogVM(inputMode.group, "通貨ペア") { Text = "USDJPY" }.checkTag());
        }

        [Fact]
        public void CreateTagSearchEditsAtTheCursor()
        {
            Start();
            tagXMLManager.setTag(0, "通貨ペア", new List<string> { "USDJPY", "EURJPY" });
            // The equation starts as a single empty part, which the lists keep at index 0.
            var vm = new CreateTagSearchVM(new List<string> { "" });
            Assert.Equal("通貨ペア", vm.groups[0]);
            TagButtonPart usdjpy = vm.tagButtonPartsArr[0][0];

            // A tag button, OR and a typed tag name are each added at the cursor. The display list
            // shows OR with a trailing space and puts the arrow on the last part.
            usdjpy.AddTagPartsCommand.Execute(usdjpy.tag);
            vm.AddTagPartsCommand.Execute(LogicalMark.OR);
            vm.AddTagPartsCommand.Execute("EURJPY");
            Assert.Equal(new[] { "", "USDJPY", LogicalMark.OR, "EURJPY" }, vm.TagEquationPartsInfoList);
            Assert.Equal(new[] { "", "USDJPY", "OR ", "EURJPY" }, vm.ModifiedTagEquationParts.Select(p => p.name));
            Assert.NotEqual("", vm.ModifiedTagEquationParts[3].arrow);

            // Moving left puts the arrow on OR, so delete removes OR. AND is then inserted in its
            // place, giving USDJPY AND EURJPY.
            vm.CursorMoveCommand.Execute("L");
            Assert.NotEqual("", vm.ModifiedTagEquationParts[2].arrow);
            Assert.Equal("", vm.ModifiedTagEquationParts[3].arrow);

            vm.TagEquationDeleteCommand.Execute(null);
            vm.AddTagPartsCommand.Execute(LogicalMark.AND);
            Assert.Equal(new[] { "", "USDJPY", LogicalMark.AND, "EURJPY" }, vm.TagEquationPartsInfoList);
            Assert.True(vm.IsEquationOK());

            // Clearing leaves only the leading empty part.
            vm.TagEaquationClearCommand.Execute(null);
            Assert.Equal(new[] { "" }, vm.TagEquationPartsInfoList);
        }

        [Fact]
        public void EquationFromCreateTagSearchSelectsTrades()
        {
            Start();
            AddTrade(new DateTime(2023, 1, 1), 1, 1, 1, "USDJPY", "勝ち");
            AddTrade(new DateTime(2023, 1, 2), 1, 1, 1, "EURJPY", "勝ち");
            AddTrade(new DateTime(2023, 1, 3), 1, 1, 1, "USDJPY", "負け");
            AddTrade(new DateTime(2023, 1, 4), 1, 1, 1, "GBPJPY");
            tagXMLManager.setTag(0, "通貨ペア", new List<string> { "USDJPY", "EURJPY", "GBPJPY" });
            tagXMLManager.setTag(1, "結果", new List<string> { "勝ち", "負け" });

            // Trade 1 has USDJPY and 勝ち, trade 2 EURJPY and 勝ち, trade 3 USDJPY and 負け, and trade 4
            // GBPJPY. So (USDJPY OR EURJPY) NOT 負け gives {1,2,3} minus {3}, which is 1 and 2. NOT
            // USDJPY alone gives 2 and 4.
            Assert.Equal(new[] { 1 }, Search("USDJPY", LogicalMark.AND, "勝ち"));
            Assert.Equal(new[] { 1, 2, 3 }, Search("USDJPY", LogicalMark.OR, "EURJPY"));
            Assert.Equal(new[] { 1, 2 }, Search(LogicalMark.LEFTPSIS, "USDJPY", LogicalMark.OR, "EURJPY", LogicalMark.RIGHTPSIS, LogicalMark.NOT, "負け"));
            Assert.Equal(new[] { 2, 4 }, Search(LogicalMark.NOT, "USDJPY"));
            Assert.Equal(new[] { 1 }, Search("USDJPY", LogicalMark.AND, LogicalMark.NOT, "負け"));
        }

        // 条件式を画面と同じく組み立て、メイン画面と同じく渡して検索する
        private static int[] Search(params string[] parts)
        {
            var vm = new CreateTagSearchVM(new List<string> { "" });
            foreach (string part in parts)
            {
                vm.AddTagPartsCommand.Execute(part);
            }
            Assert.True(vm.IsEquationOK());
            // Parts are passed by OriginName, and empty ones such as the leading part are dropped
            // before the search.
            List<string> equation = vm.ModifiedTagEquationParts.Select(p => p.OriginName).Where(x => !x.Equals("")).ToList();
            return SearchIds(DateTime.MinValue, DateTime.MaxValue, noValue, noValue, noValue, noValue, noValue, noValue, equation);
        }
    }
}
