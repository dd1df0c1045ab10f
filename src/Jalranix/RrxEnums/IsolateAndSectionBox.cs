namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Isolation and section box options: values 1 to 3 apply to the selection, 4 to 6 to the room,
    /// 0 to neither.
    /// </summary>
    public enum IsolateAndSectionBox
    {
        kUndefined = -1,
        kNone = 0,
        kSelectedIsolateAndSectionBox = 1,
        kSelectedSectionBoxOnly = 2,
        kSelectedIsolateOnly = 3,
        kRoomIsolateAndSectionBox = 4,
        kRoomSectionBoxOnly = 5,
        kRoomIsolateOnly = 6
    }
}
