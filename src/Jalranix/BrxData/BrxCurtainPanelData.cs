using System;


using Jalranix.BrxUtils;
using Jalranix.BrxUi;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxData
{
    [System.Runtime.InteropServices.Guid("C8854C0D-A466-4C85-BF07-65A4E2F0F6FE")]
    public class BrxCurtainPanelData : BrxQuantityElementBaseData
    {
        private const int kCompareContextCacheFirstFind = 5;

        #region enums
        public enum EFields
        {
            kNone = -1,
            /// <summary strid="XMLDataObjects.Brx.Description.CurtainPanel.Field.Name.DescriptionStr">
            /// <font face="Verdana" size="2">
            /// <font face="Arial" size="1">
            /// Data Field: Name
            /// </font><p/><font face="Arial" size="2">
            /// This field defines the name of the quantity.
            /// </font><p/></font>
            /// </summary>
            kName,

            /// <summary strid="XMLDataObjects.Brx.Description.CurtainPanel.Field.Subareas.DescriptionStr">
            /// <font face="Verdana" size="2">
            /// <font face="Arial" size="1">
            /// Data Field: Subareas
            /// </font><p/><font face="Arial" size="2">
            /// This field lists all net areas (subareas) that belong to the
            /// facade.
            /// </font><p/></font>
            /// </summary>
            kSubareas,

            /// <summary strid="XMLDataObjects.Brx.Description.CurtainPanel.Field.Material.DescriptionStr">
            /// <font face="Verdana" size="2">
            /// <font face="Arial" size="1">
            /// Data Field: Material
            /// </font><p/><font face="Arial" size="2">
            /// This field defines the material of the facade and its
            /// subareas. This field appears in the list of materials used
            /// for the quantity element.
            /// </font><p/></font>
            /// </summary>
            kMaterial,

            /// <summary strid="XMLDataObjects.Brx.Description.CurtainPanel.Field.QuantityId.DescriptionStr">
            /// <font face="Verdana" size="2">
            /// <font face="Arial" size="1">
            /// Data Field: Quantity ID
            /// </font><p/><font face="Arial" size="2">
            /// This field lists the unique quantity ID of the facade.
            /// </font><p/></font>
            /// </summary>
            kQuantityId,

            /// <summary strid="XMLDataObjects.Brx.Description.CurtainPanel.Field.Width.DescriptionStr">
            /// <font face="Verdana" size="2">
            /// <font face="Arial" size="1">
            /// Data Field: Width
            /// </font><p/><font face="Arial" size="2">
            /// This field is a user-defined field for the width of the
            /// facade.
            /// </font><p/></font>
            /// </summary>
            kWidth,

            /// <summary strid="XMLDataObjects.Brx.Description.CurtainPanel.Field.Height.DescriptionStr">
            /// <font face="Verdana" size="2">
            /// <font face="Arial" size="1">
            /// Data Field: Height
            /// </font><p/><font face="Arial" size="2">
            /// This field is a user-defined field for the height of the
            /// facade.
            /// </font><p/></font>
            /// </summary>
            kHeight,

            /// <summary strid="XMLDataObjects.Brx.Description.CurtainPanel.Field.Thickness.DescriptionStr">
            /// <font face="Verdana" size="2">
            /// <font face="Arial" size="1">
            /// Data Field: Thickness
            /// </font><p/><font face="Arial" size="2">
            /// This field displays the total thickness of the facade, which
            /// is the sum of the individual layer thicknesses.
            /// </font><p/></font>
            /// </summary>
            kThickness,

            /// <summary strid="XMLDataObjects.Brx.Description.CurtainPanel.Field.Area.DescriptionStr">
            /// <font face="Verdana" size="2">
            /// <font face="Arial" size="1">
            /// Data Field: Area
            /// </font><p/><font face="Arial" size="2">
            /// This field displays the user-defined area or the net area
            /// (if the user-defined area is not specified) of the facade.
            /// </font><p/></font>
            /// </summary>
            kArea,

            /// <summary strid="XMLDataObjects.Brx.Description.CurtainPanel.Field.Volume.DescriptionStr">
            /// <font face="Verdana" size="2">
            /// <font face="Arial" size="1">
            /// Data Field: Volume
            /// </font><p/><font face="Arial" size="2">
            /// This field displays the user-defined volume or the net volume
            /// (if the user-defined volume is not specified) of the facade.
            /// </font><p/></font>
            /// </summary>
            kVolume,

            /// <summary strid="XMLDataObjects.Brx.Description.CurtainPanel.Field.Circumference.DescriptionStr">
            /// <font face="Verdana" size="2">
            /// <font face="Arial" size="1">
            /// Data Field: Circumference
            /// </font><p/><font face="Arial" size="2">
            /// This field displays the user-defined circumference or the net
            /// circumference (if the user-defined circumference is not
            /// specified) of the facade.
            /// </font><p/></font>
            /// </summary>
            kCircumference,

            /// <summary strid="XMLDataObjects.Brx.Description.CurtainPanel.Field.Ignore.DescriptionStr">
            /// <font face="Verdana" size="2">
            /// <font face="Arial" size="1">
            /// Data Field: Ignore
            /// </font><p/><font face="Arial" size="2">
            /// This checkbox field allows a user to ignore the facade
            /// during the quantity take-off calculation.
            /// </font><p/></font>
            /// </summary>
            kIgnore,




            kHostQuantityId,

            kSize
        }
        #endregion

        #region constructors and destructor
        public BrxCurtainPanelData()
            : base()
        {

        }

        #endregion // constructors and dest
        #region overrides

        /// <summary>
        /// Compare: Needed for comparisons between multiple
        /// curtain panels.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="context"></param>
        /// <returns>-1 if this is considered less than the incoming parameter,
        /// 0 if they are equal and 1 if this is considered greater than obj.</returns>
        public override int CompareTo(object obj, int context)
        {
            //
            // base class data might take care of comparing.
            // if base class data returns equal, we are free to
            // compare our own local data
            //
            int result = base.CompareTo(obj, context);
            //
            // we have nothing more to compare if the given context isn't the right one
            //
            if (context != kCompareContextCacheFirstFind)
            {
                // The panel-specific comparison runs only in the cache-first-find context (5).
                // Every other context keeps the base comparison result unchanged.
                return result;
            }

            // A non-zero result from the overrides decides the comparison before any panel fields
            // are read.
            int localResult = CompareOverrides(obj);
            if (localResult != 0)
                return localResult;
            //
            // no more objects to compare
            //
            BrxCurtainPanelData _obj = obj as BrxCurtainPanelData;
            // A non-panel object falls back to the base result, so it can still compare as equal
            // to this panel.
            if (_obj == null)
            {
                return result;
            }

            BrxQuantityDataArray thisSubareas = null;
            BrxQuantityDataArray objSubareas = null;
            //
            // compare the host floor
            //
            double thisHostFloorArea = 0.0;
            double objHostFloorArea = 0.0;
            // Indexes 7 and 8 are used as raw numbers and are read as doubles. In EFields they
            // fall on kArea and kVolume. If any of the two values differs, the method returns the
            // base result and never compares element type or subareas.
            base.getFieldValue(7, ref thisHostFloorArea);
            _obj.getFieldValue(7, ref objHostFloorArea);
            if (BrxUtilDb.compare(thisHostFloorArea, objHostFloorArea) != Jalranix.BrxEnums.CompareStatus.kEquals)
            {
                return result;
            }

            base.getFieldValue(8, ref thisHostFloorArea);
            _obj.getFieldValue(8, ref objHostFloorArea);
            if (BrxUtilDb.compare(thisHostFloorArea, objHostFloorArea) != Jalranix.BrxEnums.CompareStatus.kEquals)
            {
                return result;
            }
            // From here on, the base comparison result is overwritten. Any further outcome comes
            // only from element type and the subareas, not from base.CompareTo.
            result = compareElementType(_obj, false);
            if (result != 0)
            {
                return result;
            }

            base.getFieldValue((int)EFields.kSubareas, ref thisSubareas);
            _obj.getFieldValue((int)EFields.kSubareas, ref objSubareas);

            // A missing subarea array on either side gives -1. If both panels lack the array, each
            // one reports itself as less than the other, so this ordering is not symmetric.
            if (thisSubareas == null)
            {
                return -1;
            }
            if (objSubareas == null)
            {
                return -1;
            }
            // The CompareStatus value is cast directly to the int that is returned. This relies on
            // the enum's numeric values following the -1/0/1 convention that CompareTo uses.
            Jalranix.BrxEnums.CompareStatus thisCompareStatus = BrxUtilDb.compare(thisSubareas.size(), objSubareas.size());
            if (thisCompareStatus != Jalranix.BrxEnums.CompareStatus.kEquals)
            {
                return (int)thisCompareStatus;
            }
            // 
            // start comparing all sub areas
            //
            int i = 0;
            // Subareas are compared pairwise by index, so two panels whose subareas hold the same
            // items in a different order are not treated as equal here. A subarea that is null, or
            // is not a BrxQuantityData, on either side is skipped and does not count as a
            // difference.
            for (int j = thisSubareas.size(); i < j; i++)
            {
                BrxQuantityData thisSubarea = thisSubareas.getAt(i) as BrxQuantityData;
                if (thisSubarea != null)
                {
                    BrxQuantityData objSubarea = objSubareas.getAt(i) as BrxQuantityData;
                    if (objSubarea != null)
                    {
                        int subareaResult = thisSubarea.CompareTo(objSubarea, kCompareContextCacheFirstFind);
                        if (subareaResult != 0)
                        {
                            // The first difference between subareas decides the comparison.
                            return subareaResult;
                        }
                    }
                }
            } // comparing all subareas ends here
            // This point is reached only when the panels match in the values at indexes 7 and 8,
            // in element type and in subarea count. The element-type result is 0 by then, so the
            // base result has already been replaced.
            return 0;
        }

        /// <summary>
        /// Create a new data element of the correct type.
        /// </summary>
        /// <param name="newDataType"></param>
        /// <returns>Data object or null if failed.</returns>
        public override object createNew(Jalranix.BrxEnums.NewDataType newDataType)
        {
            // Only eStandard builds an object directly. Every other request goes through the
            // standard manager, which takes ownership of the new object. That path returns null
            // when the manager is missing or when it produces something that is not a curtain
            // panel.
            if (newDataType == Jalranix.BrxEnums.NewDataType.kNewInstance)
            {
                //
                // just create a new one.
                //
                return new BrxCurtainPanelData();
            }
            else
            {
                //
                // no cache. Create a new one via the standard manager, so that
                // the standard manager takes ownership of the object
                //
                BrxIData data = null;
                Jalranix.BrxDataManagers.BrxIStandardManager standardManager =
                    Jalranix.BrxDataManagers.BrxBuildingBookInternationalizationManager.instance().StandardManager;

                if (standardManager == null)
                {
                    Jalranix.BrxUtils.BrxUtil.dbgMessage(string.Format(
                        "{0}::{1}; standard manager not set!",
                        "BrxCurtainPanelData",
                        "createInstance"));
                    return null;
                }

                standardManager.createData(ref data, Jalranix.BrxEnums.DataType.kBbiCurtainPanelData);

                BrxCurtainPanelData result = data as BrxCurtainPanelData;
                if (result == null)
                {
                    Jalranix.BrxUtils.BrxUtil.dbgMessage(string.Format(
                        "{0}::{1}; failed!",
                        "BrxCurtainPanelData",
                        "createInstance"));
                    return null;
                }

                return result;
            }
        }

        /// <summary>
        /// copyFrom: Need to copy a new copy from a quantity to prevent
        /// messing up any used shares.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="context"></param>
        public override void copyFrom(object obj, int context)
        {
            // Non-panel objects are ignored completely, and nothing is copied from them.
            if (obj is BrxCurtainPanelData)
            {
                base.copyFrom(obj, context);
                BrxQuantityDataArray subareas = null;
                //
                // make sure, data parent is set properly
                //
                base.getFieldValue((int)EFields.kSubareas, ref subareas);
                if (subareas != null)
                {
                    int numSubareas = subareas.size();
                    int i = 0;
                    while (i < numSubareas)
                    {
                        BrxQuantityData subarea = subareas.getAt(i) as BrxQuantityData;
                        if (subarea != null)
                        {
                            // After copying, each subarea's parent is pointed back to this panel.
                            // Without this step, subareas taken from the source would still report
                            // the source panel as their parent.
                            subarea.ParentData = this;
                        }
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Called whenever we should stuff our properties into the
        /// standard properties interface.
        /// </summary>
        /// <param name="context">Context data. This includes a handle to the properly initialized base class and elements</param>
        /// <returns>eOk, eInvalidInput if the context is invalid, otherwise an appropriate error value</returns>
        public override Jalranix.BrxEnums.ResultStatus createProperties(BrxPropertiesContext context)
        {
            if (context == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            if (context.Properties == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            if (context.Properties.DataGridView == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            //
            // create context menu
            //
            Jalranix.BrxEnums.ResultStatus resultStatus = createContextMenu(context, false, false, true, true, true, true, true);
            if (resultStatus != Jalranix.BrxEnums.ResultStatus.kOk)
            {
                return resultStatus;
            }
            //
            // now call own base
            //
            resultStatus = base.createProperties(context);

            if (resultStatus != Jalranix.BrxEnums.ResultStatus.kOk)
            {
                return resultStatus;
            }

            BrxResourceManager resourceManager =
                Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBrxBase, Jalranix.BrxEnums.Culture.kNeutral);
            if (resourceManager == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            //
            // set data from type
            //
            BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiCurtainPanel", 9);
            //
            // create invisible fields
            //
            Jalranix.BrxData.BrxInvisibleColumnsData invisibleColumnsData =
                new Jalranix.BrxData.BrxInvisibleColumnsData(true, false, false, false, true);
            return createInvisiblePropertiesToDialog(
                "FieldGroupBbiCurtainPanel",
                context,
                invisibleColumnsData);
        }
        /// <summary>
        /// setDataToDialog: Conversion from data to the UI.
        /// </summary>
        /// <param name="context"></param>
        /// <returns>Result status</returns>
        public override Jalranix.BrxEnums.ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            //
            // call own base
            //
            base.setDataToDialog(context);
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// Handle property modification from the UI.
        /// </summary>
        /// <param name="propertyModified">Property that has been modified</param>
        /// <param name="context">Contextual data</param>
        /// <returns>eOk or error status</returns>
        public override Jalranix.BrxEnums.ResultStatus onPropertyModified(Jalranix.BrxData.BrxProperties.BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            Jalranix.BrxEnums.ResultStatus resultStatus = base.onPropertyModified(propertyModified, context);
            if (resultStatus != Jalranix.BrxEnums.ResultStatus.kOk)
            {
                return resultStatus;
            }

            // base class didn't handle the event. Handling in derived class
            if (propertyModified == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            if (propertyModified.Parent == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            Jalranix.BrxData.BrxProperties.BrxPropertyArrayArray parent = propertyModified.Parent.Parent;

            if (parent == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            if (parent.DataGridView == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            if (propertyModified.Value == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            if (propertyModified.Value.ValueCurrent == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // propertyData is read but never used. After the checks above, every modification that
            // the base class does not reject returns eOk.
            Jalranix.BrxData.BrxProperties.BrxIDataProperties propertyData = parent.CurrentData;

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// Highlight the curtain panel and its subareas, and collect the elements
        /// to be set transparent or to be isolated.
        /// </summary>
        /// <param name="obj">Highlight context: BrxHighlightContext is expected here, otherwise error.</param>
        /// <returns>eOk or eInvalidInput</returns>
        public override Jalranix.BrxEnums.ResultStatus highlight(object obj)
        {
            BrxHighlightContext highlightContext = obj as BrxHighlightContext;
            using (Autodesk.Revit.DB.CurveArray curves = new Autodesk.Revit.DB.CurveArray())
            {
                // The null check sits inside the using block, so the CurveArray is created and
                // disposed even when the method returns eInvalidInput.
                if (highlightContext == null)
                {
                    return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                }

                if (!highlightContext.CountFacesForHighlightEnabled &&
                    highlightContext.HighlightElements &&
                    highlightContext.HighlightMethod != Jalranix.BrxEnums.HighlightMethod.kNoTransparency)
                {
                    using (BrxElementIdArray relatedElementIds = new BrxElementIdArray())
                    {
                        // This path runs only when face counting is off and highlighting uses
                        // transparency. Related elements of the panel's Revit element are gathered
                        // into the transparency list.
                        BrxUtil.getRelatedElements(mElementId.getElement(), true, true, relatedElementIds);
                        Jalranix.BrxDataManagers.BrxBuildingBookManager.instance().getElementsForIsolate(
                            relatedElementIds,
                            highlightContext.ElementToSetTransparencyIds);
                        //
                        // highlight the subareas without changing the highlight settings
                        //
                        Jalranix.BrxEnums.HighlightMethod highlightMethod = highlightContext.HighlightMethod;
                        // The method and the isolate flag are switched off while the subareas are
                        // highlighted, so the subareas do not apply transparency or isolation of
                        // their own. Both values are restored right after, before the isolate
                        // block below reads IsolateElements again.
                        highlightContext.HighlightMethod = Jalranix.BrxEnums.HighlightMethod.kUndefined;
                        bool isolateElements = highlightContext.IsolateElements;
                        highlightContext.IsolateElements = false;
                        BrxQuantityDataArray subareas = null;
                        base.getFieldValue((int)EFields.kSubareas, ref subareas);
                        highlightContext.highlightQuantityDataArray(subareas, false, false);
                        highlightContext.HighlightMethod = highlightMethod;
                        highlightContext.IsolateElements = isolateElements;
                    }
                }

                // Isolation is checked after the original settings have been restored. The isolate
                // list gets the related elements, and the subareas are highlighted with isolation
                // enabled through the second argument.
                if (highlightContext.IsolateElements &&
                    highlightContext.HighlightIsolateMethod == Jalranix.BrxEnums.HighlightIsolateMethod.kTransparent)
                {
                    using (BrxElementIdArray isolateElementIds = new BrxElementIdArray())
                    {
                        BrxUtil.getRelatedElements(mElementId.getElement(), true, true, isolateElementIds);
                        Jalranix.BrxDataManagers.BrxBuildingBookManager.instance().getElementsForIsolate(
                            isolateElementIds,
                            highlightContext.ElementToIsolateIds);
                        BrxQuantityDataArray subareas = null;
                        base.getFieldValue((int)EFields.kSubareas, ref subareas);
                        highlightContext.highlightQuantityDataArray(subareas, true, false);
                    }
                }

                // The base highlight runs last, after the transparency and isolate lists have been
                // filled here.
                base.highlight(obj);
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// Register the data object, its quantity configuration and its fields.
        /// </summary>
        /// <param name="registerContextData">Registration context data.</param>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData != null &&
                registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                // A priority request only reports eHigh. Fields and configuration are registered
                // only on the non-priority path, and that path also covers a null context.
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
            }
            else
            {
                Jalranix.CyvivikData.CyvivikQuantityConfigurationData configurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
                if (configurationData != null)
                {
                    configurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiCurtainPanelName);
                    configurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiCurtainPanelSubareas);
                    configurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiCurtainPanelMaterial);
                    configurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiCurtainPanelQuantityId);
                    configurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiCurtainPanelWidth);
                    configurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiCurtainPanelHeight);
                    configurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiCurtainPanelThickness);
                    configurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiCurtainPanelArea);
                    configurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiCurtainPanelVolume);
                    configurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiCurtainPanelCircumference);
                    configurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiCurtainPanelIgnore);
                    configurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiCurtainPanelHostQuantityId);
                }
                // The field order in the configuration above follows the EFields order from kName
                // through kHostQuantityId.
                registerData(registerContextData, configurationData);
                // registerFields returns a status that is ignored here.
                registerFields();
            }
        }
        /// <summary>
        /// Process the data object according to the given process type.
        /// </summary>
        /// <param name="processType">Type of processing requested.</param>
        /// <param name="context">Context data.</param>
        /// <returns>eOk or error status.</returns>
        public override Jalranix.BrxEnums.ResultStatus process(Jalranix.BrxEnums.ProcessType processType, BrxProcessContextData context)
        {
            if (processType == Jalranix.BrxEnums.ProcessType.kCalculateFieldValues)
            {
                // eUpdateElement falls through to eOk without doing anything. Only the types not
                // handled here are passed on to base.process.
                base.calculateAllFieldValues(null, null);
            }
            else if (processType != Jalranix.BrxEnums.ProcessType.kUpdateElement)
            {
                if (processType == Jalranix.BrxEnums.ProcessType.kGetSortFields)
                {
                    BrxIntArray sortFields = new BrxIntArray();
                    sortFields.Add(5);
                    sortFields.Add(0);
                    // context is dereferenced here without a null check, unlike the
                    // eCollectElementIds branch below. Sort fields 5 and 0 are always added, and 4
                    // is added only when FoundData is set.
                    if (context.FoundData)
                    {
                        sortFields.Add(4);
                    }
                    context.ExtraData = sortFields;
                }
                else if (processType == Jalranix.BrxEnums.ProcessType.kCollectElementIds)
                {
                    if (context == null)
                    {
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                    }
                    BrxElementIdArray elementIds = context.ExtraData as BrxElementIdArray;
                    if (elementIds == null)
                    {
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                    }
                    //
                    // collect the element ids of all subareas
                    //
                    BrxQuantityDataArray subareas = null;
                    base.getFieldValue((int)EFields.kSubareas, ref subareas);
                    if (subareas != null)
                    {
                        int numSubareas = subareas.size();
                        int i = 0;
                        while (i < numSubareas)
                        {
                            BrxCurtainPanelSubareaData subarea = subareas.getAt(i) as BrxCurtainPanelSubareaData;
                            if (subarea != null && subarea.ElementIds != null)
                            {
                                // Element IDs are collected only from entries that are
                                // BrxCurtainPanelSubareaData. Subareas of any other quantity type
                                // in the array add nothing.
                                elementIds.add(subarea.ElementIds);
                            }
                            i++;
                        }
                    }
                }
                else
                {
                    return base.process(processType, context);
                }
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// Return the type of the data object.
        /// </summary>
        /// <returns>Type of this instance of the class. In this case, eBrxCurtainPanel.</returns>
        public override Jalranix.BrxEnums.DataType getDataType()
        {
            return Jalranix.BrxEnums.DataType.kBbiCurtainPanelData;
        }
        /// <summary>
        /// Get a data array field value from the object data array's ElementId.
        /// </summary>
        /// <param name="nIndex">the field accessed. This should be kSubareas in this case.</param>
        /// <param name="arr">Quantity data array to be populated.</param>
        /// <returns>eOk or eInvalidInput if no data in the input array.</returns>
        public override Jalranix.BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
        {
            switch (nIndex)
            {
                // The case numbers 474–494 are external field numbers mapped onto this class's
                // EFields. Any number that is not listed returns eNotImplementedYet and leaves the
                // ref argument unchanged.
                case 485:
                    return getFieldValueExt((int)EFields.kSubareas, ref arr);
            }
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }
        /// <summary>
        /// Get a data array field value from the object data array's ElementId.
        /// </summary>
        /// <param name="nIndex">the field accessed: kQuantityId, kHostQuantityId.</param>
        /// <param name="intArray">Quantity data array to be populated.</param>
        /// <returns>eOk or eInvalidInput if no data in the input array.</returns>
        public override Jalranix.BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
        {
            switch (nIndex)
            {
                case 475:
                    return getFieldValueExt((int)EFields.kQuantityId, ref intArray);
                case 489:
                    return getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);
            }

            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }
        /// <summary>
        /// Get an ElementId field value from the object data array's ElementId.
        /// </summary>
        /// <param name="nIndex">the field accessed. This should be kMaterial in this case.</param>
        /// <param name="elemId">ElementId to be populated with the required data element id.</param>
        /// <returns>eOk or eInvalidInput if no data in the input array.</returns>
        public override Jalranix.BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref Autodesk.Revit.DB.ElementId elemId)
        {
            switch (nIndex)
            {
                case 474:
                    return getFieldValueExt((int)EFields.kMaterial, ref elemId);
            }

            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }
        /// <summary>
        /// Get a double field value from the object data array's ElementId.
        /// </summary>
        /// <param name="nIndex">the field accessed: kArea, kVolume.</param>
        /// <param name="dValue">double value to be populated.</param>
        /// <returns>eOk or eInvalidInput if no data in the input array.</returns>
        public override Jalranix.BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {
            switch (nIndex)
            {
                case 476:
                    return getFieldValueExt((int)EFields.kArea, ref dValue);
                case 480:
                    return getFieldValueExt((int)EFields.kVolume, ref dValue);
            }

            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }
        /// <summary>
        /// Get a bool value from the object data array's ElementId.
        /// </summary>
        /// <param name="nIndex">the field accessed: kIgnore or the multiple edit field.</param>
        /// <param name="bValue">bool value to be populated.</param>
        /// <returns>eOk or eInvalidInput if no data in the input array.</returns>
        public override Jalranix.BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            BrxQuantityDataArray arr = null;
            switch (nIndex)
            {
                case 484:
                    return getFieldValueExt((int)EFields.kIgnore, ref bValue);
                case 494:

                    //
                    // see if the multiple edit field is allowed and
                    // if it is, return true for multiple edit field
                    //
                    bValue = false;
                    arr = null;
                    getFieldValue((int)EFields.kSubareas, ref arr);

                    if (arr == null)
                    {
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                    }




                    // Multiple edit is offered only when the panel has more than one subarea. For
                    // example, 2 subareas give true, while 0 or 1 give false.
                    int numQuantities = (arr.size() > 1) ? 1 : 0;
                    bValue = (numQuantities != 0);
                    return Jalranix.BrxEnums.ResultStatus.kOk;
            }

            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }
        /// <summary>
        /// update: Update the quantity.
        /// </summary>
        /// <param name="oldData">The "OLD" copy of this data. New updates are read from our own data members</param>
        /// <param name="context">Context data: This can be passed to the process function as well</param>
        /// <returns>eOk or error status.</returns>
        public override Jalranix.BrxEnums.ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
        {
            //
            // lets see if we can just copy from the old one
            //
            BrxCurtainPanelData _oldData = oldData as BrxCurtainPanelData;
            BrxCurtainPanelSubareaData subareaData = null;
            BrxIntArray quantityIds = null;
            int dataType = -1;

            // The base update always runs, even when oldData turns out not to be a curtain panel
            // and the method then returns eInvalidInput.
            base.update(oldData, context);

            if (_oldData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            //
            // get our own array
            //
            BrxQuantityDataArray currentSubareas = null;
            base.getFieldValue((int)EFields.kSubareas, ref currentSubareas);
            if (currentSubareas == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            //
            // get the new arry
            //
            BrxQuantityDataArray otherSubareas = null;
            _oldData.getFieldValue((int)EFields.kSubareas, ref otherSubareas);
            if (otherSubareas == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            int arrayIndex;
            int arraySize;
            arrayIndex = 0;
            arraySize = otherSubareas.size();
            while (arrayIndex < arraySize)
            {
                subareaData = otherSubareas.getAt(arrayIndex) as BrxCurtainPanelSubareaData;
                if (subareaData != null)
                {
                    //
                    // set parent id again, for we come from another data item
                    // and we need the unique id prefixed with 100000 because every curtain panel
                    // may have the same unique ID
                    //
                    subareaData.getFieldValue((int)BrxCurtainPanelSubareaData.EFields.kSize, ref dataType);
                    // Only subareas whose kSize field holds 5 are taken over. This is the same
                    // value that addSubareaNumerical writes, so user-added subareas pass, while
                    // subareas with any other value, including the -1 initial value when nothing
                    // is read, are left behind.
                    if (dataType == 5)
                    {
                        // The offset of 100000 keeps the subarea Id from clashing with Ids already
                        // used in this panel, because each panel can assign the same unique Id.
                        // For example, Id 12 becomes 100012. The object itself is moved into
                        // currentSubareas, so it is also changed as seen from the old panel's
                        // array.
                        subareaData.Id += 100000;
                        currentSubareas.add(subareaData);
                        //
                        // we need to set the uniqueId as existing
                        // otherwise all quantity ids will be new in present time
                        //
                        quantityIds = null;
                        subareaData.getFieldValue(
                            (int)BrxCurtainPanelSubareaData.EFields.kQuantityId,
                            ref quantityIds);

                        if (quantityIds != null)
                        {
                            if (quantityIds.Count > 0)
                            {
                                BrxBbiQuantityIdData quantityIdData = null;
                                Jalranix.BrxDataManagers.BrxBbiQuantityIdManager.instance().getQuantityIdDataFromId(quantityIds[0], ref quantityIdData);
                                if (quantityIdData != null)
                                {
                                    // Marking the first quantity ID as existing keeps it from
                                    // being handed out as a new quantity ID. Only quantityIds[0]
                                    // is marked; any further IDs in the array are not touched.
                                    quantityIdData.markAsExisting();
                                }
                            }
                        }

                        int foundIndex = 0;
                        // Field 142 is looked up as a raw number in ModifiedFields. When it is
                        // absent there, the name is rebuilt from the localized user-area prefix
                        // and the first run of digits in the old name. For example, an old name
                        // ending in 3 becomes the prefix followed by " 3". A name with no digits
                        // is kept as it was.
                        if (subareaData.ModifiedFields.find(142, 0, ref foundIndex) == false)
                        {
                            string name = null;
                            subareaData.getFieldValue((int)BrxCurtainPanelSubareaData.EFields.kName, ref name);
                            System.Text.RegularExpressions.Match thisMatch =
                                System.Text.RegularExpressions.Regex.Match(name, "(\\d+)");
                            if (thisMatch.Success)
                            {
                                name = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea) + ' ' +
                                    thisMatch.Groups[1].Value;
                                subareaData.setFieldValue(
                                    (int)BrxCurtainPanelSubareaData.EFields.kName,
                                    name);
                            }
                        }

                        subareaData.ParentData = this;
                    }
                }
                arrayIndex++;
            }
            //
            // now recalculate all field values
            //
            process(Jalranix.BrxEnums.ProcessType.kCalculateFieldValues, null);

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// Set the level parameter and the invisible columns to the dialog.
        /// </summary>
        /// <param name="context">Context data.</param>
        /// <returns>eOk or error status.</returns>
        public override Jalranix.BrxEnums.ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
        {
            if (context == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiCurtainPanel", mElementId.getElement(), true);
            Jalranix.BrxData.BrxInvisibleColumnsData invisibleColumnsData =
                new Jalranix.BrxData.BrxInvisibleColumnsData(true, false, false, false, true);
            return addInvisiblePropertiesToDialog(
                "FieldGroupBbiCurtainPanel",
                context,
                invisibleColumnsData);
        }
        /// <summary>
        /// createInstance: Factory method to get an instance from the BBI data cache,
        /// as opposed to constructing a new instance in library space.
        /// </summary>
        /// <returns>An instance of this class, initialized from the BBI data cache.</returns>
        public static BrxCurtainPanelData createInstance()
        {
            //
            // get object from cache
            //
            BrxCurtainPanelData _obj = Jalranix.BrxUtils.BrxCacheManager.getObject(Jalranix.BrxEnums.DataType.kBbiCurtainPanelData) as BrxCurtainPanelData;
            if (_obj == null)
                return null;
            // The cached instance serves only as a prototype. The caller receives a new object
            // from createNew, and null if the cache holds no curtain panel.
            return _obj.createNew(Jalranix.BrxEnums.NewDataType.kNewCompleteData) as BrxCurtainPanelData;
        }

        /// <summary>
        /// Register the field definitions of the curtain panel.
        /// </summary>
        /// <returns>eOk or error</returns>
        public static Jalranix.BrxEnums.ResultStatus registerFields()
        {
            Jalranix.BrxDataManagers.BrxFieldsManager fieldsManager =
                Jalranix.BrxDataManagers.BrxFieldsManager.instance();
            BrxBuildingPartTypeEnumHandleData buildingPartTypeHandleData = new BrxBuildingPartTypeEnumHandleData();

            // The fieldsManager check comes after the enum handle is constructed. If the manager
            // is null, that handle and everything after it are skipped.
            if (fieldsManager == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            Jalranix.BrxEnums.ResultStatus resultStatus = Jalranix.BrxEnums.ResultStatus.kOk;
            BrxFieldDefinitionGroupData groupFieldDefinition = new BrxFieldDefinitionGroupData();
            if (groupFieldDefinition != null)
            {
                groupFieldDefinition.Name.set(
                    "FieldGroupBbiCurtainPanel",
                    false,
                    Jalranix.BrxEnums.Modules.kNone,
                    Jalranix.BrxEnums.Culture.kInvalid);
                groupFieldDefinition.Index = 0;
                groupFieldDefinition.TreeLevels = 0;

                // The group has to be registered before the fields, because every field below
                // points to it through UiGroupData.
                resultStatus = fieldsManager.addFieldDefinitionGroup(
                    Jalranix.BrxEnums.FieldGroups.kBbiCurtainPanel,
                    Jalranix.BrxEnums.DataType.kBbiCurtainPanelData,
                    groupFieldDefinition);

                BrxStringResource invalidValueResourceString = new BrxStringResource();

                if (invalidValueResourceString == null)
                {
                    return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                }
                invalidValueResourceString.set(
                    "StrValueNotAvailable",
                    true,
                    Jalranix.BrxEnums.Modules.kBrxBase,
                    Jalranix.BrxEnums.Culture.kNeutral);

                //
                // there are also some quantity data object fields that are specific to this class.
                //

                Jalranix.BrxData.BrxFieldDefinitionDataString fieldDefinitionName =
                    new BrxFieldDefinitionDataString();

                if (fieldDefinitionName != null)
                {
                    fieldDefinitionName.Name.set(
                        "FieldElement",
                        true,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    fieldDefinitionName.UiGroupData = groupFieldDefinition;
                    fieldDefinitionName.UiIndex = 2;
                    fieldDefinitionName.DataIndex = (int)BrxCurtainPanelData.EFields.kName;
                    fieldDefinitionName.UiEditable = true;
                    fieldDefinitionName.UiProcessModified = false;
                    fieldDefinitionName.UiReadOnly = false;
                    fieldDefinitionName.UiProcessReadOnly = true;
                    fieldDefinitionName.UiMultiEdit = true;
                    fieldDefinitionName.UIColumnCanBeHidden = false;
                    fieldDefinitionName.UiFormatType = Jalranix.BrxData.BrxFieldDefinitionDataString.EFormatType.kString;
                    // Each addFieldDefinition overwrites resultStatus. Only the outcome of the
                    // last registration, the host quantity ID, is returned, and earlier failures
                    // are not reported.
                    resultStatus = fieldsManager.addFieldDefinition(
                        Jalranix.BrxEnums.Fields.kBbiCurtainPanelName,
                        fieldDefinitionName);
                }


                //
                // Subareas
                //
                BrxFieldDefinitionQuantityDataArray fieldSubareas =
                    new BrxFieldDefinitionQuantityDataArray();

                if (fieldSubareas != null)
                {
                    fieldSubareas.Name.set(
                        "FieldSubareas",
                        true,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    fieldSubareas.UiGroupData = groupFieldDefinition;
                    fieldSubareas.UiIndex = 4;
                    fieldSubareas.DataIndex = (int)BrxCurtainPanelData.EFields.kSubareas;
                    fieldSubareas.UiEditable = true;
                    fieldSubareas.DefaultDataType = Jalranix.BrxEnums.DataType.kBbiCurtainPanelSubareaData;
                    fieldSubareas.FormatType = Jalranix.BrxData.BrxFieldDefinitionQuantityDataArray.EFormatType.kAddDataToDialog;
                    fieldSubareas.UiReadOnly = false;
                    fieldSubareas.UiProcessReadOnly = true;
                    fieldSubareas.UIColumnCanBeHidden = false;

                    fieldSubareas.UiText.set(
                        "...",
                        false,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    resultStatus = fieldsManager.addFieldDefinition
                        (Jalranix.BrxEnums.Fields.kBbiCurtainPanelSubareas,
                        fieldSubareas);
                    // The subarea field is made the group's child array. Its DefaultDataType
                    // decides that entries created in this array are curtain panel subareas.
                    groupFieldDefinition.ChildDataArrayFieldDefinitionData = fieldSubareas;
                }
                //
                // MATERIAL
                //
                BrxFieldDefinitionDataElementId fieldMaterial =
                    new BrxFieldDefinitionDataElementId();
                if (fieldMaterial != null)
                {
                    fieldMaterial.Name.set(
                        "FieldMaterial",
                        true,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    fieldMaterial.UiGroupData = groupFieldDefinition;
                    fieldMaterial.UiIndex = 3;
                    fieldMaterial.DataIndex = (int)BrxCurtainPanelData.EFields.kMaterial;
                    fieldMaterial.UiEditable = true;
                    fieldMaterial.UiFormatType = Jalranix.BrxData.BrxFieldDefinitionDataElementId.EFormatType.kPickList;
                    fieldMaterial.UiShowWhenValueNotSet = invalidValueResourceString;
                    resultStatus = fieldsManager.addFieldDefinition(
                        Jalranix.BrxEnums.Fields.kBbiCurtainPanelMaterial,
                        fieldMaterial);
                }
                //
                // Quantity ID
                //
                BrxFieldDefinitionDataIntegerArray fieldDefinitionQuantityId =
                    new BrxFieldDefinitionDataIntegerArray();
                if (fieldDefinitionQuantityId != null)
                {
                    fieldDefinitionQuantityId.Name.set(
                        "FieldQuantityId",
                        true,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    fieldDefinitionQuantityId.UiGroupData = groupFieldDefinition;
                    fieldDefinitionQuantityId.UiIndex = 8;
                    fieldDefinitionQuantityId.DataIndex = (int)BrxCurtainPanelData.EFields.kQuantityId;
                    fieldDefinitionQuantityId.UiEditable = true;
                    // Quantity IDs are kept sorted. The single-ID reads elsewhere take index 0, so
                    // they get the lowest ID.
                    fieldDefinitionQuantityId.Sorted = true;
                    fieldDefinitionQuantityId.UiShowWhenValueNotSet = invalidValueResourceString;

                    resultStatus = fieldsManager.addFieldDefinition(
                        Jalranix.BrxEnums.Fields.kBbiCurtainPanelQuantityId,
                        fieldDefinitionQuantityId);
                }
                //
                // Width
                //
                BrxFieldDefinitionData fieldWidth =
                    new BrxFieldDefinitionDataDouble();
                if (fieldWidth != null)
                {
                    fieldWidth.Name.set(
                        "FieldWidth",
                        true,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    fieldWidth.UiGroupData = groupFieldDefinition;
                    fieldWidth.DataIndex = (int)BrxCurtainPanelData.EFields.kWidth;
                    // Width, height and thickness are not editable and are read-only in the UI.
                    // They can be overridden, and they are marked for processing when modified.
                    fieldWidth.UiEditable = false;
                    fieldWidth.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    fieldWidth.UiProcessModified = true;
                    fieldWidth.UiCanBeOverriden = true;
                    fieldWidth.UiReadOnly = true;
                    fieldWidth.UiProcessReadOnly = true;
                    fieldWidth.UiProcessNotAvailable = true;
                    fieldWidth.UiShowWhenValueNotSet = invalidValueResourceString;
                    resultStatus = fieldsManager.addFieldDefinition(
                        Jalranix.BrxEnums.Fields.kBbiCurtainPanelWidth,
                        fieldWidth);
                }
                //
                // Height
                //
                BrxFieldDefinitionData fieldHeight =
                    new BrxFieldDefinitionDataDouble();
                if (fieldHeight != null)
                {
                    fieldHeight.Name.set(
                        "FieldHeight",
                        true,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    fieldHeight.UiGroupData = groupFieldDefinition;
                    fieldHeight.DataIndex = (int)BrxCurtainPanelData.EFields.kHeight;
                    fieldHeight.UiEditable = false;
                    fieldHeight.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    fieldHeight.UiProcessModified = true;
                    fieldHeight.UiCanBeOverriden = true;
                    fieldHeight.UiReadOnly = true;
                    fieldHeight.UiProcessReadOnly = true;
                    fieldHeight.UiProcessNotAvailable = true;
                    fieldHeight.UiShowWhenValueNotSet = invalidValueResourceString;
                    resultStatus = fieldsManager.addFieldDefinition(
                        Jalranix.BrxEnums.Fields.kBbiCurtainPanelHeight,
                        fieldHeight);
                }
                //
                // Thickness
                //
                BrxFieldDefinitionData fieldThickness =
                    new BrxFieldDefinitionDataDouble();
                if (fieldThickness != null)
                {
                    fieldThickness.Name.set(
                        "FieldThickness",
                        true,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    fieldThickness.UiGroupData = groupFieldDefinition;
                    fieldThickness.DataIndex = (int)BrxCurtainPanelData.EFields.kThickness;
                    fieldThickness.UiEditable = false;
                    fieldThickness.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    fieldThickness.UiProcessModified = true;
                    fieldThickness.UiCanBeOverriden = true;
                    fieldThickness.UiReadOnly = true;
                    fieldThickness.UiProcessReadOnly = true;
                    fieldThickness.UiProcessNotAvailable = true;
                    fieldThickness.UiShowWhenValueNotSet = invalidValueResourceString;
                    resultStatus = fieldsManager.addFieldDefinition(
                        Jalranix.BrxEnums.Fields.kBbiCurtainPanelThickness,
                        fieldThickness);
                }

                //
                // Area
                //
                BrxFieldDefinitionData fieldArea =
                    new BrxFieldDefinitionDataDouble();

                // The area calculation is bound to the host-floor-area field. Its parent is set
                // before the definition is filled in, so the two objects reference each other.
                BrxFieldCalculationData fieldAreaCalculationData =
                    Jalranix.BrxData.BrxFieldCalculationData.getFieldCalculationData(
                    Jalranix.BrxEnums.Fields.kBbiCurtainPanelArea,
                    Jalranix.BrxData.BrxFieldCalculationData.EType.kArea);
                if (fieldAreaCalculationData != null)
                {
                    fieldAreaCalculationData.ParentFieldDefinitionData = fieldArea;
                }

                if (fieldArea != null)
                {
                    fieldArea.Name.set(
                        "FieldArea",
                        true,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    fieldArea.UiGroupData = groupFieldDefinition;
                    fieldArea.UiIndex = 5;
                    fieldArea.DataIndex = (int)BrxCurtainPanelData.EFields.kArea;
                    fieldArea.UiEditable = true;
                    fieldArea.UiProcessModified = true;
                    fieldArea.UiCanBeOverriden = true;
                    fieldArea.UiReadOnly = true;
                    fieldArea.UiProcessReadOnly = true;
                    fieldArea.UiUnits = Jalranix.BrxEnums.Units.kArea;
                    fieldArea.UiProcessNotAvailable = true;
                    fieldArea.UiShowWhenValueNotSet = invalidValueResourceString;
                    fieldArea.UiValidationArray.add(fieldsManager.ValidatorArea);
                    fieldArea.FieldCalculationData = fieldAreaCalculationData;
                    resultStatus = fieldsManager.addFieldDefinition(
                        Jalranix.BrxEnums.Fields.kBbiCurtainPanelArea,
                        fieldArea);
                }

                //
                // Volume
                //
                BrxFieldDefinitionData fieldVolume =
                    new BrxFieldDefinitionDataDouble();

                BrxFieldCalculationData fieldVolumeCalculationData =
                    Jalranix.BrxData.BrxFieldCalculationData.getFieldCalculationData(
                    Jalranix.BrxEnums.Fields.kBbiCurtainPanelVolume,
                    Jalranix.BrxData.BrxFieldCalculationData.EType.kVolume);
                if (fieldVolumeCalculationData != null)
                {
                    fieldVolumeCalculationData.ParentFieldDefinitionData = fieldVolume;
                }

                if (fieldVolume != null)
                {
                    fieldVolume.Name.set(
                        "FieldVolume",
                        true,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    fieldVolume.UiGroupData = groupFieldDefinition;
                    fieldVolume.UiIndex = 6;
                    fieldVolume.DataIndex = (int)BrxCurtainPanelData.EFields.kVolume;
                    fieldVolume.UiEditable = true;
                    fieldVolume.UiProcessModified = true;
                    fieldVolume.UiCanBeOverriden = true;
                    fieldVolume.UiReadOnly = true;
                    fieldVolume.UiProcessReadOnly = true;
                    fieldVolume.UiUnits = Jalranix.BrxEnums.Units.kVolume;
                    fieldVolume.UiProcessNotAvailable = true;
                    fieldVolume.UiShowWhenValueNotSet = invalidValueResourceString;
                    fieldVolume.UiValidationArray.add(fieldsManager.ValidatorVolume);
                    fieldVolume.FieldCalculationData = fieldVolumeCalculationData;
                    resultStatus = fieldsManager.addFieldDefinition(
                        Jalranix.BrxEnums.Fields.kBbiCurtainPanelVolume,
                        fieldVolume);
                }

                //
                // Circumference
                //
                BrxFieldDefinitionData fieldCircumference =
                    new BrxFieldDefinitionDataDouble();

                BrxFieldCalculationData fieldCircumferenceCalculationData =
                    Jalranix.BrxData.BrxFieldCalculationData.getFieldCalculationData(
                    Jalranix.BrxEnums.Fields.kBbiCurtainPanelCircumference,
                    Jalranix.BrxData.BrxFieldCalculationData.EType.kCircumference);
                if (fieldCircumferenceCalculationData != null)
                {
                    fieldCircumferenceCalculationData.ParentFieldDefinitionData = fieldCircumference;
                }

                if (fieldCircumference != null)
                {
                    fieldCircumference.Name.set(
                        "FieldCircumference",
                        true,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    fieldCircumference.UiGroupData = groupFieldDefinition;
                    fieldCircumference.UiIndex = 7;
                    fieldCircumference.DataIndex = (int)BrxCurtainPanelData.EFields.kCircumference;
                    fieldCircumference.UiEditable = true;
                    fieldCircumference.UiProcessModified = true;
                    fieldCircumference.UiCanBeOverriden = true;
                    fieldCircumference.UiReadOnly = true;
                    fieldCircumference.UiProcessReadOnly = true;
                    fieldCircumference.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    fieldCircumference.UiProcessNotAvailable = true;
                    fieldCircumference.UiShowWhenValueNotSet = invalidValueResourceString;
                    fieldCircumference.UiValidationArray.add(fieldsManager.ValidatorLength);
                    fieldCircumference.FieldCalculationData = fieldCircumferenceCalculationData;
                    resultStatus = fieldsManager.addFieldDefinition(
                        Jalranix.BrxEnums.Fields.kBbiCurtainPanelCircumference,
                        fieldCircumference);
                }


                //
                // Ignore
                //
                BrxFieldDefinitionDataBoolean fieldIgnore =
                    new BrxFieldDefinitionDataBoolean();

                if (fieldIgnore != null)
                {
                    fieldIgnore.Name.set(
                        "FieldIgnore",
                        true,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    fieldIgnore.UiGroupData = groupFieldDefinition;
                    // kIgnore and kHostQuantityId use their enum values (10 and 11) as UI
                    // position. The other fields use explicit positions 2 to 8, and width, height
                    // and thickness set no UiIndex at all.
                    fieldIgnore.UiIndex = (int)BrxCurtainPanelData.EFields.kIgnore;
                    fieldIgnore.DataIndex = (int)BrxCurtainPanelData.EFields.kIgnore;
                    fieldIgnore.UiEditable = true;
                    fieldIgnore.UiReadOnly = false;
                    fieldIgnore.UiProcessReadOnly = true;
                    fieldIgnore.UiProcessModified = true;
                    fieldIgnore.UiMultiEdit = true;
                    fieldIgnore.UiValidationArray.add(fieldsManager.ValidatorBool);
                    fieldIgnore.UiFormatType = Jalranix.BrxData.BrxFieldDefinitionDataBoolean.EFormatType.kYesNo;
                    fieldIgnore.UIColumnCanBeHidden = false;
                    resultStatus = fieldsManager.addFieldDefinition(
                        Jalranix.BrxEnums.Fields.kBbiCurtainPanelIgnore,
                        fieldIgnore);

                    //
                    // set field to be marked as "Ignore" field
                    //
                    groupFieldDefinition.IgnoreFieldDefinitionData = fieldIgnore;
                }

                BrxFieldDefinitionDataIntegerArray fieldDefinitionHostQuantityId =
                  new BrxFieldDefinitionDataIntegerArray();
                if (fieldDefinitionHostQuantityId != null)
                {
                    fieldDefinitionHostQuantityId.Name.set(
                        "FieldHostQuantityId",
                        true,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    fieldDefinitionHostQuantityId.UiGroupData = groupFieldDefinition;
                    fieldDefinitionHostQuantityId.UiIndex = (int)BrxCurtainPanelData.EFields.kHostQuantityId;
                    fieldDefinitionHostQuantityId.DataIndex = (int)BrxCurtainPanelData.EFields.kHostQuantityId;
                    fieldDefinitionHostQuantityId.UiEditable = true;
                    // A separate string resource is built for the host quantity ID with the same
                    // key as invalidValueResourceString, so this field does not share that object.
                    BrxStringResource showResource = new BrxStringResource();
                    if (showResource == null)
                    {
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                    }
                    showResource.set(
                        "StrValueNotAvailable",
                        true,
                        Jalranix.BrxEnums.Modules.kBrxBase,
                        Jalranix.BrxEnums.Culture.kNeutral);
                    fieldDefinitionHostQuantityId.UiShowWhenValueNotSet = showResource;
                    resultStatus = fieldsManager.addFieldDefinition(
                        Jalranix.BrxEnums.Fields.kBbiCurtainPanelHostQuantityId,
                        fieldDefinitionHostQuantityId);
                }
            }
            // When the group definition is missing, nothing is registered and eOk is returned.
            return resultStatus;
        }

        /// <summary>
        /// addSubareaNumerical: Add a new subarea (numerical quantity) to our array.
        /// </summary>
        /// <param name="curtainPanelSubareaData">New data object returned to the caller.</param>
        /// <param name="quantityIdData">Reference to the quantity id object</param>
        /// <returns>eOk or eInvalidInput.</returns>
        public Jalranix.BrxEnums.ResultStatus addSubareaNumerical(
               ref BrxCurtainPanelSubareaData curtainPanelSubareaData,
               ref BrxBbiQuantityIdData quantityIdData)
        {
            Jalranix.BrxEnums.ResultStatus resultStatus = Jalranix.BrxEnums.ResultStatus.kOk;
            Autodesk.Revit.DB.Level level = null;
            BrxQuantityDataArray subareas = null;
            curtainPanelSubareaData = null;
            quantityIdData = null;

            resultStatus = getFieldValue((int)BrxCurtainPanelData.EFields.kSubareas, ref subareas);
            if (subareas == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            //
            // create new data object and add to the data array
            //
            BrxCurtainPanelSubareaData result = BrxCurtainPanelSubareaData.createInstance();
            curtainPanelSubareaData = result;
            if (result == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            //
            // get building data for unique id setting
            //
            BrxBuildingData buildingData = base.ParentData as BrxBuildingData;
            if (buildingData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            result.ParentData = this;
            // The Id comes from the parent building. Without a BrxBuildingData parent, the method
            // stops with eInvalidInput, and the out parameter still holds the created but unadded
            // subarea.
            result.Id = buildingData.NextDataID;


            // The name is chosen before the new subarea is added, so the new subarea does not
            // match its own name during the search.
            string name = getUserAreaName(subareas);

            BrxIntArray quantityIdArray = new Jalranix.BrxUtils.BrxIntArray();
            int quantityId = -1;

            Autodesk.Revit.DB.Element element = ElementId.getElement();
            if (element != null)
            {
                level = null;
                BrxUtil.getLevel(element, ref level);

                // A quantity ID is created only when the panel has a Revit element. Otherwise
                // resultStatus is left over from the subareas lookup, and the quantity ID stays
                // -1.
                resultStatus = Jalranix.BrxDataManagers.BrxBbiQuantityIdManager.instance().createQuantityId(
                    element,
                    level,
                    ref quantityIdData);
            }

            if (resultStatus == Jalranix.BrxEnums.ResultStatus.kOk)
            {
                BrxBbiQuantityIdData quantityIdDataInstance = quantityIdData;
                if (quantityIdDataInstance != null)
                {
                    quantityId = quantityIdDataInstance.Id;
                }
            }

            //
            // host quantity id
            //
            quantityIdArray.Add(quantityId);

            result.setFieldValue((int)BrxCurtainPanelSubareaData.EFields.kCount, 1);
            result.setFieldValue((int)BrxCurtainPanelSubareaData.EFields.kName, name);
            result.setFieldValue((int)BrxCurtainPanelSubareaData.EFields.kIgnore, false);
            result.setFieldValue((int)BrxCurtainPanelSubareaData.EFields.kWidth, 0.0);
            result.setFieldValue((int)BrxCurtainPanelSubareaData.EFields.kHeight, 0.0);
            result.setFieldValue((int)BrxCurtainPanelSubareaData.EFields.kCircumference, 0.0);
            result.setFieldValue((int)BrxCurtainPanelSubareaData.EFields.kThickness, 0.0);
            result.setFieldValue((int)BrxCurtainPanelSubareaData.EFields.kArea, 0.0);
            result.setFieldValue((int)BrxCurtainPanelSubareaData.EFields.kVolume, 0.0);
            result.setFieldValue((int)BrxCurtainPanelSubareaData.EFields.kQuantityId, quantityIdArray);
            result.setFieldValue((int)BrxCurtainPanelSubareaData.EFields.kNotHostBbi, false);
            // kSize = 5 marks the subarea as user-added. update uses this value to decide which
            // subareas to take over from an older copy.
            result.setFieldValue((int)BrxCurtainPanelSubareaData.EFields.kSize, 5);
            subareas.add(result);

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the localized user-area prefix followed by the lowest number from 1 upward that
        /// no subarea name in the array matches. Only BrxCurtainPanelSubareaData entries count. For
        /// example, if the names with 1 and 2 are taken, the result ends in 3.
        /// </summary>
        public string getUserAreaName(BrxQuantityDataArray quantityDataArray)
        {
            int number = 1;
            int quantityDataArraySize;
            string name = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea);
            string newName;

            while (true)
            {
                bool nameUsed = false;
                newName = name + ' ' + number;
                // The array is read again on every pass. The search costs about n×k comparisons
                // for n subareas when k numbers are taken.
                quantityDataArraySize = quantityDataArray.size();

                for (int index = 0; index < quantityDataArraySize; index++)
                {
                    BrxCurtainPanelSubareaData subareaData = quantityDataArray.getAt(index) as BrxCurtainPanelSubareaData;
                    if (subareaData != null)
                    {
                        string userName = null;
                        subareaData.getFieldValue((int)BrxCurtainPanelSubareaData.EFields.kName, ref userName);
                        // string.Compare uses the current culture and is case-sensitive. A null
                        // userName never matches, because any non-null string compares greater
                        // than null.
                        if (string.Compare(newName, userName) == 0)
                        {
                            nameUsed = true;
                            break;
                        }
                    }
                }

                if (!nameUsed)
                {
                    break;
                }

                number = number + 1;
                // The loop stops when the int counter wraps around to a negative value, which
                // prevents an endless loop. The name from that last pass is returned even if it is
                // already in use.
                if (number <= 0)
                {
                    break;
                }
            }
            return newName;
        }
        #endregion
    }
}
