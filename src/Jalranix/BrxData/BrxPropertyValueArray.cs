/*
 * A BrxArray that accepts only BrxPropertyValue items, with a linear membership test and a typed
 * getter. add rejects any other key with kNullReference before the base class stores it. contains
 * asks the searched value to compare itself against each stored item in turn. getValueAt returns
 * null for any item that is not a BrxPropertyValue.
 */
using System;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
    public class BrxPropertyValueArray : BrxArray
    {
        //***************************************************************************
        // public constructor(s)/destructor

        public BrxPropertyValueArray() : base(false, false, -1)
        {
        }

        //***************************************************************************
        // Destructor core work

        private void disposeCore()
        {
        }

        //***************************************************************************
        // BrxArray members

        public override ResultStatus add(IComparable key)
        {
            if (!(key is BrxPropertyValue ptValue))
            {
                return ResultStatus.kNullReference;
            }

            return base.add(key);
        }

        public bool contains(BrxPropertyValue propertyValue)
        {
            int count = size();
            int index = 0;
            for (; index < count; index++)
            {
                // The argument's CompareTo decides equality, so an item whose type that method
                // cannot handle (result -10) never counts as a match. The loop breaks on the first
                // hit, leaving index below count only when a match was found.
                if (propertyValue.CompareTo(getAt(index)) == 0)
                {
                    break;
                }
            }

            GC.KeepAlive(this);
            return ( (index < count));
        }

        public BrxPropertyValue getValueAt(int index)
        {
            return getAt(index) as BrxPropertyValue;
        }

        //***************************************************************************
        // Implementation of IDisposable

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    disposeCore();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
                // No pointer to native code or anything else to destroy
            }
        }
    }
}
