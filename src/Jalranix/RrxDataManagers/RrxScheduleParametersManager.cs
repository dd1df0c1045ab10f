/*
 * Singleton that sets room-book schedule parameters on an element and prepares their shared
 * parameter definitions. The setParameter overloads each accept only the parameters of their value
 * type. They fill mParameterDefinitions from the schedule parameter group on first use and find a
 * definition by its enum offset from kRbiScheduleQuantityElementId, so the array order must follow
 * the enum from that value through kRbiScheduleLink. resetProjectResource and
 * setCultureToProjectResource walk the same enum range over the group's shared definitions.
 * checkDefinitionParameter has the parameters manager create each shared definition in a fixed
 * list order. Dispose releases the definition array and the group name resource.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System;
using System.Windows;
using Jalranix.RrxEnums;
using System.Security;


namespace Jalranix.RrxDataManagers
{
    /********************************************************************
    * Class
    ********************************************************************/
    public class RrxScheduleParametersManager : IDisposable
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxScheduleParametersManager()
        {
            // Both containers are created here and disposed together in Dispose(bool); the
            // definition array stays empty until a setParameter call loads it.
            mParameterDefinitions = new Jalranix.RrxUtils.RrxArray();
            mScheduleSharedParameterGroupName = new Jalranix.RrxUtils.RrxStringResource();
        }

        #region Fields
        /*****************************************************************************************/
        // Singleton representing Room Parameters
        private static RrxScheduleParametersManager mpManager = null;
        /// <summary>
        /// Schedule parameter definitions indexed by enum offset from
        /// kRbiScheduleQuantityElementId. It is filled by initParameterDefinitions and can hold
        /// null entries where the group has no definition.
        /// </summary>
        private readonly Jalranix.RrxUtils.RrxArray mParameterDefinitions;
        /// <summary>
        /// Exposed read-only through ScheduleSharedParameterGroupName; this class only constructs
        /// and disposes it.
        /// </summary>
        private readonly Jalranix.RrxUtils.RrxStringResource mScheduleSharedParameterGroupName;

        #endregion // Fields


        #region Methods
        /*****************************************************************************************/
        /// <Summary> Return a pointer on the room manager (create it if NULL) </Summary>
        public static RrxScheduleParametersManager instance()
        {
            // The instance is created on the first call and the same object is returned on every
            // later call.
            if (mpManager == null)
            {
                mpManager = new RrxScheduleParametersManager();
            }
            return mpManager;
        }
        /*****************************************************************************************/
        /// <Summary>Set the specified parameter as the project resource (overloaded methods)</Summary>
        public Jalranix.RrxEnums.ResultStatus setParameter(Autodesk.Revit.DB.Element materialSpecialty, Jalranix.RrxEnums.Parameters param, Autodesk.Revit.DB.ElementId val)
        {
            // This overload handles only kRbiScheduleMaterialId; any other parameter returns
            // kNotFound without touching the element.
            if (materialSpecialty == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            if (param != Jalranix.RrxEnums.Parameters.kRbiScheduleMaterialId) { return Jalranix.RrxEnums.ResultStatus.kNotFound; }
            // The definitions are loaded lazily. If the schedule group is missing the array stays
            // empty, so the next call tries to load it again.
            if (mParameterDefinitions.size() == 0)
            {
                // create size
                initParameterDefinitions();
            }
            // The index is the enum offset from the first schedule parameter, which matches the
            // order initParameterDefinitions fills the array in.
            Jalranix.RrxParameters.RrxParameterDefinition pParamDef = mParameterDefinitions.getAt((int)param - (int)Jalranix.RrxEnums.Parameters.kRbiScheduleQuantityElementId) as Jalranix.RrxParameters.RrxParameterDefinition;
            // A null entry, stored when the group had no definition for that enum value, gives
            // kNullReference.
            if (pParamDef == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            // The status of writing the value comes from the definition's own setParameter.
            return (pParamDef.setParameter(materialSpecialty, val));
        }
        /*****************************************************************************************/
        /// <Summary>Set the specified parameter as the project resource (overloaded methods)</Summary>
        public Jalranix.RrxEnums.ResultStatus setParameter(Autodesk.Revit.DB.Element materialSpecialty, Jalranix.RrxEnums.Parameters param, double val)
        {
            if (materialSpecialty == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            // Only the numeric schedule parameters take a double. For example,
            // kRbiScheduleSurfaceNet goes on to the lookup, while an id or text parameter falls to
            // default and gives kNotFound.
            switch (param)
            {
                case Jalranix.RrxEnums.Parameters.kRbiScheduleHeightDepth:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleDiameter:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleSurfaceNet:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleSurfaceGross:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleSurfaceVob:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleMeasurements:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleInnerReveals:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleThresholdArea:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleCount:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleLengthWidth:
                    // Each accepted case loads the definitions lazily, as in the other overloads.
                    if (mParameterDefinitions.size() == 0)
                    {
                        // create size
                        initParameterDefinitions();
                    }
                    // kRbiScheduleQuantityElementId maps to index 0 and each later enum value to
                    // one more, matching the order in which initParameterDefinitions adds them.
                    Jalranix.RrxParameters.RrxParameterDefinition pParamDef = mParameterDefinitions.getAt((int) param - (int)Jalranix.RrxEnums.Parameters.kRbiScheduleQuantityElementId) as Jalranix.RrxParameters.RrxParameterDefinition;
                    if (pParamDef == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
                    return (pParamDef.setParameter(materialSpecialty, val));
                default:
                    return (Jalranix.RrxEnums.ResultStatus.kNotFound);
            }
        }
        /*****************************************************************************************/
        /// <Summary>Set the specified parameter as the project resource (overloaded methods)</Summary>
        public Jalranix.RrxEnums.ResultStatus setParameter(Autodesk.Revit.DB.Element materialSpecialty, Jalranix.RrxEnums.Parameters param, int val)
        {
            if (materialSpecialty == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            // The id-type schedule parameters take an int; kRbiScheduleMaterialId is not among
            // them and is set through the ElementId overload.
            switch (param)
            {
                case Jalranix.RrxEnums.Parameters.kRbiScheduleQuantityElementId:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleHostElementId:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleHostFaceId:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleRoomId:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleQuantityId:
                    if (mParameterDefinitions.size() == 0)
                    {
                        // create size
                        initParameterDefinitions();
                    }
                    Jalranix.RrxParameters.RrxParameterDefinition pParamDef = mParameterDefinitions.getAt((int)param - (int)Jalranix.RrxEnums.Parameters.kRbiScheduleQuantityElementId) as Jalranix.RrxParameters.RrxParameterDefinition;
                    if (pParamDef == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
                    return (pParamDef.setParameter(materialSpecialty, val));
                default:
                    return (Jalranix.RrxEnums.ResultStatus.kNotFound);
            }
        }
        /*****************************************************************************************/
        /// <Summary>Set the specified parameter as the project resource (overloaded methods)</Summary>
        public Jalranix.RrxEnums.ResultStatus setParameter(Autodesk.Revit.DB.Element materialSpecialty, Jalranix.RrxEnums.Parameters param, string val)
        {
            if (materialSpecialty == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            // The text schedule parameters take a string; the lookup below is the same as in the
            // other overloads.
            switch (param)
            {
                case Jalranix.RrxEnums.Parameters.kRbiScheduleHostElementName:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleMainCategory:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleSubcategory:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleMaterialFinishing:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleRoomNumber:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleRoomName:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleRoomGroup:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleRoomCategory:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleRoomLevel:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleHostElementSurfaceName:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleSubareaName:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleSubareaSurfaceName:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleQuantityType:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleQuantityDetectionType:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleComments:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleDescription:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleProject:
                case Jalranix.RrxEnums.Parameters.kRbiScheduleLink:
                    if (mParameterDefinitions.size() == 0)
                    {
                        // create size
                        initParameterDefinitions();
                    }
                    Jalranix.RrxParameters.RrxParameterDefinition pParamDef = mParameterDefinitions.getAt((int)param - (int)Jalranix.RrxEnums.Parameters.kRbiScheduleQuantityElementId) as Jalranix.RrxParameters.RrxParameterDefinition;
                    if (pParamDef == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
                    return (pParamDef.setParameter(materialSpecialty, val));
                default:
                    return (Jalranix.RrxEnums.ResultStatus.kNotFound);
            }
        }
        /*****************************************************************************************/
        public Jalranix.RrxUtils.RrxStringResource ScheduleSharedParameterGroupName
        {
            get
            {
                return mScheduleSharedParameterGroupName;
            }
        }

        /*****************************************************************************************/
        private void initParameterDefinitions()
        {
            RrxResourceManagerProvider.getProjectResourceManager(Jalranix.RrxEnums.Modules.kRrxBase_Project);
            // The definitions come from the parameters manager's roombook schedule group; if it is
            // missing, nothing is added.
            Jalranix.RrxParameters.RrxParameterDefinitionGroup pGroup = Jalranix.RrxParameters.RrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(Jalranix.RrxEnums.ParameterGroups.kRoombookSchedule);
            if (pGroup != null)
            {
                // The loop relies on the schedule parameters being contiguous from the first to the
                // last one; array index i corresponds to the first + i.
                for (Jalranix.RrxEnums.Parameters param = Jalranix.RrxEnums.Parameters.kRbiScheduleQuantityElementId; param <= Jalranix.RrxEnums.Parameters.kRbiScheduleLink; param++)
                {
                    // Entries are added even when null, so every later index still matches its
                    // enum value.
                    Jalranix.RrxParameters.RrxParameterDefinition pDefinition = pGroup.get_ItemById(param); // no dynamic_cast, this is a container normally
                    mParameterDefinitions.add(pDefinition);
                }
            }
        }

        /// <summary>
        /// Reset all schedule resources parameter in case of user change UI file
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus resetProjectResource()
        {
            // Only definitions that are RrxParameterDefinitionShared are reset; other kinds and
            // missing entries are skipped.
            Jalranix.RrxParameters.RrxParameterDefinitionGroup pGroup = Jalranix.RrxParameters.RrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(Jalranix.RrxEnums.ParameterGroups.kRoombookSchedule);
            // A missing group returns kNullReference and resets nothing.
            if (pGroup == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            for (Jalranix.RrxEnums.Parameters param = Jalranix.RrxEnums.Parameters.kRbiScheduleQuantityElementId; param <= Jalranix.RrxEnums.Parameters.kRbiScheduleLink; param++)
            {
                Jalranix.RrxParameters.RrxParameterDefinitionShared pDefinition = pGroup.get_ItemById(param) as Jalranix.RrxParameters.RrxParameterDefinitionShared; // no dynamic_cast, this is a container normally
                if (pDefinition != null)
                {
                    pDefinition.resetProjectResource();
                }
            }
            // kOk is returned even if no definition in the range was shared.
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Set culture to schedule resource parameters in case user choose another culture language
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus setCultureToProjectResource(Jalranix.RrxEnums.Culture culture)
        {
            Jalranix.RrxParameters.RrxParameterDefinitionGroup pGroup = Jalranix.RrxParameters.RrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(Jalranix.RrxEnums.ParameterGroups.kRoombookSchedule);
            // A missing group returns kNullReference before any culture is applied.
            if (pGroup == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            // The group gets the culture first, then each shared definition in the schedule enum
            // range.
            pGroup.setCultureToProjectResource(culture);
            for (Jalranix.RrxEnums.Parameters param = Jalranix.RrxEnums.Parameters.kRbiScheduleQuantityElementId; param <= Jalranix.RrxEnums.Parameters.kRbiScheduleLink; param++)
            {
                Jalranix.RrxParameters.RrxParameterDefinitionShared pDefinition = pGroup.get_ItemById(param) as Jalranix.RrxParameters.RrxParameterDefinitionShared; // no dynamic_cast, this is a container normally
                if (pDefinition != null)
                {
                    pDefinition.setCultureToProjectResource(culture);
                }
            }
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Add these parameters to schedule status
        /// In fact, init some "SharedParameters" as a schedule filter condition is needed 
        /// </summary>
        public ResultStatus checkDefinitionParameter()
        {
            // The list gives the order in which the definitions are created. It is fixed and not
            // the enum order: kRbiScheduleMaterialId comes after kRbiScheduleQuantityId, and
            // kRbiScheduleComments comes before kRbiScheduleCount.
            List<Parameters> params_to_init = new List<Parameters>();
            params_to_init.Add(Parameters.kRbiScheduleQuantityElementId);
            params_to_init.Add(Parameters.kRbiScheduleHostElementId);
            params_to_init.Add(Parameters.kRbiScheduleHostFaceId);
            params_to_init.Add(Parameters.kRbiScheduleHostElementName);
            params_to_init.Add(Parameters.kRbiScheduleMainCategory);
            params_to_init.Add(Parameters.kRbiScheduleSubcategory);
            params_to_init.Add(Parameters.kRbiScheduleMaterialFinishing);
            params_to_init.Add(Parameters.kRbiScheduleRoomNumber);
            params_to_init.Add(Parameters.kRbiScheduleRoomName);
            params_to_init.Add(Parameters.kRbiScheduleRoomGroup);
            params_to_init.Add(Parameters.kRbiScheduleRoomCategory);
            params_to_init.Add(Parameters.kRbiScheduleRoomLevel);
            params_to_init.Add(Parameters.kRbiScheduleRoomId);
            params_to_init.Add(Parameters.kRbiScheduleQuantityId);
            params_to_init.Add(Parameters.kRbiScheduleMaterialId);
            params_to_init.Add(Parameters.kRbiScheduleHostElementSurfaceName);
            params_to_init.Add(Parameters.kRbiScheduleSubareaName);
            params_to_init.Add(Parameters.kRbiScheduleSubareaSurfaceName);
            params_to_init.Add(Parameters.kRbiScheduleQuantityType);
            params_to_init.Add(Parameters.kRbiScheduleQuantityDetectionType);
            params_to_init.Add(Parameters.kRbiScheduleHeightDepth);
            params_to_init.Add(Parameters.kRbiScheduleDiameter);
            params_to_init.Add(Parameters.kRbiScheduleSurfaceNet);
            params_to_init.Add(Parameters.kRbiScheduleSurfaceGross);
            params_to_init.Add(Parameters.kRbiScheduleSurfaceVob);
            params_to_init.Add(Parameters.kRbiScheduleMeasurements);
            params_to_init.Add(Parameters.kRbiScheduleInnerReveals);
            params_to_init.Add(Parameters.kRbiScheduleThresholdArea);
            params_to_init.Add(Parameters.kRbiScheduleComments);
            params_to_init.Add(Parameters.kRbiScheduleDescription);
            params_to_init.Add(Parameters.kRbiScheduleCount);
            params_to_init.Add(Parameters.kRbiScheduleLengthWidth);
            params_to_init.Add(Parameters.kRbiScheduleProject);
            params_to_init.Add(Parameters.kRbiScheduleLink);

            // For the international standard, the height is inserted at position 4 again, which shifts
            // every later entry in the creation order by one.
            if ( RrxRoomQuantityCalculationManager.instance().RoomBookStandardByProject == RoomBookStandard.kInternational )
            {
                // kRbiScheduleHeightDepth then occurs twice in the list, so its definition is
                // passed to createParameterDefinition twice; kRbiScheduleMainCategory, for
                // example, moves from index 4 to 5.
                params_to_init.Insert(4, Parameters.kRbiScheduleHeightDepth);
            }


            Jalranix.RrxParameters.RrxParameterDefinitionGroup pGroup = Jalranix.RrxParameters.RrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(Jalranix.RrxEnums.ParameterGroups.kRoombookSchedule);
            // Without the schedule group no definition is created and kNullReference is returned.
            if (pGroup == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }

            // Non-shared or missing definitions are skipped.
            for (int i = 0; i < params_to_init.Count; i++)
            {
                Jalranix.RrxParameters.RrxParameterDefinitionShared pDefinition = pGroup.get_ItemById(params_to_init[i]) as Jalranix.RrxParameters.RrxParameterDefinitionShared; // no dynamic_cast, this is a container normally
                if (pDefinition != null)
                {
                    Jalranix.RrxParameters.RrxParametersManager.instance().createParameterDefinition(pDefinition); //createParameterDefinition dose not evaluate "SharedParameter", but create it if not exist.
                }
            }

            // The return value of createParameterDefinition is not checked, so the result is kOk
            // whenever the group exists.
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        #endregion  // Methods

        #region IDispose

        /*****************************************************************************************/
        //dispose the object if the user didn't call "delete"
        protected virtual void Dispose(bool disposing)
        {
            // Both managed members are disposed only when disposing is true; the false path
            // releases nothing.
            if (disposing)
            {
                mScheduleSharedParameterGroupName.Dispose();
                mParameterDefinitions.Dispose();
            }
        }

        /*****************************************************************************************/
        //@brief disposes the object (must be implemented to derive from idisposable)
        public void Dispose()
        {
            //we have disposed the object, therefore no need to call the destructor 
            Dispose(true);
            // Dispose(true) has already released the members, so finalization is suppressed for
            // this object.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
