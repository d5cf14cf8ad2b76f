/*
 * Declares the app mode enum, numbered from 1, and two sort-order enums: SortOrder reserves 0 for
 * NONE, while SortOrderStart puts ID at 0.
 */
using System.Xml.Serialization;

namespace ZalveLia.ViewModel
{
    /// <summary>
    /// 動作モード（新規作成・閲覧）
    /// </summary>
    public enum AppMode {
        New = 1,
        View = 2,
        Search = 3
    }

    /// <summary>
    /// ソート順列挙型
    /// </summary>
    public enum SortOrder
    {
        NONE = 0,
        id = 1,
        DateAsc = 2,
        DateDesc = 3,
        Latest20 = 4
    }

    public enum SortOrderStart
    {
        ID = 0,
        DateAsc = 1,
        DateDesc = 2
    }
}
