/*
 * Hooks a room book module into Revit and into a shared framework of managers. OnStartup registers
 * the module, sets up its resource managers and builds a ribbon panel whose buttons are then
 * labelled by translateRibbonItem. registerObjects adds the module's style dictionaries, its
 * cached default styles, an event handler and a long series of parameter definitions, each given a
 * German and a neutral GUID. Around every command, commandStarted records whether the document
 * already holds room quantities work data. commandEnded clears the singleton managers and sends a
 * first-time event once that data has appeared. UILanguageChanged resets string caches and
 * relabels the panel and its nested buttons through translateRibbonItem.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;
using Jalranix.RrxUi;
using Jalranix.RrxParameters;

namespace Jalranix.RrxApplication
{
    //==========================================================================
    //==========================================================================
    //==========================================================================
    [Regeneration( RegenerationOption.Manual )]
    public class RrxRoomBookInternationalApp : RrxExternalApplication, IExternalApplication
    {
        /// <summary>
        /// Set in OnStartup; getApplication returns null before it.
        /// </summary>
        private static RrxRoomBookInternationalApp mApplication = null;

        // Does the current Revit document have work data created by the RoomQuantities module.
        private bool mbCurrentDocumentHasWorkToRoomQuantitiesModule = false;

        //----------------------------------------------------------------------
        public virtual Result OnStartup( UIControlledApplication application )
        {
            // Without a UI application there is no ribbon to build, so startup reports failure
            // before anything is registered and mApplication keeps its null value.
            if( application == null ) return Result.Failed;

            // The context is tied to the room book project and this UI application and wraps every
            // startup step. The using block disposes it on every exit path, including the early
            // Failed return after the panel lookup.
            using( RrxContext startupContext = new RrxContext( Projects.kRoomBook, application, false ) )
            {
                // Register this module with the framework; registerApplication only lists it (the
                // framework hooks the application events, and registers the module's objects as the
                // first command starts).
                mApplication = this;
                // Registration happens before resources and ribbon are set up. If the panel check
                // below returns Failed, the module is therefore already listed with the
                // application manager at that point.
                RrxApplicationManager.instance().registerApplication( this );
                // The module's resources (with its Excel output and quantities strings), the base dialog strings
                // and the project strings it reads come from this assembly; registered before the objects, whose constructors read
                // their strings.
                RrxResourceManager ibpres = RrxResourceManagerProvider.getResourceManager( Modules.kRoomBookInternational, Assembly.GetExecutingAssembly() );
                // The results of these calls are discarded. They are made so the provider holds a
                // manager for each of these modules, all read from this assembly, before any
                // object or dialog asks it for strings.
                RrxResourceManagerProvider.getResourceManager( Modules.kBaseUi, Assembly.GetExecutingAssembly() );
                RrxResourceManagerProvider.getResourceManager( Modules.kRoomBookInternational_Excel, Assembly.GetExecutingAssembly() );
                RrxResourceManagerProvider.getResourceManager( Modules.kRoomQuantities, Assembly.GetExecutingAssembly() );
                // The project resource manager comes from the common assembly rather than this
                // one. registerObjects later fetches it by module alone and returns kError if it
                // is not available.
                RrxResourceManagerProvider.getProjectResourceManager( Modules.kRrxBase_Project, RrxUtil.getCommonAssembly() );

                // The module's panel on the quantification tab, its buttons named by command class.
                RibbonPanel panel = null;
                // The order of the tests matters: ibpres is null-checked before getString is
                // called on it, and the ref panel is only examined after the lookup reports kOk.
                // UILanguageChanged later finds this panel by the internal name given here.
                if( ibpres == null || RrxUiUtil.getApplicationRibbonPannel( "RIBBON_PANEL_ROOMBOOK", ibpres.getString( "RibbonPannelTitle" ), ref panel ) != ResultStatus.kOk || panel == null )
                    return Result.Failed;

                // Every push button points at this assembly's file on disk, so each command class
                // named below has to live in this assembly.
                string path = Assembly.GetExecutingAssembly().Location;
                // The namespace plus a dot turns a short command name into the full class name
                // Revit loads. For example, "RrxCalculationStyleCmd" becomes the namespace
                // followed by ".RrxCalculationStyleCmd", and that is the ClassName
                // translateRibbonItem compares against.
                string ns = typeof( RrxRoomBookInternationalApp ).Namespace + ".";
                // Produces button data for one command class. Its internal name and its first
                // visible text are both the short command name, and the real caption, tooltip and
                // images are only set afterwards by translateRibbonItem.
                Func<string, PushButtonData> button = cmd =>
                {
                    // Arguments are internal name, text, assembly path and full class name; the
                    // name must be unique on the panel, which holds as long as each command is
                    // added once.
                    PushButtonData data = new PushButtonData( cmd, cmd, path, ns + cmd );
                    // Type.GetType with a name that has no assembly qualifier searches the calling
                    // assembly and the core library. An availability class is therefore attached
                    // only when a type named after the command plus "Availability" exists here;
                    // otherwise the button keeps Revit's default availability.
                    if( Type.GetType( ns + cmd + "Availability" ) != null )
                        data.AvailabilityClassName = ns + cmd + "Availability";
                    return data;
                };
                // The panel's layout follows this order: two push buttons, two pulldowns with two
                // entries each, then the language button.
                panel.AddItem( button( "RrxCalculationStyleCmd" ) );
                panel.AddItem( button( "RrxCalculationOptionsCmd" ) );
                // The pulldown's name doubles as its temporary text. translateRibbonItem
                // recognises it by this exact name, so a change here needs the same change there.
                PulldownButton surfMat = panel.AddItem( new PulldownButtonData( "RIBBON_RMQ_SurfMat_Lvl1", "RIBBON_RMQ_SurfMat_Lvl1" ) ) as PulldownButton;
                // Both surface material commands go under the first pulldown. Because they use the
                // same button factory, their class names match the ones translateRibbonItem
                // checks.
                surfMat.AddPushButton( button( "RrxApplyMaterialStyleCmd" ) );
                surfMat.AddPushButton( button( "RrxMaterialStyleCmd" ) );
                // A second pulldown groups the two toggle commands. Its name is again the key that
                // translateRibbonItem matches.
                PulldownButton toggleSym = panel.AddItem( new PulldownButtonData( "RIBBON_RMQ_ToggleSym_Lvl1", "RIBBON_RMQ_ToggleSym_Lvl1" ) ) as PulldownButton;
                // The quantity id and finish symbol toggles are built the same way as the other
                // buttons, with an availability class only if one exists.
                toggleSym.AddPushButton( button( "RrxCalculationToggleQIDCmd" ) );
                toggleSym.AddPushButton( button( "RrxCalculationToggleFinishSymCmd" ) );
                // The language switch button is labelled from the common base resources rather
                // than this module's strings.
                panel.AddItem( button( "RrxChangeUILanguageRBICmd" ) );

                // GetItems yields only the panel's top-level items. The pulldowns' children are
                // reached because translateRibbonItem recurses into each pulldown, so every button
                // gets its caption.
                foreach( RibbonItem item in panel.GetItems() )
                    translateRibbonItem( item );
            }
            // Reached only when the panel was found and filled.
            return Result.Succeeded;
        }

        //----------------------------------------------------------------------
        public virtual Result OnShutdown( UIControlledApplication application )
        {
            // Unregister this module.
            RrxApplicationManager.instance().unregisterApplication( this );

            // Returns Succeeded after unregistering and does not test the application argument,
            // unlike OnStartup.
            return Result.Succeeded;
        }

        //----------------------------------------------------------------------
        public override ResultStatus commandStarted()
        {
            // Convert all existing standard dependent families.
            RrxMaterialsManager.instance().convertStandardDependentFamilies();

            // Check if active command belongs to this module.
            if( ( RrxExternalCommand.getActiveCommand() != null ) &&
                ( RrxExternalCommand.getActiveCommand().externalApplication() != null ) &&
                ( RrxExternalCommand.getActiveCommand().externalApplication().module() == Modules.kRoomBookInternational ) )
            {
                // Check if this document has work created by the RoomQuantities module.
                if( RrxUpdaterElementBodyData.mDefaultData != null )
                {
                    // This runs only when the active command belongs to this module and the
                    // default body data object exists. The result becomes the baseline that
                    // commandEnded compares with, so when either condition fails the previous
                    // value carries over from an earlier command.
                    bool res = RrxUpdaterElementBodyData.mDefaultData.isAvailable();
                    mbCurrentDocumentHasWorkToRoomQuantitiesModule = res;
                }

                // Check for active resource string culture sensitive resource entries.
                RrxRoomQuantityCalculationManager.instance().checkProjectResourceLanguage();
            }

            // Returns kOk for every command. The family conversion at the top of this method runs
            // whichever module the command belongs to.
            return ResultStatus.kOk;
        }

        //----------------------------------------------------------------------
        public override ResultStatus commandEnded()
        {
            // Clear internal data.
            RrxMaterialsManager.instance().reset();
            // The managers are cleared for every command that ends, before the module check. The
            // next command therefore starts with empty manager state whatever ran before it.
            RrxFullGeometryManager.instance().done();
            // Resets the shared base room manager reached through instanceBase, alongside the
            // module-specific managers.
            RrxRoomManagerBase.instanceBase().reset();
            // The calculation manager is reset last, with true as its argument, after the geometry
            // and room managers.
            RrxRoomQuantityCalculationManager.instance().reset( true );

            // Check if active command belongs to this module.
            if( ( RrxExternalCommand.getActiveCommand() != null ) &&
                ( RrxExternalCommand.getActiveCommand().Result == Result.Succeeded ) &&
                ( RrxExternalCommand.getActiveCommand().externalApplication() != null ) &&
                ( RrxExternalCommand.getActiveCommand().externalApplication().module() == Modules.kRoomBookInternational ) )
            {
                // Check if this document has work created by the RoomQuantities module.
                if( RrxUpdaterElementBodyData.mDefaultData != null )
                {
                    // The command that was just executed might have create work for this document.
                    bool bCurrentDocumentHasWorkToRoomQuantitiesModuleNow =
                        RrxUpdaterElementBodyData.mDefaultData.isAvailable();

                    // Trigger the design update mechanism for the new document, so that all
                    // existing rooms are sure to have a dependency on it.
                    // The condition mbCurrentDocumentHasWorkToRoomQuantitiesModule is false may related to the second time
                    // error "PrgG0041 - updaterManager equals null"
                    // and not issues with the same building components that arise later.
                    if( bCurrentDocumentHasWorkToRoomQuantitiesModuleNow &&
                        !mbCurrentDocumentHasWorkToRoomQuantitiesModule )
                    {
                        // Sent only on a change from false at command start to true at command
                        // end. Example: the baseline is false, a command of this module succeeds
                        // and creates work data, so isAvailable now returns true and the event
                        // goes out once. The field is not updated here; the next commandStarted
                        // refreshes it to true, which stops a repeat.
                        RrxUpdaterManager.instance().onEvent(
                            RrxContext.currentContext().document(),
                            null,
                            EventType.kDACHCommandExecutedFirstTime );
                    }
                }
            }

            // Returns kOk whether or not the event was sent; failed commands and commands of other
            // modules simply skip the check.
            return ResultStatus.kOk;
        }

        //----------------------------------------------------------------------
        public override string name()
        {
            // Use combined resource manager to find correct (culture sensitive) name for module.
            RrxResourceManager resMgr = RrxResourceManagerProvider.getResourceManager(
                Modules.kRrxBase );

            // Returns null when no base module resource manager is available. Otherwise it returns
            // the module name in the current culture, taken from the base module's strings rather
            // than this module's.
            return( resMgr == null )
                ? null
                : resMgr.getString( "ModuleNameRoomBookInternational" );
        }

        //----------------------------------------------------------------------
        public override Modules module()
        {
            // commandStarted and commandEnded compare the active command's application module with
            // this same value to decide whether a command belongs here.
            return Modules.kRoomBookInternational;
        }

        //----------------------------------------------------------------------
        public override ResultStatus registerObjects()
        {
            // Four dictionaries are registered: a calculation style and a material style
            // dictionary built with default constructors, then one of each under an explicit
            // dictionary key.
            RrxDictionaryRoomQuantityCalculationStyle calculationDict = new RrxDictionaryRoomQuantityCalculationStyle();
            if( calculationDict != null )
                RrxDictionaryManager.instance().registerDictionary( calculationDict );

            RrxDictionaryMaterialStyleData surfaceMatDict = new RrxDictionaryMaterialStyleData();
            if( surfaceMatDict != null )
                RrxDictionaryManager.instance().registerDictionary( surfaceMatDict );

            // Registered under an explicit key; the dictionary manager's getDictionary looks
            // dictionaries up by such keys, as UILanguageChanged does.
            RrxDictionaryRoomQuantityCalculationStyle calcStyleDict =
                new RrxDictionaryRoomQuantityCalculationStyle( "DACH_DICTIONARY_RMQ_CALCULATION_STYLE" );
            if( calcStyleDict != null )
                RrxDictionaryManager.instance().registerDictionary( calcStyleDict );

            RrxDictionaryMaterialStyleData matStyleDict =
                new RrxDictionaryMaterialStyleData( "DACH_DICTIONARY_RMQ_MATERIAL_STYLE" );
            if( matStyleDict != null )
                RrxDictionaryManager.instance().registerDictionary( matStyleDict );

            // The static default calculation style and material style objects are handed to the
            // cache manager. They must already exist when registration runs.
            RrxCacheManager.instance().registerObject( RrxRoomQuantityCalculationStyle.mDefaultData );
            RrxCacheManager.instance().registerObject( RrxMaterialStyleData.mDefaultData );

            // From here on, the calculation manager singleton receives the application's events
            // through the event handler registry.
            RrxApplicationEvents.instance().registerEventHandler(
            RrxRoomQuantityCalculationManager.instance() );

            // Register all parameters.
            RrxParameterDefinitionShared psharedDef = null;
            // psharedDef is the ref slot for every shared definition added below. Each following
            // if block configures whichever definition the preceding call just returned, and a
            // null result skips that configuration.
            RrxParameterDefinitionGroup pgroupDef = null;
            // bShared stays false; it is passed only for the RoomQuantities material type
            // definition.
            bool bShared = false;

            // Initialize
            RrxParameterDefinitionArray pdefArray = RrxParametersManager.instance().ParameterDefinitionGroupArray.ParameterDefinitionArray;
            // Every definition below goes into this single array, whichever group it is assigned
            // to.
            RrxResourceManager pdefResMgr = RrxResourceManagerProvider.getProjectResourceManager( Modules.kRrxBase_Project );
            // The UI culture is queried before the checks; its result is not kept here.
            RrxLocalisation.getUiCulture();
            // These guards run before any definition is added, so an error return at this point
            // leaves no parameters from this method. Later kError returns leave the definitions
            // already added in place.
            if( pdefResMgr == null ) return ResultStatus.kError;
            if( pdefArray == null ) return ResultStatus.kError;
            // The group is looked up by its name; a null result stops registration with kError.
            pgroupDef = RrxParametersManager.instance().ParameterDefinitionGroupArray.getGroupByName( "RoomBookInternational", true );
            if( pgroupDef == null ) return ResultStatus.kError;

            // The label and group name of the "measurements" parameter did not follow the resource language.
            // Hereby: switch from getting resource string for parameter name (i.e., the label of the parameter) to use no-culture-
            // sensetive resource string -> always uses English name (which is the Revit parameter name).

            // We need a shared parameter for the wall surface material type group parameter,
            // otherwise it does not show up in schedules.
            pdefArray.addParameterDefinitionShared( "ParamRoomMaterialType", true, Parameters.kParRbiRoomMaterialType,
                0, pgroupDef, true, Autodesk.Revit.DB.ParameterType.Text, BuiltInCategory.OST_Rooms, ref psharedDef );

            // Set the Texts de and en as Guid
            if( psharedDef != null )
            {
                // For this definition and the next three, the German and neutral slots get the
                // same GUID. The schedule parameters further down use a different GUID for each
                // slot.
                Guid guid_de = new Guid( "045d5346-f7c1-41ee-b872-8a61be0cace4" );
                psharedDef[Culture.kGerman] = guid_de;

                Guid guid_en = new Guid( "045d5346-f7c1-41ee-b872-8a61be0cace4" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // Add parameter for storing the room book international options as a persistent string in the document.
            pdefArray.addParameterDefinitionShared("RoomBookInternationalOptions", false, Parameters.kParRbiOptions, 0, pgroupDef, false, Autodesk.Revit.DB.ParameterType.Text, BuiltInCategory.OST_ProjectInformation, ref psharedDef);

            // Set the Texts de and en as Guid
            if( psharedDef != null )
            {
                // The options text is defined on project information, so it is held once per
                // document; both culture slots share one GUID.
                Guid guid_de = new Guid( "a87b56d2-48ac-43b8-a244-535ee90ca65e" );
                psharedDef[Culture.kGerman] = guid_de;

                Guid guid_en = new Guid( "a87b56d2-48ac-43b8-a244-535ee90ca65e" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // Add parameter for storing the room book international build number as a persistent string in the document.
            pdefArray.addParameterDefinitionShared("RoomBookInternationalBuildNumber", false, Parameters.kParRbiBuildNumber, 0, pgroupDef, false, Autodesk.Revit.DB.ParameterType.Text, BuiltInCategory.OST_ProjectInformation, ref psharedDef);

            // Set the Texts de and en as Guid
            if( psharedDef != null )
            {
                // Same pattern for the build number: project information category and one GUID for
                // both slots.
                Guid guid_de = new Guid( "def84f6b-cf95-4eb0-826f-a2f9dcebd0a2" );
                psharedDef[Culture.kGerman] = guid_de;

                Guid guid_en = new Guid( "def84f6b-cf95-4eb0-826f-a2f9dcebd0a2" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // Add document level extended data other modules can add data to.
            pdefArray.addParameterDefinitionShared("RoomBookQIDExtendedData", false, Parameters.kParRbiQuantityIdExtendedData, 0, pgroupDef, false, Autodesk.Revit.DB.ParameterType.Text, BuiltInCategory.OST_SpecialityEquipment, ref psharedDef);

            // Set the Texts de and en as Guid
            if( psharedDef != null )
            {
                // Unlike the options and build number, this extended data definition is bound to
                // the specialty equipment category, the same category the schedule parameters
                // below use.
                Guid guid_de = new Guid( "6ade2624-48e9-46ae-8ee4-35bacb8a0eea" );
                psharedDef[Culture.kGerman] = guid_de;

                Guid guid_en = new Guid( "6ade2624-48e9-46ae-8ee4-35bacb8a0eea" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // From here the group variable points at RoomQuantities, so every definition added
            // next belongs to it until the variable is reassigned.
            pgroupDef = RrxParametersManager.instance().ParameterDefinitionGroupArray.getGroupByName( "RoomQuantities", true );
            if( pgroupDef == null ) return ResultStatus.kError;
            // Unlike the first material type definition, which passes a fixed name, this one takes
            // its name from the project resources and passes bShared, which is false.
            pdefArray.addParameterDefinitionShared(
                pdefResMgr.getString( "ParamRoomMaterialType" ),
                bShared,
                Parameters.kParRmqRoomMaterialType,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_Rooms, // adding proper category for parameter type of text
                ref psharedDef );

            // Set the Texts de and en as Guid
            if( psharedDef != null )
            {
                // For this definition and the next two RoomQuantities ones, only the German slot
                // gets a specific GUID.
                Guid guid_de = new Guid( "d91024f0-2b2a-4a68-9e28-9ac2bf251110" );
                psharedDef[Culture.kGerman] = guid_de;
                psharedDef[Culture.kNeutral] = Guid.Empty;
            }

            // Add parameter for storing the room quantities build number as a persistent string in the document.
            pdefArray.addParameterDefinitionShared("RoomQuantitiesBuildNumber", false, Parameters.kParRmqBuildNumber, 0, pgroupDef, false, Autodesk.Revit.DB.ParameterType.Text, BuiltInCategory.OST_ProjectInformation, ref psharedDef);

            // The build number for room quantities is again stored on project information.
            if( psharedDef != null )
            {
                Guid guid_de = new Guid( "46b09e94-8f3d-4279-a032-f1772c03d933" );
                psharedDef[Culture.kGerman] = guid_de;
                psharedDef[Culture.kNeutral] = Guid.Empty;
            }

            // Add parameter for storing the room quantities options as a persistent string in the document.
            pdefArray.addParameterDefinitionShared("RoomQuantitiesOptions", false, Parameters.kParRmqOptions, 0, pgroupDef, false, Autodesk.Revit.DB.ParameterType.Text, BuiltInCategory.OST_ProjectInformation, ref psharedDef);

            // Like the room book options, the room quantities options live on project information
            // as a text value.
            if( psharedDef != null )
            {
                Guid guid_de = new Guid( "d97003eb-a107-4933-9b81-720cc49c3eaa" );
                psharedDef[Culture.kGerman] = guid_de;
                psharedDef[Culture.kNeutral] = Guid.Empty;
            }

            // Create new parameter group for parameters which should only be applied to Room Quantity Schedules.
            RrxParametersManager.instance().ParameterDefinitionGroupArray.createGroup(
                ParameterGroups.kRoombookSchedule, "ParamGroupRoombookSchedule", out pgroupDef );
            // createGroup returns the new group through its out argument. A null group stops
            // registration here and leaves the room book and room quantities definitions already
            // added.
            if( pgroupDef == null ) return ResultStatus.kError;

            // Schedule parameters used for all 2012 schedules.
            // The Element ID of the room quantity in the model.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_QuantityElementId",
                true,
                Parameters.kRbiScheduleQuantityElementId,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Integer,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // From here each schedule definition is moved into Revit's Data parameter group and
            // gets distinct German and neutral GUIDs. The blocks that follow repeat this shape and
            // differ mainly in name, parameter type and GUIDs.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "6ebc651b-cd37-4751-acfd-982726c9a51c" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "f5659911-71fc-4c83-9c3d-0960a433fc7d" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The Element ID of the host.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_HostElementId",
                true,
                Parameters.kRbiScheduleHostElementId,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Integer,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // Element id parameters such as this one use the Integer type, while names and
            // descriptions further down use Text.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "eba4a8fc-c1d1-4853-91e7-be56e94e602e" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "98490f30-044b-4c0f-b462-80bdd44684bc" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The face ID of the host.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_HostFaceId",
                true,
                Parameters.kRbiScheduleHostFaceId,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Integer,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // The host face id is an Integer as well, set beside the host element id so schedule
            // rows can refer to both the element and its face.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "149de73a-049b-4494-a2ab-5f55c9b77f95" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "532cd848-fe5d-400b-93ba-b1c4fe15724b" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The name of the host element , e.g. Put Level/Type here.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_HostElementName",
                true,
                Parameters.kRbiScheduleHostElementName,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // From here several descriptive names follow, all Text, all in the Data group.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "2ab1e325-b904-4d7b-b887-bb0a83919b22" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "d9b47c45-ff67-4878-a9ca-31ee8dc5c45e" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The name of the host face , e.g. Ceiling.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_HostElementSurfaceName",
                true,
                Parameters.kRbiScheduleHostElementSurfaceName,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // The surface name of the host is kept apart from the host element name, so one host
            // can have rows per surface.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "0ea94aa1-908a-46f5-8400-9209c548fc06" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "74b571a2-3e1a-4aae-b24b-b988245aed0e" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The name of the sub area.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_SubareaName",
                true,
                Parameters.kRbiScheduleSubareaName,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // Sub area names repeat the host pattern: one name for the sub area and one for its
            // surface.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "b7a890cb-f6d5-4c92-8fe0-9a39acc8d80c" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "d9f4167d-3f8e-48e3-aef7-e6b15fbf873f" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The name of the sub area face (may change as a region).
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_SubareaSurfaceName",
                true,
                Parameters.kRbiScheduleSubareaSurfaceName,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // The sub area surface name is its own Text parameter, so a region's surface can have
            // a name distinct from the sub area's.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "2c6d2cab-f5f9-4fed-8e49-f7a1f8cd305f" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "15dfdda9-9e54-4b55-bb6b-44cfc579a4fe" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The building category name.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_MainCategory",
                true,
                Parameters.kRbiScheduleMainCategory,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // The main category and the subcategory are stored as two separate Text parameters.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "ffb674c2-f448-46e2-adb3-2800ac1d6be0" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "24b0aa70-d326-4f1a-b8db-cbc0cca49f3d" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The building subcategory name.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_Subcategory",
                true,
                Parameters.kRbiScheduleSubcategory,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "aa98002d-cc6b-4532-9799-7b6aa6ee1734" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "25f50746-7115-47f5-8390-61b03eecc218" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The building material name.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_MaterialFinishing",
                true,
                Parameters.kRbiScheduleMaterialFinishing,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // This definition is also flagged as a project parameter. Only four definitions here
            // set that flag: this one, the material id, and the two quantity ID parameters in the
            // building part and building book groups.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                psharedDef.SetAsProjectParameter = true;
                Guid guid_de = new Guid( "7a555122-81f8-40f6-8224-1add7ceac7d9" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "961cc2ac-87ef-4c83-8705-1352e838facf" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The room number.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_RoomNumber",
                true,
                Parameters.kRbiScheduleRoomNumber,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // The room number, name, group, category and level are stored on each schedule entry
            // as Text values.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "3e88fed8-8abd-4e40-90e2-75db2132d7c8" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "a479e678-767a-490c-ae53-42c98779adff" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The room name.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_RoomName",
                true,
                Parameters.kRbiScheduleRoomName,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "935c1b9f-745e-4076-b075-eb9a07e662dd" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "fd660a83-34ac-443c-9cde-d596fddc89e0" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The room department.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_RoomGroup",
                true,
                Parameters.kRbiScheduleRoomGroup,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "b9e5e26f-9c80-4628-b325-bc72768f53cf" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "7f396151-8157-4fe6-b103-899e45f80e2b" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The room building category name.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_RoomCategory",
                true,
                Parameters.kRbiScheduleRoomCategory,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "52403268-07dc-490e-9af3-2650d2e95e0c" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "b1c66949-8289-4b4b-a61b-247ca5200b92" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The room level.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_RoomLevel",
                true,
                Parameters.kRbiScheduleRoomLevel,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "5b3adb11-bac8-4b13-a31b-d5f2ec313d7f" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "9776d434-cf8d-4538-8f67-f6ecbba4a6a2" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The Element ID of the room.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_RoomId",
                true,
                Parameters.kRbiScheduleRoomId,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Integer,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // The room id is stored as an Integer, matching the other element id parameters.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "cda58772-9ddd-4079-aafb-ac8e474e7965" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "9a157508-382b-40e6-b098-09cbbb461ed1" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // HIDDEN: The Element ID of the quantity in the model.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_QuantityId",
                true,
                Parameters.kRbiScheduleQuantityId,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Integer,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // The existing comment marks this one as hidden; in this method it is defined the same
            // way as the visible schedule parameters.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                // These GUIDs are written partly in upper case. Guid parsing ignores case, so the
                // result is the same as the lowercase form.
                Guid guid_de = new Guid( "CBBE49D7-D3E3-4d74-A86E-3964A7CD70A7" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "146BB9E9-B7B7-4b26-B82D-888AC13D790A" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The building material id.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_MaterialId",
                true,
                Parameters.kRbiScheduleMaterialId,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Material,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // This is the only schedule parameter of Material type, and like the finishing name it
            // is flagged as a project parameter.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                psharedDef.SetAsProjectParameter = true;
                Guid guid_de = new Guid( "6548b8c1-29d3-4303-828f-682853a3b9f6" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "7f63bf6f-0fe6-4ed0-8fdd-e78f4334ddde" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The quantity type
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_QuantityType",
                true,
                Parameters.kRbiScheduleQuantityType,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // Quantity type and detection type are separate Text values.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "96c34518-3b1a-47d8-bdf8-b37a3ebe2590" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "0ddc7037-b224-4f56-a8c6-8e4b01077321" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The quantity detection type
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_QuantityDetectionType",
                true,
                Parameters.kRbiScheduleQuantityDetectionType,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "5b954b44-2502-4e69-ab91-89e745a31851" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "f659db89-9306-4ea1-b5ac-1e05c4ae35ee" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The height/depth of a wall or column.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_HeightDepth",
                true,
                Parameters.kRbiScheduleHeightDepth,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Length,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // Height or depth and the diameter below use the Length type, so their values are
            // Revit lengths rather than plain numbers.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "643a2eab-8968-424f-a3a9-53d2aa06c6cb" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "2bf2149a-2407-4204-805f-6d13a43d74e8" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The diameter of a column.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_Diameter",
                true,
                Parameters.kRbiScheduleDiameter,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Length,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "41759cd7-31f9-44dc-b3ab-9a9a1f8601d6" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "22b78174-a3b3-43b2-83dd-1f428e0a4913" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The quantity measured surface net area.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_SurfaceNet",
                true,
                Parameters.kRbiScheduleSurfaceNet,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Area,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // The net, gross and volume surface values and the reveal and threshold areas below
            // all use the Area type.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "9a62f4d7-da6e-4840-8d5c-3d1b8ffef520" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "a6b4fb74-25fc-4872-ac8d-5a6cf3a74fc1" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The quantity measured surface gross area.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_SurfaceGross",
                true,
                Parameters.kRbiScheduleSurfaceGross,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Area,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "6e21dcc0-ed95-453d-9a77-763390853733" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "d5ae2855-5f3d-49f6-9847-1fc79ca27a00" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The quantity measured surface volume area.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_SurfaceVob",
                true,
                Parameters.kRbiScheduleSurfaceVob,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Area,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "9bacaa77-fbcc-416a-8af2-c2a05cd4688d" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "d2f45387-9d50-4d99-9ccf-097f9c17697b" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The measurements used to derive the room quantity.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_Measurements",
                true,
                Parameters.kRbiScheduleMeasurements,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // The measurements are stored as Text, not as numbers, so schedules show them as
            // written.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "12f6d876-aa93-472f-b34a-762f355dc788" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "e3f8831e-1e12-4b37-bc92-eaa72f69ceb8" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The inner reveals area.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_InnerReveals",
                true,
                Parameters.kRbiScheduleInnerReveals,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Area,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "fbf97afb-6d05-46e7-8969-36f5c188a955" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "575ced2f-1abc-47fa-95e2-9732c2aeb54c" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The threshold area.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_ThresholdArea",
                true,
                Parameters.kRbiScheduleThresholdArea,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Area,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "d931eeb0-287a-4322-9175-f179e0f96c6b" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "601f4284-b257-4fd2-afb5-75d1fd0de6f7" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The comments.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_Comments",
                true,
                Parameters.kRbiScheduleComments,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            // Comments and description are free Text values on each schedule entry.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "7324e1ac-5f3b-4560-8b9e-9694555f7810" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "4157e97e-3c34-4b23-ae76-e7e4352fe360" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The description.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_Description",
                true,
                Parameters.kRbiScheduleDescription,
                0,
                pgroupDef,
                true,
                Autodesk.Revit.DB.ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "94dc1296-45fe-41c7-86f3-a43c2316a58e" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "697cf987-a59f-4ab1-b537-17e90ed7ac03" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The count.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_Count",
              true,
              Parameters.kRbiScheduleCount,
              0,
              pgroupDef,
              true,
              Autodesk.Revit.DB.ParameterType.Integer,
              BuiltInCategory.OST_SpecialityEquipment,
              ref psharedDef );
            // Count is an Integer; the length or width below is a Length.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "01a656b2-cfed-4b4e-a524-c18e976b0b16" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "a01f331c-84db-475d-b735-9a1c25cb807e" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The length/width.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_LengthWidth",
              true,
              Parameters.kRbiScheduleLengthWidth,
              0,
              pgroupDef,
              true,
              Autodesk.Revit.DB.ParameterType.Length,
              BuiltInCategory.OST_SpecialityEquipment,
              ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "24e58504-5181-4911-9102-c3bf35ca8b7f" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "c441b20f-26af-499b-bd3d-3a2f6d4e2b0a" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The project name.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_Project",
              true,
              Parameters.kRbiScheduleProject,
              0,
              pgroupDef,
              true,
              Autodesk.Revit.DB.ParameterType.Text,
              BuiltInCategory.OST_SpecialityEquipment,
              ref psharedDef );
            // Project and link names are Text, so entries from linked models can be told apart in
            // a schedule.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "c151876d-cf1f-44ff-9706-8e0ab7ab79f2" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "b1799f4b-66a7-4aa6-a85b-48bfd5360f5f" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The link name.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_Link",
              true,
              Parameters.kRbiScheduleLink,
              0,
              pgroupDef,
              true,
              Autodesk.Revit.DB.ParameterType.Text,
              BuiltInCategory.OST_SpecialityEquipment,
              ref psharedDef );
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_DATA;
                Guid guid_de = new Guid( "fa5f1a17-e8c0-43be-bf4d-7714c37a567c" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "d6ffab03-b2a2-447a-9a25-55f87463ec25" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // The area calculation options.
            pdefArray.addParameterDefinitionShared("AreaCalculationOptions", false, Parameters.kParACIAreaCalculationOptions, 0, pgroupDef, false, Autodesk.Revit.DB.ParameterType.Text, BuiltInCategory.OST_ProjectInformation, ref psharedDef);
            // pgroupDef still refers to the room book schedule group here, so the area calculation
            // options definition belongs to that group while it is bound to project information.
            // Both culture slots share one GUID.
            if( psharedDef != null )
            {
                Guid guid_de = new Guid( "2521E50D-21B9-4c00-987C-EEFB8E9A91B4" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "2521E50D-21B9-4c00-987C-EEFB8E9A91B4" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // Add ACI material and style extended data parameter.
            pdefArray.addParameterDefinitionExtended(
                "JALRANIX_EXTENDED_DATA_ACI_GENERICANNOTATION",
                Parameters.kParACIRoomExtendedData,
                pgroupDef,
                BuiltInCategory.OST_GenericAnnotation );

            // Add material and style extended data parameter.
            pdefArray.addParameterDefinitionExtended(
                "RoomExtendedData",
                Parameters.kParRoomExtendedData,
                pgroupDef,
                BuiltInCategory.OST_Rooms );
            // Register parameter groups.
            pgroupDef = RrxParametersManager.instance().ParameterDefinitionGroupArray.getGroupByName(
                "BuildingPartQuantities", true );
            // The building part quantities group must be found before its schedule group is
            // created. pgroupDef is then overwritten by createGroup's out argument.
            if( pgroupDef == null ) return ResultStatus.kError;

            // Create schedule parameter group.
            RrxParametersManager.instance().ParameterDefinitionGroupArray.createGroup(
                ParameterGroups.kBuildingPartsSchedule, "ParamGroupBPQSchedule", out pgroupDef );
            // A null schedule group stops registration here and leaves every definition added so
            // far in place.
            if( pgroupDef == null ) return ResultStatus.kError;

            // The quantity element id of a building part quantities schedule entry.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_BPQQuantityID",
              true,
              Parameters.kBPQScheduleQuantityID,
              0,
              pgroupDef,
              true,
              Autodesk.Revit.DB.ParameterType.Text,
              BuiltInCategory.OST_SpecialityEquipment,
              ref psharedDef );
            // Unlike the room book schedule parameters, this quantity ID is Text, goes to Revit's
            // General group and is flagged as a project parameter.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                psharedDef.SetAsProjectParameter = true;
                Guid guid_de = new Guid( "968D211D-44B8-4126-A5D8-8F87E1D4CC46" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "310be0bd-6647-4446-935f-9a6e913cd56c" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // Register parameter groups.
            pgroupDef = RrxParametersManager.instance().ParameterDefinitionGroupArray.getGroupByName(
                "BuildingBookQuantities", true );
            // The building book quantities group is handled the same way: it is looked up, then
            // replaced by a newly created schedule group.
            if( pgroupDef == null ) return ResultStatus.kError;

            // Create schedule parameter group.
            RrxParametersManager.instance().ParameterDefinitionGroupArray.createGroup(
                ParameterGroups.kBuildingBookSchedule, "ParamGroupBBQSchedule", out pgroupDef );
            // kError here leaves every definition added so far in place, including the building
            // part ones.
            if( pgroupDef == null ) return ResultStatus.kError;

            // The quantity element id of a building book quantities schedule entry.
            pdefArray.addParameterDefinitionShared(
                "ScheduleParam_BBQQuantityID",
              true,
              Parameters.kBBQScheduleQuantityID,
              0,
              pgroupDef,
              true,
              Autodesk.Revit.DB.ParameterType.Text,
              BuiltInCategory.OST_SpecialityEquipment,
              ref psharedDef );
            // The building book quantity ID mirrors the building part one: Text, General group,
            // project parameter, distinct GUIDs for each culture slot.
            if( psharedDef != null )
            {
                psharedDef.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                psharedDef.SetAsProjectParameter = true;
                Guid guid_de = new Guid( "a5462065-bd2f-49c1-90ff-3d9848de5511" );
                psharedDef[Culture.kGerman] = guid_de;
                Guid guid_en = new Guid( "0D8C8344-03B4-4CD0-AB17-7264CFEA3E0F" );
                psharedDef[Culture.kNeutral] = guid_en;
            }

            // Everything seems ok.
            return ResultStatus.kOk;
        }

        //----------------------------------------------------------------------
        public override ResultStatus UILanguageChanged()
        {
            // Only in external applications
            if( RrxResourceManagerProvider.getCurrentProject() != Projects.kRoomBook ) return ResultStatus.kNotExecutable;

            // Reset local language resources Common module
            RrxUiCmnStringResources.instance().resetStrings();

            // Reset local language resources Material module
            RrxUiStringResources.resetStrings();

            // Reset Calculation Style 
            RrxDictionaryRoomQuantityCalculationStyle rcsDict = RrxDictionaryManager.instance().getDictionary( "DACH_DICTIONARY_RBI_CALCULATION_STYLE" )
                as RrxDictionaryRoomQuantityCalculationStyle;
            // Only a calculation style dictionary registered under this exact key is updated. If
            // none is found, or it is of another type, the cast yields null and the default item
            // name stays unchanged.
            if( rcsDict != null )
                rcsDict.DefaultItemName = RrxUiStringResources.getString( RrxUiStringResources.EStrings.kCalculationType_DefaultDictionaryItemName );

            // Get resources

            RrxResourceManager ibpres = RrxResourceManagerProvider.getResourceManager( Modules.kRoomBookInternational, RrxUtil.getCommonAssembly() );
            // This lookup passes the common assembly, while OnStartup and translateRibbonItem pass
            // this assembly for the same module.
            if( ibpres == null ) return ResultStatus.kError;
            // The startup resource manager for the base module supplies the tab name. A missing
            // one ends with kError after the string caches and dictionary name were already reset.
            RrxResourceManager cmnres = RrxResourceManagerProvider.getStartupResourceManager( Modules.kRrxBase );
            if( cmnres == null ) return ResultStatus.kError;
            // Panels are collected by this localised tab name, so it has to match the tab text
            // that exists in Revit at this moment.
            string RibbonTabQuan = cmnres.getString( "RibbonTabQuantification" );

            // Change ribbon items
            foreach( RibbonPanel ribpanel in RrxContext.currentContext().GetRibbonPanels( RibbonTabQuan ) )
            {
                // Null entries from the panel list are skipped rather than ending the loop.
                if( ribpanel != null )
                {
                    // The panel is matched by its internal name, which stays the same whatever
                    // language its title is shown in.
                    if( ribpanel.Name == "RIBBON_PANEL_ROOMBOOK" )
                    {
                        // The title is replaced first; the items inside are then relabelled one by
                        // one.
                        ribpanel.Title = ibpres.getString( "RibbonPannelTitle" );

                        IList<RibbonItem> ibClItems = ribpanel.GetItems();
                        if( ibClItems != null )
                        {
                            foreach( RibbonItem rbnItm in ibClItems )
                            {
                                // Null items are skipped, and a kError from translateRibbonItem
                                // does not stop the loop.
                                if( rbnItm == null ) continue;
                                translateRibbonItem( rbnItm );
                            }
                        }
                    }
                }
            }

            // Returns kOk even when no panel with the room book name was found on the tab.
            return ResultStatus.kOk;
        }

        //----------------------------------------------------------------------
        public static RrxRoomBookInternationalApp getApplication()
        {
            // Other code reaches the running module through this static accessor.
            return mApplication;
        }

        //----------------------------------------------------------------------
        protected ResultStatus translateRibbonItem( RibbonItem rbnItm )
        {
            // A null item is rejected before any resource lookup.
            if( rbnItm == null ) return ResultStatus.kError;

            PushButton rbnBtn;
            PulldownButton rbnPBtn;
            // Both resource managers are fetched on every call, including each recursive call for
            // pulldown children. If either is missing, the method returns kError before changing
            // the item.
            RrxResourceManager ribbonres = RrxResourceManagerProvider.getResourceManager( Modules.kRoomBookInternational, Assembly.GetExecutingAssembly() );
            RrxResourceManager cmnRibbonres = RrxResourceManagerProvider.getResourceManager( Modules.kRrxBase, RrxUtil.getCommonAssembly() );
            if( ribbonres == null ) return ResultStatus.kError;
            if( cmnRibbonres == null ) return ResultStatus.kError;

            // Only push buttons and pulldown buttons are handled; any other item type falls
            // through to kOk unchanged.
            if( rbnItm.ItemType == RibbonItemType.PushButton )
            {
                rbnBtn = rbnItm as PushButton;
                if( rbnBtn == null ) return ResultStatus.kError;

                // Buttons are matched by the full class name set in OnStartup. A matched button
                // gets five values: caption from the Lvl1 key, tooltip from Lvl2, long description
                // from Lvl3, and small and large bitmaps. A button with any other class name keeps
                // its current text and images.
                if( rbnBtn.ClassName == "Jalranix.RrxApplication.RrxCalculationStyleCmd" )
                {
                    rbnBtn.ItemText = ribbonres.getString( "RIBBON_RMQ_Calculate_Lvl1" );
                    rbnBtn.ToolTip = ribbonres.getString( "RIBBON_RMQ_Calculate_Lvl2" );
                    rbnBtn.LongDescription = ribbonres.getString( "RIBBON_RMQ_Calculate_Lvl3" );
                    rbnBtn.Image = ribbonres.getBitmap( "Ribbon_Calculate_Small" );
                    rbnBtn.LargeImage = ribbonres.getBitmap( "Ribbon_Calculate_Large" );
                }
                else if( rbnBtn.ClassName == "Jalranix.RrxApplication.RrxCalculationOptionsCmd" )
                {
                    rbnBtn.ItemText = ribbonres.getString( "RIBBON_RMQ_CalcOpt_Lvl1" );
                    rbnBtn.ToolTip = ribbonres.getString( "RIBBON_RMQ_CalcOpt_Lvl2" );
                    rbnBtn.LongDescription = ribbonres.getString( "RIBBON_RMQ_CalcOpt_Lvl3" );
                    rbnBtn.Image = ribbonres.getBitmap( "Ribbon_CalcOpt_Small" );
                    rbnBtn.LargeImage = ribbonres.getBitmap( "Ribbon_CalcOpt_Large" );
                }
                else if( rbnBtn.ClassName == "Jalranix.RrxApplication.RrxChangeUILanguageRBICmd" )
                {
                    // The language button's texts come from the common resources. Its tooltip and
                    // long description are format strings, and the localised module name is
                    // inserted at their first placeholder.
                    rbnBtn.ItemText = cmnRibbonres.getString( "RIBBON_ChangeUILanguage_Lvl1" );
                    rbnBtn.ToolTip = string.Format( cmnRibbonres.getString( "RIBBON_ChangeUILanguage_Lvl2" ), cmnRibbonres.getString( "ModuleNameRoomBookInternational" ) );
                    rbnBtn.LongDescription = string.Format( cmnRibbonres.getString( "RIBBON_ChangeUILanguage_Lvl3" ), cmnRibbonres.getString( "ModuleNameRoomBookInternational" ) );
                    rbnBtn.Image = cmnRibbonres.getBitmap( "Ribbon_ChangeUILanguage_Small" );
                    rbnBtn.LargeImage = cmnRibbonres.getBitmap( "Ribbon_ChangeUILanguage_Large" );
                }
                else if( rbnBtn.ClassName == "Jalranix.RrxApplication.RrxApplyMaterialStyleCmd" )
                {
                    rbnBtn.ItemText = ribbonres.getString( "RIBBON_RMQ_ApplySurfMat_Lvl1" );
                    rbnBtn.ToolTip = ribbonres.getString( "RIBBON_RMQ_ApplySurfMat_Lvl2" );
                    rbnBtn.LongDescription = ribbonres.getString( "RIBBON_RMQ_ApplySurfMat_Lvl3" );
                    rbnBtn.Image = ribbonres.getBitmap( "Ribbon_ApplySurfMat_Small" );
                    rbnBtn.LargeImage = ribbonres.getBitmap( "Ribbon_ApplySurfMat_Large" );
                }
                else if( rbnBtn.ClassName == "Jalranix.RrxApplication.RrxMaterialStyleCmd" )
                {
                    rbnBtn.ItemText = ribbonres.getString( "RIBBON_RMQ_EditSurfMat_Lvl1" );
                    rbnBtn.ToolTip = ribbonres.getString( "RIBBON_RMQ_EditSurfMat_Lvl2" );
                    rbnBtn.LongDescription = ribbonres.getString( "RIBBON_RMQ_EditSurfMat_Lvl3" );
                    rbnBtn.Image = ribbonres.getBitmap( "Ribbon_EditSurfMat_Small" );
                    rbnBtn.LargeImage = ribbonres.getBitmap( "Ribbon_EditSurfMat_Large" );
                }
                else if( rbnBtn.ClassName == "Jalranix.RrxApplication.RrxCalculationToggleQIDCmd" )
                {
                    rbnBtn.ItemText = ribbonres.getString( "RIBBON_RMQ_ToggleQID_Lvl1" );
                    rbnBtn.ToolTip = ribbonres.getString( "RIBBON_RMQ_ToggleQID_Lvl2" );
                    rbnBtn.LongDescription = ribbonres.getString( "RIBBON_RMQ_ToggleQID_Lvl3" );
                    rbnBtn.Image = ribbonres.getBitmap( "Ribbon_ToggleQID_Small" );
                    rbnBtn.LargeImage = ribbonres.getBitmap( "Ribbon_ToggleQID_Large" );
                }
                else if( rbnBtn.ClassName == "Jalranix.RrxApplication.RrxCalculationToggleFinishSymCmd" )
                {
                    rbnBtn.ItemText = ribbonres.getString( "RIBBON_RMQ_ToggleFinishSym_Lvl1" );
                    rbnBtn.ToolTip = ribbonres.getString( "RIBBON_RMQ_ToggleFinishSym_Lvl2" );
                    rbnBtn.LongDescription = ribbonres.getString( "RIBBON_RMQ_ToggleFinishSym_Lvl3" );
                    rbnBtn.Image = ribbonres.getBitmap( "Ribbon_ToggleFinishSym_Small" );
                    rbnBtn.LargeImage = ribbonres.getBitmap( "Ribbon_ToggleFinishSym_Large" );
                }
            }
            else if( rbnItm.ItemType == RibbonItemType.PulldownButton )
            {
                rbnPBtn = rbnItm as PulldownButton;
                if( rbnPBtn == null ) return ResultStatus.kError;

                // Pulldowns are matched by their Name, which OnStartup set to the same string as
                // the Lvl1 key read here.
                if( rbnPBtn.Name == "RIBBON_RMQ_SurfMat_Lvl1" )
                {
                    rbnPBtn.ItemText = ribbonres.getString( "RIBBON_RMQ_SurfMat_Lvl1" );
                    rbnPBtn.ToolTip = ribbonres.getString( "RIBBON_RMQ_SurfMat_Lvl2" );
                    rbnPBtn.LongDescription = ribbonres.getString( "RIBBON_RMQ_SurfMat_Lvl3" );
                    rbnPBtn.Image = ribbonres.getBitmap( "Ribbon_SurfMat_Small" );
                    rbnPBtn.LargeImage = ribbonres.getBitmap( "Ribbon_SurfMat_Large" );
                }
                else if( rbnPBtn.Name == "RIBBON_RMQ_ToggleSym_Lvl1" )
                {
                    rbnPBtn.ItemText = ribbonres.getString( "RIBBON_RMQ_ToggleSym_Lvl1" );
                    rbnPBtn.ToolTip = ribbonres.getString( "RIBBON_RMQ_ToggleSym_Lvl2" );
                    rbnPBtn.LongDescription = ribbonres.getString( "RIBBON_RMQ_ToggleSym_Lvl3" );
                    rbnPBtn.Image = ribbonres.getBitmap( "Ribbon_ToggleSym_Small" );
                    rbnPBtn.LargeImage = ribbonres.getBitmap( "Ribbon_ToggleSym_Large" );
                }

                // Children are fetched only after the pulldown itself has been relabelled, so a
                // null child list returns kError with the parent already translated.
                IList<PushButton> rbnPBtnItems = rbnPBtn.GetItems();
                if( rbnPBtnItems == null ) return ResultStatus.kError;

                foreach( RibbonItem rbnItem in rbnPBtnItems )
                {
                    if( rbnItem == null ) continue;
                    // Each child is a push button, so the recursive call takes the push button
                    // branch; its return value is ignored, and one failing child does not stop the
                    // others.
                    translateRibbonItem( rbnItem );
                }
            }

            // Returns kOk also for items whose name or class name matched none of the known
            // entries.
            return ResultStatus.kOk;
        }
    }
}
