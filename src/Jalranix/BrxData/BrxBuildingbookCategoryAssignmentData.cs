/*
 * Holds the building book's category assignments as one object whose single field is an array of
 * per-category assignment arrays; createInstance seeds it with one array for the no-subarea
 * category. When the persistency context has no buffer, getParameters loads that tree from the
 * document's project information through an extensible storage handler and adds an entry for each
 * generic model family not yet listed. setParameters writes the tree back the same way.
 * applyBuildingbookCategoryAssignment loads a fresh instance, records each listed family's
 * category in the calculation context's sorted map, and moves generic model openings into the
 * element id array of the kind the context reports for their family. registerData and
 * registerFields make the type and its array field known to the cache, configuration and field
 * managers.
 */
using System;
using System.Linq;
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Jalranix.BrxParameters;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxData
{
    public partial class BrxBuildingbookCategoryAssignmentData : BrxQuantityData
    {

        /// <summary>
        /// Field indices; kCategoryAssignmentDataArrayArray matches the DataIndex 0 given in
        /// registerFields, and kSize is the number of fields.
        /// </summary>
        public enum EFields
        {
            kNone = -1,

            kCategoryAssignmentDataArrayArray = 0,
            kSize = 1
        }

        // #### member vairables
        private readonly BrxExtensibleStorageDataHandler mExtensibleStorageDataHandler;
        /// <summary>
        /// Only stored and returned through HideUnusedItems; nothing in this class acts on it.
        /// </summary>
        private bool mbHideUnusedItems;

        public bool HideUnusedItems
        {
            get { return mbHideUnusedItems; }
            set { mbHideUnusedItems = value; }
        }

        /// <summary>
        /// Private, so instances come from createInstance or createNew; the storage handler is
        /// bound to this object and used by the bufferless paths of getParameters and
        /// setParameters.
        /// </summary>
        private BrxBuildingbookCategoryAssignmentData() : base()
        {
            mExtensibleStorageDataHandler = new BrxExtensibleStorageDataHandler(this);
        }

        /// <summary>
        /// On the disposing path the base is disposed first and the handler is disposed in finally,
        /// so the handler is still released if base disposal throws; the other path disposes only
        /// the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    ((IDisposable)mExtensibleStorageDataHandler).Dispose();
                }
                // Returning here keeps the base.Dispose(false) call below from running a second
                // base disposal.
                return;
            }
            base.Dispose(false);
        }

        // ##### override functions

        /// <summary>
        /// With a buffer in the context, reads the fields from it. Else reads the assignments
        /// stored with the project information and adds the model's generic model families that
        /// have none yet, with the default category; IsUsedInProject marks the families the model
        /// holds.
        /// </summary>
        public override ResultStatus getParameters(BrxPersistencyContext context)
        {
            // A context with a buffer uses the base field reading; the project storage path is
            // taken only for a null context or one without a buffer.
            if (context != null && context.BufferData != null)
                return base.getParameters(context);

            Autodesk.Revit.DB.Document document = BrxContext.currentContext().document();
            // Without an active document nothing is loaded and the method reports kNullReference.
            if (document == null)
                return ResultStatus.kNullReference;
            // The temporary context only points the handler at the project information element and
            // is disposed when the block ends.
            using (BrxPersistencyContext storageContext = new BrxPersistencyContext(PersistencyType.kElementParameters))
            {
                storageContext.Element = document.ProjectInformation;
                mExtensibleStorageDataHandler.getParameters(storageContext);
            }

            BrxQuantityDataArray assignments = null;
            // Only the no-subarea array is used; if it is missing or holds no inner array, the
            // method returns kNullReference before any family is scanned.
            getCategoryAssignmentDataArray(ECategoryAssignment.kIdNoSubarea)?.getFieldValue((int)BrxCategoryAssignmentDataArray.EFields.kCategoryAssignmentDataArray, ref assignments);
            if (assignments == null)
                return ResultStatus.kNullReference;
            // Every Family element of the document is collected; only those whose category is
            // Generic Models go on.
            foreach (Autodesk.Revit.DB.Family family in new Autodesk.Revit.DB.FilteredElementCollector(document).OfClass(typeof(Autodesk.Revit.DB.Family)))
            {
                if (family.FamilyCategory == null || family.FamilyCategory.Id.IntegerValue != (int)Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel)
                    continue;
                BrxCategoryAssignmentData data = null;
                // Linear search by family name that stops at the first match; an entry that is not
                // a BrxCategoryAssignmentData, or whose name differs, resets data to null so the
                // search continues. Example: entries [A, B] and family B give null at i = 0 and a
                // match at i = 1.
                for (int i = 0; i < assignments.size() && data == null; i++)
                {
                    string name = null;
                    data = assignments.getAt(i) as BrxCategoryAssignmentData;
                    data?.getFieldValue((int)BrxCategoryAssignmentData.EFields.kFamilyName, ref name);
                    if (name != family.Name)
                        data = null;
                }
                // A generic model family with no stored entry gets a new one with the default
                // category, so the list grows with new families and keeps entries for families no
                // longer in the model.
                if (data == null)
                {
                    data = BrxCategoryAssignmentData.createInstance();
                    data.setFieldValue((int)BrxCategoryAssignmentData.EFields.kFamilyName, family.Name);
                    data.setFieldValue((int)BrxCategoryAssignmentData.EFields.kJALRANIXCategory, (int)ECategoryAssignment.kDefault);
                    assignments.add(data);
                }
                // Set for matched and newly added entries alike; entries whose family was not
                // found are not touched by this loop.
                data.IsUsedInProject = true;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// With a buffer in the context, writes the fields to it. Else stores the assignments with
        /// the project information.
        /// </summary>
        public override ResultStatus setParameters(BrxPersistencyContext context)
        {
            // The same buffer test as getParameters decides between base field writing and project
            // storage.
            if (context != null && context.BufferData != null)
                return base.setParameters(context);

            using (BrxPersistencyContext storageContext = new BrxPersistencyContext(PersistencyType.kElementParameters))
            {
                // Targets the current document's project information; the handler's status is the
                // result of this method.
                storageContext.Element = BrxContext.currentContext().document()?.ProjectInformation;
                return mExtensibleStorageDataHandler.setParameters(storageContext);
            }
        }

        /// <summary>
        /// kNewInstance gives a bare object without calling createFields, as registered with the
        /// cache; any other value goes through createInstance, which also seeds the no-subarea
        /// array.
        /// </summary>
        public override object createNew(NewDataType newDataType)
        {
            if (newDataType == NewDataType.kNewInstance)
                return new BrxBuildingbookCategoryAssignmentData();
            return createInstance();
        }

        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // A priority query only reports the element-data priority and registers nothing.
            if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
                return;
            }

            DataType type = getDataType();

            // The configuration receives the array field for the international standard below.
            Jalranix.CyvivikData.CyvivikQuantityConfigurationData configuration = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();

            BrxUtils.BrxCacheManager.registerObject(type, createNew(NewDataType.kNewInstance));
            if (registerContextData != null && registerContextData.InternationalizationManager != null)
                registerContextData.InternationalizationManager.registerQuantityData(type);

            Jalranix.CyvivikDataManagers.CyvivikCyvivikQuantityConfigurationManager.instance().registerQuantityData(type, configuration);

            if (configuration != null)
            {
                configuration.addField(BuildingBookStandard.kInternational, Fields.kBbiCategoryAssignmentArrayArrayCategoryAssignments);
            }

            // Adds the group and field definitions for this type to the fields manager.
            registerFields();
        }

        public override DataType getDataType()
        {
            return DataType.kBbiBuildingbookCategoryAssignmentDataArray;
        }

        // ####### static functions

        public static ResultStatus registerFields()
        {
            // res holds the status of the most recent add call, so when both run the result is
            // that of the field definition.
            ResultStatus res = ResultStatus.kOk;

            BrxFieldsManager fieldManager = BrxFieldsManager.instance();
            if (null == fieldManager)
            {
                return ResultStatus.kNullReference;
            }

            // create the group data
            BrxFieldDefinitionGroupData groupData = new BrxFieldDefinitionGroupData();
            if (groupData != null)
            {
                groupData.Name.set("FieldGroupBbiCategoryAssignmentArray", true, Modules.kBrxBase, Culture.kInvalid);
                groupData.Index = 0;
                groupData.TreeLevels = 0; // don't show this group in the UI tree

                res = fieldManager.addFieldDefinitionGroup(FieldGroups.kBbiBuildingbookCategoryAssignment, DataType.kBbiBuildingbookCategoryAssignmentDataArray, groupData);

                BrxFieldDefinitionQuantityDataArray pArrayField = new BrxFieldDefinitionQuantityDataArray();

                if (pArrayField != null)
                {
                    pArrayField.UiGroupData = groupData;
                    // DataIndex 0 matches EFields.kCategoryAssignmentDataArrayArray; the array
                    // cannot be edited in the UI, and its elements default to the per-category
                    // array type.
                    pArrayField.DataIndex = 0;
                    pArrayField.UiEditable = false;
                    pArrayField.DefaultDataType = DataType.kBbiCategoryAssignmentDataArray;

                    res = fieldManager.addFieldDefinition(Fields.kBbiCategoryAssignmentArrayArrayCategoryAssignments, pArrayField);
                }

            }


            return res;
        }

        /// <summary>
        /// Creates the fields for the international standard, then puts one no-subarea array into
        /// the outer array; returns null if the outer array field cannot be read.
        /// </summary>
        public static BrxBuildingbookCategoryAssignmentData createInstance()
        {
            BrxBuildingbookCategoryAssignmentData result = new BrxBuildingbookCategoryAssignmentData();
            if (null == result)
                return null;

            result.createFields((int)BuildingBookStandard.kInternational);

            BrxQuantityDataArray pCategoryAssignmentArrayArray = null;
            result.getFieldValue((int)BrxBuildingbookCategoryAssignmentData.EFields.kCategoryAssignmentDataArrayArray, ref pCategoryAssignmentArrayArray);

            if (null == pCategoryAssignmentArrayArray)
                return null;


            // The one inner array created here is tagged kIdNoSubarea in its kRevitCategory field,
            // which is the value getCategoryAssignmentDataArray matches on.
            BrxCategoryAssignmentDataArray pIdNoSubareaDataArray = BrxCategoryAssignmentDataArray.createInstance();
            if (pIdNoSubareaDataArray != null)
            {
                // unknown subareas
                pIdNoSubareaDataArray.setFieldValue((int)BrxCategoryAssignmentDataArray.EFields.kRevitCategory, (int)ECategoryAssignment.kIdNoSubarea);

                // add the values to the array
                pCategoryAssignmentArrayArray.add(pIdNoSubareaDataArray);
            }

            return result;
        }


        /// <summary>
        /// Scans the outer array and returns the first inner array whose kRevitCategory equals
        /// type; returns null when the outer array is missing or no entry matches.
        /// </summary>
        public BrxCategoryAssignmentDataArray getCategoryAssignmentDataArray(ECategoryAssignment type)
        {
            int i = 0;

            BrxQuantityDataArray pCategoryAssignmentArrayArray = null;
            getFieldValue((int)EFields.kCategoryAssignmentDataArrayArray, ref pCategoryAssignmentArrayArray);
            if (pCategoryAssignmentArrayArray == null)
                return null;

            // Starts at -1, which no ECategoryAssignment lookup in this file passes.
            Int32 _type = -1;
            int size = pCategoryAssignmentArrayArray.size();
            for (; i < size; i++)
            {
                BrxCategoryAssignmentDataArray pCategoryAssignmentArray = pCategoryAssignmentArrayArray.getAt(i) as BrxCategoryAssignmentDataArray;
                if (pCategoryAssignmentArray != null)
                {
                    pCategoryAssignmentArray.getFieldValue((int)BrxCategoryAssignmentDataArray.EFields.kRevitCategory, ref _type);
                    if (_type == (int)type)
                    {
                        return pCategoryAssignmentArray;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Loads the stored assignments, maps family names to categories in the context, then
        /// reassigns openings; returns kNullReference when the context, its map, the new instance
        /// or its opening list is missing.
        /// </summary>
        public static ResultStatus applyBuildingbookCategoryAssignment(BrxBuildingBookCalculationContextData contextData)
        {
            BrxQuantityDataArray pCategoryAssignmentArrayArray = null;

            // A fresh instance is created on each call, so the assignments come only from project
            // storage, read by getParameters(null) below.
            BrxBuildingbookCategoryAssignmentData pBuildingBookCategoryAssignmentData = createInstance();
            pCategoryAssignmentArrayArray = null;

            if (contextData == null)
                return ResultStatus.kNullReference;

            BrxIntInfoSortedArray pBrxIntInfoSortedArray = contextData.CategoryAssignmentMap;
            if (null == pBrxIntInfoSortedArray)
                return ResultStatus.kNullReference;

            if (null == pBuildingBookCategoryAssignmentData)
                return ResultStatus.kNullReference;

            // get data from project
            ResultStatus sts = pBuildingBookCategoryAssignmentData.getParameters(null);

            // also map family IDs (default)
            BrxCategoryAssignmentDataArray pOldDataArray = pBuildingBookCategoryAssignmentData.getCategoryAssignmentDataArray(ECategoryAssignment.kIdNoSubarea);
            // Without a no-subarea array the mapping step is skipped, but openings are still
            // processed.
            if (pOldDataArray != null)
            {
                sts = pOldDataArray.getFieldValue((int)BrxCategoryAssignmentDataArray.EFields.kCategoryAssignmentDataArray, ref pCategoryAssignmentArrayArray);
                if (null != pCategoryAssignmentArrayArray)
                {
                    // Every entry whose category is not kNo, including default ones, adds its
                    // family name and category value to the context's sorted map.
                    for (int j = pCategoryAssignmentArrayArray.size() - 1; j >= 0; --j)
                    {
                        BrxCategoryAssignmentData pOldData = pCategoryAssignmentArrayArray.getAt(j) as BrxCategoryAssignmentData;
                        if (null != pOldData)
                        {
                            Int32 i = 0;
                            sts = pOldData.getFieldValue((int)BrxCategoryAssignmentData.EFields.kJALRANIXCategory, ref i);
                            if (i != (int)ECategoryAssignment.kNo)
                            {
                                String fieldFamily = null;

                                sts = pOldData.getFieldValue((int)BrxCategoryAssignmentData.EFields.kFamilyName, ref fieldFamily);
                                pBrxIntInfoSortedArray.insertSorted_StringArray(0, fieldFamily, i);
                            }
                        }
                    }
                }
            }

            BrxElementIdArray pOpeningIds = contextData.OpeningIds;
            // A missing opening list returns kNullReference even after the map has been filled.
            if (null == pOpeningIds)
                return ResultStatus.kNullReference;
            // Iterates backwards so that removeAt(i) shifts only elements already visited.
            // Example: with three openings, removing index 2 leaves indexes 0 and 1 unchanged for
            // the next steps.
            for (int i = pOpeningIds.Size - 1; i >= 0; --i)
            {
                Autodesk.Revit.DB.Element pElement = pOpeningIds.getElementAt(i);
                if (BrxUtil.isGenericModelOpening(pElement))
                {
                    Autodesk.Revit.DB.FamilyInstance pFamilyInstance = pElement as Autodesk.Revit.DB.FamilyInstance;
                    if (null != pFamilyInstance)
                    {
                        Autodesk.Revit.DB.FamilySymbol pFamilysymbol = pFamilyInstance.Symbol;
                        if (null != pFamilysymbol)
                        {
                            Autodesk.Revit.DB.Family pFamily = pFamilysymbol.Family;

                            // The context decides the category for the opening's family; kDefault
                            // keeps the element among the openings.
                            ECategoryAssignment iAssignment = contextData.getCategoryAssignment(
                                ECategoryAssignment.kIdNoSubarea, pFamily);

                            if (iAssignment != ECategoryAssignment.kDefault)
                            {
                                // move the element into the different array
                                BrxElementIdArray pArray = null;

                                // Six categories map to an id array of the context; any other
                                // value leaves pArray null, and the element stays an opening.
                                switch (iAssignment)
                                {
                                    case ECategoryAssignment.kAsWall:
                                        pArray = contextData.WallIds;
                                        break;
                                    case ECategoryAssignment.kAsWindow:
                                        pArray = contextData.WindowIds;
                                        break;
                                    case ECategoryAssignment.kAsDoor:
                                        pArray = contextData.DoorIds;
                                        break;
                                    case ECategoryAssignment.kAsCurtainPanel:
                                        pArray = contextData.CurtainPanelIds;
                                        break;
                                    case ECategoryAssignment.kAsCurtainMullion:
                                        pArray = contextData.CurtainMullionIds;
                                        break;
                                    case ECategoryAssignment.kAsFloor:
                                        pArray = contextData.FloorIds;
                                        break;
                                    default:
                                        break;
                                }

                                // The opening is removed only after it has been added to the
                                // target array, and not at all when that array is null.
                                if (pArray != null)
                                {
                                    pArray.add(pElement);
                                    pOpeningIds.removeAt(i);
                                }
                            }
                        }
                    }
                }
            }

            // The returned status is that of the last getParameters or getFieldValue call; the
            // moves themselves do not change it.
            return sts;
        }
    }
}
