/*
 * Supplies localized UI strings keyed by the nested enum, and display names for model elements. A
 * single shared instance, created on first use by instance() or getString, holds two arrays
 * indexed by the enum's integer value: resource keys built from member names, and a cache of
 * strings fetched from the base UI resource manager. getElementNameByCategory picks an enum member
 * for an element, either through ordered type tests or through a lazily filled map keyed by
 * category id. It then resolves that member through getString and may add a usage suffix or
 * in-place wording. setUiCulture empties the cache so that later getString calls fetch every
 * string again, and getTransactionName reads transaction labels, falling back to fixed English
 * text for known keys.
 */
using System;

using System.Runtime.ExceptionServices;

using Jalranix;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;

namespace Jalranix.BrxUi {
	/// <summary>
	/// Each string has its own key
	/// Specified key can be used to read localized strings
	/// </summary>
	public class BrxUiCmnStringResources : IDisposable {

		/// <summary>
		/// Every member from kElementWall (value 0) up to, but not including, kSize gets one slot
		/// in both arrays. Its resource key is its own name, so renaming a member changes which
		/// resource it reads. New members must go before kSize so that the arrays grow to hold
		/// them.
		/// </summary>
		public enum EStrings {
			/// <summary>
			/// kInvalid is below zero, outside the range the constructor fills, so it has neither a
			/// key nor a cache slot.
			/// </summary>
			kInvalid = -1,
			kElementWall,
			kElementBasicWall,
			kElementStackedWall,
			kElementCurtainSystem,
			kElementColumn,
			kElementStructuralColumn,
			kElementDoor,
			kElementWindow,
			kElementOpening,
			kElementWallOpening,
			kElementColumnOpening,
			kElementStructuralFramingOpening,
			kElementFloorOpening,
			kElementCeilingOpening,
			kElementRoofOpening,
			kElementShaftOpening,
			kElementFloor,
			kElementRoof,
			kElementRoomSeparation,
			kElementFurniture,
			kElementPolyLine,
			kElementCeiling,
			kElementPlumbingFixtures,
			kElementSpecialityEquipment,
			kElementBeam,
			kElementBrace,
			kElementEmbededCurtainWall,
			kElementSweep,
			kElementReveal,
			kElementCasework,
			kElementElectricalEquipment,
			kElementElectricalFixtures,
			kElementEntourage,
			kElementFurnitureSystems,
			kElementGenericModel,
			kElementGenericModelOpening,
			kElementLightingFixtures,
			kElementMass,
			kElementMechanicalEquipment,
			kElementParking,
			kElementPlanting,
			kElementSite,
			kElementStructuralFoundation,
			kElementStructuralFraming,
			kElementTopography,
			kElementStair,
			kElementStairLanding,
			kElementStairSupport,
			kElementStairRun,
			kElementStairStringerCarriage,
			kElementRoofSoffit,
			kElementEdgeSlab,
			kElementGutter,
			kElementFascia,
			kElementCurtainWallMullion,
			kElementCurtainWallPanel,
			kElementCurtainWall,
			kElementMultiElementPart,
			kElementCurtainPanel,
			kElementTruss,
			kElementBeamSystem,
			kElementStairsRailing,
			kElementRailingSupport,
			kElementRailingTermination,
			kElementDuctAccessory,
			kElementDuctFitting,
			kElementDuctTerminal,
			kElementPipeAccessory,
			kElementPipeFitting,
			kElementConduitFitting,
			kElementSprinklers,
			kElementStructuralStiffener,
			kElementCableTrayFitting,
			kElementCommunicationDevices,
			kElementDataDevices,
			kElementFireAlarmDevices,
			kElementLightingDevices,
			kElementNurseCallDevices,
			kElementSecurityDevices,
			kElementTelephoneDevices,
			kElementCeilingBasic,
			kElementCeilingCompound,
			kElementRoofBasic,
			kElementRoofGlazing,
			kElementStructuralFoundationSlab,
			kElementStructuralIsolatedFoundation,
			kElementStructuralWallFoundation,
			kElementRamp,
			kElementRailing,
			kElementStructConnections,
			kElementCategoryStackedWall,
			kElementCategoryCurtainPanels,
			kElementCategoryWindows,
			kElementCategoryDoors,
			kElementCategoryOpenings,
			kElementCategoryBasicWalls,
			kElementCategoryMultiElementParts,
			kElementCategoryCurtainWalls,
			kElementCategoryCurtainMullions,
			kElementCategoryCurtainSystems,
			kElementCategoryFloors,
			kElementCategorySlabs,
			kElementCategoryColumns,
			kElementCategoryStructuralColumns,
			kElementCategoryStructuralFramings,
			kElementCategoryTrusses,
			kElementCategoryBeamSystems,
			kElementCategoryRoofsSoffit,
			kElementCategoryStructuralFoundations,
			kElementCategoryStairs,
			kElementCategoryStairLanding,
			kElementCategoryStairSupport,
			kElementCategoryStairRun,
			kElementCategoryStairStringerCarriage,
			kElementCategoryRamps,
			kElementCategoryRailings,
			kElementCategoryRailingSupport,
			kElementCategoryRoofsBasic,
			kElementCategoryRoofsGlazing,
			kElementCategoryCeilingsBasic,
			kElementCategoryCeilingsCompound,
			kElementCategoryStructuralFoundationSlabs,
			kElementCategoryStructuralFoundationUserFamilies,

			/// <summary>
			/// These members and the groups that follow are plain UI strings; getString resolves
			/// them the same way as the element names above.
			/// </summary>
			kStrMain,
			kStrLength,
			kStrLayer,
			kStrPart,
			kStrComponent,
			kStrSolid,
			kStrSolidForm,
			kStrByProgram,

			kStrValueNotAvailable,
			kElementCategoryWalls,
			kElementCategoryCeilings,
			kElementCategoryRoofs,

			kBasicWalls,
			kCurtainWalls,
			kStackedWalls,
			kOpeningsWall,
			kOpeningsFloor,
			kOpeningsCeiling,
			kOpeningsRoof,
			kOpeningsStructural,
			kOpeningsShaft,
			kOpeningsGenericModel,
			kElementInvalid,

			kElementFamilyWallBasic,
			kElementFamilyWallCurtain,
			kElementFamilyWallStacked,
			kElementFamilyCurtainSystem,
			kElementFamilyFloor,
			kElementFamilyStructuralFraming,
			kElementFamilyCeilingBasic,
			kElementFamilyCeilingCompound,
			kElementFamilyRoofBasic,
			kElementFamilyRoofGlazing,
			kElementFamilyRoofSoffit,
			kElementFamilyRailing,

			//default: should be after the just before the end always
			kBbDefaultSubareaLabel,
			kBbiCompositeLayerName,
			kBbiCompositeMantleName,
			kCeilingSubarea,
			kCoreLayer,
			kElement,
			kEmpty,
			kFamilySymbol,
			kFoundation,
			kIdBuildingConfigurationUpdate,
			kIdBuildingNumberingOptions,
			kIdBuildingSizeHierarchy,
			kIdBuildspace,
			kIdCmnUiBuildingConfigurationsUpdates,
			kIdCmnUiBuildingNumberingOptions,
			kIdCmnUiBuildingSizeHierarchy,
			kIdCmnUiBuildingSpaces,
			kIdCmnUiCheck,
			kIdCmnUiChecks,
			kIdCmnUiElementType,
			kIdCmnUiElementTypes,
			kIdCmnUiExports,
			kIdCmnUiImports,
			kIdCmnUiLevel,
			kIdCmnUiLevels,
			kIdCmnUiMaterial,
			kIdCmnUiMaterials,
			kIdCmnUiModel,
			kIdCmnUiModels,
			kIdCmnUiModels3d,
			kIdCmnUiModule,
			kIdCmnUiModules,
			kIdCmnUiNumberings,
			kIdCmnUiOpenings,
			kIdCmnUiParts,
			kIdCmnUiPropertyList,
			kIdCmnUiPropertyLists,
			kIdCmnUiQuantities,
			kIdCmnUiQuantity,
			kIdCmnUiSchedule,
			kIdCmnUiSchedules,
			kIdCmnUiScriptFloor,
			kIdCmnUiScriptFloors,
			kIdCmnUiScriptLibraries,
			kIdCmnUiScriptLibrary,
			kIdCmnUiScriptObjectStringTable,
			kIdCmnUiScriptObjectStringTables,
			kIdCmnUiScriptOpening,
			kIdCmnUiScriptOpenings,
			kIdCmnUiScriptPart,
			kIdCmnUiScriptParts,
			kIdCmnUiScriptSpace,
			kIdCmnUiScriptSpaces,
			kIdCmnUiScriptTemplate,
			kIdCmnUiScriptTemplates,
			kIdCmnUiScriptUserDirectories,
			kIdCmnUiScriptUserDirectory,
			kIdCmnUiScriptWall,
			kIdCmnUiScriptWalls,
			kIdCmnUiSurfaces,
			kIdCmnUiUpdateData,
			kIdCmnUiUpdatesData,
			kIdCmnUiZone,
			kIdCmnUiZones,
			kIdExport,
			kIdImport,
			kIdModelbuilder,
			kIdNumbering,
			kIdOpening,
			kIdPart,
			kIdSurface,
			kIdsFqProjectParameters,
			kIdsWySet,
			kInplaceLayer,
			kLayerAdditionalParameterSetName,
			kLayerCompound,
			kLayerInPlace,
			kLayerInPlaceParameterSetName,
			kLayerNameGeneral,
			kLayerNameInPlace,
			kLayerNameOriginal,
			kLayerOriginal,
			kLayerParameterSetName,
			kNoComment,
			kNoNameFloorLayerSubareaSubareaOne,
			kNone,
			kNoneMaterial,
			kNotAvailable3D,
			kPartInPlaceName,
			kSLabelLayerGroupInPlace,
			kSLabelLayerGroupNew,
			kSLabelLayerGroupOriginal,
			kSkinLayer,
			kSlabLayer,
			kSssStrMoldingOther,
			kSssStrRebootCurtainWalls,
			kStrUnitsMm,
			kStrUnknownMaterial,
			kUiWDODoorRowTypeLabel,
			kUndefinedMaterial,
			/// <summary>
			/// kSize equals the number of members counted from 0 and sizes both arrays; it gets no
			/// slot of its own, because the constructor's loop stops before it.
			/// </summary>
			kSize
		}

		/// <summary>
		/// The shared instance used by the static getString; it is set on the first call to
		/// instance() and is not cleared anywhere in this class.
		/// </summary>
		private static BrxUiCmnStringResources mInstance = null;
		/// <summary>
		/// Resource keys, one per enum value, filled once by the constructor and only read after
		/// that.
		/// </summary>
		private Array mStringKeys;
		/// <summary>
		/// Cache of resolved strings, kept parallel to mStringKeys; a null or empty slot means the
		/// string has not been fetched yet.
		/// </summary>
		private Array mStringResources;

		/// <summary>
		/// Maps a category element id to string with a localized name of element for UI
		/// </summary>
		readonly BrxMap mCategoryToElementNameMap = new BrxMap();

		/// <summary>
		/// The finally block below ensures that the category map is disposed even when cleanup
		/// throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing) {
			// Only an explicit Dispose call releases the map; when disposing is false, nothing is
			// done.
			if (disposing) {
				try {
					cleanup();
				} finally {
					((IDisposable)mCategoryToElementNameMap).Dispose();
				}
			}
		}

		/// <summary>
		/// Public entry of the dispose pattern: it releases the map and then tells the garbage
		/// collector to skip finalization for this object.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void cleanup() {
		}

		/// <summary>
		/// Each string's key is its member name without the leading "k" (as the building book's
		/// string resources key theirs); no string is resolved yet.
		/// </summary>
		public BrxUiCmnStringResources() {
			// Both arrays hold exactly kSize strings, so valid indexes run from 0 to kSize - 1.
			mStringKeys = Array.CreateInstance(typeof(string), (int)EStrings.kSize);
			mStringResources = Array.CreateInstance(typeof(string), (int)EStrings.kSize);
			// ToString gives the member name and Substring(1) drops its first character; for
			// example, kStrMain becomes the key "StrMain" and kIdCmnUiLevel becomes
			// "IdCmnUiLevel".
			for (int i = 0; i < (int)EStrings.kSize; i++)
				mStringKeys.SetValue(((EStrings)i).ToString().Substring(1), i);
		}
		/// <summary>
		/// Creates the shared instance on the first call and returns that same object afterwards;
		/// getString calls this first, so static callers need no setup.
		/// </summary>
		public static BrxUiCmnStringResources instance() {
			if ( mInstance == null )
			{
				mInstance = new BrxUiCmnStringResources();
				if (mInstance == null)
				{
					return null;
				}
			}

			return mInstance;
		}

		/// <summary>
		/// Returns a string with all languages depending on setCulture call
		/// </summary>
		/// <param name="key">a key of string to return</param>
		/// <returns>A string or null</returns>
		public static string getString(EStrings key){
			// init static fields
			instance();

			// a string to return
			string ret = mInstance.mStringResources.GetValue((int)key) as string;

			// if locale changed then localize
			if (string.IsNullOrEmpty(ret)) {
				// On a cache miss, the string comes from the base UI module's resource manager. If
				// no manager is available, nothing is cached and the next call tries again.
				BrxResourceManager rm = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
				if(rm == null)
				{
					return null;
				}

				// a key of a string to localize
				// if key is not specified then return null
				string resourceKey = mInstance.mStringKeys.GetValue((int)key) as string;
				// Indexes outside the range the constructor filled have no key, so there is
				// nothing to look up.
				if(resourceKey == null)
				{
					return null;
				}

				// The cached key is the one built in the constructor, so the resource file must
				// contain an entry named after the enum member without its leading character.
				ret = rm.getString(resourceKey);

				// A failed lookup leaves the slot empty, so a key missing from the resources is
				// looked up again on every call instead of being remembered.
				if (ret == null) {
					return null;
				}
				// The result is stored only after a successful lookup; setUiCulture clears these
				// slots to force a reload.
				mInstance.mStringResources.SetValue(ret, (int)key);
			}

			// return an existing localized string
			return ret;
		}

		/// <summary>
		/// Returns localized friendly name for an element which category is the same as specifed element
		/// </summary>
		/// <param name="elem">specified element</param>
		/// <returns>String with a friendly name</returns>

		public string getElementNameByCategory(Autodesk.Revit.DB.Element elem) {
			// A null element returns null before the map is built.
			if (elem == null) {
				return null;
			}
			// init all categories and their names
			if(mCategoryToElementNameMap.size() == 0){
				// The map is filled once, on the first call with a non-null element, and reused
				// afterwards. Keys are integer category ids, either named built-in categories or
				// raw ids. Values are boxed EStrings members that are cast back further down.
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Walls, EStrings.kElementBasicWall);
				mCategoryToElementNameMap.add(-2003500, EStrings.kElementStackedWall);
				mCategoryToElementNameMap.add(-2000090, EStrings.kElementCurtainSystem);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Curtain_Systems, EStrings.kElementCurtainSystem);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Columns, EStrings.kElementColumn);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns, EStrings.kElementStructuralColumn);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Doors, EStrings.kElementDoor);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Windows, EStrings.kElementWindow);
				mCategoryToElementNameMap.add(-2000997, EStrings.kElementWallOpening);
				// Several ids can map to the same string, as here and with curtain systems above;
				// each id is a separate key.
				mCategoryToElementNameMap.add(-2000999, EStrings.kElementWallOpening);
				mCategoryToElementNameMap.add(-2000994, EStrings.kElementColumnOpening);
				mCategoryToElementNameMap.add(-2000995, EStrings.kElementStructuralFramingOpening);
				mCategoryToElementNameMap.add(-2000898, EStrings.kElementFloorOpening);
				mCategoryToElementNameMap.add(-2000899, EStrings.kElementCeilingOpening);
				mCategoryToElementNameMap.add(-2000897, EStrings.kElementRoofOpening);
				mCategoryToElementNameMap.add(-2000996, EStrings.kElementShaftOpening);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Floors, EStrings.kElementFloor);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Roofs, EStrings.kElementRoof);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_RoomSeparationLines, EStrings.kElementRoomSeparation);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Furniture, EStrings.kElementFurniture);
				mCategoryToElementNameMap.add(-2000051, EStrings.kElementPolyLine);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Ceilings, EStrings.kElementCeiling);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_PlumbingFixtures, EStrings.kElementPlumbingFixtures);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_SpecialityEquipment, EStrings.kElementSpecialityEquipment);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Reveals, EStrings.kElementReveal);
				mCategoryToElementNameMap.add(-2000181, EStrings.kElementSweep);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Casework, EStrings.kElementCasework);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_ElectricalEquipment, EStrings.kElementElectricalEquipment);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_ElectricalFixtures, EStrings.kElementElectricalFixtures);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Entourage, EStrings.kElementEntourage);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_FurnitureSystems, EStrings.kElementFurnitureSystems);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, EStrings.kElementGenericModel);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_LightingFixtures, EStrings.kElementLightingFixtures);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Mass, EStrings.kElementMass);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_MechanicalEquipment, EStrings.kElementMechanicalEquipment);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Parking, EStrings.kElementParking);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Planting, EStrings.kElementPlanting);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Site, EStrings.kElementSite);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFoundation, EStrings.kElementStructuralFoundation);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming, EStrings.kElementStructuralFraming);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Topography, EStrings.kElementTopography);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Stairs, EStrings.kElementStair);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_RoofSoffit, EStrings.kElementRoofSoffit);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_EdgeSlab, EStrings.kElementEdgeSlab);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Gutter, EStrings.kElementGutter);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Fascia, EStrings.kElementFascia);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_CurtainWallMullions, EStrings.kElementCurtainWallMullion);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_CurtainWallPanels, EStrings.kElementCurtainWallPanel);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Truss, EStrings.kElementTruss);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_StairsRailing, EStrings.kElementStairsRailing);
				mCategoryToElementNameMap.add(-2000948, EStrings.kElementRailingSupport);
				mCategoryToElementNameMap.add(-2000949, EStrings.kElementRailingTermination);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_BeamSystem, EStrings.kElementBeamSystem);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_DuctAccessory, EStrings.kElementDuctAccessory);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_DuctFitting, EStrings.kElementDuctFitting);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_DuctTerminal, EStrings.kElementDuctTerminal);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeAccessory, EStrings.kElementPipeAccessory);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting, EStrings.kElementPipeFitting);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_ConduitFitting, EStrings.kElementConduitFitting);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Sprinklers, EStrings.kElementSprinklers);
				mCategoryToElementNameMap.add(-2001354, EStrings.kElementStructuralStiffener);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_CableTrayFitting, EStrings.kElementCableTrayFitting);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_CommunicationDevices, EStrings.kElementCommunicationDevices);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_DataDevices, EStrings.kElementDataDevices);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_FireAlarmDevices, EStrings.kElementFireAlarmDevices);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_LightingDevices, EStrings.kElementLightingDevices);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_NurseCallDevices, EStrings.kElementNurseCallDevices);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_SecurityDevices, EStrings.kElementSecurityDevices);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_TelephoneDevices, EStrings.kElementTelephoneDevices);
				mCategoryToElementNameMap.add((int)Autodesk.Revit.DB.BuiltInCategory.OST_Ramps, EStrings.kElementCategoryRamps);
				mCategoryToElementNameMap.add(-2009030, EStrings.kElementStructConnections);
			}

			// The tests run in order and the first one that holds sets typ, so moving a test
			// changes the name of any element that more than one test accepts. Only elements that
			// no test accepts fall through to the category map.
			EStrings typ;

			if (BrxUtil.isElementEmbededCurtainWall(elem)) {
				typ = EStrings.kElementEmbededCurtainWall;
			} else if (BrxUtil.isElementCurtainWall(elem)) {
				typ = EStrings.kElementCurtainWall;
			} else if (BrxUtil.isElementStackedWall(elem)) {
				typ = EStrings.kElementStackedWall;
			} else if (BrxUtil.isIsolatedFoundation(elem)) {
				typ = EStrings.kElementStructuralIsolatedFoundation;
			} else if (BrxUtil.isWallFoundation(elem)) {
				typ = EStrings.kElementStructuralWallFoundation;
			} else if (BrxUtil.isStructuralFoundation(elem)) {
				typ = EStrings.kElementStructuralFoundationSlab;
			} else if (BrxUtil.isBasicCeiling(elem)) {
				typ = EStrings.kElementCeilingBasic;
			} else if (BrxUtil.isCeiling(elem)) {
				typ = EStrings.kElementCeilingCompound;
			} else if (BrxUtil.isBasicRoof(elem)) {
				typ = EStrings.kElementFamilyRoofBasic;
			} else if (BrxUtil.isRoof(elem)) {
				typ = EStrings.kElementFamilyRoofGlazing;
			} else if (BrxUtil.isWall(elem)) {
				typ = EStrings.kElementBasicWall;
			} else if (BrxUtil.isElementRamp(elem)) {
				typ = EStrings.kElementRamp;
			} else if (BrxUtil.isElementStair(elem) || BrxUtil.isElementStairRun(elem) || 
				BrxUtil.isElementStairLanding(elem) || BrxUtil.isElementStairStringerCarriage(elem) || BrxUtil.isElementStairSupport(elem)) {
				// All five stair predicates lead to the single stair string.
				typ = EStrings.kElementStair;
			} else {
				// an element without a category has no name
				if(elem.Category == null){
					// This check is reached only by elements that no test above matched; they have
					// no name without a category.
					return null;
				}

				// a name of an element
				object retVoidItem = mCategoryToElementNameMap.getValue(elem.Category.Id.IntegerValue);

				// if a category element is not specified in a map then try to get a parent
				if(retVoidItem == null){
					// if a category is specified then its value could be still zero
					if(elem.Category.Parent != null){
						// A category missing from the map falls back to its parent's entry, so a
						// subcategory of a mapped category takes its parent's name. Only one level
						// up is tried.
						retVoidItem = mCategoryToElementNameMap.getValue(elem.Category.Parent.Id.IntegerValue);
					}

					// parent category doesn't exist
					if(retVoidItem == null){
						// Neither the category nor its parent is in the map, so the element has no
						// name.
						return null;
					}
				}

				// The map holds boxed enum values, so this unboxing cast needs the exact type used
				// when the entries were added.
				typ = (EStrings) retVoidItem;
			}

			// element name
			string elementName = getString(typ);

			// Structural framing gets its usage appended in the form "<name> (<usage>)". The usage
			// is read as an integer from a built-in parameter and turned into text by
			// BrxEnumStructuralUsageData.
			if (BrxUtil.isStructuralFraming(elem)) {
				// add real usage name
				Autodesk.Revit.DB.Parameter param = elem.get_Parameter((Autodesk.Revit.DB.BuiltInParameter)(-1001381));
				// Without that parameter the whole name is lost and null is returned, not just the
				// suffix.
				if (param == null) {
					return null;
				}

				int usageEnumItem = param.AsInteger();
				BrxEnumStructuralUsageData usageData = new BrxEnumStructuralUsageData();
				elementName = String.Format("{0} ({1})", elementName, usageData.convertEnumItemToString(usageEnumItem));
			}

			// append "In Place"
			if (elem.GetType() == typeof(Autodesk.Revit.DB.FamilyInstance)) {
				// The exact type comparison above excludes classes derived from FamilyInstance.
				// The chained checks make sure Symbol and Family exist before IsInPlace is read.
				Autodesk.Revit.DB.FamilyInstance tempFam = elem as Autodesk.Revit.DB.FamilyInstance;
				if ((tempFam != null) && (tempFam.Symbol != null) && (tempFam.Symbol.Family != null) && (tempFam.Symbol.Family.IsInPlace == true)) {
					// get a solid to understand whether that is a void family or not
					BrxSolid solid = BrxBodyManager.instance().getSolid(elem);
					// The solid decides the wording. A solid with zero or negative volume counts
					// as void. A missing solid, or one with positive volume, gets the regular
					// in-place text.
					BrxResourceManager rm = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
					if (rm != null) {
						if (solid != null && solid.Volume <= 0) {
							// Both resources are format strings whose {0} receives the base name.
							// If the resource manager is missing, the name stays undecorated.
							elementName = String.Format(rm.getString("ElementVoidInPlace"), elementName);
						} else {
							elementName = String.Format(rm.getString("ElementInPlace"), elementName);
						}

					}
				}
			}

			// If getString returned null, String.Format treats that argument as empty, so a
			// decorated name can still come back around a missing base name.
			return elementName;
		}

		/// <summary>
		/// Get a transaction name which should be used to step back actions with elements
		/// </summary>
		/// <param name="resKey">resource key</param>
		/// <returns></returns>

		public static string getTransactionName(string resKey) {
			string retVal = null;
			BrxResourceManager rm = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			retVal = null;
			// With no resource manager there is no fallback either. The English defaults below
			// apply only when a manager exists but its lookup does not report kOk.
			if (rm == null) {
				return null;
			}

			if (resKey == null) {
				return null;
			}

			// acquire the value for transaction string
			if (rm.getString(resKey, ref retVal) != ResultStatus.kOk) {
				// default values
				if (resKey == "TransactionBuildingbookCalculation") {
					// The fallbacks match keys exactly and case-sensitively. The keys differ in
					// how Buildingbook and BuildingBook are capitalised, so each must be passed
					// exactly as written.
					retVal = ("Buildingbook Calculation");
				} else if (resKey == "TransactionBuildingbookCalculationOptions") {
					retVal = ("Buildingbook Calculation Options");
				} else if (resKey == "TransactionBuildingBookCommandChangeUILanguage") {
					retVal = ("Change UI Language");
				} else if (resKey == "TransactionBuildingbookCalculationCommandShowQIDs") {
					retVal = ("Show Buildingbook Quantity IDs");
				} else if (resKey == "TransactionBuildingbookCalculationCommandHideQIDs") {
					retVal = ("Hide Buildingbook Quantity IDs");
				} else if (resKey == "TransactionBuildingbookCalculationCommandShowMaterialIDs") {
					retVal = ("Show Buildingbook Material IDs");
				} else if (resKey == "TransactionBuildingbookCalculationCommandHideMaterialIDs") {
					retVal = ("Hide Buildingbook Material IDs");
				} else if (resKey == "TransactionBuildingbookSelectByQID") {
					retVal = ("Select building parts by QID");
				} else if (resKey == "TransactionBuildingbookHideShowByCategory") {
					retVal = ("Hide/Show by Category");
				} else if (resKey == "TransactionWDOCalculations") {
					retVal = ("WDO Specific Calculation");
				}
			}

			// For an unlisted key whose lookup failed, the result is whatever the ref call left in
			// retVal, which starts as null.
			return retVal;
		}

		/// <summary>
		/// Should be called after UI language changed in order to update localized
		/// strings for new languages 
		/// </summary>
		/// <param name="newCulture">new locale</param>
		/// <returns></returns>

		public ResultStatus setUiCulture(Culture newCulture) {
			// Clearing keeps the keys and the array size but sets every cached slot to null, which
			// getString treats as not yet loaded. Each string is therefore fetched again on its
			// next request.
			Array arr = mStringResources;
			if (arr == null){
				return ResultStatus.kInvalidInput;
			}

			Array.Clear(mStringResources, 0, arr.Length);
			return ResultStatus.kOk;
		}
	}
}
