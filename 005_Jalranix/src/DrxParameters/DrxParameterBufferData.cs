using Jalranix.DrxUtils;

namespace Jalranix.DrxParameters
{
    /// <summary>
    /// The buffer a persistency context carries; the Drx family's data write into it and read
    /// from it through DrxBufferData's members. (Written after the Rrx family's
    /// RrxParameterBufferData, with only what the Drx callers use: the Rrx copy's parameter
    /// transfer rests on members no copy holds.)
    /// </summary>
    public partial class DrxParameterBufferData : DrxBufferData
    {
        public DrxParameterBufferData() : base()
        {
        }
    }
}
