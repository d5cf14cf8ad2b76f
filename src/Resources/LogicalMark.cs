/*
 * Symbols for tag condition equations and markers for a missing or unreadable number. All members
 * but ERROR read the string resources on each access.
 */
namespace ZalveLia.Resources
{
    /// <summary>
    /// タグ条件式の論理記号と、数値の未設定・エラーを表す文字列
    /// （タグ条件式は Properties.Resources の記号で書かれるため、同じ文字列を返す）
    /// </summary>
    public static class LogicalMark
    {
        public static string AND => Properties.Resources.AND;
        public static string OR => Properties.Resources.OR;
        public static string NOT => Properties.Resources.NOT;
        public static string LEFTPSIS => Properties.Resources.LEFTPSIS;
        public static string RIGHTPSIS => Properties.Resources.RIGHTPSIS;
        /// <summary>
        /// The tests parse NO_VALUE with double.Parse and use it as the no-bound value in searches,
        /// so it must stay a numeric string.
        /// </summary>
        public static string NO_VALUE => Properties.Resources.NO_VALUE;
        // 数値として読めない入力
        public const string ERROR = "-99999999";
    }
}
