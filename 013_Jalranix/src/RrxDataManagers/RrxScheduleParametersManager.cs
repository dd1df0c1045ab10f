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
        /// Creates the member containers. (Written from the callers, which create it with no
        /// arguments: the decompiled class came without a constructor.)
        /// </summary>
        public RrxScheduleParametersManager()
        {
            mParameterDefinitions = new Jalranix.RrxUtils.RrxArray();
            mScheduleSharedParameterGroupName = new Jalranix.RrxUtils.RrxStringResource();
        }

        #region Fields
        /*****************************************************************************************/
        // Singleton representing Room Parameters
        private static RrxScheduleParametersManager mpManager = null;
        private readonly Jalranix.RrxUtils.RrxArray mParameterDefinitions;
        private readonly Jalranix.RrxUtils.RrxStringResource mScheduleSharedParameterGroupName;

        #endregion // Fields


        #region Methods
        /*****************************************************************************************/
        /// <Summary> Return a pointer on the room manager (create it if NULL) </Summary>
        public static RrxScheduleParametersManager instance()
        {
            // Lazy singleton with no locking; it is created on the first call and kept for the
            // life of the process.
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
            if (materialSpecialty == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            // Only the type name is accepted for an ElementId value; every other parameter returns
            // kFalse.
            if (param != Jalranix.RrxEnums.Parameters.kRoomMaterial_TypeName) { return Jalranix.RrxEnums.ResultStatus.kNotFound; }
            // The definitions are loaded lazily on the first set. If the group was missing, the
            // array stays empty and loading is tried again on every call.
            if (mParameterDefinitions.size() == 0)
            {
                // create size
                initParameterDefinitions();
            }
            // The index is the enum offset from kRoomMaterial_CompletePaint, which matches the
            // order initParameterDefinitions fills the array in. This holds only while every
            // parameter handled here falls inside the
            // CompletePaint..CompletePaintTrimPaintProductId range.
            Jalranix.RrxParameters.RrxParameterDefinition pParamDef = mParameterDefinitions.getAt((int)param - (int)Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaint) as Jalranix.RrxParameters.RrxParameterDefinition;
            if (pParamDef == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            return (pParamDef.setParameter(materialSpecialty, val));
        }
        /*****************************************************************************************/
        /// <Summary>Set the specified parameter as the project resource (overloaded methods)</Summary>
        public Jalranix.RrxEnums.ResultStatus setParameter(Autodesk.Revit.DB.Element materialSpecialty, Jalranix.RrxEnums.Parameters param, double val)
        {
            if (materialSpecialty == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            // Each overload accepts only the parameters whose values have its type; any other
            // parameter returns kFalse without touching the element.
            switch (param)
            {
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_MaterialThickness:
                case Jalranix.RrxEnums.Parameters.kRoomBase_Height:
                case Jalranix.RrxEnums.Parameters.kRoomBase_HeightVariation:
                case Jalranix.RrxEnums.Parameters.kRoomBase_HeightVariationFactor:
                case Jalranix.RrxEnums.Parameters.kRoom_Height:
                case Jalranix.RrxEnums.Parameters.kRoom_HeightVariation:
                case Jalranix.RrxEnums.Parameters.kRoomBase_Length:
                case Jalranix.RrxEnums.Parameters.kRoomBase_Waste:
                    if (mParameterDefinitions.size() == 0)
                    {
                        // create size
                        initParameterDefinitions();
                    }
                    // Same offset indexing as the ElementId overload.
                    Jalranix.RrxParameters.RrxParameterDefinition pParamDef = mParameterDefinitions.getAt((int) param - (int)Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaint) as Jalranix.RrxParameters.RrxParameterDefinition;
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
            switch (param)
            {
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaint:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_BowedWalls:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_Pattern:
                case Jalranix.RrxEnums.Parameters.kRoomBase_tangentTreatment:
                case Jalranix.RrxEnums.Parameters.kRoomBase_MaterialCategory:
                case Jalranix.RrxEnums.Parameters.kRoomBase_Pattern:
                    if (mParameterDefinitions.size() == 0)
                    {
                        // create size
                        initParameterDefinitions();
                    }
                    // Same offset indexing as the ElementId overload.
                    Jalranix.RrxParameters.RrxParameterDefinition pParamDef = mParameterDefinitions.getAt((int)param - (int)Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaint) as Jalranix.RrxParameters.RrxParameterDefinition;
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
            switch (param)
            {
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_Project_StyleName:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_CWStyleName:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_CWStyleDescription:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_SpecTypeName:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_SpecTypeDescription:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_WallCoveringBaseName:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_WallCoveringBaseColor:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_WallCoveringBaseSnippetId:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_WallCoveringBaseType:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_WallCoveringBasePattern:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaintWallPaintName:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaintWallPaintBrand:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaintWallPaintProductId:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaintCeilingPaintName:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaintCeilingPaintBrand:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaintCeilingPaintProductId:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaintTrimPaintName:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaintTrimPaintBrand:
                case Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaintTrimPaintProductId:
                    if (mParameterDefinitions.size() == 0)
                    {
                        // create size
                        initParameterDefinitions();
                    }
                    // Same offset indexing as the ElementId overload.
                    Jalranix.RrxParameters.RrxParameterDefinition pParamDef = mParameterDefinitions.getAt((int)param - (int)Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaint) as Jalranix.RrxParameters.RrxParameterDefinition;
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
            // The return value is dropped, so the call only matters for its side effects.
            RrxResourceManagerProvider.getProjectResourceManager(Jalranix.RrxEnums.Modules.kRrxBase_Project);
            Jalranix.RrxParameters.RrxParameterDefinitionGroup pGroup = Jalranix.RrxParameters.RrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(Jalranix.RrxEnums.ParameterGroups.kRoombookSchedule);
            if (pGroup != null)
            {
                // The loop relies on the enum being contiguous from CompletePaint to
                // CompletePaintTrimPaintProductId; array index i corresponds to CompletePaint + i.
                for (Jalranix.RrxEnums.Parameters param = Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaint; param <= Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaintTrimPaintProductId; param++)
                {
                    Jalranix.RrxParameters.RrxParameterDefinition pDefinition = pGroup.get_ItemById(param); // no dynamic_cast, this is a container normally
                    // Null definitions are added as well, so the positions stay aligned with the
                    // enum offsets; setParameter then reports such a gap as kNullInput.
                    mParameterDefinitions.add(pDefinition);
                }
            }
        }

        /// <summary>
        /// Reset all schedule resources parameter in case of user change UI file
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus resetProjectResource()
        {
            Jalranix.RrxParameters.RrxParameterDefinitionGroup pGroup = Jalranix.RrxParameters.RrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(Jalranix.RrxEnums.ParameterGroups.kRoombookSchedule);
            if (pGroup == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            // Parameters that are not shared definitions are skipped silently.
            for (Jalranix.RrxEnums.Parameters param = Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaint; param <= Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaintTrimPaintProductId; param++)
            {
                Jalranix.RrxParameters.RrxParameterDefinitionShared pDefinition = pGroup.get_ItemById(param) as Jalranix.RrxParameters.RrxParameterDefinitionShared; // no dynamic_cast, this is a container normally
                if (pDefinition != null)
                {
                    pDefinition.resetProjectResource();
                }
            }
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Set culture to schedule resource parameters in case user choose another culture language
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus setCultureToProjectResource(Jalranix.RrxEnums.Culture culture)
        {
            Jalranix.RrxParameters.RrxParameterDefinitionGroup pGroup = Jalranix.RrxParameters.RrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(Jalranix.RrxEnums.ParameterGroups.kRoombookSchedule);
            if (pGroup == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            // The culture is set on the group first and then on each shared definition in the
            // range.
            pGroup.setCultureToProjectResource(culture);
            for (Jalranix.RrxEnums.Parameters param = Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaint; param <= Jalranix.RrxEnums.Parameters.kRoomMaterial_CompletePaintTrimPaintProductId; param++)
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
            List<Parameters> params_to_init = new List<Parameters>();
            params_to_init.Add(Parameters.kRoomMaterial_SpecTypeName);
            params_to_init.Add(Parameters.kRoomMaterial_TypeName);
            params_to_init.Add(Parameters.kRoomBase_HeightVariationFactor);
            params_to_init.Add(Parameters.kRoom_Height);
            params_to_init.Add(Parameters.kRoomMaterial_CompletePaintWallPaintBrand);
            params_to_init.Add(Parameters.kRoomMaterial_MaterialThickness);
            params_to_init.Add(Parameters.kRoomBase_Height);
            params_to_init.Add(Parameters.kRoomBase_HeightVariation);
            params_to_init.Add(Parameters.kRoomBase_Length);
            params_to_init.Add(Parameters.kRoomBase_Waste);
            params_to_init.Add(Parameters.kRoomBase_Pattern);
            params_to_init.Add(Parameters.kRoomMaterial_Project_StyleName);
            params_to_init.Add(Parameters.kRoomMaterial_CompletePaintCeilingPaintBrand);
            params_to_init.Add(Parameters.kRoomMaterial_CompletePaintCeilingPaintProductId);
            params_to_init.Add(Parameters.kRoomMaterial_CompletePaintTrimPaintName);
            params_to_init.Add(Parameters.kRoomMaterial_CWStyleName);
            params_to_init.Add(Parameters.kRoomMaterial_CWStyleDescription);
            params_to_init.Add(Parameters.kRoomMaterial_SpecTypeDescription);
            params_to_init.Add(Parameters.kRoomMaterial_WallCoveringBaseName);
            params_to_init.Add(Parameters.kRoomMaterial_CompletePaintWallPaintProductId);
            params_to_init.Add(Parameters.kRoomMaterial_CompletePaintCeilingPaintName);
            params_to_init.Add(Parameters.kRoomMaterial_WallCoveringBaseColor);
            params_to_init.Add(Parameters.kRoomMaterial_WallCoveringBaseSnippetId);
            params_to_init.Add(Parameters.kRoomMaterial_WallCoveringBaseType);
            params_to_init.Add(Parameters.kRoomMaterial_CompletePaintWallPaintName);
            params_to_init.Add(Parameters.kRoomMaterial_WallCoveringBasePattern);
            params_to_init.Add(Parameters.kRoomBase_MaterialCategory);
            params_to_init.Add(Parameters.kRoomBase_tangentTreatment);
            params_to_init.Add(Parameters.kRoomMaterial_BowedWalls);
            params_to_init.Add(Parameters.kRoomMaterial_Pattern);
            params_to_init.Add(Parameters.kRoomMaterial_CompletePaint);
            params_to_init.Add(Parameters.kRoomMaterial_CompletePaintTrimPaintBrand);
            params_to_init.Add(Parameters.kRoomMaterial_CompletePaintTrimPaintProductId);

            // For the Gasa standard, room height variation is inserted at position 4, which shifts
            // every later entry in the creation order by one.
            if ( RrxRoomQuantityCalculationManager.instance().RoomBookStandardByProject == RoomBookStandard.kRoomBookStandardGasa )
            {
                params_to_init.Insert(4, Parameters.kRoom_HeightVariation);
            }


            Jalranix.RrxParameters.RrxParameterDefinitionGroup pGroup = Jalranix.RrxParameters.RrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(Jalranix.RrxEnums.ParameterGroups.kRoombookSchedule);
            if (pGroup == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }

            // The definitions are created in list order; entries missing from the group or not
            // shared are skipped.
            for (int i = 0; i < params_to_init.Count; i++)
            {
                Jalranix.RrxParameters.RrxParameterDefinitionShared pDefinition = pGroup.get_ItemById(params_to_init[i]) as Jalranix.RrxParameters.RrxParameterDefinitionShared; // no dynamic_cast, this is a container normally
                if (pDefinition != null)
                {
                    Jalranix.RrxParameters.RrxParametersManager.instance().createParameterDefinition(pDefinition); //createParameterDefinition dose not evaluate "SharedParameter", but create it if not exist.
                }
            }

            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        #endregion  // Methods

        #region IDispose

        /*****************************************************************************************/
        //dispose the object if the user didn't call "delete"
        protected virtual void Dispose(bool disposing)
        {
            // The singleton field is not cleared, so calling instance() after Dispose returns the
            // disposed manager.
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
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
