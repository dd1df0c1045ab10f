/*
 * List single edit, list multi edit or grid multi edit; -1 is invalid.
 */
namespace Jalranix.RrxEnums
{
    public enum EditMode
    {
        kInvalid = -1,
        kListSingleEdit = 0,
        kListMultiEdit = 1,
        kGridMultiEdit = 2
    }
}
