using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// The DrxUtil members the room managers and quantity ids call: getGroup, perpendicular and
    /// getRoomHeight.
    /// </summary>
    public partial class DrxUtil
    {
        public static ResultStatus getGroup(Element elem, ref Group group)
        {
            if (elem == null)
            {
                return ResultStatus.kNullReference;
            }
            ElementId groupId = elem.GroupId;
            if (groupId != null)
            {
                group = DrxElementId.getElement(groupId) as Group;
                if (group != null)
                {
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Returns a vector perpendicular to direction: a quarter turn about Z, or about X for a
        /// vector along Z.
        /// </summary>
        public static XYZ perpendicular(XYZ direction)
        {
            if (direction == null)
                return direction;

            XYZ axis = (DrxUtilDb.compare(direction.X, 0) == CompareStatus.kEquals && DrxUtilDb.compare(direction.Y, 0) == CompareStatus.kEquals) ? XYZ.BasisX : XYZ.BasisZ;
            return Transform.CreateRotationAtPoint(axis, Math.PI / 2, XYZ.Zero).OfVector(direction);
        }

        /// <summary>
        /// The room's height in internal units: limit offset less base offset, plus the rise to the
        /// upper limit level when there is one.
        /// </summary>
        public static double getRoomHeight(Room room)
        {
            double roomHeightUpperOffset = 0.0;
            if (room == null)
            {
                return 0;
            }

            if (room.UpperLimit != null)
            {
                if (room.Level == null)
                {
                    return 0;
                }
                roomHeightUpperOffset = room.UpperLimit.Elevation - room.Level.Elevation;
            }

            return room.LimitOffset - room.BaseOffset + roomHeightUpperOffset;
        }
    }
}
