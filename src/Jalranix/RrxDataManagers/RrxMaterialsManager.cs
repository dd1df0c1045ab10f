/*
 * Resolves material styles for rooms and converts material sets to and from name text. A single
 * manager, made on the first call to instance(), caches the style dictionary, the shared room
 * parameter definition and the id of a not-available material; each cache fills on first use and
 * reset() clears them. A room's style comes from its room cache if set, otherwise from the shared
 * parameter, the "Material Typ" or "Material Type" parameter, or the dictionary's default item,
 * and is then stored in that cache. A family load options class sets how families are reloaded.
 */
using Autodesk.Revit.DB;
using Jalranix.RrxDataManagers;

using System;
using System.Collections.Generic;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxParameters;
using Jalranix.RrxData;
using Jalranix.RrxUi;

namespace Jalranix.RrxDataManagers
{
	/// <summary>
	/// Summary description for RrxMaterialsManager.
	/// </summary>
	public class RrxMaterialsManager
	{
		/// <summary>
		/// The instance handed out by instance(); reset() clears its caches but keeps the instance.
		/// </summary>
		private static RrxMaterialsManager mpManager = null;

		public RrxMaterialsManager()
		{
		}

		public static RrxMaterialsManager instance()
		{
			if (mpManager == null)
			{
				mpManager = new RrxMaterialsManager();
			}
			return mpManager;
		}

		public void reset()
		{
			mParameterDefinitionRoomMaterialStyle = null;
			mDictionary = null;
			noMaterialElement = null;
		}

		/// <summary>
		/// kOk when the group's default family is already loaded, otherwise the result of loading
		/// the group's families; kFail when the dictionary is missing or is not a family group
		/// dictionary.
		/// </summary>
		public ResultStatus checkMaterialStyles()
		{
			ResultStatus resStatus = ResultStatus.kFail;
			checkDictionaryMaterialStyle();
			RrxDictionaryFamilyGroupData dict = mDictionary as RrxDictionaryFamilyGroupData;
			if (dict != null)
			{
				if (dict.FamilyGroup.DefaultFamily.isFamilyLoaded())
				{
					return ResultStatus.kOk;
				}
				else
				{
					resStatus = dict.FamilyGroup.getFamilies();
				}
			}
			return resStatus;
		}

		#region Data Manage Methods
		public RrxArray getMaterialStyleNames()
		{
			RrxArray list = new RrxArray();

			checkDictionaryMaterialStyle();
			// Null when no dictionary was found.
			if (mDictionary == null)
			{
				return null;
			}

			return mDictionary.getItemNames(false);
		}

		public RrxHandle getMaterialHandleFromStyleName(string name)
		{
			checkDictionaryMaterialStyle();

			if (mDictionary == null)
			{
				return null;
			}
			// A name that is missing from the dictionary or is not a material style gives null.
			RrxMaterialStyleData comp = mDictionary.getDictionaryItemByName(name) as RrxMaterialStyleData;
			if (comp == null)
			{
				return null;
			}
			return comp.getHandle();
		}

		public string getMaterialStyleNameFromHandle(RrxHandle handle)
		{
			string sMaterialStyleName = string.Empty;

			if (handle == null)
			{
				return null;
			}

			RrxMaterialStyleData comp = handle.ObjectData as RrxMaterialStyleData;
			if (comp == null)
			{
				return null;
			}

			if (comp.OwnerDictionary != null)
			{
				// The result is the dictionary name, " : " and the style name: a dictionary Styles
				// with style Tile gives "Styles : Tile"; without an owner dictionary it is only
				// the style name.
				sMaterialStyleName = comp.OwnerDictionary.DictionaryName + " : ";
			}

			return sMaterialStyleName + comp.Name;
		}

		/// <summary>
		/// Same text as getMaterialStyleNameFromHandle, for the style the room resolves to; null
		/// when it has none.
		/// </summary>
		public string getMaterialStyleNameFromRoom(Element elem)
		{
			string sMaterialStyleName = string.Empty;

			RrxMaterialStyleData comp = getMaterialStyleFromRoom(elem);
			if (comp == null)
			{
				return null;
			}

			if (comp.OwnerDictionary != null)
			{
				sMaterialStyleName = comp.OwnerDictionary.DictionaryName + " : ";
			}

			return sMaterialStyleName + comp.Name;
		}

		/// <summary>
		/// Null for a non-room, or when no cache entry, dictionary, definition or matching style is
		/// found.
		/// </summary>
		public RrxMaterialStyleData getMaterialStyleFromRoom(Element elem)
		{
			string matStyleName = null;
			RrxRoomCacheData roomCache; 
			Parameter prm = null;

			Autodesk.Revit.DB.Architecture.Room room = elem as Autodesk.Revit.DB.Architecture.Room;
			if (room == null)
			{
				return null;
			}


			roomCache = RrxRoomQuantityCalculationManager.instance().getRoomCacheData(room, true);
			if (roomCache == null)
			{
				return null;
			}
			// A style already resolved for this room is returned without reading parameters; the
			// lookup below stores its result here.
			if (roomCache.MaterialStyleData != null)
			{
				return roomCache.MaterialStyleData;
			}

			checkDictionaryMaterialStyle();
			if (mDictionary == null)
			{
				return null;
			}

			checkParameterDefinitionRoomMaterialType();
			if (mParameterDefinitionRoomMaterialStyle == null)
			{
				return null;
			}
			// The shared parameter is tried first; when it fails or is empty, "Material Typ" is
			// tried, and "Material Type" only when "Material Typ" is not found. A parameter that
			// is found but empty ends the search.
			if ((mParameterDefinitionRoomMaterialStyle.getParameter(elem, ref matStyleName) != ResultStatus.kOk) || (matStyleName == null || matStyleName.Length == 0))
			{
				prm = null;
				if (RrxUtil.getParameterByName(elem, "Material Typ", ref prm) == ResultStatus.kOk && prm != null)
				{
					matStyleName = prm.AsString();
				}
				else if (RrxUtil.getParameterByName(elem, "Material Type", ref prm) == ResultStatus.kOk && prm != null)
				{
					matStyleName = prm.AsString();
				}
			}
			if (matStyleName == null || matStyleName.Length == 0)
			{
				// With no name anywhere, the dictionary's default item is used.
				matStyleName = mDictionary.DefaultItemName;
			}
			// A name with no matching style stores null, so the next call repeats the lookup.
			roomCache.MaterialStyleData = mDictionary.getDictionaryItemByName(matStyleName) as RrxMaterialStyleData;
			if (roomCache.MaterialStyleData == null)
			{
				return null;
			}

			return roomCache.MaterialStyleData;
		}

		/// <summary>
		/// Writes the name through the shared definition; a null room or name, or no definition,
		/// gives kError.
		/// </summary>
		public ResultStatus setMaterialStyleNameToRoom(Element elem, string materialStyleName)
		{
			if (elem == null)
			{
				return ResultStatus.kError;
			}

			if (materialStyleName == null)
			{
				return ResultStatus.kError;
			}

			checkParameterDefinitionRoomMaterialType();
			RrxParameterDefinitionShared def = mParameterDefinitionRoomMaterialStyle;
			if (def == null)
			{
				return ResultStatus.kError;
			}
			return def.setParameter(elem, materialStyleName);
		}

		public ResultStatus setMaterialStyleNameToRooms(RrxRoomMaterialStyleDataArray arr)
		{
			ResultStatus resStatus = ResultStatus.kOk;
			if (arr == null)
			{
				return ResultStatus.kError;
			}

			checkParameterDefinitionRoomMaterialType();
			if (mParameterDefinitionRoomMaterialStyle == null)
			{
				return ResultStatus.kError;
			}
			int i = 0;
			int n = arr.size();
			// Every row is written even after a failure, and entries that are not
			// RrxRoomMaterialStyleData are skipped. The status returned is that of the last row
			// written, so a failing row followed by a good one gives kOk, and an empty array gives
			// kOk.
			while (i < n)
			{
				RrxRoomMaterialStyleData data = arr.getAt(i) as RrxRoomMaterialStyleData;
				if (data != null)
				{
					resStatus = mParameterDefinitionRoomMaterialStyle.setParameter(data.Room, data.MaterialStyleName);
				}
				i++;
			}

			return resStatus;
		}

		/// <summary>
		/// Empty input yields a single localized "not available" entry rather than an empty list;
		/// the output list is cleared first either way.
		/// </summary>
		/// <summary>
		/// One row per room of the project with its material style, for the given dialog. The rooms
		/// in selectedRooms start selected; without a list no room does.
		/// </summary>
		public ResultStatus getAllRoomMaterialStyleData(RrxRoomMaterialStyleDataArray arr, RrxRoomMaterialStyleData.EStatus status, ElementArray selectedRooms)
		{
			if (arr == null)
				return ResultStatus.kInvalidInput;
			// The status goes into a static field, so it applies to every row, including rows made
			// by earlier calls.
			RrxRoomMaterialStyleData.mStatus = status;
			using (ElementArray rooms = new ElementArray())
			{
				// On failure, arr is returned unchanged; otherwise rows are appended to what arr
				// already holds.
				ResultStatus result = RrxRoomManagerBase.instanceBase().getAllRoomsInProject(rooms);
				if (result != ResultStatus.kOk)
					return result;
				foreach (Element element in rooms)
				{
					Autodesk.Revit.DB.Architecture.Room room = element as Autodesk.Revit.DB.Architecture.Room;
					// Non-rooms and deleted rooms get no row.
					if (room == null || !RrxRoomManagerBase.instanceBase().isRoomNotDeleted(room))
						continue;
					RrxRoomMaterialStyleData data = new RrxRoomMaterialStyleData();
					data.Room = room;
					data.MaterialStyleName = getMaterialStyleNameFromRoom(room);
					// Selection compares element ids, not object references.
					data.Selected = selectedRooms != null && containsElement(selectedRooms, room);
					arr.add(data);
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// One row per room group of the project; the groups in selectedGroups start selected.
		/// </summary>
		public ResultStatus getAllRoomGroupSelectionData(RrxArray arr, ElementArray selectedGroups)
		{
			if (arr == null)
				return ResultStatus.kInvalidInput;
			using (ElementArray groups = new ElementArray())
			{
				// Rows are appended to arr; with no groups found, arr is unchanged.
				RrxRoomGroupManagerBase.instanceBase().RoomGroupFamily.getAllElementsInProject(groups);
				foreach (Element group in groups)
				{
					RrxRoomGroupSelectionData data = new RrxRoomGroupSelectionData();
					data.RoomGroup = group;
					data.Selected = selectedGroups != null && containsElement(selectedGroups, group);
					arr.add(data);
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// True when an entry has the same id as element; null entries are skipped, and element
		/// itself must not be null.
		/// </summary>
		private static bool containsElement(ElementArray elements, Element element)
		{
			foreach (Element item in elements)
				if (item != null && item.Id == element.Id)
					return true;
			return false;
		}

		/// <summary>The rooms of the project whose material style is materialStyle, added to rooms.</summary>
		public ResultStatus getAllRoomsWithMaterialStyle(ElementArray rooms, string materialStyle)
		{
			if (rooms == null || materialStyle == null)
				return ResultStatus.kInvalidInput;
			using (ElementArray all = new ElementArray())
			{
				RrxRoomManagerBase.instanceBase().getAllRoomsInProject(all);
				// The match is against the full text from getMaterialStyleNameFromRoom, so
				// materialStyle must include the "Dictionary : " prefix when the style has an
				// owner dictionary; the comparison is exact and case-sensitive.
				foreach (Element room in all)
					if (getMaterialStyleNameFromRoom(room) == materialStyle)
						rooms.Append(room);
			}
			return ResultStatus.kOk;
		}

		/// <summary>True when a room of the project uses the material style.</summary>
		public bool isMaterialStyleApplied(string materialStyle)
		{
			// A null name yields no rooms, so the answer is false.
			using (ElementArray rooms = new ElementArray())
			{
				getAllRoomsWithMaterialStyle(rooms, materialStyle);
				return rooms.Size > 0;
			}
		}

		/// <summary>
		/// Brings the material style families that still carry the standard dependent signature
		/// into the standard independent family group: the group is read again, which takes the
		/// compatible families in.
		/// </summary>
		public ResultStatus convertStandardDependentFamilies()
		{
			RrxFamilyGroup group = RoomMaterialStyleFamilyGroup;
			if (group == null)
				return ResultStatus.kNullReference;
			group.reset();
			group.init();
			return group.getFamilies();
		}

		/// <summary>
		/// Fills arr with the material names, clearing it first; null or nameless entries are
		/// skipped. When nothing is left, as with an empty array, arr holds only the localized
		/// not-available text; if that text is missing, kError is returned and arr is left empty.
		/// </summary>
		public ResultStatus convertMaterialElementArrayToNames(RrxElementIdArray materials, RrxArray arr)
		{
			RrxResourceManager pManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);

			if (materials == null)
			{
				return ResultStatus.kError;
			}

			if (pManager == null)
			{
				return ResultStatus.kError;
			}
			if (arr == null)
			{
				return ResultStatus.kError;
			}
			arr.removeAll();

			foreach (Element eMaterial in materials)
			{
				if (eMaterial == null)
				{
					continue;
				}

				if (eMaterial.Name == null)
				{
					continue;
				}
				arr.add(eMaterial.Name);
			}
			if (arr.size() == 0)
			{
				String sMaterialNotAvail = pManager.getString("Str_Material_NotAvailable");
				if (sMaterialNotAvail == null)
				{
					return ResultStatus.kError;
				}
				arr.add(sMaterialNotAvail);
			}

			return ResultStatus.kOk;
		}


		/// <summary>
		/// Uses the array's own text form; when that is null or empty, names becomes the localized
		/// not-available text instead.
		/// </summary>
		public ResultStatus convertMaterialElementArrayToNames(RrxElementIdArray materials, ref string names)
		{
			string sMaterials;
			RrxResourceManager pManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);

			if (pManager == null)
			{
				return ResultStatus.kError;
			}
			if (materials == null)
			{
				return ResultStatus.kError;
			}

			sMaterials = materials.toString();
			names = sMaterials;
			if (string.IsNullOrEmpty(sMaterials))
			{
				names = pManager.getString("Str_Material_NotAvailable");
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// The reverse of convertMaterialElementArrayToNames: the names, joined by "; ", are looked
		/// up among the materials of the document and the ones found make up the array, which is
		/// cleared first.
		/// </summary>
		public ResultStatus convertMaterialNamesToElementArray(string names, RrxElementIdArray materials)
		{
			if (materials == null)
			{
				return ResultStatus.kError;
			}
			// Cleared before the other checks, so an empty name string or a missing document also
			// leaves the array empty.
			materials.clear();
			if (string.IsNullOrEmpty(names))
			{
				return ResultStatus.kOk;
			}
			Document document = RrxContext.currentContext() == null ? null : RrxContext.currentContext().document();
			if (document == null)
			{
				return ResultStatus.kError;
			}
			List<string> wanted = new List<string>();
			// "Brick; ; Oak " gives Brick and Oak; blank parts are dropped.
			foreach (string name in names.Split(';'))
			{
				if (name.Trim().Length > 0)
				{
					wanted.Add(name.Trim());
				}
			}
			// Materials are added in the document's order, not the order of the names. A name
			// given twice adds its material once, every material with a wanted name is added, and
			// names the document lacks are dropped without an error.
			foreach (Element material in new FilteredElementCollector(document).OfClass(typeof(Material)))
			{
				if (material.Name != null && wanted.Contains(material.Name))
				{
					materials.add(material);
				}
			}
			return ResultStatus.kOk;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Both properties open the dictionary first and give null when it is not a family group
		/// dictionary.
		/// </summary>
		public RrxFamily RoomMaterialStyleFamilyGroupDefaultFamily
		{
			get
			{
				checkDictionaryMaterialStyle();
				RrxDictionaryFamilyGroupData dict = mDictionary as RrxDictionaryFamilyGroupData;
				if (dict != null)
				{
					return dict.FamilyGroup.DefaultFamily;
				}
				return null;
			}
		}

		public RrxFamilyGroup RoomMaterialStyleFamilyGroup
		{
			get
			{

				checkDictionaryMaterialStyle();
				RrxDictionaryFamilyGroupData dict = mDictionary as RrxDictionaryFamilyGroupData;
				if (dict != null)
				{
					return dict.FamilyGroup;
				}

				return null;
			}
		}

		/// <summary>
		/// The material that stands for no material, found by name and cached by id. The name is
		/// the localized not-available text, or "none" when there is no resource manager. When no
		/// material has that name, one is created in the current document, which in Revit needs an
		/// open transaction.
		/// </summary>
		public Element NoMaterialElement
		{
			get
			{

				if (noMaterialElement == null)
				{
					string sNameForEmpty = "none";
					RrxResourceManager pManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
					if (pManager != null)
					{
						sNameForEmpty = pManager.getString("Str_Material_NotAvailable");
					}
					using (RrxElementIdArray materialArray = new RrxElementIdArray())
					{
						RrxElementIdArray elems = materialArray;
						Jalranix.RrxUtils.RrxCacheManager.instance();
						Jalranix.RrxUtils.RrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Materials, true, false, elems);
						foreach (Element eMaterial in materialArray)
						{
							// The first material whose name matches is used.
							if (eMaterial.Name.CompareTo(sNameForEmpty) == 0)
							{
								noMaterialElement = new RrxElementId(eMaterial.Id);
								break;
							}
						}
						if (noMaterialElement == null)
						{
							noMaterialElement = new RrxElementId(Material.Create(RrxContext.currentContext().document(), sNameForEmpty));
						}
					}
				}
				// The cached id is resolved to its element on each call.
				return noMaterialElement.getElement();
			}
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Caches the shared definition of the room material style parameter; a definition that is
		/// missing or not shared leaves the field null, and the next call looks it up again.
		/// </summary>
		private void checkParameterDefinitionRoomMaterialType()
		{
			if (mParameterDefinitionRoomMaterialStyle == null)
			{
				RrxParameterDefinition def = null;
				RrxParametersManager.instance().ParameterDefinitionGroupArray.getDefinition(Parameters.kParRbiRoomMaterialType, ref def);
				mParameterDefinitionRoomMaterialStyle = def as RrxParameterDefinitionShared;
			}
		}

		/// <summary>
		/// Looks up the Rmq definition on each call without caching it.
		/// </summary>
		private RrxParameterDefinitionShared getRmqParameterDefinitionRoomMaterialType()
		{
			RrxParameterDefinition def = null;
			RrxParametersManager.instance().ParameterDefinitionGroupArray.getDefinition(Parameters.kParRmqRoomMaterialType, ref def);
			return def as RrxParameterDefinitionShared;
		}

		/// <summary>
		/// Fetches the dictionary by the name RrxMaterialStyleData.dictionaryName returns, caches
		/// it and opens it if it is closed; a missing dictionary is looked up again on the next
		/// call.
		/// </summary>
		private void checkDictionaryMaterialStyle()
		{
			if (mDictionary == null)
			{
				RrxDictionaryBaseData dict = RrxDictionaryManager.instance().getDictionary("DACH_DICTIONARY_RBI_MATERIAL_STYLE");
				mDictionary = dict;
				if (dict == null)
				{
					return;
				}
			}
			if (!mDictionary.Opened)
			{
				mDictionary.open();
			}
		}
		#endregion

		#region Data Members
		/// <summary>
		/// Caches that fill on first use and that reset() clears.
		/// </summary>
		RrxParameterDefinitionShared mParameterDefinitionRoomMaterialStyle = null;
		RrxDictionaryBaseData mDictionary = null;
		RrxElementId noMaterialElement = null;
		#endregion
	}


	/// <summary>
	/// Summary description for RrxMaterialStyleFamLoadOptions.
	/// </summary>
	public class RrxMaterialStyleFamLoadOptions : Autodesk.Revit.DB.IFamilyLoadOptions
	{
		#region IRrxIFamilyLoadOption Members
		/// <summary>
		/// A family already in the project is loaded again and its parameter values are
		/// overwritten.
		/// </summary>
		public virtual bool OnFamilyFound(/* [In] */ bool familyInUse, out bool overwriteParameterValues)
		{
			overwriteParameterValues = true;

			return true;
		}

		/// <summary>
		/// A shared family that is found is loaded with its parameter values kept; source gets the
		/// default FamilySource value.
		/// </summary>
		public virtual bool OnSharedFamilyFound(/* [In] */ Autodesk.Revit.DB.Family sharedFamily,
										/*[In]*/ bool familyInUse,
										/*[Out]*/ out Autodesk.Revit.DB.FamilySource source,
										/*[Out]*/ out bool overwriteParameterValues)
		{
			source = default(Autodesk.Revit.DB.FamilySource);
			overwriteParameterValues = false;
			return true;
		}
		#endregion
	}
}
