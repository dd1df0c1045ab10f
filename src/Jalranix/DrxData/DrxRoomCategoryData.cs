/*
 * Holds one room category: its name, category, calculation factor in percent, assignment type,
 * comments and room group name. The dialog path runs createProperties, then setDataToDialog, then
 * getDataFromDialog, all keyed on context.Type: a comments list for room edit, an NFA group, or
 * the room assignment group. The two later steps find their group by the same localized names the
 * first step created, so createProperties must run first. getParameters and setParameters move the
 * values to and from a Revit element. New instances come from the standard manager, and a lazily
 * created static default is shared by all callers.
 */
namespace Jalranix.DrxData {
    using System;
    using Jalranix.DrxDataManagers;
    using Jalranix.DrxData.DrxProperties;
    using Jalranix.DrxEnums;
    using Jalranix.DrxUi;
    using Jalranix.DrxUtils;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    /// <summary>
    /// Represents a room category with its calculation factor and comments
    /// </summary>
    public class DrxRoomCategoryData : DrxStandardData {
        /// <summary>
        /// Name of the room category
        /// </summary>
        private string msName;

        /// <summary>
        /// Matches a category name
        /// </summary>
        private string mCategory;
        /// <summary>
        /// Calculation factor in percent, from 0 to 100
        /// </summary>
        private int mAccountability;

        /// <summary>
        /// Room assignment type
        /// </summary>
        private RoomAssignmentType mType;

        /// <summary>
        /// user comments
        /// </summary>
        private string mComments;

        /// <summary>
        /// Name of the room group
        /// </summary>
        private string msRoomGroupName;

        #region Constructor

        /// <summary>Constructor
        /// </summary>
        public DrxRoomCategoryData () {
            // If anything in the try throws before the flag is set, the finally block disposes the
            // partly built object.
            bool runtimeWrapperCreated = false;
            try {
                msName = string.Empty;
                mCategory = string.Empty;
                // Starts at the full factor of 100 percent, so a category whose factor is never
                // read counts rooms completely.
                mAccountability = 100;
                mComments = string.Empty;
                msRoomGroupName = string.Empty;
                // Without the base module's resource manager, name and category stay empty strings
                // rather than taking the localized placeholder.
                DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
                if ( rm == null ) {
                    runtimeWrapperCreated = true;
                    return;
                }
                // Name and category both get the same localized not-defined text.
                msName = rm.getString("DEFAULT_ASSIGNMENTS_NOT_DEFINED");
                mCategory = rm.getString("DEFAULT_ASSIGNMENTS_NOT_DEFINED");
                runtimeWrapperCreated = true;
            }
            finally {
                if ( runtimeWrapperCreated == false ) {
                    this.Dispose(true);
                }
            }
        }
        #endregion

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
        /// <summary>
        /// Only context -1 compares at all, by delegating to the name comparison; every other
        /// context returns -10 whatever obj is.
        /// </summary>
        public override int CompareTo(object obj, int context) {
            if ( context == -1 ) {
                return this.CompareTo(obj);
            }
            else {
                return -10;
            }
        }

        /// <summary>Implementation of IDrxStandardData.CompareTo.
        /// </summary>
        /// <param name="obj">object to compare</param>
        public override int CompareTo(object obj) {
            // An object that is not a DrxRoomCategoryData, including null, gives -1, so this
            // instance sorts before it.
            DrxRoomCategoryData ruleData = obj as DrxRoomCategoryData;
            if ( ruleData != null ) {
                // Categories are ordered by name alone; the other fields play no part.
                return (int)DrxUtilDb.compare(msName, ruleData.msName);
            }
            return -1;
        }

        /// <summary>Implementaion of IDrxStandardData.getDataId
        /// </summary>
        public override object getDataId(int context) {
            // A null name returns the boxed integer -10 instead of a string, so callers of the id
            // must handle both types.
            if ( this.msName == (string) null ) {
                return -10;
            }
            return msName;
        }

        /// <summary>Implementation of IDrxStandardData.createNew
        /// creates new instance with same settings and open it as new one
        /// </summary>
        public override object createNew() {
            // Returns a fresh instance from createInstance, which can be null; none of this
            // instance's fields are carried over in this method.
            return DrxRoomCategoryData.createInstance();
        }

        /// <summary>
        /// copy from given object to this one
        /// </summary>
        /// <param name="obj"> object to copy from</param>
        /// <param name="context">copy context</param>
        public override void copyFrom(object obj, int context) {
            DrxRoomCategoryData dataObj = obj as DrxRoomCategoryData;
            // The base copy runs even when obj is of another type; the fields below are copied
            // only from a DrxRoomCategoryData.
            base.copyFrom(obj, context);
            if ( dataObj != null ) {
                msName = dataObj.msName;
                mCategory = dataObj.mCategory;
                mAccountability = dataObj.mAccountability;
                // The room assignment type is copied as well.
                mType = dataObj.mType;
                msRoomGroupName = dataObj.msRoomGroupName;
                mComments = dataObj.mComments;
            }
        }

        /// <summary>Implementation of IDrxStandardData.createProperties
        /// </summary>
        /// <returns>operation result</returns>
        public override ResultStatus createProperties(DrxPropertiesContext context){
            DrxUtils.DrxArray roomtypes = new Jalranix.DrxUtils.DrxArray();

            if (null == context)
                return ResultStatus.kInvalidInput;
            DrxPropertyArrayArray properties = context.Properties;
            if (null == properties)
                return ResultStatus.kInvalidInput;

            // The dialog type picks one of three property layouts; any type other than room edit
            // or NFA gets the room assignment group.
            ParametersType qParametersType = (ParametersType)context.Type;
            if (ParametersType.kDlgRoomEdit == qParametersType) //comments only edit, in room edit dialog
            {
                // If the context is not a room edit context, no existing comments are passed on
                // and the list starts without them.
                DrxPropertiesContextRoomEdit o = context as DrxPropertiesContextRoomEdit;
                DrxUtils.DrxArray sExistingComments = null;
                if (o != null)
                    sExistingComments = o.Comments;
                DrxPropertyArray pa = null;
                DrxPropertyArrayArray mainPropertyArray = context.Properties;
                if (null == mainPropertyArray)
                    return ResultStatus.kInvalidInput;
                mainPropertyArray.size();
                // Looks up an existing comments group by its localized name rather than creating
                // one; if that group is absent, nothing is added.
                mainPropertyArray.getPropertyArray(ref pa, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCatComments));
                if(null != pa)
                {
                    // The new string list is appended after the group's current entries; for
                    // example, with 3 entries it goes at index 3.
                    int istrrowcnt = pa.size();
                    DrxPropertyStringList pPropertyStringList = DrxPropertyStringList.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditPropComments), pa,
                                                                                                     istrrowcnt, sExistingComments as DrxUtils.DrxArray, false) as DrxPropertyStringList;
                    if (pPropertyStringList != null)
                    {
                        pPropertyStringList.AddNewStringEntry = true;
                    }
                }
            }
            else if(ParametersType.kDlgNFA == qParametersType)
            {
                DrxPropertyArray pPropertyArray = null;
                // The resource manager is fetched only to check that it exists; without it the NFA
                // group is not built.
                DrxResourceManager qResourceMgr = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
                if (null == qResourceMgr)
                    return ResultStatus.kInvalidInput;
                int nNumProperties = properties.size();
                // The NFA group is placed after all groups already present, at index
                // properties.size().
                properties.createPropertyArray(ref pPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAPropertyGroup), nNumProperties);
                if (null == pPropertyArray)
                    return ResultStatus.kFail;
                DrxPropertyString.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAComment), pPropertyArray, pPropertyArray.size(), true);
            }
            else
            {
                DrxPropertyArray pPropertyArray = null;
                // The room assignment group goes to index 0, and its three properties take fixed
                // positions 0, 1 and 2: room type, calculation factor, comments.
                properties.createPropertyArray(ref pPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentGroup), 0);
                if (null == pPropertyArray)
                    return ResultStatus.kFail;
                DrxPropertyString.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentRoomType), pPropertyArray, 0, false);
                DrxPropertyBase prop = DrxPropertyInteger.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentCalculationFactor), pPropertyArray, 1, false);
                if(null != prop)
                {
                    // Both ends are closed and the unit is percent, so 0 and 100 are both valid
                    // factors.
                    DrxDataValidationIntRange range = new DrxDataValidationIntRange(0, 100, Jalranix.DrxEnums.ValidationRangeType.kLeftClosedRightClosed, true, Jalranix.DrxEnums.Units.kPercent);
                    DrxErrorProvider errorProvider = new DrxErrorProvider();
                    if (null != range && null != errorProvider)
                    {
                        // Range and error provider are linked to each other before the range is
                        // attached to the factor property.
                        range.ErrorProvider = errorProvider;
                        errorProvider.Validator = range;
                        prop.ValidationArray.add(range, prop);
                    }
                }
                DrxPropertyString.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentComments), pPropertyArray, 2, false);
            }
            // Custom data entries add their own properties after the chosen layout, in array
            // order; entries that are not DrxCustomData are skipped.
            for(int i=0; i < this.CustomDataArray.size(); i++)
            {
                DrxCustomData customData = this.CustomDataArray.getAt(i) as DrxCustomData;
                if(null != customData)
                {
                    customData.createProperties(context);
                }
            }
            return ResultStatus.kOk;
        }
        
        public override ResultStatus setDataToDialog(DrxPropertiesContext context){
            DrxPropertyParameters parameters = new DrxPropertyParameters();
            if ( null == context )
                return ResultStatus.kInvalidInput;
            DrxPropertyArrayArray properties = context.Properties;
            // The add flag is passed unchanged into every value written below.
            bool bAdd = context.Add;
            if ( null == properties )
                return ResultStatus.kInvalidInput;
            ParametersType qType = (ParametersType)context.Type;
            if(ParametersType.kDlgRoomEdit == qType)
            {
                DrxPropertyArray pPropertyArray = null;
                properties.getPropertyArray(ref pPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCatComments));
                if(null != pPropertyArray)
                {
                    // The property gets the whole comments string through the Comments property.
                    parameters.setStringValue(this.Comments, bAdd, false, false);
                    DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditPropComments), pPropertyArray, parameters);
                }
            }
            else if(ParametersType.kDlgNFA == qType)
            {
                DrxPropertyArray pPropertyArray = null;
                properties.getPropertyArray(ref pPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAPropertyGroup));
            }
            else
            {
                // The dictionary item wrapper sets ExtraData to itself before calling here;
                // without it the room assignment branch fails with kInvalidInput.
                if (null == context.ExtraData)
                    return ResultStatus.kInvalidInput;
                // ExtraData that is not a DrxIData is passed on as null.
                properties.beginSetingData(context.ExtraData as DrxIData, bAdd);
                DrxPropertyArray pPropertyArray = null;
                properties.getPropertyArray(ref pPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentGroup));
                if (null != pPropertyArray)
                {
                    parameters.setStringValue(this.mCategory, bAdd, false, false);
                    DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentRoomType), pPropertyArray, parameters);
                    // The same parameters object is reused, and each set call replaces its value
                    // before the next setPropertyValue.
                    parameters.setIntValue((int)this.mAccountability, bAdd, false, false, null);
                    DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentCalculationFactor), pPropertyArray, parameters);
                    parameters.setStringValue(this.mComments, bAdd, false, false);
                    DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentComments), pPropertyArray, parameters);
                }
            }
            // Custom data entries fill their properties after the built-in ones, whichever layout
            // was used.
            for(int i=0; i < this.CustomDataArray.size(); i++)
            {
                DrxCustomData customData = this.CustomDataArray.getAt(i) as DrxCustomData;
                if(null != customData)
                {
                    customData.setDataToDialog(context);
                }
            }
            return ResultStatus.kOk;
        }

        public override ResultStatus getDataFromDialog(DrxPropertiesContext context){
            DrxPropertyArray pPropertyArray = null;
            string sPropertyValue = null;
            if (null == context)
                return ResultStatus.kInvalidInput;
            DrxPropertyArrayArray properties = context.Properties;
            if (null == properties)
                return ResultStatus.kInvalidInput;
            
            ParametersType qType = (ParametersType)context.Type;
            if(ParametersType.kDlgRoomEdit == qType)
            {
                properties.getPropertyArray(ref pPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCatComments));
                if(null != pPropertyArray)
                {
                    // Comments change only on kOk; any other result keeps the stored comments.
                    if (DrxPropertyStringList.getPropertyValue(ref sPropertyValue, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditPropComments), pPropertyArray) == ResultStatus.kOk)
                    {
                        this.mComments = sPropertyValue;
                    }
                }
            }
            else if(ParametersType.kDlgNFA == qType)
            {
                properties.getPropertyArray(ref pPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAPropertyGroup));
                if(null != pPropertyArray)
                {
                    if (DrxPropertyString.getPropertyValue(ref sPropertyValue, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAComment), pPropertyArray) == ResultStatus.kOk)
                    {
                        this.mComments = sPropertyValue;
                    }
                    // A successfully read NFA name replaces msName, which is also this object's
                    // data id and its sort key in CompareTo.
                    if (DrxPropertyString.getPropertyValue(ref sPropertyValue, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAName), pPropertyArray) == ResultStatus.kOk)
                    {
                        this.msName = sPropertyValue;
                    }
                }
            }
            else
            {
                int c = 0;
                if (null == context.ExtraData)
                    return ResultStatus.kInvalidInput;
                // Must come before the property reads below; ExtraData that is not a DrxIData is
                // passed on as null.
                properties.beginGettingData(context.ExtraData as DrxIData);
                properties.getPropertyArray(ref pPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentGroup));
                if(null != pPropertyArray)
                {
                    ResultStatus qResultStatus = DrxPropertyString.getPropertyValue(ref sPropertyValue, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentRoomType), pPropertyArray);
                    // An unchanged value leaves the field as it is; any failure stops reading, so
                    // the fields read before it stay updated and the ones after it are not.
                    if(ResultStatus.kOk == qResultStatus)
                    {
                        this.mCategory = sPropertyValue;
                    }
                    else if (ResultStatus.kNotModified != qResultStatus)
                    {
                        return qResultStatus;
                    }
                    // The factor is stored as read, with no clamping here; keeping it within 0 to
                    // 100 is left to the range validation attached in createProperties.
                    qResultStatus = DrxPropertyInteger.getPropertyValue(ref c, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentCalculationFactor), pPropertyArray, true);
                    if (ResultStatus.kOk == qResultStatus)
                    {
                        this.mAccountability = c;
                    }
                    else if (ResultStatus.kNotModified != qResultStatus)
                    {
                        return qResultStatus;
                    }
                    qResultStatus = DrxPropertyString.getPropertyValue(ref sPropertyValue, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentComments), pPropertyArray);
                    if (ResultStatus.kOk == qResultStatus)
                    {
                        this.mComments = sPropertyValue;
                    }
                    else if (ResultStatus.kNotModified != qResultStatus)
                    {
                        return qResultStatus;
                    }
                }
            }
            // Custom data reads run only when no built-in read returned early, so a failed read
            // above also skips them.
            for(int i=0; i < this.CustomDataArray.size(); i++)
            {
                DrxCustomData customData = this.CustomDataArray.getAt(i) as DrxCustomData;
                if(null != customData)
                {
                    customData.getDataFromDialog(context);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reads the category from the element it is kept on: a room holds its name and its
        /// category (the current parameters under kXML, the previous version's otherwise) and
        /// the name of its room group; a type of the room assignment type family holds the
        /// category under its type name, with its room type, calculation factor (1.0 is 100
        /// percent) and comments. A value missing on the element stays as it was.
        /// </summary>
        public override ResultStatus getParameters(DrxPersistencyContext context){
            // A null context and an element-less context both give kNullReference.
            Autodesk.Revit.DB.Element elem = context != null ? context.Element : null;
            if ( elem == null )
                return ResultStatus.kNullReference;
            DrxParameters.DrxParametersManager parameters = DrxParameters.DrxParametersManager.instance();
            if ( elem is Autodesk.Revit.DB.Architecture.Room ) {
                parameters.getParameterRoomName(elem, ref msName);
                parameters.getParameter(elem, context.Type == PersistencyType.kXML ? Parameters.kParACIRoomCategory : Parameters.kParACLRoomCategory, ref mCategory);
                parameters.getParameter(elem, Parameters.kParACIRoomGroupName, ref msRoomGroupName);
                return ResultStatus.kOk;
            }
            // Any element that is not a room supplies its name from the element name itself.
            msName = elem.Name;
            double factor = 0.0;
            parameters.getParameter(elem, DrxRoomCategoryDictionaryItemData.getRoomAssignmentParameterName(RoomAssignmentType.kRoomType), ref mCategory);
            if ( parameters.getParameter(elem, DrxRoomCategoryDictionaryItemData.getRoomAssignmentParameterName(RoomAssignmentType.kCalculationFactor), ref factor) == ResultStatus.kOk )
                mAccountability = (int)Math.Round(factor * 100.0);
            parameters.getParameter(elem, DrxRoomCategoryDictionaryItemData.getRoomAssignmentParameterName(RoomAssignmentType.kComments), ref mComments);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes the category back where getParameters reads it: a room takes the name and
        /// the category; a room assignment type takes the room type, calculation factor and
        /// comments (its name is the type's, renamed through the dictionary).
        /// </summary>
        public override ResultStatus setParameters(DrxPersistencyContext context){
            Autodesk.Revit.DB.Element elem = context != null ? context.Element : null;
            if ( elem == null )
                return ResultStatus.kNullReference;
            DrxParameters.DrxParametersManager parameters = DrxParameters.DrxParametersManager.instance();
            if ( elem is Autodesk.Revit.DB.Architecture.Room ) {
                // The conditional call skips rooms without a ROOM_NAME parameter, and the outcome
                // of Set is not checked; the method returns only the category write's status.
                elem.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ROOM_NAME)?.Set(msName);
                return parameters.setParameter(elem, Parameters.kParACIRoomCategory, mCategory);
            }
            // Each write runs only if the previous one returned kOk, so the first failure stops
            // the chain and is returned.
            ResultStatus status = parameters.setParameter(elem, DrxRoomCategoryDictionaryItemData.getRoomAssignmentParameterName(RoomAssignmentType.kRoomType), mCategory);
            if ( status == ResultStatus.kOk )
                status = parameters.setParameter(elem, DrxRoomCategoryDictionaryItemData.getRoomAssignmentParameterName(RoomAssignmentType.kCalculationFactor), mAccountability / 100.0);
            if ( status == ResultStatus.kOk )
                status = parameters.setParameter(elem, DrxRoomCategoryDictionaryItemData.getRoomAssignmentParameterName(RoomAssignmentType.kComments), mComments);
            return status;
        }

        /// <summary>
        /// Property changes need no reaction here, and every change reports success.
        /// </summary>
        public override ResultStatus onPropertyModified(DrxPropertyBase propertyModified){
            return ResultStatus.kOk;
        }

        /// <summary>
        /// One static default is shared by every caller in the process.
        /// </summary>
        static private DrxRoomCategoryData mDefaultRoomCategoryData = null;
        /// <summary>Creates a new instance through the standard manager
        /// </summary>
        /// <returns>new instance, or null on failure</returns>
        public static DrxRoomCategoryData createInstance() {
            // The instance is created through the standard manager of the area calculation
            // internationalization singleton; without that manager, null is returned.
            DrxIStandardManager mngr = DrxAreaCalculationInternationalizationManager.instance().StandardManager;
            if (null == mngr) {
                DrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "DrxRoomCategoryData"));
                return null;
            }

            DrxStandardData sd = null;
            // createData fills sd by reference; if it yields nothing or another type, the cast
            // below gives null and the method returns null.
            mngr.createData(ref sd, (int)DrxAreaCalculationInternationalizationManager.DataIndexes.kRoomCategoryData);
            DrxRoomCategoryData rcd = sd as DrxRoomCategoryData;
            if (null == rcd) {
                DrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "DrxRoomCategoryData"));
                return null;
            }
            return rcd;
        }

        /// <summary>Returns the default instance of the class, creating it on first use
        /// </summary>
        /// <returns>default instance of the class</returns>
        public static DrxRoomCategoryData getDefaultData(){
            // If createInstance returns null, the default stays null and creation is tried again
            // on the next call.
            if(null == mDefaultRoomCategoryData)
            {
                mDefaultRoomCategoryData = DrxRoomCategoryData.createInstance();
            }
            return mDefaultRoomCategoryData;
        }

        public static void setDefaultData(DrxRoomCategoryData data){
            // Replaces the shared default for all callers; passing null makes the next
            // getDefaultData create a new one.
            mDefaultRoomCategoryData = data;
        }

        /// <summary>Provides the category name
        /// </summary>
        /// <returns>Name</returns>
        public string Category {
            get {
                return this.mCategory;
            }
            set {
                this.mCategory = value;
            }
        }

        /// <summary>Provides the calculation factor in percent,
        ///  from 0 - 100
        /// </summary>
        /// <returns>calculation factor</returns>
        public int Accountability {
            get {
                return this.mAccountability;
            }
            set {
                // The setter accepts any integer; the 0 to 100 limit is applied only by the dialog
                // validation.
                this.mAccountability = value;
            }
        }

        /// <summary>
        /// Provides user comments
        /// </summary>
        /// <returns>comments</returns>
        public string Comments {
            get {
                return this.mComments;
            }
            set {
                this.mComments = value;
            }
        }

        /// <summary>
        /// Provides the style name
        /// </summary>
        /// <returns>the style name</returns>
        public string Name {
            get {
                return msName;
            }
            set {
                // Changing the name also changes the data id and the CompareTo ordering.
                msName = value;
            }
        }

        /// <summary>
        /// Provides the room group name
        /// </summary>
        /// <returns>The room group name</returns>
        public string RoomGroupName {
            get {
                return msRoomGroupName;
            }
            set {
                msRoomGroupName = value;
            }
        }

        /// <summary>
        /// Gets or sets the room assignment type
        /// </summary>
        /// <returns>the room assignment type</returns>
        public RoomAssignmentType Type {
            get {
                return mType;
            }
            set {
                // The dictionary item wrapper uses this value to choose which localized parameter
                // name it reports.
                mType = value;
            }
        }
    };
}
