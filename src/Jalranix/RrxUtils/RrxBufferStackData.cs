using System;

namespace Jalranix.RrxUtils
{
    /// <summary>
    /// One record queued by RrxBufferData: its storage type and up to two byte arrays.
    /// </summary>
    public class RrxBufferStackData
    {
        public RrxEnums.StorageType mType;
        public Byte[] mByteArray1;
        public Byte[] mByteArray2;

        public RrxBufferStackData()
        {

        }
    }
}
