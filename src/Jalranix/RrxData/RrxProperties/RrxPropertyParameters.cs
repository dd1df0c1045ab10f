namespace Jalranix.RrxData.RrxProperties
{
    /// <summary>
    /// RrxPropertyParameters class representing the <see href="topic://_rm_ref/class_rrx_property_parameters.md">
    /// RrxPropertyParameters</see> class.
    /// </summary>
    public class RrxPropertyParameters : System.IDisposable
    {
        /// <summary>
        /// Dispose method.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // When disposing, the early return inside the try skips nothing else, because the
            // finally block always disposes mStatus afterwards.
            if (disposing) {
                try {
                    disposeManaged();
                    return;
                }
                finally {
                    ((System.IDisposable)mStatus).Dispose();
                }
            }
        }

        /// <summary>
        /// Main cell value. It is cleared by every setValue call before the new value is stored.
        /// </summary>
        protected object mValue;
        /// <summary>
        /// Additional value for the cell, separate from mValue. String and text-button setters
        /// always clear it to null.
        /// </summary>
        protected object mValueCustom;
        /// <summary>
        /// State flags for this cell. Flag 3 is set from bAdd, flag 1 from bReadOnly, flag 4 from
        /// bNotAvailable, flag 6 from the button-enabled state and flag 5 from the text-box
        /// read-only state.
        /// </summary>
        protected readonly Jalranix.RrxUtils.RrxBitFlag mStatus;

        /// <summary>
        /// Creates the state flags.
        /// </summary>
        public RrxPropertyParameters()
        {
            mStatus = new Jalranix.RrxUtils.RrxBitFlag((uint)Jalranix.RrxEnums.PropertyParametersStatus.kSize);
        }
        protected System.Windows.Forms.DataGridViewContentAlignment mGridCellAlignment;

        private void disposeManaged()
        {
        }

        /// <summary>
        /// Sets the string  value.
        /// </summary>
        /// <param name="szValue">value to set.</param>
        /// <param name="bAdd">boolean indicating whether the data is in the Add state or Update state. Please use the appropriate constant from ResultStatus class.</param>
        /// <param name="bReadOnly">boolean indicating whether the property control is read-only.</param>
        /// <param name="bNotAvailable">boolean indicating whether the property value is not available for a data.</param>
        /// <returns> kOk; if this RrxDbPropertyParameters is not valid, kNullReference</returns>
        public Jalranix.RrxEnums.ResultStatus setStringValue(string szValue, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bAdd, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bReadOnly, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bNotAvailable)
        {
            // The string setter passes no custom value, so any earlier custom value is cleared.
            return this.setValue(szValue, bAdd, bReadOnly, bNotAvailable, null);
        }

        /// <summary>
        /// Sets the double value.
        /// </summary>
        /// <param name="fValue">value to set.</param>
        /// <param name="bAdd">boolean indicating whether the data is in the Add state or Update state. Please use the appropriate constant from ResultStatus class.</param>
        /// <param name="bReadOnly">boolean indicating whether the property control is read-only.</param>
        /// <param name="bNotAvailable">boolean indicating whether the property value is not available for a data.</param>
        /// <param name="customValue"></param>
        /// <returns> kOk; if this RrxDbPropertyParameters is not valid, kNullReference</returns>
        public Jalranix.RrxEnums.ResultStatus setFloatValue(double fValue, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bAdd, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bReadOnly, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bNotAvailable, object customValue)
        {
            return this.setValue(fValue, bAdd, bReadOnly, bNotAvailable, customValue);
        }

        /// <summary>
        /// Sets the integer value.
        /// </summary>
        /// <param name="dValue">value to set.</param>
        /// <param name="bAdd">boolean indicating whether the data is in the Add state or Update state. Please use the appropriate constant from ResultStatus class.</param>
        /// <param name="bReadOnly">boolean indicating whether the property control is read-only.</param>
        /// <param name="bNotAvailable">boolean indicating whether the property value is not available for a data.</param>
        /// <param name="customValue"></param>
        /// <returns> kOk; if this RrxDbPropertyParameters is not valid, kNullReference</returns>
        public Jalranix.RrxEnums.ResultStatus setIntValue(int dValue, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bAdd, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bReadOnly, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bNotAvailable, object customValue)
        {
            return this.setValue(dValue, bAdd, bReadOnly, bNotAvailable, customValue);
        }

        /// <summary>
        /// Sets the value and the state.
        /// </summary>
        /// <param name="value">value to set.</param>
        /// <param name="bAdd">boolean indicating whether the data is in the Add state or Update state. Please use the appropriate constant from ResultStatus class.</param>
        /// <param name="bReadOnly">boolean indicating whether the property control is read-only.</param>
        /// <param name="bNotAvailable">boolean indicating whether the property value is not available for a data.</param>
        /// <param name="customValue"></param>
        /// <returns> kOk; if this RrxPropertyParameters is not valid, kNullReference</returns>
        public Jalranix.RrxEnums.ResultStatus setValue(object value, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bAdd, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bReadOnly, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bNotAvailable, object customValue)
        {
            // Everything is reset first, so flags not passed in here, such as the button flags,
            // are always cleared. This also returns the grid alignment to NotSet.
            this.resetValues();
            mValue = value;
            mValueCustom = customValue;
            this.mStatus.setFlag(3u, bAdd);
            this.mStatus.setFlag(1u, bReadOnly);
            this.mStatus.setFlag(4u, bNotAvailable);
            System.GC.KeepAlive(this);
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Sets the string representation of the value and the state.
        /// </summary>
        /// <param name="szValue">string value to set.</param>
        /// <param name="bAdd">boolean indicating whether the data is in the Add state or Update state. Please use the appropriate constant from ResultStatus class.</param>
        /// <param name="bReadOnly">boolean indicating whether the property control is read-only.</param>
        /// <param name="bNotAvailable">boolean indicating whether the property value is not available for a data.</param>
        /// <param name="bTextBoxBtnReadOnly">boolean indicating whether the text box is read-only.</param>
        /// <param name="bTextBoxBtnEnableButton">boolean indicating whether the button is enabled.</param>
        /// <returns> kOk; if this RrxPropertyParameters is not valid, kNullReference</returns>
        public Jalranix.RrxEnums.ResultStatus setTextButtonValue(string szValue, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bAdd, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bReadOnly, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bNotAvailable, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bTextBoxBtnReadOnly, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bTextBoxBtnEnableButton)
        {
            Jalranix.RrxEnums.ResultStatus setTextButtonValue;
            // setValue clears every flag, so the button flags must be set after it; setting them
            // first would lose them.
            setTextButtonValue = this.setValue(szValue, bAdd, bReadOnly, bNotAvailable, null);
            this.mStatus.setFlag(6u, bTextBoxBtnEnableButton);
            this.mStatus.setFlag(5u, bTextBoxBtnReadOnly);
            System.GC.KeepAlive(this);
            return setTextButtonValue;
        }

        /// <summary>
        /// Sets the string representation of the value and the state.
        /// </summary>
        /// <param name="value">value to set.</param>
        /// <param name="bAdd">boolean indicating whether the data is in the Add state or Update state. Please use the appropriate constant from ResultStatus class.</param>
        /// <param name="bReadOnly">boolean indicating whether the property control is read-only.</param>
        /// <param name="bNotAvailable">boolean indicating whether the property value is not available for a data.</param>
        /// <param name="customValue"></param>
        /// <param name="bTextBoxBtnEnableButton">boolean indicating whether the button is enabled.</param>
        /// <returns> kOk; if this RrxPropertyParameters is not valid, kNullReference</returns>
        public Jalranix.RrxEnums.ResultStatus setCheckBoxButtonValue(object value, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bAdd, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bReadOnly, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bNotAvailable, object customValue, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bTextBoxBtnEnableButton)
        {
            Jalranix.RrxEnums.ResultStatus setCheckBoxButtonValue;
            // Only the button-enabled flag is set here; the text-box read-only flag stays cleared
            // from setValue.
            setCheckBoxButtonValue = this.setValue(value, bAdd, bReadOnly, bNotAvailable, customValue);
            this.mStatus.setFlag(6u, bTextBoxBtnEnableButton);
            System.GC.KeepAlive(this);
            return setCheckBoxButtonValue;
        }

        /// <summary>
        /// Gets/sets the value.
        /// </summary>
        public object Value
        {
            get
            {
                return this.mValue;
            }
            set
            {
                this.mValue = value;
            }
        }

        /// <summary>
        /// Gets/sets the custom value.
        /// </summary>
        public object ValueCustom
        {
            get
            {
                return this.mValueCustom;
            }
            set
            {
                this.mValueCustom = value;
            }
        }

        /// <summary>
        ///  Indexer for the state. Returns the state of the specified index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Status")]
        public bool this[Jalranix.RrxEnums.PropertyParametersStatus status]
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // Status indexes above 10 are ignored: the getter returns false and the setter
                // does nothing. The uint cast also maps negative values above 10, so they are
                // ignored too.
                if (((uint)(status) <= 10u)) 
                {
                    // This reads through isModified/setModified on mStatus, not through setFlag as
                    // the value setters do.
                    bool b = (this.mStatus.isModified(((uint)(status))));
                    System.GC.KeepAlive(this);
                    return b;
                }

                return false;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (((uint)(status) <= 10u)) 
                {
                    this.mStatus.setModified(((uint)(status)), value);
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Gets/sets Grid cell alignement
        /// </summary>
        public System.Windows.Forms.DataGridViewContentAlignment GridCellAlignment
        {
            get
            {
                return this.mGridCellAlignment;
            }
            set
            {
                this.mGridCellAlignment = value;
            }
        }

        /// <summary>
        /// Sets the mValue, mValueCustom and the state of this RrxDbPropertyParameters to None.
        /// </summary>
        protected void resetValues()
        {
            mValue = null;
            mValueCustom = null;
            // Clears every status flag, including the text-box and button flags.
            this.mStatus.setAllFlags(false);
            mGridCellAlignment = System.Windows.Forms.DataGridViewContentAlignment.NotSet;
        }

        /// <summary>
        /// Disposes the object and frees all the resources related to the RrxPropertyParameters class.
        /// </summary>
        /// <remarks> This function should be called from the IDisposable.Dispose() implementation used in any RRX class or any application derived from RrxBase class.
        /// Should not be called directly from the app.
        /// </remarks>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
            System.GC.KeepAlive(this);
        }
    }
}
