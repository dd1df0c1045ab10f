/*
 * Describes one subarea of a wall surface: its length/width, reduced and unreduced height, rise,
 * inner reveals, diameter and the quantity id of its room as text. It extends the generic surface
 * subarea with wall-specific copying, grouping of equal subareas, a property sheet built from
 * EIndex slots, unit adjustment and export of four values to a schedule element. setRoomID works
 * out which room a door or window subarea is counted for. It reads Revit's Room, FromRoom and
 * ToRoom. When none of these gives a different room, it falls back to a per-door cache from the
 * calculation manager, so that subareas of the same door agree on one room id.
 */
using System;
using System.Linq;
using Autodesk.Revit;
using Jalranix.RrxUtils;
using Jalranix.RrxUi;
using Jalranix.RrxDataManagers;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using Units = Jalranix.RrxEnums.Units;

namespace Jalranix.RrxData
{
    public class RrxWallSurfaceSubareaData : RrxSurfaceSubareaData
    {
        /// <summary>
        /// Slot indices for the properties of the subarea group. createProperties passes them to
        /// the base overload and to the float and string property creators.
        /// </summary>
        public enum EIndex
        {
            kIndexNumber = 0,
            kIndexDescription = 1,
            kIndexMaterials = 2,
            kIndexAttached = 3,
            kIndexSign = 4,
            kIndexLength = 5,
            kIndexHeight = 6,
            kIndexArea = 7,
            kIndexCalculationVOB = 8,
            kIndexInnerReveals = 9,
            kIndexRoomID = 10,
            kIndexQuantityIds = 11,
            kIndexIgnore = 12,
            kIndexType = 13
        }

        /// <summary>
        /// Shared instance built once with the parameterless constructor, so it carries the default
        /// values set there.
        /// </summary>
        public static RrxWallSurfaceSubareaData mDefaultData = new RrxWallSurfaceSubareaData();

        private String msRoomID;
        /// <summary>
        /// Backs both the Length and the Width property, so setting either one changes the other.
        /// </summary>
        private Double mdLengthWidth;
        private Double mdHeight;
        // Height without subtracting Rise or inner reveals from Height
        private Double mdHeightWoReduction;
        private Double mdRise;      // not stored in schedules - only for calculation
        private Double mdInnerReveals;
        /// <summary>
        /// Written to the schedule by exportToSchedule. copyFrom, groupWith and
        /// adjustQuantityParameters do not touch it.
        /// </summary>
        private Double mdDiameter;

        // This constructor is used for the default RrxWallSurfaceSubareaData member,
        // when no arguments are passed into the constructor.
        public RrxWallSurfaceSubareaData()
            : base()
        {
            // If reading the localized string throws, the base part is disposed before rethrowing,
            // so whatever the base constructor acquired is released.
            try
            {
                msRoomID = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceWallSubarea_PropRoomID_None);
                // mdHeightWoReduction is not assigned here and keeps its default of zero.
                mdLengthWidth = 0.0;
                mdHeight = 0.0;
                mdRise = 0.0;
                mdInnerReveals = 0.0;
                mdDiameter = 0.0;
            }
            catch (System.Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Has no resources of its own and forwards the flag unchanged to the base.
        /// </summary>
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                base.Dispose(true);
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Asks the calculation manager to fill a new data object of kind 2 instead of calling the
        /// constructor. The result is whatever the manager placed in the ref argument.
        /// </summary>
        public override Object createNew()
        {
            RrxStandardData standardData = null;
            RrxRoomQuantityCalculationManager.instance().createData(ref standardData, 2);
            return standardData;
        }

        /// <summary>
        /// The context selects what is copied. With -3 only the base copies. With -4 only height
        /// and length are copied, then the base copies with context 4. With -1 the base copies and
        /// then every wall field except the diameter. Any other context copies only the base.
        /// </summary>
        public override void copyFrom(Object obj, int context)
        {
            RrxWallSurfaceSubareaData pSource = obj as RrxWallSurfaceSubareaData;

            // Handled before the type check, so base data is copied even when obj is not a wall
            // subarea.
            if (context == -3)
            {
                base.copyFrom(obj, context);
                return;
            }

            // For every context other than -3, a source that is not a wall subarea leaves this
            // object unchanged.
            if (pSource == null)
            {
                return;
            }

            if (context == -4)
            {
                this.mdHeight = pSource.mdHeight;
                // The unreduced height is set equal to the copied height, not to the source's own
                // value. Example: source height 2.5 and unreduced height 2.8 give this object 2.5
                // for both.
                this.mdHeightWoReduction = this.mdHeight;
                this.mdLengthWidth = pSource.mdLengthWidth;
                // The base receives the positive context 4, not -4.
                base.copyFrom(obj, 4);
                return;
            }

            base.copyFrom(obj, context);

            if (context == -1)
            {
                msRoomID = pSource.msRoomID;
                mdLengthWidth = pSource.mdLengthWidth;
                mdHeight = pSource.mdHeight;
                mdHeightWoReduction = pSource.mdHeightWoReduction;
                mdRise = pSource.mdRise;
                mdInnerReveals = pSource.mdInnerReveals;
            }
        }

        /// <summary>
        /// Two wall subareas group together when they have the same sign and the same room id
        /// string. Length, height, area and inner reveals must each differ by less than 0.001.
        /// Example: lengths 3.0004 and 3.0 match, but 3.0 and 3.002 do not. Rise, unreduced height
        /// and diameter are not compared, and any non-wall subarea returns false.
        /// </summary>
        public override Boolean groupWith(RrxSurfaceSubareaData subareaData)
        {
            RrxWallSurfaceSubareaData pSubarea = subareaData as RrxWallSurfaceSubareaData;
            if (pSubarea == null)
            {
                return false;
            }

            return (
                pSubarea.SignPositive == SignPositive &&
                Math.Abs(pSubarea.Length - Length) < 0.001 &&
                Math.Abs(pSubarea.Height - Height) < 0.001 &&
                Math.Abs(pSubarea.Area - Area) < 0.001 &&
                Math.Abs(pSubarea.InnerReveals - InnerReveals) < 0.001 &&
                pSubarea.RoomID == RoomID);
        }

        public override ResultStatus createProperties(RrxPropertyArrayArray properties)
        {
            RrxPropertyArray pGroup = null;

            if (properties == null)
            {
                return ResultStatus.kInvalidData;
            }

            // The context menu is created before the group, and a null properties argument stops
            // before either is created.
            createContextMenu(properties);

            properties.createPropertyArray(ref pGroup, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropGroup), 0);
            if (pGroup != null)
            {
                // The base overload creates the shared subarea properties in the listed slots. The
                // wall-specific length, height, inner reveals and room id follow in the same
                // group.
                createProperties(pGroup, (int)EIndex.kIndexArea, (int)EIndex.kIndexType, (int)EIndex.kIndexDescription, (int)EIndex.kIndexMaterials, (int)EIndex.kIndexQuantityIds, (int)EIndex.kIndexNumber, (int)EIndex.kIndexSign, (int)EIndex.kIndexCalculationVOB, (int)EIndex.kIndexAttached, (int)EIndex.kIndexIgnore, true);
                RrxPropertyFloat.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceWallSubarea_PropLengthWidth), pGroup, (int)EIndex.kIndexLength, Units.kLength, true);
                RrxPropertyFloat.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceWallSubarea_PropHeight), pGroup, (int)EIndex.kIndexHeight, Units.kLength, true);
                // Inner reveals are shown in area units, which matches the kArea adjustment in
                // adjustQuantityParameters.
                RrxPropertyFloat.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceWallSubarea_PropInnerReveals), pGroup, (int)EIndex.kIndexInnerReveals, Units.kArea, true);
                RrxPropertyString.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceWallSubarea_PropRoomID), pGroup, (int)EIndex.kIndexRoomID, false);
            }
            // Info is set and the base properties are added even when the group could not be
            // created.
            properties.Info = 1;

            base.createProperties(properties);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Only rejects a null property. Any other modification is accepted without changing a
        /// field.
        /// </summary>
        public override ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
        {
            if (propertyModified == null)
            {
                return ResultStatus.kInvalidData;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// The base result is discarded, so the result is always kOk.
        /// </summary>
        public override ResultStatus highlight(Object obj)
        {
            base.highlight(obj);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Only doors and windows change msRoomID. Other elements return kOk and keep the current
        /// value. A null element returns kInvalidData.
        /// </summary>
        public ResultStatus setRoomID()
        {
            Room roomElement = null;
            Room roomFromToElement = null;
            Room roomToElement = null;
            Room roomFromElement = null;
            RrxArray pIdArr = null;
            RrxArray pIdArrHelper = null;

            ResultStatus status = ResultStatus.kOk;

            if (Element == null)
            {
                return ResultStatus.kInvalidData;
            }

            if (RrxUtil.isDoor(Element) || RrxUtil.isWindow(Element))
            {
                FamilyInstance pFamily = Element as FamilyInstance;
                if (pFamily == null)
                {
                    return ResultStatus.kInvalidData;
                }

                // Each room accessor is read in its own try block, so a throwing accessor counts
                // as no room and the others are still read.
                try
                {
                    roomElement = pFamily.Room;
                }
                catch (System.Exception)
                {
                    roomElement = null;
                }

                try
                {
                    roomFromElement = pFamily.FromRoom;
                }
                catch (System.Exception)
                {
                    roomFromElement = null;
                }

                try
                {
                    roomToElement = pFamily.ToRoom;
                }
                catch (System.Exception)
                {
                    roomToElement = null;
                }

                // Picks a neighbouring room that differs from the instance's own Room. FromRoom is
                // tried first, then ToRoom. Example: Room A, FromRoom A, ToRoom B picks B. Room A
                // with FromRoom and ToRoom both A picks nothing, which leads to the cache path.
                // Without a Room, FromRoom or else ToRoom is used as it is.
                if (roomElement != null)
                {
                    if (roomFromElement != null && roomFromElement.Id.IntegerValue != roomElement.Id.IntegerValue)
                    {
                        roomFromToElement = roomFromElement;
                    }
                    else if (roomToElement != null && roomToElement.Id.IntegerValue != roomElement.Id.IntegerValue)
                    {
                        roomFromToElement = roomToElement;
                    }
                }
                else if (roomFromElement != null)
                {
                    roomFromToElement = roomFromElement;
                }
                else if (roomToElement != null)
                {
                    roomFromToElement = roomToElement;
                }

                if (roomFromToElement != null)
                {
                    pIdArr = null;
                    status = RrxQuantityIdManager.instance().getQuantityId(roomFromToElement, roomFromToElement, ref pIdArr);
                    // Only the first entry is used, and only when its exact runtime type is
                    // RrxQuantityIdData. Otherwise msRoomID keeps its previous value.
                    if (pIdArr != null && pIdArr.size() > 0 && pIdArr.getAt(0).GetType() == typeof(RrxQuantityIdData))
                    {
                        int idValue = (pIdArr.getAt(0) as RrxQuantityIdData).Id;
                        msRoomID = Convert.ToString(idValue);
                    }

                    // A room without a quantity id is not an error here. Any other failing status
                    // is returned to the caller.
                    if (status == ResultStatus.kNotFound)
                    {
                        status = ResultStatus.kOk;
                    }
                }
                else
                {
                    // The cache is shared by all subareas of this door. If a subarea already fixed
                    // the room id specifically, this subarea copies that subarea's id.
                    RrxCacheDoorData pCacheData = RrxRoomQuantityCalculationManager.instance().getDoorCacheData(Element);
                    if (pCacheData.RoomIdCalculatedSpecificSubarea != null && pCacheData.RoomIdCalculatedSpecific == true)
                    {
                        msRoomID = "" + pCacheData.RoomIdCalculatedSpecificSubarea.RoomID;
                    }
                    else
                    {
                        // Without a specific result, the room of the owning room quantity data is
                        // tested instead. If there is no owner, a null room is passed on.
                        RrxRoomQuantityData pOwnerRoomQuantityData = getOwnerRoomQuantityData();
                        if (pOwnerRoomQuantityData != null)
                        {
                            roomFromToElement = pOwnerRoomQuantityData.Room;
                        }

                        if (RrxAlgorithmComputeWallSurfaces.isFamilyInstanceRelatedToRoom(pFamily, roomFromToElement, true))
                        {
                            pIdArrHelper = null;
                            status = RrxQuantityIdManager.instance().getQuantityId(roomFromToElement, roomFromToElement, ref pIdArrHelper);
                            if (pIdArrHelper != null && pIdArrHelper.size() > 0 && pIdArrHelper.getAt(0).GetType() == typeof(RrxQuantityIdData))
                            {
                                int idValue = (pIdArrHelper.getAt(0) as RrxQuantityIdData).Id;
                                msRoomID = Convert.ToString(idValue);
                            }

                            // use room id detected above
                            pCacheData.RoomIdCalculatedSpecific = true;
                            if (pCacheData.RoomIdCalculatedSpecificSubarea != null)
                            {
                                pCacheData.RoomIdCalculatedSpecificSubarea.msRoomID = "" + msRoomID;
                            }
                        }

                        // This subarea becomes the recorded one whether or not the door is related
                        // to the room. If it is not related, the flag stays unset and the next
                        // subarea repeats the owner-room test.
                        pCacheData.RoomIdCalculatedSpecificSubarea = this;
                    }
                }
            }

            return status;
        }

        public override ResultStatus update(RrxSurfaceSubareaData surfaceSubareaData, RrxMap surfaceMap)
        {
            // Only wall subareas are accepted. Others return kInvalidData before the base update
            // runs.
            if (!(surfaceSubareaData is RrxWallSurfaceSubareaData))
            {
                return ResultStatus.kInvalidData;
            }

            return base.update(surfaceSubareaData, surfaceMap);
        }

        /// <summary>
        /// Adjusts each wall field after the base: lengths in length units and inner reveals in
        /// area units. The base result is ignored, so the result is always kOk.
        /// </summary>
        public override RrxEnums.ResultStatus adjustQuantityParameters()
        {
            RrxEnums.ResultStatus status = RrxEnums.ResultStatus.kOk;

            base.adjustQuantityParameters();

            RrxSurfaceBaseData.adjustQuantityParameters(ref mdLengthWidth, RrxEnums.Units.kLength);
            RrxSurfaceBaseData.adjustQuantityParameters(ref mdHeight, RrxEnums.Units.kLength);
            RrxSurfaceBaseData.adjustQuantityParameters(ref mdHeightWoReduction, RrxEnums.Units.kLength);
            RrxSurfaceBaseData.adjustQuantityParameters(ref mdRise, RrxEnums.Units.kLength);
            RrxSurfaceBaseData.adjustQuantityParameters(ref mdInnerReveals, RrxEnums.Units.kArea);

            return status;
        }

        public String RoomID
        {
            get { return msRoomID; }
            set { msRoomID = value; }
        }

        public Double Length
        {
            get { return mdLengthWidth; }
            set { mdLengthWidth = value; }
        }

        public Double Width
        {
            get { return mdLengthWidth; }
            set { mdLengthWidth = value; }
        }

        public Double Height
        {
            get
            {
                return mdHeight;
            }
            set
            {
                mdHeight = value;
            }
        }

        public Double HeightWoReduction
        {
            get
            {
                return mdHeightWoReduction;
            }
            set
            {
                mdHeightWoReduction = value;
            }
        }

        public Double Rise
        {
            get { return mdRise; }
            set { mdRise = value; }
        }

        public Double InnerReveals
        {
            get { return mdInnerReveals; }
            set { mdInnerReveals = value; }
        }

        public double Diameter
        {
            get 
            { 
                return mdDiameter; 
            }
            set 
            { 
                mdDiameter = value; 
            }
        }

        /// <summary>
        /// Writes height, length/width, diameter and inner reveals to the element. Rise, unreduced
        /// height and the room id are not written here. A null element or a missing manager returns
        /// kInvalidData before any parameter is set.
        /// </summary>
        protected override RrxEnums.ResultStatus exportToSchedule(Element exportToScheduleElement)
        {
            RrxScheduleParametersManager pScheduleParamManager = RrxScheduleParametersManager.instance();

            if (exportToScheduleElement == null)
            {
                return RrxEnums.ResultStatus.kInvalidData;
            }
            if (pScheduleParamManager == null)
            {
                return RrxEnums.ResultStatus.kInvalidData;
            }

            pScheduleParamManager.setParameter(exportToScheduleElement, RrxEnums.Parameters.kRbiScheduleHeightDepth, mdHeight);
            pScheduleParamManager.setParameter(exportToScheduleElement, RrxEnums.Parameters.kRbiScheduleLengthWidth, mdLengthWidth);
            pScheduleParamManager.setParameter(exportToScheduleElement, RrxEnums.Parameters.kRbiScheduleDiameter, mdDiameter);
            pScheduleParamManager.setParameter(exportToScheduleElement, RrxEnums.Parameters.kRbiScheduleInnerReveals, mdInnerReveals);

            return RrxEnums.ResultStatus.kOk;
        }
    }
}
