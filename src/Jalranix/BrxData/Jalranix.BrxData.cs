/*
 * Declares the base data contracts: creating a new instance by NewDataType, plus comparison,
 * identity lookup, copying and a member string that each take an int context.
 */
namespace Jalranix.BrxData
{
    using System;
    using Jalranix.BrxEnums;
    using Jalranix.BrxUtils;

    public interface BrxICreate
    {
        object createNew(NewDataType newDataType);
    }

    public interface BrxIData : IComparable, BrxICreate
    {
        int CompareTo(object obj, int context);
        object getDataId(int context);
        void copyFrom(object obj, int context);
    }

    public interface BrxIMembers
    {
        string getMemberString(int context);
    }
}
