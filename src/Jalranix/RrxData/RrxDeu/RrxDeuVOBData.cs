/*
 * Holds a surface subarea's VOB calculation flag (Yes/No) as custom data, together with whether
 * the user has overridden it. The subarea property dialog reaches the flag through
 * createProperties and setDataToDialog, which find the subarea property group and the flag's slot
 * from the property array's Info value. setCalculationVOB derives the flag from the VOB options
 * unless an override is set. update and copyFrom carry the flag over from another instance of this
 * type; during a room quantity update, a flag that is not overridden is copied only for matching
 * wall, floor or ceiling areas that the DEU manager allows. A shared static default instance is
 * created when the class is first used.
 */
using System;
using System.Runtime.InteropServices;

using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Jalranix.RrxDataManagers.RrxDeu;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Jalranix.RrxData.RrxDeu
{
    /// <summary>
    /// The fixed GUID is exposed through COM interop metadata for this class; keep it unchanged so
    /// that identity stays stable.
    /// </summary>
    [GuidAttribute("B0F924DC-7BE8-43e7-BF06-625FE859E7C1")]

    public class RrxDeuVOBData : RrxCustomData
    {
        #region structors and dispose

        /// <summary>
        /// Each record starts as not VOB-calculated and not overridden; setCalculationVOB or update
        /// set the real value later.
        /// </summary>
        public RrxDeuVOBData()
        {
            try
            {
                mCalculationVOB = YesNo.kNo;
                mbIsOverride = false;
                /*custom data type*/
                mnType = 0;  // the wall record; createData sets the type it is made for
            }
            catch
            {
                // On failure the partly built object is disposed before the exception is rethrown
                // to the caller.
                Dispose(true);
                throw;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Returns a fresh default instance (flag No, no override); values are moved separately
        /// through copyFrom.
        /// </summary>
        public override Object createNew()
        {
            RrxDeuVOBData dataNew = new RrxDeuVOBData();
            if (dataNew == null)
                return null;

            return dataNew;
        }

        /// <summary>
        /// Copies base data first, then the flag and the override only when the source is a
        /// RrxDeuVOBData; any other source type leaves these two fields unchanged.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            RrxDeuVOBData customDataVOBFrom = obj as RrxDeuVOBData;

            base.copyFrom(obj, context);

            if (customDataVOBFrom != null)
            {
                mCalculationVOB = customDataVOBFrom.mCalculationVOB;
                mbIsOverride = customDataVOBFrom.mbIsOverride;
            }
        }

        /// <summary>
        /// Adds the Yes/No list property for VOB calculation to the subarea property group, at the
        /// slot from getPropertyCalculationVOBIndex (8 when Info is 1, 9 when Info is 2). A null
        /// array or an unknown Info fails; a missing group still returns kOk with nothing added.
        /// </summary>
        public override ResultStatus createProperties(RrxPropertyArrayArray properties)
        {
            const Boolean bAddStringList = true;
            string propGroupName = null;
            RrxPropertyArray properyArray = null;
            int indexCalculationVOB;

            // Both lookups accept a null argument, so they can run before the null check below.
            propGroupName = this.getPropertyGroupName(properties);
            indexCalculationVOB = this.getPropertyCalculationVOBIndex(properties);

            if (properties == null)
                return ResultStatus.kFail;
            if (propGroupName == null)
                return ResultStatus.kFail;

            properties.getPropertyArray(ref properyArray, propGroupName);
            if (properyArray != null)
            {
                RrxPropertyUtil.createPropertyStringListYesNo(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropCalculationVOB), properyArray, indexCalculationVOB, bAddStringList);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes the current flag into the dialog's Yes/No property. Its read-only state comes
        /// from the parent subarea's kCalculationVOB rule, so the parent must be a
        /// RrxSurfaceSubareaData or the call fails.
        /// </summary>
        public override ResultStatus setDataToDialog(RrxPropertyArrayArray properties, Boolean bAdd)
        {
            using (RrxPropertyParameters parms = new RrxPropertyParameters())
            {
                string propGroupName;
                RrxSurfaceSubareaData data = mParentStandardData as RrxSurfaceSubareaData;
                RrxPropertyArray propertyArray = null;

                propGroupName = this.getPropertyGroupName(properties);
                int indexCalculationVOB = this.getPropertyCalculationVOBIndex(properties);
                if (properties == null)
                    return ResultStatus.kFail;
                if (data == null)
                    return ResultStatus.kFail;
                if (propGroupName == null)
                    return ResultStatus.kFail;

                properties.getPropertyArray(ref propertyArray, propGroupName);
                // A missing group is not an error here; the dialog simply has no place to show the
                // flag.
                if (propertyArray == null)
                    return ResultStatus.kOk;

                byte bYesNo;
                // Only kYes maps to true; every other value counts as No.
                bYesNo = (byte)((mCalculationVOB == YesNo.kYes) ? 1 : 0);
                RrxPropertyUtil.setPropertyValueStringListYesNo(bYesNo != 0, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropCalculationVOB), propertyArray, bAdd, data.getPropertyReadOnly(RrxSurfaceBaseData.EProperty.kCalculationVOB, false, false), false);
            }
            return ResultStatus.kOk;
        }

        public override ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
        {
            // kNotFound means no property edit is handled by this custom data.
            return ResultStatus.kNotFound;
        }

        public override ResultStatus highlight(object obj)
        {
            // Parent DEU highlights the entire object
            return ResultStatus.kIgnoreElement;
        }

        /// <summary>
        /// For name-and-ID listing, a subarea that is not set to VOB calculation gets Id1 set to -1
        /// so the default display is used; a VOB subarea leaves the caller's value as it is.
        /// </summary>
        public override ResultStatus process(ProcessType processType, object data)
        {
            if (processType == ProcessType.kListNameAndID || processType == ProcessType.kListNameAndID)
            {
                RrxIntIntId myStrings = data as RrxIntIntId;

                //  get the default data type to display if calculation VOB is not yes
                if (mCalculationVOB != YesNo.kYes)
                {
                    if (myStrings != null)
                        myStrings.Id1 = -1;  // no German data type: the default display

                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Needs a non-null RrxDeuVOBData source whose parent is a subarea, and a subarea parent
        /// here that has face data; any missing or mismatched piece returns kFail before anything
        /// changes. The override flag is then copied unconditionally.
        /// </summary>
        public override ResultStatus update(RrxCustomData customDataFrom)
        {
            if (customDataFrom == null)
                return ResultStatus.kFail;

            RrxFaceData parentFaceData;

            RrxDeuVOBData customDataVOBFrom = customDataFrom as RrxDeuVOBData;
            if (customDataVOBFrom == null)
                return ResultStatus.kFail;

            RrxSurfaceSubareaData surfaceSubareaBase = mParentStandardData as RrxSurfaceSubareaData;
            if (surfaceSubareaBase == null)
                return ResultStatus.kFail;

            RrxSurfaceSubareaData surfaceSubareaBaseFrom = customDataFrom.ParentStandardData as RrxSurfaceSubareaData;
            if (surfaceSubareaBaseFrom == null)
                return ResultStatus.kFail;

            parentFaceData = surfaceSubareaBase.ParentData;
            if (parentFaceData == null)
                return ResultStatus.kFail;

            var bIsOverride = customDataVOBFrom.mbIsOverride;
            mbIsOverride = bIsOverride;

            // While a room quantity update runs and the source is not overridden, the flag is
            // taken only for a wall face with wall-area copying enabled, or a floor or ceiling
            // face with slab-area copying enabled, and only when both subareas compare equal in
            // area; otherwise the current flag stays. Outside an update, or when the source is
            // overridden, the flag is always copied.
            if (bIsOverride == false && RrxRoomQuantityCalculationManager.instance().UpdateInProgress)
            {
                // We add an override for the wall type for now until we have a better solution
                // otherwise a major refactoring of the code might be required (copy, move...)
                if (((parentFaceData.getRoomSurfaceType() == RoomSurfaceType.kWall && RrxManagerDeu.instance().CopyVobForWallArea)
                    || ((parentFaceData.getRoomSurfaceType() == RoomSurfaceType.kCeiling || parentFaceData.getRoomSurfaceType() == RoomSurfaceType.kFloor) && RrxManagerDeu.instance().CopyVobForFloorSlabArea))
                    && (surfaceSubareaBase.compareArea(surfaceSubareaBaseFrom.Area) == CompareStatus.kEquals))
                {
                    mCalculationVOB = customDataVOBFrom.mCalculationVOB;
                }
            }
            else
            {
                mCalculationVOB = customDataVOBFrom.mCalculationVOB;
            }
            return ResultStatus.kOk;
        }
        #endregion
        
        #region Properties

        /// <summary>
        /// The subarea's VOB calculation: unless the user overrode it, VOB applies to the subarea,
        /// but not to an opening (a deducted subarea) of at most the options' minimum area where
        /// the options ignore such openings.
        /// </summary>
        public ResultStatus setCalculationVOB(RrxSurfaceSubareaData surfaceSubareaData, RrxOptionDeuVOBData optionsData)
        {
            // A null subarea returns kInvalidInput and leaves the flag unchanged. Example: with
            // IgnoreOpenings Yes and MinArea 0.5, a deducted subarea of 0.4 is not bigger, so the
            // flag becomes No; at 0.6 it becomes Yes. Null options always give Yes.
            if (surfaceSubareaData == null)
                return ResultStatus.kInvalidInput;
            if (!mbIsOverride)
                mCalculationVOB = (optionsData != null && optionsData.IgnoreOpenings == YesNo.kYes && surfaceSubareaData.SignPositive != YesNo.kYes
                    && surfaceSubareaData.compareArea(optionsData.MinArea) != CompareStatus.kBigger) ? YesNo.kNo : YesNo.kYes;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Setting the flag here does not set IsOverride, so a later setCalculationVOB can replace
        /// the value unless IsOverride is also set.
        /// </summary>
        public YesNo CalculationVOB
        {
            get { return mCalculationVOB; }
            set { mCalculationVOB = value; }
        }
        public Boolean IsOverride
        {
            get { return mbIsOverride; }
            set { mbIsOverride = value; }
        }


        #endregion

        #region Utility Functions

        //In general, the parent data object doesn't know about it's descendents and should not be changed to know
        //however these custom data objets are somewhat hard wired to their parent and the property groups that
        //exist there in

        protected string getPropertyGroupName(RrxPropertyArrayArray propertyArrayArray)
        {
            // Info 1 and Info 2 both resolve to the subarea property group; any other Info or a
            // null array gives null, which makes the dialog methods return kFail.
            string propGroupName = null;
            if (propertyArrayArray == null)
                return null;
            if (propertyArrayArray.Info == 1)
            {
                propGroupName = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropGroup);
            }
            else if (propertyArrayArray.Info == 2)
            {
                propGroupName = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropGroup);
            }
            return propGroupName;
        }
        protected int getPropertyCalculationVOBIndex(RrxPropertyArrayArray propertyArrayArray)
        {
            // Returns the flag's slot in the group: 8 for Info 1, 9 for Info 2, and -1 for a null
            // array or any other Info.
            if (propertyArrayArray == null)
                return -1;
            if (propertyArrayArray.Info == 1)
            {
                return 8;
            }
            else if (propertyArrayArray.Info == 2)
            {
                return 9;
            }
            return -1;
        }
        #endregion
        #region Member Variables

        /// <summary>
        /// Only kYes counts as VOB-calculated in the dialog and listing code.
        /// </summary>
        protected YesNo mCalculationVOB;
        /// <summary>
        /// When true, setCalculationVOB keeps mCalculationVOB as it is, and update copies the flag
        /// even during a room quantity update.
        /// </summary>
        protected Boolean mbIsOverride;
        #endregion

        #region Application Data Storage

        /// <summary>
        /// Default data for Deu spec quantity.
        /// </summary>
        public static RrxDeuVOBData mDefaultData = new RrxDeuVOBData();

        #endregion
    }
}
