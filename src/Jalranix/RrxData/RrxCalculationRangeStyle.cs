/*
 * Holds the settings of one calculation range style. Two bit-flag containers choose which room
 * surface types and which furniture types are calculated, and further fields hold the detail
 * level, computation height, top ceiling factor, height/width, material, link and structural
 * override choices. copyFrom clones another style, and setParameters and getParameters write and
 * read the fields to a parameter buffer in one fixed order. createProperties builds an
 * eleven-property dialog group that setDataToDialog fills and getDataFromDialog reads back,
 * matching properties by their localized names. The group must exist before the dialog methods
 * run, since both look it up by the range group title and return kNullReference without it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxUi;
using Jalranix.RrxData.RrxProperties;

namespace Jalranix.RrxData {
	[Guid("4BEDF9D7-A771-4324-85E2-3BCB70B04D87")]
	public partial class RrxCalculationRangeStyle : RrxDictionaryItemData, RrxIDataProperties
    {
		/// <summary>
		/// Creates the member containers.
		/// </summary>
		public RrxCalculationRangeStyle()
		{
			// Each flag container is sized by the size member of its enum, so each surface or
			// furniture type gets its own bit addressed by its enum value.
			mCalculate = new RrxBitFlag((uint)RoomSurfaceType.kSize);
			mCalculateFurnitureTypes = new RrxBitFlag((uint)FurnitureType.kSize);
		}

		/// <summary>
		/// Shared static instance built once when the type is first used; it holds only what the
		/// constructor sets, with every other field at its language default.
		/// </summary>
		public static RrxCalculationRangeStyle mDefaultData = new RrxCalculationRangeStyle();

		//===============================================================
		private readonly RrxBitFlag mCalculate;				// ... RrxRoomSurfaceType
        private ViewDetailLevel mDetailLevel;
		private ComputationHeight mComputationHeight;
		/// <summary>
		/// Worked example of the formula: computation height 1.0, ceiling 3.0 and factor 0.5 give a
		/// top of 2.0; the dialog keeps the factor within 0 to 1 by editing it as a 0 to 100
		/// percent.
		/// </summary>
		private double mdTopCeilingFactor;					// Scale factor: Top = ComputationHeight + mdTopCeilingFactor * (Ceiling - ComputationHeight)
		private ConsideredHeightWidth mConsideredHeightWidth;
		private ConsiderMaterials mConsiderMaterials;	    // Apply material definitions for the CalculationRange
	    private readonly RrxBitFlag mCalculateFurnitureTypes;	// ... RrxFurnitureType
	    private bool mIncludeLink;
        private StructuralElementsOverrideMaterialsType mStructuralElementsOverrideMaterialsType;
        //===============================================================

	    //===============================================================
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) {
			// Members are released only on an explicit dispose; each step sits in a finally block,
			// so the base and both flag containers are disposed even if an earlier step throws.
			if (disposing) {
				try  {
				}
				finally {
					try {
						base.Dispose(disposing);
					} finally {
						try {
							mCalculateFurnitureTypes.Dispose();	// RrxDisposable
						} 
						finally {
							try {
								mCalculate.Dispose();		// RrxDisposable
							}
							finally {
							}
						}
					}
				}
			}
			else
				base.Dispose(disposing);
		}
		//===============================================================

		//===============================================================
		public override void copyFrom(object obj, int context) {
			// A source of another type is ignored and leaves this object unchanged; the flag
			// containers are readonly, so their content is copied into them with op_Assign instead
			// of replacing them.
			RrxCalculationRangeStyle data = obj as RrxCalculationRangeStyle;
			if (data != null) {
				msName = data.msName;
				mCalculate.op_Assign(data.mCalculate);
                mDetailLevel = data.mDetailLevel;
                mComputationHeight = data.mComputationHeight;
				mdTopCeilingFactor = data.mdTopCeilingFactor;
				mConsideredHeightWidth = data.mConsideredHeightWidth;
				mConsiderMaterials = data.mConsiderMaterials;
				mCalculateFurnitureTypes.op_Assign(data.mCalculateFurnitureTypes);
				mIncludeLink = data.mIncludeLink;
				mStructuralElementsOverrideMaterialsType = data.mStructuralElementsOverrideMaterialsType;
			}
		}

		//===============================================================
		/// <summary>
		/// RrxIPersistency: the ranges as the calculation style stores them in its dictionary.
		/// </summary>
		public override ResultStatus getParameters(RrxPersistencyContext context) {
			if (context == null || context.BufferData == null)
				return ResultStatus.kInvalidInput;
			RrxParameters.RrxParameterBufferData buffer = context.BufferData;
			// Enums and flag sets are read through int locals; the reads must follow exactly the
			// order in which setParameters writes, one value each.
			int nCalculate = 0, nDetailLevel = 0, nComputationHeight = 0, nHeightWidth = 0, nMaterials = 0, nFurniture = 0, nStructural = 0;
			buffer.getParameter(ref msName);
			buffer.getParameter(ref nCalculate);
			buffer.getParameter(ref nDetailLevel);
			buffer.getParameter(ref nComputationHeight);
			buffer.getParameter(ref mdTopCeilingFactor);
			buffer.getParameter(ref nHeightWidth);
			buffer.getParameter(ref nMaterials);
			buffer.getParameter(ref nFurniture);
			buffer.getParameter(ref mIncludeLink);
			// Only the status of this final read is kept and returned to the caller.
			ResultStatus status = buffer.getParameter(ref nStructural);
			// Values are applied after all reads, and the casts take whatever integer was stored.
			mCalculate.op_Assign(nCalculate);
			mDetailLevel = (ViewDetailLevel)nDetailLevel;
			mComputationHeight = (ComputationHeight)nComputationHeight;
			mConsideredHeightWidth = (ConsideredHeightWidth)nHeightWidth;
			mConsiderMaterials = (ConsiderMaterials)nMaterials;
			mCalculateFurnitureTypes.op_Assign(nFurniture);
			mStructuralElementsOverrideMaterialsType = (StructuralElementsOverrideMaterialsType)nStructural;
			return status;
		}

		public override ResultStatus setParameters(RrxPersistencyContext context) {
			if (context == null || context.BufferData == null)
				return ResultStatus.kInvalidInput;
			RrxParameters.RrxParameterBufferData buffer = context.BufferData;
			// A null name is written as an empty string, so a round trip turns a null name into an
			// empty one.
			buffer.addParameter(msName ?? "");
			buffer.addParameter(mCalculate.toInt());
			buffer.addParameter((int)mDetailLevel);
			buffer.addParameter((int)mComputationHeight);
			buffer.addParameter(mdTopCeilingFactor);
			buffer.addParameter((int)mConsideredHeightWidth);
			buffer.addParameter((int)mConsiderMaterials);
			buffer.addParameter(mCalculateFurnitureTypes.toInt());
			buffer.addParameter(mIncludeLink);
			// The structural type is written last, and its write status is the one returned.
			return buffer.addParameter((int)mStructuralElementsOverrideMaterialsType);
		}

		//===============================================================
		public override object createNew() {
			// Returns a new style built by the constructor; nothing is copied from this one.
			return new RrxCalculationRangeStyle();
		}
		//===============================================================

		//===============================================================
		public override void toString(ref string str) {
		    // A null string stays null; otherwise the name and a separator are appended, so
		    // repeated calls build a comma-separated list that ends with a separator.
		    if (str == null)
		        return;

            str = str + msName;
			str =  str + ", ";
		}
		//===============================================================

		//===============================================================
		public override string dictionaryName() {
			// Key of the dictionary in which these style items are kept.
			return "DACH_DICTIONARY_RBI_RANGE_STYLE";
		}
		//===============================================================

	    public virtual ResultStatus createProperties(RrxPropertyArrayArray properties) {
	        if (properties == null)
				return ResultStatus.kInvalidData;

			RrxPropertyArray pa = null; 

	        // The group is titled with the localized range group string and gets the current group
	        // count as its position; the dialog methods find it again by this title.
	        properties.createPropertyArray(ref pa, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupRange), properties.size());
            if (pa != null) {
				// Indices 0 to 4 are the five calculate switches, in the order setDataToDialog
				// loops over them; the fifth is a checkbox with a "..." button.
				RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateWall), pa, 0, false);		// RrxRoomSurfaceType
				RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateFloor), pa, 1, false);
				RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateCeiling), pa, 2 , false);
				RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateRoomCircumference), pa, 3, false);
				RrxPropertyCheckBoxButton.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateFurnitureObjects), pa, 4, "...", false);
                
				// Each choice list is filled by RrxUiConvertRmq; the dialog methods set and read
				// the chosen entry as text through the matching ToString and stringTo converters.
				using (RrxArray arr = new RrxArray()) {
					RrxUiConvertRmq.detailLevels(arr);
					RrxPropertyStringList.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropDetailLevel), pa, 5, arr, false);
				}

				using (RrxArray arr = new RrxArray()) {
				    RrxUiConvertRmq.computationHeights(arr);
					RrxPropertyStringList.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropComputationHeight), pa, 6, arr, false);
                }

                // The factor is edited as a whole percent; the validation accepts 0 to 100 with
                // both ends included and reports errors through the shared error provider.
                RrxPropertyBase property = RrxPropertyInteger.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropTopCeilingFactor), pa, 7, false);
			    RrxDataValidationIntRange validation = new RrxDataValidationIntRange(0, 100, ValidationRangeType.kLeftClosedRightClosed, true, RrxEnums.Units.kPercent);
                validation.ErrorProvider = RrxErrorProvider.instance();
                property.ValidationArray.add(validation, property);

				// RrxConsideredHeightWidth 
				using (RrxArray arr = new RrxArray()) {
					RrxUiConvertRmq.consideredHeightWidths(arr);
					RrxPropertyStringList.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropConsideredHeightWidth), pa, 8, arr, false);
                }

				// RrxConsiderMaterials
				using (RrxArray arr = new RrxArray()) { 
					RrxUiConvertRmq.considerMaterials(arr);
					RrxPropertyStringList.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropConsiderMaterials), pa, 9, arr, false);
                }

				using (RrxArray propertyValues = new RrxArray()) {
					// The structural override list takes its entries and its property name from
					// the enum handler, so the dialog methods use the same handler's description
					// to find it.
					RrxStructuralElementsOverrideMaterialsTypeEnumHandleData data = new RrxStructuralElementsOverrideMaterialsTypeEnumHandleData();
					data.getAllEnumItemStrings(propertyValues);
					RrxPropertyStringList.createProperty(data.enumDescription(), pa, 10, propertyValues, false);
				}
			}

			return ResultStatus.kOk;
		}

		public virtual ResultStatus setDataToDialog(RrxPropertyArrayArray properties, bool bAdd) {
		    // Starts both counters at zero for callers that do not need the advanced indices.
		    int groupIndex = 0;
            int propertyIndex = 0;
		    return setDataToDialog(properties, bAdd, ref groupIndex, ref propertyIndex);
		}

		/// <summary>
		/// Fills the range group that createProperties builds, in the order createProperties lists
		/// the properties. The one group and its eleven properties advance the indices.
		/// </summary>
		public virtual ResultStatus setDataToDialog(RrxPropertyArrayArray properties, bool bAdd, ref int groupIndex, ref int propertyIndex) {
			if (properties == null)
				return ResultStatus.kInvalidData;

			RrxPropertyArray pa = null;
			properties.getPropertyArray(ref pa, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupRange));
			if (pa == null)
				return ResultStatus.kNullReference;

			using (RrxPropertyParameters parameters = new RrxPropertyParameters()) {
				// Array order must match the RoomSurfaceType values, because the loop index is
				// cast to the type: checkbox i gets the flag of surface type i.
				RrxUiStringResources.EStrings[] calculate = {
					RrxUiStringResources.EStrings.kRangeType_PropCalculateWall, RrxUiStringResources.EStrings.kRangeType_PropCalculateFloor,
					RrxUiStringResources.EStrings.kRangeType_PropCalculateCeiling, RrxUiStringResources.EStrings.kRangeType_PropCalculateRoomCircumference,
					RrxUiStringResources.EStrings.kRangeType_PropCalculateFurnitureObjects };
				for (int i = 0; i < calculate.Length; i++) {
					// One parameters object is reused for every property; each set call loads the
					// next value before setPropertyValue applies it by property name.
					parameters.setValue(get_Calculate((RoomSurfaceType) i), bAdd, false, false, null);
					RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(calculate[i]), pa, parameters);
				}
				parameters.setStringValue(RrxUiConvertRmq.detailLevelToString(mDetailLevel), bAdd, false, false);
				RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropDetailLevel), pa, parameters);
				parameters.setStringValue(RrxUiConvertRmq.computationHeightToString(mComputationHeight), bAdd, false, false);
				RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropComputationHeight), pa, parameters);
				// The factor is shown as an integer percent (0.5 shows as 50).
				parameters.setIntValue((int) Math.Round(mdTopCeilingFactor * 100.0), bAdd, false, false, null);
				RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropTopCeilingFactor), pa, parameters);
				parameters.setStringValue(RrxUiConvertRmq.consideredHeightWidthToString(mConsideredHeightWidth), bAdd, false, false);
				RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropConsideredHeightWidth), pa, parameters);
				parameters.setStringValue(RrxUiConvertRmq.considerMaterialsToString(mConsiderMaterials), bAdd, false, false);
				RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropConsiderMaterials), pa, parameters);
				RrxStructuralElementsOverrideMaterialsTypeEnumHandleData data = new RrxStructuralElementsOverrideMaterialsTypeEnumHandleData();
				parameters.setStringValue(data.convertEnumItemToString((int) mStructuralElementsOverrideMaterialsType), bAdd, false, false);
				RrxPropertyBase.setPropertyValue(data.enumDescription(), pa, parameters);
			}
			groupIndex += 1;
			propertyIndex += 11;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Reads back what setDataToDialog wrote; a value is taken only where its read succeeds.
		/// </summary>
		public virtual unsafe ResultStatus getDataFromDialog(RrxPropertyArrayArray properties) {
			if (properties == null)
				return ResultStatus.kInvalidData;

			RrxPropertyArray pa = null;
			properties.getPropertyArray(ref pa, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupRange));
			if (pa == null)
				return ResultStatus.kNullReference;

			bool bValue = false;
			// Only the four plain checkboxes are read in the loop; the furniture entry is a
			// checkbox-button whose getter takes a pointer to the bool, which is why the method is
			// unsafe.
			RrxUiStringResources.EStrings[] calculate = {
				RrxUiStringResources.EStrings.kRangeType_PropCalculateWall, RrxUiStringResources.EStrings.kRangeType_PropCalculateFloor,
				RrxUiStringResources.EStrings.kRangeType_PropCalculateCeiling, RrxUiStringResources.EStrings.kRangeType_PropCalculateRoomCircumference };
			for (int i = 0; i < calculate.Length; i++) {
				if (RrxPropertyCheckBox.getPropertyValue(ref bValue, RrxUiStringResources.getString(calculate[i]), pa) == ResultStatus.kOk)
					set_Calculate((RoomSurfaceType) i, bValue);
			}
			if (RrxPropertyCheckBoxButton.getPropertyValue(&bValue, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateFurnitureObjects), pa) == ResultStatus.kOk)
				set_Calculate(RoomSurfaceType.kFurnitureObjects, bValue);

			// sValue is reused, and each field is assigned only when its read returns kOk, so a
			// failed read keeps the current value.
			string sValue = null;
			if (RrxPropertyStringList.getPropertyValue(ref sValue, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropDetailLevel), pa) == ResultStatus.kOk)
				mDetailLevel = RrxUiConvertRmq.stringToDetailLevel(sValue);
			if (RrxPropertyStringList.getPropertyValue(ref sValue, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropComputationHeight), pa) == ResultStatus.kOk)
				mComputationHeight = RrxUiConvertRmq.stringToComputationHeight(sValue);
			RrxPropertyBase factor = pa.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropTopCeilingFactor)) as RrxPropertyBase;
			// The factor is taken only when its property is marked modified, and the whole percent
			// is divided back into a fraction (75 becomes 0.75); an unmodified field keeps the
			// stored factor unrounded, e.g. 0.333 stays 0.333 although it was shown as 33.
			if (factor != null && factor.Value != null && factor.Value[PropertyStatus.kModified])
				mdTopCeilingFactor = Convert.ToInt32(factor.Value.ValueCurrent) / 100.0;
			if (RrxPropertyStringList.getPropertyValue(ref sValue, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropConsideredHeightWidth), pa) == ResultStatus.kOk)
				mConsideredHeightWidth = RrxUiConvertRmq.stringToConsideredHeightWidth(sValue);
			if (RrxPropertyStringList.getPropertyValue(ref sValue, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropConsiderMaterials), pa) == ResultStatus.kOk)
				mConsiderMaterials = RrxUiConvertRmq.stringToConsiderMaterials(sValue);
			// A new handler instance gives the same description string that createProperties used
			// as the property name.
			RrxStructuralElementsOverrideMaterialsTypeEnumHandleData data = new RrxStructuralElementsOverrideMaterialsTypeEnumHandleData();
			if (RrxPropertyStringList.getPropertyValue(ref sValue, data.enumDescription(), pa) == ResultStatus.kOk)
				mStructuralElementsOverrideMaterialsType = (StructuralElementsOverrideMaterialsType) data.convertStringToEnumItem(sValue);
			return ResultStatus.kOk;
		}

		public virtual ResultStatus onPropertyModified(RrxPropertyBase propertyModified) {
			if (propertyModified == null)
				return ResultStatus.kInvalidData;

		    // Changes need no follow-up here; any non-null property is accepted.
		    return ResultStatus.kOk;
		}

		public virtual ResultStatus highlight(object obj) {
			return ResultStatus.kNotImplementedYet;
		}

		// Utilities
		public void listAllParameters(RrxStreamWriterText stream) {
			if (stream != null) {
				stream.writeBlockStart("RrxCalculationRangeStyle");
				stream.writeLine("Name: ", msName);
				stream.writeLine("DetailLevels: ", RrxUiConvertRmq.detailLevelToString(mDetailLevel));
			    stream.writeLine("ComputationHeight: ", RrxUiConvertRmq.computationHeightToString(mComputationHeight));
				stream.writeLength("TopCeilingFactor: ", mdTopCeilingFactor);
				stream.writeLine("ConsideredHeightWidth: ", RrxUiConvertRmq.consideredHeightWidthToString(mConsideredHeightWidth));
				stream.writeLine("ConsiderMaterials: ", RrxUiConvertRmq.considerMaterialsToString(mConsiderMaterials));
			
				// The counts 5 and 13 match the surface and furniture cases that get_Calculate and
				// the indexer accept; each line prints index, type name and flag.
				for (uint i = 0; i < 5; i++) {
					bool bCalculate = mCalculate.isSetFlag(i);
					stream.writeLine(String.Format("{0}, {1}: {2}", i, RrxUiConvertRmq.roomSurfaceTypeToString((RoomSurfaceType) i), bCalculate));
				}

				stream.writeLine("Furniture Types:");
				for (uint i = 0, num = 13; i < num; i++) {
					bool bCalculate = mCalculateFurnitureTypes.isSetFlag(i);
					stream.writeLine(String.Format("{0}, {1}: {2}", i, RrxUiConvertRmq.furnitureTypeToString((FurnitureType) i), bCalculate));
				}

				stream.writeBlockEnd("RrxCalculationRangeStyle");
			}
		}

		/// <summary>
		/// Same packed integer that setParameters stores for the furniture flags.
		/// </summary>
		public int getCalculateFurnitureTypesIntValue() {
			return mCalculateFurnitureTypes.toInt();
		}

		public bool get_Calculate(RoomSurfaceType type) {
			// Only the five listed surface types have a flag; any other value reads as false.
			switch (type) {
			case RoomSurfaceType.kWall:
			case RoomSurfaceType.kFloor:
			case RoomSurfaceType.kRoomCircumference:
			case RoomSurfaceType.kFurnitureObjects:
			case RoomSurfaceType.kCeiling: {
				return mCalculate.isModified((uint) type);
			}
			default:
				return false;
			}
		}

		public void set_Calculate(RoomSurfaceType type, bool value) {
			// Types outside the five listed are ignored without an error.
			switch (type) {
			case RoomSurfaceType.kWall:
			case RoomSurfaceType.kFloor:
			case RoomSurfaceType.kRoomCircumference:
			case RoomSurfaceType.kFurnitureObjects:
			case RoomSurfaceType.kCeiling: {
				mCalculate.setModified((uint) type, value);
				break;
			}
			}
		}

		/// <summary>
		/// IndexerName changes the indexer's metadata name from Item to CalculateFurnitureTypes; it
		/// reads and writes one furniture flag by enum value.
		/// </summary>
		[IndexerName("CalculateFurnitureTypes")]
		public bool this[FurnitureType type] {
			get {
				// The thirteen listed furniture types are the flags listAllParameters prints;
				// other values read as false, and writes to them are dropped.
				switch (type) {
				case FurnitureType.kFurniture:
				case FurnitureType.kLightningFixtures:
				case FurnitureType.kCasework:
				case FurnitureType.kSpecialityEquipment:
				case FurnitureType.kElectricalFixtures:
				case FurnitureType.kFurnitureSystems:
				case FurnitureType.kParking:
				case FurnitureType.kPlanting:
				case FurnitureType.kMechanicalEquipment:
				case FurnitureType.kPlumbingFixtures:
				case FurnitureType.kSite:
				case FurnitureType.kEntourage:
				case FurnitureType.kElectricalEquipment: {
					return mCalculateFurnitureTypes.isModified((uint) type);
				}
				default:
					return false;
				}
			}
			set {
				switch (type) {
				case FurnitureType.kFurniture:
				case FurnitureType.kLightningFixtures:
				case FurnitureType.kCasework:
				case FurnitureType.kSpecialityEquipment:
				case FurnitureType.kElectricalFixtures:
				case FurnitureType.kFurnitureSystems:
				case FurnitureType.kParking:
				case FurnitureType.kPlanting:
				case FurnitureType.kMechanicalEquipment:
				case FurnitureType.kPlumbingFixtures:
				case FurnitureType.kSite:
				case FurnitureType.kEntourage:
				case FurnitureType.kElectricalEquipment: {
					mCalculateFurnitureTypes.setModified((uint) type, value);
					break;
				}
				}
			}
		}

		public ViewDetailLevel DetailLevel {
            get { return mDetailLevel; }
			set { mDetailLevel = value; }
		}

		public ComputationHeight ComputationHeight {
			get { return mComputationHeight; }
			set { mComputationHeight = value; }
		}

		public double TopCeilingFactor {
			get { return mdTopCeilingFactor; }
			set { mdTopCeilingFactor = value; }
		}

		public ConsideredHeightWidth ConsideredHeightWidth {
			get { return mConsideredHeightWidth; }
			set { mConsideredHeightWidth = value; }
		}

		public ConsiderMaterials ConsiderMaterials {
			get { return mConsiderMaterials; }
			set { mConsiderMaterials = value; }
		}

        public bool IncludeLink {
            get { return mIncludeLink; }
            set { mIncludeLink = value; }
        }

        public StructuralElementsOverrideMaterialsType StructuralElementsOverrideMaterialsType {
            get { return mStructuralElementsOverrideMaterialsType; }
            set { mStructuralElementsOverrideMaterialsType = value; }
        }
    }
}
