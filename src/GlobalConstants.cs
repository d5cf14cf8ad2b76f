/*
 * Declares two zero-based enums used as list indexes: six date ranges and four bookmark button
 * types.
 */
namespace ZalveLia
{
    // 期間指定リストのインデクス
    public enum DateType
    {
        ANYDAY    = 0,
        LASTYEAR  = 1,
        LASTMONTH = 2,
        THISMONTH = 3,
        LASTWEEK  = 4,
        THISWEEK  = 5
    }

    // しおり画面入力時のアサインボタン数
    public enum BookmarkType
    {
        TYPE1 = 0,
        TYPE2 = 1,
        TYPE3 = 2,
        TYPE4 = 3
    }
}
