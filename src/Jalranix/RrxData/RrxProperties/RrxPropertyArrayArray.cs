namespace Jalranix.RrxData.RrxProperties
{
    /// <summary>
    /// RrxPropertyArrayArray class representing the <see href="topic://_rm_ref/class_rrx_property_array_array.md">
    /// RrxPropertyArrayArray</see> class.
    /// </summary>
    public class RrxPropertyArrayArray : Jalranix.RrxUtils.RrxArrayContext
    {
        /// <summary>
        /// Dispose - must be overridden.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing, the early return inside the try means the base Dispose(false) call
            // below is reached only on the finalizer path. The finally chain still disposes the
            // base and then the three internal arrays, in that order, even if an earlier step
            // throws.
            if (disposing) {
                try {
                    disposeManaged();
                    return;
                }
                finally {
                    try {
                        base.Dispose(true);
                    }
                    finally {
                        try {
                            ((System.IDisposable)mDataInfoRemovedArray).Dispose();
                        }
                        finally {
                            try     {
                                ((System.IDisposable)mDataIdRemovedArray).Dispose();
                            }
                            finally {
                                try          {
                                    ((System.IDisposable)mDataInfoArray).Dispose();
                                }
                                finally {
                                }
                            }
                        }
                    }
                }
            }
            // Release unmanaged resources
            base.Dispose(false);
        }

        /// <summary>
        /// Chooses how beginGettingData maps data to a row: by data ID in grid multi-edit, or
        /// always row 0 in list multi-edit and data edit.
        /// </summary>
        protected Jalranix.RrxEnums.EditMode mEditMode;
        /// <summary>
        /// One RrxPropertyDataInfo per grid row, holding the data ID, tree level and data object.
        /// Row indexes used by mnCurrentRow and removeValueAt index into this array.
        /// </summary>
        protected readonly Jalranix.RrxUtils.RrxArray mDataInfoArray;
        /// <summary>
        /// Holds IDs of rows removed through removeValueAt. getDataFromDialog uses it to drop
        /// removed data from the caller's array.
        /// </summary>
        protected readonly Jalranix.RrxUtils.RrxArray mDataIdRemovedArray;
        /// <summary>
        /// Holds the RrxPropertyDataInfo entries of removed rows, added in step with
        /// mDataIdRemovedArray.
        /// </summary>
        protected readonly Jalranix.RrxUtils.RrxArray mDataInfoRemovedArray;
        /// <summary>
        /// Index into mDataInfoArray of the row the property arrays currently read and write. It is
        /// not range checked, so getDataIdAt returns null for an index that is out of range.
        /// </summary>
        protected int mnCurrentRow;
        /// <summary>
        /// Factory used by getDataFromDialog to create a data object for a row whose stored data is
        /// not an RrxIDataProperties. While it is null, getDataFromDialog stops after the first
        /// loop.
        /// </summary>
        protected RrxIDataProperties mWorkWithData;
        protected RrxIDataPropertiesEditor mDataPropertyEditor;
        protected System.Windows.Forms.DataGridView mDataGridView;
        protected int mnInfo;
        protected System.Windows.Forms.ImageList mImageList;

        /// <summary>
        /// Child property arrays are found by name and by index, as RrxPropertyArray finds its
        /// properties. The row arrays keep the order rows are added in.
        /// </summary>
        public RrxPropertyArrayArray() : base(true, -1, true, 0)
        {
            mDataInfoArray = new Jalranix.RrxUtils.RrxArray(false, false, -1);
            mDataIdRemovedArray = new Jalranix.RrxUtils.RrxArray(false, false, -1);
            mDataInfoRemovedArray = new Jalranix.RrxUtils.RrxArray(false, false, -1);
        }

        private void disposeManaged()
        {
        }

        /// <summary>
        /// Adds a child RrxPropertyArray to this RrxPropertyArrayArray.
        /// </summary>
        /// <param name="key">child RrxPropertyArray to add</param>
        /// <returns>Jalranix.RrxEnums.ResultStatus.kOk</returns>
        public override Jalranix.RrxEnums.ResultStatus @add(System.IComparable key)
        {
            Jalranix.RrxEnums.ResultStatus ResultStatus;
            Jalranix.RrxData.RrxProperties.RrxPropertyArray RrxPropertyArray;
            RrxPropertyArray = (key as Jalranix.RrxData.RrxProperties.RrxPropertyArray);
            if ((RrxPropertyArray == null)) 
            {
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }

            ResultStatus = base.add(key);
            if ((ResultStatus != Jalranix.RrxEnums.ResultStatus.kOk)) 
            {
                return ResultStatus;
            }

            RrxPropertyArray.Parent = this;
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Connects all child property arrays to a control on the dialog box.
        /// </summary>
        /// <param name="parentControl">control to connect all child property arrays to</param>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public Jalranix.RrxEnums.ResultStatus connectToControl(System.Windows.Forms.Control parentControl)
        {
            int nIndex;
            Jalranix.RrxData.RrxProperties.RrxPropertyArray RrxPropertyArray;
            int nSize;
            Jalranix.RrxEnums.ResultStatus ResultStatus = Jalranix.RrxEnums.ResultStatus.kOk;
            if ((parentControl == null)) 
            {
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }

            // Every child is connected even if an earlier one fails, and only the status of the
            // last child is returned.
            for (nIndex = 0, nSize = this.size(); (nIndex < nSize); nIndex = (nIndex + 1)) 
            {
                RrxPropertyArray = (this.getAt(nIndex) as Jalranix.RrxData.RrxProperties.RrxPropertyArray);
                if ((RrxPropertyArray != null)) 
                {
                    ResultStatus = RrxPropertyArray.connectToControl(parentControl);
                }
            }

            System.GC.KeepAlive(this);
            return ResultStatus;
        }

        /// <summary>
        /// Initializes internal data arrays for the current data.
        /// </summary>
        /// <remarks>Should be called when property grid contains data without dataId.</remarks>
        /// <param name="data">RrxIData from an external application representing the current data.</param>
        /// <param name="bAdd">Boolean indicating whether to add new entry to the internal arrays and whether to assign dataId to the input data.
        /// If value=true, data is added to the internal arrays and dataId is assigned to the input data (create internal dataId)
        /// If value=false, the internal data arrays are not changed but dataId is read from the data and assigned to the data class status is kInitByArrayData
        ///</param>
        /// <param name="treeLevel">integer indicating tree level of data (applicable to tree style property grids) to be used when generating dataId.</param>
        /// <remarks>Should be called before sending the arguments data with dataId to RrxPropertyArrayArray::beginGettingData().</remarks>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public Jalranix.RrxEnums.ResultStatus beginSetingData(Jalranix.RrxData.RrxIData data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bAdd, int treeLevel)
        {
            Jalranix.RrxEnums.ResultStatus ResultStatus = Jalranix.RrxEnums.ResultStatus.kOk;
            if ((data == null)) 
            {
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }

            // The data must already carry an ID; without one, nothing is added or updated.
            System.IComparable iComparable = (data.getDataId(-1) as System.IComparable);
            if ((iComparable == null)) 
            {
                System.GC.KeepAlive(this);
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }

            // With bAdd, a new row entry is appended. Without it, the entry at mnCurrentRow gets
            // its ID replaced, so the current row must be set before the call.
            if (bAdd) 
            {
                Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo RrxPropertyDataInfo = new Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo();
                if ((RrxPropertyDataInfo == null)) 
                {
                    return Jalranix.RrxEnums.ResultStatus.kNullReference;
                }

                RrxPropertyDataInfo.DataId = iComparable;
                RrxPropertyDataInfo.TreeLevel = treeLevel;
                RrxPropertyDataInfo.Data = data;
                ResultStatus = this.mDataInfoArray.@add(RrxPropertyDataInfo);
            }
            else 
            {
                Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo RrxPropertyDataInfo = (this.mDataInfoArray.getAt(this.mnCurrentRow) as Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo);
                if ((RrxPropertyDataInfo == null)) 
                {
                    System.GC.KeepAlive(this);
                    return Jalranix.RrxEnums.ResultStatus.kNullReference;
                }

                RrxPropertyDataInfo.DataId = iComparable;
            }

            System.GC.KeepAlive(this);
            return ResultStatus;
        }

        /// <summary>
        /// Initializes internal data arrays for the current data.
        /// </summary>
        /// <remarks>Should be called when property grid contains data without dataId.</remarks>
        /// <param name="data">RrxIData from an external application representing the current data.</param>
        /// <param name="bAdd">Boolean indicating whether to add new entry to the internal arrays and whether to assign dataId to the input data.
        /// If value=true, data is added to the internal arrays and dataId is assigned to the input data (create internal dataId)
        /// If value=false, the internal data arrays are not changed but dataId is read from the data and assigned to the data class status is kInitByArrayData
        ///</param>
        /// <remarks>Should be called before sending the arguments data with dataId to RrxPropertyArrayArray::beginGettingData().</remarks>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public Jalranix.RrxEnums.ResultStatus beginSetingData(Jalranix.RrxData.RrxIData data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bAdd)
        {
            // Tree level 0 is used.
            return this.beginSetingData(data, bAdd, 0);
        }

        /// <summary>
        /// Searches for a data in the internal arrays and sets mnCurrentRow to the row which contains the data.
        /// </summary>
        /// <param name="data">RrxIData to get data to apply user modifications from.</param>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public Jalranix.RrxEnums.ResultStatus beginGettingData(Jalranix.RrxData.RrxIData data)
        {
            int nIndex;
            Jalranix.RrxEnums.EditMode EditMode = this.mEditMode;
            // Edit modes not listed here leave the current row unchanged and still return kOk.
            switch (EditMode) {
                case Jalranix.RrxEnums.EditMode.kGridMultiEdit:
                    // A null data object or an unknown ID is reported here and the current row is
                    // left unchanged.
                    nIndex = -1;

                    if ((data == null)) 
                    {
                        return Jalranix.RrxEnums.ResultStatus.kNullReference;
                    }

                    if (!this.mDataInfoArray.find(data.getDataId(-1), ref nIndex)) 
                    {
                        System.GC.KeepAlive(this);
                        return Jalranix.RrxEnums.ResultStatus.kNotFound;
                    }

                    this.mDataInfoArray.getAt(nIndex);
                    this.setCurrentRowByIndex(nIndex);
                    break;
                case Jalranix.RrxEnums.EditMode.kListMultiEdit:
                case Jalranix.RrxEnums.EditMode.kListSingleEdit:
                    // These modes do not look the data up; the first row is always used.
                    this.setCurrentRowByIndex(0);
                    break;
            }

            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Removes the 'nIndex'-th element from the data arrays. 
        /// Also removes the mnCurrentRow'th row from the propertyValueArray of all RrxDbPopertyArray objects. 
        /// </summary>
        /// <param name="index">index of the element to remove.</param>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public Jalranix.RrxEnums.ResultStatus removeValueAt(int index)
        {
            int nIndex;
            int nSize;
            Jalranix.RrxData.RrxProperties.RrxPropertyArray RrxPropertyArray;
            int size = this.size();
            // The row is removed from every child's value array first, so all columns stay aligned
            // with mDataInfoArray.
            for (nIndex = 0, nSize = size; (nIndex < nSize); nIndex = (nIndex + 1)) 
            {
                RrxPropertyArray = (this.getAt(nIndex) as Jalranix.RrxData.RrxProperties.RrxPropertyArray);
                if ((RrxPropertyArray != null)) 
                {
                    RrxPropertyArray.removeValueAt(index);
                }
            }

            // The ID and info are recorded before removeAt, because getDataIdAt and getAt read the
            // entry that is about to go. Swapping this order would record the next row instead.
            this.mDataIdRemovedArray.@add((System.IComparable)this.getDataIdAt(index));
            this.mDataInfoRemovedArray.@add(this.mDataInfoArray.getAt(index));
            Jalranix.RrxEnums.ResultStatus result = this.mDataInfoArray.removeAt(index);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// For each property array, set current row to a row containing input data, then call the overridden RrxPropertyArray::getDataFromDialog().
        /// </summary>
        /// <param name="dataArray">Array of all modified data.</param>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public Jalranix.RrxEnums.ResultStatus getDataFromDialog(Jalranix.RrxUtils.RrxArray dataArray)
        {
            // Collects the edited values into dataArray in two passes. The first pass updates the
            // objects already in dataArray and drops those whose rows were removed. The second
            // pass appends objects for first-level rows that were not in dataArray. Grid event
            // notifications are suspended meanwhile and the original current row is restored
            // afterwards.
            int nIndex;
            int nSize;
            int nFoundIndex = 0;
            int nChangedInfo;
            object dataId;
            bool bNotificationsStatus = false;
            Jalranix.RrxEnums.ResultStatus ResultStatus = Jalranix.RrxEnums.ResultStatus.kOk;
            Jalranix.RrxData.RrxProperties.RrxIDataProperties RrxIDataProperties;
            Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo RrxPropertyDataInfo;
            using (Jalranix.RrxUtils.RrxArray idArray = new Jalranix.RrxUtils.RrxArray())
            {
                Jalranix.RrxUi.RrxIPropertyGrid RrxIPropertyGrid = (this.mDataGridView as Jalranix.RrxUi.RrxIPropertyGrid);
                if ((RrxIPropertyGrid != null)) 
                {
                    bNotificationsStatus = RrxIPropertyGrid.getEventNotificationsStatus();
                    RrxIPropertyGrid.suspendEventNotifications();
                }

                // The early return here skips restoring the notification status.
                if ((dataArray == null)) 
                {
                    System.GC.KeepAlive(this);
                    return Jalranix.RrxEnums.ResultStatus.kNullReference;
                }

                nChangedInfo = this.mnCurrentRow;
                // dataArray.size() is re-read each pass because entries can be removed inside the
                // loop.
                for (nIndex = 0; (nIndex < dataArray.size()); nIndex = (nIndex + 1)) 
                {
                    RrxIDataProperties = (dataArray.getAt(nIndex) as Jalranix.RrxData.RrxProperties.RrxIDataProperties);
                    if ((RrxIDataProperties == null)) 
                    {
                        continue;
                    }

                    dataId = RrxIDataProperties.getDataId(-1);
                    if ((dataId == null)) 
                    {
                        this.setCurrentRowByIndex(nChangedInfo);
                        if ((RrxIPropertyGrid != null)) 
                        {
                            RrxIPropertyGrid.setEventNotificationsStatus(bNotificationsStatus);
                        }

                        return Jalranix.RrxEnums.ResultStatus.kNullReference;
                    }

                    // IDs found in neither the live nor the removed array are left in dataArray
                    // untouched.
                    if (!this.mDataInfoArray.find(dataId, ref nFoundIndex)) 
                    {
                        if (this.mDataIdRemovedArray.find(dataId, ref nFoundIndex)) 
                        {
                            // After removing at nIndex, stepping back one re-examines the element
                            // that shifted into this slot. For example, removing index 2 of 5
                            // moves the old index 3 to 2, and the next pass reads index 2 again.
                            ResultStatus = dataArray.removeAt(nIndex);
                            nIndex = (nIndex - 1);
                        }
                    }
                    else 
                    {
                        this.mDataInfoArray.getAt(nFoundIndex);
                        // Remembers which IDs were already gathered, so the second pass does not
                        // add them twice.
                        idArray.@add((System.IComparable)dataId);
                        this.setCurrentRowByIndex(nFoundIndex);
                        ResultStatus = RrxIDataProperties.getDataFromDialog(this);
                    }
                }

                if ((this.mWorkWithData == null)) 
                {
                    this.setCurrentRowByIndex(nChangedInfo);
                    if ((RrxIPropertyGrid != null)) 
                    {
                        RrxIPropertyGrid.setEventNotificationsStatus(bNotificationsStatus);
                    }

                    return Jalranix.RrxEnums.ResultStatus.kNullReference;
                }

                for (nIndex = 0, nSize = this.mDataInfoArray.size(); (nIndex < nSize); nIndex = (nIndex + 1)) 
                {
                    RrxPropertyDataInfo = (this.mDataInfoArray.getAt(nIndex) as Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo);
                    // Only rows on the first tree level that were not handled above are appended.
                    if (((RrxPropertyDataInfo != null) 
                                && (RrxPropertyDataInfo.IsOnFirstTreeLevel && !idArray.find(RrxPropertyDataInfo.DataId)))) 
                    {
                        this.setCurrentRowByIndex(nIndex);

                        RrxIDataProperties = (RrxPropertyDataInfo.Data as Jalranix.RrxData.RrxProperties.RrxIDataProperties);
                        if ((RrxIDataProperties == null)) 
                        {
                            // When the stored data is not an RrxIDataProperties, a fresh object
                            // from mWorkWithData is filled from it. Rows for which no object can
                            // be created are skipped.
                            RrxIDataProperties = (this.mWorkWithData.createNew() as Jalranix.RrxData.RrxProperties.RrxIDataProperties);
                            if ((RrxIDataProperties == null)) 
                            {
                                continue;
                            }

                            RrxIDataProperties.copyFrom(RrxPropertyDataInfo.Data, -3);
                        }

                        RrxIDataProperties.getDataFromDialog(this);
                        ResultStatus = dataArray.@add(RrxIDataProperties);
                    }
                }

                // Restores the row that was current on entry, because both loops move the current
                // row.
                this.setCurrentRowByIndex(nChangedInfo);
                if ((RrxIPropertyGrid != null)) 
                {
                    RrxIPropertyGrid.setEventNotificationsStatus(bNotificationsStatus);
                }

                System.GC.KeepAlive(this);
            }

            return ResultStatus;
        }

        /// <summary>
        /// Removes all elements from all property value arrays and from all internal arrays.
        /// </summary>
        public void reset()
        {
            // Clears the child property arrays and the live row info. The removed-row arrays are
            // not cleared here.
            this.removeAll();
            this.mDataInfoArray.removeAll();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// gets the data at mnCurrentRow.
        /// </summary>
        /// <param name="arr">RrxArray containing an object getting current data from; if null, current data is taken from mDataInfoArray.</param>
        /// <returns></returns>
        public object getCurrentData(Jalranix.RrxUtils.RrxArray arr)
        {
            // The current row's data ID is the lookup key, both in arr and in mDataInfoArray.
            object obj = this.getDataIdAt(this.mnCurrentRow);
            if ((obj == null)) 
            {
                return null;
            }

            if ((arr != null)) 
            {
                obj = arr.get(obj);
            }
            else 
            {
                obj = this.mDataInfoArray.get(obj);
                Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo RrxPropertyDataInfo = (obj as Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo);
                if ((RrxPropertyDataInfo == null)) 
                {
                    System.GC.KeepAlive(this);
                    return null;
                }

                obj = RrxPropertyDataInfo.Data;
            }

            if ((obj == null)) 
            {
                System.GC.KeepAlive(this);
                return null;
            }

            return obj;
        }

        /// <summary>
        /// gets all data from the RrxDatabase and its children.
        /// </summary>
        /// <param name="arr">RrxArray containing an object to put all data into.</param>
        /// <returns></returns>
        public Jalranix.RrxEnums.ResultStatus getAllData(Jalranix.RrxUtils.RrxArray arr)
        {
            if ((arr == null)) 
            {
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }

            int nIndex;
            int nSize;
            Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo RrxPropertyDataInfo;
            for (nIndex = 0, nSize = this.mDataInfoArray.size(); (nIndex < nSize); nIndex = (nIndex + 1)) 
            {
                RrxPropertyDataInfo = (this.mDataInfoArray.getAt(nIndex) as Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo);
                if (((RrxPropertyDataInfo != null) 
                            && (RrxPropertyDataInfo.Data != null))) 
                {
                    arr.@add(RrxPropertyDataInfo.Data);
                }
            }

            System.GC.KeepAlive(this);
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Used internally by RrxDatabaseChildTable::init. 
        /// Finds an RrxPropertyArray in the RrxPropertyArrayArray. 
        /// If the found element is not an RrxPropertyArray or if no element found, it is created. 
        ///  </summary>
        /// <param name="properties">RrxPropertyArray object to find/create</param>
        /// <param name="isCollapsed">if true, the property array will be collapsed initially.</param>
        /// <param name="name">name of the name of the RrxPropertyArray object to find/create.</param>
        /// <param name="index">index assigned to a created RrxPropertyArray object.</param>
        /// <returns></returns>
        public Jalranix.RrxEnums.ResultStatus createPropertyArray(ref Jalranix.RrxData.RrxProperties.RrxPropertyArray properties, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool isCollapsed, string name, int index)
        {
            // Returns the existing array with that name if there is one. Otherwise a new one is
            // created, named, indexed and added, and only then collapsed. If an element with that
            // name is not an RrxPropertyArray, a new array is still added under the same name.
            if ((name == null)) 
            {
                System.GC.KeepAlive(this);
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }

            Jalranix.RrxData.RrxProperties.RrxPropertyArray expectedProperties;
            Jalranix.RrxData.RrxProperties.RrxPropertyArray obj = (this.get(name) as Jalranix.RrxData.RrxProperties.RrxPropertyArray);
            properties = obj;
            if ((obj == null)) 
            {
                expectedProperties = new Jalranix.RrxData.RrxProperties.RrxPropertyArray();

                properties = expectedProperties;
                if ((expectedProperties == null)) 
                {
                    return Jalranix.RrxEnums.ResultStatus.kNullReference;
                }

                properties.Name = name;
                properties.Index = index;
                this.@add(properties);

                properties.Collapsed = isCollapsed;
            }

            System.GC.KeepAlive(this);
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Used internally by RrxDatabaseChildTable::init. 
        /// Finds an RrxPropertyArray in the RrxPropertyArrayArray. 
        /// If the found element is not an RrxPropertyArray or if no element found, it is created. 
        ///  </summary>
        /// <param name="properties">RrxPropertyArray object to find/create.</param>
        /// <param name="name">name of the name of the RrxPropertyArray object to find/create.</param>
        /// <param name="index">index assigned to a created RrxPropertyArray object.</param>
        /// <returns></returns>
        public Jalranix.RrxEnums.ResultStatus createPropertyArray(ref Jalranix.RrxData.RrxProperties.RrxPropertyArray properties, string name, 
        int index)
        {
            // The created array starts expanded.
            return this.createPropertyArray(ref properties, false, name, index);
        }

        /// <summary>
        /// Finds an RrxPropertyArray in the RrxPropertyArrayArray
        /// If the found element is not an RrxPropertyArray or no element found, returns error
        /// </summary>
        /// <param name="properties">RrxPropertyArray object to find.</param>
        /// <param name="name">name of the name of the RrxPropertyArray object to find.</param>
        /// <remarks>Used internally by RrxDatabaseChildTable::init.</remarks>
        /// <returns></returns>
        public Jalranix.RrxEnums.ResultStatus getPropertyArray(ref Jalranix.RrxData.RrxProperties.RrxPropertyArray properties, string name) {
            if ((name == null)) 
            {
                System.GC.KeepAlive(this);
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }

            // properties is set to null when nothing is found, so callers can test either it or
            // the status.
            Jalranix.RrxData.RrxProperties.RrxPropertyArray obj = (this.get(name) as Jalranix.RrxData.RrxProperties.RrxPropertyArray);
            properties = obj;
            {
                return (((obj == null)) 
                            ? Jalranix.RrxEnums.ResultStatus.kNotFound : Jalranix.RrxEnums.ResultStatus.kOk);
            }
        }

        /// <summary>
        /// Makes current the specific data id.
        /// </summary>
        /// <param name="dataId">data Id to be made current</param>
        public void setCurrentRowById(object dataId)
        {
            int nIndex = -1;
            // An unknown or null ID leaves the current row unchanged.
            if (((dataId != null) && this.mDataInfoArray.find(dataId, ref nIndex))) 
            {
                this.mDataInfoArray.getAt(nIndex);
                this.setCurrentRowByIndex(nIndex);
            }
        }

        /// <summary>
        /// Sets the current row to the index.
        /// </summary>
        /// <param name="index">index of the row to be made current</param>
        public void setCurrentRowByIndex(int index)
        {
            // No range check is made; later lookups at an invalid row return null.
            this.mnCurrentRow = index;
        }

        /// <summary>
        /// Returns the data ID of the current row.
        /// </summary>
        public object CurrentDataId
        {
            get
            {
                return this.getDataIdAt(this.mnCurrentRow);
            }
        }

        /// <summary>
        /// Returns the data ID at a specific index from a collection of RrxDbPropertyDataInfo objects.
        /// </summary>
        /// <param name="index">index of the row</param>
        /// <returns>the data ID at the specific index; if index is not valid, null is returned.</returns>
        public object getDataIdAt(int index)
        {
            Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo RrxPropertyDataInfo = (this.mDataInfoArray.getAt(index) as Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo);
            if ((RrxPropertyDataInfo == null)) 
            {
                System.GC.KeepAlive(this);
                return null;
            }

            object dataId = RrxPropertyDataInfo.DataId;
            System.GC.KeepAlive(this);
            return dataId;
        }

        /// <summary>
        /// Returns RrxDbPropertyDataInfo at a specific index.
        /// </summary>
        /// <param name="index">index of the row.</param>
        /// <returns>an RrxDbPropertyDataInfo object at the specific index; if index is nut valid, null is returned.</returns>
        public Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo getPropertyDataInfoAt(int index)
        {
            Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo RrxPropertyDataInfo = (this.mDataInfoArray.getAt(index) as Jalranix.RrxData.RrxProperties.RrxPropertyDataInfo);
            if ((RrxPropertyDataInfo == null)) 
            {
            }
            else 
            {
                return RrxPropertyDataInfo;
            }

            System.GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Searches for a data ID.
        /// </summary>
        /// <param name="key">data ID to search for.</param>
        /// <param name="index">a reference to an int to receive the index.</param>
        /// <returns>a boolean; if dataID is found, returns true and index is index of the element; otherwise false.</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool findDataId(object key, ref int index)
        {
            // Searches only live rows, not removed ones.
            bool result = this.mDataInfoArray.find(key, ref index);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Gets the property object from the property array by name.
        /// </summary>
        /// <param name="propertyName">name of the property to return.</param>
        /// <param name="propertyGroupName">name of property array on the property grid to return the property from.</param>
        /// <returns></returns>
        public Jalranix.RrxData.RrxProperties.RrxPropertyBase getPropertyByName(string propertyName, 
        string propertyGroupName)
        {
            Jalranix.RrxData.RrxProperties.RrxPropertyArray propertyArray = null;
            if ((propertyName == null)) 
            {
                System.GC.KeepAlive(this);
                return null;
            }

            if ((propertyGroupName == null)) 
            {
                System.GC.KeepAlive(this);
                return null;
            }

            // The status is ignored; a null propertyArray covers both a missing group and a wrong
            // type.
            this.getPropertyArray(ref propertyArray, propertyGroupName);
            if ((propertyArray == null)) 
            {
                return null;
            }

            Jalranix.RrxData.RrxProperties.RrxPropertyBase RrxPropertyBase = (propertyArray.get(propertyName) as Jalranix.RrxData.RrxProperties.RrxPropertyBase);
            if ((RrxPropertyBase == null)) 
            {
                System.GC.KeepAlive(this);
                return null;
            }

            return RrxPropertyBase;
        }

        /// <summary>
        /// If a row of the grid has been removed, the removed row is kept in the internal array of removed data.
        /// This function removes the data from the internal arrays of removed data.
        /// </summary>
        /// <param name="key">data ID to remove.</param>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public Jalranix.RrxEnums.ResultStatus undoRemove(object key)
        {
            // Both removed arrays are searched by the key, but only the result from the info array
            // is returned.
            this.mDataIdRemovedArray.@remove(key);
            Jalranix.RrxEnums.ResultStatus result = this.mDataInfoRemovedArray.@remove(key);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// get the image from the ImageList for a given index.
        /// </summary>
        /// <param name="idx">index of the image</param>
        /// <returns>image from the image list</returns>
        public System.Drawing.Image getImageForIndex(int idx)
        {
            System.Windows.Forms.ImageList ImageList = this.mImageList;
            if (((ImageList != null) && (ImageList.Images != null))) 
            {
                // Negative or too-large indexes return null instead of throwing.
                if (((this.mImageList.Images.Count > idx) && (idx >= 0))) 
                {
                    System.Drawing.Image image = this.mImageList.Images[idx];
                    System.GC.KeepAlive(this);
                    return image;
                }
                else 
                {
                    System.GC.KeepAlive(this);
                    return null;
                }
            }
            else 
            {
                System.GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// gets/sets RrxDbPropertyArrayArray::mEditMode value.
        /// </summary>
        public Jalranix.RrxEnums.EditMode EditMode
        {
            get
            {
                return this.mEditMode;
            }
            set
            {
                this.mEditMode = value;
            }
        }

        /// <summary>
        /// gets the mnCurrentRow value.
        /// </summary>
        public int CurrentRow
        {
            get
            {
                return this.mnCurrentRow;
            }
        }

        /// <summary>
        /// gets/sets the mWorkWithData value.
        /// </summary>
        public Jalranix.RrxData.RrxProperties.RrxIDataProperties WorkWithData
        {
            get
            {
                return this.mWorkWithData;
            }
            set
            {
                this.mWorkWithData = value;
            }
        }

        /// <summary>
        /// gets/sets the mDataPropertyEditor value.
        /// </summary>
        public Jalranix.RrxData.RrxProperties.RrxIDataPropertiesEditor DataPropertyEditor
        {
            get
            {
                return this.mDataPropertyEditor;
            }
            set
            {
                this.mDataPropertyEditor = value;
            }
        }

        /// <summary>
        /// gets/sets the mDataGridView value.
        /// </summary>
        public System.Windows.Forms.DataGridView DataGridView
        {
            get
            {
                return this.mDataGridView;
            }
            set
            {
                this.mDataGridView = value;
            }
        }

        /// <summary>
        /// gets the mDataInfoArray.
        /// </summary>
        public Jalranix.RrxUtils.RrxArray DataInfoArray
        {
            get
            {
                return this.mDataInfoArray;
            }
        }

        /// <summary>
        /// gets the mDataInfoRemovedArray.
        /// </summary>
        public Jalranix.RrxUtils.RrxArray DataInfoRemovedArray
        {
            get
            {
                return this.mDataInfoRemovedArray;
            }
        }

        /// <summary>
        /// gets/sets the mnInfo value.
        /// </summary>
        public int Info
        {
            get
            {
                return this.mnInfo;
            }
            set
            {
                this.mnInfo = value;
            }
        }

        /// <summary>
        /// gets/sets the mImageList value.
        /// </summary>
        public System.Windows.Forms.ImageList ImageList
        {
            get
            {
                return this.mImageList;
            }
            set
            {
                this.mImageList = value;
            }
        }
    }
}
