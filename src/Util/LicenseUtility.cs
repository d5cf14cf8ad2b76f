/*
 * Declares the license mode enum with implicit values 0, 1 and 2.
 */
using System.Security.Cryptography;

namespace ZalveLia.Util
{
    /// <summary>
    /// ライセンスモード列挙型
    /// </summary>
    public enum LicenseMode {
        nolicense,
        normal,
        infinite
    }
}
