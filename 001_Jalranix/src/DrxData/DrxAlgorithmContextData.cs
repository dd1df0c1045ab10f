using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
    /// <summary>
    /// md and mb start at 0.0 and false; the sub-room type starts as kInvalid.
    /// </summary>
    public class DrxAlgorithmContextData
    {
        public double md;
        public bool mb;
        public SubRoomType mSubRoomType = SubRoomType.kNone;

        public DrxAlgorithmContextData()
        {
            md = 0.0;
            mb = false;
        }
    }
}
