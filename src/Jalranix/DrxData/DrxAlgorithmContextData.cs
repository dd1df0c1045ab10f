using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
    /// <summary>
    /// mdValue and mbIgnore start at 0.0 and false; the sub-room type starts as kInvalid.
    /// </summary>
    public class DrxAlgorithmContextData
    {
        public double mdValue;
        public bool mbIgnore;
        public SubRoomType mSubRoomType = SubRoomType.kNone;

        public DrxAlgorithmContextData()
        {
            mdValue = 0.0;
            mbIgnore = false;
        }
    }
}
