using System;
using System.Linq;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Jalranix.RrxData;
using Autodesk.Revit.DB;
using Units = Jalranix.RrxEnums.Units;

namespace Jalranix.RrxData
{
    /// <summary>
    /// Floor slab subarea adding a range plus width, depth and diameter, all held in decimeters as
    /// the property units show.
    /// </summary>
    public class RrxFloorSlabSurfaceSubareaData : RrxSurfaceSubareaData
    {
        private SurfaceRange mRange;
        private double mdWidth;
        private double mdDepth;
        private double mdDiameter;

        /// <summary> 
        /// Creates a floor slab surface subarea with empty dimensions.
        /// </summary>
        public RrxFloorSlabSurfaceSubareaData()
        {
            mRange = default(SurfaceRange);
            mdWidth = 0.0;
            mdDepth = 0.0;
            mdDiameter = 0.0;
        }

        /// <summary> 
        /// Create a new object of this class.
        /// </summary>
        /// 
        /// <return>
        /// @c System.Type, object of type RrxFloorSlabSurfaceSubareaData, else Null in failed condition.
        /// </return>
        public override object createNew()
        {
            RrxStandardData outData = null;
            // The 3 selects the data kind the calculation manager creates; outData stays null if
            // creation fails, and that null is returned.
            RrxRoomQuantityCalculationManager.instance().createData(ref outData, 3);
            return outData;
        }

        /// <summary>
        /// Copies all member fields and data from object @p obj of same type.
        /// </summary>
        /// 
        /// <param name="obj">
        /// [in] @c System.Type, object of same type.
        /// </param> 
        /// 
        /// <param name="context">
        /// [in] Specifies context.
        /// </param>
        /// 
        public override void copyFrom(Object obj, int context)
        {
            RrxFloorSlabSurfaceSubareaData origObj = obj as RrxFloorSlabSurfaceSubareaData;

            // kCopyAll is left entirely to the base class, and the floor slab fields are not
            // copied here; the type cast only matters for the other contexts.
            if (context == -1)
            {
                base.copyFrom(obj, -1);
            }
            else if (origObj != null)
            {
                // On backup only the dimensions are copied, not the range, and the base runs with
                // kNoObjectUpdate.
                if (context == -2)
                {
                    // copy data for reusing of subarea group
                    mdDepth = origObj.mdDepth;
                    mdDiameter = origObj.mdDiameter;
                    mdWidth = origObj.mdWidth;

                    base.copyFrom(obj, 4);
                }
                else
                {
                    base.copyFrom(obj, context);

                    // Only a display update also takes over the range and dimensions; other
                    // contexts leave them untouched.
                    if (context == -4)
                    {
                        mRange = origObj.mRange;
                        mdWidth = origObj.mdWidth;
                        mdDepth = origObj.mdDepth;
                        mdDiameter = origObj.mdDiameter;
                    }
                }
            }
        }

        /// <summary>
        /// Creates properties of current @c RrxFloorSlabSurfaceSubareaData object.
        /// </summary>
        /// 
        /// <param name="properties">
        /// [out] @c RrxPropertyArrayArray type object, holding properties for current object.
        /// </param>
        /// 
        /// <return>
        /// @c ResultStatus:kSuccess, if function executes successfully else ResultStatus:kInvalid.
        /// <seealso cref="ResultStatus"/>     
        /// </return>
        /// 
        public override ResultStatus createProperties(RrxPropertyArrayArray properties)
        {
            RrxPropertyArray surfaceSubareaPropertyArray = null;

            if (properties == null)
            {
                return ResultStatus.kInvalidData;
            }

            // set general prpperties
            createContextMenu(properties);

            // set subarea surface properties
            properties.createPropertyArray(ref surfaceSubareaPropertyArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropGroup), 0);

            // If the property group could not be created, the dimension properties are skipped but
            // the method still reports success.
            if (surfaceSubareaPropertyArray != null)
            {
                // Create property "Area"
                createProperties(surfaceSubareaPropertyArray, (int)EIndex.kIndexArea, (int)EIndex.kIndexType, (int)EIndex.kIndexDescription, (int)EIndex.kIndexMaterials, (int)EIndex.kIndexQuantityIds, (int)EIndex.kIndexNumber, (int)EIndex.kIndexSign, (int)EIndex.kIndexCalculationVOB, (int)EIndex.kIndexAttached, (int)EIndex.kIndexIgnore, true);
                // The Width label is stored under kIndexLength, so the width shares the length
                // slot from the two-sided subarea layout.
                RrxPropertyFloat.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceFloorSlabSubarea_PropWidth), surfaceSubareaPropertyArray, (int)RrxFloorSlabSurfaceSubareaData.EIndex.kIndexLength, Jalranix.RrxEnums.Units.kLength, true);
                RrxPropertyFloat.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceFloorSlabSubarea_PropDepth), surfaceSubareaPropertyArray, (int)RrxFloorSlabSurfaceSubareaData.EIndex.kIndexDepth, Jalranix.RrxEnums.Units.kLength, true);
                RrxPropertyFloat.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceFloorSlabSubarea_PropDiameter), surfaceSubareaPropertyArray, (int)RrxFloorSlabSurfaceSubareaData.EIndex.kIndexDiameter, Jalranix.RrxEnums.Units.kLength, true);
            }

            // The whole property set is marked read-only before the base adds its own properties.
            properties.Info = (int)PropertyStatus.kUiReadOnly;

            base.createProperties(properties);

            return ResultStatus.kOk;

        }

        /// <summary>
        /// Modifies all attributes of surface subarea data that are changed due to modified property @p propertyModified.
        /// </summary>
        /// 
        /// <param name="propertyModified">
        /// [in] @c RrxPropertyBase type array, holding modified property. 
        /// </param>
        /// 
        /// <return>
        /// @c System.Type, ResultStatus:kSuccess, if function executes successfully else ResultStatus:kInvalid.
        /// </return>
        public override ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
        {
            // The change is accepted without updating any field, since the dimensions need no
            // recalculation here.
            if (propertyModified == null)
            {
                return ResultStatus.kInvalidData;
            }

            return ResultStatus.kOk;

        }

        /// <summary>
        /// Highlights all member data of Current type which is to be highlighted, using highlight function.
        /// </summary>
        /// 
        /// <param name="obj">
        /// [in] System.Object, holding data. 
        /// </param>
        /// 
        /// <return>
        /// @c ResultStatus:kSuccess, if function executes successfully.
        /// </return>
        public override ResultStatus highlight(object obj)
        {
            base.highlight(obj);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Checks if two surface subareas can be combined to one.
        /// </summary>
        /// 
        /// <param name="subareaData">
        /// [in] @c RrxSurfaceSubareaData type object, holding data of subarea.
        /// </param>
        /// 
        /// <return>
        /// @c true, if the two surface subareas can be combined to one subarea else false.
        /// </return>
        public override bool groupWith(RrxSurfaceSubareaData subareaData)
        {
            RrxFloorSlabSurfaceSubareaData _subareaData = subareaData as RrxFloorSlabSurfaceSubareaData;

            if (_subareaData != null)
            {
                // Subareas merge only if sign, width and depth match to 1e-5 and area to 1e-3.
                // Diameter and range are not compared, so subareas differing only there still
                // merge.
                bool same = true;
                same = _subareaData.SignPositive == SignPositive;
                same = same && (Math.Abs(_subareaData.Width - Width) < 0.00001);
                same = same && (Math.Abs(_subareaData.Depth - Depth) < 0.00001);
                same = same && (Math.Abs(_subareaData.Area - Area) < 0.001);

                return same;
            }

            // Other subarea types never group with a floor slab subarea.
            return false;
        }

        /// <summary>
        /// Copies data from surfaceSubareaData instance and calculates results and sets the parameters of subarea data.
        /// It will recalculates and reset the display of surface subarea inside surfaceGroup.
        /// </summary>
        /// <param name="surfaceSubareaData">
        /// [in] @c RrxSurfaceSubareaData type object, surface subarea data object which is to be updated.
        /// </param>
        /// 
        /// <param name="surfaceMap">
        /// [in] @c RrxMap type object, containing map object.
        /// </param>
        /// 
        /// <returns>
        /// @c ResultStatus:kInvalid, if surfaceSubareaData is no floor slab subarea, else the result of the base update.
        /// </returns>
        public override ResultStatus update(RrxSurfaceSubareaData surfaceSubareaData, RrxMap surfaceMap)
        {
            // Only floor slab subareas are passed on to the base update.
            if (!(surfaceSubareaData is RrxFloorSlabSurfaceSubareaData))
            {
                return ResultStatus.kInvalidData;
            }

            return base.update(surfaceSubareaData, surfaceMap);
        }

        public override ResultStatus adjustQuantityParameters()
        {
            // Call base class handling
            base.adjustQuantityParameters();

            // Adjust quantity parameters if required, especially determine area
            RrxSurfaceBaseData.adjustQuantityParameters(ref mdWidth, Units.kLength);
            // Each dimension is adjusted on its own in decimeters after the base has adjusted its
            // quantities.
            RrxSurfaceBaseData.adjustQuantityParameters(ref mdDepth, Units.kLength);
            RrxSurfaceBaseData.adjustQuantityParameters(ref mdDiameter, Units.kLength);

            return ResultStatus.kOk;
        }

        /// <summary> 
        /// Current Range
        /// </summary> 
        public SurfaceRange Range
        {
            set
            {
                mRange = value;
            }
            get
            {
                return mRange;
            }
        }

        /// <summary> 
        /// Gets and sets the width of floorslab.
        /// </summary> 
        public double Width
        {
            set
            {
                mdWidth = value;
            }
            get
            {
                return mdWidth;
            }
        }

        /// <summary> 
        /// Gets and sets the depth of floorslab.
        /// </summary> 
        public double Depth
        {
            set
            {
                mdDepth = value;
            }
            get
            {
                return mdDepth;
            }
        }

        /// <summary> 
        /// Gets and sets the diameter of slapped floor.
        /// </summary> 
        public double Diameter
        {
            set
            {
                mdDiameter = value;
            }
            get
            {
                return mdDiameter;
            }
        }

        /// <summary> 
        /// Default Data to create new object
        /// </summary> 
        /// 
        public static RrxFloorSlabSurfaceSubareaData mDefaultData = new RrxFloorSlabSurfaceSubareaData();

        /// <summary>
        /// The order sets the property indices; inserting or moving entries shifts every later
        /// index used in createProperties.
        /// </summary>
        public enum EIndex
        {
            // information from RrxSurfaceSubareaData
            kIndexNumber,
            kIndexDescription,
            kIndexMaterials,
            kIndexAttached,
            kIndexSign,
            // information from RrxTwoSidesSurfaceSubareaData
            kIndexLength,
            // other information for this class
            kIndexDepth,
            kIndexDiameter,
            // output information
            kIndexArea,
            kIndexCalculationVOB,
            kIndexQuantityIds,
            // information from RrxStandardData
            kIndexIgnore,
            kIndexType
        };

        /// <summary>
        /// The schedule manager is fetched first but only used once both null checks pass.
        /// </summary>
        protected override ResultStatus exportToSchedule(Element exportToScheduleElement)
        {
            RrxScheduleParametersManager schedule = RrxScheduleParametersManager.instance();
            if (exportToScheduleElement == null)
            {
                return ResultStatus.kInvalidData;
            }

            if (schedule == null)
            {
                return ResultStatus.kInvalidData;
            }

            // Depth is written to the Length parameter, and width to Width.
            schedule.setParameter(exportToScheduleElement, Jalranix.RrxEnums.Parameters.kRbiScheduleHeightDepth, mdDepth);
            schedule.setParameter(exportToScheduleElement, Jalranix.RrxEnums.Parameters.kRbiScheduleLengthWidth, mdWidth);
            schedule.setParameter(exportToScheduleElement, Jalranix.RrxEnums.Parameters.kRbiScheduleDiameter, mdDiameter);

            return ResultStatus.kOk;
        }
    }
}
