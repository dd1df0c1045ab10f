using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxUtils
{
	public partial class DrxScheduleExportManager : Jalranix.DrxDataManagers.DrxIEvents
    {
        /// <summary>
        /// Holds one flag per material type index: whether 3D view was already on before the
        /// schedule export began.
        /// </summary>
        private readonly List<bool> mChecked3DViewByType = new List<bool>();

        public DrxScheduleExportManager()
	    {
		    // Ten slots, indexes 0 through 9. Flags are set and read by type position, and the
		    // list grows when there are more than ten material types.
		    for(uint iPos = 0 ; iPos <=  9 ; ++iPos)
			    mChecked3DViewByType.Add (false);
        }

        //!	\copydoc Jalranix.DrxDataManagers.DrxIEvents::onEvent
	    public virtual ResultStatus onEvent(object obj, EventArgs args, EventType eventType)
        {
		    // Turns 3D view on when a schedule starts and restores it when the schedule ends;
		    // other events are ignored.
		    if(eventType == EventType.kFileExporting)
		    {
			    set3DViewParameterInMaterialFamily(true);
		    }
		    else if(eventType == EventType.kFileExported)
		    {
			    set3DViewParameterInMaterialFamily(false);
		    }
            return ResultStatus.kOk;
        }

        //!	\copydoc DrxIEvents::getEventHandlerId
        public virtual Guid getEventHandlerId()
        {
		    return mId;
        }

        //!	Get the global unique instance of handler.
        public static DrxScheduleExportManager instance()
        {
            if (mpManager == null)
            {
                mpManager = new DrxScheduleExportManager();
            }
            if (mpManager != null)
            {
                return mpManager;
            }
            return null;
        }
        		
        //!	Set default 3D view parameter in material type.
        //!	\param bSet	true if 3D view have to be represented on schedule export.
        //!	\return		operation status.
        private ResultStatus set3DViewParameterInMaterialFamily(bool set)
        {
	        using (DrxFamily pTypeFamilies = new DrxFamily())
            {
	            pTypeFamilies.init("FileFamilyAreaScheduleTag", "", DrxFamily.Type.kAnnotationSymbolType, FamilyId.kACIAreaTag);
	            pTypeFamilies.getFamilyTypes();
                ElementArray typeElems = pTypeFamilies.Types;
	            if(typeElems == null)
		            return ResultStatus.kNotSet;

	            int liNumTypeFamilies = typeElems.Size;
	            for(int i=0;i<liNumTypeFamilies;i++)
	            {
                    ElementType pFamilyType = typeElems[i] as ElementType;
		            if(pFamilyType != null)
		            {
			            bool lb3DViewActived = get3DViewParameterFromType(pFamilyType);
			            while (mChecked3DViewByType.Count <= i)
				            mChecked3DViewByType.Add(false);

			            // On start, the earlier state is stored and 3D view is enabled only where
			            // it was off. On end, only types that were off before are switched back,
			            // so visibility the user had already set stays as it was.
			            if(set == true)
			            {
                            mChecked3DViewByType[i] = lb3DViewActived;
                            if (lb3DViewActived == false)
                            {
                                set3DViewParameterByType(pFamilyType, true);
                            }
                        }
                        else
                        {
                            if (mChecked3DViewByType[i] == false)
                            {
                                set3DViewParameterByType(pFamilyType, false);
                            }
                        }
                    }
                }
            }
            return ResultStatus.kOk;

        }

        //!	Set the parameter controling 3D view materials visibility to 1 or 0; types without it,
        //!	or with it read-only, stay as they are.
        //!	\param pType	type containing the parameter
        //!	\param bVisible	the value to set
        //!	\return			operation status
        private ResultStatus set3DViewParameterByType(ElementType pType, bool bVisible)
        {
	        Parameter  lParam = null;
	        DrxResourceManager pManager = (DrxResourceManager)DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project, DrxUtil.getCommonAssembly());
	        if(pManager == null)
		        return ResultStatus.kNullReference;
	        if(pType == null)
		        return ResultStatus.kInvalidInput;

	        DrxUtil.getParameterByName(pType, pManager.getString("ParamVisibility3DFinishAnchor"), ref lParam);
	        if(lParam == null)
		        return ResultStatus.kNotFound;
	        if(lParam.IsReadOnly)
		        return ResultStatus.kNotModified;
	        lParam.Set(bVisible ? 1 : 0);
	        return ResultStatus.kOk;
        }

        //!	Get the current value of parameter controling 3D view materials visibility
        //!	\param pType	type containing the parameter
        //!	\return			parameter value
        private bool get3DViewParameterFromType(ElementType pType)
        {
	        Parameter  lParam = null;
	        // Missing resource manager, type or parameter each count as 3D view off; any non-zero
	        // integer counts as on.
	        DrxResourceManager pManager = (DrxResourceManager)DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project, DrxUtil.getCommonAssembly());
	        if(pManager == null)
		        return false;
	        if(pType == null)
		        return false;
	
	        lParam = null;
	        DrxUtil.getParameterByName(pType, pManager.getString("ParamVisibility3DFinishAnchor"), ref lParam);
	        if(lParam == null)
		        return false;
	        return (lParam.AsInteger() == 0) ? false : true;
        }

        protected Guid mId;
        private static DrxScheduleExportManager mpManager = null;
    }
}
