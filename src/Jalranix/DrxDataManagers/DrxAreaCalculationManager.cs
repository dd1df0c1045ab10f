/*
 * Singleton that runs the area calculation module's project-level services. It creates data and
 * algorithm objects from integer type codes and lets the module's custom manager add its own part.
 * It also registers and purges the families, dictionaries and shared parameter definitions the
 * module puts into a project, removes detail group types, and keeps the last edited and last
 * calculated calculation types. Progress counts for rooms, boundary loops and boundary segments
 * are derived lazily from the last calculated type's room selection and cached until reset.
 * LastCalculatedAreaCalculationType must therefore be set before the progress properties give real
 * numbers.
 */
using System;
using System.Collections.Generic;

using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxParameters;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
    public class DrxAreaCalculationManager : DrxIStandardManager, IDisposable
    {
        /// <summary>
        /// Filled on the first instance() call and shared by every caller after that; nothing in
        /// this class clears it.
        /// </summary>
        private static DrxAreaCalculationManager mInstance = null;

        /// <summary>
        /// Read by the export algorithm and by the progress counting; set only through the
        /// properties and cleared by reset.
        /// </summary>
        protected DrxAreaCalculationType mLastEditedAreaCalculationType = null;
        protected DrxAreaCalculationType mLastCalculatedAreaCalculationType = null;

        /// <summary>
        /// A value of -1 means not counted yet. getProgressRoomBoundarySegmentNumber fills all
        /// three together on first need, and they stay fixed until reset puts them back to -1, even
        /// if the selection changes.
        /// </summary>
        protected int mnProgressRoomNumber = -1;
        protected int mnProgressRoomBoundarySegmentArrayNumber = -1;
        protected int mnProgressRoomBoundarySegmentNumber = -1;

        public DrxAreaCalculationManager()
        {
            mLastEditedAreaCalculationType = null;
            mLastCalculatedAreaCalculationType = null;

            mnProgressRoomNumber = -1;
            mnProgressRoomBoundarySegmentArrayNumber = -1;
            mnProgressRoomBoundarySegmentNumber = -1;
        }


        /// <summary>
        /// There are no resources of its own to release; Dispose() calls this with true and then
        /// suppresses finalization.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                // add your cleanup here...
            }

            return;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Builds the standard data object for a DataIndexes code and returns kOk; an unknown code
        /// returns kNotImplementedYet and leaves standardData as the caller passed it.
        /// </summary>
        public virtual DrxEnums.ResultStatus createData(
            ref DrxStandardData standardData,
            int dataType)
        {
            if (dataType == (int)DrxAreaCalculationInternationalizationManager.DataIndexes.kAreaCalculationOptions)
            {
                standardData = new DrxData.DrxAreaCalculationOptionsData();
            }
            else if (dataType == (int)DrxAreaCalculationInternationalizationManager.DataIndexes.kFloorData)
            {
                standardData = new DrxData.DrxFloorDataBase();
            }
            else if (dataType == (int)DrxAreaCalculationInternationalizationManager.DataIndexes.kRoomCategoryData)
            {
                standardData = new DrxData.DrxRoomCategoryData();
            }
            else if (dataType == (int)DrxAreaCalculationInternationalizationManager.DataIndexes.kFloorAreaCFAData)
            {
                standardData = new DrxData.DrxFloorAreaCFAData();
            }
            else if (dataType == (int)DrxAreaCalculationInternationalizationManager.DataIndexes.kFloorAreaGFAData)
            {
                standardData = new DrxData.DrxFloorAreaGFAData();
            }
            else
            {
                return DrxEnums.ResultStatus.kNotImplementedYet;
            }

            if (standardData == null)
            {
                return DrxEnums.ResultStatus.kInvalidInput;
            }

            // When a custom manager is installed it is offered the new object. Its status and the
            // custom data it creates are discarded, so the result is kOk either way.
            DrxICustomManager customManager = DrxAreaCalculationInternationalizationManager.instance().CustomManager;
            DrxCustomData userCustomData = null;

            if (customManager != null)
            {
                customManager.createData(standardData, ref userCustomData, dataType);
            }

            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Same pattern as createData, for algorithms: kFloorData gives a floor area computation,
        /// kMainSubRoom a main and sub room algorithm, and any other code returns
        /// kNotImplementedYet with standardAlgorithm unchanged.
        /// </summary>
        public virtual DrxEnums.ResultStatus createAlgorithm(
            ref DrxAlgorithmStandard standardAlgorithm,
            int algorithmType)
        {
            if (algorithmType == (int)AlgorithmType.kFloorData)
            {
                standardAlgorithm = new DrxAlgorithmFloorAreaCompute();
            }
            else if (algorithmType == (int)AlgorithmType.kMainSubRoom)
            {
                standardAlgorithm = new DrxAlgorithmMainSubRoom();
            }
            else
            {
                return DrxEnums.ResultStatus.kNotImplementedYet;
            }

            if (standardAlgorithm == null)
            {
                return DrxEnums.ResultStatus.kInvalidInput;
            }

            // The custom manager's result and userCustomAlgorithm are not passed on; the caller
            // only receives the standard algorithm.
            DrxICustomManager customManager = DrxAreaCalculationInternationalizationManager.instance().CustomManager;
            DrxAlgorithmCustom userCustomAlgorithm = null;

            if (customManager != null)
            {
                customManager.createAlgorithm(standardAlgorithm, ref userCustomAlgorithm, algorithmType);
            }

            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Logs a debug message and returns null; the matching setter ignores its argument.
        /// </summary>
        public virtual DrxICustomManager getWorkingCustomManager()
        {
            // don't use this method
            DrxUtil.dbgMessage("DrxAreaCalculationManager::getWorkingCustomManager, don't use this method");
            return null;
        }

        public virtual void setWorkingCustomManager(DrxICustomManager mgr)
        {
        }

        /// <summary>
        /// Fills the caller's array with the module's project resources in a fixed order: the plain
        /// families, then their ACL counterparts, dictionaries, room group and room tag families,
        /// shared parameter definitions, and finally the finish material family. A null array
        /// returns kInvalidInput.
        /// </summary>
        public virtual DrxEnums.ResultStatus registerProjectResourceHandler(DrxArray projectResourceHandlerArray)
        {
            if (projectResourceHandlerArray == null)
            {
                return DrxEnums.ResultStatus.kInvalidInput;
            }

            projectResourceHandlerArray.add(DrxDissectionManager.instance().DissectionTagFamily);
            projectResourceHandlerArray.add(DrxDissectionManager.instance().DissectionNumberFamily);
            projectResourceHandlerArray.add(DrxFloorManager.instance().FloorAreaFamily);
            projectResourceHandlerArray.add(DrxHeightUnderRoofRepManager.instance().HeightUnderRoofFamily);

            projectResourceHandlerArray.add(DrxDissectionManager.instance().DissectionTagFamilyACL);
            projectResourceHandlerArray.add(DrxDissectionManager.instance().DissectionNumberFamilyACL);
            projectResourceHandlerArray.add(DrxFloorManager.instance().FloorAreaFamilyACL);
            projectResourceHandlerArray.add(DrxHeightUnderRoofRepManager.instance().HeightUnderRoofFamilyACL);

            // The room assignment dictionary is reset before its family group is added; when the
            // dictionary is absent it is skipped.
            DrxDictionaryRoomAssignmentTypeData roomAssignmentTypeData = 
                DrxDictionaryManager.instance().getDictionary("JALRANIX_DICTIONARY_ROOM_ASSIGNEMENT_STYLE", false)
                as DrxDictionaryRoomAssignmentTypeData;

            if (roomAssignmentTypeData != null)
            {
                roomAssignmentTypeData.reset();
                projectResourceHandlerArray.add(roomAssignmentTypeData.FamilyGroup);
            }

            DrxDictionaryData areaCalculationType = 
                DrxDictionaryManager.instance().getDictionary("JALRANIX_DICTIONARY_AREA_CALCULATION_TYPE", false)
                as DrxDictionaryData;

            if (areaCalculationType != null)
            {
                // Called only for its effect on the dictionary; the returned value is not used and
                // nothing is added to the array.
                areaCalculationType.isCreated();
            }

            projectResourceHandlerArray.add(DrxRoomGroupManager.instance().RoomGroupFamily);
            projectResourceHandlerArray.add(DrxRoomManager.instance().RoomTagMap.RoomFamily);
            projectResourceHandlerArray.add(DrxRoomManager.instance().RoomTagMap.SubRoomFamily);

            projectResourceHandlerArray.add(DrxRoomGroupManager.instance().RoomGroupFamilyACL);
            projectResourceHandlerArray.add(DrxRoomManager.instance().RoomTagMap.RoomFamilyACL);
            projectResourceHandlerArray.add(DrxRoomManager.instance().RoomTagMap.SubRoomFamilyACL);

            DrxParameterDefinitionShared pParameterDefinitionShared = null;

            //Data
            DrxParameterDefinitionGroup parameterDefinitionGroup =
                DrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(
                DrxEnums.ParameterGroups.kAreaCalculation);

            // Both bounds are inclusive, so every parameter from kParACIRoomFirst to
            // kParACIRoomLast is tried; definitions that come back null are not added.
            for (Parameters parameter = DrxEnums.Parameters.kParACIRoomFirst;
                parameter <= DrxEnums.Parameters.kParACIRoomLast;
                ++parameter)
            {
                DrxParametersManager.instance().getParameterDefinition(
                    parameter,
                    ref pParameterDefinitionShared);

                if (pParameterDefinitionShared != null)
                {
                    projectResourceHandlerArray.add(pParameterDefinitionShared);
                }
            }

            // The area calculation parameter group is added after the room parameter definitions
            // and before the remaining ones.
            if (parameterDefinitionGroup != null)
            {
                projectResourceHandlerArray.add(parameterDefinitionGroup);
            }


            // Second inclusive range, running from the options parameter up to kParACILast.
            for (Parameters parameter = DrxEnums.Parameters.kParACIAreaCalculationOptions;
                parameter <= DrxEnums.Parameters.kParACILast;
                ++parameter)
            {
                DrxParametersManager.instance().getParameterDefinition(
                    parameter,
                    ref pParameterDefinitionShared);

                if (pParameterDefinitionShared != null)
                {
                    projectResourceHandlerArray.add(pParameterDefinitionShared);
                }
            }

            projectResourceHandlerArray.add(DrxAreaTagManager.instance().FinishMaterialFamily);

            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// For kImportData the five managers are added in the order rooms, room groups,
        /// dissections, height under roof, floors; any other context adds nothing. A null
        /// importDataInstance returns kInvalidInput.
        /// </summary>
        public virtual DrxEnums.ResultStatus registerDataManagers(
            DrxEnums.WorkingElementDataContext context,
            DrxImportDataInstance importDataInstance)
        {
            if (importDataInstance == null)
            {
                return DrxEnums.ResultStatus.kInvalidInput;
            }

            if (context == DrxEnums.WorkingElementDataContext.kImportData)
            {
                importDataInstance.add(DrxRoomManager.instance());
                importDataInstance.add(DrxRoomGroupManager.instance());
                importDataInstance.add(DrxDissectionManager.instance());
                importDataInstance.add(DrxHeightUnderRoofRepManager.instance());
                importDataInstance.add(DrxFloorManager.instance());
            }
            else if (context == DrxEnums.WorkingElementDataContext.kImportData)
            {
                importDataInstance.add(DrxRoomGroupManager.instance());
                importDataInstance.add(DrxFloorManager.instance());
            }

            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Works only for kAreaCalculation; any other module returns kOk without changes. It
        /// deletes dissection-only groups, purges the ACL containers and purges the parameter
        /// definitions below kParACIRoomFirst.
        /// </summary>
        public virtual DrxEnums.ResultStatus purgeProjectResourceData(DrxEnums.Modules module)
        {
            DrxEnums.ResultStatus resultStatus = DrxEnums.ResultStatus.kOk;

            if (module == DrxEnums.Modules.kAreaCalculation)
            {
                DrxElementIdArray groupArray = new DrxElementIdArray();
                // A failing element query ends the purge with its status before anything is
                // deleted.
                resultStatus = DrxCacheManager.getElementsByClass(typeof(Autodesk.Revit.DB.Group), true, false, groupArray);

                if (resultStatus != DrxEnums.ResultStatus.kOk)
                {
                    return resultStatus;
                }

                foreach (Autodesk.Revit.DB.Element element in groupArray)
                {
                    Autodesk.Revit.DB.Group group = element as Autodesk.Revit.DB.Group;

                    ICollection<Autodesk.Revit.DB.ElementId> groupMemberArray = group.GetMemberIds();

                    if (group != null 
                        && groupMemberArray != null && groupMemberArray.Count > 0)
                    {
                        // don't delete group instances having members different from dissection tags
                        bool equalsDissectionTag = true;

                        foreach (Autodesk.Revit.DB.ElementId memberId in groupMemberArray)
                        {
                            Autodesk.Revit.DB.Element member = DrxElementId.getElement(memberId);

                            if (member == null)
                            {
                                continue;
                            }

                            // Dissection tag and number instances are recognised through their ACL
                            // family containers, the same containers purged after the loop.
                            if (DrxDissectionManager.instance().DissectionTagFamilyACL.isFamilyInstances(member)
                                || DrxDissectionManager.instance().DissectionNumberFamilyACL.isFamilyInstances(member))
                            {
                                continue;
                            }

                            equalsDissectionTag = false;
                            break;
                        }

                        if (!equalsDissectionTag)
                        {
                            continue;
                        }

                        // delete unused group instances and the associated group types
                        Autodesk.Revit.DB.GroupType groupType = group.GroupType;
                        // The type is read before the instance is deleted. Both are then removed
                        // and the document is regenerated after each group. The instance's
                        // deletion status is not used, and resultStatus takes the type deletion's
                        // status.
                        DrxEnums.ResultStatus resultStatusInstance = DrxUtil.deleteElement(group, false);
                        resultStatus = DrxUtil.deleteElement(groupType, false);
                        DrxContext.currentContext().document().Regenerate();
                    }
                }

                // purge container used for dissection tags
                DrxDissectionManager.instance().DissectionTagFamilyACL.purgeProjectResource();
                DrxDissectionManager.instance().DissectionNumberFamilyACL.purgeProjectResource();
                DrxFloorManager.instance().FloorAreaFamilyACL.purgeProjectResource();
                DrxHeightUnderRoofRepManager.instance().HeightUnderRoofFamilyACL.purgeProjectResource();

                DrxDictionaryRoomAssignmentTypeData roomAssignmentTypeData =
                    DrxDictionaryManager.instance().getDictionary("JALRANIX_DICTIONARY_ROOM_ASSIGNEMENT_STYLE") 
                    as DrxDictionaryRoomAssignmentTypeData;

                // When the room assignment dictionary is missing it is skipped; the other
                // containers are purged regardless.
                if (roomAssignmentTypeData != null)
                {
                    roomAssignmentTypeData.RoomAssignmentTypeACL.purgeProjectResource();
                }

                // purge container used for room group management
                DrxRoomGroupManager.instance().RoomGroupFamilyACL.purgeProjectResource();

                // purge container used for room management
                DrxRoomManager.instance().RoomTagMap.RoomFamilyACL.purgeProjectResource();
                DrxRoomManager.instance().RoomTagMap.SubRoomFamilyACL.purgeProjectResource();

                // purge parameter definition
                DrxParameterDefinitionShared parameterDefinition = null;

                // The upper bound is exclusive: definitions from value 0 up to the one before
                // kParACIRoomFirst are purged, whereas registerProjectResourceHandler uses the
                // ranges from kParACIRoomFirst on.
                for (Parameters parameter = 0;
                    parameter < DrxEnums.Parameters.kParACIRoomFirst;
                    ++parameter)
                {
                    resultStatus = DrxParametersManager.instance().getParameterDefinition(
                        parameter, ref parameterDefinition);

                    if (parameterDefinition != null)
                    {
                        resultStatus = parameterDefinition.purgeProjectResource();
                    }
                }
            }


            // The status returned is whichever step assigned it last, usually the final parameter
            // definition lookup or purge, so an earlier status inside the loop is replaced by
            // later ones.
            return resultStatus;
        }

        /// <summary>
        /// Clears both remembered calculation types and sets the progress counts back to -1, so the
        /// next progress read counts again.
        /// </summary>
        public void reset()
        {
            mLastEditedAreaCalculationType = null;
            mLastCalculatedAreaCalculationType = null;

            mnProgressRoomNumber = -1;
            mnProgressRoomBoundarySegmentArrayNumber = -1;
            mnProgressRoomBoundarySegmentNumber = -1;
        }

        /// <summary>
        /// The culture the project's options parameter of the previous module version (the
        /// first release's area calculation, whose data the import takes over) was made in;
        /// kNotFound when the project has none. The module's own options, kept in the project
        /// since, are no previous version.
        /// </summary>
        public DrxEnums.ResultStatus getProjectCulture(DrxEnums.Modules module, ref DrxEnums.Culture culture)
        {
            DrxParameterDefinitionShared definition = null;
            // culture is only written by isCreatedInCurrentProject; when the definition cannot be
            // obtained, the caller's value is left as it was.
            if (DrxParametersManager.instance().getParameterDefinition(Parameters.kParACLAreaCalculationOptions, ref definition) != DrxEnums.ResultStatus.kOk || definition == null)
                return DrxEnums.ResultStatus.kNotFound;
            return definition.isCreatedInCurrentProject(ref culture) ? DrxEnums.ResultStatus.kOk : DrxEnums.ResultStatus.kNotFound;
        }

        public DrxAreaCalculationType LastEditedAreaCalculationType
        {
            get { return mLastEditedAreaCalculationType; }
            set { mLastEditedAreaCalculationType = value; }
        }

        public DrxAreaCalculationType LastCalculatedAreaCalculationType
        {
            get { return mLastCalculatedAreaCalculationType; }
            set { mLastCalculatedAreaCalculationType = value; }
        }

        /// <summary>
        /// Each progress getter first triggers the lazy count. While counting cannot run, because
        /// no boundary options or no last calculated type is available, the value stays -1.
        /// </summary>
        public int ProgressRoomNumber
        {
            get
            {
                getProgressRoomBoundarySegmentNumber();
                return mnProgressRoomNumber;
            }
        }

        public int ProgressRoomBoundarySegmentArrayNumber
        {
            get
            {
                getProgressRoomBoundarySegmentNumber();
                return mnProgressRoomBoundarySegmentArrayNumber;
            }
        }

        public int ProgressRoomBoundarySegmentNumber
        {
            get
            {
                getProgressRoomBoundarySegmentNumber();
                return mnProgressRoomBoundarySegmentNumber;
            }
        }

        /// <summary>
        /// The area calculation keeps no options of a previous module version to read.
        /// </summary>
        public virtual ResultStatus readOptionsDataFromPreviousVersion(ref Modules previousModuleVersion)
        {
            // previousModuleVersion is left as the caller passed it.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns null when the application path is unavailable; the file name is appended with no
        /// separator added, so the path must already end with one.
        /// </summary>
        public string getXMLStandardsFile()
        {
            string revitExtendedApplicationFullPath = DrxUtilDb.getRevitExtendedApplicationPath();

            if (revitExtendedApplicationFullPath == null)
            {
                return null;
            }

            return (revitExtendedApplicationFullPath + "AreabookStandards.xml");
        }

        /// <summary>
        /// Lazily creates the shared manager on first use and returns the same object after that.
        /// </summary>
        public static DrxAreaCalculationManager instance()
        {
            if (mInstance == null)
            {
                mInstance = new DrxAreaCalculationManager();

                if (mInstance == null)
                {
                    return null;
                }
            }

            return mInstance;
        }

        /// <summary>
        /// Deletes a detail group type when one of its instances has no members, or has a
        /// dissection number, dissection tag or height under roof ACL instance among its members;
        /// other group types are kept. Returns kOk in every case.
        /// </summary>
        public DrxEnums.ResultStatus removeGroupTypes()
        {
            bool bEmptyInstance = false;
            Autodesk.Revit.DB.Group doc_group = null;

            using (DrxElementIdArray elementIdArray = new DrxElementIdArray())
            {
                DrxCacheManager.instance();
                DrxCacheManager.getElementsByCategory(Autodesk.Revit.DB.BuiltInCategory.OST_IOSDetailGroups, false, true, elementIdArray);

                // Walks the collected ids from last to first; ids that are not group types, and
                // types without a group set, are skipped.
                for (int i = elementIdArray.Size - 1; i >= 0; --i)
                {
                    Autodesk.Revit.DB.GroupType groupType = elementIdArray.getElementAt(i) as Autodesk.Revit.DB.GroupType;

                    if (groupType == null)
                    {
                        continue;
                    }

                    Autodesk.Revit.DB.GroupSet groupSet = groupType.Groups;

                    if (groupSet == null)
                    {
                        continue;
                    }

                    // A type with no placed instance gets a temporary one at the origin so its
                    // member ids can be read; bEmptyInstance marks that this instance has to be
                    // removed again.
                    if (groupSet.Size == 0)
                    {
                        doc_group = DrxContext.currentContext().document().Create.PlaceGroup(
                            Autodesk.Revit.DB.XYZ.Zero, groupType);

                        if (doc_group == null)
                        {
                            continue;
                        }

                        bEmptyInstance = true;
                    }
                    else
                    {
                        // Otherwise the first instance from the forward iterator stands for the
                        // type; if none is found, the type is skipped.
                        Autodesk.Revit.DB.GroupSetIterator groupSetIterator = groupSet.ForwardIterator();

                        if (groupSetIterator == null)
                        {
                            continue;
                        }

                        groupSetIterator.Reset();

                        if (groupSetIterator.MoveNext())
                        {
                            doc_group = groupSetIterator.Current as Autodesk.Revit.DB.Group;
                        }

                        if (doc_group == null)
                        {
                            continue;
                        }
                    }

                    ICollection<Autodesk.Revit.DB.ElementId> groupMemberIds = doc_group.GetMemberIds();

                    if (groupMemberIds == null)
                    {
                        continue;
                    }
                    else
                    {
                        bool bGoodInstance = false;

                        // With no members the type is deleted without any member check.
                        if (groupMemberIds.Count == 0)
                        {
                            // to delete the type in any case
                        }
                        else
                        {
                            // Members that do not resolve are skipped; the first member from one
                            // of the three families ends the scan.
                            foreach (Autodesk.Revit.DB.ElementId elementId in groupMemberIds)
                            {
                                Autodesk.Revit.DB.Element pElement = DrxElementId.getElement(elementId);

                                if (pElement == null)
                                {
                                    continue;
                                }

                                // don't delete group type if there are external (imported) dissection tag or area or fill pattern
                                if (DrxDissectionManager.instance().DissectionNumberFamilyACL.isFamilyInstances(pElement)      ||
                                    DrxDissectionManager.instance().DissectionTagFamilyACL.isFamilyInstances(pElement)         ||
                                    DrxHeightUnderRoofRepManager.instance().HeightUnderRoofFamilyACL.isFamilyInstances(pElement))
                                {
                                    bGoodInstance = true;
                                    break;
                                }
                            }

                            // When no member belongs to one of the three ACL families, the type is
                            // kept and the loop moves on.
                            if (!bGoodInstance)
                            {
                                continue;
                            }
                        }

                        // delete the empty instance created previously
                        if (bEmptyInstance)
                        {
                            // The temporary instance is deleted before its type.
                            DrxUtil.deleteElement(doc_group, false);
                        }

                        // delete the type
                        DrxUtil.deleteElement(groupType, false);
                    }
                }
            }

            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Counts once and caches the result. Rooms are taken from RoomSelection.Size, which
        /// includes any non-room element, and boundary loops and segments are summed over the Room
        /// elements using the shared boundary options. For example, two rooms, one with an outer
        /// loop of 4 segments and an inner loop of 3, the other with one loop of 4, give 2 rooms, 3
        /// loops and 11 segments.
        /// </summary>
        void getProgressRoomBoundarySegmentNumber()
        {
            if (mnProgressRoomNumber > -1)
            {
                return;
            }

            Autodesk.Revit.DB.SpatialElementBoundaryOptions spatialElementBoundaryOptions = DrxGeometryUtils.getSpatialElementBoundaryOptions();

            if (spatialElementBoundaryOptions == null)
            {
                // Returning here leaves the counts at -1, so the next getter call tries again.
                return;
            }

            DrxAreaCalculationType areaCalculationType = mLastCalculatedAreaCalculationType;

            if (areaCalculationType == null)
            {
                return;
            }

            // The room count is set before the loop, so it is already above -1 and blocks a
            // recount even if no room yields boundaries.
            mnProgressRoomNumber = areaCalculationType.Selection.RoomSelection.Size;
            mnProgressRoomBoundarySegmentArrayNumber = 0;
            mnProgressRoomBoundarySegmentNumber = 0;

            foreach (Autodesk.Revit.DB.Element element in mLastCalculatedAreaCalculationType.Selection.RoomSelection)
            {
                Autodesk.Revit.DB.Architecture.Room room = element as Autodesk.Revit.DB.Architecture.Room;

                if (room == null)
                {
                    continue;
                }

                IList<IList<Autodesk.Revit.DB.BoundarySegment>> boundarySegmentArray = room.GetBoundarySegments(
                    spatialElementBoundaryOptions);

                if (boundarySegmentArray == null)
                {
                    continue;
                }

                foreach (IList<Autodesk.Revit.DB.BoundarySegment> roomBoundarySegmentArray in boundarySegmentArray)
                {
                    // Null loops and null segments are not counted.
                    if (roomBoundarySegmentArray == null)
                    {
                        continue;
                    }

                    ++mnProgressRoomBoundarySegmentArrayNumber;

                    foreach (Autodesk.Revit.DB.BoundarySegment roomBoundarySegment in roomBoundarySegmentArray)
                    {
                        if (roomBoundarySegment == null)
                        {
                            continue;
                        }

                        ++mnProgressRoomBoundarySegmentNumber;
                    }
                }
            }
        }
    }
}
