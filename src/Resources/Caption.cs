/*
 * Fixed titles for message boxes: error, confirmation and warning.
 */
namespace ZalveLia.Resources
{
    /// <summary>
    /// メッセージボックスのタイトル
    /// </summary>
    public static class Caption
    {
        public const string err = "エラー";
        public const string confirm = "確認";
        public const string exclaim = "警告";
    }
}
