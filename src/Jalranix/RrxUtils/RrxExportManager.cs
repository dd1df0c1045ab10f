/*
 * Turns on a 3D visibility parameter on the types of one specialty equipment family while a file
 * is exported, and afterwards turns it back off where it had been off. Startup registers the
 * manager as an event handler, and both export events lead to set3DViewParameterInMaterialFamily.
 * That method walks the family's sorted types and remembers, by array position, whether each flag
 * was already on. The two passes match types by position, so restoring depends on the family
 * listing its types in the same order both times.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.RrxEnums;
using Jalranix.RrxApplication;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;

namespace Jalranix.RrxUtils
{
    public partial class RrxExportManager : RrxIEvents
    {
        protected Guid  mId;

        private static RrxExportManager mpManager = null;

        /// <summary>
        /// One slot per position in the sorted type array, preallocated to 10 slots; the list grows
        /// when the family has more than 10 types.
        /// </summary>
        private readonly List<bool> mChecked3DViewByType = new List<bool>();

        public RrxExportManager() : base()
        {
            for (uint i = 10u; i > 0u; i--)
                this.mChecked3DViewByType.Add(false);
        }

        /// <summary>
        /// Other event types are ignored, and the outcome of the parameter change is not passed on:
        /// onEvent returns kOk in every case.
        /// </summary>
        public virtual ResultStatus onEvent(Object obj, EventArgs args, EventType eventType)
        {
            if (eventType == EventType.kFileExporting)
            {
                set3DViewParameterInMaterialFamily(true);
            }
            else if (eventType == EventType.kFileExported)
            {
                set3DViewParameterInMaterialFamily(false);
            }

            return ResultStatus.kOk;
        }
        public virtual Guid getEventHandlerId() { return mId; }
        /// <summary>
        /// Creates the shared instance on the first call and returns that same instance on later
        /// calls.
        /// </summary>
        public static RrxExportManager instance()
        {
            if (mpManager == null)
                mpManager = new RrxExportManager();

            if (mpManager == null) return null;
            return mpManager;
        }

        private ResultStatus set3DViewParameterInMaterialFamily(bool set)
        {
            RrxFamily family = null;
            // Find the family once
            using (family = new RrxFamily("FileFamilyFinishMaterial", "", RrxFamily.Type.kSpecialtyEquipmentType))
            {
                family.getFamilyTypes();
                RrxElementSortedArray eltypes = new RrxElementSortedArray();
                family.Types.convertToElementArray(eltypes);
                if (eltypes == null)
                {
                    // family not found...
                    return ResultStatus.kInvalidInput;
                }

                // 3DView- parameter is settable?
                for (int i = 0; i < eltypes.Size; i++)
                {
                    Autodesk.Revit.DB.ElementType elType = eltypes[i] as Autodesk.Revit.DB.ElementType;
                    if (elType != null)
                    {
                        Boolean fountThreeDViewFlag = get3DViewParameterFromType(elType);
                        // With twelve types, positions 10 and 11 get new false slots the first
                        // time they are reached.
                        while (mChecked3DViewByType.Count <= i)
                            mChecked3DViewByType.Add(false);

                        if (set)
                        {
                            // Example: types at position 0 (flag on) and position 1 (flag off)
                            // give slots [true, false], and position 1 is turned on. After export
                            // only position 1 is turned off again, so position 0 keeps its
                            // original on state.
                            mChecked3DViewByType[i] = fountThreeDViewFlag;
                            if (!fountThreeDViewFlag)
                            {
                                // set 3DViewParameter
                                set3DViewParameterByType(elType, true);
                            }
                        }
                        else
                        {
                            // Slots still false from the constructor, for instance when no
                            // exporting pass came before, cause the parameter to be turned off.
                            if (mChecked3DViewByType[i] == false)
                            {
                                set3DViewParameterByType(elType, false);
                            }
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Sets the type's 3D visibility parameter to 1 or 0; types without it, or with it read-only,
        /// are left as they are.
        /// </summary>
        private ResultStatus set3DViewParameterByType(ElementType type, Boolean visible)
        {
            Parameter param = null;
            RrxResourceManager resProjectManager = RrxResourceManagerProvider.getProjectResourceManager(Modules.kRrxBase_Project, RrxUtil.getCommonAssembly());
            if (resProjectManager == null) return ResultStatus.kNullReference;
            if (type == null) return ResultStatus.kInvalidInput;

            // The parameter is looked up by a name taken from the project resources. A missing or
            // read-only parameter leaves the type unchanged, and the caller does not use the
            // returned status.
            RrxUtil.getParameterByName(type, resProjectManager.getString("ParamVisibility3DFinishAnchor"), ref param);
            if (param == null) return ResultStatus.kNotFound;
            if (param.IsReadOnly) return ResultStatus.kNotModified;
            param.Set(visible ? 1 : 0);
            return ResultStatus.kOk;
        }

        private Boolean get3DViewParameterFromType(ElementType type)
        {
            Parameter param = null;

            RrxResourceManager resProjectManager = RrxResourceManagerProvider.getProjectResourceManager(Modules.kRrxBase_Project, RrxUtil.getCommonAssembly());
            if (resProjectManager == null) return false;

            if (type == null) return false;

            param = null;
            RrxUtil.getParameterByName(type, resProjectManager.getString("ParamVisibility3DFinishAnchor"), ref param);

            if (param == null) return false;
            // Any nonzero integer counts as on. A missing resource manager, a null type or a
            // missing parameter all read as off, so the exporting pass tries to turn such a type
            // on, which leaves it unchanged.
            return (param.AsInteger() != 0) ? true : false;
        }
    }
}
