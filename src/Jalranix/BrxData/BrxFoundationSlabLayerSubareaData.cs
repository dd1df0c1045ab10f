/*
 * Represents one subarea of a foundation slab layer as quantity data: the Revit elements it is
 * measured from, its side-area faces and circumference face, and values such as surface, volume,
 * side area, circumference, sign, thickness, ignore and quantity type stored at the EFields
 * indices. registerData and the static registerFields publish these values as grid columns and tie
 * the four measured ones to the parent layer's fields through calculation data that uses sign,
 * count and the VOB flags. highlight and process serve highlighting, isolation, sizing and report
 * requests, often passing work up to the parent BrxFoundationSlabLayerData or its slab. Editing
 * the ignore flag in a dialog goes from onPropertyModified to handleIgnore, which may ask the user
 * and copy the flag to subareas with the same quantity id in the slab's other layers.
 * createInstance builds complete instances from a cached prototype through the standard manager.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Jalranix.BrxData.BrxProperties;

using BrxHighlightContext = Jalranix.BrxData.BrxHighlightContext;
using BrxQuantityData = Jalranix.BrxData.BrxQuantityData;
using BrxQuantityElementBaseData = Jalranix.BrxData.BrxQuantityElementBaseData;
using BrxFoundationSlabLayerData = Jalranix.BrxData.BrxFoundationSlabLayerData;

namespace Jalranix.BrxData
{
    /**
    * \class BrxFoundationSlabLayerSubareaData
    *
    * \brief Building Book Foundation Slab Layer Subarea data definition.
    */
    [System.Runtime.InteropServices.Guid("23123782-727B-4435-A5BB-6F95646917B2")]
    public class BrxFoundationSlabLayerSubareaData : BrxQuantityElementBaseData
    {
        /// <summary>
        /// Data indices of this subarea's values; registerFields stores them as DataIndex and the
        /// methods below pass them to getFieldValue and setFieldValue. kInclude is set from
        /// EFieldsDEU.kSize, so it equals 14 and the entries after it continue as kIncludeBase 15,
        /// kCategory 16, kRentalOat 17 and kUsableOat 18.
        /// </summary>
        public enum EFields
        {
            kNone = -1,
            kCount = 0,
            kName = 1,
            kSign = 2,
            kThickness = 3,
            kSurface = 4,
            kVolume = 5,
            kSideArea = 6,
            kCircumference = 7,
            kQuantityId = 8,
            kIgnore = 9,
            kQuantityType = 10,
            kHostQuantityId = 11,
            kSize = 12,
            /// <summary>
            /// Taking the value from EFieldsDEU.kSize places kInclude after the DEU indices;
            /// EFields itself has no member with the value 13.
            /// </summary>
            kInclude = EFieldsDEU.kSize,
            kIncludeBase,
            kCategory,
            kRentalOat,
            kUsableOat
        };

        /// <summary>
        /// Extra data indices used by the VOB fields in registerFields; kSurfaceVOB holds 12 and
        /// kVolumeVOB 13, the same numbers as EFields.kSize and the value skipped before kInclude.
        /// </summary>
        public enum EFieldsDEU
        {
            kSurfaceVOB = 12,
            kVolumeVOB = 13,
            kSize = 14,
        };

        /// <summary>
        /// Revit elements this subarea is measured from; getDataId returns the array for context 2,
        /// highlight adds their ids or their related elements to the context, and process picks one
        /// of them for element highlighting.
        /// </summary>
        protected readonly BrxElementIdArray mElementIds = null;
        /// <summary>
        /// Solid geometry list; copyFrom replaces its entries with the source instance's and
        /// SolidSolids exposes it to callers.
        /// </summary>
        protected readonly List<BrxSolid> mSolidSolids = null;
        /// <summary>
        /// Side faces of the subarea; addFacesSideArea and addFacesSideAreaExtra append to it, and
        /// highlight counts or hatches its entries for the side-area method.
        /// </summary>
        protected readonly List<BrxFaceData> mFacesSideArea = null;
        /// <summary>
        /// Face whose grid lines highlight counts and draws for the area method; Dispose releases
        /// it when it is set.
        /// </summary>
        protected readonly BrxFaceData mFaceCircumference = null;

        private void UnmanagedDestructor()
        {
        }

        /// <summary>
        /// Disposes in nested try/finally blocks so each later step still runs if an earlier one
        /// throws: the empty UnmanagedDestructor, then the base class, then the circumference face,
        /// then the element id array. With bRecursive false only the base class is told to dispose
        /// and this class's members are left as they are.
        /// </summary>
        protected override void Dispose(bool bRecursive)
        {
            if (bRecursive == true)
            {
                try
                {
                    UnmanagedDestructor();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        try
                        {
                            if (mFaceCircumference != null)
                                mFaceCircumference.Dispose();
                        }
                        finally
                        {
                            mElementIds.Dispose();
                        }
                    }
                }
                // Returning here keeps base.Dispose(false) below from running after
                // base.Dispose(true) has already run.
                return;
            }

            base.Dispose(false);
        }

        /// <summary>
        /// Refines the base ordering only for context 5: there two subareas of this type count as
        /// equal (0) when surface, volume, side area, circumference, sign, thickness and ignore all
        /// compare as kEquals under BrxUtilDb.compare. Any difference, another context, or obj of
        /// another type returns the base result unchanged, so this can only turn a base result into
        /// 0. Example: both surfaces 12.5, both volumes 3.75 and the rest equal, with base
        /// returning -1, gives 0.
        /// </summary>
        public override int CompareTo(object obj, int context)
        {
            int ret = base.CompareTo(obj, context);
            if (context != 5)
                return ret;

            BrxFoundationSlabLayerSubareaData dat = obj as BrxFoundationSlabLayerSubareaData;
            if (dat == null)
                return ret;

            // The same two buffers are reused for every numeric field; each getFieldValue call
            // overwrites them before the comparison.
            double thisValue = 0, otherValue = 0;
            getFieldValue((int)EFields.kSurface, ref thisValue);
            dat.getFieldValue((int)EFields.kSurface, ref otherValue);
            if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
                return ret;

            getFieldValue((int)EFields.kVolume, ref thisValue);
            dat.getFieldValue((int)EFields.kVolume, ref otherValue);
            if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
                return ret;

            getFieldValue((int)EFields.kSideArea, ref thisValue);
            dat.getFieldValue((int)EFields.kSideArea, ref otherValue);
            if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
                return ret;

            getFieldValue((int)EFields.kCircumference, ref thisValue);
            dat.getFieldValue((int)EFields.kCircumference, ref otherValue);
            if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
                return ret;

            bool thisFlag = false, otherFlag = false;
            getFieldValue((int)EFields.kSign, ref thisFlag);
            dat.getFieldValue((int)EFields.kSign, ref otherFlag);
            // Booleans are turned into 1 and 0 so the same numeric BrxUtilDb.compare can judge
            // them.
            if (BrxUtilDb.compare(thisFlag ? 1 : 0, otherFlag ? 1 : 0) != CompareStatus.kEquals)
                return ret;

            getFieldValue((int)EFields.kThickness, ref thisValue);
            dat.getFieldValue((int)EFields.kThickness, ref otherValue);
            if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
                return ret;

            getFieldValue((int)EFields.kIgnore, ref thisFlag);
            dat.getFieldValue((int)EFields.kIgnore, ref otherFlag);
            // Last check: equal ignore flags complete the match and yield 0, a difference keeps
            // the base result.
            return BrxUtilDb.compare(thisFlag ? 1 : 0, otherFlag ? 1 : 0) == CompareStatus.kEquals ? 0 : ret;
        }

        /// <summary>
        /// kNewInstance gives a bare object; any other request asks the standard manager of the
        /// internationalization manager to create data of kBbiFoundationSlabLayerSubareaData, so
        /// the concrete class comes from the active standard. Returns null with a debug message
        /// when no standard manager is set or the created object is not of this type.
        /// </summary>
        public override object createNew(NewDataType newDataType)
        {
            if (newDataType == NewDataType.kNewInstance)
                return new BrxFoundationSlabLayerSubareaData();

            BrxIData idat = null;
            BrxIStandardManager sman = BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (sman == null)
            {
                BrxUtil.dbgMessage(String.Format("{0}::createInstance; standard manager not set!", nameof(BrxFoundationSlabLayerSubareaData)));
                return null;
            }
            // createData fills idat by reference; the cast below guards against the manager
            // leaving it null or returning another data class.
            sman.createData(ref idat, DataType.kBbiFoundationSlabLayerSubareaData);

            BrxFoundationSlabLayerSubareaData dat = idat as BrxFoundationSlabLayerSubareaData;
            if (dat == null)
            {
                BrxUtil.dbgMessage(String.Format("{0}::createInstance; failed!", nameof(BrxFoundationSlabLayerSubareaData)));
                return null;
            }

            return dat;
        }

        /// <summary>
        /// Copies only from another BrxFoundationSlabLayerSubareaData; for any other obj nothing
        /// happens, not even the base copy. Element ids, solids and side faces are cleared and
        /// refilled from the source, the circumference face copies the source's circumference face,
        /// and the base fields are copied last.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            BrxFoundationSlabLayerSubareaData dat = obj as BrxFoundationSlabLayerSubareaData;
            if (dat != null)
            {
                mElementIds.clear();
                // Clearing before adding makes this a replace rather than a merge; without it ids
                // from an earlier state would remain next to the source's ids.
                mElementIds.add(dat.mElementIds);

                mSolidSolids.Clear();
                mSolidSolids.AddRange(dat.mSolidSolids);

                mFacesSideArea.Clear();
                mFacesSideArea.AddRange(dat.mFacesSideArea);

                mFaceCircumference.copyFrom(dat.mFaceCircumference);

                base.copyFrom(obj, context);
            }
        }
        /// <summary>
        /// Context 2 identifies the subarea by its element id array; every other context uses the
        /// numeric id mnId from the base class.
        /// </summary>
        public override object getDataId(int context)
        {
            if (context == 2)
                return mElementIds;

            return mnId;
        }

        /// <summary>
        /// Rejects a missing context, property set or grid view with kInvalidInput before touching
        /// the UI, then builds the context menu, lets the base class add its properties, and
        /// finally adds the invisible columns of the FieldGroupBbiSlabLayerSubarea group that
        /// registerFields defines.
        /// </summary>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            if (context == null)
                return ResultStatus.kInvalidInput;

            if (context.Properties == null)
                return ResultStatus.kInvalidInput;

            if (context.Properties.DataGridView == null)
                return ResultStatus.kInvalidInput;

            createContextMenu(context, true, true, true, false, false, false, true);

            base.createProperties(context);

            BrxInvisibleColumnsData invisibleColumnsData = new BrxInvisibleColumnsData();
            return createInvisiblePropertiesToDialog("FieldGroupBbiSlabLayerSubarea",
                                                     context,
                                                     invisibleColumnsData);
        }

        /// <summary>
        /// Validates the chain from the modified property up to its grid view, which must be a
        /// BrxUiPropertyGridView because its Tag carries the task dialog answer. Only the ignore
        /// field in a dialog context gets extra handling before the change is passed to the base
        /// class; a cancel returns kTransactionAborted and skips the base call.
        /// </summary>
        public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            if (propertyModified == null)
                return ResultStatus.kInvalidInput;

            if (propertyModified.Parent == null)
                return ResultStatus.kInvalidInput;

            // The property's parent's parent is the array of arrays that owns the grid view and
            // the row data being edited.
            BrxPropertyArrayArray propertyArrayArray = propertyModified.Parent.Parent;
            if (propertyArrayArray == null)
                return ResultStatus.kInvalidInput;

            if (propertyArrayArray.DataGridView == null)
                return ResultStatus.kInvalidInput;

            BrxUiPropertyGridView propertyGridView = propertyArrayArray.DataGridView as BrxUiPropertyGridView;
            if (propertyGridView == null)
                return ResultStatus.kInvalidInput;

            // Ignore changes are routed to the current row's data so handleIgnore can offer to
            // apply them to subareas with the same quantity id in other layers.
            if (propertyModified.DataField == Fields.kBbiSlabLayerSubareaIgnore)
            {
                /*modify the same data field ignore for the other components*/
                BrxFoundationSlabLayerSubareaData currentPropertyData = propertyArrayArray.CurrentData as BrxFoundationSlabLayerSubareaData;
                if (currentPropertyData == null)
                    return ResultStatus.kInvalidInput;

                if (context.Type == PropertiesContextType.kDialog)
                {
                    TaskDialogButtons dlgRes = TaskDialogButtons.kNone;
                    // The grid view's Tag keeps the last dialog answer across calls, so a kYes,
                    // kButtonAll or kCancel given for one row is reused by handleIgnore for the
                    // next one instead of asking again.
                    if (propertyGridView.Tag != null)
                        dlgRes = (TaskDialogButtons)propertyGridView.Tag;

                    bool bIgnore = false;
                    // The flag is read from this object and handleIgnore receives its negation; a
                    // stored false leads to a call with true, which shows the ignore dialog rather
                    // than the consider one.
                    getFieldValue((int)EFields.kIgnore, ref bIgnore);
                    currentPropertyData.handleIgnore((bIgnore == false) ? true : false, ref dlgRes);

                    // Storing the result back, including kNone, decides whether the next ignore
                    // edit shows the dialog again.
                    propertyGridView.Tag = dlgRes;
                    if (dlgRes == TaskDialogButtons.kCancel)
                        return ResultStatus.kTransactionAborted;
                }
            }

            return base.onPropertyModified(propertyModified, context);
        }

        /// <summary>
        /// Base data is written first and any failure is returned as is; only on kOk are the
        /// invisible columns of the subarea field group added.
        /// </summary>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            ResultStatus res = base.setDataToDialog(context);
            if (res != ResultStatus.kOk)
                return res;

            BrxInvisibleColumnsData invisibleColumnsData = new BrxInvisibleColumnsData();
            return addInvisiblePropertiesToDialog("FieldGroupBbiSlabLayerSubarea",
                                                  context,
                                                  invisibleColumnsData);
        }

        /// <summary>
        /// A registration-priority query is answered with kSubelementData and returns at once. Any
        /// other call, including one with a null registerContextData, builds a quantity
        /// configuration listing twelve subarea fields for kDeu and the two VOB fields for
        /// kInternational, registers with it through the base overload, and then registers the
        /// field definitions.
        /// </summary>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData != null)
            {
                if (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority) //Link
                {
                    registerContextData.Priority = BrxRegisterContextData.EPriority.kSubelementData;
                    return;
                }
            }

            Jalranix.CyvivikData.CyvivikQuantityConfigurationData configurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
            if (configurationData != null)
            {
                configurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiSlabLayerSubareaCount);
                configurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiSlabLayerSubareaName);
                configurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiSlabLayerSubareaSign);
                configurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiSlabLayerSubareaThickness);
                configurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiSlabLayerSubareaSurface);
                configurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiSlabLayerSubareaVolume);
                configurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiSlabLayerSubareaSideArea);
                configurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiSlabLayerSubareaCircumference);
                configurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiSlabLayerSubareaQuantityId);
                configurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiSlabLayerSubareaIgnore);
                configurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiSlabLayerSubareaQuantityType);
                configurationData.addField(BuildingBookStandard.kDeu, Fields.kBbiSlabLayerSubareaHostQuantityId);
                configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerSubareaSurfaceVOB);
                configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerSubareaVolumeVOB);
            }

            registerData(registerContextData, configurationData);

            // registerFields runs on every non-priority call, after the data itself has been
            // registered.
            registerFields();
        }

        /// <summary>
        /// Works in up to four phases on one BrxHighlightContext: a counting pass that only tallies
        /// faces and returns, a highlighting pass that adds elements or curves and involves the
        /// parent layer, an isolation pass, and a final call to the base class. bRet is cleared
        /// only for the element method, which then skips the base call at the end.
        /// </summary>
        public override ResultStatus highlight(object obj)
        {
            BrxHighlightContext context = obj as BrxHighlightContext;
            if (context == null)
                return ResultStatus.kInvalidInput;

            bool bRet = true;
            // One curve array is shared by every side face in the hatch loop below and disposed
            // when the method leaves this block.
            using (Autodesk.Revit.DB.CurveArray arrCurve = new Autodesk.Revit.DB.CurveArray())
            {
                // Counting mode draws nothing: side area adds the number of side faces, area adds
                // one when the circumference face has grid lines, and every method returns kOk
                // here. Example: three side faces and a running total of 5 give 8.
                if (context.CountFacesForHighlightEnabled == true)
                {
                    if (context.HighlightMethod == HighlightMethod.kSideArea)
                    {
                        context.TotalCountOfFacesForHighlight += mFacesSideArea.Count;
                        return ResultStatus.kOk;
                    }

                    if (context.HighlightMethod == HighlightMethod.kArea)
                    {
                        if (mFaceCircumference.GridLines == null ||
                           mFaceCircumference.GridLines.Size <= 0)
                            return ResultStatus.kOk;

                        // Read, increment and write back through a local; the effect is
                        // TotalCountOfFacesForHighlight plus one.
                        int nThisCount = context.TotalCountOfFacesForHighlight;
                        nThisCount++;

                        context.TotalCountOfFacesForHighlight = nThisCount;
                    }
                    return ResultStatus.kOk;
                }

                if (context.HighlightElements == true)
                {
                    if (context.HighlightMethod == HighlightMethod.kElement)
                    {
                        // Element highlighting adds ids itself, so bRet false suppresses the base
                        // highlight at the end.
                        bRet = false;

                        bool bFromOriginalPart = false;
                        int nFieldIgnore = 0;
                        // nFieldIgnore first holds the quantity type and is then reused as the
                        // loop index below.
                        getFieldValue((int)EFields.kQuantityType, ref nFieldIgnore);
                        // For a volume-filter subarea whose parent layer comes from an original
                        // part, only that part's element id is added and the subarea's own
                        // elements are skipped.
                        if (nFieldIgnore == (int)QuantityType.kVolumeFilter) //kVolumeFilter
                        {
                            BrxFoundationSlabLayerData parent = ParentData as BrxFoundationSlabLayerData;
                            if (parent != null)
                            {
                                if (parent.IsFromOriginalPart == true)
                                {
                                    context.ElementIds.add(parent.OriginalPartElement.ElementId);
                                    bFromOriginalPart = true;
                                }
                            }
                        }

                        if (bFromOriginalPart == false)
                        {
                            nFieldIgnore = 0;
                            int nCount = mElementIds.Size;

                            // Adds the id of each element in mElementIds that still resolves; null
                            // elements are skipped without error.
                            while (nFieldIgnore < nCount)
                            {
                                Autodesk.Revit.DB.Element element = mElementIds.getElementAt(nFieldIgnore);
                                if (element != null)
                                    context.ElementIds.add(element.Id);

                                nFieldIgnore++;
                            }
                        }
                    }
                    else if (context.HighlightMethod == HighlightMethod.kSideArea)
                    {
                        // Each side face writes its hatch lines into the shared curve array, which
                        // is then handed to the context together with the value 1.
                        foreach (BrxFaceData data in mFacesSideArea)
                        {
                            data.generateHashLines(context, arrCurve);
                            context.addCurves(arrCurve, 1);
                        }
                    }
                    else if (context.HighlightMethod == HighlightMethod.kArea)
                    {
                        // Area highlighting adds the circumference face's grid lines when they
                        // exist.
                        if (mFaceCircumference.GridLines != null)
                            context.addCurves(mFaceCircumference.GridLines, true, 1);
                    }

                    // For side area and area the parent layer is highlighted as well; with
                    // kUndefined the subarea instead gathers related elements for the transparency
                    // list.
                    if (context.HighlightMethod != HighlightMethod.kElement)
                    {
                        if (context.HighlightMethod != HighlightMethod.kUndefined)
                        {
                            BrxFoundationSlabLayerData parent = ParentData as BrxFoundationSlabLayerData;
                            if (parent != null)
                            {
                                // The method and isolation flag are switched off for the parent
                                // call and restored afterwards, so the caller's context is
                                // unchanged when this returns; without the restore the isolation
                                // check and base call below would see kUndefined and no isolation.
                                BrxEnums.HighlightMethod eSaveMethod = context.HighlightMethod;
                                context.HighlightMethod = BrxEnums.HighlightMethod.kUndefined;

                                bool bCacheIsolate = context.IsolateElements;
                                context.IsolateElements = false;

                                parent.highlight(context);

                                context.HighlightMethod = eSaveMethod;
                                context.IsolateElements = bCacheIsolate;
                            }
                        }
                        else
                        {
                            // idArray starts as a copy of the current transparency list so
                            // getRelatedElements can add to it; removing the original entries
                            // afterwards leaves only the newly found related elements, which go to
                            // getElementsForIsolate together with ElementToSetTransparencyIds.
                            using (BrxElementIdArray idArray = new BrxElementIdArray())
                            {
                                idArray.copyFrom(context.ElementToSetTransparencyIds);

                                int iloop = 0;
                                while (iloop < mElementIds.Count)
                                {
                                    BrxUtil.getRelatedElements(mElementIds.getElementAt(iloop), true, true, idArray);
                                    iloop++;
                                }

                                idArray.remove(context.ElementToSetTransparencyIds);

                                BrxBuildingBookManager.instance().getElementsForIsolate(idArray, context.ElementToSetTransparencyIds);
                            }
                        }
                    }
                }

                // Isolation applies only for the model-element isolate method. When elements are
                // being highlighted and a parent layer exists, the parent handles it with
                // HighlightElements switched off, the flag is restored, and the element method
                // returns the parent's status while the others return the base highlight result.
                if ((context.IsolateElements == true) && (context.HighlightIsolateMethod == HighlightIsolateMethod.kModelElement))
                {
                    if (context.HighlightElements == true)
                    {
                        BrxFoundationSlabLayerData parent = ParentData as BrxFoundationSlabLayerData;
                        if (parent != null)
                        {
                            context.HighlightElements = false;

                            ResultStatus res = parent.highlight(context);

                            context.HighlightElements = true;

                            if (bRet == false)
                                return res;

                            return base.highlight(obj);
                        }
                    }

                    // Without a parent, or when elements are not highlighted, the subarea gathers
                    // related elements for the isolate list itself with the same copy, extend and
                    // subtract steps as the transparency list above.
                    using (BrxElementIdArray idArray = new BrxElementIdArray())
                    {
                        idArray.copyFrom(context.ElementToIsolateIds);

                        int iloop = 0;
                        while (iloop < mElementIds.Count)
                        {
                            BrxUtil.getRelatedElements(mElementIds.getElementAt(iloop), true, true, idArray);
                            iloop++;
                        }

                        idArray.remove(context.ElementToIsolateIds);

                        BrxBuildingBookManager.instance().getElementsForIsolate(idArray, context.ElementToIsolateIds);
                    }
                }

                // Reached only when no earlier branch returned; the base highlight then runs for
                // every method except kElement.
                if (bRet == true)
                    base.highlight(obj);
            }

            return ResultStatus.kOk;
        }

        public override DataType getDataType()
        {
            return DataType.kBbiFoundationSlabLayerSubareaData;
        }

        /// <summary>
        /// Dispatches on processType: kSelect and the non-element kVfd case go to the base class,
        /// kIsolate and kSizing write a 0 or 1 answer into context.IntValue, and kReport lists the
        /// highlight methods offered. Every branch that does not return early ends in kOk.
        /// </summary>
        public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
        {
            if (processType == ProcessType.kSelect)
            {
                base.process(ProcessType.kSelect, context);
            }
            else if (processType == ProcessType.kVfd)
            {
                // For kVfd the context's IntValue carries the requested highlight method.
                HighlightMethod highlightMethod = (HighlightMethod)context.IntValue;

                int nFieldIgnore = -1;
                getFieldValue((int)EFields.kQuantityType, ref nFieldIgnore);
                // Plain volume subareas cannot be highlighted at all and report
                // kNoHighlightVolumeNA before the method is looked at.
                if (nFieldIgnore == (int)QuantityType.kVolume) //kVolume
                    return ResultStatus.kNoHighlightVolumeNA;

                if (highlightMethod == HighlightMethod.kElement)
                {
                    Autodesk.Revit.DB.Element element = null;

                    // A volume-filter subarea uses the element of its grandparent, reached through
                    // the parent layer; a missing layer or grandparent gives kInvalidInput.
                    if (nFieldIgnore == (int)QuantityType.kVolumeFilter) //kVolumeFilter
                    {
                        BrxQuantityElementBaseData dat = mParentData as BrxQuantityElementBaseData;
                        if (dat == null)
                            return ResultStatus.kInvalidInput;

                        dat = dat.ParentData as BrxQuantityElementBaseData;
                        if (dat == null)
                            return ResultStatus.kInvalidInput;

                        element = dat.ElementId.getElement();
                    }
                    else
                    {
                        // The loop keeps overwriting element, so it ends with the last entry of
                        // mElementIds, or null when the array is empty. Example: an empty array
                        // leaves null and the call returns kNoHighlightInvalidElement.
                        int iloop = 0;
                        int nCount = mElementIds.Size;
                        while (iloop < nCount)
                        {
                            element = mElementIds.getElementAt(iloop);
                            iloop++;
                        }
                    }

                    if (element == null)
                        return ResultStatus.kNoHighlightInvalidElement;
                }
                else
                {
                    return base.process(ProcessType.kVfd, context);
                }
            }
            else if (processType == ProcessType.kIsolate)
            {
                int nFieldIgnore = -1;
                // A failed read of the quantity type is returned unchanged and IntValue is not
                // touched.
                ResultStatus ret = getFieldValue((int)EFields.kQuantityType, ref nFieldIgnore);
                if (ret != ResultStatus.kOk)
                    return ret;

                // Plain volume subareas answer 0 for every field; the others answer 1 only for
                // thickness, volume, surface, side area and circumference, and 0 for the rest.
                if (nFieldIgnore == (int)QuantityType.kVolume) //kVolume
                    context.IntValue = 0;
                else
                {
                    if (context == null)
                        return ResultStatus.kInvalidInput;

                    BrxFieldDefinitionData fieldDefinition = context.FieldDefinitionData;
                    if (fieldDefinition == null)
                        return ResultStatus.kInvalidInput;

                    Fields field = fieldDefinition.DataField;
                    switch (field)
                    {
                        case Fields.kBbiSlabLayerSubareaThickness:
                        case Fields.kBbiSlabLayerSubareaVolume:
                        case Fields.kBbiSlabLayerSubareaSurface:
                        case Fields.kBbiSlabLayerSubareaSideArea:
                        case Fields.kBbiSlabLayerSubareaCircumference:
                            {
                                context.IntValue = 1;
                            } break;
                        default:
                            {
                                context.IntValue = 0;
                            } break;
                    }
                }
            }
            else if (processType == ProcessType.kSizing)
            {
                int nFieldIgnore = -1;
                if (context == null)
                    return ResultStatus.kInvalidInput;

                BrxFieldDefinitionData fieldDefinition = context.FieldDefinitionData;
                if (fieldDefinition == null)
                    return ResultStatus.kInvalidInput;

                Fields field = fieldDefinition.DataField;

                ResultStatus ret = getFieldValue((int)EFields.kQuantityType, ref nFieldIgnore);
                if (ret != ResultStatus.kOk)
                    return ret;

                // The quantity type picks the field answered with 1: thickness for kVolume, ignore
                // for kVolumeFilter. For any other quantity type IntValue keeps whatever value the
                // caller put in.
                if (nFieldIgnore == (int)QuantityType.kVolume) //kVolume
                {
                    if (field == Fields.kBbiSlabLayerSubareaThickness) //FIELD_THICKNESS - 353
                        context.IntValue = 1;
                    else
                        context.IntValue = 0;
                }
                else if (nFieldIgnore == (int)QuantityType.kVolumeFilter) //kVolumeFilter
                {
                    if (field == Fields.kBbiSlabLayerSubareaIgnore) //FIELD_IGNORE - 359
                        context.IntValue = 1;
                    else
                        context.IntValue = 0;
                }

                // Surface is read for every kSizing request; a failed read returns its status even
                // when the requested field is not surface.
                double dNominalSize = -1;
                ret = getFieldValue((int)EFields.kSurface, ref dNominalSize);
                if (ret != ResultStatus.kOk)
                    return ret;

                // When the requested field is surface and the stored surface equals -9999 under
                // BrxUtilDb.compare, IntValue becomes 1, overriding the 0 set above. Example: a
                // kVolumeFilter subarea asked about surface with surface -9999 first gets 0, then
                // 1.
                if (field == Fields.kBbiSlabLayerSubareaSurface)//FIELD_SURFACE - 354
                {
                    if (BrxUtilDb.compare(dNominalSize, -9999) == CompareStatus.kEquals) //-9999 missing max
                    {
                        context.IntValue = 1;
                    }
                }
            }
            else if (processType == ProcessType.kReport)
            {
                // The report list holds kElement twice, kFoundData only when context.FoundData is
                // set, then kSideArea and kArea; with FoundData true that is five entries,
                // otherwise four.
                BrxIntArray intArray = new BrxIntArray();
                intArray.Add((int)HighlightMethod.kElement);
                intArray.Add((int)HighlightMethod.kElement);
                if (context.FoundData == true)
                    intArray.Add((int)HighlightMethod.kFoundData);
                intArray.Add((int)HighlightMethod.kSideArea);
                intArray.Add((int)HighlightMethod.kArea);
                context.ExtraData = intArray;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Maps the general numeric indices 477, 480, 483 and 507 to surface, volume, side area and
        /// circumference; any other index returns kNotSet and leaves dValue unchanged.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {
            if (nIndex == 477)
            {
                return getFieldValueExt((int)EFields.kSurface, ref dValue);
            }
            else if (nIndex == 480)
            {
                return getFieldValueExt((int)EFields.kVolume, ref dValue);
            }
            else if (nIndex == 483)
            {
                return getFieldValueExt((int)EFields.kSideArea, ref dValue);
            }
            else if (nIndex == 507)
            {
                return getFieldValueExt((int)EFields.kCircumference, ref dValue);
            }
            return ResultStatus.kNotSet;
        }

        /// <summary>
        /// Only index 490 is mapped, to the quantity type; every other index returns kNotSet.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref int dValue)
        {
            if (nIndex == 490)
            {
                return getFieldValueExt((int)EFields.kQuantityType, ref dValue);
            }
            return ResultStatus.kNotSet;
        }

        /// <summary>
        /// Only index 484 is mapped, to the ignore flag; every other index returns kNotSet.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            if (nIndex == 484)
            {
                return getFieldValueExt((int)EFields.kIgnore, ref bValue);
            }
            return ResultStatus.kNotSet;
        }

        /// <summary>
        /// Applies an ignore change across the slab: walks up from this subarea to its layer and
        /// the layer's slab, counts the layers holding a subarea with the same quantity id, asks
        /// the user once at least two do, and on kYes writes bIgnore into the first matching
        /// subarea of every layer. A missing resource manager, layer or slab gives kInvalidInput;
        /// plain volume subareas and single-layer slabs return without asking. dlgRes is both input
        /// and output so an earlier answer can skip the dialog.
        /// </summary>
        protected ResultStatus handleIgnore(bool bIgnore, ref TaskDialogButtons dlgRes)
        {
            BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resMgr == null)
                return ResultStatus.kInvalidInput;

            BrxFoundationSlabLayerData parent = mParentData as BrxFoundationSlabLayerData;
            if (parent == null)
                return ResultStatus.kInvalidInput;

            BrxFoundationSlabData foundationData = parent.ParentData as BrxFoundationSlabData;
            if (foundationData == null)
                return ResultStatus.kInvalidInput;

            int nFieldIgnore = -1;
            getFieldValue((int)EFields.kQuantityType, ref nFieldIgnore);
            if (nFieldIgnore == (int)QuantityType.kVolume) //kVolume
                return ResultStatus.kOk;

            ResultStatus ret;

            BrxQuantityDataArray arrSubarea = null;
            // The slab's kSurface field is read as the array of its layers; each entry is cast to
            // BrxFoundationSlabLayerData below.
            ret = foundationData.getFieldValue((int)BrxFoundationSlabData.EFields.kSurface, ref arrSubarea);
            BrxQuantityDataArray arrComponent = null;
            if (arrSubarea != null)
            {
                // With one layer or none there is no other layer to update, so the method returns
                // the read status without a dialog.
                if (arrSubarea.size() <= 1)//this is last
                    return ret;
            }

            BrxIntArray quantityid = null;
            ret = getFieldValue((int)EFields.kQuantityId, ref quantityid);
            if (quantityid == null)
                return ResultStatus.kInvalidInput;

            BrxIntArray qid = null;
            int nLoopComp;
            int nCountComp;
            int nCountjud = 0;
            int nLoopArray = 0;
            int nCountArray = arrSubarea.size();
            if (nCountArray <= 0)
                return ret;

            //Count the layers holding a subarea with the same quantity id
            while (true)
            {
                // Within a layer only the first matching subarea is counted before the scan moves
                // on, so nCountjud counts layers, not subareas. The outer loop leaves through the
                // break once a second layer matches, or returns ret without a dialog after the
                // last layer. Example: three layers with matches in the first and third break
                // after the third; a match only in this subarea's own layer returns.
                BrxFoundationSlabLayerData grd = arrSubarea.getAt(nLoopArray) as BrxFoundationSlabLayerData;
                if (grd != null)
                {
                    ret = grd.getFieldValue((int)BrxFoundationSlabLayerData.EFields.kSubareas, ref arrComponent);
                    if (arrComponent != null)
                    {
                        nLoopComp = 0;
                        nCountComp = arrComponent.size();
                        while (nLoopComp < nCountComp)
                        {
                            BrxFoundationSlabLayerSubareaData sub = arrComponent.getAt(nLoopComp) as BrxFoundationSlabLayerSubareaData;
                            if (sub != null)
                            {
                                ret = sub.getFieldValue((int)EFields.kQuantityId, ref qid);
                                if (qid == null)
                                    return ResultStatus.kInvalidInput;

                                // Quantity ids are integer arrays compared through their string
                                // forms; a subarea without a quantity id ends the whole method
                                // with kInvalidInput.
                                if ((quantityid.ToString()).CompareTo(qid.ToString()) == 0)
                                {
                                    nCountjud += 1;
                                    break;
                                }
                            }
                            nLoopComp += 1;
                        }
                        if (1 < nCountjud)
                            break;
                    }
                }
                nLoopArray += 1;
                if (nCountArray <= nLoopArray)
                    return ret;
            }

            //displaying TaskDialog
            switch (dlgRes)
            {
                // An answer already stored as kYes, kButtonAll or kCancel is reused and no dialog
                // appears; anything else resets dlgRes and shows the ignore or the consider
                // dialog, chosen by bIgnore, with an all-components link, a this-component link
                // and cancel.
                case TaskDialogButtons.kYes: //TDCBF_YES_BUTTON
                case TaskDialogButtons.kButtonAll:
                case TaskDialogButtons.kCancel:
                    break;
                default:
                    {
                        dlgRes = TaskDialogButtons.kNone;
                        if (bIgnore == true)
                        {
                            dlgRes = BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(),
                            resMgr.getString("TaskDialog_Title_IgnoreSubarea"),
                            resMgr.getString("TaskDialog_IgnoreSubarea_MainInstructions"),
                            null,
                            TaskDialogButtons.kButtonAll,
                            resMgr.getString("TaskDialog_IgnoreSubareaAllComponents"),
                            resMgr.getString("TaskDialog_IgnoreSubareaAllComponentsDetailed"),
                            resMgr.getString("TaskDialog_IgnoreSubareaThisComponent"),
                            resMgr.getString("TaskDialog_IgnoreSubareaThisComponentDetailed"),
                            null, null, null, null,
                            TaskDialogButtons.kCancel);
                        }
                        else
                        {
                            dlgRes = BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(),
                            resMgr.getString("TaskDialog_Title_ConsiderSubarea"),
                            resMgr.getString("TaskDialog_ConsiderSubarea_MainInstructions"),
                            null,
                            TaskDialogButtons.kButtonAll,
                            resMgr.getString("TaskDialog_ConsiderSubareaAllComponents"),
                            resMgr.getString("TaskDialog_ConsiderSubareaAllComponentsDetailed"),
                            resMgr.getString("TaskDialog_ConsiderSubareaThisComponent"),
                            resMgr.getString("TaskDialog_ConsiderSubareaThisComponentDetailed"),
                            null, null, null, null,
                            TaskDialogButtons.kCancel);
                        }
                    } break;
            }

            // Only kYes propagates; kButtonAll, kCancel and kNone return ret without changing
            // other subareas. The quantity id is read again and every layer is scanned, this
            // subarea's own layer included.
            if (TaskDialogButtons.kYes == dlgRes)
            {
                ret = getFieldValue((int)EFields.kQuantityId, ref quantityid);
                if (quantityid == null)
                    return ResultStatus.kInvalidInput;

                nLoopArray = 0;
                nCountArray = arrSubarea.size();
                while (nLoopArray < nCountArray)
                {
                    BrxFoundationSlabLayerData grd = arrSubarea.getAt(nLoopArray) as BrxFoundationSlabLayerData;
                    if (grd != null)
                    {
                        ret = grd.getFieldValue((int)BrxFoundationSlabLayerData.EFields.kSubareas, ref arrComponent);
                        if (arrComponent != null)
                        {
                            nLoopComp = 0;
                            nCountComp = arrComponent.size();
                            while (nLoopComp < nCountComp)
                            {
                                BrxFoundationSlabLayerSubareaData sub = arrComponent.getAt(nLoopComp) as BrxFoundationSlabLayerSubareaData;
                                if (sub != null)
                                {
                                    ret = sub.getFieldValue((int)EFields.kQuantityId, ref qid);
                                    if (qid == null)
                                        return ResultStatus.kInvalidInput;

                                    if ((quantityid.ToString()).CompareTo(qid.ToString()) == 0)
                                    {
                                        // Each updated subarea gets the new flag and
                                        // kBbiSlabLayerSubareaIgnore in its sorted ModifiedFields;
                                        // only the first match in each layer is changed.
                                        sub.setFieldValue((int)EFields.kIgnore, bIgnore);
                                        sub.ModifiedFields.addSorted((int)Fields.kBbiSlabLayerSubareaIgnore);
                                        break;
                                    }
                                }
                                nLoopComp += 1;
                            }
                        }
                    }
                    nLoopArray += 1;
                }
            }
            // ret holds the status of the most recent field read, not a summary of all the
            // updates.
            return ret;
        }

        /// <summary>
        /// Builds one side face from a set of loops and appends it to mFacesSideArea. faceArray is
        /// changed in place: its curves are converted to lines and arcs, gathered into loops and
        /// oriented before the loops are added to the face. A null faceArray returns kInvalidInput;
        /// the face keeps the caller's curve and the unit-length form of normal.
        /// </summary>
        public ResultStatus addFacesSideArea(CurveArrArray faceArray, Curve curve, XYZ normal)
        {
            if (faceArray == null)
                return ResultStatus.kInvalidInput;

            BrxGeometryUtils.convertCurveArrayToLinesAndArcs(faceArray);
            BrxGeometryUtils.getCurveLoops(faceArray, true);
            BrxGeometryUtils.orientCurves(faceArray);

            // curveCopy is another reference to faceArray, not a copy, so joinCollinearCurves
            // works on the same loops that are added to the face below.
            CurveArrArray curveCopy = faceArray;
            Curve curveRef = curve;
            // The clone is passed by reference to the join call, while faceData.Curve receives the
            // caller's original curve.
            Curve curveCopyBuild = curve.Clone();

            BrxGeometryUtils.joinCollinearCurves(curveCopy, true, true, ref curveCopyBuild);

            BrxFaceData faceData = new BrxFaceData();
            foreach (CurveArray curveArray in faceArray)
            {
                if (curveArray == null)
                    continue;

                // Null loops are skipped; every other loop becomes part of the single face.
                faceData.addLoop(curveArray);
            }

            faceData.Curve = curveRef;
            // Normalize returns a unit vector, so callers may pass a normal of any nonzero length.
            faceData.Normal = normal.Normalize();

            mFacesSideArea.Add(faceData);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds side faces from either kind of input, or both: each non-null loop in curves becomes
        /// its own face holding that loop as grid lines, and a non-null face becomes one face with
        /// its geometry set. With both null nothing is added and the result is still kOk.
        /// </summary>
        public ResultStatus addFacesSideAreaExtra(CurveArrArray curves, Face face)
        {
            if (curves != null) //kind of 2D geometry
            {
                BrxFaceData faceData;
                foreach (CurveArray curveArray in curves)
                {
                    if (curveArray == null)
                        continue;
                    faceData = new BrxFaceData();
                    if (faceData == null)
                        continue;
                    faceData.GridLines = curveArray;

                    mFacesSideArea.Add(faceData);
                }
            }

            if (face != null)//kind of 3D geometry
            {
                BrxFaceData faceData = new BrxFaceData();
                if (faceData == null)
                    return ResultStatus.kInvalidInput;

                faceData.setGeometry(face);

                mFacesSideArea.Add(faceData);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Registers the FieldGroupBbiSlabLayerSubarea group and its field definitions with the
        /// fields manager, creating count, sign and the two VOB flags before the four measured
        /// fields whose calculation data refers to them. UiIndex sets the column order (count 1,
        /// name 2, sign 3, thickness 6, surface 7, surface VOB 8, volume 9, volume VOB 10, side
        /// area 11, circumference 12, quantity id 14, ignore 15, quantity type 16, host quantity id
        /// 17) and DataIndex ties each definition to an EFields or EFieldsDEU index.
        /// </summary>
        public static ResultStatus registerFields()
        {
            BrxFieldsManager fieldManager = BrxFieldsManager.instance();

            ResultStatus retStat = ResultStatus.kOk;

            BrxBuildingPartTypeEnumHandleData enumHandle = new BrxBuildingPartTypeEnumHandleData();

            BrxStringResource strNotAvailableResource = new BrxStringResource();
            if (strNotAvailableResource == null)
                return ResultStatus.kInvalidInput;
            // Shared string resource shown by thickness, host quantity id and circumference when
            // they hold no value.
            strNotAvailableResource.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kNeutral);

            {
                if (fieldManager == null)
                    return ResultStatus.kInvalidInput;

                BrxFieldDefinitionGroupData groupData = new BrxFieldDefinitionGroupData();
                if (groupData != null)
                {
                    groupData.Name.set("FieldGroupBbiSlabLayerSubarea", false, Modules.kNone, Culture.kInvalid);
                    groupData.Index = 0;
                    // retStat is overwritten by each registration below, so the method returns the
                    // status of the last one made, normally the circumference definition.
                    retStat = fieldManager.addFieldDefinitionGroup(FieldGroups.kBbiSlabLayerSubarea, DataType.kBbiFoundationSlabLayerSubareaData, groupData);

                    BrxFieldDefinitionDataInteger fieldCount = new BrxFieldDefinitionDataInteger();
                    if (fieldCount != null)
                    {
                        fieldCount.Name.set("FieldCount", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldCount.UiGroupData = groupData;
                        fieldCount.UiIndex = 1;
                        // Its column cannot be hidden, and the four calculation data below use
                        // this definition as their count field.
                        fieldCount.DataIndex = (int)EFields.kCount;
                        fieldCount.UiEditable = true;
                        fieldCount.UIColumnCanBeHidden = false;
                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaCount, fieldCount);
                    }

                    BrxFieldDefinitionDataString fieldName = new BrxFieldDefinitionDataString();
                    if (fieldName != null)
                    {
                        fieldName.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldName.UiGroupData = groupData;
                        fieldName.UiIndex = 2;
                        fieldName.DataIndex = (int)EFields.kName;
                        fieldName.UiEditable = true;
                        fieldName.UiProcessModified = false;
                        fieldName.UiReadOnly = false;
                        fieldName.UiProcessReadOnly = true;
                        fieldName.UiMultiEdit = true;
                        fieldName.UIColumnCanBeHidden = false;
                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaName, fieldName);
                    }

                    BrxFieldDefinitionDataBoolean fieldSign = new BrxFieldDefinitionDataBoolean();
                    if (fieldSign != null)
                    {
                        fieldSign.Name.set("FieldSign", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldSign.UiGroupData = groupData;
                        fieldSign.UiIndex = 3;
                        // The sign definition is also wired into each calculation data below as
                        // its sign source.
                        fieldSign.DataIndex = (int)EFields.kSign;
                        fieldSign.UiEditable = true;
                        fieldSign.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kSign;
                        fieldSign.UiReadOnly = false;
                        fieldSign.UiProcessReadOnly = true;
                        fieldSign.UiMultiEdit = true;
                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaSign, fieldSign);
                    }

                    BrxFieldDefinitionDataDouble fieldThickness = new BrxFieldDefinitionDataDouble();
                    if (fieldThickness != null)
                    {
                        fieldThickness.Name.set("FieldThickness", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldThickness.UiGroupData = groupData;
                        fieldThickness.UiIndex = 6;
                        fieldThickness.DataIndex = (int)EFields.kThickness;
                        fieldThickness.UiEditable = true;
                        fieldThickness.UiProcessNotAvailable = true;
                        fieldThickness.UiUnits = BrxEnums.Units.kLength;
                        fieldThickness.UiFilterValue = true;
                        fieldThickness.UiProcessModified = true;
                        fieldThickness.UiCanBeOverriden = true;
                        fieldThickness.UiReadOnly = true;
                        fieldThickness.UiProcessReadOnly = true;
                        // When its value is filtered, thickness shows the Variable string resource
                        // from kBaseUi; the -2.0 mask is handed to the definition as is.
                        fieldThickness.UIFilterMask = -2.0;
                        fieldThickness.UiShowWhenValueNotSet = strNotAvailableResource;
                        fieldThickness.UiValidationArray.add(fieldManager.ValidatorLength);
                        BrxStringResource filteredResource = new BrxStringResource();
                        if (filteredResource == null)
                            return ResultStatus.kInvalidInput;
                        filteredResource.set("Variable", true, Modules.kBaseUi, Culture.kNeutral);
                        fieldThickness.UiShowWhenFilteredValue = filteredResource;
                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaThickness, fieldThickness);
                    }

                    BrxFieldDefinitionDataIntegerArray fieldQuantityId = new BrxFieldDefinitionDataIntegerArray();
                    if (fieldQuantityId != null)
                    {
                        fieldQuantityId.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldQuantityId.UiGroupData = groupData;
                        fieldQuantityId.UiIndex = 14;
                        fieldQuantityId.DataIndex = (int)EFields.kQuantityId;
                        fieldQuantityId.UiEditable = true;
                        // Sorted is set on the quantity id array, the same ids handleIgnore
                        // matches across layers by their string form.
                        fieldQuantityId.Sorted = true;

                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaQuantityId, fieldQuantityId);
                    }

                    BrxFieldDefinitionDataBoolean fieldIgnore = new BrxFieldDefinitionDataBoolean();
                    if (fieldIgnore != null)
                    {
                        fieldIgnore.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldIgnore.UiGroupData = groupData;
                        fieldIgnore.UiIndex = 15;
                        fieldIgnore.DataIndex = (int)EFields.kIgnore;
                        fieldIgnore.UiEditable = true;
                        fieldIgnore.UiReadOnly = false;
                        fieldIgnore.UiProcessModified = true;
                        fieldIgnore.UiProcessReadOnly = true;
                        fieldIgnore.UiProcessNotAvailable = true;
                        fieldIgnore.UiMultiEdit = true;
                        fieldIgnore.UiValidationArray.add(fieldManager.ValidatorBool);
                        fieldIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kCheckBox;
                        fieldIgnore.UIColumnCanBeHidden = false;

                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaIgnore, fieldIgnore);
                        // Besides the normal registration, the group records this definition as
                        // its ignore field.
                        groupData.IgnoreFieldDefinitionData = fieldIgnore;
                    }

                    BrxFieldDefinitionDataInteger fieldQuantityType = new BrxFieldDefinitionDataInteger();
                    if (fieldQuantityType != null)
                    {
                        fieldQuantityType.Name.set("FieldQuantityType", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldQuantityType.UiGroupData = groupData;
                        fieldQuantityType.UiIndex = 16;
                        fieldQuantityType.DataIndex = (int)EFields.kQuantityType;
                        fieldQuantityType.UiEditable = true;
                        fieldQuantityType.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kEnumItem;
                        fieldQuantityType.EnumHandleData = enumHandle;
                        // Quantity type is shown as an enum item through the building part type
                        // handle, with kVolumeFilter as its main data id value, and the group
                        // records it as its child data type field.
                        fieldQuantityType.MainDataIdValue = (int)QuantityType.kVolumeFilter;
                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaQuantityType, fieldQuantityType);

                        groupData.ChildDataTypeFieldDefinitionData = fieldQuantityType;
                    }

                    BrxFieldDefinitionDataIntegerArray fieldHostQuantityId = new BrxFieldDefinitionDataIntegerArray();
                    if (fieldHostQuantityId != null)
                    {
                        fieldHostQuantityId.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldHostQuantityId.UiGroupData = groupData;
                        fieldHostQuantityId.UiIndex = 17;
                        fieldHostQuantityId.DataIndex = (int)EFields.kHostQuantityId;
                        fieldHostQuantityId.UiEditable = false;
                        fieldHostQuantityId.UiShowWhenValueNotSet = strNotAvailableResource;

                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaHostQuantityId, fieldHostQuantityId);
                    }

                    BrxFieldDefinitionDataBoolean fieldSurfaceVOB = new BrxFieldDefinitionDataBoolean();
                    if (fieldSurfaceVOB != null)
                    {
                        fieldSurfaceVOB.Name.set("FieldSurfaceVOB", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldSurfaceVOB.UiGroupData = groupData;
                        fieldSurfaceVOB.UiIndex = 8;
                        // DataIndex comes from EFieldsDEU, so the VOB flags are stored at 12 and
                        // 13.
                        fieldSurfaceVOB.DataIndex = (int)EFieldsDEU.kSurfaceVOB;
                        fieldSurfaceVOB.UiEditable = true;
                        fieldSurfaceVOB.UiReadOnly = false;
                        fieldSurfaceVOB.UiProcessReadOnly = true;
                        fieldSurfaceVOB.UiMultiEdit = true;

                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaSurfaceVOB, fieldSurfaceVOB);
                    }

                    BrxFieldDefinitionDataBoolean fieldVolumeVOB = new BrxFieldDefinitionDataBoolean();
                    if (fieldVolumeVOB != null)
                    {
                        fieldVolumeVOB.Name.set("FieldVolumeVOB", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldVolumeVOB.UiGroupData = groupData;
                        fieldVolumeVOB.UiIndex = 10;
                        fieldVolumeVOB.DataIndex = (int)EFieldsDEU.kVolumeVOB;
                        fieldVolumeVOB.UiEditable = true;
                        fieldVolumeVOB.UiReadOnly = false;
                        fieldVolumeVOB.UiProcessReadOnly = true;
                        fieldVolumeVOB.UiMultiEdit = true;

                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaVolumeVOB, fieldVolumeVOB);
                    }

                    BrxFieldDefinitionDataDouble fieldSurface = new BrxFieldDefinitionDataDouble();
                    // Surface gets calculation data of type kIgnoreSignCountFilter obtained for
                    // the layer field kBbiSlabLayerSurface, with this subarea's surface, sign,
                    // count and surface VOB as the child definitions.
                    BrxFieldCalculationData fieldCalculationDataSurface = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiSlabLayerSurface, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
                    if (fieldCalculationDataSurface != null)
                    {
                        fieldCalculationDataSurface.ChildFieldDefinitionData = fieldSurface;
                        fieldCalculationDataSurface.ChildSignFieldDefinitionData = fieldSign;
                        fieldCalculationDataSurface.ChildCountFieldDefinitionData = fieldCount;
                        fieldCalculationDataSurface.ChildCalculationFilterFieldDefinitionData = fieldSurfaceVOB;
                    }
                    // The definition is registered even when no calculation data was returned;
                    // FieldCalculationData is then null.
                    if (fieldSurface != null)
                    {
                        fieldSurface.Name.set("FieldSurface", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldSurface.UiGroupData = groupData;
                        fieldSurface.UiIndex = 7;
                        fieldSurface.DataIndex = (int)EFields.kSurface;
                        fieldSurface.UiEditable = true;
                        fieldSurface.UiProcessModified = true;
                        fieldSurface.UiCanBeOverriden = true;
                        fieldSurface.UiProcessCanBeOverriden = true;
                        fieldSurface.UiReadOnly = true;
                        fieldSurface.UiProcessReadOnly = true;
                        fieldSurface.UiProcessNotAvailable = true;
                        fieldSurface.UiValidationArray.add(fieldManager.ValidatorArea);
                        fieldSurface.UiUnits = BrxEnums.Units.kArea;
                        fieldSurface.UiMultiEdit = true;
                        fieldSurface.FieldCalculationData = fieldCalculationDataSurface;
                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaSurface, fieldSurface);
                    }

                    BrxFieldDefinitionDataDouble fieldVolume = new BrxFieldDefinitionDataDouble();
                    // Volume is the only measured field filtered by fieldVolumeVOB; surface, side
                    // area and circumference all use fieldSurfaceVOB.
                    BrxFieldCalculationData fieldCalculationDataVolume = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiSlabLayerVolume, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
                    if (fieldCalculationDataVolume != null)
                    {
                        fieldCalculationDataVolume.ChildFieldDefinitionData = fieldVolume;
                        fieldCalculationDataVolume.ChildSignFieldDefinitionData = fieldSign;
                        fieldCalculationDataVolume.ChildCountFieldDefinitionData = fieldCount;
                        fieldCalculationDataVolume.ChildCalculationFilterFieldDefinitionData = fieldVolumeVOB;
                    }
                    if (fieldVolume != null)
                    {
                        fieldVolume.Name.set("FieldVolume", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldVolume.UiGroupData = groupData;
                        fieldVolume.UiIndex = 9;
                        fieldVolume.DataIndex = (int)EFields.kVolume;
                        fieldVolume.UiEditable = true;
                        fieldVolume.UiProcessModified = true;
                        fieldVolume.UiCanBeOverriden = true;
                        fieldVolume.UiProcessCanBeOverriden = true;
                        fieldVolume.UiReadOnly = true;
                        fieldVolume.UiProcessReadOnly = true;
                        fieldVolume.UiValidationArray.add(fieldManager.ValidatorVolume);
                        fieldVolume.UiUnits = BrxEnums.Units.kVolume;
                        fieldVolume.UiMultiEdit = true;
                        fieldVolume.FieldCalculationData = fieldCalculationDataVolume;
                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaVolume, fieldVolume);
                    }

                    BrxFieldDefinitionDataDouble fieldArea = new BrxFieldDefinitionDataDouble();
                    // Side area follows the surface pattern against the layer's side-area field.
                    BrxFieldCalculationData fieldCalculationDataArea = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiSlabLayerSideArea, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
                    if (fieldCalculationDataArea != null)
                    {
                        fieldCalculationDataArea.ChildFieldDefinitionData = fieldArea;
                        fieldCalculationDataArea.ChildSignFieldDefinitionData = fieldSign;
                        fieldCalculationDataArea.ChildCountFieldDefinitionData = fieldCount;
                        fieldCalculationDataArea.ChildCalculationFilterFieldDefinitionData = fieldSurfaceVOB;
                    }
                    if (fieldArea != null)
                    {
                        fieldArea.Name.set("FieldSideArea", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldArea.UiGroupData = groupData;
                        fieldArea.UiIndex = 11;
                        fieldArea.DataIndex = (int)EFields.kSideArea;
                        fieldArea.UiEditable = true;
                        fieldArea.UiProcessModified = true;
                        fieldArea.UiCanBeOverriden = true;
                        fieldArea.UiProcessCanBeOverriden = true;
                        fieldArea.UiReadOnly = true;
                        fieldArea.UiProcessReadOnly = true;
                        fieldArea.UiValidationArray.add(fieldManager.ValidatorArea);
                        fieldArea.UiUnits = BrxEnums.Units.kArea;
                        fieldArea.UiMultiEdit = true;
                        fieldArea.FieldCalculationData = fieldCalculationDataArea;
                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaSideArea, fieldArea);
                    }

                    BrxFieldDefinitionDataDouble fieldCircumferenc = new BrxFieldDefinitionDataDouble();
                    // Circumference follows the same pattern against the layer's circumference
                    // field and, unlike surface, volume and side area, also shows the
                    // not-available resource when unset.
                    BrxFieldCalculationData fieldCalculationDataCircumferenc = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiSlabLayerCircumference, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
                    if (fieldCalculationDataCircumferenc != null)
                    {
                        fieldCalculationDataCircumferenc.ChildFieldDefinitionData = fieldCircumferenc;
                        fieldCalculationDataCircumferenc.ChildSignFieldDefinitionData = fieldSign;
                        fieldCalculationDataCircumferenc.ChildCountFieldDefinitionData = fieldCount;
                        fieldCalculationDataCircumferenc.ChildCalculationFilterFieldDefinitionData = fieldSurfaceVOB;
                    }
                    if (fieldCircumferenc != null)
                    {
                        fieldCircumferenc.Name.set("FieldCircumference", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                        fieldCircumferenc.UiGroupData = groupData;
                        fieldCircumferenc.UiIndex = 12;
                        fieldCircumferenc.DataIndex = (int)EFields.kCircumference;
                        fieldCircumferenc.UiEditable = true;
                        fieldCircumferenc.UiUnits = BrxEnums.Units.kLength;
                        fieldCircumferenc.UiProcessModified = true;
                        fieldCircumferenc.UiCanBeOverriden = true;
                        fieldCircumferenc.UiProcessCanBeOverriden = true;
                        fieldCircumferenc.UiReadOnly = true;
                        fieldCircumferenc.UiProcessReadOnly = true;
                        fieldCircumferenc.UiProcessNotAvailable = true;
                        fieldCircumferenc.UiShowWhenValueNotSet = strNotAvailableResource;
                        fieldCircumferenc.UiValidationArray.add(fieldManager.ValidatorLength);
                        fieldCircumferenc.FieldCalculationData = fieldCalculationDataCircumferenc;
                        retStat = fieldManager.addFieldDefinition(Fields.kBbiSlabLayerSubareaCircumference, fieldCircumferenc);
                    }
                }
            }
            return retStat;
        }

        /// <summary>
        /// These accessors return the instance's own collections and face, so changes made through
        /// them affect this subarea directly.
        /// </summary>
        public BrxElementIdArray ElementIds => mElementIds;
        public List<BrxSolid> SolidSolids => mSolidSolids;
        public List<BrxFaceData> FacesSideArea => mFacesSideArea;
        public BrxFaceData FaceCircumference => mFaceCircumference;

        /// <summary>
        /// Hides the base createInstance: takes the cached prototype for this data type from
        /// BrxCacheManager and asks it for complete data, which goes through the standard manager
        /// in createNew. Returns null when no prototype is cached or the result is not this type.
        /// </summary>
        public new static BrxFoundationSlabLayerSubareaData createInstance()
        {
            BrxFoundationSlabLayerSubareaData dat = BrxCacheManager.getObject(DataType.kBbiFoundationSlabLayerSubareaData) as BrxFoundationSlabLayerSubareaData;
            if (dat == null)
                return null;

            return dat.createNew(NewDataType.kNewCompleteData) as BrxFoundationSlabLayerSubareaData;
        }
    }
}
