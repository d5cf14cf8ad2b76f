// スタブ: 製品のライセンスキー判定（作者のキー方式）はこのコードに含まれないため、その代わりに置く。
// どのキーも受け付けない（常に未ライセンス）。
namespace ZalveLia.Util
{
    public static class LicenceManager
    {
        // 無制限ライセンスのキーか
        public static bool checklicence(string key)
        {
            return false;
        }

        // 通常ライセンスのキーか
        public static bool checkNormalLicence(string key)
        {
            return false;
        }
    }
}
