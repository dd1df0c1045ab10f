/*
 * Holds a parameter group name, with two fixed group names set once by the static constructor, and
 * a helper that appends a new named group to a list.
 */
using System.Collections.Generic;
using Jalranix.RrxEnums;

namespace Jalranix.RrxParameters
{
    internal class RrxParameterGroup
    {
        public static string ParamGroupRoom;

        public static string ParamGroupStair;

        public string msName;

        static RrxParameterGroup()
        {
            RrxParameterGroup.ParamGroupRoom = "Room";
            RrxParameterGroup.ParamGroupStair = "Stair";
        }

        public RrxParameterGroup()
        {
        }

        /// <summary>
        /// A null list gives kInvalidInput; the name is stored as given, with no null or duplicate
        /// check.
        /// </summary>
        public static ResultStatus addParameterGroupToList(List<RrxParameterGroup> list, string name)
        {
            if (list == null)
            {
                return ResultStatus.kInvalidInput;
            }
            RrxParameterGroup rrxParameterGroup = new RrxParameterGroup();
            rrxParameterGroup.msName = name;
            list.Add(rrxParameterGroup);
            return ResultStatus.kOk;
        }
    }
}
