/*
 * Holds a room's integer id and a link name in two public fields set by the constructor.
 */
using Autodesk.Revit.DB;

// DATA MANAGERS
namespace Jalranix.RrxDataManagers
{
    public class RrxRoomLink
    {
        public int RoomId;
        public string LinkName;
        public RrxRoomLink(int room, string linkName)
        {
            RoomId = room;
            LinkName = linkName;
        }
    }
}
