using System;
using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// A key of an elevation and an index (the room bodies of the area calculation are kept by
    /// it): keys order by Id1, then Id2.
    /// </summary>
    public class DrxDoubleIntId : IComparable, IDisposable
    {
        private readonly double mdId1;
        private readonly int mnId2;

        public DrxDoubleIntId(double id1, int id2)
        {
            mdId1 = id1;
            mnId2 = id2;
        }

        public virtual int CompareTo(object obj)
        {
            DrxDoubleIntId id = obj as DrxDoubleIntId;
            if (id == null)
            {
                // A room body compares itself to this key; the order is the reverse.
                DrxBodyRoomData body = obj as DrxBodyRoomData;
                return body == null ? 1 : -body.CompareTo(this);
            }
            int result = (int)DrxUtilDb.compare(mdId1, id.mdId1);
            return result != 0 ? result : mnId2.CompareTo(id.mnId2);
        }

        public double Id1 { get { return mdId1; } }

        public int Id2 { get { return mnId2; } }

        public void Dispose()
        {
        }
    }
}
