/*
 * Holds a lazily created, replaceable shared instance that owns two DrxFamily objects for room
 * group tags. init picks the tag family file name from the area calculation standard that the room
 * manager's shared instance reports. reset and Dispose act on both families.
 * getRoomGroupDataParameters reads a group's name and number parameters, using parameter names
 * looked up in the project resource manager.
 */
using System;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxData;
using Jalranix.DrxParameters;

namespace Jalranix.DrxDataManagers
{
    public class DrxRoomGroupManagerBase : IDisposable
    {
        /// <summary>
        /// Creates the base instance on the first call only; once setInstanceBase has installed
        /// another object, that object is returned instead.
        /// </summary>
        public static DrxRoomGroupManagerBase instanceBase()
        {
            if (mpManager == null)
            {
                mpManager = new DrxRoomGroupManagerBase();
            }
            return mpManager;
        }

        /// <summary>
        /// A null argument is ignored and the current instance stays. A derived manager installed
        /// here is what instanceBase hands out from then on.
        /// </summary>
        public static void setInstanceBase(DrxRoomGroupManagerBase mgr)
        {
            if (mgr != null)
            {
                mpManager = mgr;
            }
        }

        public ResultStatus getAllRoomGroupsInProject(ElementArray elements)
        {
            return mRoomGroupFamily.getAllElementsInProject(elements);
        }

        /// <summary>
        /// Both lookups write through the ref arguments. The returned status is that of the number
        /// lookup alone.
        /// </summary>
        public ResultStatus getRoomGroupDataParameters(Element group, ref string name, ref string number)
        {
            DrxResourceManager pResource = DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project);
            if (group == null)
                return ResultStatus.kFail;

            if (pResource == null)
                return ResultStatus.kFail;

            DrxParametersManager.instance().getParameter(group, pResource.getString("ParamRoomGroupTagName"), ref name);
            return DrxParametersManager.instance().getParameter(group, pResource.getString("ParamRoomGroupTagNumber"), ref number);
        }
        //--- implementation

        virtual public void reset()
        {
            mRoomGroupFamily.reset();
            mRoomGroupFamilyACL.reset();
        }

        public void init()
        {
            // The base room manager's getCurrentAreaCalculationStandard returns kInvalid. So the
            // DIN 277-2016 tag family is chosen only when an installed derived room manager
            // reports that standard.
            DrxRoomManagerBase roomMgr = DrxRoomManagerBase.instanceBase();
            if (roomMgr != null
            && roomMgr.getCurrentAreaCalculationStandard() == AreaCalculationStandard.kDeuDIN277_2016)
            {
                mRoomGroupFamily.init("FileFamilyRoomGroupTagDIN277-2016", "", DrxUtils.DrxFamily.Type.kAnnotationSymbolType, FamilyId.kACIRoomGroup);
            }
            else
            {
                mRoomGroupFamily.init("FileFamilyRoomGroupTag", "", DrxUtils.DrxFamily.Type.kAnnotationSymbolType, FamilyId.kACIRoomGroup);
            }
        }

        public DrxUtils.DrxFamily RoomGroupFamily
        {
            get { return mRoomGroupFamily; }
        }

        public DrxUtils.DrxFamily RoomGroupFamilyACL
        {
            get { return mRoomGroupFamilyACL; }
        }

        public void Placeholder()
        {

        }

        /// <summary>
        /// Both families are readonly and created with the object, so the properties never return
        /// null.
        /// </summary>
        readonly protected DrxUtils.DrxFamily mRoomGroupFamily = new DrxUtils.DrxFamily();
        readonly protected DrxUtils.DrxFamily mRoomGroupFamilyACL = new DrxUtils.DrxFamily();

        protected static DrxRoomGroupManagerBase mpManager = null;
        #region IDisposable Members

        /// <summary>
        /// Nested finally blocks make sure mRoomGroupFamily is still disposed if disposing
        /// mRoomGroupFamilyACL throws. With bDisposing false nothing is released.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {

                }
                finally
                {
                    try
                    {
                        ((IDisposable)mRoomGroupFamilyACL).Dispose();
                    }
                    finally
                    {
                        try
                        {
                            ((IDisposable)mRoomGroupFamily).Dispose();
                        }
                        finally
                        {

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Disposes the families, then tells the GC that no finalizer run is needed.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
