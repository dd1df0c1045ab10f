/*
 * Holds the quantity data of one subarea of a ceiling layer: its Revit element ids, its solids and
 * the faces used to draw side areas and the circumference. Its fields are count, name, sign,
 * thickness, surface, volume, side area, circumference, quantity ids, ignore state and quantity
 * type. The static registerFields describes those fields to the fields manager, and each field's
 * id is kFieldOffset plus its EFields or EFieldsDEU index. Highlighting, selection and the ignore
 * logic reach the owning BrxCeilingLayerData, and through it the BrxCeilingData, by way of the
 * parent data. Property grid edits of the ignore field go through onPropertyModified into
 * handleIgnore, which may show a dialog and apply the choice to matching subareas in other layers.
 */
using System;
using System.Collections.Generic;
using Jalranix.BrxGeometry;
using Autodesk.Revit.DB;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Units = Jalranix.BrxEnums.Units;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Fixes the type's GUID through the Guid attribute, so Type.GUID stays the same for this class
    /// across builds.
    /// </summary>
    [Guid("8E4C077D-E2F8-4BE6-AFFA-D5D4FB97FCE7")]
    public class BrxCeilingLayerSubareaData : BrxQuantityElementBaseData
    {
        /// <summary>
        /// Indices of this data's fields. The fields manager id is kFieldOffset plus the index, so
        /// kIgnore (9) becomes field 278; kNone marks no field.
        /// </summary>
        public enum EFields : int
        {
            kNone = -1,
            kCount = 0, // int
            kName = 1, // string
            kSign = 2, // bool
            kThickness = 3, // double
            kSurface = 4, // double
            kVolume = 5, // double
            kSideArea = 6, // double
            kCircumference = 7, // double
            kQuantityId = 8, // int array
            kIgnore = 9, // bool
            kQuantityType = 10, // int
            kHostQuantityId = 11, // int array
            /// <summary>
            /// kSize is 12, one past kHostQuantityId, and has the same value as
            /// EFieldsDEU.kSurfaceVOB, where the DEU-only fields continue the numbering.
            /// </summary>
            kSize = 12,
            /// <summary>
            /// kFormat takes EFieldsDEU.kSize (14), so the members after it count on from there:
            /// kGrossSurface is 15, kWeight 16, and so on up to kUsableOat at 21. None of these
            /// later members is registered in registerData or registerFields.
            /// </summary>
            kFormat = EFieldsDEU.kSize,
            kGrossSurface,
            kWeight,
            kLength,
            kHatchLine,
            kOverride,
            kRentalOat,
            kUsableOat
        }

        /// <summary>
        /// Indices of the fields that registerData adds only for the BuildingBookStandard.kDeu
        /// standard; they follow kHostQuantityId (11).
        /// </summary>
        public enum EFieldsDEU : int
        {
            kSurfaceVOB = 12, // bool
            kVolumeVOB = 13, // bool
            kSize = 14
        }

        /// <summary>
        /// Added to every EFields or EFieldsDEU index to form the Fields value used by the fields
        /// manager, the property grid and the cell validity checks; for example kThickness gives
        /// 269 + 3 = 272.
        /// </summary>
        private const int kFieldOffset = 269;
        /// <summary>
        /// Values of the kQuantityType field that highlight, process and handleIgnore branch on;
        /// kQuantityTypeSubarea is also set as the MainDataIdValue of that field's definition.
        /// </summary>
        private const int kQuantityTypeSubarea = 3;
        private const int kQuantityTypeVob = 5;

        /// <summary>
        /// Revit elements this subarea belongs to. highlight, process(kSelect) and getDataId read
        /// them, and Dispose(true) disposes the array.
        /// </summary>
        protected readonly BrxElementIdArray mElementIds = new BrxElementIdArray();
        /// <summary>
        /// Solids of the subarea; within this class they are only cleared and refilled by copyFrom
        /// and exposed through SolidSolids.
        /// </summary>
        protected readonly List<BrxSolid> mSolidSolids = new();
        /// <summary>
        /// Side-area faces appended by addFacesSideArea and addFacesSideAreaExtra. Their count
        /// feeds face counting, and their hatch lines feed the kLine highlight.
        /// </summary>
        protected readonly List<BrxFaceData> mFacesSideArea = new();
        /// <summary>
        /// Face whose GridLines are drawn for the kFace highlight; it counts as one face when it
        /// has grid lines.
        /// </summary>
        protected readonly BrxFaceData mFaceCircumference = new BrxFaceData();

        /// <summary>
        /// Each disposal step runs in the finally of the one before, so an exception in DoDispose
        /// or base.Dispose still lets the circumference face and the element id array be disposed.
        /// The order is DoDispose, base, mFaceCircumference, mElementIds.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing == false path only forwards to the base; the member objects are left
            // alone there.
            if (disposing)
            {
                try
                {
                    DoDispose();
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
                            ((IDisposable)mFaceCircumference).Dispose();
                        }
                        finally
                        {
                            try
                            {
                                ((IDisposable)mElementIds).Dispose();
                            }
                            finally { }
                        }
                    }
                }
            }
            else
                base.Dispose(false);
        }

        /// <summary>
        /// Starts from the base result, and only context 5 goes further. In that case a match of
        /// surface, volume, side area, circumference, sign, thickness and ignore turns the result
        /// into 0. Any mismatch, or an obj that is not a subarea, returns the base result
        /// unchanged.
        /// </summary>
        public override int CompareTo(object? obj, int context)
        {
            int iRes = base.CompareTo(obj, context);

            if (context != 5) // no elements id comparison - it can be comapared in another level; temporary added the data comparison into bbLayerSubarea
                return iRes;

            BrxCeilingLayerSubareaData? pSubarea = obj as BrxCeilingLayerSubareaData;

            if (pSubarea is null)
                return iRes;

            // dValue1 holds this object's value and dValue2 the other's. BrxUtilDb.compare decides
            // equality, so the doubles are not tested with ==.
            double dValue1 = 0.0, dValue2 = 0.0;

            #region SurfaceArea
            getFieldValue((int)EFields.kSurface, ref dValue1);
            pSubarea.getFieldValue((int)EFields.kSurface, ref dValue2);

            if (BrxUtilDb.compare(dValue1, dValue2) != CompareStatus.kEquals)
                return iRes;
            #endregion

            #region VolumeField
            getFieldValue((int)EFields.kVolume, ref dValue1);
            pSubarea.getFieldValue((int)EFields.kVolume, ref dValue2);

            if (BrxUtilDb.compare(dValue1, dValue2) != CompareStatus.kEquals)
                return iRes;
            #endregion

            #region SideArea
            getFieldValue((int)EFields.kSideArea, ref dValue1);
            pSubarea.getFieldValue((int)EFields.kSideArea, ref dValue2);

            if (BrxUtilDb.compare(dValue1, dValue2) != CompareStatus.kEquals)
                return iRes;
            #endregion

            #region Circumference
            getFieldValue((int)EFields.kCircumference, ref dValue1);
            pSubarea.getFieldValue((int)EFields.kCircumference, ref dValue2);

            if (BrxUtilDb.compare(dValue1, dValue2) != CompareStatus.kEquals)
                return iRes;
            #endregion

            #region Sign
            // Here bValue2 holds this object's value and bValue1 the other's, the reverse of the
            // doubles; for an equality test the order does not matter. The booleans are mapped to
            // 0 and 1 for compare.
            bool bValue1 = false, bValue2 = false;
            getFieldValue((int)EFields.kSign, ref bValue2);
            pSubarea.getFieldValue((int)EFields.kSign, ref bValue1);

            if (BrxUtilDb.compare(bValue2 == true ? 1 : 0, bValue1 == true ? 1 : 0) != CompareStatus.kEquals)
                return iRes;
            #endregion

            #region Thickness
            getFieldValue((int)EFields.kThickness, ref dValue1);
            pSubarea.getFieldValue((int)EFields.kThickness, ref dValue2);

            if (BrxUtilDb.compare(dValue1, dValue2) != CompareStatus.kEquals)
                return iRes;
            #endregion

            #region Ignore
            getFieldValue((int)EFields.kIgnore, ref bValue2);
            pSubarea.getFieldValue((int)EFields.kIgnore, ref bValue1);
            #endregion

            // Only when all seven fields match is 0 returned. For example, if the base gives -1
            // and every field is equal, the result is 0; if only the ignore flags differ, it stays
            // -1.
            return BrxUtilDb.compare(bValue2 ? 1 : 0, bValue1 ? 1 : 0) == CompareStatus.kEquals ? 0 : iRes;
        }

        /// <summary>
        /// kNewInstance gives an empty object built directly. Any other request asks the standard
        /// manager of the internationalization manager to create
        /// kBbiCompoundCeilingLayerSubareaData, so the active standard decides the concrete object.
        /// The method returns null with a debug message when no manager is set or the created data
        /// is not this type.
        /// </summary>
        public override object? createNew(NewDataType newDataType)
        {
            if (newDataType == NewDataType.kNewInstance)
                return new BrxCeilingLayerSubareaData();

            BrxIData? pData = null;
            // The standard manager is looked up on each call, not kept in the object.
            var pSM = BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (pSM is null)
            {
                BrxUtil.dbgMessage($"{nameof(BrxCeilingLayerSubareaData)}::createInstance; standard manager not set!");
                return null;
            }
            pSM.createData(ref pData, DataType.kBbiCompoundCeilingLayerSubareaData);

            // The type pattern both checks and names the result; a null pData also fails it and
            // returns null.
            if (pData is not BrxCeilingLayerSubareaData pSubareaItem)
            {
                BrxUtil.dbgMessage($"{nameof(BrxCeilingLayerSubareaData)}::createInstance; failed!");
                return null;
            }
            return pSubareaItem;
        }

        /// <summary>
        /// Replaces the element ids, solids, side faces and circumference face with those of obj,
        /// then lets the base copy its own members. If obj is not a BrxCeilingLayerSubareaData,
        /// nothing is copied at all, not even the base members.
        /// </summary>
        public override void copyFrom(object? obj, int context)
        {
            BrxCeilingLayerSubareaData? pData = obj as BrxCeilingLayerSubareaData;

            if (pData != null)
            {
                // Each collection is cleared before it is refilled, so copying twice does not add
                // obj's items twice.
                mElementIds.clear();
                mElementIds.add(pData.mElementIds);
                mSolidSolids.Clear();
                mSolidSolids.AddRange(pData.mSolidSolids);
                mFacesSideArea.Clear();
                mFacesSideArea.AddRange(pData.mFacesSideArea);
                // The circumference face is copied into the existing object, because the field is
                // read-only and cannot be replaced.
                mFaceCircumference.copyFrom(pData.mFaceCircumference);
                // copy members
                base.copyFrom(obj, context);
            }
        }

        /// <summary>
        /// Context 2 returns the Revit element id array itself, not a copy; every other context
        /// returns the base id mnId.
        /// </summary>
        public override object? getDataId(int context)
        {
            if (context == 2)
                return mElementIds;
            return mnId;
        }

        /// <summary>
        /// Rejects a missing context, properties or grid view with kInvalidInput before touching
        /// the UI. It then builds the context menu, lets the base add its properties, and adds
        /// invisible column properties for the field group named in registerFields. The status of
        /// that last step is returned; the base status is not checked.
        /// </summary>
        public override ResultStatus createProperties(BrxPropertiesContext? context)
        {
            if (null == context)
                return ResultStatus.kInvalidInput;

            if (null == context.Properties)
                return ResultStatus.kInvalidInput;

            if (null == context.Properties.DataGridView)
                return ResultStatus.kInvalidInput;

            createContextMenu(context, true, true, true, false, false, false, true);

            base.createProperties(context);

            BrxInvisibleColumnsData pInvisibleData = new BrxInvisibleColumnsData();

            return createInvisiblePropertiesToDialog("FieldGroupBbiCeilingLayerSubarea", context, pInvisibleData);
        }

        /// <summary>
        /// Walks from the changed property up to its grandparent root, which must own a
        /// BrxUiPropertyGridView. Only an edit of the ignore field during the validate phase is
        /// handled here. Every other case, and a validated ignore edit that was not cancelled, goes
        /// on to the base handler.
        /// </summary>
        public override ResultStatus onPropertyModified(BrxPropertyBase? propertyModified, BrxPropertiesContext? context)
        {
            if (null == propertyModified)
                return ResultStatus.kInvalidInput;

            if (null == propertyModified.Parent)
                return ResultStatus.kInvalidInput;

            // The root is two levels up: property, then its parent, then that parent's parent.
            var pRoot = propertyModified.Parent.Parent;

            if (null == pRoot)
                return ResultStatus.kInvalidInput;

            if (null == pRoot.DataGridView)
                return ResultStatus.kInvalidInput;

            if (pRoot.DataGridView is not BrxUiPropertyGridView brxDataGridView)
                return ResultStatus.kInvalidInput;

            // The ignore field's id is 269 + 9 = 278.
            if (propertyModified.DataField == (Fields)(kFieldOffset + (int)EFields.kIgnore))
            {
                // The object being edited is the grid's current data, which must itself be a
                // ceiling layer subarea.
                if (pRoot.CurrentData is not BrxCeilingLayerSubareaData pSubareaData)
                    return ResultStatus.kInvalidInput;

                if (context!.Type == PropertiesContextType.kPropertyModifiedValidate) // validate
                {
                    TaskDialogButtons dlgRes = TaskDialogButtons.kNone;

                    // The grid view's Tag carries the dialog answer from one call to the next. A
                    // choice such as kYesAll or kCancel made for one row is therefore reused for
                    // following rows without asking again.
                    if (brxDataGridView.Tag != null)
                        dlgRes = (TaskDialogButtons)brxDataGridView.Tag;

                    // The ignore value is read from this object, while handleIgnore runs on the
                    // grid's current data with the negated value as the state to apply.
                    bool bIgnore = false;
                    getFieldValue((int)EFields.kIgnore, ref bIgnore);
                    pSubareaData.handleIgnore(!bIgnore, ref dlgRes);
                    // The answer is stored back, even when unchanged, so the next validation call
                    // sees it.
                    brxDataGridView.Tag = dlgRes;

                    // A cancelled dialog aborts the edit, and the base handler is not reached.
                    if (dlgRes == TaskDialogButtons.kCancel)
                        return ResultStatus.kTransactionAborted;
                }
            }

            return base.onPropertyModified(propertyModified, context);
        }

        /// <summary>
        /// Runs the base first and stops on any status other than kOk. Otherwise it adds the
        /// invisible column properties for the same field group that createProperties uses.
        /// </summary>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            ResultStatus eStatus = base.setDataToDialog(context);

            if (eStatus != ResultStatus.kOk)
                return eStatus;

            BrxInvisibleColumnsData pInvisibleData = new BrxInvisibleColumnsData();

            return addInvisiblePropertiesToDialog("FieldGroupBbiCeilingLayerSubarea", context, pInvisibleData);
        }

        /// <summary>
        /// A priority query only answers kSubelementData. Any other call, including one with a null
        /// context, builds a quantity configuration with the twelve international fields and the
        /// two DEU VOB fields. It passes that configuration to the base registerData overload and
        /// then defines the fields through registerFields.
        /// </summary>
        public override void registerData(BrxRegisterContextData? registerContextData)
        {
            if (null != registerContextData && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
                registerContextData.Priority = BrxRegisterContextData.EPriority.kSubelementData;
            else
            {
                Jalranix.CyvivikData.CyvivikQuantityConfigurationData pConfiguration = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();

                if (pConfiguration != null)
                {
                    // International fields run from kCount to kHostQuantityId; kCount, for
                    // example, is 269 + 0 = 269.
                    pConfiguration.addField(BuildingBookStandard.kInternational, (Fields)(kFieldOffset + (int)EFields.kCount));
                    pConfiguration.addField(BuildingBookStandard.kInternational, (Fields)(kFieldOffset + (int)EFields.kName));
                    pConfiguration.addField(BuildingBookStandard.kInternational, (Fields)(kFieldOffset + (int)EFields.kSign));
                    pConfiguration.addField(BuildingBookStandard.kInternational, (Fields)(kFieldOffset + (int)EFields.kThickness));
                    pConfiguration.addField(BuildingBookStandard.kInternational, (Fields)(kFieldOffset + (int)EFields.kSurface));
                    pConfiguration.addField(BuildingBookStandard.kInternational, (Fields)(kFieldOffset + (int)EFields.kVolume));
                    pConfiguration.addField(BuildingBookStandard.kInternational, (Fields)(kFieldOffset + (int)EFields.kSideArea));
                    pConfiguration.addField(BuildingBookStandard.kInternational, (Fields)(kFieldOffset + (int)EFields.kCircumference));
                    pConfiguration.addField(BuildingBookStandard.kInternational, (Fields)(kFieldOffset + (int)EFields.kQuantityId));
                    pConfiguration.addField(BuildingBookStandard.kInternational, (Fields)(kFieldOffset + (int)EFields.kIgnore));
                    pConfiguration.addField(BuildingBookStandard.kInternational, (Fields)(kFieldOffset + (int)EFields.kQuantityType));
                    pConfiguration.addField(BuildingBookStandard.kInternational, (Fields)(kFieldOffset + (int)EFields.kHostQuantityId));

                    // DEU-only fields use EFieldsDEU indices, so kSurfaceVOB gives 269 + 12 = 281
                    // and kVolumeVOB gives 282.
                    pConfiguration.addField(BuildingBookStandard.kDeu, (Fields)(kFieldOffset + (int)EFieldsDEU.kSurfaceVOB));
                    pConfiguration.addField(BuildingBookStandard.kDeu, (Fields)(kFieldOffset + (int)EFieldsDEU.kVolumeVOB));
                }

                // registerFields is called after the configuration is registered, on every
                // non-priority call.
                registerData(registerContextData, pConfiguration);
                registerFields();
            }
        }

        /// <summary>
        /// Works in two modes. With CountFacesForHighlightEnabled it only adds to
        /// TotalCountOfFacesForHighlight and returns kOk. Otherwise, when HighlightElements is set,
        /// it adds element ids, hatch curves or grid lines according to HighlightMethod, lets the
        /// parent layer contribute, and gathers related elements for transparency. Isolation by
        /// object is then handled, and the base highlight runs last unless the method was kElement.
        /// </summary>
        public override ResultStatus highlight(object? obj)
        {
            using CurveArray curve = new CurveArray();

            if (obj is not BrxHighlightContext highlightContext)
                return ResultStatus.kInvalidInput;

            // Counting mode draws nothing; it only reports how many faces a later highlight pass
            // would add.
            if (highlightContext.CountFacesForHighlightEnabled)
            {
                switch (highlightContext.HighlightMethod)
                {
                    case HighlightMethod.kLine:
                        {
                            // Line highlighting draws one set of hatch lines per side face, so
                            // each side face counts once.
                            highlightContext.TotalCountOfFacesForHighlight += mFacesSideArea.Count;
                            return ResultStatus.kOk;
                        }
                    case HighlightMethod.kFace:
                        {
                            // The circumference face counts as one face, and only when it has at
                            // least one grid line.
                            if (null == mFaceCircumference.GridLines)
                                return ResultStatus.kOk;
                            if (mFaceCircumference.GridLines.Size <= 0)
                                return ResultStatus.kOk;

                            highlightContext.TotalCountOfFacesForHighlight += 1;
                            return ResultStatus.kOk;
                        }
                    default:
                        return ResultStatus.kOk;
                }
            }

            // Cleared only by the kElement case, which adds the element ids itself; the base
            // highlight at the end is then skipped.
            bool bHighlightElements = true;

            if (highlightContext.HighlightElements == true)
            {
                switch (highlightContext.HighlightMethod)
                {
                    case HighlightMethod.kElement:
                        {
                            bHighlightElements = false;

                            int iQuantityType = 0;
                            getFieldValue((int)EFields.kQuantityType, ref iQuantityType);

                            if (iQuantityType == kQuantityTypeSubarea) // for subarea elements is based on the data source (Revit elements, for Ceiling ) - otherwise mElementIds in the subarea legend are not valid
                            {
                                // When the parent layer comes from an original part, only that
                                // part's element is highlighted. The break leaves the switch, so
                                // mElementIds is not added.
                                BrxCeilingLayerData? pLayerData = ParentData as BrxCeilingLayerData;

                                if (pLayerData != null)
                                {
                                    if (pLayerData.IsFromOriginalPart == true)
                                    {
                                        highlightContext.ElementIds.add(pLayerData.OriginalPartElement.ElementId);
                                        break; // don't continue with adding elements to highlight
                                    }
                                }
                            }

                            // Null entries in mElementIds are skipped.
                            for (int i = 0; i < mElementIds.Size; i++)
                            {
                                var elem = mElementIds.getElementAt(i);
                                if (elem != null)
                                    highlightContext.ElementIds.add(elem.Id);
                            }

                            break;
                        }
                    case HighlightMethod.kLine:
                        {
                            // The one CurveArray created at the top of the method is reused to
                            // receive each face's hatch lines before they are added to the
                            // context.
                            foreach (var pFace in mFacesSideArea)
                            {
                                pFace.generateHashLines(highlightContext, curve);
                                highlightContext.addCurves(curve, 1);
                            }
                            break;
                        }
                    case HighlightMethod.kFace:
                        {
                            // Without grid lines the kFace case adds nothing.
                            if (null != mFaceCircumference.GridLines)
                                highlightContext.addCurves(mFaceCircumference.GridLines, true, 1);
                            break;
                        }
                }

                // After kLine or kFace, the parent ceiling layer is highlighted with the method
                // set to kUndefined and isolation turned off. Both settings are restored
                // afterwards, so the caller's context comes back unchanged.
                if (highlightContext.HighlightMethod != HighlightMethod.kElement)
                {
                    if (highlightContext.HighlightMethod != HighlightMethod.kUndefined)
                    {
                        if (base.ParentData is BrxCeilingLayerData pParentData)
                        {
                            HighlightMethod tempMethod = highlightContext.HighlightMethod;
                            highlightContext.HighlightMethod = HighlightMethod.kUndefined;
                            bool bIsolateElements = highlightContext.IsolateElements;
                            highlightContext.IsolateElements = false;
                            pParentData.highlight(highlightContext);
                            highlightContext.HighlightMethod = tempMethod;
                            highlightContext.IsolateElements = bIsolateElements;
                        }
                    }
                    else
                    {
                        // For kUndefined, the current transparency ids are copied and the related
                        // elements of each element id are added. The ids that were already present
                        // are then removed, so only the new ones are passed, together with the
                        // context's transparency set, to getElementsForIsolate.
                        using var elementToSetTransparencyIds = new BrxElementIdArray();
                        elementToSetTransparencyIds.copyFrom(highlightContext.ElementToSetTransparencyIds);

                        for (int i = 0; i < mElementIds.Count; i++)
                        {
                            BrxUtil.getRelatedElements(mElementIds.getElementAt(i), true, true, elementToSetTransparencyIds);
                        }

                        elementToSetTransparencyIds.remove(highlightContext.ElementToSetTransparencyIds);
                        BrxBuildingBookManager.instance().getElementsForIsolate(elementToSetTransparencyIds, highlightContext.ElementToSetTransparencyIds);
                    }
                }
            }

            // Isolation by object. When elements are highlighted and the parent is a ceiling
            // layer, the parent is called with HighlightElements switched off for that call and
            // restored afterwards. For kElement the parent's status is returned; for other methods
            // the base highlight's status is returned.
            if (highlightContext.IsolateElements == true && highlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kIsolateByObject)
            {
                if (highlightContext.HighlightElements && base.ParentData is BrxCeilingLayerData pParentData)
                {
                    highlightContext.HighlightElements = false;
                    ResultStatus eRes = pParentData.highlight(highlightContext);
                    highlightContext.HighlightElements = true;

                    if (!bHighlightElements)
                        return eRes;
                    return base.highlight(obj);
                }

                // Without such a parent, or when elements are not highlighted, related elements
                // are gathered into the isolate set the same way as the transparency set above:
                // copy, add, remove what was already there, and pass on only the new ids.
                using var elementToIsolateIds = new BrxElementIdArray();
                elementToIsolateIds.copyFrom((highlightContext.ElementToIsolateIds));

                for (int i = 0; i < mElementIds.Count; i++)
                {
                    BrxUtil.getRelatedElements(mElementIds.getElementAt(i), true, true, elementToIsolateIds);
                }

                elementToIsolateIds.remove(highlightContext.ElementToIsolateIds);
                BrxBuildingBookManager.instance().getElementsForIsolate(elementToIsolateIds, highlightContext.ElementToIsolateIds);
            }

            // The base highlight's status is not passed on; this path always returns kOk.
            if (bHighlightElements)
                base.highlight(obj);
            
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The same data type is requested from the standard manager in createNew, used as the
        /// cache key in createInstance and used as the field group's type in registerFields.
        /// </summary>
        public override DataType getDataType()
        {
            return DataType.kBbiCompoundCeilingLayerSubareaData;
        }

        /// <summary>
        /// Dispatches on processType; process types not listed here end in kOk without any work.
        /// kSelect and both cell validity checks read the quantity type first, and
        /// kContextMenuCreation fills ExtraData.
        /// </summary>
        public override ResultStatus process(ProcessType processType, BrxProcessContextData? context)
        {
            if (processType == ProcessType.kComparing)
            {
                // Comparing only forwards to the base, and the base status is not returned.
                base.process(ProcessType.kComparing, context);
            }
            else if (processType == ProcessType.kSelect)
            {
                // For selection, context.IntValue carries the HighlightMethod; context must not be
                // null here.
                HighlightMethod eMethod = (HighlightMethod)context!.IntValue;
                int iQuantityType = -1;
                getFieldValue((int)EFields.kQuantityType, ref iQuantityType);
                
                // VOB subareas cannot be selected.
                if (iQuantityType == kQuantityTypeVob)
                    return ResultStatus.kNotExecutable;

                // retrieve the corresponding parent element
                if (eMethod == HighlightMethod.kElement)
                {
                    Element? pParent = null;
                    if (iQuantityType == kQuantityTypeSubarea) // mElementIds from subarea are not valid in the case of Ceiling
                    {
                        // The code goes two levels up, from the subarea to its layer and then to
                        // the layer's parent, and selects that parent's Revit element.
                        BrxQuantityElementBaseData? pLayerData = mParentData as BrxQuantityElementBaseData;

                        if (pLayerData == null)
                            return ResultStatus.kInvalidInput;

                        if (pLayerData.ParentData == null)
                            return ResultStatus.kInvalidInput;

                        pLayerData = pLayerData.ParentData as BrxQuantityElementBaseData;

                        pParent = pLayerData!.ElementId.getElement();
                    }
                    else
                    {
                        // The loop leaves pParent at the last element of mElementIds, or null when
                        // the array is empty.
                        for (int iter = 0, iNum = mElementIds.Size; iter < iNum; ++iter)
                            pParent = mElementIds.getElementAt(iter);
                    }
                    
                    // With no element found, selection reports kInvalidData; otherwise it falls
                    // through to kOk.
                    if (pParent is null)
                        return ResultStatus.kInvalidData;
                }
                else
                    return base.process(ProcessType.kSelect, context);
            }
            else if (processType == ProcessType.kExpressionCellValidity)
            {
                // Expression cell validity writes 1 or 0 into context.IntValue. VOB subareas get 0
                // for every field; other types get 1 only for thickness, volume, surface, side
                // area and circumference.
                int iQuantityType = -1;
                ResultStatus eTmpStatus = getFieldValue((int)EFields.kQuantityType, ref iQuantityType);
                // A failed read of the quantity type is returned as the result, and IntValue is
                // left untouched.
                if (eTmpStatus != ResultStatus.kOk)
                    return eTmpStatus;

                if (iQuantityType == kQuantityTypeVob)
                {
                    context!.IntValue = 0;
                }
                else
                {
                    if (null == context)
                        return ResultStatus.kInvalidInput;

                    BrxFieldDefinitionData? pFieldDefinitionData = context.FieldDefinitionData;
                    if (null == pFieldDefinitionData)
                        return ResultStatus.kInvalidInput;

                    // The fields are compared as full ids, that is kFieldOffset plus the index,
                    // because DataField holds the registered id.
                    var eField = pFieldDefinitionData.DataField;
                    switch (eField)
                    {
                        case (Fields)(kFieldOffset + (int)EFields.kThickness):
                        case (Fields)(kFieldOffset + (int)EFields.kVolume):
                        case (Fields)(kFieldOffset + (int)EFields.kSurface):
                        case (Fields)(kFieldOffset + (int)EFields.kSideArea):
                        case (Fields)(kFieldOffset + (int)EFields.kCircumference):
                            {
                                context.IntValue = 1; // editable
                            }
                            break;
                        default:
                            {
                                context.IntValue = 0; // not editable
                            }
                            break;
                    }
                }
            }
            else if (processType == ProcessType.kComparisonCellValidity)
            {
                // Comparison cell validity sets IntValue by quantity type: VOB enables only
                // thickness, and subarea enables only ignore. Any other quantity type leaves
                // IntValue as it came in.
                int iQuantityType = -1;

                if (null == context)
                    return ResultStatus.kInvalidInput;

                BrxFieldDefinitionData? pFieldDefinitionData = context.FieldDefinitionData;
                if (null == pFieldDefinitionData)
                    return ResultStatus.kInvalidInput;

                var eField = pFieldDefinitionData.DataField;
                var eTmpStatus = getFieldValue((int)EFields.kQuantityType, ref iQuantityType);

                if (eTmpStatus != ResultStatus.kOk)
                    return eTmpStatus;

                // In the VOB case thickness is the only field marked 1; all others get 0.
                if (iQuantityType == kQuantityTypeVob)
                {
                    switch (eField)
                    {
                        case (Fields)(kFieldOffset + (int)EFields.kThickness):
                            context.IntValue = 1;
                            break;
                        default:
                            context.IntValue = 0;
                            break;
                    }
                }
                else if (iQuantityType == kQuantityTypeSubarea)
                {
                    switch (eField)
                    {
                        case (Fields)(kFieldOffset + (int)EFields.kIgnore):
                            context.IntValue = 1;
                            break;
                        default:
                            context.IntValue = 0;
                            break;
                    }
                }

                double dValue = -1.0;
                // Surface is read for every field, so a failed read returns that status even when
                // the cell is not the surface cell.
                eTmpStatus = getFieldValue((int)EFields.kSurface, ref dValue);
                if (eTmpStatus != ResultStatus.kOk)
                    return eTmpStatus;
                // The surface cell is then set to 1 when the stored surface compares equal to
                // -9999.0, overriding the choice made above.
                if (eField == (Fields)(kFieldOffset + (int)EFields.kSurface))
                {
                    if (BrxUtilDb.compare(dValue, -9999.0) == CompareStatus.kEquals)
                        context.IntValue = 1;
                }
            }
            else if (processType == ProcessType.kContextMenuCreation)
            {
                // ExtraData for the context menu holds 5 and 1 always, then 4 only when FoundData
                // is set, then 8 and 15; the values are handed over as they are.
                BrxIntArray pExtraData = new BrxIntArray();
                pExtraData.Add(5);
                pExtraData.Add(1);

                if (context!.FoundData)
                    pExtraData.Add(4);

                pExtraData.Add(8);
                pExtraData.Add(15);
                context.ExtraData = pExtraData;
            }

            return ResultStatus.kOk;
        }
        
        /// <summary>
        /// Maps general indices 477, 480, 483 and 507 to surface, volume, side area and
        /// circumference; any other index gives kNotImplementedYet.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {
            if (nIndex == 477)
                return getFieldValueExt((int)EFields.kSurface, ref dValue);
            else if (nIndex == 480)
                return getFieldValueExt((int)EFields.kVolume, ref dValue);
            else if (nIndex == 483)
                return getFieldValueExt((int)EFields.kSideArea, ref dValue);
            else if (nIndex == 507)
                return getFieldValueExt((int)EFields.kCircumference, ref dValue);

            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Index 490 maps to the quantity type; every other index gives kNotImplementedYet.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref int dValue)
        {
            if (nIndex == 490)
                return getFieldValueExt((int)EFields.kQuantityType, ref dValue);
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Index 484 maps to the ignore flag; every other index gives kNotImplementedYet.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            if (nIndex == 484)
                return getFieldValueExt((int)EFields.kIgnore, ref bValue);
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Turns the curve loops of one side face into a BrxFaceData and appends it to
        /// mFacesSideArea. The loops are converted to lines and arcs, sorted into loops, oriented
        /// and then joined where collinear, in that order, and each step works on the result of the
        /// one before. Only a null faceArray is rejected.
        /// </summary>
        public ResultStatus addFacesSideArea(CurveArrArray? faceArray, Curve curve, XYZ normal)
        {
            if (faceArray is null)
                return ResultStatus.kInvalidInput;

            BrxGeometryUtils.convertCurveArrayToLinesAndArcs(faceArray);
            BrxGeometryUtils.getCurveLoops(faceArray, true);
            BrxGeometryUtils.orientCurves(faceArray);

            // joinCollinearCurves takes the outer curve by ref, so it is given a clone; the face
            // still stores the curve passed in, not the clone.
            Curve outerCurve = curve.Clone();

            BrxGeometryUtils.joinCollinearCurves(faceArray, true, true, ref outerCurve);
            var pFaceData = new BrxFaceData();

            // All loops go into the same face data; null entries are skipped.
            foreach (CurveArray? innerArr in faceArray)
            {
                if (innerArr is null)
                    continue;

                pFaceData.addLoop(innerArr);
            }

            pFaceData.Curve = curve;
            // The normal is stored at unit length.
            pFaceData.Normal = normal.Normalize();
            mFacesSideArea.Add(pFaceData);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Each non-null curve array becomes its own face data that holds only GridLines, and a
        /// given Revit face adds one more face data built by setGeometry. Both inputs may be null,
        /// in which case nothing is added and kOk is still returned.
        /// </summary>
        public ResultStatus addFacesSideAreaExtra(CurveArrArray? curves, Face? face)
        {
            if (curves != null)
            {
                foreach (CurveArray? pCurves in curves)
                {
                    if (pCurves is null)
                        continue;

                    var pFaceData = new BrxFaceData();
                    if (null == pFaceData)
                        continue;

                    pFaceData.GridLines = pCurves;
                    mFacesSideArea.Add(pFaceData);
                }
            }

            if (face != null)
            {
                var pFaceData = new BrxFaceData();
                if (null == pFaceData)
                    return ResultStatus.kInvalidInput;

                pFaceData.setGeometry(face);
                mFacesSideArea.Add(pFaceData);
            }
            
            return ResultStatus.kOk;
        }
        
        /// <summary>
        /// Defines the field group and every field of this data with the fields manager. DataIndex
        /// matches the EFields or EFieldsDEU index, UiIndex sets the column order, and the Ui flags
        /// control editing, read-only state and validation. Each addFieldDefinition result
        /// overwrites status, so only the last one, for circumference, is returned. Surface,
        /// volume, side area and circumference also get calculation data tied to the count, sign
        /// and a VOB filter field.
        /// </summary>
        public static ResultStatus registerFields()
        {
            ResultStatus status = ResultStatus.kOk;
            var pFieldsManager = BrxFieldsManager.instance();
            var pEnumHandleData = new BrxBuildingPartTypeEnumHandleData();

            var pResStr = new BrxStringResource();
            if (pResStr is null)
                return ResultStatus.kInvalidInput;

            // Shared text for values that are not set; thickness, host quantity id and
            // circumference use it.
            pResStr.set("StrValueNotAvailable", true, Modules.kBaseUi, Culture.kNeutral);

            if (null == pFieldsManager)
                return ResultStatus.kInvalidInput;

            var pGroupDefinitionData = new BrxFieldDefinitionGroupData();
            if (pGroupDefinitionData != null)
            {
                // This group name must match the one passed in createProperties and
                // setDataToDialog, or the invisible column properties are not found.
                pGroupDefinitionData.Name.set("FieldGroupBbiCeilingLayerSubarea", false, Modules.kNone, Culture.kLast);
                pGroupDefinitionData.Index = 0;
                status = pFieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiCompoundCeilingLayerSubarea, DataType.kBbiCompoundCeilingLayerSubareaData, pGroupDefinitionData);

                // Count field: DataIndex 0 and first column; it cannot be hidden.
                var pFieldDefinitionData = new BrxFieldDefinitionDataInteger();
                if (pFieldDefinitionData != null)
                {
                    pFieldDefinitionData.Name.set("FieldCount", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionData.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionData.UiIndex = 1;
                    pFieldDefinitionData.DataIndex = 0;
                    pFieldDefinitionData.UiEditable = true;
                    pFieldDefinitionData.UIColumnCanBeHidden = false;

                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFields.kCount), pFieldDefinitionData);
                }
                // Name field: DataIndex 1 and second column, with multi-edit allowed.
                var pFieldDefinitionDataString = new BrxFieldDefinitionDataString();
                if (pFieldDefinitionDataString != null)
                {
                    pFieldDefinitionDataString.Name.set("FieldElement", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionDataString.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionDataString.UiIndex = 2;
                    pFieldDefinitionDataString.DataIndex = 1;
                    pFieldDefinitionDataString.UiEditable = true;
                    pFieldDefinitionDataString.UiProcessModified = false;
                    pFieldDefinitionDataString.UiReadOnly = false;
                    pFieldDefinitionDataString.UiProcessReadOnly = true;
                    pFieldDefinitionDataString.UiMultiEdit = true;
                    pFieldDefinitionDataString.UIColumnCanBeHidden = false;
                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFields.kName), pFieldDefinitionDataString);
                }

                // Sign field, shown in sign format. The four measure calculations below reuse this
                // definition as their sign field, so it must exist before them.
                var pFieldDefinitionDataBool = new BrxFieldDefinitionDataBoolean();
                if (pFieldDefinitionDataBool != null)
                {
                    pFieldDefinitionDataBool.Name.set("FieldSign", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionDataBool.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionDataBool.UiIndex = 3;
                    pFieldDefinitionDataBool.DataIndex = 2;
                    pFieldDefinitionDataBool.UiEditable = true;
                    pFieldDefinitionDataBool.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kSign;
                    pFieldDefinitionDataBool.UiReadOnly = false;
                    pFieldDefinitionDataBool.UiProcessReadOnly = true;
                    pFieldDefinitionDataBool.UiMultiEdit = true;
                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFields.kSign), pFieldDefinitionDataBool);
                }

                // Thickness field: column 6, read-only and length validated. When filtered it
                // shows the "Variable" text, and UIFilterMask is -2.0.
                var pFieldDefinitionDataDouble = new BrxFieldDefinitionDataDouble();

                if (pFieldDefinitionDataDouble != null)
                {
                    pFieldDefinitionDataDouble.Name.set("FieldThickness", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionDataDouble.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionDataDouble.UiIndex = 6;
                    pFieldDefinitionDataDouble.DataIndex = 3;
                    pFieldDefinitionDataDouble.UiEditable = true;
                    pFieldDefinitionDataDouble.UiProcessNotAvailable = true;
                    pFieldDefinitionDataDouble.UiUnits = Units.kLength;
                    pFieldDefinitionDataDouble.UiFilterValue = true;
                    pFieldDefinitionDataDouble.UiProcessModified = true;
                    pFieldDefinitionDataDouble.UiCanBeOverriden = true;
                    pFieldDefinitionDataDouble.UiReadOnly = true;
                    pFieldDefinitionDataDouble.UiProcessReadOnly = true;
                    pFieldDefinitionDataDouble.UIFilterMask = -2.0;

                    pFieldDefinitionDataDouble.UiShowWhenValueNotSet = pResStr;
                    pFieldDefinitionDataDouble.UiValidationArray.add(pFieldsManager.ValidatorLength);

                    BrxStringResource? pResStr2 = new BrxStringResource();
                    if (pResStr2 is null)
                        return ResultStatus.kInvalidInput;

                    pResStr2.set("Variable", true, Modules.kBrxBase, Culture.kNeutral);

                    pFieldDefinitionDataDouble.UiShowWhenFilteredValue = pResStr2;

                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFields.kThickness), pFieldDefinitionDataDouble);
                }
                // Quantity id list kept sorted. handleIgnore compares these lists by their
                // ToString text to find the same subarea in other layers.
                var pFieldDefinitionDataStringArray = new BrxFieldDefinitionDataIntegerArray();
                if (pFieldDefinitionDataStringArray != null)
                {
                    pFieldDefinitionDataStringArray.Name.set("FieldQuantityId", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionDataStringArray.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionDataStringArray.UiIndex = 14;
                    pFieldDefinitionDataStringArray.DataIndex = 8;
                    pFieldDefinitionDataStringArray.UiEditable = true;
                    pFieldDefinitionDataStringArray.Sorted = true;
                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFields.kQuantityId), pFieldDefinitionDataStringArray);
                }
                // Ignore field: yes/no format, boolean validated and multi-editable.
                var pFieldDefinitionDataBool2 = new BrxFieldDefinitionDataBoolean();
                if (pFieldDefinitionDataBool2 != null)
                {
                    pFieldDefinitionDataBool2.Name.set("FieldIgnore", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionDataBool2.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionDataBool2.UiIndex = 15;
                    pFieldDefinitionDataBool2.DataIndex = 9;
                    pFieldDefinitionDataBool2.UiEditable = true;
                    pFieldDefinitionDataBool2.UiReadOnly = false;
                    pFieldDefinitionDataBool2.UiProcessModified = true;
                    pFieldDefinitionDataBool2.UiProcessReadOnly = true;
                    pFieldDefinitionDataBool2.UiProcessNotAvailable = true;
                    pFieldDefinitionDataBool2.UiMultiEdit = true;
                    pFieldDefinitionDataBool2.UiValidationArray.add(pFieldsManager.ValidatorBool);
                    pFieldDefinitionDataBool2.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kYesNo;
                    pFieldDefinitionDataBool2.UIColumnCanBeHidden = false;
                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFields.kIgnore), pFieldDefinitionDataBool2);

                    // The ignore definition is also stored on the group as its ignore field.
                    pGroupDefinitionData.IgnoreFieldDefinitionData = pFieldDefinitionDataBool2;
                }

                // Quantity type is shown as an enum item through the building part type enum
                // handler.
                var pFieldDefinitionDataInt = new BrxFieldDefinitionDataInteger();
                if (pFieldDefinitionDataInt != null)
                {
                    pFieldDefinitionDataInt.Name.set("FieldQuantityType", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionDataInt.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionDataInt.UiIndex = 16;
                    pFieldDefinitionDataInt.DataIndex = 10;
                    pFieldDefinitionDataInt.UiEditable = true;
                    pFieldDefinitionDataInt.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kEnumItem;
                    pFieldDefinitionDataInt.EnumHandleData = pEnumHandleData;

                    // kQuantityTypeSubarea (3) becomes the main data id value, and the field
                    // becomes the group's child data type field.
                    pFieldDefinitionDataInt.MainDataIdValue = kQuantityTypeSubarea;
                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFields.kQuantityType), pFieldDefinitionDataInt);

                    pGroupDefinitionData.ChildDataTypeFieldDefinitionData = pFieldDefinitionDataInt;
                }

                // Host quantity ids are not editable and show the not-available text when unset.
                BrxFieldDefinitionDataIntegerArray pFieldDefinitionDataHostQuantityId = new BrxFieldDefinitionDataIntegerArray();

                if (pFieldDefinitionDataHostQuantityId != null)
                {
                    pFieldDefinitionDataHostQuantityId.Name.set("FieldHostQuantityId", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionDataHostQuantityId.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionDataHostQuantityId.UiIndex = 17;
                    pFieldDefinitionDataHostQuantityId.DataIndex = 11;
                    pFieldDefinitionDataHostQuantityId.UiEditable = false;
                    pFieldDefinitionDataHostQuantityId.UiShowWhenValueNotSet = pResStr;
                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFields.kHostQuantityId), pFieldDefinitionDataHostQuantityId);
                }

                // The two VOB flags, in columns 8 and 10, are DEU fields. SurfaceVOB filters the
                // surface, side area and circumference calculations, and VolumeVOB filters the
                // volume calculation.
                BrxFieldDefinitionDataBoolean? pFieldDefinitionSurfaceVOB = new BrxFieldDefinitionDataBoolean();
                if (pFieldDefinitionSurfaceVOB != null)
                {
                    pFieldDefinitionSurfaceVOB.Name.set("FieldSurfaceVOB", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionSurfaceVOB.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionSurfaceVOB.UiIndex = 8;
                    pFieldDefinitionSurfaceVOB.DataIndex = 12;
                    pFieldDefinitionSurfaceVOB.UiEditable = true;
                    pFieldDefinitionSurfaceVOB.UiReadOnly = false;
                    pFieldDefinitionSurfaceVOB.UiProcessReadOnly = true;
                    pFieldDefinitionSurfaceVOB.UiMultiEdit = true;
                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFieldsDEU.kSurfaceVOB), pFieldDefinitionSurfaceVOB);
                }

                BrxFieldDefinitionDataBoolean? pFieldDefinitionVolumeVOB = new BrxFieldDefinitionDataBoolean();
                if (pFieldDefinitionVolumeVOB != null)
                {
                    pFieldDefinitionVolumeVOB.Name.set("FieldVolumeVOB", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionVolumeVOB.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionVolumeVOB.UiIndex = 10;
                    pFieldDefinitionVolumeVOB.DataIndex = 13;
                    pFieldDefinitionVolumeVOB.UiEditable = true;
                    pFieldDefinitionVolumeVOB.UiReadOnly = false;
                    pFieldDefinitionVolumeVOB.UiProcessReadOnly = true;
                    pFieldDefinitionVolumeVOB.UiMultiEdit = true;
                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFieldsDEU.kVolumeVOB), pFieldDefinitionVolumeVOB);
                }

                // The count, sign and filter definitions come from the variables set above, so
                // those must be created before this point; the same holds for the three
                // calculations that follow.
                var pFieldDefinitionDouble = new BrxFieldDefinitionDataDouble();
                var pFieldCalculation = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiCeilingLayerSubareaSurface, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
                if (pFieldCalculation != null)
                {
                    pFieldCalculation.ChildFieldDefinitionData = pFieldDefinitionDouble;
                    pFieldCalculation.ChildSignFieldDefinitionData = pFieldDefinitionDataBool;
                    pFieldCalculation.ChildCountFieldDefinitionData = pFieldDefinitionData;
                    pFieldCalculation.ChildCalculationFilterFieldDefinitionData = pFieldDefinitionSurfaceVOB;
                }

                if (pFieldDefinitionDouble != null)
                {
                    pFieldDefinitionDouble.Name.set("FieldSurface", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionDouble.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionDouble.UiIndex = 7;
                    pFieldDefinitionDouble.DataIndex = 4;
                    pFieldDefinitionDouble.UiEditable = true;
                    pFieldDefinitionDouble.UiProcessModified = true;
                    pFieldDefinitionDouble.UiCanBeOverriden = true;
                    pFieldDefinitionDouble.UiProcessCanBeOverriden = true;
                    pFieldDefinitionDouble.UiReadOnly = true;
                    pFieldDefinitionDouble.UiProcessReadOnly = true;
                    pFieldDefinitionDouble.UiProcessNotAvailable = true;
                    pFieldDefinitionDouble.UiValidationArray.add(pFieldsManager.ValidatorArea);
                    pFieldDefinitionDouble.UiUnits = Units.kArea;
                    pFieldDefinitionDouble.UiMultiEdit = true;
                    pFieldDefinitionDouble.FieldCalculationData = pFieldCalculation;
                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFields.kSurface), pFieldDefinitionDouble);
                }

                // Volume follows the surface pattern but is filtered by the VolumeVOB flag and
                // uses volume units and the volume validator.
                BrxFieldDefinitionDataDouble? pFieldDefinitionDataDouble2 = new BrxFieldDefinitionDataDouble();
                var pFieldCalculation2 = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiCeilingLayerSubareaVolume, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
                if (pFieldCalculation2 != null)
                {
                    pFieldCalculation2.ChildFieldDefinitionData = pFieldDefinitionDataDouble2;
                    pFieldCalculation2.ChildSignFieldDefinitionData = pFieldDefinitionDataBool;
                    pFieldCalculation2.ChildCountFieldDefinitionData = pFieldDefinitionData;
                    pFieldCalculation2.ChildCalculationFilterFieldDefinitionData = pFieldDefinitionVolumeVOB;
                }

                if (pFieldDefinitionDataDouble2 != null)
                {
                    pFieldDefinitionDataDouble2.Name.set("FieldVolume", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionDataDouble2.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionDataDouble2.UiIndex = 9;
                    pFieldDefinitionDataDouble2.DataIndex = 5;
                    pFieldDefinitionDataDouble2.UiEditable = true;
                    pFieldDefinitionDataDouble2.UiProcessModified = true;
                    pFieldDefinitionDataDouble2.UiCanBeOverriden = true;
                    pFieldDefinitionDataDouble2.UiProcessCanBeOverriden = true;
                    pFieldDefinitionDataDouble2.UiReadOnly = true;
                    pFieldDefinitionDataDouble2.UiProcessReadOnly = true;
                    pFieldDefinitionDataDouble2.UiValidationArray.add(pFieldsManager.ValidatorVolume);
                    pFieldDefinitionDataDouble2.UiUnits = Units.kVolume;
                    pFieldDefinitionDataDouble2.UiMultiEdit = true;
                    pFieldDefinitionDataDouble2.FieldCalculationData = pFieldCalculation2;
                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFields.kVolume), pFieldDefinitionDataDouble2);
                }

                // Side area uses area units and, like surface, is filtered by SurfaceVOB.
                BrxFieldDefinitionDataDouble? pFieldDefinitionDataDouble3 = new BrxFieldDefinitionDataDouble();
                var pFieldCalculation3 = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiCeilingLayerSubareaSideArea, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
                if (pFieldCalculation3 != null)
                {
                    pFieldCalculation3.ChildFieldDefinitionData = pFieldDefinitionDataDouble3;
                    pFieldCalculation3.ChildSignFieldDefinitionData = pFieldDefinitionDataBool;
                    pFieldCalculation3.ChildCountFieldDefinitionData = pFieldDefinitionData;
                    pFieldCalculation3.ChildCalculationFilterFieldDefinitionData = pFieldDefinitionSurfaceVOB;
                }

                if (pFieldDefinitionDataDouble3 != null)
                {
                    pFieldDefinitionDataDouble3.Name.set("FieldSideArea", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionDataDouble3.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionDataDouble3.UiIndex = 11;
                    pFieldDefinitionDataDouble3.DataIndex = 6;
                    pFieldDefinitionDataDouble3.UiEditable = true;
                    pFieldDefinitionDataDouble3.UiProcessModified = true;
                    pFieldDefinitionDataDouble3.UiCanBeOverriden = true;
                    pFieldDefinitionDataDouble3.UiProcessCanBeOverriden = true;
                    pFieldDefinitionDataDouble3.UiReadOnly = true;
                    pFieldDefinitionDataDouble3.UiProcessReadOnly = true;
                    pFieldDefinitionDataDouble3.UiValidationArray.add(pFieldsManager.ValidatorArea);
                    pFieldDefinitionDataDouble3.UiUnits = Units.kArea;
                    pFieldDefinitionDataDouble3.UiMultiEdit = true;
                    pFieldDefinitionDataDouble3.FieldCalculationData = pFieldCalculation3;
                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFields.kSideArea), pFieldDefinitionDataDouble3);
                }

                // Circumference uses length units and the SurfaceVOB filter, and shows the
                // not-available text when unset.
                BrxFieldDefinitionDataDouble? pFieldDefinitionDataDouble4 = new BrxFieldDefinitionDataDouble();
                var pFieldCalculation4 = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiCeilingLayerSubareaCircumference, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
                if (pFieldCalculation4 != null)
                {
                    pFieldCalculation4.ChildFieldDefinitionData = pFieldDefinitionDataDouble4;
                    pFieldCalculation4.ChildSignFieldDefinitionData = pFieldDefinitionDataBool;
                    pFieldCalculation4.ChildCountFieldDefinitionData = pFieldDefinitionData;
                    pFieldCalculation4.ChildCalculationFilterFieldDefinitionData = pFieldDefinitionSurfaceVOB;
                }

                if (pFieldDefinitionDataDouble4 != null)
                {
                    pFieldDefinitionDataDouble4.Name.set("FieldCircumference", true, Modules.kBaseUi, Culture.kNeutral);
                    pFieldDefinitionDataDouble4.UiGroupData = pGroupDefinitionData;
                    pFieldDefinitionDataDouble4.UiIndex = 12;
                    pFieldDefinitionDataDouble4.DataIndex = 7;
                    pFieldDefinitionDataDouble4.UiEditable = true;
                    pFieldDefinitionDataDouble4.UiUnits = Units.kLength;
                    pFieldDefinitionDataDouble4.UiProcessModified = true;
                    pFieldDefinitionDataDouble4.UiCanBeOverriden = true;
                    pFieldDefinitionDataDouble4.UiProcessCanBeOverriden = true;
                    pFieldDefinitionDataDouble4.UiReadOnly = true;
                    pFieldDefinitionDataDouble4.UiProcessReadOnly = true;
                    pFieldDefinitionDataDouble4.UiProcessNotAvailable = true;
                    pFieldDefinitionDataDouble4.UiShowWhenValueNotSet = pResStr;
                    pFieldDefinitionDataDouble4.UiValidationArray.add(pFieldsManager.ValidatorLength);
                    pFieldDefinitionDataDouble4.FieldCalculationData = pFieldCalculation4;
                    status = pFieldsManager.addFieldDefinition((Fields)(kFieldOffset + (int)EFields.kCircumference), pFieldDefinitionDataDouble4);
                }
            }
            return status;
        }

        /// <summary>
        /// Uses the cached prototype for this data type as a factory. It returns null when the
        /// cache holds nothing or an object of another type; otherwise it asks the prototype for
        /// complete data through createNew, which goes through the standard manager.
        /// </summary>
        public static BrxCeilingLayerSubareaData? createInstance()
        {
            if (BrxCacheManager.getObject(DataType.kBbiCompoundCeilingLayerSubareaData) is not BrxCeilingLayerSubareaData pCachedSubarea)
                return null;

            return pCachedSubarea.createNew(NewDataType.kNewCompleteData) as BrxCeilingLayerSubareaData;
        }
        
        /// <summary>
        /// These return the internal objects themselves, so callers that change them change this
        /// subarea. ElementIds is never null despite its nullable type, because the field is
        /// read-only and initialized.
        /// </summary>
        public BrxElementIdArray? ElementIds => mElementIds;
        public List<BrxSolid> SolidSolids => mSolidSolids;
        public List<BrxFaceData> FacesSideArea => mFacesSideArea;
        public BrxFaceData FaceCircumference => mFaceCircumference;
        
        /// <summary>
        /// Applies an ignore or consider choice across the ceiling. It climbs from this subarea to
        /// its layer and ceiling, reads the ceiling's layers (field 1) and each layer's subareas
        /// (field 1), and counts the layers that hold a subarea whose quantity id text equals this
        /// one's. With more than one such layer it may ask the user, and on kYesAll it sets kIgnore
        /// to bIgnore on every matching subarea. dlgRes is both input and output, so a remembered
        /// answer is reused.
        /// </summary>
        protected ResultStatus handleIgnore([MarshalAs(UnmanagedType.U1)] bool bIgnore, ref TaskDialogButtons dlgRes)
        {
            // The dialog texts come from the kBrxBase resources; without a resource manager the
            // method stops with kInvalidInput.
            BrxResourceManager pRM = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);

            if (null == pRM)
                return ResultStatus.kInvalidInput;

            BrxCeilingLayerData? pBuildingPart = mParentData as BrxCeilingLayerData;

            if (null == pBuildingPart)
                return ResultStatus.kInvalidInput;

            BrxCeilingData? pCeiling = pBuildingPart.ParentData as BrxCeilingData;

            if (null == pCeiling)
                return ResultStatus.kInvalidInput;

            int iQuantityType = -1;
            getFieldValue((int)EFields.kQuantityType, ref iQuantityType);

            // VOB subareas are left unchanged and report kOk.
            if (iQuantityType == kQuantityTypeVob)
                return ResultStatus.kOk;

            BrxQuantityDataArray? pParentDataArray = null;
            BrxQuantityDataArray? pParentInDataArray = null;
            ResultStatus eTmpStatus = pCeiling.getFieldValue(1, ref pParentDataArray);
            if (pParentDataArray is not null && pParentDataArray.size() <= 1) // only one component (one an only one subarea per CL is allowed) => ignore has no sense
                return eTmpStatus;

            int iCntSubareaFound = 0;

            BrxIntArray? pSubAreaElementIds = null;
            BrxIntArray? pTmpSubuareaElementIds = null;
            // The quantity ids of this subarea are the key used to recognise the same subarea in
            // other layers.
            eTmpStatus = getFieldValue((int)EFields.kQuantityId, ref pSubAreaElementIds);
            if (null == pSubAreaElementIds)
                return ResultStatus.kInvalidInput;

            int i, j, k, n, iSize, iSizeIn;
            for (i = 0, iSize = pParentDataArray!.size(); i < iSize; ++i)
            {
                pBuildingPart = pParentDataArray.getAt(i) as BrxCeilingLayerData;
                if (null == pBuildingPart)
                    continue;

                eTmpStatus = pBuildingPart.getFieldValue(1, ref pParentInDataArray);
                if (pParentInDataArray is null)
                    continue;

                for (j = 0, iSizeIn = pParentInDataArray.size(); j < iSizeIn; ++j)
                {
                    var pTmpSubareaData = pParentInDataArray.getAt(j) as BrxCeilingLayerSubareaData;
                    if (null == pTmpSubareaData)
                        continue;

                    eTmpStatus = pTmpSubareaData.getFieldValue((int)EFields.kQuantityId, ref pTmpSubuareaElementIds);

                    if (null == pTmpSubuareaElementIds)
                        return ResultStatus.kInvalidInput; // as the array is not empty, it should have always some contents, an object has to be created to keep the right order

                    // Two subareas match when their quantity id arrays give the same text. The
                    // break counts each layer at most once.
                    if (0 == string.Compare(pSubAreaElementIds.ToString(), pTmpSubuareaElementIds.ToString()))
                    {
                        ++iCntSubareaFound;
                        break;
                    }
                    
                }

                // Example: with three layers where the first two each hold a matching subarea, the
                // count reaches 2 after the second layer and the search stops.
                if (iCntSubareaFound > 1)
                    break; // no reason to continue iteration
            }

            if (iCntSubareaFound > 1)
            {
                // An answer kept from an earlier call (kYesAll, kNo or kCancel) is reused without
                // a dialog; any other value, including kNone, shows the dialog.
                switch (dlgRes)
                {
                    case TaskDialogButtons.kYesAll:
                        break;
                    case TaskDialogButtons.kNo:
                        break;
                    case TaskDialogButtons.kCancel:
                        break;
                    default:
                        dlgRes = TaskDialogButtons.kNone;
                        // bIgnore only picks which set of resource strings the dialog shows; the
                        // rest of the call is the same for both.
                        if (bIgnore)
                        {
                            dlgRes = BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(), pRM.getString("TaskDialog_Title_IgnoreSubarea"),
                                                                                                pRM.getString("TaskDialog_IgnoreSubarea_MainInstructions"), null, TaskDialogButtons.kNo,
                                                                                                pRM.getString("TaskDialog_IgnoreSubareaAllComponents"),
                                                                                                pRM.getString("TaskDialog_IgnoreSubareaAllComponentsDetailed"),
                                                                                                pRM.getString("TaskDialog_IgnoreSubareaThisComponent"),
                                                                                                pRM.getString("TaskDialog_IgnoreSubareaThisComponentDetailed"),
                                                                                                null, null, null, null, TaskDialogButtons.kCancel);
                        }
                        else
                        {
                            dlgRes = BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(), pRM.getString("TaskDialog_Title_ConsiderSubarea"),
                                                                                                pRM.getString("TaskDialog_ConsiderSubarea_MainInstructions"), null, TaskDialogButtons.kNo,
                                                                                                pRM.getString("TaskDialog_ConsiderSubareaAllComponents"),
                                                                                                pRM.getString("TaskDialog_ConsiderSubareaAllComponentsDetailed"),
                                                                                                pRM.getString("TaskDialog_ConsiderSubareaThisComponent"),
                                                                                                pRM.getString("TaskDialog_ConsiderSubareaThisComponentDetailed"),
                                                                                                null, null, null, null, TaskDialogButtons.kCancel);
                        }
                        break;
                }

                // Only kYesAll spreads the new state to the matching subareas; any other answer
                // changes nothing in this method.
                if (TaskDialogButtons.kYesAll == dlgRes)
                {
                    // The ids are read again before the second pass over all layers.
                    eTmpStatus = getFieldValue((int)EFields.kQuantityId, ref pSubAreaElementIds);
                    if (null == pSubAreaElementIds)
                        return ResultStatus.kInvalidInput;

                    for (i = 0, iSize = pParentDataArray.size(); i < iSize; ++i)
                    {
                        pBuildingPart = pParentDataArray.getAt(i) as BrxCeilingLayerData;
                        if (null == pBuildingPart)
                            continue;

                        eTmpStatus = pBuildingPart.getFieldValue(1, ref pParentInDataArray);
                        if (pParentInDataArray is null)
                            continue;

                        for (k = 0, n = pParentInDataArray.size(); k < n; ++k)
                        {
                            var pTmpSubareaData = pParentInDataArray.getAt(k) as BrxCeilingLayerSubareaData;
                            if (null == pTmpSubareaData)
                                continue;

                            eTmpStatus = pTmpSubareaData.getFieldValue((int)EFields.kQuantityId, ref pTmpSubuareaElementIds);

                            if (null == pTmpSubuareaElementIds)
                                return ResultStatus.kInvalidInput; // as the array is not empty, it should have always some contents, an object has to be created to keep the right order

                            if (0 == string.Compare(pSubAreaElementIds.ToString(), pTmpSubuareaElementIds.ToString()))
                            {
                                // Each match gets the new flag, and the ignore field id (278) is
                                // added to ModifiedFields in sorted order.
                                pTmpSubareaData.setFieldValue((int)EFields.kIgnore, bIgnore);
                                pTmpSubareaData.ModifiedFields.addSorted(kFieldOffset + (int)EFields.kIgnore);
                                break;
                            }
                        }
                    }
                }
            }

            // The result is the status of the last field read, not a summary of the whole run.
            return eTmpStatus;
        }
        
        /// <summary>
        /// Runs first in Dispose(true), before the base and the member objects are disposed.
        /// </summary>
        private void DoDispose()
        {
        }
    }

}
