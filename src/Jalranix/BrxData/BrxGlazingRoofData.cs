/*
 * Holds the quantity data of a glazing roof element: scalar, array and component values addressed
 * by the field indexes in EFields, plus five face objects whose grid lines drive edge
 * highlighting. registerData lists the fifteen fields for the international standard and then
 * calls registerFields, which defines each field with a DataIndex equal to its EFields value.
 * Instances come from createInstance, which takes a cached prototype and calls createNew, which
 * asks the standard manager for the data. CompareTo, copyFrom and highlight all read component
 * field 1 through getFieldValue, and Dispose releases the face objects after the base class.
 */
namespace Jalranix.BrxData
{
    using Jalranix;
    using Jalranix.BrxDataManagers;
    using Jalranix.BrxEnums;
    using Jalranix.BrxGeometry;
    using Jalranix.BrxUi;
    using Jalranix.BrxUtils;
    using Autodesk.Revit.DB;
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The fixed GUID gives the type a stable identity for COM interop; changing it changes the
    /// identity seen by anything that looks the class up by GUID.
    /// </summary>
    [Guid("F1556387-F9C7-4FE5-AD81-BE5967976955")]
    public class BrxGlazingRoofData : BrxQuantityElementBaseData
    {
        /// <summary>
        /// Face for the gable length; copied in copyFrom, exposed through FaceGableLength and
        /// disposed last in Dispose. Its GridLines are counted or drawn when the highlight method
        /// is kByFace20.
        /// </summary>
        protected readonly BrxFaceData mFaceGableLength = new BrxFaceData();
        /// <summary>
        /// Face for the eave length; its GridLines serve highlight method kByFace21.
        /// </summary>
        protected readonly BrxFaceData mFaceEaveLength = new BrxFaceData();
        /// <summary>
        /// Face for the ridge length; its GridLines serve highlight method kByFace22.
        /// </summary>
        protected readonly BrxFaceData mFaceRidgeLength = new BrxFaceData();
        /// <summary>
        /// Face for the hip rafter length; its GridLines serve highlight method kByFace23.
        /// </summary>
        protected readonly BrxFaceData mFaceHipRafterLength = new BrxFaceData();
        /// <summary>
        /// Face for the valley length; its GridLines serve highlight method kByFace24. It is the
        /// first face released in Dispose.
        /// </summary>
        protected readonly BrxFaceData mFaceValleyLength = new BrxFaceData();

        /// <summary>
        /// Called first on the disposing path of Dispose, before the base class and the faces are
        /// released. It has no body, so all release work happens in Dispose itself.
        /// </summary>
        private void destroy()
        {
        }

        /// <summary>
        /// Starts from the base comparison and, only in context 5, adds equality checks: scalar
        /// fields, element type, array fields, then the components one by one. A mismatch in
        /// scalar, array, count or component returns the base result, not a new ordering. A
        /// differing element type returns that comparison's own result. A null component array on
        /// either side returns -1. Only when every check matches does it return 0.
        /// </summary>
        public override int CompareTo(object obj, int context)
        {
            int result = base.CompareTo(obj, context);
            // Every context other than 5 uses the base result unchanged.
            if (context != 5)
            {
                return result;
            }

            // An object that is not a glazing roof keeps the base result, with no field checks.
            BrxGlazingRoofData brxGlazingRoofData = obj as BrxGlazingRoofData;
            if (brxGlazingRoofData == null)
            {
                return result;
            }

            // Both locals are reused on every pass; each getFieldValue call overwrites them before
            // they are compared.
            double value = 0.0;
            double otherValue = 0.0;
            // Field indexes are 2 (surface), 6 (ridge height) and 7 to 11 (gable, eave, ridge, hip
            // rafter and valley lengths) per EFields. The first pair that BrxUtilDb.compare finds
            // unequal ends the method with the base result.
            foreach (int fieldIndex in new int[] { 2, 6, 7, 8, 9, 10, 11 })
            {
                getFieldValue(fieldIndex, ref value);
                brxGlazingRoofData.getFieldValue(fieldIndex, ref otherValue);
                if (BrxUtilDb.compare(value, otherValue) != 0)
                {
                    return result;
                }
            }

            // Checked after the scalar fields, so it is reached only when all seven values match.
            // Unlike the other checks, a nonzero result here is returned as it is.
            int elementTypeResult = compareElementType(brxGlazingRoofData, true);
            if (elementTypeResult != 0)
            {
                return elementTypeResult;
            }

            BrxDoubleArray values = null;
            BrxDoubleArray otherValues = null;
            // Indexes 12, 13 and 14 are the slope, extension and gable extension arrays.
            // BrxUtil.compare handles each pair of arrays as a whole.
            foreach (int fieldIndex in new int[] { 12, 13, 14 })
            {
                getFieldValue(fieldIndex, ref values);
                brxGlazingRoofData.getFieldValue(fieldIndex, ref otherValues);
                if (BrxUtil.compare(values, otherValues) != 0)
                {
                    return result;
                }
            }

            BrxQuantityDataArray components = null;
            BrxQuantityDataArray otherComponents = null;
            // Field 1 is the component array of each object; it is read the same way in copyFrom
            // and highlight.
            getFieldValue(1, ref components);
            brxGlazingRoofData.getFieldValue(1, ref otherComponents);
            // A missing array on either side gives -1. This includes the case where both are null,
            // so two roofs without component arrays never compare as 0 in context 5.
            if (components == null)
            {
                return -1;
            }

            if (otherComponents == null)
            {
                return -1;
            }

            // Counts are compared first, so the loop below can index both arrays with the same
            // bound. For example, 3 components against 4 returns the base result without touching
            // any component.
            if (BrxUtilDb.compare(components.size(), otherComponents.size()) != 0)
            {
                return result;
            }

            int size = components.size();
            // Components are matched by position, so the same components in a different order can
            // produce a mismatch.
            for (int index = 0; index < size; index++)
            {
                BrxQuantityData component = components.getAt(index) as BrxQuantityData;
                // A null entry on this side is skipped. A null entry on the other side is also
                // skipped by the check below, so nulls never cause a mismatch.
                if (component == null)
                {
                    continue;
                }

                BrxQuantityData otherComponent = otherComponents.getAt(index) as BrxQuantityData;
                // Each component is compared in context 5 as well, so the same strict rules apply
                // one level down.
                if (otherComponent != null && component.CompareTo(otherComponent, 5) != 0)
                {
                    return result;
                }
            }

            // Reached only when every scalar, array and component check matched.
            return 0;
        }

        /// <summary>
        /// kNewInstance gives a plain new object. Every other request goes through the standard
        /// manager's createData for kBbiGlazingRoofData and logs a debug message, then returns
        /// null, when the manager is missing or the created data is not a glazing roof.
        /// createInstance calls this with kNewCompleteData.
        /// </summary>
        public override object createNew(NewDataType newDataType)
        {
            if (newDataType == NewDataType.kNewInstance)
            {
                return new BrxGlazingRoofData();
            }

            BrxIData data = null;
            // The standard manager is taken from the internationalization manager singleton on
            // each call, so it must be set before any request other than kNewInstance.
            BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (standardManager == null)
            {
                BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxGlazingRoofData"));
                return null;
            }

            standardManager.createData(ref data, DataType.kBbiGlazingRoofData);
            BrxGlazingRoofData brxGlazingRoofData = data as BrxGlazingRoofData;
            if (brxGlazingRoofData == null)
            {
                BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxGlazingRoofData"));
                return null;
            }

            return brxGlazingRoofData;
        }

        /// <summary>
        /// Copies from another glazing roof only; any other source leaves this object untouched,
        /// base fields included. The element ids are set first, then the base copies the shared
        /// fields. After that the components are re-parented to this object and the five faces are
        /// copied.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            BrxGlazingRoofData brxGlazingRoofData = obj as BrxGlazingRoofData;
            if (brxGlazingRoofData != null)
            {
                // Element id and element type id are copied through setElement before the base
                // copy.
                mElementId.setElement(brxGlazingRoofData.mElementId);
                mElementTypeId.setElement(brxGlazingRoofData.mElementTypeId);
                base.copyFrom(obj, context);
                BrxQuantityDataArray components = null;
                // Reads the component array of this object after the base copy, not of the source.
                // The face copies below run only when this array is not null.
                getFieldValue(1, ref components);
                if (components != null)
                {
                    int size = components.size();
                    for (int index = 0; index < size; index++)
                    {
                        BrxQuantityData component = components.getAt(index) as BrxQuantityData;
                        if (component != null)
                        {
                            // Points each copied component at this object, so components report
                            // the copy and not the source as their parent.
                            component.ParentData = this;
                        }
                    }

                    // Face data is copied face by face through copyFrom; the readonly face objects
                    // themselves are kept, not replaced.
                    mFaceGableLength.copyFrom(brxGlazingRoofData.mFaceGableLength);
                    mFaceEaveLength.copyFrom(brxGlazingRoofData.mFaceEaveLength);
                    mFaceRidgeLength.copyFrom(brxGlazingRoofData.mFaceRidgeLength);
                    mFaceHipRafterLength.copyFrom(brxGlazingRoofData.mFaceHipRafterLength);
                    mFaceValleyLength.copyFrom(brxGlazingRoofData.mFaceValleyLength);
                }
            }
        }

        /// <summary>
        /// Serves two kinds of call. A priority query only sets kElementData and returns. Any other
        /// call, including one with a null context, builds the field configuration, hands it to the
        /// base registerData overload and then defines the fields through registerFields.
        /// </summary>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
            }
            else
            {
                // Lists all fifteen fields for the international standard in EFields order, from
                // name (0) to gable extension (14).
                Jalranix.CyvivikData.CyvivikQuantityConfigurationData configurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
                if (configurationData != null)
                {
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofName);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofComponents);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofSurface);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofIgnore);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofQuantityId);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofHostQuantityId);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofRidgeHeight);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofGableLength);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofEaveLength);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofRidgeLength);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofHipRafterLength);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofValleyLength);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofSlope);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofExtension);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiGlazingRoofGableExtension);
                }

                // The configuration must be filled before this call, which receives it together
                // with the context.
                registerData(registerContextData, configurationData);
                // registerFields runs on every non-priority registration call, after the base
                // registration.
                registerFields();
            }
        }

        /// <summary>
        /// Builds the property grid for this element. A null context, property set or grid view
        /// gives kNotExecutable. The context menu is built first, then the base properties. Then
        /// the component count and level properties are added to group "FieldGroupBbiGlazingRoof",
        /// and finally the invisible properties for that group.
        /// </summary>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            if (context == null)
            {
                return ResultStatus.kNotExecutable;
            }

            if (context.Properties == null)
            {
                return ResultStatus.kNotExecutable;
            }

            if (context.Properties.DataGridView == null)
            {
                return ResultStatus.kNotExecutable;
            }

            ResultStatus resultStatus = createContextMenu(context, false, false, true, true, true, true, true);
            // The code treats zero as success; any other status from the context menu stops the
            // build and is passed back.
            if (resultStatus != 0)
            {
                return resultStatus;
            }

            resultStatus = base.createProperties(context);
            // A failing base build is returned before the glazing roof group properties are added.
            if (resultStatus != 0)
            {
                return resultStatus;
            }

            BrxBuildingbookUtil.componentCountParameterCreateProperty(context, "FieldGroupBbiGlazingRoof", 3);
            BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiGlazingRoof", 12);
            return createInvisiblePropertiesToDialog("FieldGroupBbiGlazingRoof", context);
        }

        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            // The base status is ignored; this method always reports kOk.
            base.setDataToDialog(context);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Lets the base handle the change first and returns its status if it is nonzero. It then
        /// checks that the property, its parent, the grandparent array, that array's grid view, the
        /// value and the current value are all present, giving kNotExecutable at the first one
        /// missing. It does no glazing roof specific work.
        /// </summary>
        public override ResultStatus onPropertyModified(BrxProperties.BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            ResultStatus resultStatus = base.onPropertyModified(propertyModified, context);
            if (resultStatus != 0)
            {
                return resultStatus;
            }

            if (propertyModified == null)
            {
                return ResultStatus.kNotExecutable;
            }

            if (propertyModified.Parent == null)
            {
                return ResultStatus.kNotExecutable;
            }

            // The grandparent of the modified property is the array whose grid view and current
            // data are checked below.
            BrxProperties.BrxPropertyArrayArray parent = propertyModified.Parent.Parent;
            if (parent == null)
            {
                return ResultStatus.kNotExecutable;
            }

            if (parent.DataGridView == null)
            {
                return ResultStatus.kNotExecutable;
            }

            if (propertyModified.Value == null)
            {
                return ResultStatus.kNotExecutable;
            }

            if (propertyModified.Value.ValueCurrent == null)
            {
                return ResultStatus.kNotExecutable;
            }

            // The current data is read and its value discarded; only evaluating the property
            // getter remains.
            _ = parent.CurrentData;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Runs in up to three phases. Counting mode, when CountFacesForHighlightEnabled is set,
        /// tallies faces. Otherwise, element mode, when HighlightElements is set, adds curves,
        /// element ids and components. Then, independently, isolation of related elements runs when
        /// requested. The base highlight runs at the end only when neither kByAll nor kElement took
        /// over.
        /// </summary>
        public override ResultStatus highlight(object obj)
        {
            BrxHighlightContext brxHighlightContext = obj as BrxHighlightContext;
            if (brxHighlightContext == null)
            {
                return ResultStatus.kNotExecutable;
            }

            BrxQuantityDataArray components = null;
            // Cleared by the kByAll and kElement branches, which highlight the components
            // themselves; every other method leaves it set so the base highlight runs.
            bool highlightBase = true;
            if (brxHighlightContext.CountFacesForHighlightEnabled)
            {
                if (brxHighlightContext.HighlightMethod == HighlightMethod.kByAll)
                {
                    highlightBase = false;
                    getFieldValue(1, ref components);
                    // Components are highlighted with the method set to kUndefined, and kByAll is
                    // put back right after, so the caller's method is in place when this returns.
                    brxHighlightContext.HighlightMethod = HighlightMethod.kUndefined;
                    brxHighlightContext.highlightQuantityDataArray(components, false, false);
                    brxHighlightContext.HighlightMethod = HighlightMethod.kByAll;
                }
                else if (brxHighlightContext.HighlightMethod == HighlightMethod.kByFace20)
                {
                    // A face counts only when it has at least one grid line. For example, a gable
                    // face with 3 grid lines raises the total by 1, and a null or empty one adds
                    // nothing.
                    if (mFaceGableLength.GridLines != null && mFaceGableLength.GridLines.Size > 0)
                    {
                        brxHighlightContext.TotalCountOfFacesForHighlight++;
                    }
                }
                else if (brxHighlightContext.HighlightMethod == HighlightMethod.kByFace21)
                {
                    if (mFaceEaveLength.GridLines != null && mFaceEaveLength.GridLines.Size > 0)
                    {
                        brxHighlightContext.TotalCountOfFacesForHighlight++;
                    }
                }
                else if (brxHighlightContext.HighlightMethod == HighlightMethod.kByFace22)
                {
                    if (mFaceRidgeLength.GridLines != null && mFaceRidgeLength.GridLines.Size > 0)
                    {
                        brxHighlightContext.TotalCountOfFacesForHighlight++;
                    }
                }
                else if (brxHighlightContext.HighlightMethod == HighlightMethod.kByFace23)
                {
                    if (mFaceHipRafterLength.GridLines != null && mFaceHipRafterLength.GridLines.Size > 0)
                    {
                        brxHighlightContext.TotalCountOfFacesForHighlight++;
                    }
                }
                else if (brxHighlightContext.HighlightMethod == HighlightMethod.kByFace24 && mFaceValleyLength.GridLines != null && mFaceValleyLength.GridLines.Size > 0)
                {
                    brxHighlightContext.TotalCountOfFacesForHighlight++;
                }
            }
            else if (brxHighlightContext.HighlightElements)
            {
                if (brxHighlightContext.HighlightMethod == HighlightMethod.kByAll)
                {
                    highlightBase = false;
                    getFieldValue(1, ref components);
                    brxHighlightContext.HighlightMethod = HighlightMethod.kUndefined;
                    brxHighlightContext.highlightQuantityDataArray(components, false, false);
                    brxHighlightContext.HighlightMethod = HighlightMethod.kByAll;
                }
                else if (brxHighlightContext.HighlightMethod == HighlightMethod.kElement)
                {
                    highlightBase = false;
                    // kElement adds this element's own id and then highlights the components with
                    // the method left at kElement.
                    brxHighlightContext.ElementIds.add(mElementId.ElementId);
                    getFieldValue(1, ref components);
                    brxHighlightContext.highlightQuantityDataArray(components, false, false);
                }
                else if (brxHighlightContext.HighlightMethod == HighlightMethod.kByFace20)
                {
                    // Element mode adds the face curves whenever GridLines is not null, with no
                    // size check as in counting mode.
                    if (mFaceGableLength.GridLines != null)
                    {
                        brxHighlightContext.addCurves(mFaceGableLength.GridLines, true, 1);
                    }
                }
                else if (brxHighlightContext.HighlightMethod == HighlightMethod.kByFace21)
                {
                    if (mFaceEaveLength.GridLines != null)
                    {
                        brxHighlightContext.addCurves(mFaceEaveLength.GridLines, true, 1);
                    }
                }
                else if (brxHighlightContext.HighlightMethod == HighlightMethod.kByFace22)
                {
                    if (mFaceRidgeLength.GridLines != null)
                    {
                        brxHighlightContext.addCurves(mFaceRidgeLength.GridLines, true, 1);
                    }
                }
                else if (brxHighlightContext.HighlightMethod == HighlightMethod.kByFace23)
                {
                    if (mFaceHipRafterLength.GridLines != null)
                    {
                        brxHighlightContext.addCurves(mFaceHipRafterLength.GridLines, true, 1);
                    }
                }
                else if (brxHighlightContext.HighlightMethod == HighlightMethod.kByFace24 && mFaceValleyLength.GridLines != null)
                {
                    brxHighlightContext.addCurves(mFaceValleyLength.GridLines, true, 1);
                }

                // Every element-mode method except kElement, kByAll and the face methods included,
                // also makes the related elements transparent and highlights the components.
                if (brxHighlightContext.HighlightMethod != HighlightMethod.kElement)
                {
                    using (BrxElementIdArray relatedElements = new BrxElementIdArray())
                    {
                        BrxUtil.getRelatedElements(mElementId.getElement(), true, true, relatedElements);
                        // Related elements of this element feed the transparency list of the
                        // context, not the isolate list.
                        BrxBuildingBookManager.instance().getElementsForIsolate(relatedElements, brxHighlightContext.ElementToSetTransparencyIds);
                        // Method and isolate flag are saved, forced to kUndefined and false for
                        // the component highlight, then restored, so later phases and the caller
                        // see the original settings.
                        HighlightMethod highlightMethod = brxHighlightContext.HighlightMethod;
                        brxHighlightContext.HighlightMethod = HighlightMethod.kUndefined;
                        bool isolateElements = brxHighlightContext.IsolateElements;
                        brxHighlightContext.IsolateElements = false;
                        getFieldValue(1, ref components);
                        brxHighlightContext.highlightQuantityDataArray(components, false, false);
                        brxHighlightContext.HighlightMethod = highlightMethod;
                        brxHighlightContext.IsolateElements = isolateElements;
                    }
                }
            }

            // Runs whether or not a counting or element phase ran. Related elements go to the
            // isolate list, and the components are highlighted with the first flag set to true
            // instead of false.
            if (brxHighlightContext.IsolateElements && brxHighlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kRelatedElements)
            {
                using (BrxElementIdArray relatedElements = new BrxElementIdArray())
                {
                    BrxUtil.getRelatedElements(mElementId.getElement(), true, true, relatedElements);
                    BrxBuildingBookManager.instance().getElementsForIsolate(relatedElements, brxHighlightContext.ElementToIsolateIds);
                    getFieldValue(1, ref components);
                    brxHighlightContext.highlightQuantityDataArray(components, true, false);
                }
            }

            // kByAll and kElement handled the element themselves, so the base highlight is skipped
            // for them.
            if (!highlightBase)
            {
                return ResultStatus.kOk;
            }

            base.highlight(obj);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// kRegenerate and kUpdateParameter are answered with kOk without reaching the base.
        /// kHighlightOptions returns a fixed list of seven integers through context.ExtraData.
        /// Every other process type goes to the base unless context.IntValue is 1, in which case
        /// kOk is returned untouched. The context is dereferenced for every type except the first
        /// two, so it must not be null there.
        /// </summary>
        public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
        {
            ResultStatus result = ResultStatus.kOk;
            switch (processType)
            {
                case ProcessType.kRegenerate:
                case ProcessType.kUpdateParameter:
                    return ResultStatus.kOk;
                case ProcessType.kHighlightOptions:
                    {
                        BrxIntArray highlightMethods = new BrxIntArray();
                        highlightMethods.Add(5);
                        highlightMethods.Add(1);
                        highlightMethods.Add(16);
                        highlightMethods.Add(17);
                        highlightMethods.Add(18);
                        highlightMethods.Add(19);
                        highlightMethods.Add(20);
                        // The new array replaces whatever ExtraData held before.
                        context.ExtraData = highlightMethods;
                        return ResultStatus.kOk;
                    }
            }

            // kNewCommit follows the same IntValue rule as the general path below, so its result
            // matches that path.
            if (processType == ProcessType.kNewCommit)
            {
                if (context.IntValue != 1)
                {
                    result = base.process(ProcessType.kNewCommit, context);
                }

                return result;
            }

            if (context.IntValue != 1)
            {
                result = base.process(processType, context);
            }

            return result;
        }

        /// <summary>
        /// Matches the type passed to the standard manager and the cache manager in createNew and
        /// createInstance.
        /// </summary>
        public override DataType getDataType()
        {
            return DataType.kBbiGlazingRoofData;
        }

        /// <summary>
        /// The getGeneralFieldValueExt overloads translate a general field number into a local
        /// EFields index and read it through the base. Here 484 maps to the ignore flag (3); any
        /// other number gives kNotExecutable.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            if (nIndex == 484)
            {
                return base.getFieldValueExt(3, ref bValue);
            }

            return ResultStatus.kNotExecutable;
        }

        /// <summary>
        /// General number 485 maps to the component array (field 1).
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
        {
            if (nIndex == 485)
            {
                return base.getFieldValueExt(1, ref arr);
            }

            return ResultStatus.kNotExecutable;
        }

        /// <summary>
        /// General number 475 maps to the quantity ids (4) and 489 to the host quantity ids (5).
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
        {
            if (nIndex == 475)
            {
                return base.getFieldValueExt(4, ref intArray);
            }

            if (nIndex == 489)
            {
                return base.getFieldValueExt(5, ref intArray);
            }

            return ResultStatus.kNotExecutable;
        }

        /// <summary>
        /// General number 477 maps to the surface (2), and 502 to 506 map in order to fields 7 to
        /// 11. For example, 504 returns the ridge length, field 9. The ridge height (6) has no
        /// general number here.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {
            if (nIndex == 477)
            {
                return base.getFieldValueExt(2, ref dValue);
            }

            if (nIndex == 502)
            {
                return base.getFieldValueExt(7, ref dValue);
            }

            if (nIndex == 503)
            {
                return base.getFieldValueExt(8, ref dValue);
            }

            if (nIndex == 504)
            {
                return base.getFieldValueExt(9, ref dValue);
            }

            if (nIndex == 505)
            {
                return base.getFieldValueExt(10, ref dValue);
            }

            if (nIndex == 506)
            {
                return base.getFieldValueExt(11, ref dValue);
            }

            return ResultStatus.kNotExecutable;
        }

        /// <summary>
        /// Takes the old data only if it is a glazing roof; otherwise kNotExecutable. If the
        /// element type id changed, it returns kOk without updating anything. With the same type,
        /// the base update runs, followed by a regenerate.
        /// </summary>
        public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
        {
            if (oldData as BrxGlazingRoofData == null)
            {
                return ResultStatus.kNotExecutable;
            }

            if (mElementTypeId.CompareTo(((BrxGlazingRoofData)oldData).mElementTypeId) != 0)
            {
                return ResultStatus.kOk;
            }

            base.update(oldData, context);
            // A null context is acceptable here because process answers kRegenerate with kOk
            // before touching the context.
            process(ProcessType.kRegenerate, null);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Fills the dialog's extra values: component count and level for group
        /// "FieldGroupBbiGlazingRoof", the level taken from this element, then the invisible
        /// properties. Only a null context gives kNotExecutable up front.
        /// </summary>
        public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
        {
            if (context == null)
            {
                return ResultStatus.kNotExecutable;
            }

            BrxBuildingbookUtil.componentCountParameterSetDataToDialog(context, "FieldGroupBbiGlazingRoof", 1, true, true);
            BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiGlazingRoof", mElementId.getElement(), true);
            return addInvisiblePropertiesToDialog("FieldGroupBbiGlazingRoof", context);
        }

        /// <summary>
        /// Returns the resource string "FamilyRoofGlazing" from the base module, or an empty string
        /// when no resource manager is available.
        /// </summary>
        public override string getFamily()
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (resourceManager == null)
            {
                return "";
            }

            return resourceManager.getString("FamilyRoofGlazing");
        }

        /// <summary>
        /// Takes the cached prototype for kBbiGlazingRoofData and asks it for complete data through
        /// createNew. It returns null when no prototype is cached or when the standard manager does
        /// not produce a glazing roof.
        /// </summary>
        public static BrxGlazingRoofData createInstance()
        {
            BrxGlazingRoofData brxGlazingRoofData = BrxCacheManager.getObject(DataType.kBbiGlazingRoofData) as BrxGlazingRoofData;
            if (brxGlazingRoofData == null)
            {
                return null;
            }

            return brxGlazingRoofData.createNew(NewDataType.kNewCompleteData) as BrxGlazingRoofData;
        }

        /// <summary>
        /// Defines the field group "FieldGroupBbiGlazingRoof" and one field definition per EFields
        /// entry from 0 to 14. Each DataIndex equals its EFields value, and that value is what
        /// getFieldValue, CompareTo and the getGeneralFieldValueExt overloads use. The returned
        /// status is that of the last addFieldDefinition call; earlier statuses, including the
        /// group's, are overwritten.
        /// </summary>
        public static ResultStatus registerFields()
        {
            ResultStatus resultStatus = ResultStatus.kOk;
            BrxFieldsManager fieldsManager = BrxFieldsManager.instance();
            new BrxBuildingPartTypeEnumHandleData();
            // This one resource is shared by the slope, overhang and gable overhang definitions.
            // The scalar and id fields each get their own copy.
            BrxStringResource valueNotAvailable = new BrxStringResource();
            if (valueNotAvailable == null)
            {
                return ResultStatus.kNotExecutable;
            }

            valueNotAvailable.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);
            // Checked only after the shared resource is set, so the fields manager is needed only
            // from this point on.
            if (fieldsManager == null)
            {
                return ResultStatus.kNotExecutable;
            }

            BrxFieldDefinitionGroupData groupData = new BrxFieldDefinitionGroupData();
            if (groupData != null)
            {
                groupData.Name.set("FieldGroupBbiGlazingRoof", false, Modules.kNone, Culture.kInvalid);
                groupData.Index = 0;
                groupData.TreeLevels = 0;
                // The group is added before any field so every field's UiGroupData refers to an
                // already registered group.
                resultStatus = fieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiGlazingRoof, DataType.kBbiGlazingRoofData, groupData);
                BrxFieldDefinitionDataString nameField = new BrxFieldDefinitionDataString();
                if (nameField != null)
                {
                    nameField.Name.set("FieldElement", true, Modules.kBrxBase, Culture.kInvalid);
                    nameField.UiGroupData = groupData;
                    // UI position 2 with data index 0. UiIndex and DataIndex differ for most
                    // fields, for example 4 and 2 for the surface.
                    nameField.UiIndex = 2;
                    nameField.DataIndex = 0;
                    nameField.UiEditable = true;
                    nameField.UiProcessModified = false;
                    nameField.UiReadOnly = false;
                    nameField.UiProcessReadOnly = true;
                    nameField.UiMultiEdit = true;
                    nameField.UIColumnCanBeHidden = false;
                    nameField.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kResource;
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofName, nameField);
                }

                BrxFieldDefinitionQuantityDataArray componentsField = new BrxFieldDefinitionQuantityDataArray();
                if (componentsField != null)
                {
                    componentsField.Name.set("FieldComponents", true, Modules.kBrxBase, Culture.kInvalid);
                    componentsField.UiGroupData = groupData;
                    // The component array gets no UiIndex. Its DefaultDataType names
                    // kBbiGlazingRoofComponent for the entries of field 1.
                    componentsField.DataIndex = 1;
                    componentsField.UiEditable = true;
                    componentsField.DefaultDataType = DataType.kBbiGlazingRoofComponent;
                    componentsField.UIColumnCanBeHidden = false;
                    componentsField.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kString;
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofComponents, componentsField);
                }

                // Surface: area units with the area validator, overridable and read-only, at data
                // index 2.
                BrxFieldDefinitionData surfaceField = new BrxFieldDefinitionDataDouble();
                if (surfaceField != null)
                {
                    surfaceField.Name.set("FieldSurface", true, Modules.kBrxBase, Culture.kInvalid);
                    surfaceField.UiGroupData = groupData;
                    surfaceField.UiIndex = 4;
                    surfaceField.DataIndex = 2;
                    surfaceField.UiEditable = true;
                    surfaceField.UiProcessModified = true;
                    surfaceField.UiCanBeOverriden = true;
                    surfaceField.UiReadOnly = true;
                    surfaceField.UiProcessReadOnly = true;
                    surfaceField.UiUnits = Jalranix.BrxEnums.Units.kArea;
                    surfaceField.UiProcessNotAvailable = true;
                    surfaceField.UiValidationArray.add(fieldsManager.ValidatorArea);
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofSurface, surfaceField);
                }

                BrxFieldDefinitionDataBoolean ignoreField = new BrxFieldDefinitionDataBoolean();
                if (ignoreField != null)
                {
                    ignoreField.Name.set("FieldIgnore", true, Modules.kBrxBase, Culture.kInvalid);
                    ignoreField.UiGroupData = groupData;
                    ignoreField.UiIndex = 13;
                    // Data index 3 is the flag read through general number 484.
                    ignoreField.DataIndex = 3;
                    ignoreField.UiEditable = true;
                    ignoreField.UiProcessModified = true;
                    ignoreField.UiReadOnly = false;
                    ignoreField.UiProcessReadOnly = true;
                    ignoreField.UiProcessModified = true;
                    ignoreField.UiMultiEdit = true;
                    ignoreField.UiValidationArray.add(fieldsManager.ValidatorBool);
                    ignoreField.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kResource;
                    ignoreField.UIColumnCanBeHidden = false;
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofIgnore, ignoreField);
                    // Registers this definition as the group's ignore flag, linking the group to
                    // field 3.
                    groupData.IgnoreFieldDefinitionData = ignoreField;
                }

                BrxFieldDefinitionDataIntegerArray quantityIdField = new BrxFieldDefinitionDataIntegerArray();
                if (quantityIdField != null)
                {
                    quantityIdField.Name.set("FieldQuantityId", true, Modules.kBrxBase, Culture.kInvalid);
                    quantityIdField.UiGroupData = groupData;
                    quantityIdField.UiIndex = 11;
                    quantityIdField.DataIndex = 4;
                    quantityIdField.UiEditable = true;
                    // Quantity ids are sorted; the host quantity ids below do not set Sorted.
                    quantityIdField.Sorted = true;
                    BrxStringResource quantityIdNotAvailable = new BrxStringResource();
                    if (quantityIdNotAvailable == null)
                    {
                        return ResultStatus.kNotExecutable;
                    }

                    quantityIdNotAvailable.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);
                    quantityIdField.UiShowWhenValueNotSet = quantityIdNotAvailable;
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofQuantityId, quantityIdField);
                }

                BrxFieldDefinitionDataIntegerArray hostQuantityIdField = new BrxFieldDefinitionDataIntegerArray();
                if (hostQuantityIdField != null)
                {
                    hostQuantityIdField.Name.set("FieldHostQuantityId", true, Modules.kBrxBase, Culture.kInvalid);
                    hostQuantityIdField.UiGroupData = groupData;
                    hostQuantityIdField.UiIndex = 14;
                    hostQuantityIdField.DataIndex = 5;
                    hostQuantityIdField.UiEditable = true;
                    BrxStringResource hostQuantityIdNotAvailable = new BrxStringResource();
                    if (hostQuantityIdNotAvailable == null)
                    {
                        return ResultStatus.kNotExecutable;
                    }

                    hostQuantityIdNotAvailable.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);
                    hostQuantityIdField.UiShowWhenValueNotSet = hostQuantityIdNotAvailable;
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofHostQuantityId, hostQuantityIdField);
                }

                // The ridge height and the five length fields below share one pattern: length
                // units, length validator, overridable, read-only, with the not-available text
                // shown when no value is set. Their UiIndex runs 5 to 10 against DataIndex 6 to
                // 11, so each sits one below its data index.
                BrxFieldDefinitionData ridgeHeightField = new BrxFieldDefinitionDataDouble();
                if (ridgeHeightField != null)
                {
                    ridgeHeightField.Name.set("FieldRidgeHeight", true, Modules.kBrxBase, Culture.kInvalid);
                    ridgeHeightField.UiGroupData = groupData;
                    ridgeHeightField.UiIndex = 5;
                    ridgeHeightField.DataIndex = 6;
                    ridgeHeightField.UiEditable = true;
                    ridgeHeightField.UiProcessModified = true;
                    ridgeHeightField.UiCanBeOverriden = true;
                    ridgeHeightField.UiReadOnly = true;
                    ridgeHeightField.UiProcessReadOnly = true;
                    ridgeHeightField.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    ridgeHeightField.UiProcessNotAvailable = true;
                    BrxStringResource ridgeHeightNotAvailable = new BrxStringResource();
                    if (ridgeHeightNotAvailable == null)
                    {
                        return ResultStatus.kNotExecutable;
                    }

                    ridgeHeightNotAvailable.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);
                    ridgeHeightField.UiShowWhenValueNotSet = ridgeHeightNotAvailable;
                    ridgeHeightField.UiValidationArray.add(fieldsManager.ValidatorLength);
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofRidgeHeight, ridgeHeightField);
                }

                BrxFieldDefinitionData gableLengthField = new BrxFieldDefinitionDataDouble();
                if (gableLengthField != null)
                {
                    gableLengthField.Name.set("FieldGableLength", true, Modules.kBrxBase, Culture.kInvalid);
                    gableLengthField.UiGroupData = groupData;
                    gableLengthField.UiIndex = 6;
                    gableLengthField.DataIndex = 7;
                    gableLengthField.UiEditable = true;
                    gableLengthField.UiProcessModified = true;
                    gableLengthField.UiCanBeOverriden = true;
                    gableLengthField.UiReadOnly = true;
                    gableLengthField.UiProcessReadOnly = true;
                    gableLengthField.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    gableLengthField.UiProcessNotAvailable = true;
                    BrxStringResource gableLengthNotAvailable = new BrxStringResource();
                    if (gableLengthNotAvailable == null)
                    {
                        return ResultStatus.kNotExecutable;
                    }

                    gableLengthNotAvailable.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);
                    gableLengthField.UiShowWhenValueNotSet = gableLengthNotAvailable;
                    gableLengthField.UiValidationArray.add(fieldsManager.ValidatorLength);
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofGableLength, gableLengthField);
                }

                BrxFieldDefinitionData eaveLengthField = new BrxFieldDefinitionDataDouble();
                if (eaveLengthField != null)
                {
                    eaveLengthField.Name.set("FieldEaveLength", true, Modules.kBrxBase, Culture.kInvalid);
                    eaveLengthField.UiGroupData = groupData;
                    eaveLengthField.UiIndex = 7;
                    eaveLengthField.DataIndex = 8;
                    eaveLengthField.UiEditable = true;
                    eaveLengthField.UiProcessModified = true;
                    eaveLengthField.UiCanBeOverriden = true;
                    eaveLengthField.UiReadOnly = true;
                    eaveLengthField.UiProcessReadOnly = true;
                    eaveLengthField.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    eaveLengthField.UiProcessNotAvailable = true;
                    BrxStringResource eaveLengthNotAvailable = new BrxStringResource();
                    if (eaveLengthNotAvailable == null)
                    {
                        return ResultStatus.kNotExecutable;
                    }

                    eaveLengthNotAvailable.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);
                    eaveLengthField.UiShowWhenValueNotSet = eaveLengthNotAvailable;
                    eaveLengthField.UiValidationArray.add(fieldsManager.ValidatorLength);
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofEaveLength, eaveLengthField);
                }

                BrxFieldDefinitionData ridgeLengthField = new BrxFieldDefinitionDataDouble();
                if (ridgeLengthField != null)
                {
                    ridgeLengthField.Name.set("FieldRidgeLength", true, Modules.kBrxBase, Culture.kInvalid);
                    ridgeLengthField.UiGroupData = groupData;
                    ridgeLengthField.UiIndex = 8;
                    ridgeLengthField.DataIndex = 9;
                    ridgeLengthField.UiEditable = true;
                    ridgeLengthField.UiProcessModified = true;
                    ridgeLengthField.UiCanBeOverriden = true;
                    ridgeLengthField.UiReadOnly = true;
                    ridgeLengthField.UiProcessReadOnly = true;
                    ridgeLengthField.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    ridgeLengthField.UiProcessNotAvailable = true;
                    BrxStringResource ridgeLengthNotAvailable = new BrxStringResource();
                    if (ridgeLengthNotAvailable == null)
                    {
                        return ResultStatus.kNotExecutable;
                    }

                    ridgeLengthNotAvailable.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);
                    ridgeLengthField.UiShowWhenValueNotSet = ridgeLengthNotAvailable;
                    ridgeLengthField.UiValidationArray.add(fieldsManager.ValidatorLength);
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofRidgeLength, ridgeLengthField);
                }

                BrxFieldDefinitionData hipRafterLengthField = new BrxFieldDefinitionDataDouble();
                if (hipRafterLengthField != null)
                {
                    hipRafterLengthField.Name.set("FieldHipRafterLength", true, Modules.kBrxBase, Culture.kInvalid);
                    hipRafterLengthField.UiGroupData = groupData;
                    hipRafterLengthField.UiIndex = 9;
                    hipRafterLengthField.DataIndex = 10;
                    hipRafterLengthField.UiEditable = true;
                    hipRafterLengthField.UiProcessModified = true;
                    hipRafterLengthField.UiCanBeOverriden = true;
                    hipRafterLengthField.UiReadOnly = true;
                    hipRafterLengthField.UiProcessReadOnly = true;
                    hipRafterLengthField.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    hipRafterLengthField.UiProcessNotAvailable = true;
                    BrxStringResource hipRafterLengthNotAvailable = new BrxStringResource();
                    if (hipRafterLengthNotAvailable == null)
                    {
                        return ResultStatus.kNotExecutable;
                    }

                    hipRafterLengthNotAvailable.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);
                    hipRafterLengthField.UiShowWhenValueNotSet = hipRafterLengthNotAvailable;
                    hipRafterLengthField.UiValidationArray.add(fieldsManager.ValidatorLength);
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofHipRafterLength, hipRafterLengthField);
                }

                BrxFieldDefinitionData valleyLengthField = new BrxFieldDefinitionDataDouble();
                if (valleyLengthField != null)
                {
                    valleyLengthField.Name.set("FieldValleyLength", true, Modules.kBrxBase, Culture.kInvalid);
                    valleyLengthField.UiGroupData = groupData;
                    valleyLengthField.UiIndex = 10;
                    valleyLengthField.DataIndex = 11;
                    valleyLengthField.UiEditable = true;
                    valleyLengthField.UiProcessModified = true;
                    valleyLengthField.UiCanBeOverriden = true;
                    valleyLengthField.UiReadOnly = true;
                    valleyLengthField.UiProcessReadOnly = true;
                    valleyLengthField.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    valleyLengthField.UiProcessNotAvailable = true;
                    BrxStringResource valleyLengthNotAvailable = new BrxStringResource();
                    if (valleyLengthNotAvailable == null)
                    {
                        return ResultStatus.kNotExecutable;
                    }

                    valleyLengthNotAvailable.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);
                    valleyLengthField.UiShowWhenValueNotSet = valleyLengthNotAvailable;
                    valleyLengthField.UiValidationArray.add(fieldsManager.ValidatorLength);
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofValleyLength, valleyLengthField);
                }

                // The three array fields sit at UI positions 50 to 52 and are hidden by default.
                // Slope uses generic units and the slope array validator.
                BrxFieldDefinitionDataDoubleArray slopeField = new BrxFieldDefinitionDataDoubleArray();
                if (slopeField != null)
                {
                    slopeField.Name.set("FieldSlope", true, Modules.kBrxBase, Culture.kInvalid);
                    slopeField.DataIndex = 12;
                    slopeField.UiUnits = Jalranix.BrxEnums.Units.kGeneric;
                    slopeField.Sorted = true;
                    slopeField.UiIndex = 50;
                    slopeField.UiEditable = true;
                    slopeField.UIVisibleByDefault = false;
                    slopeField.UiShowWhenValueNotSet = valueNotAvailable;
                    slopeField.UiGroupData = groupData;
                    slopeField.UiCanBeOverriden = true;
                    slopeField.UiProcessModified = true;
                    slopeField.UiProcessReadOnly = true;
                    slopeField.UiValidationArray.add(fieldsManager.ValidatorForArraySlope);
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofSlope, slopeField);
                }

                // Data index 13 is registered under kBbiGlazingRoofExtension, the key whose
                // configuration entry is added in registerData.
                BrxFieldDefinitionDataDoubleArray overhangField = new BrxFieldDefinitionDataDoubleArray();
                if (overhangField != null)
                {
                    overhangField.Name.set("FieldOverhang", true, Modules.kBrxBase, Culture.kInvalid);
                    overhangField.DataIndex = 13;
                    overhangField.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    overhangField.Sorted = true;
                    overhangField.UiIndex = 51;
                    overhangField.UiEditable = true;
                    overhangField.UIVisibleByDefault = false;
                    overhangField.UiShowWhenValueNotSet = valueNotAvailable;
                    overhangField.UiGroupData = groupData;
                    overhangField.UiCanBeOverriden = true;
                    overhangField.UiProcessModified = true;
                    overhangField.UiProcessReadOnly = true;
                    overhangField.UiValidationArray.add(fieldsManager.ValidatorForArrayLength);
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofExtension, overhangField);
                }

                // Data index 14 is registered under kBbiGlazingRoofGableExtension; together with
                // 12 and 13 it forms the array trio compared in CompareTo.
                BrxFieldDefinitionDataDoubleArray gableOverhangField = new BrxFieldDefinitionDataDoubleArray();
                if (gableOverhangField != null)
                {
                    gableOverhangField.Name.set("FieldGableOverhang", true, Modules.kBrxBase, Culture.kInvalid);
                    gableOverhangField.DataIndex = 14;
                    gableOverhangField.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    gableOverhangField.Sorted = true;
                    gableOverhangField.UiIndex = 52;
                    gableOverhangField.UiEditable = true;
                    gableOverhangField.UIVisibleByDefault = false;
                    gableOverhangField.UiShowWhenValueNotSet = valueNotAvailable;
                    gableOverhangField.UiGroupData = groupData;
                    gableOverhangField.UiCanBeOverriden = true;
                    gableOverhangField.UiProcessModified = true;
                    gableOverhangField.UiProcessReadOnly = true;
                    gableOverhangField.UiValidationArray.add(fieldsManager.ValidatorForArrayLength);
                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiGlazingRoofGableExtension, gableOverhangField);
                }
            }

            return resultStatus;
        }

        /// <summary>
        /// Exposes the face object itself; callers can change its contents but cannot replace the
        /// readonly field.
        /// </summary>
        public BrxFaceData FaceGableLength => mFaceGableLength;

        public BrxFaceData FaceEaveLength => mFaceEaveLength;

        public BrxFaceData FaceRidgeLength => mFaceRidgeLength;

        public BrxFaceData FaceHipRafterLength => mFaceHipRafterLength;

        public BrxFaceData FaceValleyLength => mFaceValleyLength;

        /// <summary>
        /// Allows corrupted state exceptions to reach this method's handlers on .NET Framework. The
        /// nested finally blocks make each later step run even when an earlier one throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // On the disposing path the order is destroy, then base.Dispose(true), then the faces
            // in reverse order of declaration: valley, hip rafter, ridge, eave, gable.
            if (disposing)
            {
                try
                {
                    destroy();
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
                            ((IDisposable)mFaceValleyLength).Dispose();
                        }
                        finally
                        {
                            try
                            {
                                ((IDisposable)mFaceHipRafterLength).Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    ((IDisposable)mFaceRidgeLength).Dispose();
                                }
                                finally
                                {
                                    try
                                    {
                                        ((IDisposable)mFaceEaveLength).Dispose();
                                    }
                                    finally
                                    {
                                        ((IDisposable)mFaceGableLength).Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The finalizer path only forwards to the base; the face objects are released only
                // when disposing is true.
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Local field indexes used as DataIndex in registerFields and as the field numbers passed
        /// to getFieldValue and getFieldValueExt in this class.
        /// </summary>
        public enum EFields
        {
            kNone = -1,
            kName = 0,
            kComponents = 1,
            kSurface = 2,
            kIgnore = 3,
            kQuantityId = 4,
            kHostQuantityId = 5,
            kRidgeHeight = 6,
            kGableLength = 7,
            kEaveLength = 8,
            kRidgeLength = 9,
            kHipRafterLength = 10,
            kValleyLength = 11,
            kSlope = 12,
            kExtension = 13,
            kGableExtension = 14,
            /// <summary>
            /// Equals the number of real fields, 0 to 14, matching the fifteen entries listed in
            /// registerData.
            /// </summary>
            kSize = 15,
            /// <summary>
            /// Takes the implicit value 16, one past kSize.
            /// </summary>
            kIsAComponent
        }
    }
}
