/*
 * Carries one value, an optional custom value, a set of status flags held in a DrxBitFlag, and a
 * grid cell alignment. setValue and its typed wrappers reset all of these before storing, so each
 * call replaces the whole state rather than merging into it. Individual flags are read and written
 * through the indexer, which ignores statuses outside the flag range.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxProperties
{
    /// <summary>
    /// One value handed to a property with its state flags: add or update, read-only, not
    /// available, and the text-box button states. Each setter clears what was set before.
    /// </summary>
    public class DrxPropertyParameters : IDisposable
    {
        protected object mValue;
        protected object mValueCustom;
        /// <summary>
        /// One bit for each status below kSize. It is disposed together with this object.
        /// </summary>
        protected readonly DrxBitFlag mStatus = new DrxBitFlag((uint)PropertyParametersStatus.kSize);
        protected DataGridViewContentAlignment mGridCellAlignment;

        public ResultStatus setStringValue(string szValue, [MarshalAs(UnmanagedType.U1)] bool bAdd, [MarshalAs(UnmanagedType.U1)] bool bReadOnly, [MarshalAs(UnmanagedType.U1)] bool bNotAvailable)
        {
            // Text values carry no custom value, so ValueCustom ends up null.
            return setValue(szValue, bAdd, bReadOnly, bNotAvailable, null);
        }

        public ResultStatus setFloatValue(double fValue, [MarshalAs(UnmanagedType.U1)] bool bAdd, [MarshalAs(UnmanagedType.U1)] bool bReadOnly, [MarshalAs(UnmanagedType.U1)] bool bNotAvailable, object customValue)
        {
            return setValue(fValue, bAdd, bReadOnly, bNotAvailable, customValue);
        }

        public ResultStatus setIntValue(int dValue, [MarshalAs(UnmanagedType.U1)] bool bAdd, [MarshalAs(UnmanagedType.U1)] bool bReadOnly, [MarshalAs(UnmanagedType.U1)] bool bNotAvailable, object customValue)
        {
            return setValue(dValue, bAdd, bReadOnly, bNotAvailable, customValue);
        }

        /// <summary>
        /// Everything is reset first, so flags not passed here, such as the button flags, are
        /// cleared, and the grid alignment returns to NotSet.
        /// </summary>
        public ResultStatus setValue(object value, [MarshalAs(UnmanagedType.U1)] bool bAdd, [MarshalAs(UnmanagedType.U1)] bool bReadOnly, [MarshalAs(UnmanagedType.U1)] bool bNotAvailable, object customValue)
        {
            // Resetting first means a previous custom value, button flag or alignment cannot carry
            // over. GridCellAlignment and any other flags must therefore be set after this call,
            // or they are lost.
            resetValues();
            mValue = value;
            mValueCustom = customValue;
            this[PropertyParametersStatus.kAdd] = bAdd;
            this[PropertyParametersStatus.kReadOnly] = bReadOnly;
            this[PropertyParametersStatus.kNotAvailable] = bNotAvailable;
            return ResultStatus.kOk;
        }

        public object Value { get { return mValue; } set { mValue = value; } }
        public object ValueCustom { get { return mValueCustom; } set { mValueCustom = value; } }

        /// <summary>
        /// Statuses outside kFirst..kSize read false and writes to them are ignored.
        /// </summary>
        public bool this[PropertyParametersStatus status]
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // The uint cast turns a negative status into a large number, so it fails this test
                // too. For example, -1 becomes 4294967295, which is not below kSize, and the
                // getter returns false.
                if ((uint)status < (uint)PropertyParametersStatus.kSize)
                {
                    return mStatus.isModified((uint)status);
                }
                return false;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // The same range check as the getter, so an out-of-range write is silently
                // dropped.
                if ((uint)status < (uint)PropertyParametersStatus.kSize)
                {
                    mStatus.setModified((uint)status, value);
                }
            }
        }

        public DataGridViewContentAlignment GridCellAlignment { get { return mGridCellAlignment; } set { mGridCellAlignment = value; } }

        protected void resetValues()
        {
            mValue = null;
            mValueCustom = null;
            // Clears every flag, including kAdd, kReadOnly and kNotAvailable.
            mStatus.setAllFlags(false);
            mGridCellAlignment = DataGridViewContentAlignment.NotSet;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the flag object is released; with disposing false nothing is done.
            if (disposing)
            {
                mStatus.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
