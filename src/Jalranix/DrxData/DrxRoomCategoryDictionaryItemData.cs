namespace Jalranix.DrxData {
    using System;
    using Jalranix.DrxDataManagers;
    using Jalranix.DrxData.DrxProperties;
    using Jalranix.DrxUi;
    using Jalranix.DrxUtils;
    using Jalranix.DrxEnums;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    /// <summary>
    /// The data stored in the dictionary entries for room categories in a database object
    /// </summary>
    public class DrxRoomCategoryDictionaryItemData : DrxDictionaryItemData, DrxIDataProperties {
        /// <summary>
        /// a default data for this class
        /// </summary>
        public static DrxRoomCategoryDictionaryItemData mDefaultData = new DrxRoomCategoryDictionaryItemData();

        /// <summary>
        /// Filled lazily on first access of RoomCategoryData.
        /// </summary>
        private DrxRoomCategoryData mRoomCategoryData;
        /// <summary>
        /// use this bool instead of checking mRoomCategoryData to avoid calling null-test constantly
        /// </summary>
        private bool mbInitRoomCategoryData;

        /// <summary>
        /// Creates a dictionary item data object for a room category
        /// </summary>
        public DrxRoomCategoryDictionaryItemData() {
            bool runtimeWrapperCreated = false;
            try {
                mRoomCategoryData = null;
                mbInitRoomCategoryData = false;
                runtimeWrapperCreated = true;
            }
            finally {
                if ( runtimeWrapperCreated == false ) {
                    this.Dispose(true);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if ( disposing ) {
                try {
                    this.DisposeManagedResources();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(false);
            }
        }

        private void DisposeManagedResources() {
        }
        public override ResultStatus getParameters(DrxPersistencyContext context){
            DrxRoomCategoryData mdRoomCategoryData = this.RoomCategoryData;
            if ( mdRoomCategoryData == null )
                return ResultStatus.kInvalidInput;
            ResultStatus res = mdRoomCategoryData.getParameters(context);
            // update with newly retrieved name
            msName = mRoomCategoryData.Name;
            // Remembers the element the parameters were read from.
            base.Element = context.Element;
            return res;
        }

        public override ResultStatus setParameters(DrxPersistencyContext context){
            DrxRoomCategoryData mdRoomCategoryData = this.RoomCategoryData;
            if ( mdRoomCategoryData == null )
                return ResultStatus.kInvalidInput;
            return mdRoomCategoryData.setParameters(context);
        }

        public virtual ResultStatus createProperties(DrxPropertiesContext context){
            DrxRoomCategoryData mdRoomCategoryData = this.RoomCategoryData;
            if ( mdRoomCategoryData == null )
                return ResultStatus.kInvalidInput;
            return mdRoomCategoryData.createProperties(context);
        }

        public virtual ResultStatus setDataToDialog(DrxPropertiesContext context){
            // Unlike the other methods this checks the field directly, so it fails until
            // RoomCategoryData has been read once.
            if ( mRoomCategoryData == null )
                return ResultStatus.kInvalidInput;
            // The standard room category dialog expects the owner in ExtraData and returns
            // kInvalidParameter without it.
            context.ExtraData = this;
            return mRoomCategoryData.setDataToDialog(context);
        }

        public virtual ResultStatus getDataFromDialog(DrxPropertiesContext context){
            if ( mRoomCategoryData == null )
                return ResultStatus.kInvalidInput;
            context.ExtraData = this;
            return mRoomCategoryData.getDataFromDialog(context);
        }

        public virtual ResultStatus onPropertyModified(DrxPropertyBase propertyModified){
            DrxRoomCategoryData mdRoomCategoryData = this.RoomCategoryData;
            if ( mdRoomCategoryData == null )
                return ResultStatus.kInvalidInput;
            return mdRoomCategoryData.onPropertyModified(propertyModified);
        }

        /// <summary>
        /// Copies data from the given source instance to this instance.
        /// </summary>
        /// <param name="obj"> object to copy from</param>
        /// <param name="context">copy context</param>
        public override void copyFrom(object obj, int context) {
            DrxRoomCategoryDictionaryItemData source = obj as DrxRoomCategoryDictionaryItemData;
            base.copyFrom(obj, context);
            // Forces lazy creation so the copy has a target object.
            _ = RoomCategoryData;
            DrxRoomCategoryData mdRoomCategoryData = this.mRoomCategoryData;
            if ( mdRoomCategoryData == null || source == null )
                return;
            // Copies from the source field directly; if the source never created its data this
            // passes null and only the base part is copied.
            mdRoomCategoryData.copyFrom(source.mRoomCategoryData, context);
        }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <returns>new instance</returns>
        public override object createNew() {
            DrxRoomCategoryDictionaryItemData newdata = new DrxRoomCategoryDictionaryItemData();
            if(newdata == null)
            {
                return null;
            }
            return newdata;
        }
        /// <summary>
        /// Returns room category dictionary name
        /// </summary>
        /// <returns>room category dictionary name</returns>
        public override string dictionaryName() {
            // Dictionary key used to store room category entries; changing it separates the data
            // from entries already stored.
            return "JALRANIX_DICTIONARY_ROOM_ASSIGNEMENT_STYLE";
        }
      
        /// <summary>
        /// Renames the room category data.
        /// </summary>
        /// <param name="newName">the new name</param>
        public override void renameDictData(string newName) {
            // Renames only data that already exists; it does not create it.
            DrxRoomCategoryData mdRoomCategoryData = this.mRoomCategoryData;
            if (mdRoomCategoryData != null) {
                mdRoomCategoryData.Name = newName;
            }
        }

        /// <summary>Returns the localized parameter name for the given room assignment type.
        /// </summary>
        /// <param name="materialType">the room assignment type</param>
        /// <param name="culture">culture, for which to request resource string</param>
        /// <returns>parameter name, or null if not available</returns>
        public static string getRoomAssignmentParameterName(RoomAssignmentType materialType, Culture culture) {
            DrxResourceManager mResMngrProjectLan = DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project, DrxUtil.getCommonAssembly(), culture);
            
            if(mResMngrProjectLan == null)
                return null;

            // Only these three types have a parameter name; any other type gives null.
            if (materialType == RoomAssignmentType.kRoomType) {
                return mResMngrProjectLan.getString("ParamRoomAssignmentsRoomType");
        }
            if (materialType == RoomAssignmentType.kCalculationFactor) {
                return mResMngrProjectLan.getString("ParamRoomAssignmentsCalculationFactor");
            }
            if (materialType == RoomAssignmentType.kComments) {
                return mResMngrProjectLan.getString("ParamRoomAssignmentsComments");
            }

            return null;
        }

        public static string getRoomAssignmentParameterName(RoomAssignmentType materialType) {
            return getRoomAssignmentParameterName(materialType, DrxResourceManagerProvider.getProjectCulture());
        }
        
        /// <summary>
        /// Returns data read from dictionary entries.
        /// </summary>
        /// <returns>the instance of DrxRoomCategoryData class</returns>
        public DrxRoomCategoryData RoomCategoryData
        {
            get
            {
                if (!mbInitRoomCategoryData)
                {
                    // The flag is set before creation, so a failed creation is not retried and
                    // later reads return null.
                    mbInitRoomCategoryData = true;
                    mRoomCategoryData = DrxRoomCategoryData.createInstance();
                    if (mRoomCategoryData == null)
                        return null;
                }
                return mRoomCategoryData;
            }
            set
            {
                mRoomCategoryData = value;
            }
        }

        public string RoomAssignmentParameterName
        {
            get
            {
                // Forces lazy creation before the field is read.
                _ = RoomCategoryData;
                DrxRoomCategoryData roomCategoryData = mRoomCategoryData;
                if (roomCategoryData == null)
                    return null;

                return getRoomAssignmentParameterName(roomCategoryData.Type);
            }
        }
    };
}
