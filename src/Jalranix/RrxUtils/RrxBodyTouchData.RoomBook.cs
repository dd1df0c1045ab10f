//============================================================================//
// A member of RrxBodyTouchData that the room book's faces call.
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
    public partial class RrxBodyTouchData
    {
        /// <summary>
        /// Takes the faces of hiddenFaces out of touchingProfile: every entry of touchingProfile
        /// that compares equal to a hidden one is removed.
        /// </summary>
        public static ResultStatus subtractFaces(RrxArray touchingProfile, RrxArray hiddenFaces)
        {
            if (touchingProfile == null || hiddenFaces == null)
                return ResultStatus.kInvalidInput;
            for (int index = touchingProfile.size() - 1; index >= 0; index--)
            {
                RrxBodyTouchData data = touchingProfile.getAt(index) as RrxBodyTouchData;
                if (data == null)
                    continue;
                for (int hidden = 0; hidden < hiddenFaces.size(); hidden++)
                {
                    if (data.CompareTo(hiddenFaces.getAt(hidden)) == 0)
                    {
                        touchingProfile.removeAt(index);
                        break;
                    }
                }
            }
            return ResultStatus.kOk;
        }
    }
}
