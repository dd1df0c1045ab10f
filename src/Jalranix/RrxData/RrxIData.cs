/*
 * Contract for comparable data items that report an id per context, create blank instances and
 * copy state from another object.
 */
using System;
using Jalranix.RrxEnums;

namespace Jalranix.RrxData
{
    public interface RrxIData : IComparable
    {
        int CompareTo(object obj, int context);

        object getDataId(int context);

        object createNew();

        void copyFrom(object obj, int context);
    }
}
