/*
 * Holds one DIN 277-2016 room enclosure value, defaulting to regular case R, and moves it between
 * this object and property dialogs for the CFA and GFA parameter types. createProperties builds a
 * string-list property offering two localized enclosure choices inside the floor-area property
 * group. setDataToDialog converts Enclosure to its string and writes it into that property.
 * getDataFromDialog reads the string back and converts it into mEnclosure. Other parameter types
 * return kOk and change nothing. importParameter offers a second way to set the enclosure.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxDeu
{
	/// <summary>
	/// The fixed Guid attribute gives the class a stable type GUID, so changing it changes the
	/// identity reported through Type.GUID.
	/// </summary>
	[Guid("2FFD8A51-EEFE-41E6-ADB2-211C6E37EA95")]
	public class DrxDeuFloorAreaCFADataDIN277_2016 : DrxCustomData
	{
		/// <summary>
		/// getDataFromDialog writes this field directly by ref, bypassing the Enclosure setter.
		/// </summary>
		private RoomEnclosure mEnclosure;

		public DrxDeuFloorAreaCFADataDIN277_2016()
		{
			Enclosure = RoomEnclosure.kRegularCaseR;
		}

		private void releaseResources()
		{
		}

		/// <summary>
		/// Both CompareTo overloads return -10 whatever the argument or context, so a comparison
		/// never reports equality.
		/// </summary>
		public override int CompareTo(object obj, int context)
		{
			return -10;
		}

		public override int CompareTo(object obj)
		{   // IComparable
			return -10;
		}

		/// <summary>
		/// Returns null for every context.
		/// </summary>
		public override object getDataId(int context)
		{
			return null;
		}

		public override object createNew()
		{
			return new DrxDeuFloorAreaCFADataDIN277_2016();
		}

		public override void copyFrom(object obj, int context)
		{
		}

		public override ResultStatus createProperties(DrxPropertiesContext context)
		{
			DrxArray lList = null;
			// A null context fails at once. Null Properties also fails, but only after the
			// DrxArray is created; the using block disposes it on that return and on every other
			// one.
			if (context == null)
			{
				return ResultStatus.kFail;
			}
			DrxPropertyArrayArray lProperties = context.Properties;
			int lSize = (lProperties != null) ? lProperties.size() : 0;
			DrxPropertyArray lDrxPropertyArray = null;
			ParametersType lParametersType = (ParametersType)context.Type;
			bool lAdd = context.Add;
			using (DrxArray list = new DrxArray())
			{
				lList = list;
				if (lProperties == null)
				{
					return ResultStatus.kFail;
				}
				// Only the CFA and GFA types build a property. Any other type skips the switch and
				// returns kOk with nothing added.
				switch (lParametersType)
				{
					case ParametersType.kDlgCFA:
					case ParametersType.kDlgGFA:
						{
							lProperties.createPropertyArray(ref lDrxPropertyArray, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kPropertyGroup), lSize);
							// If no property array comes back, the method still returns kOk, just
							// without the enclosure property.
							if (lDrxPropertyArray == null)
							{
								return ResultStatus.kOk;
							}
							DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
							// A missing resource manager is treated as a failure, unlike a missing
							// property array.
							if (resourceManager == null)
							{
								return ResultStatus.kFail;
							}
							// The choices are added regular case R first and special case S
							// second, and the list keeps that order.
							list.add((IComparable)resourceManager.getString("ParamRoomAssignmentsEnclosureRegularCaseRDIN277-2016"));
							list.add((IComparable)resourceManager.getString("ParamRoomAssignmentsEnclosureSpecialCaseSDIN277-2016"));
							DrxPropertyStringList.createProperty(DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kEnclosure), lDrxPropertyArray, 7, list, true);
							break;
						}
				}
			}
			return ResultStatus.kOk;
		}

		public override ResultStatus setDataToDialog(DrxPropertiesContext context)
		{
			if (context == null)
			{
				return ResultStatus.kFail;
			}
			using (DrxPropertyParameters drxPropertyParameters = new DrxPropertyParameters())
			{
				DrxPropertyArrayArray properties = context.Properties;
				bool add = context.Add;
				if (properties == null)
				{
					return ResultStatus.kFail;
				}
				using (DrxFloorAreaCFAData lCFAData = new DrxFloorAreaCFAData())
				{
					ParametersType type = (ParametersType)context.Type;
					// The CFA and GFA branches do the same work: find the property group and write
					// the enclosure string. A missing group returns kOk silently.
					if (type != ParametersType.kDlgCFA)
					{
						if (type != ParametersType.kDlgGFA)
						{
							return ResultStatus.kOk;
						}
						DrxPropertyArray lPropertyArray = null;
						properties.getPropertyArray(ref lPropertyArray, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kPropertyGroup));
						if (lPropertyArray == null)
						{
							return ResultStatus.kOk;
						}
						string myStr = null;
						DrxDeuRoomCategoryDataDIN277_2016.convertRoomEnclosureToString(Enclosure, ref myStr);
						// The read-only flag comes from the kEnclosure setting of a temporary
						// DrxFloorAreaCFAData, and the add flag comes from the context.
						drxPropertyParameters.setStringValue(myStr, add, lCFAData.getPropertyReadOnly(DrxFloorAreaCFAData.EProperty.kEnclosure), false);
						DrxPropertyBase.setPropertyValue(DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kEnclosure), lPropertyArray, drxPropertyParameters);
					}
					else
					{
						DrxPropertyArray lPropertyArray2 = null;
						properties.getPropertyArray(ref lPropertyArray2, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kPropertyGroup));
						if (lPropertyArray2 == null)
						{
							return ResultStatus.kOk;
						}
						string myStr2 = null;
						DrxDeuRoomCategoryDataDIN277_2016.convertRoomEnclosureToString(Enclosure, ref myStr2);
						drxPropertyParameters.setStringValue(myStr2, add, lCFAData.getPropertyReadOnly(DrxFloorAreaCFAData.EProperty.kEnclosure), false);
						DrxPropertyBase.setPropertyValue(DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kEnclosure), lPropertyArray2, drxPropertyParameters);
					}
				}
			}
			return ResultStatus.kOk;
		}

		public override ResultStatus getDataFromDialog(DrxPropertiesContext context)
		{
			if (context == null)
			{
				return ResultStatus.kFail;
			}
			using (DrxPropertyParameters drxPropertyParameters = new DrxPropertyParameters())
			{
				DrxPropertyArrayArray properties = context.Properties;
				bool add = context.Add;
				if (properties == null)
				{
					return ResultStatus.kFail;
				}
				using (DrxFloorAreaCFAData lCFAData = new DrxFloorAreaCFAData())
				{
					ParametersType type = (ParametersType)context.Type;
					if (type == ParametersType.kDlgCFA)
					{
						DrxPropertyArray result = null;
						properties.getPropertyArray(ref result, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kPropertyGroup));
						string myStr = null;
						// mEnclosure changes only when the group exists and the string read
						// returns kOk. Otherwise the previous enclosure is kept.
						if (result != null && DrxPropertyStringList.getPropertyValue(ref myStr, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kEnclosure), result) == ResultStatus.kOk)
						{
							DrxDeuRoomCategoryDataDIN277_2016.convertStringToRoomEnclosure(myStr, ref mEnclosure);
						}
					}
					else
					{
						if (type != ParametersType.kDlgGFA)
						{
							return ResultStatus.kOk;
						}
						DrxPropertyArray propertyGroup = null;
						properties.getPropertyArray(ref propertyGroup, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kPropertyGroup));
						string myStr2 = null;
						if (propertyGroup != null && DrxPropertyStringList.getPropertyValue(ref myStr2, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kEnclosure), propertyGroup) == ResultStatus.kOk)
						{
							DrxDeuRoomCategoryDataDIN277_2016.convertStringToRoomEnclosure(myStr2, ref mEnclosure);
						}
					}
				}
			}
			return ResultStatus.kOk;
		}

		public override ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
		{
			// The property, its parent, the parent's parent and that object's DataGridView must
			// all be non-null, or the method returns kFail. After that it calls
			// getPropertyGroupName, ignores the result and returns kOk.
			if (propertyModified == null)
			{
				return ResultStatus.kFail;
			}
			if (propertyModified.Parent == null)
			{
				return ResultStatus.kFail;
			}
			if (propertyModified.Parent.Parent == null)
			{
				return ResultStatus.kFail;
			}
			if (propertyModified.Parent.Parent.DataGridView == null)
			{
				return ResultStatus.kFail;
			}
			getPropertyGroupName();
			return ResultStatus.kOk;
		}

		public ResultStatus importParameter(int parameterType, object parameterValue)
		{
			// Only parameter type 8 is handled; other types are ignored but still return kOk. The
			// unboxing cast throws if parameterValue is null or is not a boxed RoomEnclosure or
			// its underlying integer type.
			if (parameterType == 8)
			{
				Enclosure = (RoomEnclosure)parameterValue;
			}
			return ResultStatus.kOk;
		}

		protected string getPropertyGroupName()
		{
			return null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// releaseResources runs inside try so that base.Dispose(true) still runs if it
				// throws. The finalizer path goes straight to base.Dispose(false).
				try
				{
					releaseResources();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				base.Dispose(disposing: false);
			}
		}

		public RoomEnclosure Enclosure
		{
			get { return mEnclosure; }
			set { mEnclosure = value; }
		}

		/// <summary>
		/// A public static instance created at type initialization with the default enclosure,
		/// regular case R. Because it is shared, a change through it is seen by every user of the
		/// field.
		/// </summary>
		public static DrxDeuFloorAreaCFADataDIN277_2016 mDefaultData = new DrxDeuFloorAreaCFADataDIN277_2016();
	}
}
