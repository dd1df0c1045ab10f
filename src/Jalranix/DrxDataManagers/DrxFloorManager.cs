/*
 * Manages floor area tags, which are annotation symbols of a floor area family that keep floor
 * data in their element parameters. A lazily created singleton holds four things: the current
 * family, a legacy family, the last created tag and cached floor data. Cloning and legacy import
 * go through the interface methods in a fixed order. getWorkingElementData names the families to
 * handle, getData reads a tag's parameters into import data, validateData strips legacy
 * parameters, and setData recreates a tag through createFloorArea and writes the parameters back.
 * reset clears the families and cached data, and init picks the family file from the area
 * calculation standard.
 */
namespace Jalranix.DrxDataManagers {
    using System;
    using System.Runtime.ExceptionServices;

    using Autodesk.Revit.DB;

    using Jalranix.DrxUtils;
    using Jalranix.DrxData;
    using Jalranix.DrxParameters;
    using Jalranix.DrxGeometry;
    using Jalranix.DrxEnums;

    /// <summary>
    /// The static instance() creates and shares one object, and Dispose releases the wrapped family
    /// and id objects.
    /// </summary>
    public class DrxFloorManager : DrxIClonedElements, DrxIImportData, IDisposable {
        private readonly DrxElementIdArray mRoomTags = new DrxElementIdArray();
        /// <summary>
        /// Current floor area family, set up by init from the area calculation standard;
        /// createFloorArea uses its first annotation symbol type when no tag is passed.
        /// </summary>
        private readonly DrxFamily mFloorAreaFamily = new DrxFamily();
        /// <summary>
        /// Id of the tag most recently created by createFloorArea, read back through
        /// FloorAreaValid.
        /// </summary>
        private readonly DrxElementId mFloorAreaValid = new DrxElementId();
        /// <summary>
        /// Created lazily by the FloorAreaData getter and disposed by reset.
        /// </summary>
        private DrxFloorData mFloorAreaData;
        /// <summary>
        /// Legacy floor area family; in the import context it is registered as the first argument,
        /// paired with the current family.
        /// </summary>
        private readonly DrxFamily mFloorAreaFamilyACL = new DrxFamily();
        /// <summary>
        /// Registers the families the element handler should process for each context. A change of
        /// standard adds the current family with no partner, cloning pairs the current family with
        /// itself, and import pairs the legacy family with the current one. Any other context adds
        /// nothing and still returns kOk; only null handler data fails.
        /// </summary>
        public virtual DrxEnums.ResultStatus getWorkingElementData(DrxEnums.WorkingElementDataContext context, DrxElementHandlerManagerData elementHandlerManagerData) {
            if (elementHandlerManagerData == null) {
                return DrxEnums.ResultStatus.kInvalidData;
            }
            if (context == DrxEnums.WorkingElementDataContext.kChangeStandard) {
                elementHandlerManagerData.add(mFloorAreaFamily, null);
            } else if (context == DrxEnums.WorkingElementDataContext.kClonedElements) {
                DrxFamily RuleBase = mFloorAreaFamily;
                elementHandlerManagerData.add(RuleBase, RuleBase);
            } else if (context == DrxEnums.WorkingElementDataContext.kImportData) {
                elementHandlerManagerData.add(mFloorAreaFamilyACL, mFloorAreaFamily);
            }
            return DrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// Floor area tags give their floor data to cloning and legacy import (read from the tag's
        /// parameters, as the height-under-roof manager reads its symbols); anything else does not
        /// apply.
        /// </summary>
        public virtual DrxEnums.ResultStatus getData(DrxEnums.WorkingElementDataContext context, Element elem, ref object data) {
            // A null element fails outright, while an element that is not a tag of the current
            // family returns kNotExecutable with data cleared, so callers can tell "not mine"
            // apart from an error.
            if (elem == null) {
                return DrxEnums.ResultStatus.kFail;
            }
            if (!(elem is AnnotationSymbol) || !mFloorAreaFamily.isFamilyInstances(elem)) {
                data = null;
                return DrxEnums.ResultStatus.kNotExecutable;
            }
            using (DrxPersistencyContext persistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters)) {
                persistencyContext.Element = elem;
                // The import data wraps the floor data and carries the tag's insertion point,
                // which is null when the location is not a point. Its own parameters are read
                // first, and the floor data only if that succeeds. data is assigned even on
                // failure, so callers must check the returned status.
                DrxFloorData floorData = new DrxFloorData();
                DrxImportData importData = new DrxImportData();
                importData.ParametersData = floorData;
                importData.Location = (elem.Location as LocationPoint)?.Point;
                importData.HasFamilyInstance = true;
                DrxEnums.ResultStatus status = importData.getParameters(persistencyContext);
                if (status == DrxEnums.ResultStatus.kOk) {
                    status = floorData.getParameters(persistencyContext);
                }
                data = importData;
                return status;
            }
        }
        /// <summary>
        /// Deletes the clone's element only when the data's runtime type is exactly DrxFloorData,
        /// so a subclass does not match; the status comes from the delete. Any other type gives
        /// kInvalidInput, and null data or a missing element gives kInvalidData.
        /// </summary>
        public virtual DrxEnums.ResultStatus fixClonedElementData(DrxParametersData data) {
            if (data == null) {
                return DrxEnums.ResultStatus.kInvalidData;
            }
            if (data.Element == null) {
                return DrxEnums.ResultStatus.kInvalidData;
            }
            DrxEnums.ResultStatus LoFloorBase;
            if (data.GetType() == typeof(DrxFloorData)) {
                LoFloorBase = DrxUtil.deleteElement(data.Element, true);
            } else {
                LoFloorBase = DrxEnums.ResultStatus.kInvalidInput;
            }
            return LoFloorBase;
        }
        /// <summary>
        /// Only the import context is checked; every other context returns kOk without looking at
        /// data. The array, the project resource manager, the frame height string and the area
        /// calculation options must all be present, or kInvalidData is returned before any entry is
        /// touched.
        /// </summary>
        public virtual DrxEnums.ResultStatus validateData(DrxEnums.WorkingElementDataContext context, object data) {
            if (context == DrxEnums.WorkingElementDataContext.kImportData) {
                DrxArray loArray = data as DrxArray;
                DrxResourceManager prResourceManager = DrxResourceManagerProvider.getProjectResourceManager(DrxEnums.Modules.kDrxBase_Project);

                DrxAreaCalculationOptionsData acoptions = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;

                if (loArray == null) {
                    return DrxEnums.ResultStatus.kInvalidData;
                }
                if (prResourceManager == null) {
                    return DrxEnums.ResultStatus.kInvalidData;
                }

                string brFloorFrameStr = prResourceManager.getString("ParamFloorAreaTagTypeFrameHeight");
                if (brFloorFrameStr == null) {
                    return DrxEnums.ResultStatus.kInvalidData;
                }
                if (acoptions == null) {
                    return DrxEnums.ResultStatus.kInvalidData;
                }

                //security because remove works on internal iterator and so index is incremented, on some collection it crashes (example element.AvailableDrxParameterName), we use at + removeAt (instead of remove) in this function.
                int loIndex = loArray.size() - 1;
                while (loIndex >= 0) {
                    // Entries that are not parameter arrays, or that belong to another family, are
                    // left untouched.
                    DrxParameterDataArray loParameter = loArray.getAt(loIndex) as DrxParameterDataArray;
                    if (loParameter != null) {
                        // legacy
                        if (loParameter.FamilyId == DrxEnums.FamilyId.kACLFloorArea) {
                            // Under standard 151 the two named parameters are dropped as whole
                            // entries. The index is decremented here because continue skips the
                            // decrement at the bottom of the loop.
                            if (acoptions.CurrentStandard == 151) {
                                if ((DrxUtilDb.compare(loParameter.Name, "FloorArea_Left_m2_%") == DrxEnums.CompareStatus.kEquals)
                                    || (DrxUtilDb.compare(loParameter.Name, "FloorArea_Left_Sectors_abc") == DrxEnums.CompareStatus.kEquals)
                                    ) {
                                    loArray.removeAt(loIndex);
                                    loIndex--;
                                    continue;
                                }
                            }
                            // Every legacy entry that was kept loses the parameter named by the
                            // frame height resource string.
                            loParameter.remove(brFloorFrameStr);
                        }
                    }
                    loIndex--;
                }
            }
            return DrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// Writes import or clone data back into the model by creating a new tag. Cloning under
        /// standard 153 is left alone and returns kOk, as do all other contexts. Parameter data
        /// that is not floor data gives kInvalidData.
        /// </summary>
        public virtual DrxEnums.ResultStatus setData(DrxEnums.WorkingElementDataContext context, DrxImportData data) {
            DrxPersistencyContext loPersistencyContext = null;
            DrxEnums.ResultStatus lrStatus = DrxEnums.ResultStatus.kOk;
            if (data == null) {
                return DrxEnums.ResultStatus.kInvalidData;
            }
            if ((context == DrxEnums.WorkingElementDataContext.kClonedElements) || (context == DrxEnums.WorkingElementDataContext.kImportData)) {
                //FILLS RESULT DATA
                DrxFloorData parameters = data.ParametersData as DrxFloorData;
                DrxAreaCalculationOptionsData acoptions = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;

                if (parameters == null) {
                    return DrxEnums.ResultStatus.kInvalidData;
                }

                // Order matters: custom data is checked first. Then reset clears the families, the
                // valid tag and the cached data. Only after that does createFloorArea build the
                // tag at the import location in the owner view.
                if ((context != DrxEnums.WorkingElementDataContext.kClonedElements) || (acoptions == null) || (153 != acoptions.CurrentStandard)) {
                    parameters.checkCustomData();

                    //reinit familly and elements
                    reset();

                    Element LoElement = null;
                    createFloorArea(data.Location, parameters, ref LoElement, null, data.OwnerViewId.getElementView());

                    // The import data's own parameters are written to the new tag, with the
                    // current family passed as additional data. This status, not the one from
                    // createFloorArea, is what the call returns.
                    using (DrxPersistencyContext persistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters)) {
                        loPersistencyContext = persistencyContext;
                        loPersistencyContext.Element = LoElement;
                        loPersistencyContext.AdditionalData = mFloorAreaFamily;
                        lrStatus = data.setParameters(loPersistencyContext);
                    }
                }
            }
            return lrStatus;
        }
        public virtual DrxEnums.ResultStatus endSetData(DrxEnums.WorkingElementDataContext context) {
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        ///   Accesses a singleton.
        /// </summary>
        public static DrxFloorManager instance() {
            // Created and initialised on the first call; later calls return the same object
            // without running init again.
            if (mpManager == null) {
                mpManager = new DrxFloorManager();
                if (mpManager != null) {
                    mpManager.init();
                }
            }
            return mpManager;
        }
        /// <summary>
        /// Places a new floor area tag and writes floorAreaData into its parameters. With an
        /// existing tag, its point, its symbol type and the level of its owning plan view are
        /// reused. Without one, the family's first symbol type and the level of the current context
        /// view are used. A non-null tagLocation overrides the position, which otherwise stays at
        /// the origin when the tag has no point location.
        /// </summary>
        public DrxEnums.ResultStatus createFloorArea(XYZ tagLocation, DrxFloorData floorAreaData, ref Element floorArea, AnnotationSymbol floorAreaTag, View view) {
            DrxPersistencyContext loPersistencyContext = null;
            Level loLevel;
            AnnotationSymbolType loAnnotationSymbolType;
            XYZ loPointXYZ = XYZ.Zero;
            AnnotationSymbol loFloorAreaTag = null;

            if (floorAreaData == null) {
                return DrxEnums.ResultStatus.kInvalidData;
            }

            if (floorAreaTag != null) {
                // get tag position
                if (floorAreaTag.Location.GetType() == typeof(LocationPoint)) {
                    loPointXYZ = (floorAreaTag.Location as LocationPoint).Point;
                }
                loAnnotationSymbolType = floorAreaTag.AnnotationSymbolType;
            } else {
                mFloorAreaFamily.getFamilyTypes();
                loAnnotationSymbolType = mFloorAreaFamily.FirstAnnotationSymbolType;
            }
            if (loAnnotationSymbolType == null) {
                return DrxEnums.ResultStatus.kInvalidData;
            }
            if (tagLocation != null) {
                loPointXYZ = tagLocation;
            }

            loLevel = null;
            if (floorAreaTag != null) {
                // The level stays null if the owner view is not a plan view.
                ElementId elementId = floorAreaTag.OwnerViewId;
                if (elementId != null) {
                    ViewPlan viewPlan = DrxContext.currentContext().document().GetElement(elementId) as ViewPlan;
                    if (viewPlan != null) {
                        loLevel = viewPlan.GenLevel;
                    }
                }
            } else {
                View loView = DrxContext.currentContext().view();
                loLevel = loView.GenLevel;
            }

            DrxEnums.ResultStatus lrStatus;
            // The tag is created in magenta, and in the given view when one is passed.
            if (view != null) {
                lrStatus = DrxElementFactory.instance().newInstance(loPointXYZ, loAnnotationSymbolType, loLevel, DrxEnums.Colors.kMagenta, view, ref loFloorAreaTag);
            } else {
                lrStatus = DrxElementFactory.instance().newInstance(loPointXYZ, loAnnotationSymbolType, loLevel, DrxEnums.Colors.kMagenta, ref loFloorAreaTag);
            }
            // Success is judged by whether a tag came back; the factory status is passed through
            // to the caller unchanged.
            if (loFloorAreaTag == null) {
                return DrxEnums.ResultStatus.kInvalidData;
            }

            floorArea = loFloorAreaTag;
            // Stored so FloorAreaValid can return the last created tag.
            mFloorAreaValid.setElement(loFloorAreaTag);

            using (DrxPersistencyContext persistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters)) {
                loPersistencyContext = persistencyContext;

                // init persistency parameters
                loPersistencyContext.Element = floorArea;

                // set data
                floorAreaData.setParameters(loPersistencyContext);

                return lrStatus;
            }
        }

        public DrxEnums.ResultStatus createFloorArea(XYZ tagLocation, DrxFloorData floorAreaData, ref Element floorArea, AnnotationSymbol floorAreaTag) {
            return createFloorArea(tagLocation, floorAreaData, ref floorArea, floorAreaTag, null);
        }

        /// <summary>
        /// Writes the area of the element's projected profile into *area and returns kOk. Curtain
        /// systems use the whole profile, while other elements use only its outer contour. When no
        /// profile or contour is found, *area is left unchanged and kInvalidInput is returned; a
        /// null element gives kInvalidData.
        /// </summary>
        public unsafe DrxEnums.ResultStatus getElementConstructionArea(Element element, double* area) {
            if (element == null) {
                return DrxEnums.ResultStatus.kInvalidData;
            }

            DrxGeProfile LoProfile = DrxFullGeometryManager.instance().getProjectedProfile(element, true);
            if (LoProfile == null) {
                return DrxEnums.ResultStatus.kInvalidInput;
            }

            DrxGeProfile LoOuterContour;
            if (element.GetType() == typeof(CurtainSystem)) {
                LoOuterContour = LoProfile;
            } else {
                LoOuterContour = LoProfile.getOuterContour();
            }

            if (LoOuterContour == null) {
                return DrxEnums.ResultStatus.kInvalidInput;
            }

            *area = LoOuterContour.Area;

            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Clears both families and the valid tag, then disposes and drops the cached floor data so
        /// the next FloorAreaData read creates a fresh object. The families are not re-initialised
        /// here.
        /// </summary>
        public void reset() {
            mFloorAreaFamily.reset();
            mFloorAreaValid.reset();

            mFloorAreaFamilyACL.reset();

            DrxFloorData loFloorAreaData = mFloorAreaData;
            if (loFloorAreaData != null) {
                loFloorAreaData.Dispose();
                mFloorAreaData = null;
            }
        }

        public void init() {
            DrxAreaCalculationOptionsData acoptions = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
            // Standard 153 selects its own tag family file; any other standard, or missing
            // options, selects the default file.
            if ((acoptions != null) && (153 == acoptions.CurrentStandard)) {
                mFloorAreaFamily.init("FileFamilyFloorAreaTagDIN277-2016", "", DrxFamily.Type.kAnnotationSymbolType, FamilyId.kACIFloorArea);
            } else {
                mFloorAreaFamily.init("FileFamilyFloorAreaTag", "", DrxFamily.Type.kAnnotationSymbolType, FamilyId.kACIFloorArea);
            }
        }

        /// <summary>
        ///   Gets family for floor area.
        /// </summary>
        public DrxFamily FloorAreaFamily { get {
                return mFloorAreaFamily;
            } } // PropGet FloorAreaFamily

        /// <summary>
        ///   Gets legacy family for floor area.
        /// </summary>
        public DrxFamily FloorAreaFamilyACL { get {
                return mFloorAreaFamilyACL;
            } } // PropGet FloorAreaFamilyACL

        /// <summary>
        ///   Gets valid floor area.
        /// </summary>
        public Element FloorAreaValid { get {
                // Returns null when no tag id has been stored.
                if (mFloorAreaValid.ElementId != null) {
                    return mFloorAreaValid.getElement();
                }
                return null;
            } } // PropGet FloorAreaValid

        /// <summary>
        ///   Gets data for floor area.
        /// </summary>
        public DrxFloorData FloorAreaData {
            // Created on first read, so the getter never returns null. The setter may store null,
            // which the next read then replaces with a new object.
            get {
                if (mFloorAreaData == null) {
                    mFloorAreaData = new DrxFloorData();
                }
                DrxFloorData laFloorAreaData = mFloorAreaData;
                if (laFloorAreaData == null) {
                    return null;
                }
                return laFloorAreaData;
            }
            set {
                mFloorAreaData = value;
            }
        }
        public void aql() {
        }
        ///<summary>
        ///  This is virtual method to execute custom destructor.
        ///</summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                try {
                    mFloorAreaFamilyACL.Dispose();
                } finally {
                    try {
                        mFloorAreaValid.Dispose();
                    } finally {
                        try {
                            mFloorAreaFamily.Dispose();
                        } finally {
                            mRoomTags.Dispose();
                        }
                    }
                }
            } // if disposing
        } // Dispose

        /// <summary>
        /// Releases everything through Dispose(true), then suppresses finalization for this object.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        } // Dispose

        /// <summary>
        ///   static singleton
        /// </summary>
        static private DrxFloorManager mpManager = null;
    } // class DrxFloorManager
} // namespace Jalranix.DrxDataManagers
