/*
 * Holds one material style: a name and four material sets (wall, floor, slab and circumference),
 * each with a source and a list of materials. getParameters and setParameters move the sets
 * between the style's family type and memory through numbered parameters. createProperties builds
 * four property groups, setDataToDialog fills them and getDataFromDialog reads edits back, each
 * group matched by its localized name. The indexer maps each MaterialType to its set, and the
 * parameter loops reach the sets through it. Dispose releases the four sets after the base.
 */
using System;

using Jalranix.RrxUtils;
using Jalranix.RrxUi;
using Jalranix.RrxDataManagers;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;

using Autodesk.Revit.DB;

namespace Jalranix.RrxData
{
	/// <summary>
	/// A dictionary item: copyFrom, createNew, toString and dictionaryName serve the dictionary
	/// that stores styles, and the RrxIDataProperties members serve the property dialog. The four
	/// sets are made in the constructor and, being readonly, stay the same objects for the object's
	/// life, so copyFrom fills them in place rather than replacing them.
	/// </summary>
	[System.Runtime.InteropServices.GuidAttribute("99BC3E8B-FEFB-4afe-9E11-96B2D08D5D12")]
	public class RrxMaterialStyleData : RrxDictionaryItemData, RrxProperties.RrxIDataProperties
	{
		/// <summary>
		/// Creates the member containers.
		/// </summary>
		public RrxMaterialStyleData()
		{
			// Sets start with the defaults of RrxMaterialsData until getParameters, copyFrom or
			// getDataFromDialog fills them.
			mWallMaterials = new RrxMaterialsData();
			mFloorMaterials = new RrxMaterialsData();
			mSlabMaterials = new RrxMaterialsData();
			mCircumferenceMaterials = new RrxMaterialsData();
		}

		/// <summary>
		/// One shared instance made when the type is first used; every user of this static field
		/// works on the same object.
		/// </summary>
		public static RrxMaterialStyleData mDefaultData = new RrxMaterialStyleData();

		/// <summary>
		/// One set per MaterialType that the indexer handles; the slab set is the one the dialog
		/// shows under the ceiling group.
		/// </summary>
		readonly RrxMaterialsData mWallMaterials;
		readonly RrxMaterialsData mFloorMaterials;
		readonly RrxMaterialsData mSlabMaterials;
		readonly RrxMaterialsData mCircumferenceMaterials;

		/// <summary>
		/// Copies the name and the four sets in place; context is not used, and an object that is
		/// not a RrxMaterialStyleData leaves this style unchanged. The family type stored by
		/// getParameters is not copied.
		/// </summary>
		public override void copyFrom(object obj, int context)
		{
			RrxMaterialStyleData rhs = obj as RrxMaterialStyleData;
			if (rhs != null)
			{
				msName = rhs.msName;
				mWallMaterials.copyFrom(rhs.mWallMaterials);
				mFloorMaterials.copyFrom(rhs.mFloorMaterials);
				mSlabMaterials.copyFrom(rhs.mSlabMaterials);
				mCircumferenceMaterials.copyFrom(rhs.mCircumferenceMaterials);
			}
		}

		/// <summary>
		/// Returns a new empty style with its four sets already created.
		/// </summary>
		public override object createNew()
		{
			RrxMaterialStyleData data = new RrxMaterialStyleData();
			if (data == null)
			{
				return null;
			}
			return data;
		}

		/// <summary>
		/// Appends the name and a separator, so joining styles Tile and Stone gives "Tile, Stone,
		/// "; a null string stays null, so the caller must start from an empty string.
		/// </summary>
		public override void toString(ref string str)
		{
			if (str != null)
			{
				str += msName;
				str += ", ";
			}
		}

		#region Interface Methods
		/// <summary>
		/// RrxMaterialsManager fetches the style dictionary by this same name, so the two must
		/// match.
		/// </summary>
		public override string dictionaryName()
		{
			return "DACH_DICTIONARY_RBI_MATERIAL_STYLE";
		}

		/// <summary>
		/// Reads the style from its family type (the context's element): its name and, for each
		/// material kind, the source parameter (non-zero: by element) and the material parameters
		/// 1 to 10, under the names the material style family group checks.
		/// </summary>
		public override ResultStatus getParameters(RrxPersistencyContext context)
		{
			Element type = context == null ? null : context.Element;
			if (type == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// Records the family type on the base Element property before its values are read.
			Element = type;
			msName = type.Name;
			// Visits each kind from kWall up to but not including kSize and takes its set through
			// the indexer.
			for (MaterialType kind = MaterialType.kWall; kind < MaterialType.kSize; kind++)
			{
				RrxMaterialsData materials = this[kind];
				materials.Type = kind;
				Parameter parameter = null;
				RrxUtil.getParameterByName(type, RrxMaterialsData.getSourceParameterName(kind), ref parameter);
				// A missing source parameter or any non-zero value means by element; only 0 means
				// custom. Value 1 gives kByElement, 0 gives kCustom.
				materials.Source = (parameter == null || parameter.AsInteger() != 0) ? MaterialSource.kByElement : MaterialSource.kCustom;
				// The list is rebuilt from slots 1 to 10; slots that are absent or name no element
				// are skipped, so materials in slots 2 and 5 end up at positions 0 and 1.
				materials.Materials.clear();
				for (int i = 1; i <= 10; i++)
				{
					// Each slot's parameter name is the kind's material parameter name, a space
					// and the slot number, such as that name followed by " 3".
					RrxUtil.getParameterByName(type, RrxMaterialsData.getMaterialParameterName(kind) + " " + i, ref parameter);
					Element material = parameter == null ? null : RrxElementId.getElement(parameter.AsElementId());
					if (material != null)
					{
						materials.Materials.add(material);
					}
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Writes the sources and materials back to the family type, as getParameters reads them.
		/// </summary>
		public override ResultStatus setParameters(RrxPersistencyContext context)
		{
			Element type = context == null ? null : context.Element;
			if (type == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// Only parameters found on the type are written; absent ones are left alone and do not
			// make the call fail.
			for (MaterialType kind = MaterialType.kWall; kind < MaterialType.kSize; kind++)
			{
				RrxMaterialsData materials = this[kind];
				Parameter parameter = null;
				if (RrxUtil.getParameterByName(type, RrxMaterialsData.getSourceParameterName(kind), ref parameter) == ResultStatus.kOk)
				{
					// Custom writes 0 and by element writes 1, the values getParameters maps back.
					parameter.Set(materials.Source == MaterialSource.kCustom ? 0 : 1);
				}
				for (int i = 1; i <= 10; i++)
				{
					if (RrxUtil.getParameterByName(type, RrxMaterialsData.getMaterialParameterName(kind) + " " + i, ref parameter) == ResultStatus.kOk)
					{
						// Slot i takes material i-1, and slots past the list's end get
						// InvalidElementId so old values are cleared. With 3 materials, slots 1 to
						// 3 are set and 4 to 10 emptied; materials beyond the tenth are not
						// written.
						parameter.Set(i <= materials.Materials.Size ? materials.Materials.getElementIdAt(i - 1) : ElementId.InvalidElementId);
					}
				}
			}
			return ResultStatus.kOk;
		}
		#endregion
		#region RrxIData Members
		/// <summary>
		/// Builds four groups at indices 0 to 3, each holding a source list with the choices from
		/// RrxUiConvertRmq.materialSources and a multiple property with "_Custom_" and
		/// "_ByElement_" button entries. Tags number the properties in order: when everything is
		/// built, wall uses 0 to 3, floor 4 to 7, ceiling 8 to 11 and circumference 12 to 15. nTag
		/// carries the next tag from group to group, so a group or multiple property that is not
		/// created shifts the tags of the later ones.
		/// </summary>
		public virtual ResultStatus createProperties(RrxPropertyArrayArray properties)
		{
			int nTag = 0;

			if (properties == null)
			{
				return ResultStatus.kError;
			}
			RrxPropertyArray pArray = null;

			// matSources is disposed when the block ends, including on the early return below.
			using (RrxArray matSources = new RrxArray())
			{
				RrxUiConvertRmq.materialSources(matSources);

				//Create wall property group
				properties.createPropertyArray(ref pArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropGroupWall), 0);

				if (pArray != null)
				{
					//Create source of material
					RrxPropertyStringList.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropSource), pArray, 0, matSources, false);
					// Wall tags are written as fixed numbers; nTag is moved past them (to 2, then
					// 4) so the floor group continues from there.
					nTag = 2;
					//Create element id array
					RrxPropertyMultiple multiProperty = RrxPropertyMultiple.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropMaterials), pArray, 1);
					if (multiProperty != null)
					{
						RrxPropertyStringButton.createProperty("_Custom_", multiProperty.Properties, 2, "...", false);
						nTag = 4;
						RrxPropertyStringButton.createProperty("_ByElement_", multiProperty.Properties, 3, "...", false);
					}
				}


				//Create floor property group
				properties.createPropertyArray(ref pArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropGroupFloor), 1);

				if (pArray != null)
				{
					//Create source of material
					RrxPropertyStringList.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropSource), pArray, nTag++, matSources, false);
					int nTagAuto = nTag++;
					//Create element id array
					RrxPropertyMultiple multiProperty = RrxPropertyMultiple.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropMaterials), pArray, nTagAuto);
					if (multiProperty != null)
					{
						int nTagMenu = nTag++;
						RrxPropertyStringButton.createProperty("_Custom_", multiProperty.Properties, nTagMenu, "...", false);
						int nTagValue = nTag++;
						RrxPropertyStringButton.createProperty("_ByElement_", multiProperty.Properties, nTagValue, "...", false);
					}
				}

				//Create ceiling property group
				properties.createPropertyArray(ref pArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropGroupCeiling), 2);

				if (pArray != null)
				{
					//Create source of material
					int nTagSource = nTag++;
					RrxPropertyStringList.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropSource), pArray, nTagSource, matSources, false);
					//Create element id array
					int nMaterialsTag = nTag++;
					RrxPropertyMultiple multiProperty = RrxPropertyMultiple.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropMaterials), pArray, nMaterialsTag);

					if (multiProperty != null)
					{
						int nTagMenu = nTag++;
						RrxPropertyStringButton.createProperty("_Custom_", multiProperty.Properties, nTagMenu, "...", false);
						int nTagValue = nTag++;
						RrxPropertyStringButton.createProperty("_ByElement_", multiProperty.Properties, nTagValue, "...", false);
					}
				}

				//Create circumference property group
				properties.createPropertyArray(ref pArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropGroupRoomCircumference), 3);
				if (pArray != null)
				{
					//Create source of material
					int nTagSource = nTag++;
					RrxPropertyStringList.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropSource), pArray, nTagSource, matSources, false);
					//Create element id array
					int nMaterialsTag = nTag++;

					RrxPropertyMultiple multiProperty = RrxPropertyMultiple.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropMaterials), pArray, nMaterialsTag);
					// Without the multiple property the method ends here with kOk; this is the
					// last group, so no other group is skipped.
					if (multiProperty == null)
					{
						return ResultStatus.kOk;
					}
					int nTagMenu = nTag++;
					RrxPropertyStringButton.createProperty("_Custom_", multiProperty.Properties, nTagMenu, "...", false);
					// nTag is not advanced after this last tag, which is 15 when all groups exist.
					RrxPropertyStringButton.createProperty("_ByElement_", multiProperty.Properties, nTag, "...", false);
				}
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Reads the four groups back into the sets, each found by its localized name; a missing
		/// group leaves its set as it was. Each source string is converted by RrxUiConvertRmq, and
		/// the "_Custom_" entry holds the names that RrxMaterialsManager turns back into materials,
		/// replacing the set's list. The "_ByElement_" entry is not read.
		/// </summary>
		public virtual ResultStatus getDataFromDialog(RrxPropertyArrayArray properties)
		{
			RrxPropertyArray pArray = null;
			string sValue = null;
			sValue = string.Empty;

			pArray = null;

			if (properties == null)
			{
				return ResultStatus.kError;
			}
			// Called before any value is read, with this style as the target.
			properties.beginGettingData(this);

			properties.getPropertyArray(ref pArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropGroupWall));
			// sValue is reused for every read, but it is only used after a read returns kOk.
			if (pArray != null)
			{
				//Get source of material
				if (RrxPropertyStringList.getPropertyValue(ref sValue, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropSource), pArray) == ResultStatus.kOk)
				{
					mWallMaterials.Source = RrxUiConvertRmq.stringToMaterialSource(sValue);
				}
				//Get element id array
				RrxPropertyMultiple multiProperty = pArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropMaterials)) as RrxPropertyMultiple;
				if (multiProperty != null && RrxPropertyStringButton.getPropertyValue(ref sValue, "_Custom_", multiProperty.Properties) == ResultStatus.kOk)
				{
					RrxMaterialsManager.instance().convertMaterialNamesToElementArray(sValue, mWallMaterials.Materials);
				}
			}

			properties.getPropertyArray(ref pArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropGroupFloor));
			if (pArray != null)
			{
				//Get source of material
				if (RrxPropertyStringList.getPropertyValue(ref sValue, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropSource), pArray) == ResultStatus.kOk)
				{
					mFloorMaterials.Source = RrxUiConvertRmq.stringToMaterialSource(sValue);
				}
				//Get element id array
				RrxPropertyMultiple multiProperty = pArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropMaterials)) as RrxPropertyMultiple;
				if (multiProperty != null && RrxPropertyStringButton.getPropertyValue(ref sValue, "_Custom_", multiProperty.Properties) == ResultStatus.kOk)
				{
					RrxMaterialsManager.instance().convertMaterialNamesToElementArray(sValue, mFloorMaterials.Materials);
				}
			}

			properties.getPropertyArray(ref pArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropGroupCeiling));
			if (pArray != null)
			{
				//Get source of material
				if (RrxPropertyStringList.getPropertyValue(ref sValue, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropSource), pArray) == ResultStatus.kOk)
				{
					// The ceiling group fills the slab set.
					mSlabMaterials.Source = RrxUiConvertRmq.stringToMaterialSource(sValue);
				}
				//Get element id array
				RrxPropertyMultiple multiProperty = pArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropMaterials)) as RrxPropertyMultiple;
				if (multiProperty != null && RrxPropertyStringButton.getPropertyValue(ref sValue, "_Custom_", multiProperty.Properties) == ResultStatus.kOk)
				{
					RrxMaterialsManager.instance().convertMaterialNamesToElementArray(sValue, mSlabMaterials.Materials);
				}
			}

			properties.getPropertyArray(ref pArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropGroupRoomCircumference));
			if (pArray != null)
			{
				//Get source of material
				if (RrxPropertyStringList.getPropertyValue(ref sValue, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropSource), pArray) == ResultStatus.kOk)
				{
					mCircumferenceMaterials.Source = RrxUiConvertRmq.stringToMaterialSource(sValue);
				}
				//Get element id array
				RrxPropertyMultiple multiProperty = pArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropMaterials)) as RrxPropertyMultiple;
				if (multiProperty != null && RrxPropertyStringButton.getPropertyValue(ref sValue, "_Custom_", multiProperty.Properties) == ResultStatus.kOk)
				{
					RrxMaterialsManager.instance().convertMaterialNamesToElementArray(sValue, mCircumferenceMaterials.Materials);
				}
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Fills the four groups createProperties builds: the source of each material set and its
		/// material names in the "_Custom_" entry; the reverse of getDataFromDialog.
		/// </summary>
		public virtual ResultStatus setDataToDialog(RrxPropertyArrayArray properties, bool bAdd)
		{
			if (properties == null)
			{
				return ResultStatus.kError;
			}
			// Must come before the groups are filled; the same bAdd flag is passed to every value
			// set below.
			properties.beginSetingData(this, bAdd);
			setMaterialsToDialog(properties, RrxUiStringResources.EStrings.kMaterialType_PropGroupWall, mWallMaterials, bAdd);
			setMaterialsToDialog(properties, RrxUiStringResources.EStrings.kMaterialType_PropGroupFloor, mFloorMaterials, bAdd);
			// The ceiling group shows the slab material set.
			setMaterialsToDialog(properties, RrxUiStringResources.EStrings.kMaterialType_PropGroupCeiling, mSlabMaterials, bAdd);
			setMaterialsToDialog(properties, RrxUiStringResources.EStrings.kMaterialType_PropGroupRoomCircumference, mCircumferenceMaterials, bAdd);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Writes one set into the group named by the resource key, skipping a group that is not
		/// present. The same parameters object carries first the source text, then the material
		/// names. An empty set shows the localized not-available text, and reading the dialog back
		/// looks that text up as a material name like any other.
		/// </summary>
		private static void setMaterialsToDialog(RrxPropertyArrayArray properties, RrxUiStringResources.EStrings group, RrxMaterialsData materials, bool bAdd)
		{
			RrxPropertyArray pArray = null;
			properties.getPropertyArray(ref pArray, RrxUiStringResources.getString(group));
			if (pArray == null)
			{
				return;
			}
			using (RrxPropertyParameters parameters = new RrxPropertyParameters())
			{
				parameters.setStringValue(RrxUiConvertRmq.materialSourceToString(materials.Source), bAdd, false, false);
				RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropSource), pArray, parameters);
				RrxPropertyMultiple multiProperty = pArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_PropMaterials)) as RrxPropertyMultiple;
				if (multiProperty != null)
				{
					string names = string.Empty;
					RrxMaterialsManager.instance().convertMaterialElementArrayToNames(materials.Materials, ref names);
					parameters.setStringValue(names, bAdd, false, false);
					RrxPropertyBase.setPropertyValue("_Custom_", multiProperty.Properties, parameters);
				}
			}
		}

		/// <summary>
		/// Accepts every change without acting on it; the sets change only when getDataFromDialog
		/// runs.
		/// </summary>
		public virtual ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
		{
			return ResultStatus.kOk;
		}

		public virtual ResultStatus highlight(object obj)
		{
			return ResultStatus.kNotImplementedYet;
		}
		#endregion

		#region Properties
		/// <summary>
		/// IndexerName makes the emitted indexer property "Materials"; kSize or any value not
		/// listed gives null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Materials")]
		public RrxMaterialsData this[MaterialType type]
		{
			get
			{
				switch (type)
				{
					case MaterialType.kWall:
						{
							return mWallMaterials;
						}
					case MaterialType.kFloor:
						{
							return mFloorMaterials;
						}
					case MaterialType.kSlab:
						{
							return mSlabMaterials;
						}
					case MaterialType.kCircumference:
						{
							return mCircumferenceMaterials;
						}
					default:
						{
							return null;
						}
				}
			}
		}
		#endregion

		#region Disposing
#pragma warning disable 1591
		/// <summary>
		/// With disposing true the base is released first, then the four sets in reverse order of
		/// creation inside finally, so they are released even if the base throws. With false only
		/// the base runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					base.Dispose(true);
				}
				finally
				{
					IDisposable disposableFields = mCircumferenceMaterials;
					if (disposableFields != null)
					{
						disposableFields.Dispose();
					}
					disposableFields = mSlabMaterials;
					if (disposableFields != null)
					{
						disposableFields.Dispose();
					}
					disposableFields = mFloorMaterials;
					if (disposableFields != null)
					{
						disposableFields.Dispose();
					}
					disposableFields = mWallMaterials;
					if (disposableFields != null)
					{
						disposableFields.Dispose();
					}
					disposableFields = null;
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
#pragma warning restore 1591
		#endregion
	}

}
