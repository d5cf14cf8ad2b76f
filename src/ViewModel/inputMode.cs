/*
 * Internal input mode enum in which group is 0, tagAdd 1 and tagChange 2.
 */
namespace ZalveLia.ViewModel
{
    enum inputMode {
        group = 0,
        tagAdd,
        tagChange
    }
}
