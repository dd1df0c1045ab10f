/*
 * Holds the quantity data for a stacked wall in the building book: nine fields indexed by EFields
 * (name, area, volume, height, length, ignore flag, quantity IDs, sub-elements and host quantity
 * IDs). It registers their definitions and UI layout with the fields manager and fills the
 * properties grid for them. Instances are created either bare through createNew(kNewInstance) or
 * complete through the standard manager, which createInstance reaches via a cached prototype.
 * registerData describes the fields for the international standard and then calls registerFields.
 * highlight walks the sub-element array to reach wall layer data and Revit elements, and writes
 * the element IDs to make transparent or to isolate into the highlight context.
 */
using System;
using System.Linq;

using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;

using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
    /// <summary>
    /// BrxStackedWallData
    /// </summary>
    [System.Runtime.InteropServices.Guid("95F50340-D895-4B85-BD6C-27A7BE791205")]
    public class BrxStackedWallData : BrxQuantityElementBaseData
    {
        /// <summary>
        /// BrxStackedWallData Constructor
        /// </summary>
        public BrxStackedWallData()
            : base()
        {

        }

        /// <summary>
        /// EFields
        /// </summary>
        public enum EFields
        {
            /// <summary>
            /// kNone
            /// </summary>
            kNone = -1,
            /// <summary>
            /// kName
            /// </summary>
            kName = 0,
            /// <summary>
            /// kArea
            /// </summary>
            kArea = kName + 1,
            /// <summary>
            /// kVolume
            /// </summary>
            kVolume = kArea + 1,
            /// <summary>
            /// kHeight
            /// </summary>
            kHeight = kVolume + 1,
            /// <summary>
            /// kLength
            /// </summary>
            kLength = kHeight + 1,
            /// <summary>
            /// kIgnore
            /// </summary>
            kIgnore = kLength + 1,
            /// <summary>
            /// kQuantityId 
            /// </summary>
            kQuantityId = kIgnore + 1,
            /// <summary>
            /// kSubElements 
            /// </summary>
            kSubElements = kQuantityId + 1,
            /// <summary>
            /// kHostQuantityId 
            /// </summary>
            kHostQuantityId = kSubElements + 1,
            /// <summary>
            /// kSize
            /// </summary>
            kSize = kHostQuantityId + 1,

        }

        /// <summary>
        /// createNew
        /// </summary>
        /// <param name="newDataType">newDataType</param>
        /// <returns>created data</returns>
        public override object createNew(NewDataType newDataType)
        {
            // kNewInstance returns a bare object straight from the constructor. Every other
            // request type goes through the standard manager, which builds the data from its
            // DataType key.
            if (newDataType == NewDataType.kNewInstance)
            {
                return new BrxStackedWallData();
            }

            // Receives the object that the standard manager creates, through the ref parameter of
            // createData.
            BrxIData data = null;
            // Without a standard manager no complete data can be built, so the method logs the
            // failure and returns null. createInstance passes that null on to its own caller.
            BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (standardManager == null)
            {
                BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxStackedWallData"));
                return null;
            }

            // The data type key chooses which object the manager builds. kBbiStackedWallData is
            // the same value that getDataType returns.
            standardManager.createData(ref data, Jalranix.BrxEnums.DataType.kBbiStackedWallData);
            // The cast rejects any object of another class that the manager returns for this key.
            // A mismatch is logged and the method returns null instead of an object of the wrong
            // type.
            BrxStackedWallData stackedWallData = data as BrxStackedWallData;
            if (stackedWallData == null)
            {
                BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxStackedWallData"));
                return null;
            }
            return stackedWallData;
        }

        /// <summary>
        /// Holds no resources of its own, so it does nothing. Dispose calls it before the base
        /// class cleans up.
        /// </summary>
        private void releaseResources()
        {
        }

        /// <summary>
        /// On explicit disposal, this class releases its own resources first and then disposes the
        /// base. The finally block makes base.Dispose(true) run even if releaseResources throws.
        /// When disposing is false, only the base is called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    releaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        /// <summary>
        /// BrxStackedWallData.compare
        /// </summary>
        /// <param name="obj">object to compare to</param>
        /// <param name="context">comparison context</param>
        /// <returns>comparison result</returns>
        public override int CompareTo(object obj, int context)
        {
            // The base comparison is the default answer. The checks below can replace it only when
            // context is 5 and the other object is also a stacked wall.
            int result = base.CompareTo(obj, context);
            // Any context other than 5 keeps the base ordering unchanged.
            if(context != 5)
                return result;

            BrxStackedWallData other = obj as BrxStackedWallData;
            if (other == null)
                return result;

            // The same pair of doubles receives each quantity field in turn, one getFieldValue
            // call per side.
            BrxQuantityDataArray subelementsThis = null;
            BrxQuantityDataArray subelementsThat = null;
            double valueThis = 0.0;
            double valueThat = 0.0;

            // Area, volume, height and length are compared in that order with BrxUtilDb.compare.
            // The first pair not reported as kEquals ends the method with the base result, so the
            // refinement below applies only to walls whose four quantities all match. Example:
            // areas 12.5 and 12.5 move on to volume, while areas 12.5 and 13.0 return the base
            // result at once.
            getFieldValue((int)EFields.kArea, ref valueThis);
            other.getFieldValue((int)EFields.kArea, ref valueThat);
            if (BrxUtilDb.compare(valueThis, valueThat) != CompareStatus.kEquals)
                return result;

            getFieldValue((int)EFields.kVolume, ref valueThis);
            other.getFieldValue((int)EFields.kVolume, ref valueThat);
            if (BrxUtilDb.compare(valueThis, valueThat) != CompareStatus.kEquals)
                return result;

            getFieldValue((int)EFields.kHeight, ref valueThis);
            other.getFieldValue((int)EFields.kHeight, ref valueThat);
            if (BrxUtilDb.compare(valueThis, valueThat) != CompareStatus.kEquals)
                return result;

            getFieldValue((int)EFields.kLength, ref valueThis);
            other.getFieldValue((int)EFields.kLength, ref valueThat);
            if (BrxUtilDb.compare(valueThis, valueThat) != CompareStatus.kEquals)
                return result;

            // Once the quantities are equal, the base result is dropped and the element-type
            // comparison decides. A nonzero value from it is returned as the ordering.
            result = compareElementType(other, false);
            if (result != 0)
                return result;

            // Sub-elements settle the remaining tie. A missing array on either side returns -1.
            getFieldValue((int)EFields.kSubElements, ref subelementsThis);
            other.getFieldValue((int)EFields.kSubElements, ref subelementsThat);
            if(subelementsThis == null)
                return -1;

            if (subelementsThat == null)
                return -1;

            // Walls with different sub-element counts are ordered by count. For example, 2 against
            // 4 gives 2.CompareTo(4) = -1, and 4 against 2 gives 1. Equal counts make the two
            // walls compare as equal.
            if (BrxUtilDb.compare(subelementsThis.size(), subelementsThat.size()) != CompareStatus.kEquals)
                return subelementsThis.size().CompareTo(subelementsThat.size());

            return 0;
        }

        /// <summary>
        /// createProperties
        /// </summary>
        /// <param name="context">context</param>
        /// <returns>result status</returns>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            // The properties grid is reached through context.Properties.DataGridView, so each link
            // of that chain is checked before anything is created. A missing link returns
            // kInvalidInput.
            if (context == null)
                return ResultStatus.kInvalidInput;

            if (context.Properties == null)
                return ResultStatus.kInvalidInput;
                
            if (context.Properties.DataGridView == null)
                return ResultStatus.kInvalidInput;

            // The context menu is built first, then the base properties. A status other than kOk
            // from either one stops the build and is passed back.
            ResultStatus result = createContextMenu(context, false, false, true, true, true, true, true);
            if (result != ResultStatus.kOk)
                return result;

            result = base.createProperties(context);
            if (result != ResultStatus.kOk)
                return result;

            // Component count and level get extra parameter properties in the stacked wall group.
            // Their indices 3 and 9 fall between the UiIndex values that registerFields assigns
            // (2, 4 to 8, 10 and 11).
            BrxBuildingbookUtil.componentCountParameterCreateProperty(context, "FieldGroupBbiStackedWall", 3);
            BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiStackedWall", 9);

            // Hidden properties for the same group are added last, and their status becomes the
            // result.
            return createInvisiblePropertiesToDialog("FieldGroupBbiStackedWall", context);
        }

        /// <summary>
        /// setDataToDialog
        /// </summary>
        /// <param name="context">context</param>
        /// <returns>result status</returns>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            // The base result is not checked, and this override returns kOk in every case.
            base.setDataToDialog(context);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// BrxStackedWallData.onPropertyModified
        /// </summary>
        /// <param name="propertyModified">Modified property</param>
        /// <param name="context">the context</param>
        /// <returns>result status</returns>
        public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            // The base class handles the change first. Any status other than kOk from it is
            // returned before this class looks at the property.
            ResultStatus result = base.onPropertyModified(propertyModified, context);
            if (result != ResultStatus.kOk)
                return result;

            // The property must sit in a row whose parent's parent is a BrxPropertyArrayArray
            // bound to a grid, and it must carry a current value. Any gap in that chain returns
            // kInvalidInput.
            if (propertyModified == null)
                return ResultStatus.kInvalidInput;

            if (propertyModified.Parent == null)
                return ResultStatus.kInvalidInput;

            BrxPropertyArrayArray aux = propertyModified.Parent.Parent;
            if (aux == null)
                return ResultStatus.kInvalidInput;

            if (aux.DataGridView == null)
                return ResultStatus.kInvalidInput;

            if (propertyModified.Value == null )
                return ResultStatus.kInvalidInput;

            if (propertyModified.Value.ValueCurrent == null)
                return ResultStatus.kInvalidInput;

            // When the grid is currently showing a wall layer, the edit belongs to that layer and
            // is forwarded to it, and the layer's status is returned. For any other current data,
            // nothing more happens and kOk is returned.
            BrxWallLayerData wallLayerData = aux.CurrentData as BrxWallLayerData;
            if (wallLayerData != null)
                return wallLayerData.onPropertyModified(propertyModified, context);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// highlight
        /// </summary>
        /// <param name="obj">highlight context</param>
        /// <returns>result status</returns>
        public override ResultStatus highlight(object obj)
        {
            // Only a BrxHighlightContext is accepted; anything else returns kInvalidInput.
            BrxHighlightContext context = obj as BrxHighlightContext;
            if (context == null)
                return ResultStatus.kInvalidInput;

            // Holders reused across the loops below and the isolate block. Each one is reset or
            // reassigned before it is read.
            BrxElementIdArray elementIdArrayAll = null;
            BrxQuantityElementBaseData wallData = null;
            BrxQuantityDataArray subelements = null;
            BrxQuantityDataArray subelementsLayers = null;
            BrxIntArray elementIds = null;

            // This block runs when elements are to be highlighted or when the context is only
            // counting faces. In the counting case it returns right after the switch.
            if ((context.HighlightElements) || (context.CountFacesForHighlightEnabled))
            {
                switch (context.HighlightMethod)
                {
                    case HighlightMethod.kHighlightFaces:
                        // The parent building is needed to turn the quantity IDs stored on
                        // sub-components back into wall data.
                        BrxBuildingData buildingData = ParentData as BrxBuildingData;
                        getFieldValue((int)EFields.kSubElements, ref subelements);
                        if(subelements != null)
                        {
                            // Each sub-component supplies two parallel lists: quantity IDs from
                            // its field 1 and Revit elements from ElementIds. Position i in one
                            // list pairs with position i in the other, so a sub-component whose
                            // two lists differ in size is skipped entirely.
                            for (int j = 0, n = subelements.size(); j < n; ++j )
                            {
                                BrxSubcomponentData subelementData = subelements.getAt(j) as BrxSubcomponentData;
                                if (subelementData == null)
                                    continue;

                                // Reset before each read so that the null check below refers to
                                // this sub-component alone.
                                elementIds = null;
                                subelementData.getFieldValue(1, ref elementIds);
                                if (elementIds == null)
                                    continue;

                                BrxElementIdArray elementIdsForQuantities = subelementData.ElementIds;
                                if (elementIdsForQuantities == null)
                                    continue;

                                if (elementIdsForQuantities.Size != elementIds.Count)
                                    continue;

                                // For each paired entry, the quantity ID leads to a BrxWallData
                                // whose field 1 holds its layer array. Entries that resolve to no
                                // wall, or to a wall without layers, are skipped.
                                for (int i=0; i < elementIds.Count; ++i)
                                {
                                    wallData = null;
                                    buildingData.getElementByQuantityID(elementIds[i], ref wallData);
                                    if (wallData == null)
                                        continue;

                                    BrxWallData bbiWallData = wallData as BrxWallData;
                                    if (bbiWallData == null)
                                        continue;

                                    subelementsLayers = null;
                                    bbiWallData.getFieldValue(1, ref subelementsLayers);
                                    if (subelementsLayers == null)
                                        continue;

                                    // The Revit element at the same index gives the wall type, and
                                    // the type's compound structure names its first core layer.
                                    // Without a type, a wall type or a structure, coreIndex stays
                                    // 0 and the first layer is used.
                                    Autodesk.Revit.DB.Element element = elementIdsForQuantities.getElementAt(i);
                                    Autodesk.Revit.DB.ElementId typeId = (element != null) ? element.GetTypeId() : null;
                                    int coreIndex = 0;
                                    if (typeId != null)
                                    {
                                        WallType wallType = BrxElementId.getElement(typeId) as Autodesk.Revit.DB.WallType;
                                        if (wallType != null)
                                        {
                                            Autodesk.Revit.DB.CompoundStructure compundStructure = wallType.GetCompoundStructure();
                                            if (compundStructure != null)
                                            {
                                                coreIndex = compundStructure.GetFirstCoreLayerIndex();
                                            }
                                        }
                                    }
                                    // Only the layer whose position equals the core index is
                                    // highlighted, which relies on the layer array following the
                                    // compound structure's order. Example: a wall type with two
                                    // layers before its core has first core layer index 2, so
                                    // layers 0 and 1 are skipped and layer 2 receives
                                    // highlight(obj).
                                    for (int k=0, n1 = subelementsLayers.size(); k < n1; ++k )
                                    {
                                        BrxWallLayerData layerData = subelementsLayers.getAt(k) as BrxWallLayerData;
                                        if (layerData == null)
                                            continue;
                                        if(k == coreIndex)
                                            layerData.highlight(obj);
                                    }
                                }
                            }
                        }

                        break;

                    // Isolating the quantity element hands the sub-element array to the context,
                    // which highlights their quantity data.
                    case Jalranix.BrxEnums.HighlightMethod.kIsolateQuantityElement:
                     
                        getFieldValue((int)EFields.kSubElements, ref subelements);
                        context.highlightQuantityDataArray(subelements, false, false);

                        break;

                    // Isolating the element adds this wall's own Revit ID first, then handles the
                    // sub-elements as in the previous case.
                    case Jalranix.BrxEnums.HighlightMethod.kIsolateElement:

                        context.ElementIds.add(mElementId.ElementId);
                        getFieldValue((int)EFields.kSubElements, ref subelements);
                        context.highlightQuantityDataArray(subelements, false, false);

                        break;
                }

                // Face counting stops here, so nothing is added to the transparency or isolate
                // lists.
                if (context.CountFacesForHighlightEnabled)
                    return ResultStatus.kOk;

                // For every method except element isolation, this wall, its associated parts and
                // its stacked wall element are added to the list of elements to make transparent.
                if (context.HighlightMethod != Jalranix.BrxEnums.HighlightMethod.kIsolateElement)
                {
                    Autodesk.Revit.DB.ElementId ElementId = mElementId.ElementId;
                    if ((ElementId == null) == false)
                    {
                        context.ElementToSetTransparencyIds.add(ElementId);

                        // The temporary array is filled by the building book manager and appended
                        // to the context before the using block disposes of it.
                        using (BrxElementIdArray AssociatedPartsForIsolate = new BrxElementIdArray())
                        {
                            elementIdArrayAll = AssociatedPartsForIsolate;
                            BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(ElementId, elementIdArrayAll);
                            context.ElementToSetTransparencyIds.add(elementIdArrayAll);

                            Autodesk.Revit.DB.Element stackedWallElement = null;
                            // The cache manager looks up the stacked wall element linked to this
                            // wall's Revit element. That element is added only when one is found.
                            BrxCacheManager.instance().getWallStackedWall(mElementId.getElement(), ref stackedWallElement);
                            if (stackedWallElement != null)
                            {
                                context.ElementToSetTransparencyIds.add(stackedWallElement.Id);
                            }
                        }
                    }
                }

            }
            #region isolate

            // Isolation does not depend on the highlight block above. It runs only when the
            // context isolates by quantity element.
            if ((context.IsolateElements) && (context.HighlightIsolateMethod == HighlightIsolateMethod.kIsolateQuantityElement))
            {
                Autodesk.Revit.DB.ElementId ElementId1 = mElementId.ElementId;
                if ((ElementId1 == null) == false)
                {
                    // Besides the wall itself, the isolate set gains the element and tag element
                    // recorded in its quantity ID data, when that lookup succeeds. The associated
                    // parts and the stacked wall element are then added, as in the transparency
                    // case.
                    context.ElementToIsolateIds.add(ElementId1);

                    BrxBbiQuantityIdData quantityIdData = null;

                    ResultStatus result = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(mElementId.ElementId, ref quantityIdData);
                    if ((result == ResultStatus.kOk) && (quantityIdData != null))
                    {
                        if (quantityIdData.ElementId != null)
                        {
                            context.ElementToIsolateIds.add(quantityIdData.ElementId.ElementId);
                        }

                        if (quantityIdData.TagElement != null)
                        {
                            context.ElementToIsolateIds.add(quantityIdData.TagElement.Id);
                        }
                    }
                 
                    using (BrxElementIdArray AssociatedPartsForIsolate1 = new BrxElementIdArray())
                    {
                        elementIdArrayAll = AssociatedPartsForIsolate1;
                        BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(ElementId1, elementIdArrayAll);
                        context.ElementToIsolateIds.add(elementIdArrayAll);

                        Autodesk.Revit.DB.Element stackedWallElement1 = null;
                        BrxCacheManager.instance().getWallStackedWall(mElementId.getElement(), ref stackedWallElement1);
                        if (stackedWallElement1 != null)
                        {
                            context.ElementToIsolateIds.add(stackedWallElement1.Id);
                        }
                    }
                    
                }
            }
            #endregion

            // Every accepted context ends here with kOk. Lookups that find nothing are skipped
            // rather than reported.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// registerData
        /// </summary>
        /// <param name="registerContextData">contextData</param>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // A priority query only reports that this data registers at element-data priority,
            // then returns. No fields are registered in that case.
            if (registerContextData!=null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
                return;
            }
            // The configuration lists the nine stacked wall fields for the international standard,
            // in the same order as EFields from kName to kHostQuantityId.
            Jalranix.CyvivikData.CyvivikQuantityConfigurationData dataDesc = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
            if (dataDesc != null)
            {
                dataDesc.addField(BuildingBookStandard.kInternational, Fields.kBbiStackedWallName);
                dataDesc.addField(BuildingBookStandard.kInternational, Fields.kBbiStackedWallArea);
                dataDesc.addField(BuildingBookStandard.kInternational, Fields.kBbiStackedWallVolume);
                dataDesc.addField(BuildingBookStandard.kInternational, Fields.kBbiStackedWallHeight);
                dataDesc.addField(BuildingBookStandard.kInternational, Fields.kBbiStackedWallLength);

                dataDesc.addField(BuildingBookStandard.kInternational, Fields.kBbiStackedWallIgnore);
                dataDesc.addField(BuildingBookStandard.kInternational, Fields.kBbiStackedWallQuantityId);

                dataDesc.addField(BuildingBookStandard.kInternational, Fields.kBbiStackedWallSubElements);
                dataDesc.addField(BuildingBookStandard.kInternational, Fields.kBbiStackedWallHostQuantityId);
            }

            // The description is registered through the base overload. After that, the field
            // definitions are added to the fields manager.
            registerData(registerContextData, dataDesc);

            registerFields();
        }

        /// <summary>
        /// process
        /// </summary>
        /// <param name="processType">processType</param>
        /// <param name="context">context</param>
        /// <returns>result status</returns>
        public override ResultStatus process(Jalranix.BrxEnums.ProcessType processType, BrxProcessContextData context)
        {
            // Part creation is answered here rather than in the base class: the context's
            // ExtraData receives the data types allowed as sub-elements.
            if (processType == ProcessType.kCreateParts)
            {
                BrxIntArray subelementTypes = new BrxIntArray();
                
                // Wall layers and wall areas are always allowed. Sub-partitions are added only
                // when the context reports FoundData, so the list holds two or three types.
                subelementTypes.Add((int)Jalranix.BrxEnums.DataType.kBbiWallLayerData);
                subelementTypes.Add((int)Jalranix.BrxEnums.DataType.kDataBibWallArea);

                if (context.FoundData)
                {
                    subelementTypes.Add((int)Jalranix.BrxEnums.DataType.kDataBibSubPartition);
                }
                
                context.ExtraData = subelementTypes;
                return ResultStatus.kOk;
            }

            // Any other process type is left to the base class.
            return base.process(processType, context);
        }

        /// <summary>
        /// getDataType
        /// </summary>
        /// <returns>data type</returns>
        public override Jalranix.BrxEnums.DataType getDataType()
        {
            // The same key is used in createNew when asking the standard manager for a complete
            // instance.
            return Jalranix.BrxEnums.DataType.kBbiStackedWallData;
        }

        /// <summary>
        /// getGeneralFieldValueExt
        /// </summary>
        /// <param name="nIndex">index</param>
        /// <param name="bValue">value</param>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            // General field index 484 maps to the local ignore flag. Any other index returns
            // kNotSet instead of a value.
            if (nIndex == 484)
                return getFieldValueExt((int)EFields.kIgnore, ref bValue);

            return ResultStatus.kNotSet;
        }

        /// <summary>
        /// getGeneralFieldValueExt
        /// </summary>
        /// <param name="nIndex">nIndex</param>
        /// <param name="arr">value</param>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
        {
            // General index 485 is answered from the sub-element array; every other index returns
            // kNotSet.
            if (nIndex == 485)
                return getFieldValueExt((int)EFields.kSubElements, ref arr);

            return ResultStatus.kNotSet;
        }

        /// <summary>
        /// getGeneralFieldValueExt
        /// </summary>
        /// <param name="nIndex">nIndex</param>
        /// <param name="intArray">value</param>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
        {
            // Both integer-array fields can be reached: 475 reads the quantity IDs and 489 reads
            // the host quantity IDs.
            if (nIndex == 475)
                return getFieldValueExt((int)EFields.kQuantityId, ref intArray);
            else if (nIndex == 489)
                return getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);

            return ResultStatus.kNotSet;
        }

        /// <summary>
        /// getGeneralFieldValueExt
        /// </summary>
        /// <param name="nIndex">nIndex</param>
        /// <param name="dValue">value</param>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {
            // Only area (476) and volume (480) are exposed as general doubles. Height and length
            // are not, so asking for them returns kNotSet.
            if(nIndex == 476)
                return getFieldValueExt((int)EFields.kArea, ref dValue);
            else if (nIndex == 480)
                return getFieldValueExt((int)EFields.kVolume, ref dValue);

            return ResultStatus.kNotSet;
        }

        /// <summary>
        /// BrxStackedWallData.setAdditionalDataToDialog
        /// </summary>
        /// <param name="context">context</param>
        /// <returns>result status</returns>
        public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
        {
            // Only a null context is rejected here. The group name is the same one used by
            // createProperties and registerFields.
            if (context == null)
                return ResultStatus.kInvalidInput;

            // Component count is written with index 1, and the level comes from this wall's own
            // Revit element.
            BrxBuildingbookUtil.componentCountParameterSetDataToDialog(context, "FieldGroupBbiStackedWall", 1, true, true);
            BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiStackedWall", mElementId.getElement(), true);

            // The status from adding the hidden properties becomes the result.
            return addInvisiblePropertiesToDialog("FieldGroupBbiStackedWall", context);
        }

        /// <summary>
        /// BrxStackedWallData.getFamily
        /// </summary>
        /// <returns>family name</returns>
        public override string getFamily()
        {
            // The family label is a localized string from the international building book
            // resources. Without a resource manager it is empty.
            Jalranix.BrxDataManagers.BrxResourceManager man = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (man == null)
                return "";

            return man.getString("FamilyWallStacked");
        }

        /// <summary>
        /// BrxStackedWallData.createInstance
        /// </summary>
        /// <returns>new instance</returns>
        public static BrxStackedWallData createInstance()
        {
            // A cached object registered for kBbiStackedWallData serves as the prototype. If none
            // is cached, null is returned.
            BrxStackedWallData stackedData = Jalranix.BrxUtils.BrxCacheManager.getObject(Jalranix.BrxEnums.DataType.kBbiStackedWallData) as BrxStackedWallData;
            if (stackedData == null)
                return null;

            // kNewCompleteData takes the standard-manager path in createNew, so this result can
            // also be null.
            return stackedData.createNew(NewDataType.kNewCompleteData) as BrxStackedWallData;
        }

        /// <summary>
        /// BrxStackedWallData.registerFields
        /// </summary>
        /// <returns>result status</returns>
        public static ResultStatus registerFields()
        {
            // Without the fields manager nothing can be registered, and kInvalidInput is returned.
            BrxFieldsManager fieldManager = BrxFieldsManager.instance();
            if (fieldManager == null)
                return ResultStatus.kInvalidInput;

            // Each add call below overwrites result, so the returned value is the status of the
            // last registration, the sub-element array.
            ResultStatus result = ResultStatus.kOk;
            // One UI group collects every field below, and each definition points back to it
            // through UiGroupData.
            BrxFieldDefinitionGroupData uiGroup = new BrxFieldDefinitionGroupData();
            if (uiGroup != null)
            {
                uiGroup.Name.set("FieldGroupBbiStackedWall", false, Modules.kNone, Culture.kInvalid);
                uiGroup.Index = 0;
                uiGroup.TreeLevels = 0;
                // The group name is registered without localization, under
                // FieldGroups.kBbiStackedWall. The field definitions below attach to this group.
                result = fieldManager.addFieldDefinitionGroup(FieldGroups.kBbiStackedWall, DataType.kBbiStackedWallData, uiGroup);
            }

            // Name field: its data index 0 equals EFields.kName. It is shown as an external link
            // that stays editable, allows multi-edit and cannot be hidden.
            BrxFieldDefinitionDataString fieldDefString = new BrxFieldDefinitionDataString();
            if (fieldDefString != null)
            {
                fieldDefString.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                fieldDefString.UiGroupData = uiGroup;
                fieldDefString.UiIndex = 2;
                fieldDefString.DataIndex = 0;
                fieldDefString.UiEditable = true;
                fieldDefString.UiProcessModified = false;
                fieldDefString.UiReadOnly = false;
                fieldDefString.UiProcessReadOnly = true;
                fieldDefString.UiMultiEdit = true;
                fieldDefString.UIColumnCanBeHidden = false;
                fieldDefString.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kExternalLink;
                result = fieldManager.addFieldDefinition(Fields.kBbiStackedWallName, fieldDefString);
            }

            // Area and volume share one pattern: read-only, overridable values with units and a
            // validator, at UI positions 4 and 5. Unlike height and length, they also set
            // UiProcessNotAvailable.
            BrxFieldDefinitionDataDouble areaProp = new BrxFieldDefinitionDataDouble();
            if (areaProp != null)
            {
                areaProp.Name.set("FieldArea", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                areaProp.UiGroupData = uiGroup;
                areaProp.UiIndex = 4;
                areaProp.DataIndex = (int)EFields.kArea;
                areaProp.UiEditable = true;
                areaProp.UiProcessModified = true;
                areaProp.UiCanBeOverriden = true;
                areaProp.UiReadOnly = true;
                areaProp.UiProcessReadOnly = true;
                areaProp.UiUnits = Jalranix.BrxEnums.Units.kArea;
                areaProp.UiProcessNotAvailable = true;

                areaProp.UiValidationArray.add(fieldManager.ValidatorArea);
                result = fieldManager.addFieldDefinition(Fields.kBbiStackedWallArea, areaProp);
            }
            BrxFieldDefinitionDataDouble volumeProp = new BrxFieldDefinitionDataDouble();
            if (volumeProp != null)
            {
                volumeProp.Name.set("FieldVolume", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                volumeProp.UiGroupData = uiGroup;
                volumeProp.UiIndex = 5;
                volumeProp.DataIndex = (int)EFields.kVolume;
                volumeProp.UiEditable = true;
                volumeProp.UiProcessModified = true;
                volumeProp.UiCanBeOverriden = true;
                volumeProp.UiReadOnly = true;
                volumeProp.UiProcessReadOnly = true;
                volumeProp.UiUnits = Jalranix.BrxEnums.Units.kVolume;
                volumeProp.UiProcessNotAvailable = true;

                volumeProp.UiValidationArray.add(fieldManager.ValidatorVolume);
                result = fieldManager.addFieldDefinition(Fields.kBbiStackedWallVolume, volumeProp);
            }
            // Height sits at UI position 7 and length at 6, so length is shown before height even
            // though EFields lists height first. Both use length units and the length validator.
            BrxFieldDefinitionDataDouble heightProp = new BrxFieldDefinitionDataDouble();
            if (heightProp != null)
            {
                heightProp.Name.set("FieldHeight", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                heightProp.UiGroupData = uiGroup;
                heightProp.UiIndex = 7;
                heightProp.DataIndex = (int)EFields.kHeight;
                heightProp.UiEditable = true;
                heightProp.UiProcessModified = true;
                heightProp.UiCanBeOverriden = true;
                heightProp.UiReadOnly = true;
                heightProp.UiProcessReadOnly = true;
                heightProp.UiUnits = Jalranix.BrxEnums.Units.kLength;

                heightProp.UiValidationArray.add(fieldManager.ValidatorLength);
                result = fieldManager.addFieldDefinition(Fields.kBbiStackedWallHeight, heightProp);
            }
            BrxFieldDefinitionDataDouble lengthProp = new BrxFieldDefinitionDataDouble();
            if (lengthProp != null)
            {
                lengthProp.Name.set("FieldLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                lengthProp.UiGroupData = uiGroup;
                lengthProp.UiIndex = 6;
                lengthProp.DataIndex = (int)EFields.kLength;
                lengthProp.UiEditable = true;
                lengthProp.UiProcessModified = true;
                lengthProp.UiCanBeOverriden = true;
                lengthProp.UiReadOnly = true;
                lengthProp.UiProcessReadOnly = true;
                lengthProp.UiUnits = Jalranix.BrxEnums.Units.kLength;

                lengthProp.UiValidationArray.add(fieldManager.ValidatorLength);
                result = fieldManager.addFieldDefinition(Fields.kBbiStackedWallLength, lengthProp);
            }

            // The ignore flag is an editable checkbox that allows multi-edit. After it is added,
            // it is also stored on the group as the group's IgnoreFieldDefinitionData.
            BrxFieldDefinitionDataBoolean gpIgnore = new BrxFieldDefinitionDataBoolean();
            if (gpIgnore != null)
            {
                gpIgnore.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                gpIgnore.UiGroupData = uiGroup;
                gpIgnore.UiIndex = 10;
                gpIgnore.DataIndex = (int)EFields.kIgnore;
                gpIgnore.UiEditable = true;
                gpIgnore.UiReadOnly = false;
                gpIgnore.UiProcessReadOnly = true;
                gpIgnore.UiProcessModified = true;
                gpIgnore.UiMultiEdit = true;
                gpIgnore.UiValidationArray.add(fieldManager.ValidatorBool);
                gpIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kCheckBox;
                gpIgnore.UIColumnCanBeHidden = false;
                result = fieldManager.addFieldDefinition(Fields.kBbiStackedWallIgnore, gpIgnore);

                uiGroup.IgnoreFieldDefinitionData = gpIgnore;
            }

            // Quantity IDs are kept sorted and show the localized not-available text when no value
            // is set.
            BrxFieldDefinitionDataIntegerArray gpQuantityId = new BrxFieldDefinitionDataIntegerArray();
            if (gpQuantityId != null)
            {
                gpQuantityId.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                gpQuantityId.UiGroupData = uiGroup;
                gpQuantityId.UiIndex = 8;
                gpQuantityId.DataIndex = (int)EFields.kQuantityId;
                gpQuantityId.UiEditable = true;
                gpQuantityId.Sorted = true;
                BrxStringResource strResource = new BrxStringResource(); 
                if(strResource == null)
                    return ResultStatus.kInvalidInput;

                strResource.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                gpQuantityId.UiShowWhenValueNotSet = strResource;

                result = fieldManager.addFieldDefinition(Fields.kBbiStackedWallQuantityId, gpQuantityId);
            }

            // Host quantity IDs show the same not-available text but are not marked as sorted.
            BrxFieldDefinitionDataIntegerArray gpHostQuantityId = new BrxFieldDefinitionDataIntegerArray();
            if (gpHostQuantityId != null)
            {
                gpHostQuantityId.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                gpHostQuantityId.UiGroupData = uiGroup;
                gpHostQuantityId.UiIndex = 11;
                gpHostQuantityId.DataIndex = (int)EFields.kHostQuantityId;
                gpHostQuantityId.UiEditable = true;

                BrxStringResource strResource = new BrxStringResource();
                if (strResource == null)
                    return ResultStatus.kInvalidInput;

                strResource.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                gpHostQuantityId.UiShowWhenValueNotSet = strResource;
                result = fieldManager.addFieldDefinition(Fields.kBbiStackedWallHostQuantityId, gpHostQuantityId);
            }

            // The sub-element field holds a quantity data array whose new entries default to
            // subcomponent data, the same BrxSubcomponentData entries that highlight reads.
            BrxFieldDefinitionQuantityDataArray arr = new BrxFieldDefinitionQuantityDataArray();
            if (arr != null)
            {
                arr.Name.set("FieldSubElements", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                arr.UiGroupData = uiGroup;
                arr.UiIndex = 8;
                arr.DataIndex = (int)EFields.kSubElements;
                arr.UiEditable = true;
                arr.DefaultDataType = Jalranix.BrxEnums.DataType.kBbiSubcomponentData;
                arr.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kExternalLink;
                arr.UIColumnCanBeHidden = false;
                result = fieldManager.addFieldDefinition(Fields.kBbiStackedWallSubElements, arr);
            }

            return result;
        }
    }
}
