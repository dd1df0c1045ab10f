/*
 * Plugs the area calculation module into Revit. At startup it points the module's resources at
 * this assembly, registers with the application manager and the host events, and registers the
 * module's dictionaries, cached default objects and parameter definitions. It then builds a ribbon
 * panel of push buttons whose texts and images translateRibbonItem fills from the resources.
 * commandStarted prepares the room, room group and floor managers and rebuilds the
 * language-dependent defaults, and commandEnded resets the data managers. UILanguageChanged finds
 * the panel again through the stored ribbonName and retranslates it with the same
 * translateRibbonItem used at startup.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

using Jalranix.DrxApplication;
using Jalranix.DrxDataManagers;
using Jalranix.DrxGeometry;
using Jalranix.DrxUtils;
using Jalranix.DrxData;
using Jalranix.DrxData.DrxDeu;
using Jalranix.DrxEnums;
using Jalranix.DrxParameters;
using Jalranix.DrxUi;
using Autodesk.Revit.DB;

namespace Jalranix.DrxApplication
{
	/// <summary>
	/// STARTUP OBJECTS:IExternalApplication
	/// Autodesk Revit will request an IExternalApplication to be returned from each assembly that implements the IExternalApplication interface.
	/// At the end of Revit startup, Revit calls the OnStartup method for each application found. 
	/// </summary>
	[Regeneration(RegenerationOption.Manual)]
	public class DrxAreaCalculationApp : DrxExternalApplication, IExternalApplication
	{
		//
		// Overloaded methods
		//
		/// <summary>
		/// Revit calls this at its start: the module registers with the application manager, its
		/// objects are registered, and its commands get their push buttons on the module's panel.
		/// </summary>
		public virtual Result OnStartup(UIControlledApplication application)
		{
			// Without the controlled application no panel can be created, so startup reports
			// failure before anything is registered or any static state is touched.
			if (application == null)
				return Result.Failed;

			// The context is disposed whenever the block is left, including on each early return
			// with Result.Failed below. The panel is created through this context, so every ribbon
			// call has to stay inside the block.
			using (DrxContext context = new DrxContext(Projects.kAreaCalculation, application, true))
			{
				// The static instance is published before anything else. From here on
				// getApplication returns this object, even if a later step fails and startup ends
				// with Result.Failed.
				mApplication = this;
				// The module's resources sit in this assembly; the data registered below already
				// reads them, so the assembly is made known first (as RrxCommonApp does for its base).
				foreach (Modules resourceModule in new[] { Modules.kDrxBase, Modules.kDrxBase_Project, Modules.kAreaCalculation, Modules.kAreaCalculationInternational, Modules.kBaseUi })
					DrxResourceManagerProvider.setResourceAssembly(resourceModule, System.Reflection.Assembly.GetExecutingAssembly());
				// Registration happens only after the resource assemblies of all five modules are
				// known. OnShutdown reverses it with unregisterApplication on the same instance.
				DrxApplicationManager.instance().registerApplication(this);
				// The host's events reach the module's handlers: the schedule export manager shows
				// the schedule tags' 3D anchors while a file is exported (as RrxCommonApp does).
				DrxApplicationEvents.instance().initApplicationEvents(application);
				DrxApplicationEvents.instance().registerEventHandler(DrxScheduleExportManager.instance());
				// registerApplication does not run registerObjects, so it is run here.
				registerObjects();

				// Two resource managers are fetched for the same module. The one bound to this
				// assembly supplies the panel name, and the startup manager supplies the tab name.
				// If either is missing, startup fails after the application and its objects have
				// already been registered, so only the ribbon is absent.
				DrxResourceManager pModuleResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational, System.Reflection.Assembly.GetExecutingAssembly());
				DrxResourceManager pStartupResourceManager = DrxResourceManagerProvider.getStartupResourceManager(Modules.kAreaCalculationInternational);
				if (pModuleResourceManager == null || pStartupResourceManager == null)
					return Result.Failed;

				// UILanguageChanged finds the panel again by this name and tab.
				ribbonName = pModuleResourceManager.getString("RibbonPannelAppName");
				RibbonPanel rbnPanel = context.CreateRibbonPanel(pStartupResourceManager.getString("RibbonTabQuantification"), ribbonName);
				// A null panel ends startup with Result.Failed before any button is added; the
				// registrations made above stay in place.
				if (rbnPanel == null)
					return Result.Failed;

				// Each entry serves three roles: the button's internal name, its provisional text,
				// and (with the namespace prefix) the class Revit instantiates from this assembly.
				// translateRibbonItem matches the same prefixed class name. A command added to
				// this list therefore also needs a branch there, or its button keeps the raw
				// command name as text.
				string[] commands = { "DrxAreaCalculationCmd", "DrxAreaCalculationOptionsCmd", "DrxRoomEditCmd", "DrxRoomAssignmentsEditCmd",
									  "DrxRoomGroupAddCmd", "DrxRoomGroupEditCmd", "DrxFloorAreaAddCmd", "DrxAreaToggleIDsCmd", "DrxChangeUILanguageCmd" };
				foreach (string command in commands)
				{
					// Example: for DrxRoomEditCmd the button's class name becomes
					// Jalranix.DrxApplication.DrxRoomEditCmd, and its assembly path is the file
					// location of the executing assembly. Both name and text start out as
					// DrxRoomEditCmd until translateRibbonItem overwrites the text.
					PushButtonData buttonData = new PushButtonData(command, command, System.Reflection.Assembly.GetExecutingAssembly().Location, "Jalranix.DrxApplication." + command);
					// Only the area calculation button gets an availability class, so Revit asks
					// DrxAreaCalculationCmdAvailability whether that button is enabled; the other
					// eight buttons keep Revit's default availability.
					if (command == "DrxAreaCalculationCmd")
						buttonData.AvailabilityClassName = typeof(DrxAreaCalculationCmdAvailability).FullName;
					// The texts, tooltips and images come from the module's resources.
					translateRibbonItem(rbnPanel.AddItem(buttonData));
				}
			}
			// Success is reported once the panel exists and all nine buttons were added. A
			// translation that returned kInvalidData leaves that button showing its command name,
			// and startup still counts as successful.
			return Result.Succeeded;
		}
		/// <summary>
		/// Removes this instance from the application manager and reports success in every case.
		/// The ribbon panel, ribbonName and the static mApplication are left as they are.
		/// </summary>
		public virtual Result OnShutdown(UIControlledApplication application)
		{
			// unregister application 
			DrxApplicationManager.instance().unregisterApplication(this);
			return Result.Succeeded;
		}
		/// <summary>
		/// Prepares shared state before a module command runs. It initialises the room tag map,
		/// room groups and floors, then removes an obsolete room tag family when the old room group
		/// parameter setup is detected. Finally it rebuilds the language-dependent area calculation
		/// defaults and the tag export. commandEnded resets these managers again.
		/// </summary>
		public override ResultStatus commandStarted()
		{
			DrxRoomManager.instance().RoomTagMap.init();
			DrxRoomGroupManager.instance().init();
			DrxFloorManager.instance().init();

			// Remove the obsolete "ParamRoomGroup" of project version < 5 (19.0.0.4 or lower) if it
			// exists and if the room tag family is loaded. 
			// This parameter will be recreated by the AddRoomGroup command. 
			
			DrxParameterDefinitionShared shParamRoomGroup = null;
			Culture projectCategoryLanguage = Culture.kInvalid;
			// The definition looked up here is the one registerObjects adds for
			// kParACIRoomGroupName. The removal path is entered only when that lookup returns kOk,
			// the definition is non-null, and isCreatedInCurrentProject reports false.
			if (DrxParametersManager.instance().getParameterDefinition(Parameters.kParACIRoomGroupName, ref shParamRoomGroup) == ResultStatus.kOk)
				if (shParamRoomGroup != null && shParamRoomGroup.isCreatedInCurrentProject(ref projectCategoryLanguage) == false)
				{
					// The family wrapper is read before the check so the same object is used for
					// the null test and for the deletion below.
					DrxFamily roomFamily = DrxRoomManager.instance().RoomTagMap.RoomFamily;
					// Nothing is removed when a room tag family carrying the room group parameter
					// is already loaded, that is when the helper returns kOk.
					if (DrxUtil.roomFamilyWithRoomGroupParamIsLoaded() != ResultStatus.kOk)
					{
						// A missing family wrapper ends the method with kInvalidData. In that case
						// recreateDefaultData and initExport below are skipped for this command.
						if(roomFamily == null)
							return ResultStatus.kInvalidData;

						// Only a loaded family that still has its database element is deleted.
						// Otherwise the method continues to the default data with nothing removed.
						if (roomFamily.isFamilyLoaded() && roomFamily.DBFamily != null)
						{
							DrxUtil.deleteElement(roomFamily.DBFamily, false);
							// The wrapper is reset only after deleteElement has run, so DBFamily
							// can still be read while the element is being deleted.
							roomFamily.reset();
						}
					}
				}

			// recreate the area calculation default data that depends on the ui language
			DrxAreaCalculationType.recreateDefaultData();
			(DrxAreaTagManager.instance()).initExport();
			// Reached whether or not anything was removed; only the missing-family case above
			// returns a different status.
			return ResultStatus.kOk;
		}
		/// <summary>
		/// Clears the per-command state of the module's data managers, including the room, room
		/// group and floor managers that commandStarted initialised. The list runs in a fixed order
		/// and always returns kOk.
		/// </summary>
		public override ResultStatus commandEnded()
		{
			// reset the data manager
			DrxRoomManager.instance().reset();
			// Room groups and floors are reset in the same pass as the rooms, mirroring the three
			// managers that commandStarted prepares.
			DrxRoomGroupManager.instance().reset();
			DrxDissectionManager.instance().reset();
			DrxFloorManager.instance().reset();
			DrxHeightUnderRoofRepManager.instance().reset();
			// The full geometry manager is closed with done rather than reset, unlike the other
			// managers in this list.
			DrxFullGeometryManager.instance().done();
			DrxViewsManager.instance().reset();
			DrxComputationHeightManager.instance().reset();
			DrxAreaCalculationManager.instance().reset();
			// This internationalization manager is the same singleton that
			// getInternationalizationManager hands out, so its state is reset at the end of each
			// command.
			DrxAreaCalculationInternationalizationManager.instance().reset();
			DrxOutputManager.instance().reset();
			// The schedule parameters manager is reset last, after the output manager; the method
			// never reports a failure from any of these calls.
			DrxScheduleParametersManager.instance().reset();
			return ResultStatus.kOk;
		}
		public override string name()
		{
			// The display name comes from the kAreaCalculationInternational resources, the module
			// that module() reports.
			DrxResourceManager pModuleResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
			// Without a resource manager for the module the name is null rather than an empty
			// text, so callers must handle a missing display name.
			if (pModuleResourceManager == null)
				return null;
			return pModuleResourceManager.getString("ModuleNameAreaCalculation");
		}
		/// <summary>
		/// Reports the module identifier that name(), translateRibbonItem and UILanguageChanged
		/// also use for their resource lookups.
		/// </summary>
		public override Modules module()
		{
			return Modules.kAreaCalculationInternational;
		}
		/// <summary>
		/// Registers what the module reads later, in this order: two dictionaries, seven cached
		/// German default objects, then parameter definitions in three groups (module data,
		/// migration checks on rooms, area book schedule). Each definition gets a GUID per culture.
		/// The method returns kInvalidData at the first missing resource manager, array or group,
		/// and whatever was registered before that point stays registered. OnStartup calls it right
		/// after registerApplication.
		/// </summary>
		public override ResultStatus registerObjects()
		{
			// paramDefShared and paramDefExtended are passed by ref to every add call and reused
			// throughout. Each null check below therefore inspects whatever the latest add call
			// left in the variable.
			DrxParameterDefinitionShared paramDefShared = null;
			DrxParameterDefinitionGroup paramDefGroup;
			DrxParameterDefinitionArray paramDefArray;
			DrxResourceManager pModuleResourceManager;
			DrxParameterDefinitionExtended paramDefExtended = null;
			paramDefGroup = null;

			// The neutral culture is set first so that resource lookups during registration have a
			// culture before the project's own UI language is known.
			DrxResourceManagerProvider.setProjectCulture(Culture.kNeutral); // initial value until the default ui language need to be retrieved from the revit database.

			// register the computation height default data  (Caution: needs to be registered before the data will be read from the dictionaries)
			DrxDictionaryRoomAssignmentTypeData pDictionaryComputationHeightsData = new DrxDictionaryRoomAssignmentTypeData();
			// Registered ahead of any dictionary read, as the existing caution requires; the
			// cached objects below follow the same rule.
			if (pDictionaryComputationHeightsData != null)
				DrxDictionaryManager.instance().registerDictionary(pDictionaryComputationHeightsData);

			// register the area calculation type default data  (Caution: needs to be registered before the data will be read from the dictionaries)
			DrxDictionaryAreaCalculationType pDictionaryAreaCalculationType = new DrxDictionaryAreaCalculationType();
			// UILanguageChanged later fetches a dictionary from the dictionary manager and casts
			// it to DrxDictionaryAreaCalculationType to retranslate its default item name.
			if (pDictionaryAreaCalculationType != null)
				DrxDictionaryManager.instance().registerDictionary(pDictionaryAreaCalculationType);

			// register the area calculation germany specific single objects  (Caution: needs to be registered before the data will be read from the dictionaries)
			DrxCacheManager.instance().registerObject(DrxDeuAreaCalculationOptionsData.mDefaultData);
			DrxCacheManager.instance().registerObject(DrxDeuRoomCategoryData.mDefaultData);
			DrxCacheManager.instance().registerObject(DrxDeuFloorAreaCFAData.mDefaultData);
			DrxCacheManager.instance().registerObject(DrxDeuFloorAreaCFADataDIN277_2016.mDefaultData);
			DrxCacheManager.instance().registerObject(DrxDeuFloorDataBase.mDefaultData);
			DrxCacheManager.instance().registerObject(DrxDeuFloorDataBaseDIN277_2016.mDefaultData);
			DrxCacheManager.instance().registerObject(DrxDeuRoomCategoryDataDIN277_2016.mDefaultData);

			// CAUTION: BE SURE THAT THE DATA/GROUP ARE INITIALIZED BEFORE
			// NOTE: The last parameter determines whether the value can be reported to schedules in projects or not (Not possible for arrays or text)
			paramDefShared = null;
			paramDefExtended = null;
			paramDefGroup = null;
			// Every definition below goes into this single array, whichever group it is assigned
			// to; the groups are only passed along as arguments.
			paramDefArray = DrxParametersManager.instance().ParameterDefinitionGroupArray.ParameterDefinitionArray;
			// The base library's project resources (kDrxBase_Project) supply the localised names used
			// for the redundant and version parameters further down.
			pModuleResourceManager = DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project);
			DrxLocalisation.getUiCulture();

			// A missing project resource manager or definition array stops registration before any
			// parameter is defined. The dictionaries and cached objects above remain registered.
			if (pModuleResourceManager == null)
				return ResultStatus.kInvalidData;
			if (paramDefArray == null)
				return ResultStatus.kInvalidData;

			// DEFINITION GROUP
			paramDefGroup = DrxParametersManager.instance().ParameterDefinitionGroupArray.getGroupByName("AreaCalculationInternational", true);
			if (paramDefGroup == null)
				return ResultStatus.kInvalidData;

			// DEFINITION SHARED
			// -------------
			paramDefArray.addParameterDefinitionShared("AreaCalculationInternationalOptions", false, Parameters.kParACIAreaCalculationOptions, 0, paramDefGroup, false, ParameterType.Text, BuiltInCategory.OST_ProjectInformation, ref paramDefShared);
			// This project information text definition receives the same GUID for the neutral and
			// the German culture, so it is identical in both.
			if (paramDefShared != null)
			{
				// The Culture indexer attaches one GUID per culture to a definition. Most
				// definitions set a neutral and a German entry; the DIN 277 ones further down set
				// the German entry only.
				paramDefShared[Culture.kNeutral] = new Guid("2521E50D-21B9-4c00-987C-EEFB8E9A91B4");
				paramDefShared[Culture.kGerman] = new Guid("2521E50D-21B9-4c00-987C-EEFB8E9A91B4");
			}

			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomCategory", true, Parameters.kParACIRoomCategory, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// Room definitions from here on use different GUIDs for the neutral and the German
			// culture, and pass true for both boolean flags, unlike the options definition above.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("E6795820-D9E7-45ac-B67F-0EFAA49F92C6");
				paramDefShared[Culture.kGerman] = new Guid("5ab48909-18f6-4699-968b-4128dace7d4a");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomAccountability", true, Parameters.kParACIRoomAccountability, 0, paramDefGroup, true, ParameterType.Integer, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// Accountability is integer-typed. The area definitions that follow use
			// ParameterType.Area, and the fixed reduction and circumference definitions use
			// Length.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("CB9445B4-0D9B-42b2-BC5F-497976501A40");
				paramDefShared[Culture.kGerman] = new Guid("c6caef8a-7d92-4e04-876a-4822c0628e51");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomLivingArea", true, Parameters.kParACIRoomLivingArea, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// Living, unfinished and net area are the three area-typed room definitions registered
			// with both a neutral and a German GUID.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("FF56CE2F-5358-424b-BF2E-DA6D5D31252B");
				paramDefShared[Culture.kGerman] = new Guid("66f53fdf-e56a-4137-a4e7-53b2647fa8d0");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomUnfinishedArea", true, Parameters.kParACIRoomUnfinishedArea, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("30A8A5F6-2A85-4e3c-9386-8B273194588E");
				paramDefShared[Culture.kGerman] = new Guid("f9935e1e-bae0-4037-8f61-65b6a43ea6b5");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomNetArea", true, Parameters.kParACIRoomNetAreaDIN277_2016, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("4D97DECC-14E6-11E1-AEA5-C7DF4724019B");
				paramDefShared[Culture.kGerman] = new Guid("83799cd7-c071-447b-be50-380eb1ec84d8");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomNetAreaDIN277-2016", true, Parameters.kParACIRoomNetAreaDIN277_2016, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// This DIN 277-2016 net area definition gets only a German GUID; its neutral entry is
			// not set.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kGerman] = new Guid("F0C11F2E-D8F3-47EF-BC40-739327E4E0DF");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomFixedReductionGlobal", true, Parameters.kParACIRoomFixedReductionGlobal, 0, paramDefGroup, true, ParameterType.Length, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// Fixed reduction and circumference are length-typed room definitions with separate
			// GUIDs per culture.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("33C11173-2C6F-4b75-B105-CD16A9C8004F");
				paramDefShared[Culture.kGerman] = new Guid("ae0a5399-78a1-4614-a455-6145bfe22a86");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomCircumference", true, Parameters.kParACIRoomCircumference, 0, paramDefGroup, true, ParameterType.Length, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("2A112D5F-E9E1-42e3-ABBE-22AED7A46CAB");
				paramDefShared[Culture.kGerman] = new Guid("c19f5e69-a065-4892-8e4e-b52cc84b4c18");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared(pModuleResourceManager.getString("ParamRoomRedundant"), false, Parameters.kParACIRoomRedundant, 0, paramDefGroup, false, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// The name of this definition comes from the kDrxBase_Project resources rather than
			// from a literal, and both of its boolean flags are false, like the other internal
			// text holders of this group.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("218446BD-560B-4b58-9A36-BE3480AFF8FB");
				paramDefShared[Culture.kGerman] = new Guid("8a8c5b99-93de-41a7-be14-73c4fd1d7db8");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomProportionalReduction", true, Parameters.kParACIRoomProportionalReduction, 0, paramDefGroup, true, ParameterType.Number, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// The proportional reduction is the only room definition in this group typed as
			// ParameterType.Number.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("A2AB051D-48A1-4c24-B03E-BA7156B597E9");
				paramDefShared[Culture.kGerman] = new Guid("ba2d1666-b65b-4b64-9652-c28f09b74fa1");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomReductionType", true, Parameters.kParACIRoomReductionType, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// The reduction type is stored as text, next to the numeric proportional and
			// length-typed fixed reductions above.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("FA2F24DB-10A3-480e-9A79-78CA6B05174B");
				paramDefShared[Culture.kGerman] = new Guid("09537c24-bfa5-47b6-bde1-b5176c00201b");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("HeightUnderRoofLineIds", false, Parameters.kParACIRoomHeightUnderRoofLineIds, 0, paramDefGroup, false, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// The height-under-roof line ids are a room text definition with both flags false, so
			// they are handled like the other internal holders in this group.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("437ACCAA-3724-4684-8546-54903249F298");
				paramDefShared[Culture.kGerman] = new Guid("2E317461-CA88-4593-8761-140F6EDDBA96");
			}
			// -------------
			// -------------

			// -------------
			paramDefArray.addParameterDefinitionExtended("RoomExtendedData", Parameters.kParACIRoomExtendedData, paramDefGroup, BuiltInCategory.OST_Rooms, ref paramDefExtended);
			// -------------
			paramDefArray.addParameterDefinitionShared("AreaCalculationInternationalBuildNumber", false, Parameters.kParACIBuildNumber, 0, paramDefGroup, false, ParameterType.Text, BuiltInCategory.OST_ProjectInformation, ref paramDefShared);
			// The extended RoomExtendedData definition added just before receives no GUIDs. The
			// build number below, a project information text, uses one GUID for both cultures.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("8CA3442A-9C02-424a-8231-6B07FA5D21AC");
				paramDefShared[Culture.kGerman] = new Guid("8CA3442A-9C02-424a-8231-6B07FA5D21AC");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("HeightUnderRoofStairData", false, Parameters.kParACIHeightUnderRoofStairData, 0, paramDefGroup, false, ParameterType.Text, BuiltInCategory.OST_Lines, ref paramDefShared);
			// The stair data is bound to lines (OST_Lines) rather than rooms, and it carries
			// separate neutral and German GUIDs.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("663D09B0-648C-4f1e-A4BE-98135285F475");
				paramDefShared[Culture.kGerman] = new Guid("6B7424A0-BD67-4A3E-8836-61FDE30A609F");
			}
			// -------------
			// to store the argument that are passed from the area tag to the text note representing this tag (atm. applied for the tags of AC modul rooms only)
			DrxParameterDefinitionGroup paramDefGroupGenericAnnotation = DrxParametersManager.instance().ParameterDefinitionGroupArray.getGroupByName("JALRANIX_EXTENDED_DATA_ACI_GENERICANNOTATION", true);
			// The generic annotation data uses its own group, named like the definition. If that
			// group cannot be obtained, registration stops here with kInvalidData.
			if (paramDefGroupGenericAnnotation == null)
				return ResultStatus.kInvalidData;
			// This extended definition is bound to generic annotations and placed in the separate
			// group. No GUIDs or further settings are applied to it.
			paramDefArray.addParameterDefinitionExtended("JALRANIX_EXTENDED_DATA_ACI_GENERICANNOTATION", Parameters.kParACIGenericAnnotationExtendedData, paramDefGroupGenericAnnotation, BuiltInCategory.OST_GenericAnnotation, ref paramDefExtended);
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomRange", true, Parameters.kParACIRoomRange, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// Back in the module's own group: the room range is a room text definition with GUIDs
			// for both cultures.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("3B6CD317-7F47-4b35-8EC7-8B4B6FE9CB19");
				paramDefShared[Culture.kGerman] = new Guid("fa58ad0a-4cae-4f36-8eda-7754c1799b3a");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomGroupName", true, Parameters.kParACIRoomGroupName, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// kParACIRoomGroupName is the identifier that commandStarted looks up to decide
			// whether an obsolete room tag family must be deleted.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kNeutral] = new Guid("b3e1e165-db4b-4cff-9a74-8ea53c5392ba");
				paramDefShared[Culture.kGerman] = new Guid("d7a13ce9-24f4-4ff4-bf35-8e75faff1547");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomNFADivisionDIN277_2", true, Parameters.kParACIRoomNFADivisionDIN277_2, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// The DIN 277 room definitions from here to the end of this group carry only a German
			// GUID.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kGerman] = new Guid("4fb7ce35-7793-4e7f-9b99-2483dc2ddbae");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomUseTypeDIN277_2", true, Parameters.kParACIRoomUseTypeDIN277_2, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kGerman] = new Guid("713a4481-40ab-4603-a455-7669ba8ecbac");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomAreaTypeDIN277_1", true, Parameters.kParACIRoomAreaTypeDIN277_1, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// The DIN 277-1 area type, unlike the DIN 277-2 and DIN 277-2016 definitions around
			// it, is keyed by the older standard's suffix in both its name and its identifier.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kGerman] = new Guid("984aa82b-b538-4b95-95f8-6be3a9c7782b");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomEnclosureDIN277-2016", true, Parameters.kParACIRoomEnclosureDIN277_2016, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kGerman] = new Guid("F9D8BAE6-D5D7-4FA7-9EAB-6C9D9F7BB404");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomNRASubdivisionDIN277-2016", true, Parameters.kParACIRoomNRASubdivisionDIN277_2016, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kGerman] = new Guid("B55827DD-B27D-49F6-9061-6BD0944C405D");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomAreaTypeDIN277-2016", true, Parameters.kParACIRoomAreaTypeDIN277_2016, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// This area type is the last definition of the module's own group; the group variable
			// is replaced right after it.
			if (paramDefShared != null)
			{
				paramDefShared[Culture.kGerman] = new Guid("F3AEA4C6-578D-4699-9F3A-15000BD495B6");
			}
			// -------------
			// -------------

			// *** room parameters that are only used for double checks after migration ***
			paramDefGroup = DrxParametersManager.instance().ParameterDefinitionGroupArray.getGroupByName("Room", true);
			// paramDefGroup is reused for the Room group. Definitions from here on are registered
			// under names that partly repeat those above, but with kParACL identifiers and
			// different GUIDs.
			if (paramDefGroup == null)
				return ResultStatus.kInvalidData;

			// -------------
			paramDefArray.addParameterDefinitionShared("AreaCalculationOptions", false, Parameters.kParACLAreaCalculationOptions, 0, paramDefGroup, false, ParameterType.Text, BuiltInCategory.OST_ProjectInformation, ref paramDefShared);
			if (paramDefShared != null)
			{
				// CanCreateSharedParameterDefinition is set to false on each definition of this
				// group, including the extended one at its end, while the definitions of the other
				// two groups never set it.
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("636e3c68-7a59-4dcc-87b4-4208d0b81f70");
				paramDefShared[Culture.kGerman] = new Guid("636e3c68-7a59-4dcc-87b4-4208d0b81f70");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomRealArea", true, Parameters.kParACIRoomRealArea, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("d6040628-82e4-4094-b99c-68cae7133906");
				paramDefShared[Culture.kGerman] = new Guid("6c9f5e17-8c7c-4dcc-8bee-bd54f8221d8a");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomAccountability", true, Parameters.kParACLRoomAccountability, 0, paramDefGroup, true, ParameterType.Integer, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// This definition has the same name as the accountability definition of the first
			// group but a different identifier and different GUIDs, so the name alone does not
			// distinguish the two.
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("207ba33c-2d0a-4c7c-987a-4b0b8c6d93c3");
				paramDefShared[Culture.kGerman] = new Guid("45d82510-3043-4c3c-9742-d758b8b8453f");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomCategory", true, Parameters.kParACLRoomCategory, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// Like accountability, the room category is registered twice: once in the module's own
			// group and once here with a kParACL identifier.
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("72020165-d228-4cb9-8616-172d2c17085b");
				paramDefShared[Culture.kGerman] = new Guid("700c0326-2531-4f02-933c-709ef841b6f6");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomUseTypeDIN277_2", true, Parameters.kParACLRoomUseTypeDIN277_2, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("fdfd2978-8bc0-4371-b5d0-ee951a34930f");
				paramDefShared[Culture.kGerman] = new Guid("eb592aa8-fb03-4bb5-acd2-8c3c05ce0a19");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomNFADivisionDIN277_2", true, Parameters.kParACLRoomNFADivisionDIN277_2, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("aa381282-397b-427a-aaf5-371a55d5f4a8");
				paramDefShared[Culture.kGerman] = new Guid("c08b297f-7b28-4be3-8d6f-41c7842f8e7c");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomAreaTypeDIN277_1", true, Parameters.kParACLRoomAreaTypeDIN277_1, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("24f42391-9610-4313-8a56-328bddd797a5");
				paramDefShared[Culture.kGerman] = new Guid("c501c37f-bd78-4ed8-ae4a-91affb83b38d");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared(pModuleResourceManager.getString("ParamRoomVersion"), false, Parameters.kParACLRoomVersion, 0, paramDefGroup, false, ParameterType.Integer, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// The version name is read from the kDrxBase_Project resources. The definition is
			// integer-typed and both its flags are false.
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("be5261b7-d470-48e1-9a36-4bf7e9616f8b");
				paramDefShared[Culture.kGerman] = new Guid("d287c1fb-7466-44bf-b12d-5f0ef230cfd8");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomCircumference", true, Parameters.kParACLRoomCircumference, 0, paramDefGroup, true, ParameterType.Length, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("0a8255df-f06d-4b77-8a98-f2712862536c");
				paramDefShared[Culture.kGerman] = new Guid("29475950-231d-43fd-b75c-16ef98df8983");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomRange", true, Parameters.kParACLRoomRange, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("559becf4-b54a-443c-ac8f-8b87eaa2ceba");
				paramDefShared[Culture.kGerman] = new Guid("766d4168-f356-4f13-abc8-af6029bd0b43");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomUnfinishedArea", true, Parameters.kParACLRoomUnfinishedArea, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("357ed8f6-16d9-490f-a85c-3a86c31e08b5");
				paramDefShared[Culture.kGerman] = new Guid("61ba0f9a-c249-422b-839d-706084f68bd5");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomLivingArea", true, Parameters.kParACLRoomLivingArea, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("cb5b75fb-e228-434d-8a66-1062feb70325");
				paramDefShared[Culture.kGerman] = new Guid("de920e21-2219-4364-8b5c-473a329dc49b");
			}
			// -------------

			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomReductionType", true, Parameters.kParACLRoomReductionType, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("686f9809-a4e1-4426-ad80-99e5bcec14b2");
				paramDefShared[Culture.kGerman] = new Guid("922cade0-5061-4d24-9ea6-8daae740051d");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomProportionalReduction", true, Parameters.kParACLRoomProportionalReduction, 0, paramDefGroup, true, ParameterType.Number, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("0b6f921b-c94e-488a-bde0-4dc4145006c7");
				paramDefShared[Culture.kGerman] = new Guid("210213af-98a4-4876-80e1-78898c00b355");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ParamRoomFixedReductionGlobal", true, Parameters.kParACLRoomFixedReductionGlobal, 0, paramDefGroup, true, ParameterType.Length, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("6e2fe245-0646-4ad8-bece-6ada9de59061");
				paramDefShared[Culture.kGerman] = new Guid("3cb8d73d-bcf6-419b-80ce-c604a6d74fac");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("AreaCalculationBuildNumber", false, Parameters.kParACLAreaCalculationBuildNumber, 0, paramDefGroup, false, ParameterType.Text, BuiltInCategory.OST_ProjectInformation, ref paramDefShared);
			// The project information text definitions of this group (options, build number,
			// project vars and output selection) each use one GUID for both cultures.
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("a7f99267-364c-46a0-9bb4-1809866789f6");
				paramDefShared[Culture.kGerman] = new Guid("a7f99267-364c-46a0-9bb4-1809866789f6");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("HeightUnderRoofLineIds", false, Parameters.kParACLRoomHeightUnderRoofLineIds, 0, paramDefGroup, false, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("006ff4f0-3bbc-435d-bdf1-9d234d2baec7");
				paramDefShared[Culture.kGerman] = new Guid("006ff4f0-3bbc-435d-bdf1-9d234d2baec7");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("RoomExtendedData", false, Parameters.kParACLRoomExtendedData, 0, paramDefGroup, false, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// Here RoomExtendedData is a shared text definition with a single GUID for both
			// cultures, whereas the first group registers the same name as an extended definition.
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("fa04de3f-1233-476e-8c90-6ed92ca1de18");
				paramDefShared[Culture.kGerman] = new Guid("fa04de3f-1233-476e-8c90-6ed92ca1de18");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("AreaCalculationProjectVars", false, Parameters.kParACLProjProjectVars, 0, paramDefGroup, false, ParameterType.Text, BuiltInCategory.OST_ProjectInformation, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("2d11a549-faa1-41fc-a42b-0af46d9ab512");
				paramDefShared[Culture.kGerman] = new Guid("2d11a549-faa1-41fc-a42b-0af46d9ab512");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("AreaOutputSelectionData", false, Parameters.kParACLProjAreaOutputSelectionData, 0, paramDefGroup, false, ParameterType.Text, BuiltInCategory.OST_ProjectInformation, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("baf9ce34-654f-486d-b7aa-3950982db6cc");
				paramDefShared[Culture.kGerman] = new Guid("baf9ce34-654f-486d-b7aa-3950982db6cc");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("HeightUnderRoofStairData", false, Parameters.kParACLHeightUnderRoofStairData, 0, paramDefGroup, false, ParameterType.Text, BuiltInCategory.OST_Lines, ref paramDefShared);
			// In this group the stair data on lines uses one GUID for both cultures, unlike its
			// counterpart in the first group.
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("32bcc0d8-07e6-4156-9228-55dc5eab4d9a");
				paramDefShared[Culture.kGerman] = new Guid("32bcc0d8-07e6-4156-9228-55dc5eab4d9a");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared(pModuleResourceManager.getString("ParamRoomRedundant"), false, Parameters.kParACLRoomRedundant, 0, paramDefGroup, false, ParameterType.Text, BuiltInCategory.OST_Rooms, ref paramDefShared);
			// The redundant-room name again comes from the project resources, so this and the
			// first group's redundant definition share their localised name but not their
			// identifiers or GUIDs.
			if (paramDefShared != null)
			{
				paramDefShared.CanCreateSharedParameterDefinition = false;
				paramDefShared[Culture.kNeutral] = new Guid("55788066-7bf8-42b3-8ab7-9ba2ae160a23");
				paramDefShared[Culture.kGerman] = new Guid("ea32d9ca-025e-4a26-9379-32a071f4ea8f");
			}
			// -------------
			// to store the argument that are passed from the area tag to the text note representing this tag (atm. applied for the tags of AC modul rooms only)
			paramDefArray.addParameterDefinitionExtended("GenericAnnotationExtendedData", Parameters.kParACLGenericAnnotation, paramDefGroup, BuiltInCategory.OST_GenericAnnotation, ref paramDefExtended);
			// Both settings are applied only when the add call left a definition in
			// paramDefExtended. FirstParameterNameSuffixIs1 is set on this definition alone.
			if (paramDefExtended != null)
			{
				paramDefExtended.CanCreateSharedParameterDefinition = false;
				paramDefExtended.FirstParameterNameSuffixIs1 = true;
			}
			// -------------
			// -------------

			// ***  parameters of the schedules ***
			// ParamGroupAreabookSchedule
			DrxParametersManager.instance().ParameterDefinitionGroupArray.createGroup(ParameterGroups.kAreabookSchedule, "ParamGroupAreabookSchedule", out paramDefGroup);
			// createGroup returns the schedule group under kAreabookSchedule through the out
			// argument. If that yields null, registration stops and none of the schedule
			// definitions are added.
			if (paramDefGroup == null)
				return ResultStatus.kInvalidData;

			// Subcategory
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_Subcategory", true, Parameters.kABSubcategory, 0, paramDefGroup, true, ParameterType.Integer, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// Each schedule definition below is bound to OST_SpecialityEquipment and gets
			// RevitParameterGroup PG_DATA inside its null check, before its GUIDs are set.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("6ead4e1f-0e16-450e-94ca-1862d5b2e5bd");
				paramDefShared[Culture.kGerman] = new Guid("e5544868-15fe-4f34-be43-3c363e52781f");
			}

			// Area group
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomID", true, Parameters.kABRoomID, 0, paramDefGroup, true, ParameterType.Integer, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// Identifiers in this group are integer-typed (room, room group, subarea and subarea
			// element ids), while names, numbers and levels are text.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("70546a10-d2f9-4013-96eb-32fff5f66fcf");
				paramDefShared[Culture.kGerman] = new Guid("a24567d7-e2b5-472a-b6dc-6a87519da1f8");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_Comments", true, Parameters.kABComments, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("e5c3a5c4-1dea-4cfa-b2cb-f9a5334ab3c4");
				paramDefShared[Culture.kGerman] = new Guid("dc1a5e3f-af95-4615-b48b-81cd93e991dd");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomName", true, Parameters.kABRoomName, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("11315806-14b4-4184-a8f3-0c2dbbb65d1a");
				paramDefShared[Culture.kGerman] = new Guid("9b40d3b4-c677-4477-ab69-634a590657a2");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomNumber", true, Parameters.kABRoomNumber, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("e20fc09c-f446-44e5-aa65-ec92ae644848");
				paramDefShared[Culture.kGerman] = new Guid("61128d25-73d8-4016-aaa1-a3ecb3ba3e29");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomLevel", true, Parameters.kABRoomLevel, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("b791ed95-b9cc-4a48-95d9-8c4a0daf996f");
				paramDefShared[Culture.kGerman] = new Guid("17435235-8f65-4cac-8e97-c7253711ae10");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomGroupID", true, Parameters.kABRoomGroupID, 0, paramDefGroup, true, ParameterType.Integer, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// The room group id is integer-typed, whereas the host room group id further down is a
			// text definition.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("68ac8d12-ddda-422b-a49b-833f03f831d2");
				paramDefShared[Culture.kGerman] = new Guid("de83e821-d03e-4c7b-bc55-f9badff4aa6f");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomGroupName", true, Parameters.kABRoomGroupName, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("f4390ca3-ae6e-459c-bc81-72176aed1764");
				paramDefShared[Culture.kGerman] = new Guid("b717d83d-bd5f-4c67-976b-45505abe7294");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomGroupNumber", true, Parameters.kABRoomGroupNumber, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("ba692af0-b94a-4292-92c3-ac5a895e755b");
				paramDefShared[Culture.kGerman] = new Guid("8daf251d-55fe-4c34-ac6a-bb4eaa0b5f64");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomGroupLevel", true, Parameters.kABRoomGroupLevel, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("33b3e3b1-776a-4e6b-a0fd-89c414afebd9");
				paramDefShared[Culture.kGerman] = new Guid("0ab1a098-b4f5-45b9-aa51-23be0738a7c4");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_HostRoomGroupID", true, Parameters.kABHostRoomGroupID, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// The host room group id, name, number and level mirror the four room group
			// definitions above, but all four are text.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("d7aa4cd0-b592-4495-900a-12baa56bfecc");
				paramDefShared[Culture.kGerman] = new Guid("34adaa79-990d-4655-bc94-cec6cb6321ed");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_HostRoomGroupName", true, Parameters.kABHostRoomGroupName, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("4734ea4d-9494-4b91-9be0-e4872bec8481");
				paramDefShared[Culture.kGerman] = new Guid("e456563c-596f-420e-8f8e-58ff942ccc40");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_HostRoomGroupNumber", true, Parameters.kABHostRoomGroupNumber, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("a7490f98-e198-4ee3-a459-afc5db0b684c");
				paramDefShared[Culture.kGerman] = new Guid("1e9391ab-da16-4200-be1e-cb6f9b37d06e");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_HostRoomGroupLevel", true, Parameters.kABHostRoomGroupLevel, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("d4cf3d98-6ef3-4d69-87db-d26162f5f076");
				paramDefShared[Culture.kGerman] = new Guid("1559c221-26e0-4e3d-88c7-0e7e3d873a00");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_SubareaID", true, Parameters.kABSubareaID, 0, paramDefGroup, true, ParameterType.Integer, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// Subarea id and subarea element id are integer-typed; the subarea name, element and
			// type that follow are text.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("bd8f0057-7abd-4494-8828-f669b62d3488");
				paramDefShared[Culture.kGerman] = new Guid("da601a5d-c04c-4bef-ab1f-f1a50086fbb4");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_SubareaElementID", true, Parameters.kABSubareaElementID, 0, paramDefGroup, true, ParameterType.Integer, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("e52b2efa-7be8-4fe7-acbb-14159aa0aa18");
				paramDefShared[Culture.kGerman] = new Guid("03af9da0-7dc8-4501-8fef-f537c12cb0da");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_SubareaName", true, Parameters.kABSubareaName, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("518e2bf6-bc57-465d-bdc3-5f46b2846814");
				paramDefShared[Culture.kGerman] = new Guid("a95a719f-9eb8-40af-9313-730ab2d3802b");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_SubareaElement", true, Parameters.kABSubareaElement, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("de5133b2-95ae-421f-92a9-58e59ca864fc");
				paramDefShared[Culture.kGerman] = new Guid("0826d18b-f243-4b3f-9ea3-44ff689dbd0b");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_SubareaType", true, Parameters.kABSubareaType, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("f1aa574d-358b-411f-8eb4-a101e9344a5f");
				paramDefShared[Culture.kGerman] = new Guid("32174b4d-30b5-4e6a-95cb-057e657bf435");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_Attached", true, Parameters.kABAttached, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("94bcdacf-a8d7-4c6f-8f0e-51fb8f70d4a9");
				paramDefShared[Culture.kGerman] = new Guid("c71da4bc-fc41-4aeb-a116-fbd8bb2ed098");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_LivingArea", true, Parameters.kABLivingArea, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// Living, real and unfinished area are area-typed schedule values, matching the
			// area-typed room definitions of the first two groups.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("bee2b7cd-7150-4d6f-baea-c11427d9278e");
				paramDefShared[Culture.kGerman] = new Guid("fbc28dbd-4ada-4a2d-8f2d-458a5a8822b4");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RealArea", true, Parameters.kABRealArea, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("A1D5AFF0-14E6-11E1-A494-FADF4724019B");
				paramDefShared[Culture.kGerman] = new Guid("01bcfd43-1c21-485e-b2b7-2891f85ff8d3");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_UnfinishedArea", true, Parameters.kABUnfinishedArea, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("07c1daca-10ec-457d-b165-0da66a9eab5e");
				paramDefShared[Culture.kGerman] = new Guid("04688f4b-6dc2-4479-afc7-69a1ed81b9cd");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_Label", true, Parameters.kABLabel, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("5dbe01f8-e3a3-48a6-bb68-6a49366c7566");
				paramDefShared[Culture.kGerman] = new Guid("041270bd-8991-40f7-8008-998534ac862c");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomType", true, Parameters.kABRoomType, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("f2703128-fdd8-4baf-ad67-e21807b5e5b3");
				paramDefShared[Culture.kGerman] = new Guid("5a4f53fe-3a25-4c3c-b58f-a2ebaf8d2fef");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomCalculationFactor", true, Parameters.kABRoomCalculationFactor, 0, paramDefGroup, true, ParameterType.Integer, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// The room calculation factor and the proportional reduction below are integers, and
			// the fixed reduction is length-typed.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("f7b3bd51-849a-4cb0-b004-ee1f4885c2e6");
				paramDefShared[Culture.kGerman] = new Guid("02f7d0c9-8458-41d3-8fae-3b3fffaf3a2a");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomReductionType", true, Parameters.kABRoomReductionType, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("e8c517cc-f8ec-4a92-a0e9-78ccf463dd27");
				paramDefShared[Culture.kGerman] = new Guid("d50b6f32-4a07-48df-8e52-09fab7418af7");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomReductionProportional", true, Parameters.kABRoomReductionProportional, 0, paramDefGroup, true, ParameterType.Integer, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("fc4e2d78-a8bb-49b9-b313-2f0104ddcf59");
				paramDefShared[Culture.kGerman] = new Guid("b157e8e6-c4cf-461b-9be3-97096f0da8f0");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomReductionFixed", true, Parameters.kABRoomReductionFixed, 0, paramDefGroup, true, ParameterType.Length, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("6fbd2027-a794-4fbb-9c01-7245b245e697");
				paramDefShared[Culture.kGerman] = new Guid("88e9e6c1-7c5d-40c7-bb39-5884851c3138");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_SubareaSign", true, Parameters.kABSubareaSign, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("0f8a2a84-9c75-459c-8a32-121271a5beab");
				paramDefShared[Culture.kGerman] = new Guid("86e5dd93-7c11-4dd5-a153-6c6b88da5a19");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_SubareaSignID", true, Parameters.kABSubareaSignID, 0, paramDefGroup, false, ParameterType.Integer, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// This definition passes false as its second boolean flag, while every other schedule
			// definition in this group passes true.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("bc326b4b-7b43-4d06-a9db-6e7fd67f88f8");
				paramDefShared[Culture.kGerman] = new Guid("fef407a0-247e-463b-9033-bc58ca42ce0f");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_SubareaFactor", true, Parameters.kABSubareaFactor, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// The subarea factor and subarea fixed reduction are text, unlike the room-level
			// proportional and fixed reductions above, which are integer and length.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("2a85234b-99cc-4926-9558-be91d5949aae");
				paramDefShared[Culture.kGerman] = new Guid("d36791ea-5274-462e-b437-ea00782bbb47");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_SubareaFixedReduction", true, Parameters.kABSubareaFixedReduction, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("25ae482b-87da-4600-83c0-8301d95d84e6");
				paramDefShared[Culture.kGerman] = new Guid("39369432-cc9f-404c-8474-7f3c93518f19");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_SubareaDissection", true, Parameters.kABSubareaDissection, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("32632a13-7bef-4349-b56f-023654f48101");
				paramDefShared[Culture.kGerman] = new Guid("b7199e11-ca7e-4934-8c82-3efb44e5afe6");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_Circumference", true, Parameters.kABCircumference, 0, paramDefGroup, true, ParameterType.Length, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// The circumference is the second length-typed schedule definition after the room
			// fixed reduction.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("afa4cd9b-81a9-419a-abf8-2e656b6b9ab6");
				paramDefShared[Culture.kGerman] = new Guid("6d194028-d572-4f97-911d-d13e00007f4a");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaName", true, Parameters.kABFloorAreaName, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// The floor area name, type, level and sign are text; the GFA, CFA and NFA values
			// after them are area-typed.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("0681e636-83cc-4787-ab33-8ec10dc8f6b6");
				paramDefShared[Culture.kGerman] = new Guid("57aa03cb-af26-4c93-9c3b-1bf886690a95");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaType", true, Parameters.kABFloorAreaType, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("fc9561d2-bfe3-4fa6-9a80-88095f4457db");
				paramDefShared[Culture.kGerman] = new Guid("23f73621-8023-4a57-967a-f4c2ee67817a");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaLevel", true, Parameters.kABFloorAreaLevel, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("78188451-fe84-4c39-9d12-f87d03de0709");
				paramDefShared[Culture.kGerman] = new Guid("dadc43c7-09bb-4c9a-be14-0d1912a084f3");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaSign", true, Parameters.kABFloorAreaSign, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("158914c9-52a5-40ae-a453-ea7320b5d950");
				paramDefShared[Culture.kGerman] = new Guid("031f7ec0-1ead-433b-89fd-adbb4be4f8ca");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaGFA", true, Parameters.kABFloorAreaGFA, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("146065dd-9dcb-40ff-a427-6f96f66eda3a");
				paramDefShared[Culture.kGerman] = new Guid("73bc74b5-b416-4cec-965b-4f61ed5395dd");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaCFA", true, Parameters.kABFloorAreaCFA, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("ae896749-6275-4724-9cd3-e31407a489ab");
				paramDefShared[Culture.kGerman] = new Guid("8a9392c7-4847-4f8c-adfb-2232d88dbc76");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaNFA", true, Parameters.kABFloorAreaNFA, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kNeutral] = new Guid("be2827be-b0c5-4585-b6d6-06eb7bcbc4e0");
				paramDefShared[Culture.kGerman] = new Guid("d33736ed-6970-4297-ad83-163263f88682");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomSector", true, Parameters.kABRoomSector, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// From the room sector to the end of the method, the schedule definitions carry only a
			// German GUID.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("7b02232b-2b55-4443-be9d-a504a7095bb1");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomUsageTypeDIN277-1", true, Parameters.kABRoomUsageTypeDIN2771, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("1382ef9d-2740-4515-82c7-a9f50a1e60d7");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomUsageGroupDIN277-2", true, Parameters.kABRoomUsageGroupDIN2772, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("39c2c3c5-c43b-4337-b9d7-300a5dc4b05d");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomNFADivisionDIN277-2", true, Parameters.kABRoomNFADivisionDIN2772, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("c0b1bae0-9ad8-4fdc-8f4c-da5c42869d57");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_SubareaHeight", true, Parameters.kABSubareaHeight, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// The subarea height is registered as text, not as a length.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("1430c416-6aa8-4cab-9bd9-f2d73073b340");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaGFASectorA", true, Parameters.kABFloorAreaGFAa, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// Sectors A, B and C are registered for GFA, CFA and NFA, nine area-typed definitions
			// in all.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("6c1466f2-9240-48e7-b8e4-b1381cf51ab0");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaGFASectorB", true, Parameters.kABFloorAreaGFAb, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("99e99972-e970-4498-8857-1778ff2e96bb");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaGFASectorC", true, Parameters.kABFloorAreaGFAc, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("bc28df95-72c3-40d1-a5cb-1961095d43e1");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaCFASectorA", true, Parameters.kABFloorAreaCFAa, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("774caaf2-91de-4d41-bb1b-4b8b244996b0");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaCFASectorB", true, Parameters.kABFloorAreaCFAb, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("ffc053d6-6ba9-4ffb-9b3c-1a90bfdd2126");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaCFASectorC", true, Parameters.kABFloorAreaCFAc, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("f03fa739-5f34-438b-9790-c451fb452305");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaNFASectorA", true, Parameters.kABFloorAreaNFAa, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("fa6f5cb4-8b08-4db6-bae9-8534f8e93b09");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaNFASectorB", true, Parameters.kABFloorAreaNFAb, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("277cc365-503e-4214-a972-0dd7a66d2c83");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaNFASectorC", true, Parameters.kABFloorAreaNFAc, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("4c94451f-c2fc-4b80-be12-03024e8ab67d");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_NetAreaDIN277_2016", true, Parameters.kABNetAreaDIN277_2016, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// The DIN 277-2016 net area is area-typed; the subdivision, area type and enclosure
			// that follow are text.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("66D284F5-DB5B-4FA4-B0FD-29B70101E67B");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomNRASubdivisionDIN277_2016", true, Parameters.kABRoomNRASubdivisionDIN277_2016, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("027A33EC-B669-4E71-A849-C65F46EAC4BB");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomAreaTypeDIN277_2016", true, Parameters.kABRoomAreaTypeDIN277_2016, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("6C55B9AE-C924-41F2-AACC-F3C9A9DC204E");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_RoomEnclosureDIN277_2016", true, Parameters.kABRoomEnclosure, 0, paramDefGroup, true, ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("42A97A61-10DB-4F7F-9B26-32ED7D7EF6B8");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaGFARegularCaseRDIN277-2016", true, Parameters.kABFloorAreaGFARegularCaseR, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			// Regular case R and special case S variants follow for GFA, CFA and NRA, with the
			// plain NRA total between them: seven area-typed definitions.
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("9E6927A8-8CD6-4457-917E-5B43E1825BAA");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaGFASpecialCaseSDIN277-2016", true, Parameters.kABFloorAreaGFASpecialCaseS, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("413F7E10-DC3D-4DD6-B0A4-4714E25D3B79");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaCFARegularCaseRDIN277-2016", true, Parameters.kABFloorAreaCFARegularCaseR, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("38EC3A96-1B95-4F57-B322-A00035F442AE");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaCFASpecialCaseSDIN277-2016", true, Parameters.kABFloorAreaCFASpecialCaseS, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("354BFB0E-4DC9-4A2A-9F5F-410C79610ADB");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaNRADIN277-2016", true, Parameters.kABFloorAreaNRA, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("973BBD30-0A44-4919-AB50-EEBCEB284C14");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaNRARegularCaseRDIN277-2016", true, Parameters.kABFloorAreaNRARegularCaseR, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				paramDefShared[Culture.kGerman] = new Guid("9ED74EFC-F13D-4E39-BE82-0F41F1BDF91A");
			}
			// -------------
			paramDefArray.addParameterDefinitionShared("ScheduleParam_AB_FloorAreaNRASpecialCaseSDIN277-2016", true, Parameters.kABFloorAreaNRASpecialCaseS, 0, paramDefGroup, true, ParameterType.Area, BuiltInCategory.OST_SpecialityEquipment, ref paramDefShared);
			if (paramDefShared != null)
			{
				paramDefShared.RevitParameterGroup = BuiltInParameterGroup.PG_DATA; //-5000166;  // this param will be add to the PG_Data group && is applyed to all elements
				// This is the last definition; reaching the end of the list returns kOk.
				paramDefShared[Culture.kGerman] = new Guid("AAEC2827-CBB3-4455-B1FC-F8893FD3983D");
			}
			// -------------
			// -------------

			return ResultStatus.kOk;
		}
		/// <summary>
		/// Retranslates after a language switch. UI strings are reset, the area calculation type
		/// dictionary gets a new default item name, and the panel found on the tab under the stored
		/// ribbonName gets its name, title and items retranslated. If a resource manager is
		/// missing, it returns kInvalidData, but the dictionary has already been updated by then.
		/// </summary>
		public override ResultStatus UILanguageChanged()
		{
			System.Collections.Generic.List<string> stringsToInitialize_ = new System.Collections.Generic.List<string>();

			// In case language is changed several times, the resources need to be updated reloaded
			DrxUiStringResources.resetStrings();

			// translate area calculation type default item name
			DrxDictionaryAreaCalculationType AreaCalculationType = DrxDictionaryManager.instance().getDictionary("JALRANIX_DICTIONARY_AREA_CALCULATION_TYPE") as DrxDictionaryAreaCalculationType;
			// If no dictionary of that type is registered, the cast yields null and the default
			// item name stays unchanged.
			if (AreaCalculationType != null)
				AreaCalculationType.DefaultItemName = DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationType_DefaultDictionaryItemName);


			DrxResourceManager pModuleResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
			// Only the module manager without an assembly argument is checked here;
			// translateRibbonItem fetches and checks its own pair again for each item.
			if (pModuleResourceManager == null)
				return ResultStatus.kInvalidData;
			DrxResourceManager pStartupResourceManager = DrxResourceManagerProvider.getStartupResourceManager(Modules.kAreaCalculationInternational);
			if (pStartupResourceManager == null)
				return ResultStatus.kInvalidData;
			// The tab name is read under the same key that OnStartup used to create the panel.
			String TabJalranix = pStartupResourceManager.getString("RibbonTabQuantification");

			// Panels are matched by ribbonName, the name the panel carries now, not by the newly
			// translated one. Example: a panel created as A, with the new language yielding B, is
			// found as A, renamed to B, and B is stored so the next change looks for B.
			foreach (RibbonPanel rbnPanel in DrxContext.currentContext().GetRibbonPanels(TabJalranix))
			{
				// Null entries on the tab are skipped without ending the loop.
				if (rbnPanel == null)
					continue;

				// check if the panel is created by this app
				if (ribbonName == rbnPanel.Name)
				{
					String translated_ribbonName = pModuleResourceManager.getString("RibbonPannelAppName");

					// change the name of the panel
					ribbonName = translated_ribbonName;
					rbnPanel.Name = translated_ribbonName;
					// ribbonName is updated before Title is assigned, so the title receives the
					// translated name as well.
					rbnPanel.Title = ribbonName;

					// change the item name
					IList<RibbonItem> rbnItms = rbnPanel.GetItems();
					// Items are translated one by one. Null items are skipped, and the statuses
					// returned by translateRibbonItem are ignored.
					if (rbnItms != null)
						foreach (RibbonItem rbnItm in rbnItms)
						{
							if (rbnItm == null)
								continue;

							translateRibbonItem(rbnItm);
						}
				}
			}

			// Also returns kOk when no panel on the tab matched ribbonName.
			return ResultStatus.kOk;
		}

		public override DrxInternationalizationManager getInternationalizationManager()
		{
			// Returns the same singleton that commandEnded resets at the end of each command.
			return DrxAreaCalculationInternationalizationManager.instance();
		}

		public override ResultStatus checkFamilyFiles()
		{
			// Delegates the family file check to DrxAreasPrompt with all three flags false and
			// returns its status unchanged.
			return DrxAreasPrompt.checkFamilyFiles(false, false, false);
		}

		//
		// Static methods
		//
		static public DrxAreaCalculationApp getApplication()
		{
			// Null until OnStartup has run; it is set there and left unchanged by OnShutdown.
			return mApplication;
		}

		//
		// Protected methods
		//
		protected ResultStatus translateRibbonItem(RibbonItem rbnItm)
		{
			// check the parameters
			if (rbnItm == null)
				return ResultStatus.kInvalidData;

			// Sets text, tooltip, long description and both images of one ribbon item from the
			// module's resources. Push buttons are told apart by class name, pulldown and split
			// buttons by their name, and the buttons inside pulldown and split buttons are handled
			// by recursion.
			DrxResourceManager moduleResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational, System.Reflection.Assembly.GetExecutingAssembly());
			// This second manager, obtained without an assembly argument, serves only the language
			// change button; all other keys come from the manager bound to this assembly.
			DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);

			// Both managers must exist even for items that use only one of them; otherwise
			// kInvalidData is returned and the item is left untouched.
			if (moduleResourceManager == null)
				return ResultStatus.kInvalidData;
			if (resourceManager == null)
				return ResultStatus.kInvalidData;


			// Item types other than push, pulldown and split buttons skip all branches and return
			// kOk unchanged.
			if (rbnItm.ItemType == RibbonItemType.PushButton)
			{
				PushButton rbnItmBtn = rbnItm as PushButton;
				// Class names are compared in full, namespace included, as OnStartup builds them.
				// A push button whose class matches no branch keeps its current texts and images.
				if (rbnItmBtn == null)
					return ResultStatus.kInvalidData;

				// change the tooltips and icons

				if (rbnItmBtn.ClassName == "Jalranix.DrxApplication.DrxRoomEditCmd")
				{
					// Each branch reads the keys suffixed Lvl1, Lvl2 and Lvl3 for text, tooltip
					// and long description, plus a small and a large bitmap.
					rbnItmBtn.ItemText = moduleResourceManager.getString("MNU_ROOM_EDIT_Lvl1");
					rbnItmBtn.ToolTip = moduleResourceManager.getString("MNU_ROOM_EDIT_Lvl2");
					rbnItmBtn.LongDescription = moduleResourceManager.getString("MNU_ROOM_EDIT_Lvl3");
					rbnItmBtn.Image = moduleResourceManager.getBitmap("Ribbon_RoomEdit");
					rbnItmBtn.LargeImage = moduleResourceManager.getBitmap("Ribbon_RoomEdit_Large");
				}
				else if (rbnItmBtn.ClassName == "Jalranix.DrxApplication.DrxFloorAreaAddCmd")
				{
					rbnItmBtn.ItemText = moduleResourceManager.getString("MNU_FLOORAREA_ADD_Lvl1");
					rbnItmBtn.ToolTip = moduleResourceManager.getString("MNU_FLOORAREA_ADD_Lvl2");
					rbnItmBtn.LongDescription = moduleResourceManager.getString("MNU_FLOORAREA_ADD_Lvl3");
					rbnItmBtn.Image = moduleResourceManager.getBitmap("Ribbon_FloorArea");
					rbnItmBtn.LargeImage = moduleResourceManager.getBitmap("Ribbon_FloorArea_Large");
				}
				else if (rbnItmBtn.ClassName == "Jalranix.DrxApplication.DrxAreaCalculationOptionsCmd")
				{
					rbnItmBtn.ItemText = moduleResourceManager.getString("MNU_AREA_CalcOpt_Lvl1");
					rbnItmBtn.ToolTip = moduleResourceManager.getString("MNU_AREA_CalcOpt_Lvl2");
					rbnItmBtn.LongDescription = moduleResourceManager.getString("MNU_AREA_CalcOpt_Lvl3");
					rbnItmBtn.Image = moduleResourceManager.getBitmap("Ribbon_CalcOpt_Small");
					rbnItmBtn.LargeImage = moduleResourceManager.getBitmap("Ribbon_CalcOpt_Large");
				}
				else if (rbnItmBtn.ClassName == "Jalranix.DrxApplication.DrxChangeUILanguageCmd")
				{
					// Only this button reads from the manager obtained without an assembly
					// argument.
					rbnItmBtn.ItemText = resourceManager.getString("MNU_AREA_ChangeUILanguage_Lvl1");
					rbnItmBtn.ToolTip = resourceManager.getString("MNU_AREA_ChangeUILanguage_Lvl2");
					rbnItmBtn.LongDescription = resourceManager.getString("MNU_AREA_ChangeUILanguage_Lvl3");
					rbnItmBtn.Image = resourceManager.getBitmap("Ribbon_ChangeUILanguage_Small");
					rbnItmBtn.LargeImage = resourceManager.getBitmap("Ribbon_ChangeUILanguage_Large");
				}
				else if (rbnItmBtn.ClassName == "Jalranix.DrxApplication.DrxAreaCalculationCmd")
				{
					// These keys are also used for the split button named
					// MNU_AREA_CALCULATION_Lvl1 further down, so both carry the same texts and
					// images.
					rbnItmBtn.ItemText = moduleResourceManager.getString("MNU_AREA_CALCULATION_Lvl1");
					rbnItmBtn.ToolTip = moduleResourceManager.getString("MNU_AREA_CALCULATION_Lvl2");
					rbnItmBtn.LongDescription = moduleResourceManager.getString("MNU_AREA_CALCULATION_Lvl3");
					rbnItmBtn.Image = moduleResourceManager.getBitmap("Ribbon_Calculations");
					rbnItmBtn.LargeImage = moduleResourceManager.getBitmap("Ribbon_Calculations_Large");
				}
				else if (rbnItmBtn.ClassName == "Jalranix.DrxApplication.DrxRoomAssignmentsEditCmd")
				{
					rbnItmBtn.ItemText = moduleResourceManager.getString("MNU_ROOM_ASSIGNEMENTS_EDIT_Lvl1");
					rbnItmBtn.ToolTip = moduleResourceManager.getString("MNU_ROOM_ASSIGNEMENTS_EDIT_Lvl2");
					rbnItmBtn.LongDescription = moduleResourceManager.getString("MNU_ROOM_ASSIGNEMENTS_EDIT_Lvl3");
					rbnItmBtn.Image = moduleResourceManager.getBitmap("Ribbon_RoomAssignementsEdit");
					rbnItmBtn.LargeImage = moduleResourceManager.getBitmap("Ribbon_RoomAssignementsEdit_Large");
				}
				else if (rbnItmBtn.ClassName == "Jalranix.DrxApplication.DrxRoomGroupAddCmd")
				{
					rbnItmBtn.ItemText = moduleResourceManager.getString("MNU_ROOMGROUP_ADD_Lvl1");
					rbnItmBtn.ToolTip = moduleResourceManager.getString("MNU_ROOMGROUP_ADD_Lvl2");
					rbnItmBtn.LongDescription = moduleResourceManager.getString("MNU_ROOMGROUP_ADD_Lvl3");
					rbnItmBtn.Image = moduleResourceManager.getBitmap("Ribbon_RoomGroupAdd");
					rbnItmBtn.LargeImage = moduleResourceManager.getBitmap("Ribbon_RoomGroupAdd_Large");
				}
				else if (rbnItmBtn.ClassName == "Jalranix.DrxApplication.DrxRoomGroupEditCmd")
				{
					rbnItmBtn.ItemText = moduleResourceManager.getString("MNU_ROOMGROUP_EDIT_Lvl1");
					rbnItmBtn.ToolTip = moduleResourceManager.getString("MNU_ROOMGROUP_EDIT_Lvl2");
					rbnItmBtn.LongDescription = moduleResourceManager.getString("MNU_ROOMGROUP_EDIT_Lvl3");
					rbnItmBtn.Image = moduleResourceManager.getBitmap("Ribbon_RoomGroupEdit");
					rbnItmBtn.LargeImage = moduleResourceManager.getBitmap("Ribbon_RoomGroupEdit_Large");
				}
				else if (rbnItmBtn.ClassName == "Jalranix.DrxApplication.DrxAreaToggleIDsCmd")
				{
					rbnItmBtn.ItemText = moduleResourceManager.getString("MNU_HideShow_IDs_Lvl1");
					rbnItmBtn.ToolTip = moduleResourceManager.getString("MNU_HideShow_IDs_Lvl2");
					rbnItmBtn.LongDescription = moduleResourceManager.getString("MNU_HideShow_IDs_Lvl3");
					rbnItmBtn.Image = moduleResourceManager.getBitmap("Ribbon_ToggleAreaBookIDs_Small");
					rbnItmBtn.LargeImage = moduleResourceManager.getBitmap("Ribbon_ToggleAreaBookIDs_Large");
				}
			}
			else if (rbnItm.ItemType == RibbonItemType.PulldownButton)
			{
				PulldownButton rbnItmBtn = rbnItm as PulldownButton;

				// A failed cast returns kInvalidData before any text is changed.
				if (rbnItmBtn == null)
					return ResultStatus.kInvalidData;

				// change the tooltips and icons
				if (rbnItmBtn.Name == "MNU_ROOM_GROUP_Lvl1")
				{
					// The pulldown's own texts change only when its name is MNU_ROOM_GROUP_Lvl1;
					// its sub-items are translated in any case.
					rbnItmBtn.ItemText = moduleResourceManager.getString("MNU_ROOM_GROUP_Lvl1");
					rbnItmBtn.ToolTip = moduleResourceManager.getString("MNU_ROOM_GROUP_Lvl2");
					rbnItmBtn.LongDescription = moduleResourceManager.getString("MNU_ROOM_GROUP_Lvl3");
					rbnItmBtn.Image = moduleResourceManager.getBitmap("Ribbon_RoomGroup");
					rbnItmBtn.LargeImage = moduleResourceManager.getBitmap("Ribbon_RoomGroup_Large");
				}

				// change the item Subs
				IList<PushButton> rbnSubItms = rbnItmBtn.GetItems();
				// A null sub-item list returns kInvalidData, but the pulldown texts set above
				// remain in place.
				if (rbnSubItms == null)
					return ResultStatus.kInvalidData;
				foreach (RibbonItem rbnSubItm in rbnSubItms)
				{
					if (rbnSubItm == null)
						continue;

					// The sub-items are push buttons, so each recursive call ends in the push
					// button branch; their statuses are not collected.
					translateRibbonItem(rbnSubItm);
				}
			}
			else if (rbnItm.ItemType == RibbonItemType.SplitButton)
			{
				SplitButton rbnItmBtn = rbnItm as SplitButton;
				if (rbnItmBtn == null)
					return ResultStatus.kInvalidData;

				// change the tooltips and icons
				if (rbnItmBtn.Name == "MNU_AREA_CALCULATION_Lvl1")
				{
					// The split button reuses the area calculation push button's keys, so text,
					// tooltips and images are identical for both.
					rbnItmBtn.ItemText = moduleResourceManager.getString("MNU_AREA_CALCULATION_Lvl1");
					rbnItmBtn.ToolTip = moduleResourceManager.getString("MNU_AREA_CALCULATION_Lvl2");
					rbnItmBtn.LongDescription = moduleResourceManager.getString("MNU_AREA_CALCULATION_Lvl3");
					rbnItmBtn.Image = moduleResourceManager.getBitmap("Ribbon_Calculations");
					rbnItmBtn.LargeImage = moduleResourceManager.getBitmap("Ribbon_Calculations_Large");
				}

				// change the item Subs
				IList<PushButton> rbnSubItms = rbnItmBtn.GetItems();
				// As for the pulldown, a null sub-item list ends with kInvalidData after the split
				// button's own texts may already have been set.
				if (rbnSubItms == null)
					return ResultStatus.kInvalidData;
				foreach (RibbonItem rbnSubItm in rbnSubItms)
				{
					if (rbnSubItm == null)
						continue;

					// Each push button inside the split button is translated by its class name
					// through the recursive call.
					translateRibbonItem(rbnSubItm);
				}
			}

			// Returned for recognised and unrecognised items alike. Only null input, a missing
			// resource manager, a failed cast or a null sub-item list produce kInvalidData.
			return ResultStatus.kOk;
		}

		//
		// Member variables
		//
		private string ribbonName = null;

		/// <summary>
		/// The static instance is set in OnStartup and returned by getApplication. The ribbonName
		/// field above holds the panel name currently shown; OnStartup writes it and
		/// UILanguageChanged replaces it.
		/// </summary>
		static DrxAreaCalculationApp mApplication = null;
	};
}
