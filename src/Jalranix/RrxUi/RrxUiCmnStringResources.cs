/*
 * Supplies display strings for a fixed set of element-type and column labels, reading each from
 * the base UI resource manager on first request and caching it in an array indexed by EStrings.
 * Resource keys are the enum member names without their leading "k", so kElementWall is looked up
 * as "ElementWall". getElementNameByCategory turns a Revit element into an EStrings member, first
 * through special structural and subcategory checks and then through a category-id map filled on
 * first use, and resolves it through getString. resetStrings clears the cache so later calls read
 * the resource manager again, and getTransactionName resolves transaction names with built-in
 * English fallbacks.
 */
using System;
using Autodesk.Revit.DB;

using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxUi
{
	public class RrxUiCmnStringResources : IDisposable
	{
		/// <summary>
		/// Resource keys, one per EStrings value from 0 to kSize - 1, filled once in the
		/// constructor and never changed afterwards.
		/// </summary>
		private Array mStringKeys;

		/// <summary>
		/// Cache of resolved strings in the same index order as mStringKeys; a null or empty slot
		/// means the string still has to be fetched.
		/// </summary>
		private Array mStringResources;

		/// <summary>
		/// Maps a built-in category integer to an EStrings value; it stays empty until the first
		/// getElementNameByCategory call that gets past the null checks.
		/// </summary>
		private readonly RrxMap mCategoryToElementNameMap = new RrxMap();

		public enum EStrings
		{
			/// <summary>
			/// kInvalid must not be passed to getString, because index -1 is outside both arrays
			/// and Array.GetValue throws.
			/// </summary>
			kInvalid = -1,

			/// <summary>
			/// Members start at 0 and run contiguously, so each value is directly an array index;
			/// kElementWall is 0, kElementEmbededCurtainWall is 20, kElementRamps is 44 and
			/// kStrNotAvailable is 47.
			/// </summary>
			kElementWall,
			kElementStackedWall,
			kElementCurtainSystem,
			kElementColumn,
			kElementStructuralColumn,
			kElementDoor,
			kElementWindow,
			kElementOpening,
			kElementStructuralOpening,
			kElementShaftOpening,
			kElementFloor,
			kElementRoof,
			kElementRoomSeparation,
			kElementFurniture,
			kElementPolyLine,
			kElementCeiling,
			kElementPlumbingFixtures,
			kElementSpecialtyEquipment,
			kElementBeam,
			kElementBrace,
			kElementEmbededCurtainWall,

			// Subcategory based elements
			kElementSweep,
			kElementReveal,
			kElementCasework,
			kElementElectricalEquipment,
			kElementElectricalFixtures,
			kElementEntourage,
			kElementFurnitureSystems,
			kElementGenericModel,
			kElementLightingFixtures,
			kElementMass,
			kElementMechanicalEquipment,
			kElementParking,
			kElementPlanting,
			kElementSite,
			kElementStructuralFoundation,
			kElementStructuralFraming,
			kElementTopography,
			kElementCurtainWallPanel,
			kElementCurtainWallMullion,
			kElementStairsRailing,
			kElementRailings,
			kElementTopRailings,
			kElementStairs,
			kElementRamps,

			// Column values
			kStrMain,
			kStrLength,
			kStrNotAvailable,

			/// <summary>
			/// Count sentinel equal to 48 here, used as the size of both arrays; a member added
			/// before it needs a matching resource key without the leading "k".
			/// </summary>
			kSize
		};

		/// <summary>
		/// Shared instance handed out by instance(); the class can also be constructed directly,
		/// which gives a separate cache.
		/// </summary>
		private static RrxUiCmnStringResources mInstance = null;

		/// <summary>
		/// Each string's key is its member name without the leading "k"; no string is resolved yet.
		/// </summary>
		public RrxUiCmnStringResources()
		{
			mStringKeys = Array.CreateInstance(typeof(string), (int)EStrings.kSize);
			mStringResources = Array.CreateInstance(typeof(string), (int)EStrings.kSize);
			for (int i = 0; i < (int)EStrings.kSize; i++)
				mStringKeys.SetValue(((EStrings)i).ToString().Substring(1), i);
		}

		/// <summary>
		/// Creates the shared instance on first call and returns the same object afterwards.
		/// </summary>
		public static RrxUiCmnStringResources instance()
		{
			if (mInstance == null)
			{
				mInstance = new RrxUiCmnStringResources();
				if (mInstance == null)
				{
					return null;
				}
			}
			return mInstance;
		}

		/// <summary>
		/// Returns the cached string for key, otherwise fetches it by its derived key from the
		/// kBaseUi resource manager and caches it; returns null if the manager, the key or the
		/// string is missing.
		/// </summary>
		public string getString(EStrings key)
		{
			// Retrieve from cache if found
			string szString = mStringResources.GetValue((int)key) as string;
			// An empty string counts as not cached, so an empty resource value is returned but
			// fetched again on every call.
			if (string.IsNullOrEmpty(szString))
			{
				RrxResourceManager rrxResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
				if (rrxResourceManager == null)
				{
					return null;
				}

				// Get the corresponding resource file key
				string szStringKey = mStringKeys.GetValue((int)key) as string;
				if (szStringKey == null)
				{
					return null;
				}

				// Get the string from the resource manager based on the resource key
				szString = rrxResourceManager.getString(szStringKey);
				if (szString == null)
				{
					return null;
				}

				// Put in cache to be fetched later
				mStringResources.SetValue(szString, (int)key);
			}

			return szString;
		}

		/// <summary>
		/// Returns the localized element-type name for elem, or null when elem has no category or
		/// its category has no mapping.
		/// </summary>
		public string getElementNameByCategory(Element elem)
		{
			if (elem == null)
			{
				return null;
			}

			Category category = elem.Category;
			if (category == null)
			{
				return null;
			}

			// create map from the build-in category id map to UI string resource keys.
			if (mCategoryToElementNameMap.size() == 0)
			{
				// Several Revit categories share one label: five wall, arc-wall, floor, roof and
				// ceiling opening categories all map to kElementOpening, and framing and column
				// openings both map to kElementStructuralOpening.
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Walls, EStrings.kElementWall);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_StackedWalls, EStrings.kElementStackedWall);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Curtain_Systems, EStrings.kElementCurtainSystem);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Columns, EStrings.kElementColumn);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_StructuralColumns, EStrings.kElementStructuralColumn);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Doors, EStrings.kElementDoor);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Windows, EStrings.kElementWindow);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_SWallRectOpening, EStrings.kElementOpening);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_ArcWallRectOpening, EStrings.kElementOpening);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_FloorOpening, EStrings.kElementOpening);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_RoofOpening, EStrings.kElementOpening);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_CeilingOpening, EStrings.kElementOpening);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_StructuralFramingOpening, EStrings.kElementStructuralOpening);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_ColumnOpening, EStrings.kElementStructuralOpening);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_ShaftOpening, EStrings.kElementShaftOpening);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Floors, EStrings.kElementFloor);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Roofs, EStrings.kElementRoof);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_RoomSeparationLines, EStrings.kElementRoomSeparation);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Furniture, EStrings.kElementFurniture);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Lines, EStrings.kElementPolyLine);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Ceilings, EStrings.kElementCeiling);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_PlumbingFixtures, EStrings.kElementPlumbingFixtures);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_SpecialityEquipment, EStrings.kElementSpecialtyEquipment);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Reveals, EStrings.kElementReveal);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Cornices, EStrings.kElementSweep);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Casework, EStrings.kElementCasework);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_ElectricalEquipment, EStrings.kElementElectricalEquipment);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_ElectricalFixtures, EStrings.kElementElectricalFixtures);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Entourage, EStrings.kElementEntourage);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_FurnitureSystems, EStrings.kElementFurnitureSystems);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_GenericModel, EStrings.kElementGenericModel);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_LightingFixtures, EStrings.kElementLightingFixtures);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Mass, EStrings.kElementMass);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_MechanicalEquipment, EStrings.kElementMechanicalEquipment);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Parking, EStrings.kElementParking);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Planting, EStrings.kElementPlanting);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Site, EStrings.kElementSite);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_StructuralFoundation, EStrings.kElementStructuralFoundation);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_StructuralFraming, EStrings.kElementStructuralFraming);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Topography, EStrings.kElementTopography);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_CurtainWallPanels, EStrings.kElementCurtainWallPanel);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_CurtainWallMullions, EStrings.kElementCurtainWallMullion);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_StairsRailing, EStrings.kElementStairsRailing);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Railings, EStrings.kElementRailings);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_TopRail, EStrings.kElementTopRailings);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Stairs, EStrings.kElementStairs);
				mCategoryToElementNameMap.add((int)BuiltInCategory.OST_Ramps, EStrings.kElementRamps);
			}

			// The special checks run before the map lookup and in this order, so an element that
			// passes an earlier check gets that label even if its category is also in the map.
			EStrings eCategoryStringKey;

			// These are special cases for beam, brace, .... They have the same build-in category OST_Structure but different subcategories
			if (RrxUtil.isElementBeam(elem))
			{
				eCategoryStringKey = EStrings.kElementBeam;
			}
			else if (RrxUtil.isElementBrace(elem))
			{
				eCategoryStringKey = EStrings.kElementBrace;
			}
			else if (RrxUtil.isElementEmbededCurtainWall(elem))
			{
				eCategoryStringKey = EStrings.kElementEmbededCurtainWall;
			}
			else if (RrxUtil.isOfSubcategory(elem, BuiltInCategory.OST_GenericModel))
			{
				eCategoryStringKey = EStrings.kElementGenericModel;
			}
			else
			{
				// Category.Id.IntegerValue of a built-in category equals its BuiltInCategory
				// value, which matches the map's keys.
				object o = mCategoryToElementNameMap.getValue(category.Id.IntegerValue);
				if (o == null)
				{
					return null;
				}
				// The map returns object, so the stored EStrings value is cast back here.
				eCategoryStringKey = (EStrings)o;
			}

			return getString(eCategoryStringKey);
		}

		/// <summary>
		/// Discards every cached string; the keys stay, and each getString call after this re-reads
		/// the resource manager.
		/// </summary>
		public void resetStrings()
		{
			mStringResources = null;
			mStringResources = Array.CreateInstance(typeof(string), (int)EStrings.kSize);
		}

		/// <summary>
		/// Looks resKey up in the kBaseUi resource manager and returns the result when the lookup
		/// reports kOk.
		/// </summary>
		public static string getTransactionName(string resKey)
		{
			string strTransKey             = null;
			RrxResourceManager rrxRscMngr  = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			ResultStatus    status         = ResultStatus.kFail;

			if(rrxRscMngr == null)
			{
					return null;
			}

			// A null key returns null before any lookup.
			if(resKey == null)
			{
				return null;
			}

			status = rrxRscMngr.getString(resKey, ref strTransKey);

			if(status == ResultStatus.kOk)
			{
				return strTransKey;
			}

			// When the lookup does not succeed, a set of known transaction keys gets a fixed
			// English name; for any other key the value left in strTransKey by the lookup is
			// returned.
			if(resKey == "TransactionRoombookCalculations")
			{
				strTransKey = "Roombook Calculations";
			}

			if(resKey == "TransactionRoombookCommandApplyMaterialType")
			{
				strTransKey = "Apply Room Material Type";
			}

			if(resKey == "TransactionRoombookOptions")
			{
				strTransKey = "Roombook Options";
			}

			if(resKey == "TransactionRoombookCommandEditMaterialType")
			{
				strTransKey = "Edit Room Material Type";
			}

			if(resKey == "TransactionRoombookCommandEditCalculationType")
			{
				strTransKey = "Edit Calculation Type";
			}

			if(resKey == "TransactionRoombookCommandToggleFinishSymbol")
			{
				strTransKey = "Toggle Finish Symbol";
			}
			if(resKey == "TransactionRoombookCommandToggleQuantityID")
			{
				strTransKey = "Toggle QuantityID";
			}
			if(resKey == "TransactionRoombookCommandChangeUILanguage")
			{
				strTransKey = "Change UI Language";
			}
			if(resKey == "TransactionBuildingPartsQuantitiesCommand")
			{
				strTransKey = "Building Parts Quantities";
			}
			if(resKey == "TransactionSelectElementByQIDCommand")
			{
				strTransKey = "Select Element By Quantity ID";
			}
			if(resKey == "TransactionPreviewControlUpdate")
			{
				strTransKey = "Preview Control Update";
			}

			return strTransKey;
		}

		/// <summary>
		/// With disposing true only the category map is disposed; the string arrays are left to the
		/// garbage collector.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				((IDisposable)mCategoryToElementNameMap).Dispose();
			}
		}

		/// <summary>
		/// Standard dispose pattern: releases the map and tells the runtime that finalization is
		/// not needed.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
