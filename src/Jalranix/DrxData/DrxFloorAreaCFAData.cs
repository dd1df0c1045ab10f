/*
 * Holds one CFA floor-area record: a level, a name, a comment, an area, the boundary elements, a
 * validated contour and the id of its schedule tag. It moves that record between the property
 * dialog and a schedule tag. createProperties builds the dialog rows, setDataToDialog fills them
 * and getDataFromDialog reads the editable ones back; getPropertyName supplies the row names that
 * tie the three together, and getPropertyReadOnly decides which rows are locked. setParameters
 * works in two schedule passes: the first counts items and collects existing tag ids, the second
 * creates, updates or deletes the tag and writes its parameters. After its own work, each of these
 * methods passes the same context to every DrxCustomData in CustomDataArray.
 */
using Jalranix.DrxDataManagers;
using Jalranix.DrxUtils;
using Jalranix.DrxGeometry;
using Jalranix.DrxEnums;
using Jalranix.DrxData.DrxProperties;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Units = Jalranix.DrxEnums.Units;

namespace Jalranix.DrxData
{
  
    [Guid("42CF844C-9DB0-481e-83BA-0B82310D7680")]
    public class DrxFloorAreaCFAData : DrxStandardData
    {
        /// <summary>
        /// Enum values double as row indexes. createProperties passes (int)kSign, kGFA and
        /// kComment, and the literals 1 and 2 for kLevel and kName, so reordering members changes
        /// row positions.
        /// </summary>
        public enum EProperty
        {
            kInvalid = -1,      // INVALID.
            kPropertyGroup,     // Property Group. Data Value is NULL.
            kLevel,             // String. Level name. OPTIONAL.
            kName,              // String. CFA name.
            kSign,              // String. CFA Sign
            kCFA,               // String. Gross Floor Area value. Role: read-only. Represents the sum of all GFAs instances grouped by this instance.
            kGFA,               // String. Gross Floor Area value.
            kSector,            // String. Sector.
            kEnclosure,         // String. Enclosure.
            kComment,           // String. Comment. OPTIONAL.
            kSize               // TERMINATOR.
        }

        /// <summary>
        /// The level is kept as an element id, and the Level property resolves it on each read.
        /// </summary>
        protected readonly DrxElementId mLevel = new DrxElementId();
        /// <summary>
        /// Boundary elements of the area. The field is readonly, so the Elements setter refills
        /// this instance rather than replacing it.
        /// </summary>
        protected readonly DrxElementIdArray mElements = new DrxElementIdArray();

        /// <summary>
        /// Shared by all callers and created on the first getDefaultData call;
        /// DrxFloorAreaCFADataArray's constructor reads it.
        /// </summary>
        private static DrxFloorAreaCFAData mDefaultCFAData = null;   // Floor Area CFA default data.

        private string msName;                  // CFA name.
        private string msComment;               // Comment.
        private double mdArea;                  // CFA value.
        /// <summary>
        /// Record id returned by getDataId; DrxFloorAreaCFADataArray sets it to the array size at
        /// the time the record is appended.
        /// </summary>
        private int mnID;

        protected DrxGeRing mValidatedContour;
        /// <summary>
        /// Id of the schedule tag this record writes to. It is set when the export pass creates a
        /// tag and reset when that tag is deleted.
        /// </summary>
        protected readonly DrxElementId mScheduleElementId = new DrxElementId();



        #region METHODS.

        #region IData.

        // Set method parameters.
        public override ResultStatus setParameters(DrxPersistencyContext context)
        {
            // Stays kOk unless the export pass overwrites it, so the counting pass returns this
            // value when the record holds no tag.
            ResultStatus resultStatus = ResultStatus.kOk;

            // Get the Resource Managers.
            DrxResourceManager internationalizationManager = DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project);
            DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
            if (internationalizationManager is null) return ResultStatus.kFail;
            if (resourceManager is null) return ResultStatus.kFail;

            if (context is null) return ResultStatus.kFail;
            // Only kSchedule contexts go further; every other persistency type, element parameters
            // included, returns kOk with nothing written.
            if (context.Type == PersistencyType.kElementParameters || context.Type != PersistencyType.kSchedule)
            {
                return ResultStatus.kOk;
            }

            // Schedule export needs the surface context's area calculation type, export mode and
            // element list, so a plain context fails.
            if (!(context is DrxSurfacePersistencyContext pDrxSurfaceContext))
            {
                return ResultStatus.kFail;
            }

            if (pDrxSurfaceContext.AreaCalculationType is null)
            {
                return ResultStatus.kFail;
            }
            
            // Counting pass: every record bumps the item number, but only a record that already
            // holds a tag adds its id to ElementIdArray, and that add result is returned instead
            // of kOk.
            if (pDrxSurfaceContext.ExportToScheduleType == DrxSurfacePersistencyContext.EExportToScheduleType.kCountItems)
            {
                pDrxSurfaceContext.ExportToScheduleItemNumber = pDrxSurfaceContext.ExportToScheduleItemNumber + 1;

                if (!mScheduleElementId.isNull())
                {
                    return pDrxSurfaceContext.ElementIdArray.add(mScheduleElementId.ElementId);
                }
            }
            else if (pDrxSurfaceContext.ExportToScheduleType == DrxSurfacePersistencyContext.EExportToScheduleType.kExportData)
            {
                // Export pass; tag is the existing schedule tag, or null when none is held.
                Element tag = mScheduleElementId.getElement();

                // Export to Schedule only if the room was exported.
                if ((pDrxSurfaceContext.AreaCalculationType.ExportToSchedule.isSetFlag((uint)AreaBookExportToSchedule.kGenerateProjectData)) &&
                    (pDrxSurfaceContext.AreaCalculationType.ExportToSchedule.isSetFlag((uint)AreaBookExportToSchedule.kFloorData)))
                {
                    if (tag is null)
                    {
                        // The new tag comes back through the ref parameter and its id is stored,
                        // so the next export repositions this tag instead of creating another.
                        DrxAreaTagManager.instance().createScheduleTag(pDrxSurfaceContext.Element, AreaBookScheduleTagType.kFloorArea, ref tag);
                        mScheduleElementId.setElement(tag);
                    }
                    else
                    {
                        DrxAreaTagManager.instance().repositionScheduleTag(pDrxSurfaceContext.Element, pDrxSurfaceContext.TagType, false, false, tag);
                        // Only a reused tag is marked exported here; a newly created tag skips
                        // this call.
                        DrxAreaTagManager.instance().markFloorAreaScheduleTagExported(tag);
                    }

                    // When an algorithm is attached, its progress is advanced twice for each
                    // exported record.
                    if (pDrxSurfaceContext.ExportToScheduleAlgorithm != null)
                    {
                        pDrxSurfaceContext.ExportToScheduleAlgorithm.makeStep();
                        pDrxSurfaceContext.ExportToScheduleAlgorithm.makeStep2();
                    }

                    DrxScheduleParametersManager pScheduleParamManager = DrxScheduleParametersManager.instance();
                    if (pScheduleParamManager == null) return ResultStatus.kFail;

                    //Sub-Category is always FLOOR AREA
                    pScheduleParamManager.setParameter(tag, Parameters.kABSubcategory, resourceManager.getString("ScheduleParamValue_AB_Subcategory_FloorArea"));
                    if (!string.IsNullOrEmpty(Name))
                    {
                        pScheduleParamManager.setParameter(tag, Parameters.kABFloorAreaName, Name);
                    }

                    pScheduleParamManager.setParameter(tag, Parameters.kABFloorAreaType, internationalizationManager.getString("ScheduleParamValue_AB_FloorAreaType_CFA"));
                    if (!string.IsNullOrEmpty(Name))
                    {
                        pScheduleParamManager.setParameter(tag, Parameters.kABLabel, Name);
                    }

                    // Level is written as empty when it is unset or the record has no boundary
                    // elements, matching what setDataToDialog shows in the dialog.
                    string levelName = "";
                    if (Level != null && Elements.Count > 0)
                    {
                        levelName = Level.Name;
                    }
                    pScheduleParamManager.setParameter(tag, Parameters.kABFloorAreaLevel, levelName);

                    // resultStatus ends as the CFA write result, or as the comment write result
                    // when a comment exists; the results of the earlier writes are discarded.
                    resultStatus = pScheduleParamManager.setParameter(tag, Parameters.kABFloorAreaCFA, Area);
                    if (!string.IsNullOrEmpty(Comment))
                    {
                        resultStatus = pScheduleParamManager.setParameter(tag, Parameters.kABComments, Comment);
                    }

                    // Export custom data.
                    using(var surfacec = new DrxSurfacePersistencyContext(context))
                    { 
                        surfacec.Element = tag;
                        surfacec.AdditionalData = Area;
                        surfacec.MaxSurfaceID = 1;
                        for (int i = 0, iN = CustomDataArray.size(); i < iN; i++)
                        {
                            if (CustomDataArray.getAt(i) is DrxCustomData customData)
                            {
                                customData.setParameters(surfacec);
                            }
                        }
                    }
                }
                else
                {
                    if (tag != null)
                    {
                        // Export is switched off, so an existing tag is deleted and the id
                        // cleared; resultStatus then holds the delete result.
                        resultStatus = DrxUtil.deleteElement(tag, false);
                        mScheduleElementId.reset();
                    }
                }
            }
            return resultStatus;
        }

        /// <summary>
        /// Builds the rows of one property group. These are a level list filled with the names of
        /// all Level elements from the cache, and a name row. Then come either sign and GFA rows
        /// for a DrxFloorAreaGFAData instance or a CFA row otherwise, and finally a comment row.
        /// </summary>
        public override ResultStatus createProperties(DrxPropertiesContext context)
        {
            DrxProperties.DrxPropertyArray parray = null;

            if (context is null)
            {
                return ResultStatus.kFail;
            }

            DrxElementIdArray mDrxElementIdArray = null;
            using(var mDrxArray = new DrxArray())
            {
                using (mDrxElementIdArray = new DrxElementIdArray())
                {
                    // Only elements whose runtime type is exactly Level contribute a name; nulls
                    // and any other type are skipped.
                    DrxCacheManager.getElementsByCategory((BuiltInCategory.OST_Levels), true, false, mDrxElementIdArray);
                    foreach (Element levelElem in mDrxElementIdArray)
                    {
                        if (levelElem is null)
                        {
                            continue;
                        }

                        if (levelElem.GetType() == typeof(Level))
                        {
                            mDrxArray.add(levelElem.Name);
                        }
                    }
                }
                DrxPropertyArrayArray pdata = context.Properties;
                if (pdata is null)
                {
                    return ResultStatus.kFail;
                }

                // Set to kSchedule before the rows are created, as in the other dialog methods,
                // and custom data then receives the same context.
                context.Type = (int)PersistencyType.kSchedule;
                pdata.createPropertyArray(ref parray, getPropertyName(EProperty.kPropertyGroup), 0);
                if (parray != null)
                {
                    DrxPropertyStringList.createProperty(getPropertyName(EProperty.kLevel), parray, 1, mDrxArray, false);
                    DrxPropertyString.createProperty(getPropertyName(EProperty.kName), parray, 2, false);
                    // CFA is passed false here, in line with getPropertyReadOnly reporting it as
                    // read-only. A gross floor area row shows its sign and area under the names its
                    // setDataToDialog writes (kSign, kGFA).
                    if (this is DrxFloorAreaGFAData)
                    {
                        DrxPropertyString.createProperty(getPropertyName(EProperty.kSign), parray, (int)EProperty.kSign, false);
                        DrxPropertyFloat.createProperty(getPropertyName(EProperty.kGFA), parray, (int)EProperty.kGFA, Units.kArea, false);
                    }
                    else
                        DrxPropertyString.createProperty(getPropertyName(EProperty.kCFA), parray, (int)EProperty.kCFA, false);
                    DrxPropertyString.createProperty(getPropertyName(EProperty.kComment), parray, (int)EProperty.kComment, false);
                }
                // Custom data rows are created even when the group array could not be created.
                for (int i = 0, iN = CustomDataArray.size(); i < iN; i++)
                {
                    if (CustomDataArray.getAt(i) is DrxCustomData customData)
                    {
                        customData.createProperties(context);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        // Set dialog data.
        public override ResultStatus setDataToDialog(DrxPropertiesContext context)
        {
            DrxPropertyArray parray = null;

            string value = null;

            if (context is null)
            {
                return ResultStatus.kFail;
            }

            bool add = context.Add;
            DrxPropertyArrayArray pdata = context.Properties;
            if (pdata is null)
            {
                return ResultStatus.kFail;
            }

            parray = null;
            value = null;

            using (DrxPropertyParameters parameters = new DrxPropertyParameters())
            {
                context.Type = (int)PersistencyType.kSchedule;
                // beginSetingData receives this record and the add flag before any value is set.
                pdata.beginSetingData(this, context.Add);
                pdata.getPropertyArray(ref parray, getPropertyName(EProperty.kPropertyGroup));
                if (parray != null)
                {
                    // noElements is false when Elements is null, so only an existing but empty
                    // array blanks the level and locks its row.
                    bool noElements = Elements != null && Elements.Count <= 0;
                    value = (Level != null && !noElements) ? Level.Name : "";

                    parameters.setStringValue(value, add, noElements || getPropertyReadOnly(EProperty.kLevel), false);
                    DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kLevel), parray, parameters);

                    parameters.setStringValue(Name, add, getPropertyReadOnly(EProperty.kName), false);
                    DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kName), parray, parameters);

                    // Area is formatted in area units into value, reusing the string that held the
                    // level name.
                    DrxUtilDb.unitConverter.toString(Units.kArea, Area, ref value);
                    // The CFA row is always locked, because getPropertyReadOnly returns true for
                    // kCFA.
                    parameters.setStringValue(value, add, getPropertyReadOnly(EProperty.kCFA), false);
                    DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kCFA), parray, parameters);

                    parameters.setStringValue(Comment, add, getPropertyReadOnly(EProperty.kComment), false);
                    DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kComment), parray, parameters);
                }
                for (int i = 0, iN = CustomDataArray.size(); i < iN; i++)
                {
                    if (CustomDataArray.getAt(i) is DrxCustomData customData)
                    {
                        customData.setDataToDialog(context);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        // Get dialog data.
        public override ResultStatus getDataFromDialog(DrxPropertiesContext context)
        {
            DrxProperties.DrxPropertyArray parray = null;

            string value = null;

            Level level = null;

            using (DrxPropertyParameters parameters = new DrxPropertyParameters())
            {
                if (context is null) return ResultStatus.kFail;
                DrxPropertyArrayArray pdata = context.Properties;
                bool add = context.Add;
                if (pdata is null)
                {
                    return ResultStatus.kFail;
                }

                parray = null;
                value = null;
                context.Type = (int)PersistencyType.kSchedule;
                pdata.getPropertyArray(ref parray, getPropertyName(EProperty.kPropertyGroup));
                if (parray != null)
                {
                    // Only level, name and comment are read back; the CFA row is display-only and
                    // Area is not changed here.
                    if (DrxProperties.DrxPropertyStringList.getPropertyValue(ref value, getPropertyName(EProperty.kLevel), parray) == ResultStatus.kOk)
                    {
                        level = null;

                        // An unknown level name leaves level null. Because the Level setter
                        // ignores null, the previously stored level is kept.
                        DrxUtil.getLevelByName(value, ref level);
                        Level = level ?? null;
                    }
                    // value is reused, and each successful read overwrites it before it is
                    // assigned.
                    if (DrxProperties.DrxPropertyString.getPropertyValue(ref value, getPropertyName(EProperty.kName), parray) == ResultStatus.kOk)
                    {
                        Name = value;
                    }
                    if (DrxProperties.DrxPropertyString.getPropertyValue(ref value, getPropertyName(EProperty.kComment), parray) == ResultStatus.kOk)
                    {
                        Comment = value;
                    }
                }
                for (int i = 0, iN = CustomDataArray.size(); i < iN; i++)
                {
                    if (CustomDataArray.getAt(i) is DrxCustomData customData)
                    {
                        customData.getDataFromDialog(context);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        // Handle on property modified.
        public override ResultStatus onPropertyModified(DrxProperties.DrxPropertyBase propertyModified)
        {
            // Property edits get no immediate handling; the method always reports kOk.
            return ResultStatus.kOk;
        }
        #endregion

        #region IDataId Methods
        // Get ID method.
        public override object getDataId(int context)
        {
            // The context argument is ignored, so the same id is returned for every context.
            return mnID;
        }

        // Set the id.
        public void setDataId(int newID)
        {
            mnID = newID;
        }

        #endregion

        // Create instance.
        public static DrxFloorAreaCFAData createInstance()
        {
            // Creation is delegated to the current standard manager under the kFloorAreaCFAData
            // index. It returns null with a debug message when the manager is missing or the
            // created object is not a DrxFloorAreaCFAData; a subclass instance is accepted.
            DrxIStandardManager mManager = DrxAreaCalculationInternationalizationManager.instance().StandardManager;
            if (mManager is null)
            {
                DrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", nameof(DrxFloorAreaCFAData)));
                return null;
            }

            DrxStandardData outData = null;
            mManager.createData(ref outData, (int)DrxAreaCalculationInternationalizationManager.DataIndexes.kFloorAreaCFAData);
            if (!(outData is DrxFloorAreaCFAData mData))
            {
                DrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", nameof(DrxFloorAreaCFAData)));
                return null;
            }

            return mData;
        }

        // Get default data.
        public static DrxFloorAreaCFAData getDefaultData()
        {
            // A failed creation leaves the field null, so the next call tries again.
            if (mDefaultCFAData is null)
            {
                mDefaultCFAData = createInstance();
            }
            return mDefaultCFAData;
        }

        // Set default data.
        public static void setDefaultData(DrxFloorAreaCFAData data)
        {
            // Replaces the shared default; passing null makes the next getDefaultData call create
            // a new one.
            mDefaultCFAData = data;
        }

        /// <summary>
        /// Level, name, sign, sector, enclosure and comment are editable. CFA, GFA and every other
        /// value, including kPropertyGroup, report read-only, and subclasses may override this.
        /// </summary>
        public virtual bool getPropertyReadOnly(EProperty prop)
        {
            if (prop == EProperty.kLevel)    return false;
            if (prop == EProperty.kName)     return false;
            
            if (prop == EProperty.kSign)     return false;
            if (prop == EProperty.kSector)   return false;
            if (prop == EProperty.kEnclosure)return false;

            if (prop == EProperty.kComment)  return false;
            
            return true;
        }

        #region STATIC METHODS.

        /// <summary>
        /// Row names come from the area-calculation resource module, so the same string is used to
        /// create, fill and read each row. kInvalid, kSize or a missing resource manager give an
        /// empty string.
        /// </summary>
        public static string getPropertyName(EProperty prop)
        {
            DrxResourceManager mResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (mResourceManager is null)
            {
                return "";
            }

            if (prop == EProperty.kPropertyGroup)
            {
                return mResourceManager.getString("FloorAreaCFAGFA_PropGroup");
            }
            if (prop == EProperty.kLevel)
            {
                return mResourceManager.getString("FloorAreaCFAGFA_Level");
            }
            if (prop == EProperty.kName)
            {
                return mResourceManager.getString("FloorAreaCFAGFA_Name");
            }
            if (prop == EProperty.kSign)
            {
                return mResourceManager.getString("FloorAreaGFA_Sign");
            }
            if (prop == EProperty.kCFA)
            {
                return mResourceManager.getString("FloorAreaCFA_Total");
            }
            if (prop == EProperty.kGFA)
            {
                return mResourceManager.getString("FloorAreaGFA_Total");
            }
            if (prop == EProperty.kSector)
            {
                return mResourceManager.getString("FloorAreaCFAGFA_Sector");
            }
            if (prop == EProperty.kEnclosure)
            {
                return mResourceManager.getString("FloorAreaCFAGFA_Enclosure");
            }
            if (prop == EProperty.kComment)
            {
                return mResourceManager.getString("FloorAreaCFAGFA_Comment");
            }
            return "";
        }
        #endregion

        // Check the data and remove custom data if not valid.
        public void checkCustomData()
        {
            // With no custom manager, all custom data is removed. With a manager and an empty
            // array, a common custom entry is requested for this record. A non-empty array is left
            // as it is.
            DrxICustomManager mManager = DrxAreaCalculationInternationalizationManager.instance().CustomManager;
            DrxCustomData customData = null;
            if (mManager is null)
            {
                mCustomDataArray.removeAll();
            }
            else if (mCustomDataArray.size() <= 0)
            {
                // Create without content. For EvaluationMode, Viewer and ExportNNN.
                mManager.createData(this, ref customData, (int)DrxAreaCalculationInternationalizationManager.DataIndexes.kCustomCommonData);
            }
        }


        #region PROPERTIES.

        /// <summary>
        /// The getter resolves the stored id. The setter ignores null, so a level can be set or
        /// replaced but never cleared through this property.
        /// </summary>
        public Level Level { 
            get 
            {
                return mLevel.getElementLevel(); 
            } 
            set 
            {
                if (value != null)
                    mLevel.setElement(value); 
            } 
        }

        public string Name {
            get
            {
                return msName;
            }
            set
            {
                msName = value;
            }
        }

        public string Comment {
            get
            {
                return msComment;
            }
            set
            {
                msComment = value;
            }
        }

        public double Area {
            get
            {
                return mdArea;
            }
            set
            {
                mdArea = value;
            }
        }

        /// <summary>
        /// The setter empties and refills the same readonly array, so a reference taken from the
        /// getter still points at this record's elements.
        /// </summary>
        public DrxElementIdArray Elements {
            get
            {
                return mElements;
            }
            set 
            {
                mElements.Clear();
                mElements.add(value);
            }
        }

        /// <summary>
        /// Stores the contour reference as given; DrxFloorAreaCFADataArray.addData copies Area from
        /// the same contour.
        /// </summary>
        public DrxGeRing ValidatedContour
        {
            get
            {
                return mValidatedContour;
            }
            set
            {
                mValidatedContour = value;
            }
        }

        /// <summary>
        /// Exposes the mutable id object itself, so callers can change the tag id without a setter.
        /// </summary>
        public DrxElementId ScheduleElementId { 
            get
            {
                return mScheduleElementId; 
            }
        }

        #endregion

        #region DISPOSE METHODS.

        // Dispose override.
        protected override void Dispose(bool disposing)
        {
            // Managed disposal runs base first, then disposes the schedule id, the elements and
            // the level. Each step sits in a finally block, so the later ones still run if an
            // earlier Dispose throws; without disposing, only base runs.
            if (disposing)
            {
                try
                {
                    base.Dispose(disposing);
                }
                finally
                {
                    try
                    {
                        mScheduleElementId.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            mElements.Dispose();
                        }
                        finally
                        {
                            mLevel.Dispose();
                        }
                    }
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #endregion METHODS.
    }
}
