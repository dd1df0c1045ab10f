//============================================================================//
// A member of RrxUtil that the room book's wall algorithm calls.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Jalranix.RrxUtils
{
    public partial class RrxUtil
    {
        /// <summary>The number of boundary segments of a room (0 for any other element).</summary>
        public static int getRoomSegmentCount(Element element)
        {
            Room room = element as Room;
            if (room == null)
                return 0;
            int count = 0;
            var loops = room.GetBoundarySegments(new SpatialElementBoundaryOptions());
            if (loops != null)
                foreach (var loop in loops)
                    count += loop.Count;
            return count;
        }
    }
}
