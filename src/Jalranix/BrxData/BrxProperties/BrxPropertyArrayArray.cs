namespace Jalranix.BrxData.BrxProperties
{
    /// <summary>
    /// The property groups of a property grid, with the grid rows' data (one BrxPropertyDataInfo
    /// per row).
    /// </summary>
    public class BrxPropertyArrayArray : Jalranix.BrxUtils.BrxArrayContext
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
        protected Jalranix.BrxEnums.EditMode mEditMode;
        /// <summary>
        /// One BrxPropertyDataInfo per grid row, holding the data ID, tree level and data object.
        /// Row indexes used by mnCurrentRow and removeValueAt index into this array.
        /// </summary>
        protected readonly Jalranix.BrxUtils.BrxArray mDataInfoArray;
        /// <summary>
        /// Holds IDs of rows removed through removeValueAt. getDataFromDialog uses it to drop
        /// removed data from the caller's array.
        /// </summary>
        protected readonly Jalranix.BrxUtils.BrxArray mDataIdRemovedArray;
        /// <summary>
        /// Holds the BrxPropertyDataInfo entries of removed rows, added in step with
        /// mDataIdRemovedArray.
        /// </summary>
        protected readonly Jalranix.BrxUtils.BrxArray mDataInfoRemovedArray;
        /// <summary>
        /// Index into mDataInfoArray of the row the property arrays currently read and write. It is
        /// not range checked, so getDataIdAt returns null for an index that is out of range.
        /// </summary>
        protected int mnCurrentRow;
        /// <summary>
        /// Factory used by getDataFromDialog to create a data object for a row whose stored data is
        /// not an BrxIDataProperties. While it is null, getDataFromDialog stops after the first
        /// loop.
        /// </summary>
        protected BrxIDataProperties mWorkWithData;
        protected BrxIDataPropertiesEditor mDataPropertyEditor;
        protected System.Windows.Forms.DataGridView mDataGridView;
        protected int mnInfo;
        protected System.Windows.Forms.ImageList mImageList;
        protected int mnPropertyGroupSize;

        /// <summary>
        /// Groups sort by name (context -1) and by their Index (context 0); the row info stays in
        /// grid row order.
        /// </summary>
        public BrxPropertyArrayArray() : base(true, -1, true, 0)
        {
            mEditMode = Jalranix.BrxEnums.EditMode.kListSingleEdit;
            mDataInfoArray = new Jalranix.BrxUtils.BrxArray(false, false, -1);
            mDataIdRemovedArray = new Jalranix.BrxUtils.BrxArray(false, false, -1);
            mDataInfoRemovedArray = new Jalranix.BrxUtils.BrxArray(false, false, -1);
        }

        private void disposeManaged()
        {
        }

        /// <summary>
        /// Adds a child BrxPropertyArray to this BrxPropertyArrayArray.
        /// </summary>
        /// <param name="key">child BrxPropertyArray to add</param>
        /// <returns>Jalranix.BrxEnums.ResultStatus.kOk</returns>
        public override Jalranix.BrxEnums.ResultStatus @add(System.IComparable key)
        {
            Jalranix.BrxEnums.ResultStatus ResultStatus;
            Jalranix.BrxData.BrxProperties.BrxPropertyArray BrxPropertyArray;
            BrxPropertyArray = (key as Jalranix.BrxData.BrxProperties.BrxPropertyArray);
            if ((BrxPropertyArray == null)) 
            {
                return Jalranix.BrxEnums.ResultStatus.kNullReference;
            }

            ResultStatus = base.add(key);
            if ((ResultStatus != Jalranix.BrxEnums.ResultStatus.kOk)) 
            {
                return ResultStatus;
            }

            BrxPropertyArray.Parent = this;
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Initializes internal data arrays for the current data.
        /// </summary>
        /// <remarks>Should be called when property grid contains data without dataId.</remarks>
        /// <param name="data">BrxIData from an external application representing the current data.</param>
        /// <param name="bAdd">Boolean indicating whether to add new entry to the internal arrays and whether to assign dataId to the input data.
        /// If value=true, data is added to the internal arrays and dataId is assigned to the input data (create internal dataId)
        /// If value=false, the internal data arrays are not changed but dataId is read from the data and assigned to the data class status is kInitByArrayData
        ///</param>
        /// <param name="treeLevel">integer indicating tree level of data (applicable to tree style property grids) to be used when generating dataId.</param>
        /// <remarks>Should be called before sending the arguments data with dataId to BrxPropertyArrayArray::beginGettingData().</remarks>
        /// <returns>Jalranix.BrxEnums.ResultStatus</returns>
        public Jalranix.BrxEnums.ResultStatus beginSetingData(Jalranix.BrxData.BrxIData data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bAdd, int treeLevel)
        {
            Jalranix.BrxEnums.ResultStatus ResultStatus = Jalranix.BrxEnums.ResultStatus.kOk;
            if ((data == null)) 
            {
                return Jalranix.BrxEnums.ResultStatus.kNullReference;
            }

            // The data must already carry an ID; without one, nothing is added or updated.
            System.IComparable iComparable = (data.getDataId(-1) as System.IComparable);
            if ((iComparable == null)) 
            {
                System.GC.KeepAlive(this);
                return Jalranix.BrxEnums.ResultStatus.kNullReference;
            }

            // With bAdd, a new row entry is appended. Without it, the entry at mnCurrentRow gets
            // its ID replaced, so the current row must be set before the call.
            if (bAdd) 
            {
                Jalranix.BrxData.BrxProperties.BrxPropertyDataInfo BrxPropertyDataInfo = new Jalranix.BrxData.BrxProperties.BrxPropertyDataInfo();
                if ((BrxPropertyDataInfo == null)) 
                {
                    return Jalranix.BrxEnums.ResultStatus.kNullReference;
                }

                BrxPropertyDataInfo.DataId = iComparable;
                BrxPropertyDataInfo.TreeLevel = treeLevel;
                BrxPropertyDataInfo.Data = data;
                ResultStatus = this.mDataInfoArray.@add(BrxPropertyDataInfo);
            }
            else 
            {
                Jalranix.BrxData.BrxProperties.BrxPropertyDataInfo BrxPropertyDataInfo = (this.mDataInfoArray.getAt(this.mnCurrentRow) as Jalranix.BrxData.BrxProperties.BrxPropertyDataInfo);
                if ((BrxPropertyDataInfo == null)) 
                {
                    System.GC.KeepAlive(this);
                    return Jalranix.BrxEnums.ResultStatus.kNullReference;
                }

                BrxPropertyDataInfo.DataId = iComparable;
            }

            System.GC.KeepAlive(this);
            return ResultStatus;
        }

        /// <summary>
        /// Initializes internal data arrays for the current data.
        /// </summary>
        /// <remarks>Should be called when property grid contains data without dataId.</remarks>
        /// <param name="data">BrxIData from an external application representing the current data.</param>
        /// <param name="bAdd">Boolean indicating whether to add new entry to the internal arrays and whether to assign dataId to the input data.
        /// If value=true, data is added to the internal arrays and dataId is assigned to the input data (create internal dataId)
        /// If value=false, the internal data arrays are not changed but dataId is read from the data and assigned to the data class status is kInitByArrayData
        ///</param>
        /// <remarks>Should be called before sending the arguments data with dataId to BrxPropertyArrayArray::beginGettingData().</remarks>
        /// <returns>Jalranix.BrxEnums.ResultStatus</returns>
        public Jalranix.BrxEnums.ResultStatus beginSetingData(Jalranix.BrxData.BrxIData data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool bAdd)
        {
            // Tree level 0 is used.
            return this.beginSetingData(data, bAdd, 0);
        }

        /// <summary>
        /// Searches for a data in the internal arrays and sets mnCurrentRow to the row which contains the data.
        /// </summary>
        /// <param name="data">BrxIData to get data to apply user modifications from.</param>
        /// <returns>Jalranix.BrxEnums.ResultStatus</returns>
        public Jalranix.BrxEnums.ResultStatus beginGettingData(Jalranix.BrxData.BrxIData data)
        {
            int nIndex;
            Jalranix.BrxEnums.EditMode EditMode = this.mEditMode;
            // Edit modes not listed here leave the current row unchanged and still return kOk.
            switch (EditMode) {
                case Jalranix.BrxEnums.EditMode.kGridMultiEdit:
                    // A null data object or an unknown ID is reported here and the current row is
                    // left unchanged.
                    nIndex = -1;

                    if ((data == null)) 
                    {
                        return Jalranix.BrxEnums.ResultStatus.kNullReference;
                    }

                    if (!this.mDataInfoArray.find(data.getDataId(-1), ref nIndex)) 
                    {
                        System.GC.KeepAlive(this);
                        return Jalranix.BrxEnums.ResultStatus.kNotFound;
                    }

                    this.mDataInfoArray.getAt(nIndex);
                    this.setCurrentRowByIndex(nIndex);
                    break;
                case Jalranix.BrxEnums.EditMode.kListMultiEdit:
                case Jalranix.BrxEnums.EditMode.kListSingleEdit:
                    // These modes do not look the data up; the first row is always used.
                    this.setCurrentRowByIndex(0);
                    break;
            }

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Removes the 'nIndex'-th element from the data arrays. 
        /// Also removes the mnCurrentRow'th row from the propertyValueArray of all BrxDbPopertyArray objects. 
        /// </summary>
        /// <param name="index">index of the element to remove.</param>
        /// <returns>Jalranix.BrxEnums.ResultStatus</returns>
        public Jalranix.BrxEnums.ResultStatus removeValueAt(int index)
        {
            int nIndex;
            int nSize;
            Jalranix.BrxData.BrxProperties.BrxPropertyArray BrxPropertyArray;
            int size = this.size();
            // The row is removed from every child's value array first, so all columns stay aligned
            // with mDataInfoArray.
            for (nIndex = 0, nSize = size; (nIndex < nSize); nIndex = (nIndex + 1)) 
            {
                BrxPropertyArray = (this.getAt(nIndex) as Jalranix.BrxData.BrxProperties.BrxPropertyArray);
                if ((BrxPropertyArray != null)) 
                {
                    BrxPropertyArray.removeValueAt(index);
                }
            }

            // The ID and info are recorded before removeAt, because getDataIdAt and getAt read the
            // entry that is about to go. Swapping this order would record the next row instead.
            this.mDataIdRemovedArray.@add((System.IComparable)this.getDataIdAt(index));
            this.mDataInfoRemovedArray.@add(this.mDataInfoArray.getAt(index));
            Jalranix.BrxEnums.ResultStatus result = this.mDataInfoArray.removeAt(index);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// For each property array, set current row to a row containing input data, then call the overridden BrxPropertyArray::getDataFromDialog().
        /// </summary>
        /// <param name="dataArray">Array of all modified data.</param>
        /// <returns>Jalranix.BrxEnums.ResultStatus</returns>
        public Jalranix.BrxEnums.ResultStatus getDataFromDialog(Jalranix.BrxUtils.BrxArray dataArray)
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
            Jalranix.BrxEnums.ResultStatus ResultStatus = Jalranix.BrxEnums.ResultStatus.kOk;
            Jalranix.BrxData.BrxProperties.BrxIDataProperties BrxIDataProperties;
            Jalranix.BrxData.BrxProperties.BrxPropertyDataInfo BrxPropertyDataInfo;
            using (Jalranix.BrxUtils.BrxArray idArray = new Jalranix.BrxUtils.BrxArray())
            using (BrxPropertiesContext context = new BrxPropertiesContext(this))
            {
                Jalranix.BrxUi.BrxIPropertyGrid BrxIPropertyGrid = (this.mDataGridView as Jalranix.BrxUi.BrxIPropertyGrid);
                if ((BrxIPropertyGrid != null)) 
                {
                    bNotificationsStatus = BrxIPropertyGrid.getEventNotificationsStatus();
                    BrxIPropertyGrid.suspendEventNotifications();
                }

                // The early return here skips restoring the notification status.
                if ((dataArray == null)) 
                {
                    System.GC.KeepAlive(this);
                    return Jalranix.BrxEnums.ResultStatus.kNullReference;
                }

                nChangedInfo = this.mnCurrentRow;
                // dataArray.size() is re-read each pass because entries can be removed inside the
                // loop.
                for (nIndex = 0; (nIndex < dataArray.size()); nIndex = (nIndex + 1)) 
                {
                    BrxIDataProperties = (dataArray.getAt(nIndex) as Jalranix.BrxData.BrxProperties.BrxIDataProperties);
                    if ((BrxIDataProperties == null)) 
                    {
                        continue;
                    }

                    dataId = BrxIDataProperties.getDataId(-1);
                    if ((dataId == null)) 
                    {
                        this.setCurrentRowByIndex(nChangedInfo);
                        if ((BrxIPropertyGrid != null)) 
                        {
                            BrxIPropertyGrid.setEventNotificationsStatus(bNotificationsStatus);
                        }

                        return Jalranix.BrxEnums.ResultStatus.kNullReference;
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
                        ResultStatus = BrxIDataProperties.getDataFromDialog(context);
                    }
                }

                if ((this.mWorkWithData == null)) 
                {
                    this.setCurrentRowByIndex(nChangedInfo);
                    if ((BrxIPropertyGrid != null)) 
                    {
                        BrxIPropertyGrid.setEventNotificationsStatus(bNotificationsStatus);
                    }

                    return Jalranix.BrxEnums.ResultStatus.kNullReference;
                }

                for (nIndex = 0, nSize = this.mDataInfoArray.size(); (nIndex < nSize); nIndex = (nIndex + 1)) 
                {
                    BrxPropertyDataInfo = (this.mDataInfoArray.getAt(nIndex) as Jalranix.BrxData.BrxProperties.BrxPropertyDataInfo);
                    // Only rows on the first tree level that were not handled above are appended.
                    if (((BrxPropertyDataInfo != null) 
                                && (BrxPropertyDataInfo.IsOnFirstTreeLevel && !idArray.find(BrxPropertyDataInfo.DataId)))) 
                    {
                        this.setCurrentRowByIndex(nIndex);

                        BrxIDataProperties = (BrxPropertyDataInfo.Data as Jalranix.BrxData.BrxProperties.BrxIDataProperties);
                        if ((BrxIDataProperties == null)) 
                        {
                            // When the stored data is not an BrxIDataProperties, a fresh object
                            // from mWorkWithData is filled from it. Rows for which no object can
                            // be created are skipped.
                            BrxIDataProperties = (this.mWorkWithData.createNew(Jalranix.BrxEnums.NewDataType.kNewInstance) as Jalranix.BrxData.BrxProperties.BrxIDataProperties);
                            if ((BrxIDataProperties == null)) 
                            {
                                continue;
                            }

                            BrxIDataProperties.copyFrom(BrxPropertyDataInfo.Data, -3);
                        }

                        BrxIDataProperties.getDataFromDialog(context);
                        ResultStatus = dataArray.@add(BrxIDataProperties);
                    }
                }

                // Restores the row that was current on entry, because both loops move the current
                // row.
                this.setCurrentRowByIndex(nChangedInfo);
                if ((BrxIPropertyGrid != null)) 
                {
                    BrxIPropertyGrid.setEventNotificationsStatus(bNotificationsStatus);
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
        /// <param name="arr">BrxArray containing an object getting current data from; if null, current data is taken from mDataInfoArray.</param>
        /// <returns></returns>
        public object getCurrentData(Jalranix.BrxUtils.BrxArray arr)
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
                Jalranix.BrxData.BrxProperties.BrxPropertyDataInfo BrxPropertyDataInfo = (obj as Jalranix.BrxData.BrxProperties.BrxPropertyDataInfo);
                if ((BrxPropertyDataInfo == null)) 
                {
                    System.GC.KeepAlive(this);
                    return null;
                }

                obj = BrxPropertyDataInfo.Data;
            }

            if ((obj == null)) 
            {
                System.GC.KeepAlive(this);
                return null;
            }

            return obj;
        }

        /// <summary>
        /// Used internally by BrxDatabaseChildTable::init. 
        /// Finds an BrxPropertyArray in the BrxPropertyArrayArray. 
        /// If the found element is not an BrxPropertyArray or if no element found, it is created. 
        ///  </summary>
        /// <param name="properties">BrxPropertyArray object to find/create</param>
        /// <param name="isCollapsed">if true, the property array will be collapsed initially.</param>
        /// <param name="name">name of the name of the BrxPropertyArray object to find/create.</param>
        /// <param name="index">index assigned to a created BrxPropertyArray object.</param>
        /// <returns></returns>
        public Jalranix.BrxEnums.ResultStatus createPropertyArray(ref Jalranix.BrxData.BrxProperties.BrxPropertyArray properties, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
        bool isCollapsed, string name, int index)
        {
            // Returns the existing array with that name if there is one. Otherwise a new one is
            // created, named, indexed and added, and only then collapsed. If an element with that
            // name is not an BrxPropertyArray, a new array is still added under the same name.
            if ((name == null)) 
            {
                System.GC.KeepAlive(this);
                return Jalranix.BrxEnums.ResultStatus.kNullReference;
            }

            Jalranix.BrxData.BrxProperties.BrxPropertyArray expectedProperties;
            Jalranix.BrxData.BrxProperties.BrxPropertyArray obj = (this.get(name) as Jalranix.BrxData.BrxProperties.BrxPropertyArray);
            properties = obj;
            if ((obj == null)) 
            {
                expectedProperties = new Jalranix.BrxData.BrxProperties.BrxPropertyArray();

                properties = expectedProperties;
                if ((expectedProperties == null)) 
                {
                    return Jalranix.BrxEnums.ResultStatus.kNullReference;
                }

                properties.Name = name;
                properties.Index = index;
                this.@add(properties);

                properties.Collapsed = isCollapsed;
            }

            System.GC.KeepAlive(this);
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Used internally by BrxDatabaseChildTable::init. 
        /// Finds an BrxPropertyArray in the BrxPropertyArrayArray. 
        /// If the found element is not an BrxPropertyArray or if no element found, it is created. 
        ///  </summary>
        /// <param name="properties">BrxPropertyArray object to find/create.</param>
        /// <param name="name">name of the name of the BrxPropertyArray object to find/create.</param>
        /// <param name="index">index assigned to a created BrxPropertyArray object.</param>
        /// <returns></returns>
        public Jalranix.BrxEnums.ResultStatus createPropertyArray(ref Jalranix.BrxData.BrxProperties.BrxPropertyArray properties, string name, 
        int index)
        {
            // The created array starts expanded.
            return this.createPropertyArray(ref properties, false, name, index);
        }

        /// <summary>
        /// Finds an BrxPropertyArray in the BrxPropertyArrayArray
        /// If the found element is not an BrxPropertyArray or no element found, returns error
        /// </summary>
        /// <param name="properties">BrxPropertyArray object to find.</param>
        /// <param name="name">name of the name of the BrxPropertyArray object to find.</param>
        /// <remarks>Used internally by BrxDatabaseChildTable::init.</remarks>
        /// <returns></returns>
        public Jalranix.BrxEnums.ResultStatus getPropertyArray(ref Jalranix.BrxData.BrxProperties.BrxPropertyArray properties, string name) {
            if ((name == null)) 
            {
                System.GC.KeepAlive(this);
                return Jalranix.BrxEnums.ResultStatus.kNullReference;
            }

            // properties is set to null when nothing is found, so callers can test either it or
            // the status.
            Jalranix.BrxData.BrxProperties.BrxPropertyArray obj = (this.get(name) as Jalranix.BrxData.BrxProperties.BrxPropertyArray);
            properties = obj;
            {
                return (((obj == null)) 
                            ? Jalranix.BrxEnums.ResultStatus.kNotFound : Jalranix.BrxEnums.ResultStatus.kOk);
            }
        }

        /// <summary>
        /// Gets the property array at index in the order of their Index (context 0).
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus getPropertyArray(ref Jalranix.BrxData.BrxProperties.BrxPropertyArray properties, int index)
        {
            properties = this.getAt(index, 0) as Jalranix.BrxData.BrxProperties.BrxPropertyArray;
            return properties == null ? Jalranix.BrxEnums.ResultStatus.kNotFound : Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// The data of the current row.
        /// </summary>
        public Jalranix.BrxData.BrxProperties.BrxIDataProperties CurrentData
        {
            get
            {
                return this.getCurrentData(null) as Jalranix.BrxData.BrxProperties.BrxIDataProperties;
            }
        }

        /// <summary>
        /// Adds to names the names of the properties of the group named groupName, or of every
        /// group when groupName is empty.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus getPropertyNames(string groupName, ref Jalranix.BrxUtils.BrxArray names)
        {
            if (groupName == null || names == null)
                return Jalranix.BrxEnums.ResultStatus.kNullReference;
            for (int i = 0, n = this.size(); i < n; i++)
            {
                Jalranix.BrxData.BrxProperties.BrxPropertyArray group = this.getAt(i) as Jalranix.BrxData.BrxProperties.BrxPropertyArray;
                if (group == null || (groupName.Length > 0 && groupName != group.Name))
                    continue;
                for (int j = 0, m = group.size(); j < m; j++)
                {
                    Jalranix.BrxData.BrxProperties.BrxPropertyBase property = group.getAt(j) as Jalranix.BrxData.BrxProperties.BrxPropertyBase;
                    if (property != null && property.Name != null)
                        names.@add(property.Name);
                }
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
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
        /// Returns the data ID at a specific index from a collection of BrxDbPropertyDataInfo objects.
        /// </summary>
        /// <param name="index">index of the row</param>
        /// <returns>the data ID at the specific index; if index is not valid, null is returned.</returns>
        public object getDataIdAt(int index)
        {
            Jalranix.BrxData.BrxProperties.BrxPropertyDataInfo BrxPropertyDataInfo = (this.mDataInfoArray.getAt(index) as Jalranix.BrxData.BrxProperties.BrxPropertyDataInfo);
            if ((BrxPropertyDataInfo == null)) 
            {
                System.GC.KeepAlive(this);
                return null;
            }

            object dataId = BrxPropertyDataInfo.DataId;
            System.GC.KeepAlive(this);
            return dataId;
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
        public Jalranix.BrxData.BrxProperties.BrxPropertyBase getPropertyByName(string propertyName, 
        string propertyGroupName)
        {
            Jalranix.BrxData.BrxProperties.BrxPropertyArray propertyArray = null;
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

            // An empty group name searches every group, first match wins.
            if (propertyGroupName.Length == 0)
            {
                for (int i = 0, n = this.size(); i < n; i++)
                {
                    propertyArray = this.getAt(i) as Jalranix.BrxData.BrxProperties.BrxPropertyArray;
                    Jalranix.BrxData.BrxProperties.BrxPropertyBase found = propertyArray?.get(propertyName) as Jalranix.BrxData.BrxProperties.BrxPropertyBase;
                    if (found != null)
                        return found;
                }
                return null;
            }

            // The status is ignored; a null propertyArray covers both a missing group and a wrong
            // type.
            this.getPropertyArray(ref propertyArray, propertyGroupName);
            if ((propertyArray == null)) 
            {
                return null;
            }

            Jalranix.BrxData.BrxProperties.BrxPropertyBase BrxPropertyBase = (propertyArray.get(propertyName) as Jalranix.BrxData.BrxProperties.BrxPropertyBase);
            if ((BrxPropertyBase == null)) 
            {
                System.GC.KeepAlive(this);
                return null;
            }

            return BrxPropertyBase;
        }

        /// <summary>
        /// If a row of the grid has been removed, the removed row is kept in the internal array of removed data.
        /// This function removes the data from the internal arrays of removed data.
        /// </summary>
        /// <param name="key">data ID to remove.</param>
        /// <returns>Jalranix.BrxEnums.ResultStatus</returns>
        public Jalranix.BrxEnums.ResultStatus undoRemove(object key)
        {
            // Both removed arrays are searched by the key, but only the result from the info array
            // is returned.
            this.mDataIdRemovedArray.@remove(key);
            Jalranix.BrxEnums.ResultStatus result = this.mDataInfoRemovedArray.@remove(key);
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
        /// Sets the number of property groups, taken once all fields have made their groups.
        /// </summary>
        public void setPropertyGroupSize(int size)
        {
            this.mnPropertyGroupSize = size;
        }

        /// <summary>
        /// gets/sets BrxDbPropertyArrayArray::mEditMode value.
        /// </summary>
        public Jalranix.BrxEnums.EditMode EditMode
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
        public Jalranix.BrxData.BrxProperties.BrxIDataProperties WorkWithData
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
        public Jalranix.BrxData.BrxProperties.BrxIDataPropertiesEditor DataPropertyEditor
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
        public Jalranix.BrxUtils.BrxArray DataInfoArray
        {
            get
            {
                return this.mDataInfoArray;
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
