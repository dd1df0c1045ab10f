/*
 * Connects the building book module to Revit's add-in lifecycle. OnStartup registers the module
 * with the application manager and the event handlers, registers an updater with geometry-change
 * triggers on a fixed list of categories, and builds a ribbon panel whose buttons
 * translateRibbonItem then labels from resources. commandStarted and commandEnded wrap each
 * command: they reset a calculation dictionary and the manager caches, and they raise an event
 * when a module command first leaves element body data available. registerObjects declares data
 * types, one dictionary and the shared parameters with one GUID per culture. UILanguageChanged
 * renames the panel and labels every button again.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;

using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Events;

using System.Reflection;
using System.Windows;

using Jalranix.BrxApplication;
using Jalranix.CyvivikApplication;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;
using Jalranix.BrxParameters;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;

using Jalranix.BrxData;

using Application = Autodesk.Revit.ApplicationServices.Application;
using View = Autodesk.Revit.DB.View;
using ViewSchedule = Autodesk.Revit.DB.ViewSchedule;
using UIApplication = Autodesk.Revit.UI.UIApplication;

namespace Jalranix.BrxApplication
{
/// <summary>
/// Revit entry point for the building book add-in. It registers the calculation data and the shared
/// schedule parameters, clears cached state after each command, and re-translates its ribbon panel
/// when the UI language changes. Manual regeneration means Revit will not regenerate the model on
/// the add-in's behalf.
/// </summary>
[Regeneration(RegenerationOption.Manual)]
public class BrxBuildingBookApp : BrxExternalApplication, IExternalApplication
    {
        #region Static members
        /// <summary>
        /// Holds the instance that Revit started. OnStartup assigns it right after it creates its
        /// startup context. getApplication therefore returns null before startup has run, and also
        /// when startup was given a null application and returned early.
        /// </summary>
        static BrxBuildingBookApp mApplication = null;
        #endregion

        /// <summary>
        /// Name the panel had when OnStartup built it. Each language change replaces it with the
        /// translated name. UILanguageChanged looks for the panel by comparing names with this
        /// field, so the field must always match the panel's current Name, or the panel is no
        /// longer found and stops being labelled again.
        /// </summary>
        private string ribbonName;
        /// <summary>
        /// Updater registered in OnStartup and kept so that OnShutdown can unregister it by its id.
        /// It stays null when startup returns before creating it, which is why OnShutdown checks it
        /// first.
        /// </summary>
        private BrxUpdater mUpdater;
        // Does the current document have work created by the building book.
        private bool mbCurrentDocumentHasWork = false;

        /// <summary>
        /// Revit creates the external application through this public parameterless constructor.
        /// All setup happens in OnStartup, so the constructor has nothing to initialise.
        /// </summary>
        public BrxBuildingBookApp() { }

        #region Overriden members

        /// <summary>
        /// Unregisters this application from the application manager when Revit shuts down.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            // Reverses the registerApplication call made during startup. It runs whether or not
            // the updater was ever created.
            CyvivikApplicationManager.instance().unregisterApplication(this);
            // mUpdater is null when OnStartup never reached the updater registration, for example
            // after a null application argument. The updater's own GetUpdaterId is used, so the id
            // matches the one that RegisterUpdater and every AddTrigger call received.
            if (mUpdater != null)
                UpdaterRegistry.UnregisterUpdater(mUpdater.GetUpdaterId());
            // Shutdown reports success whatever the two unregistration calls did, as long as
            // neither throws.
            return Result.Succeeded;
        }

        /// <summary>
        /// Registers this application with the application manager (which runs registerObjects when
        /// the first command starts), hooks the application events and puts the building book
        /// buttons on the module's ribbon panel; translateRibbonItem gives them their texts and
        /// images from the module's resources.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            // Without a controlled application nothing can be registered or put on the ribbon, so
            // startup fails before it touches any static state or creates a context.
            if (application == null)
                return Result.Failed;

            // The using block disposes the context when it ends, including on the early Failed
            // return from the panel lookup. No startup context outlives this method.
            using (BrxContext startupContext = new BrxContext(Projects.kBuildingBook, application, true))
            {
                // Assigned before any registration, so any call below that goes through
                // getApplication already gets this instance.
                mApplication = this;
                // The module's resources sit in this assembly; the panel and the data registered
                // below read them, so the assembly is made known first (as the Drx start does).
                foreach (Modules resourceModule in new[] { Modules.kBrxBase, Modules.kBrxBase_Project, Modules.kBaseUi, Modules.kBuildingBookInternational, Modules.kBuildingBookInternational_Excel, Modules.kBuildingPartQuantities })
                    BrxResourceManagerProvider.setResourceAssembly(resourceModule, Assembly.GetExecutingAssembly());
                CyvivikApplicationManager.instance().registerApplication(this);
                // The event source is first initialised from the controlled application. The two
                // handlers are then registered with it: the updater manager first, then the cache
                // manager.
                BrxApplicationEvents.instance().initApplicationEvents(application);
                // The updater manager serves in more than one role. It is an event handler here,
                // it receives the element body data right after this, and commandEnded also calls
                // its onEvent directly when a document first gets building book data.
                BrxApplicationEvents.instance().registerEventHandler(BrxUpdaterManager.instance());
                BrxApplicationEvents.instance().registerEventHandler(BrxCacheManager.instance());

                // The updater and the element data it keeps up to date, as the Rrx start creates
                // and registers them; its triggers are geometry changes of the calculated
                // categories.
                BrxUpdaterManager.instance().registerUpdaterElementData(BrxUpdaterElementBodyData.mDefaultData, BrxUpdaterManager.EDataType.kElementBodyData);
                // The updater object has to exist before registration. Its id is used both to
                // register it and as the key of every trigger added below.
                mUpdater = new BrxUpdater();
                // Revit accepts triggers only for an updater it already knows, so RegisterUpdater
                // has to run before the AddTrigger loop.
                UpdaterRegistry.RegisterUpdater(mUpdater);
                // Each category in this array gets its own ElementCategoryFilter trigger,
                // including the entries written as raw numbers cast to BuiltInCategory. A geometry
                // change to an element of any listed category therefore queues this updater. Only
                // geometry changes count; an edit that changes no geometry does not fire it. A new
                // category is covered only after it is added to this array.
                foreach (BuiltInCategory category in new[] { BuiltInCategory.OST_Walls, BuiltInCategory.OST_Windows, BuiltInCategory.OST_Doors,
                    (BuiltInCategory)(-2000997), (BuiltInCategory)(-2000999), (BuiltInCategory)(-2000182), (BuiltInCategory)(-2000181),
                    BuiltInCategory.OST_Floors, (BuiltInCategory)(-2000898), BuiltInCategory.OST_Roofs, BuiltInCategory.OST_Ceilings,
                    (BuiltInCategory)(-2000899), BuiltInCategory.OST_Columns, BuiltInCategory.OST_StructuralColumns, BuiltInCategory.OST_StructuralFraming,
                    BuiltInCategory.OST_StructuralFramingSystem, (BuiltInCategory)(-2000321), BuiltInCategory.OST_CurtainWallPanels, BuiltInCategory.OST_CurtainWallMullions })
                    UpdaterRegistry.AddTrigger(mUpdater.GetUpdaterId(), new ElementCategoryFilter(category), Element.GetChangeTypeGeometry());

                // Filled by reference through the lookup below. It stays null when the lookup
                // finds no panel.
                RibbonPanel panel = null;
                // Both a non-OK status and a null panel end startup with Failed. The manager,
                // event and updater registrations above have already been made by then.
                if (BrxUiUtil.getApplicationRibbonPannel(ref panel) != ResultStatus.kOk || panel == null)
                    return Result.Failed;
                // The original panel name is kept so that UILanguageChanged can recognise this
                // panel among all the panels it gets back.
                ribbonName = panel.Name;

                // PushButtonData needs the path of the assembly that holds the command classes.
                // Every button on this panel points to this one assembly.
                string path = Assembly.GetExecutingAssembly().Location;
                // Namespace plus a dot is the prefix of each command's full class name. For the
                // command BrxHideShowByCategoryCmd it gives
                // Jalranix.BrxApplication.BrxHideShowByCategoryCmd, which is the exact string
                // translateRibbonItem compares with each button's ClassName. Moving a command
                // class to another namespace breaks that match.
                string ns = typeof(BrxBuildingBookApp).Namespace + ".";
                // The panel shows the buttons in the order of this array. Each button's internal
                // name and its first text are both the bare command name. They show that text only
                // until translateRibbonItem replaces it after all items exist.
                foreach (string cmd in new[] { "BrxBuildingBookCalculationCmd", "BrxBuildingBookCalcOptCmd", "BrxBuildingBookSelectByQIDCmd", "BrxHideShowByCategoryCmd", "BrxChangeUILanguageCmd", "BrxPurgeBPQ2014Cmd" })
                {
                    PushButtonData data = new PushButtonData(cmd, cmd, path, ns + cmd);
                    // Type.GetType with a namespace-qualified name and no assembly part searches
                    // only the calling assembly and the core library. An availability class is
                    // used only when it lives in this assembly under the command name plus
                    // Availability, for example
                    // Jalranix.BrxApplication.BrxBuildingBookCalculationCmdAvailability. Otherwise
                    // the button keeps Revit's default availability.
                    if (Type.GetType(ns + cmd + "Availability") != null)
                        data.AvailabilityClassName = ns + cmd + "Availability";
                    // AddItem appends, so each new button lands after the one added before it.
                    panel.AddItem(data);
                }
                // The pulldown's internal name is the resource key itself. translateRibbonItem
                // finds the pulldown by that Name, so the two strings must stay equal.
                PulldownButton qids = panel.AddItem(new PulldownButtonData("MNU_BB_QID_Lvl1", "MNU_BB_QID_Lvl1")) as PulldownButton;
                // These four show/hide commands sit inside the pulldown, not on the panel.
                // translateRibbonItem reaches them only by recursing into the pulldown's children.
                foreach (string cmd in new[] { "BrxShowQIDsCmd", "BrxHideQIDsCmd", "BrxShowMaterialIDsCmd", "BrxHideMaterialIDsCmd" })
                    qids.AddPushButton(new PushButtonData(cmd, cmd, path, ns + cmd));

                // Translation runs only after every item and sub-item exists. That way one pass
                // over the panel's top-level items also labels the pulldown's children.
                foreach (RibbonItem item in panel.GetItems())
                    translateRibbonItem(item);
            }
            // Success is returned only after the panel was found and filled. All registrations
            // made above stay in place for the session.
            return Result.Succeeded;
        }

        /// <summary>
        /// Before a command of this module, notes whether the document has building book work
        /// already (as the room book's start does), so commandEnded can tell the command that
        /// created it.
        /// </summary>
        public override ResultStatus commandStarted()
        {
            // A command of this module opens the calculation styles anew (as the Room Book opens
            // its dictionaries), so a style never keeps an earlier document's types.
            if (isModuleCommand())
                BrxDictionaryManager.instance().getDictionary("JALRANIX_DICTIONARY_BUILDINGBOOK_CALCULATION_TYPE", false)?.reset();
            // The flag is refreshed only for this module's commands; other commands keep the value
            // left by the last module command. Example: when no body data is available as a
            // calculation starts, the flag becomes false, and commandEnded can then detect that
            // this command created the data.
            if (isModuleCommand() && BrxUpdaterElementBodyData.mDefaultData != null)
                mbCurrentDocumentHasWork = BrxUpdaterElementBodyData.mDefaultData.isAvailable();
            // Always OK, so neither step can stop the command from running.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Runs after each command. The three managers are reset unconditionally, and the method
        /// always reports success. The command of this module that first created work in the
        /// document tells the updater manager, which lays out the element data of the document.
        /// </summary>
        public override ResultStatus commandEnded()
        {
            // Cached view, computation height and building book data are cleared after every
            // command, so the next command starts from fresh state.
            BrxViewsManager.instance().reset();
            // Reset in this fixed order every time, whether or not the command belonged to this
            // module and whether or not it succeeded.
            BrxComputationHeightManager.instance().reset();
            BrxBuildingBookManager.instance().reset();

            // All four conditions must hold. The command must be a module command, which also
            // makes getActiveCommand non-null, so Result is read only then. Its result must be
            // Succeeded. Body data must have been unavailable when it started and must be
            // available now. Example: a calculation on a fresh document starts with the flag false
            // and ends with data available, so the event fires.
            if (isModuleCommand() && BrxExternalCommand.getActiveCommand().Result == Result.Succeeded
                && BrxUpdaterElementBodyData.mDefaultData != null && !mbCurrentDocumentHasWork
                && BrxUpdaterElementBodyData.mDefaultData.isAvailable())
            {
                // The flag is set before the event is raised, so a later commandEnded does not
                // fire the event again. It can fire again only after commandStarted finds the data
                // unavailable and clears the flag.
                mbCurrentDocumentHasWork = true;
                // The event goes to the updater manager with the current context's document and a
                // null second argument. The document is read from the context because commandEnded
                // receives no parameters.
                BrxUpdaterManager.instance().onEvent(BrxContext.currentContext().document(), null, EventType.kJALRANIXCommandExecutedFirstTime);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Decides whether the running command belongs to this module by comparing its
        /// application's module with kBuildingBookInternational. Both command hooks rely on it for
        /// every module-specific step.
        /// </summary>
        private static bool isModuleCommand()
        {
            BrxExternalCommand command = BrxExternalCommand.getActiveCommand();
            // A null command or a null application counts as not this module, so hooks that run
            // outside such a command do nothing module-specific. Short-circuit evaluation keeps
            // module() from being called on null.
            return command != null && command.externalApplication() != null && command.externalApplication().module() == Modules.kBuildingBookInternational;
        }
        /// <summary>
        /// Returns null when the calculation module's resource manager is unavailable.
        /// </summary>
        public override string name()
        {
            // The module name comes from the module's resource manager rather than a literal, so
            // it follows whatever strings that manager currently holds.
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            // The ?. operator turns a missing resource manager into a null name instead of an
            // exception. Callers of name() must cope with null.
            return resourceManager?.getString("ModuleNameBuildingbookCalculation");
        }

        public override Modules module()
        {
            // This value is what isModuleCommand tests and what registerObjects uses when it
            // collects data types. Changing it affects command detection and type registration
            // together.
            return Modules.kBuildingBookInternational;
        }

        /// <summary>
        /// Registers data model types, dictionaries, the parameter groups and all shared
        /// parameters. It returns failure only when a resource manager, the parameter array or a
        /// group is missing. Parameters whose registration returns null are skipped silently, and
        /// the method still returns eOk.
        /// </summary>
        public override ResultStatus registerObjects()
        {
            // we need to reconfigure culture because all is set to English
            BrxResourceManagerProvider.setProjectCulture(Culture.kNeutral);

            // Initialize international manager.
            BrxInternationalizationManager intMgr = getInternationalizationManager();

            ////
            // Get all data model classes
            ////
            Jalranix.CyvivikDataManagers.CyvivikCyvivikQuantityConfigurationManager.instance().collectRegisterDataForModule(module(), Assembly.GetExecutingAssembly().GetTypes());

            ////
            // Register dictionaries
            ////
            BrxDictionaryBuildingBookCalculationType bb1 = new BrxDictionaryBuildingBookCalculationType();
            if (bb1 != null)
            {
                // Registered with the shared dictionary manager. commandStarted queries the same
                // manager by name before each module command.
                BrxDictionaryManager.instance().registerDictionary(bb1);
            }

            ////
            // Register parameters
            ////
            BrxParameterDefinitionShared para = null;
            // The parameter array is reached through the manager's group array. Every shared
            // parameter below is added to this one array, and each call names its own group.
            BrxParameterDefinitionArray paraArray = BrxParametersManager.instance().ParameterDefinitionGroupArray.ParameterDefinitionArray;
            // Stays null until createGroup fills it by reference. Every schedule parameter below
            // is attached to it.
            BrxParameterDefinitionGroup group111 = null;

            // Only checked for presence and not used further. A missing project resource manager
            // for kBrxBase_Project stops registration.
            BrxResourceManager builderBuildingBook = BrxResourceManagerProvider.getProjectResourceManager(Modules.kBrxBase_Project);
            BrxLocalisation.getUiCulture();


            // These checks run before any parameter is added, so a failure here leaves no
            // parameter partially registered by this method.
            if (builderBuildingBook == null)
                return ResultStatus.kFail;
            // Checked before the group lookup, because every addition below goes through this
            // array.
            if (paraArray == null)
                return ResultStatus.kFail;

            // Looked up by the name BuildingbookInternational. It holds the three non-schedule
            // parameters registered first.
            BrxParameterDefinitionGroup groupLumpInt = BrxParametersManager.instance().ParameterDefinitionGroupArray.getGroupByName("BuildingbookInternational", true);

            // Without this group the first three parameters have nowhere to go, so registration
            // stops before any of them is added.
            if (groupLumpInt == null)
                return ResultStatus.kFail;

            ////
            // Schedule parameter group
            ////
            BrxParametersManager.instance().ParameterDefinitionGroupArray.createGroup(Jalranix.BrxEnums.ParameterGroups.kBuildingBookSchedule, "BbiParamGroup_Schedule", ref group111);
            // If the schedule group could not be created, none of the schedule parameters can be
            // attached, so registration stops here.
            if (group111 == null)
                return ResultStatus.kFail;

            // The same para variable is passed by ref to every registration below. Each block
            // reads only what the preceding call just wrote into it. A null result skips the
            // identifiers for that one parameter and registration continues with the next.
            paraArray.addParameterDefinitionShared("BuildingbookInternationalOptions", false, Parameters.kBbiOptions, 0, groupLumpInt, false, ParameterType.Text, BuiltInCategory.OST_ProjectInformation, ref para);
            // These first three parameters differ from the schedule ones. They go to groupLumpInt,
            // pass false for both flag arguments and get no Revit parameter group. This one binds
            // to project information rather than to generic models.
            if (para != null)
            {
                // This parameter uses the same identifier for English and German. A project saved
                // under either culture therefore binds to one parameter, so this value must stay
                // identical in both set_Guid calls.
                Guid paramGuid = new Guid("82B5F21E-865A-4B48-AD60-A36265943CA2");

                // The culture indexer records which GUID the definition uses under that culture.
                // Neutral and German are the only cultures any block in this method sets.
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("82B5F21E-865A-4B48-AD60-A36265943CA2");
                para[Culture.kGerman] = paramGuid;
            }

            // Bound to generic models like the schedule parameters, yet registered in groupLumpInt
            // with the same false flags as the options parameter, and left without a Revit
            // parameter group.
            paraArray.addParameterDefinitionShared("BuildingbookQIDExtendedData", false, Parameters.kParBbiQuantityIdExtendedData, 0, groupLumpInt, false, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                Guid paramGuid = new Guid("e76de7cf-77c8-4d76-bce0-cffa9d46eca7");

                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("e76de7cf-77c8-4d76-bce0-cffa9d46eca7");
                para[Culture.kGerman] = paramGuid;
            }

            // The build number also binds to project information. Its value therefore lives on the
            // project's single information element rather than on each generic model.
            paraArray.addParameterDefinitionShared("BuildingbookInternationalBuildNumber", false, Parameters.kBbiBuildNumber, 0, groupLumpInt, false, ParameterType.Text, BuiltInCategory.OST_ProjectInformation, ref para);
            if (para != null)
            {
                // One identifier for both cultures, as in the two blocks above. Both assignments
                // must be edited together, or the cultures stop sharing one parameter.
                Guid paramGuid = new Guid("FE4A46A9-9E4C-4E65-9E95-BB5657682045");

                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("FE4A46A9-9E4C-4E65-9E95-BB5657682045");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleQuantityID
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleQuantityID", true, Parameters.kBbiScheduleQuantityID, 0, group111, true
                , ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            // From here on every block follows one pattern: true for both flags, group111 as
            // group, generic models as category, the General Revit group and one GUID per culture.
            // Only the name string, the Parameters value and the ParameterType change from block
            // to block.
            if (para != null)
            {
                // Each schedule parameter is placed in Revit's General parameter group.
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                // From here on, each schedule parameter gets a different identifier per culture.
                // Revit matches shared parameters by GUID, so changing any of these values stops
                // existing projects from finding their stored values for that culture.
                Guid paramGuid = new Guid("a5462065-bd2f-49c1-90ff-3d9848de5511");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("0D8C8344-03B4-4CD0-AB17-7264CFEA3E0F");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleAddin
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleAddin", true, Parameters.kBbiScheduleAddin, 0, group111, true
                , ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("a2dab938-a932-431d-b64b-3f44f3078a69");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("80154421-899A-4B38-BE7C-2B45AF3A0B7B");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleAddinID
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleAddinID", true, Parameters.kBbiScheduleAddinID, 0, group111, true
                , ParameterType.Integer, BuiltInCategory.OST_GenericModel, ref para);
            // This ID is Integer. So are the subelement, category, subcategory, quantity type,
            // element, location function, count and steps parameters below. HostElementID,
            // ScheduleMaterialID, QuantityID and OriginalElementRevitIDs are Text, so ID-like
            // names do not by themselves tell the type.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("7285046a-2614-4a3f-9e50-f956f2bd658a");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("007D7BCF-EEAD-42D0-B646-96F31AB135BA");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiSheduleMaterialLabel
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleMaterialID", true, Parameters.kBbiSheduleMaterialLabel, 0, group111, true
                , ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            // Here the Parameters value kBbiSheduleMaterialLabel is registered under the name
            // string BbiParam_ScheduleMaterialID. Only this call pairs the two, so renaming either
            // side must keep them together.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("2e3ef6ef-cc80-4115-bbff-b0df9cd7ecd6");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("61CCD0BB-9E56-43F8-AE65-B38049C80F58");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleMaterial
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleMaterial", true, Parameters.kBbiScheduleMaterial, 0, group111, true
                , ParameterType.Material, BuiltInCategory.OST_GenericModel, ref para);
            // The only parameter in this method declared with ParameterType.Material. Its text
            // counterpart follows in the next block as a separate Text parameter.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("D8C1D899-BA81-4525-95C9-D82FAB512D36");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("A6FDECC0-1849-4791-9BBA-777DB6E69FE5");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleMaterialText
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleMaterialText", true, Parameters.kBbiScheduleMaterialText, 0, group111, true
                , ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("EFB19CF0-7872-4DA4-988C-DA3310A38FF0");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("1FCDB907-6534-4F77-B522-9F2431C061A9");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleAreaNet
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleAreaNet", true, Parameters.kBbiScheduleAreaNet, 0, group111, true
                , ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            // Net and gross area are separate Area parameters, each with its own GUID pair. The
            // volume pair that follows is split the same way with ParameterType.Volume.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("94E3FC73-CA0C-41FD-91F5-6F4A23758CDA");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("D2D8CF73-46FC-4BF2-98DB-F7E78545F8E2");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleAreaGross
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleAreaGross", true, Parameters.kBbiScheduleAreaGross, 0, group111, true
                , ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("261D25DD-C9F2-45C1-B995-399A98A72BDA");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("5AD5E7B5-8477-4822-A5C2-98953CB4BEB6");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleVolumeNet
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleVolumeNet", true, Parameters.kBbiScheduleVolumeNet, 0, group111, true
                , ParameterType.Volume, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("27EAA68B-8C67-451E-9ABA-54C840F29AA1");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("86CD7A50-3B81-4F17-95DA-BB37B2B52372");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleVolumeGross
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleVolumeGross", true, Parameters.kBbiScheduleVolumeGross, 0, group111, true
                , ParameterType.Volume, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("32618466-4046-4542-BF90-8250DEB204D1");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("AFE5D9CC-8CB2-46C0-9B7B-07FC9A0D1CE0");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleMeasurements
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleMeasurements", true, Parameters.kBbiScheduleMeasurements, 0, group111, true
                , ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            // Measurements is stored as Text rather than as a unit type, so Revit applies no unit
            // formatting to it.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("C54909D6-8A10-426F-993B-28F5F4100C09");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("E5F8A728-CE28-4BB0-9BF1-CC73ECA9E5BE");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleLength
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleLength", true, Parameters.kBbiScheduleLength, 0, group111, true
                , ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            // Length, height and thickness all use ParameterType.Length, so Revit shows their
            // values in the project's length units.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("A7629546-48F4-4A5C-B902-CCECE6E76A68");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("347A4571-0794-483C-A8EC-6635E7E23CCD");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleHeight
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleHeight", true, Parameters.kBbiScheduleHeight, 0, group111, true
                , ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("59D55646-77D6-4A7C-A595-37E7965D48CC");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("536AE0BB-9F27-4126-AA9F-BDD732B8BC8E");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleThickness
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleThickness", true, Parameters.kBbiScheduleThickness, 0, group111, true
                , ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("44626C4D-1229-4DF9-A6DE-CF9D2FAD0078");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("58963A93-42B8-44FC-8B21-0F7B5E909356");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleFunction
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleFunction", true, Parameters.kBbiScheduleFunction, 0, group111, true
                , ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("14D6556B-98FC-4F69-AE17-310E7A2708B2");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("51672F9F-985A-4507-A8C4-16EE8E0E46C0");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleStructuralUsage
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleStructuralUsage", true, Parameters.kBbiScheduleStructuralUsage, 0, group111, true
                , ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("D3846CE3-0630-4240-B8B4-B09B60631EB0");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("DA7852E3-C8D0-4308-AF7C-E635DFC79AE8");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleHostElementName
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleHostElementName", true, Parameters.kBbiScheduleHostElementName, 0, group111, true
                , ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("40D3F37A-AB78-474C-93ED-08AC60FF4040");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("13440F73-ED6F-4D79-9735-7D1EA274C02D");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleHostElementID
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleHostElementID", true, Parameters.kBbiScheduleHostElementID, 0, group111, true
                , ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("C952F897-20B4-4D65-8C26-CF38294CE7A6");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("3EDB3745-AE57-4346-80F4-E80A7E94C47C");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleHostQuantityID
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleHostQuantityID", true, Parameters.kBbiScheduleHostQuantityID, 0, group111, true
                , ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;

                Guid paramGuid = new Guid("CC2EBDB4-F9D8-4B56-8773-60B44404205A");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("BB051747-8614-45A1-9CA2-1157EDDBB72B");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleCircumference
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleCircumference", true, Parameters.kBbiScheduleCircumference, 0, group111
                , true, ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            // Circumference is another Length parameter. From this block on, the group111 argument
            // and the flags are split across the two source lines; their values are unchanged.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("E022C7D5-16DC-4276-B466-0FFAF4F9A3FC");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("620A1411-46AA-4E48-AEE7-321B215D577C");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleComponentName
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleComponentName", true, Parameters.kBbiScheduleComponentName, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("AF5F784A-AA61-4614-BD6F-933ABB6606A6");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("BF9C1157-AF33-4DDB-AD2B-786142702035");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleComponentFunction
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleComponentFunction", true, Parameters.kBbiScheduleComponentFunction, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("07BD4EA9-B868-4415-B589-DEB6B692269F");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("DB451BFE-B674-4D02-854C-454901D90B80");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleFamily
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleFamily", true, Parameters.kBbiScheduleFamily, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("9450B006-0B96-433E-8B99-AFF10B02219F");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("F904FF1A-370A-44A3-9F12-71DB7D2F778F");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleType
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleType", true, Parameters.kBbiScheduleType, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("C1E91794-B5F4-4379-9082-D4FD6469CEE3");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("B3FC6FB9-0CF3-41CC-A82C-B2FB9CAA7206");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleSubelementFamily
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleSubelementFamily", true, Parameters.kBbiScheduleSubelementFamily, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("B3552724-A0E5-460E-8691-FED18E5B6484");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("35317D9B-E4E3-4C84-A84A-F65BDE8E21DB");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleSubelementType
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleSubelementType", true, Parameters.kBbiScheduleSubelementType, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("b8913b55-ffc8-4e48-803a-9c55b6eaa1fb");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("6AC981FE-58A3-4004-978F-0DDDCA92DAD1");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleSubelementName
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleSubelementName", true, Parameters.kBbiScheduleSubelementName, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("7B2AC70C-0EFB-4584-BE8A-5FB392DC499A");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("9D119530-4075-43AB-AF31-9FE1164B41FA");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleSubelementID
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleSubelementID", true, Parameters.kBbiScheduleSubelementID, 0, group111
                , true, ParameterType.Integer, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("279c3055-1de1-40ea-89dc-fe56ca48c3c0");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("506A4396-21A7-469B-B003-CC2A04850702");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleCategory
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleCategory", true, Parameters.kBbiScheduleCategory, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("C10885AF-B6A1-48C6-8EDE-8AB172C87B16");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("AA0A5727-8CD2-46E4-8F17-6DFEB71C6594");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleCategoryID
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleCategoryID", true, Parameters.kBbiScheduleCategoryID, 0, group111
                , true, ParameterType.Integer, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("ADEB21D9-D1FF-4E89-B7EF-EC9351B40669");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("B821125D-92E8-4154-9C77-C02E78370748");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleSubcategory
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleSubcategory", true, Parameters.kBbiScheduleSubcategory, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("3604C786-3C1A-42E3-8C0C-61CF53932D88");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("4FA6E2D3-5E10-4EF9-907F-C731407EF1A4");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleSubcategoryID
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleSubcategoryID", true, Parameters.kBbiScheduleSubcategoryID, 0, group111
                , true, ParameterType.Integer, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("BF7FA543-413A-4327-9C5E-5B92B66B1E5C");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("1D27F1FB-0A5E-4409-98C8-0E3073B51B7C");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleQuantityType
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleQuantityType", true, Parameters.kBbiScheduleQuantityType, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("C4E2DEA9-9347-4A87-816D-FC686C977ACB");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("A451149F-1BEA-4C8F-B5BF-5E1E80B89FBE");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleQuantityTypeID
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleQuantityTypeID", true, Parameters.kBbiScheduleQuantityTypeID, 0, group111
                , true, ParameterType.Integer, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("06F4E9A7-36C5-4A07-8289-A645E0F91823");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("85381A00-10C7-4606-BD71-3B2C5FF890BF");
                para[Culture.kGerman] = paramGuid;
            }
            // Detection type is Text. The quantity type just above it has both a Text parameter
            // and an Integer ID parameter.
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleQuantityDetectionType", true, Parameters.kBbiScheduleQuantityDetectionType, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("CC403C39-58CB-4334-B25A-6BC027902AF5");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("A018EA2F-D221-4572-B8A9-495D1ED6E263");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleComments
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleComments", true, Parameters.kBbiScheduleComments, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("2FBCDCD8-A93A-4A82-A044-EBD112FD206F");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("D4C0DB59-53F2-46A1-8E7E-EDD094C18364");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleDescription
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleDescription", true, Parameters.kBbiScheduleDescription, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("4297DB9A-08D5-48B4-8491-CEB8C18416AD");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("A3C45D24-35E1-4128-82FE-C3CE3F324E53");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleProject
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleProject", true, Parameters.kBbiScheduleProject, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("4653A91D-BEB4-41D1-8384-E3D0298A7FD9");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("C7FD545B-C8B5-4624-A675-6F88F64A6E8F");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleLevel
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleLevel", true, Parameters.kBbiScheduleLevel, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("17BA8667-31B4-4EBC-B01C-91059155D287");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("B52BD02C-F404-4A28-A431-5CD331B87672");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleConstruction
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleConstruction", true, Parameters.kBbiScheduleConstruction, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("48F065BF-9C1A-48D8-A398-CC8F74550B9D");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("B5081B17-F943-4022-831D-D2BED987C65A");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleElementName
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleElementName", true, Parameters.kBbiScheduleElementName, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("4E6E1259-F203-48BD-AE26-CABE63991770");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("5581AB1F-D4F3-49C6-BCC3-CEE6825496DC");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleOriginalCategory
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleOriginalCategory", true, Parameters.kBbiScheduleOriginalCategory, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("31BAD0CF-2629-4BF7-9A44-563322CC88D5");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("CD365E9C-2F3F-45F7-A32A-435BB80CB692");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleOriginalFamily
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleOriginalFamily", true, Parameters.kBbiScheduleOriginalFamily, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("41C8770E-1DCC-452C-95BA-082926E53F1B");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("819CDCBE-3752-486D-81B7-DD7D3F13CC14");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleOriginalType
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleOriginalType", true, Parameters.kBbiScheduleOriginalType, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("D702A7EF-F11D-4210-BC3F-6B746BBAD0EA");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("D77B1607-5C5F-488F-805F-6562D296F701");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleOriginalElementRevitIDs
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleOriginalElementRevitIDs", true, Parameters.kBbiScheduleOriginalElementRevitIDs, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("081CA7FD-A6C7-4264-B7B8-6735CBF989D8");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("EF6766E0-EFFF-41D3-A4E9-42ABFEB20507");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleInnerReveals
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleInnerReveal", true, Parameters.kBbiScheduleInnerReveals, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            // Inner and outer reveals are Area parameters. Their name strings use the singular
            // Reveal, while the Parameters values use Reveals.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("4D800BB1-807F-44D0-BB55-DDC22F0FBA98");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("C038603C-290F-43C2-B71F-E7BAA816D107");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleOuterReveals
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleOuterReveal", true, Parameters.kBbiScheduleOuterReveals, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("70AA2AED-5156-4A56-8A20-D35522930BCB");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("26B4E3B3-8D50-4335-9B75-567D6B370524");
                para[Culture.kGerman] = paramGuid;
            }

            // Location function is Integer, while ScheduleFunction and ScheduleComponentFunction
            // above are Text.
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleLocationFunction", true, Parameters.kBbiScheduleLocationFunction, 0, group111
                , true, ParameterType.Integer, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("572A3492-504F-4BAB-9018-4BDF88AD9103");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("9C2F4D85-5D36-4437-B745-217C0767675E");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleElementID
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleElementID", true, Parameters.kBbiScheduleElementID, 0, group111
                , true, ParameterType.Integer, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("78476814-7D73-4CFC-B66B-ED7ECA6AB163");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("B54BAE6D-2AB2-4219-B3A7-070CC71C7949");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleWidth
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleWidth", true, Parameters.kBbiScheduleWidth, 0, group111
                , true, ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("2A505CEB-B07E-4865-AF61-4F0449BAA189");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("8FE23777-1325-40B9-A22D-3FB7274D1E92");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleStop
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleStop", true, Parameters.kBbiScheduleStop, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("8C326985-A4B9-44BD-BC50-9B5E9C6BF708");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("7953CCAE-DF31-4066-97A2-C476B718B6E2");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleDepth
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleDepth", true, Parameters.kBbiScheduleDepth, 0, group111
                , true, ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("256890A3-00DF-4DD9-9C59-476C3A96CA37");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("FE9E0CB4-DFB0-4D24-962C-10DE82CB1B09");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiSchedulePhaseCreated
            paraArray.addParameterDefinitionShared("BbiParam_SchedulePhaseCreated", true, Parameters.kBbiSchedulePhaseCreated, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            // The phase created and phase demolished parameters are both declared Text.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("AE7D9CD8-57E1-4B25-AC49-6E73EB59F59C");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("9B21DC79-FDBF-4A7F-B46A-35A680855FA2");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiSchedulePhaseDemolished
            paraArray.addParameterDefinitionShared("BbiParam_SchedulePhaseDemolished", true, Parameters.kBbiSchedulePhaseDemolished, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("4A4A617B-1FC9-4B42-A354-CE87F83BFF6D");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("4165351B-8C33-4B2D-B300-5459E93FAB00");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleHaveOverrides
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleHaveOverrides", true, Parameters.kBbiScheduleHaveOverrides, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            // HaveOverrides is declared Text, as is IsStructure further down.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("B073632C-458A-4192-97FB-8A90AE3488E2");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("CB118406-657C-4B8C-9E8A-A4DBD3675FB2");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleColumnStyle
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleColumnStyle", true, Parameters.kBbiScheduleColumnStyle, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("6A99B2C3-4A43-4FFC-89B3-0C15D2D2B91F");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("01CDEBB5-A533-468D-9C6F-765B3BC20F23");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleSideArea
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleSideArea", true, Parameters.kBbiScheduleSideArea, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("5F7EA258-F737-4106-8811-807DA664D030");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("C324F54E-EAAD-4EDC-B502-53327BE828B8");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleIsStructure
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleIsStructure", true, Parameters.kBbiScheduleIsStructure, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("22D01956-7AB9-47FD-9846-2D1D55FF637B");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("190D1787-9A1E-45CE-8CBF-395C64129562");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleAreaVOB
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleDEUAreaVOB", true, Parameters.kBbiScheduleAreaVOB, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                // This parameter gets only a German identifier; no English one is set here.
                Guid paramGuid = new Guid("DC001A01-7579-4059-AE85-CBDD3261F088");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleVolumeVOB
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleDEUVolumeVOB", true, Parameters.kBbiScheduleVolumeVOB, 0, group111
                , true, ParameterType.Volume, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                // This parameter also gets only a German identifier, like the area parameter
                // above.
                Guid paramGuid = new Guid("AE2DE55B-B589-4686-A60C-608DA90A1757");
                para[Culture.kGerman] = paramGuid;
            }

            //Parameters.kBbiScheduleElementCount
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleElementCount", true, Parameters.kBbiScheduleElementCount, 0, group111
                , true, ParameterType.Integer, BuiltInCategory.OST_GenericModel, ref para);
            // Element count and component count are Integer parameters, so they take whole numbers
            // only.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("E81C858C-57FA-4B30-ABA0-71BA41F98F11");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("C5DC4FC8-6B68-460D-8FC9-9E12BEF9237A");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleComponentCount
            paraArray.addParameterDefinitionShared("BbiParam_ScheduleComponentCount", true, Parameters.kBbiScheduleComponentCount, 0, group111
                , true, ParameterType.Integer, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("CAF30D72-D65F-4637-9AD8-FA96043AD657");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("B245DAF8-AABA-4BEF-AD22-259788CBF21C");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleEaveLength
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_EaveLength", true, Parameters.kBbiScheduleEaveLength, 0, group111
                , true, ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            // From here on the name strings have an underscore after Schedule, for example
            // BbiParam_Schedule_EaveLength, whereas earlier ones read like
            // BbiParam_ScheduleLength. Each string is passed exactly as written, so edits must
            // keep that form.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("9c9485b9-c270-44ae-926f-1bfb52fe8e55");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("e10a408f-0b10-443c-805c-3f1976c1b4ea");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleOverhang
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_Overhang", true, Parameters.kBbiScheduleOverhang, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            // Overhang is Text while eave length above is Length. The gable overhang further down
            // is Text as well.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("891df531-b9fd-4b2b-96e0-51da86ce43ef");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("18871ead-7c84-43c6-aa52-6800e746aae5");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleExteriorSurfaceGross
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_ExteriorSurfaceGross", true, Parameters.kBbiScheduleExteriorSurfaceGross, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("70c79198-0298-4d9d-969d-7f8be949c5c1");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("9303123e-21b6-4e39-8ff6-43afc2cfd6fa");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleExteriorSurfaceNet
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_ExteriorSurfaceNet", true, Parameters.kBbiScheduleExteriorSurfaceNet, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("83af427a-6493-4af3-a128-6f64799092b4");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("d327005c-7867-4261-a2fa-f8beb26dba65");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleFootingArea
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_FootingArea", true, Parameters.kBbiScheduleFootingArea, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("389e636d-836d-4e1b-9747-ac8c033c7278");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("702cfe5f-e01f-43f5-b8b2-991c76988809");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleFootprintArea
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_FootprintArea", true, Parameters.kBbiScheduleFootprintArea, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("35064f7e-17b0-4986-b8b6-bd63a8243c66");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("734d7cbd-3c4e-41f0-a92a-58b0935ca43c");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleFreeSurface
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_FreeSurface", true, Parameters.kBbiScheduleFreeSurface, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("fecde891-8a99-4d20-9080-b030efe95b6c");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("fc89bd2c-b8d8-41a5-8d9a-8c4819161aae");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleFrontFacesArea
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_FrontFacesArea", true, Parameters.kBbiScheduleFrontFacesArea, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("27b4842d-a2f8-4930-92b3-917e6d05734c");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("0549ce0b-e6f5-433a-b35f-8b842298e01f");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleGableOverhang
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_GableOverhang", true, Parameters.kBbiScheduleGableOverhang, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("293c6573-d7ad-48e9-984a-466c45abb212");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("3e76bf4e-aa2a-4e75-b0ca-080edfd22859");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleGableLength
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_GableLength", true, Parameters.kBbiScheduleGableLength, 0, group111
                , true, ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("90c1e978-f1c0-4ca1-8ab0-f6dc1d413ab2");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("110ae120-3bef-4322-9766-0e68476fa864");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleGirthedArea
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_GirthedArea", true, Parameters.kBbiScheduleGirthedArea, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("12f1eaf4-82a3-4fda-9b8c-8e71ec75a5e9");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("a7dc5421-1082-4cc0-8965-75ea7eaac771");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleHipRafterLength
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_HipRafterLength", true, Parameters.kBbiScheduleHipRafterLength, 0, group111
                , true, ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("6d54705b-20cf-439c-ac8e-1623b6bf63c7");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("c3cac38b-a5de-426c-aa29-f5a08159ef0f");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleInteriorSurfaceGross
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_InteriorSurfaceGross", true, Parameters.kBbiScheduleInteriorSurfaceGross, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("cba31df1-26b4-4692-8b8a-ccfa1ac7abc5");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("05b73903-c4fb-421f-956a-8fd502cb1150");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleInteriorSurfaceNet
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_InteriorSurfaceNet", true, Parameters.kBbiScheduleInteriorSurfaceNet, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("582dc8c6-7f94-490d-bef0-027444b7669f");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("fd187998-b359-4e57-91a4-41cf9f27989b");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleRidgeHeight
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_RidgeHeight", true, Parameters.kBbiScheduleRidgeHeight, 0, group111
                , true, ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("9643f95b-97b0-4896-95ac-025d1fb9a5ed");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("991edda9-d503-40b0-9eb3-c39522bbe96b");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleRidgeLength
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_RidgeLength", true, Parameters.kBbiScheduleRidgeLength, 0, group111
                , true, ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("e4339da0-ea27-4b56-a809-01a54a860d6f");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("ce6063d1-bd34-4f9e-8f5a-df75f3e06655");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleRiserHeight
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_RiserHeight", true, Parameters.kBbiScheduleRiserHeight, 0, group111
                , true, ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("9e5c42c3-4144-46e0-a70a-587ed46c9031");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("58d3afab-d4be-4bfd-be0e-e1e69034fed8");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleSlope
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_Slope", true, Parameters.kBbiScheduleSlope, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            // Slope is Text, so no unit conversion applies to its value.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("9bab12c0-78da-4bc4-9590-5b99c780e127");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("1d01a3a0-e405-465c-a605-0eab94231448");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleSteps
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_Steps", true, Parameters.kBbiScheduleSteps, 0, group111
                , true, ParameterType.Integer, BuiltInCategory.OST_GenericModel, ref para);
            // Steps is Integer, like the count parameters.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("c0ba78a6-c44a-4718-aa62-589c709d0fcd");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("8da1fddb-28bd-41c0-a7da-55e61368eaac");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleTreadDepth
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_TreadDepth", true, Parameters.kBbiScheduleTreadDepth, 0, group111
                , true, ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("9815c12f-0f6b-4698-93be-8c397ecdc6c4");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("7531563a-3ea5-4e2c-a819-8742a49a56f6");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleTouchingFaceArea
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_TouchingFaceArea", true, Parameters.kBbiScheduleTouchingFaceArea, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("6f35bd59-af6d-4c7c-a2c7-757cefc0a335");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("2f3c071d-4d96-4ad3-899b-c002a87c8d25");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleValleyLength
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_ValleyLength", true, Parameters.kBbiScheduleValleyLength, 0, group111
                , true, ParameterType.Length, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("d9e61b89-8ef0-4da0-aceb-71f962f1052c");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("bbd39bea-1170-4ca0-9a4f-8f16fa740e14");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleVerticalArea
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_VerticalArea", true, Parameters.kBbiScheduleVerticalArea, 0, group111
                , true, ParameterType.Area, BuiltInCategory.OST_GenericModel, ref para);
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("40cf456f-f32f-4e68-96b2-e2e9bbc1c77e");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("dd89ee5d-2c8c-40fb-9622-46823227d88f");
                para[Culture.kGerman] = paramGuid;
            }
            //Parameters.kBbiScheduleMultistoryTopLevel
            paraArray.addParameterDefinitionShared("BbiParam_Schedule_MultistoryTopLevel", true, Parameters.kBbiScheduleMultistoryTopLevel, 0, group111
                , true, ParameterType.Text, BuiltInCategory.OST_GenericModel, ref para);
            // Last parameter registered. New parameters go after it and before the final return,
            // each with a GUID per culture that no other block uses, because Revit identifies
            // shared parameters by GUID.
            if (para != null)
            {
                para.RevitParameterGroup = BuiltInParameterGroup.PG_GENERAL;
                Guid paramGuid = new Guid("c42ff042-fcc8-4076-a818-e7e23f67a400");
                para[Culture.kNeutral] = paramGuid;
                paramGuid = new Guid("f7bb1496-8d71-463e-a8a8-556fb04fe1f1");
                para[Culture.kGerman] = paramGuid;
            }
            // Returns success even if some parameter registrations yielded null.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Called when the UI language changes. Cached strings and fields are reset before the
        /// ribbon is re-translated, so the new texts are read under the new culture.
        /// </summary>
        public override ResultStatus UILanguageChanged()
        {
            List<string> storesForDeletion = new List<string>();

            // Cached strings are cleared before the new culture is applied, so that no stale
            // translations remain.
            BrxUiStringResources.resetStrings();
            // The common UI strings take the culture that BrxLocalisation reports now, after the
            // module strings have been cleared.
            BrxUiCmnStringResources.instance().setUiCulture(BrxLocalisation.getUiCulture());

            // Field data is reset here, presumably so it is rebuilt under the new language.
            BrxFieldsManager.instance().reset();

            // mgr supplies the new panel name. translateRibbonItem fetches its own resource
            // managers separately for the button texts.
            BrxResourceManager mgr = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            // Without the module's resource managers nothing can be translated, so the method
            // fails before touching the ribbon.
            if (mgr == null)
                return ResultStatus.kFail;

            // The panel is looked up through the startup resource manager, while the new texts
            // come from the current resource manager. The lookup therefore uses the tab name from
            // the culture the ribbon was built with.
            BrxResourceManager res_mgr = BrxResourceManagerProvider.getStartupResourceManager(Modules.kBuildingBookInternational);
            // Both managers are required. The method fails without renaming anything if either one
            // is missing.
            if (res_mgr == null)
                return ResultStatus.kFail;

            // The panel list is requested with the string stored under RibbonTabQuantification.
            // The loop below then picks this module's panel out of that list by name.
            string brxQuantificationPanelName = res_mgr.getString("RibbonTabQuantification");
            // The panels come from the current context, not from the controlled application used
            // at startup.
            List<RibbonPanel> brxRbnPanels = BrxContext.currentContext().GetRibbonPanels(brxQuantificationPanelName);

            // Example: after startup, ribbonName holds the panel's original name. On the first
            // language change that panel matches, is renamed to the RibbonPannelAppName text, and
            // ribbonName takes that text. The second change then finds the panel under its new
            // name.
            foreach (RibbonPanel brxRbnPanel in brxRbnPanels)
            {
                // Null panels are skipped.
                if (brxRbnPanel == null) continue;

                // Only the panel whose name equals the stored ribbonName is renamed. The new name
                // is stored back first, so the next language change finds the panel under its
                // translated name.
                if (this.ribbonName != brxRbnPanel.Name) continue;
                // The new panel name is read from mgr, not from the startup manager used for the
                // panel lookup.
                string ribbonPannelAppName = mgr.getString("RibbonPannelAppName");
                this.ribbonName = ribbonPannelAppName;
                // Name and Title both receive the translated text, so the panel's identity changes
                // with each language switch.
                brxRbnPanel.Name = ribbonPannelAppName;
                brxRbnPanel.Title = this.ribbonName;

                IList<RibbonItem> brxRbnItemCol = brxRbnPanel.GetItems();
                // A panel without an item list is skipped after it has been renamed.
                if (brxRbnItemCol == null) continue;

                foreach (RibbonItem brxRbnItm in brxRbnItemCol)
                {
                    // Null entries are skipped and do not count as failures.
                    if (brxRbnItm == null) continue;

                    // The return value is ignored, so one item that fails to translate leaves the
                    // rest of the panel unaffected.
                    translateRibbonItem(brxRbnItm);

                }
            }

            // Reports OK even when no panel matched. In that case nothing was renamed or labelled
            // again.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the building book internationalization manager singleton.
        /// </summary>
        public override BrxInternationalizationManager getInternationalizationManager()
        {
            // Every call returns the same manager from instance(), including the one
            // registerObjects obtains.
            return BrxBuildingBookInternationalizationManager.instance();
        }

#endregion

        /// <summary>
        /// Always reports that family files were not copied.
        /// </summary>
        public override ResultStatus checkFamilyFiles()
        {
            // No files are inspected; the status is fixed whatever the state of the document or
            // the installation.
            return ResultStatus.kFamilyNotFound;
        }

        #region Static members

        /// <summary>
        /// Get singleton reference.
        /// </summary>
        /// <returns></returns>
        public static BrxBuildingBookApp getApplication()
        {
            // Returns the static field. It is null unless something assigns it.
            return mApplication;
        }
        #endregion

        #region Protected members

        /// <summary>
        /// Labels one ribbon item from resources and recurses into pulldowns. Push buttons are
        /// matched by command class name and the pulldown by its Name. A match sets the text,
        /// tooltip, long description and both images. Unmatched items are left untouched and still
        /// return OK. Both callers ignore the status.
        /// </summary>
        protected ResultStatus translateRibbonItem(RibbonItem rbnItm)
        {
            // A null item returns a failure status rather than throwing.
            if (rbnItm == null)
                return ResultStatus.kFail;

            // Building book texts and images are loaded from the executing assembly. The language
            // button uses the module manager fetched below.
            BrxResourceManager builderBuilderBuildingBook = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational, Assembly.GetExecutingAssembly());
            // Both managers are fetched for every item. A missing one fails the call even for an
            // item that needs only the other.
            if (builderBuilderBuildingBook == null)
                return ResultStatus.kFail;

            BrxResourceManager res_mgr = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (res_mgr == null)
                return ResultStatus.kFail;

            // Only push buttons and pulldown buttons are handled. Any other item type falls
            // through to OK unchanged.
            if (rbnItm.ItemType == RibbonItemType.PushButton)
            {
                // The as cast yields null on a type mismatch, which is reported as a failure
                // instead of throwing.
                PushButton rbnPushBtn = rbnItm as PushButton;
                if (rbnPushBtn == null)
                    return ResultStatus.kFail;

                // Buttons are matched by the full class name string of their command. Renaming or
                // moving a command class silently leaves its button untranslated.
                if (rbnPushBtn.ClassName == "Jalranix.BrxApplication.BrxBuildingBookCalculationCmd")
                {
                    // Every button uses the same key scheme: Lvl1 for the visible text, Lvl2 for
                    // the tooltip and Lvl3 for the long description, here MNU_BB_CALCULATE_Lvl1 to
                    // Lvl3.
                    rbnPushBtn.ItemText = builderBuilderBuildingBook.getString("MNU_BB_CALCULATE_Lvl1");
                    rbnPushBtn.ToolTip = builderBuilderBuildingBook.getString("MNU_BB_CALCULATE_Lvl2");
                    rbnPushBtn.LongDescription = builderBuilderBuildingBook.getString("MNU_BB_CALCULATE_Lvl3");

                    // The small bitmap goes to Image and the large one to LargeImage. All bitmap
                    // keys end in _Small and _Large.
                    rbnPushBtn.Image = builderBuilderBuildingBook.getBitmap("Ribbon_Calculate_Small");
                    rbnPushBtn.LargeImage = builderBuilderBuildingBook.getBitmap("Ribbon_Calculate_Large");
                }
                else if(rbnPushBtn.ClassName == "Jalranix.BrxApplication.BrxBuildingBookCalcOptCmd")
                {
                    // Calculation settings button, with the same Lvl1 to Lvl3 texts and the same
                    // pair of images.
                    rbnPushBtn.ItemText = builderBuilderBuildingBook.getString("MNU_BB_CALC_SETTINGS_Lvl1");
                    rbnPushBtn.ToolTip = builderBuilderBuildingBook.getString("MNU_BB_CALC_SETTINGS_Lvl2");
                    rbnPushBtn.LongDescription = builderBuilderBuildingBook.getString("MNU_BB_CALC_SETTINGS_Lvl3");

                    rbnPushBtn.Image = builderBuilderBuildingBook.getBitmap("Ribbon_CalcOpt_Small");
                    rbnPushBtn.LargeImage = builderBuilderBuildingBook.getBitmap("Ribbon_CalcOpt_Large");
                }
                else if(rbnPushBtn.ClassName == "Jalranix.BrxApplication.BrxBuildingBookSelectByQIDCmd")
                {
                    // Button that selects elements by QID, labelled by the same scheme.
                    rbnPushBtn.ItemText = builderBuilderBuildingBook.getString("MNU_BB_SELECT_BY_QID_Lvl1");
                    rbnPushBtn.ToolTip = builderBuilderBuildingBook.getString("MNU_BB_SELECT_BY_QID_Lvl2");
                    rbnPushBtn.LongDescription = builderBuilderBuildingBook.getString("MNU_BB_SELECT_BY_QID_Lvl3");

                    rbnPushBtn.Image = builderBuilderBuildingBook.getBitmap("Ribbon_SelectElementByQID_Small");
                    rbnPushBtn.LargeImage = builderBuilderBuildingBook.getBitmap("Ribbon_SelectElementByQID_Large");
                }
                else if (rbnPushBtn.ClassName == "Jalranix.BrxApplication.BrxHideShowByCategoryCmd")
                {
                    // Button that hides or shows by category, labelled by the same scheme.
                    rbnPushBtn.ItemText = builderBuilderBuildingBook.getString("MNU_BB_HIDESHOW_BY_CATEGORY_Lvl1");
                    rbnPushBtn.ToolTip = builderBuilderBuildingBook.getString("MNU_BB_HIDESHOW_BY_CATEGORY_Lvl2");
                    rbnPushBtn.LongDescription = builderBuilderBuildingBook.getString("MNU_BB_HIDESHOW_BY_CATEGORY_Lvl3");

                    rbnPushBtn.Image = builderBuilderBuildingBook.getBitmap("Ribbon_HideShowByCategory_Small");
                    rbnPushBtn.LargeImage = builderBuilderBuildingBook.getBitmap("Ribbon_HideShowByCategory_Large");
                }
                else if(rbnPushBtn.ClassName == "Jalranix.BrxApplication.BrxShowQIDsCmd")
                {
                    // This branch and the next three match buttons inside the pulldown. They are
                    // reached through the pulldown branch's recursion, not from the panel's
                    // top-level items.
                    rbnPushBtn.ItemText = builderBuilderBuildingBook.getString("MNU_BB_SHOW_QID_Lvl1");
                    rbnPushBtn.ToolTip = builderBuilderBuildingBook.getString("MNU_BB_SHOW_QID_Lvl2");
                    rbnPushBtn.LongDescription = builderBuilderBuildingBook.getString("MNU_BB_SHOW_QID_Lvl3");

                    rbnPushBtn.Image = builderBuilderBuildingBook.getBitmap("Ribbon_ShowQID_Small");
                    rbnPushBtn.LargeImage = builderBuilderBuildingBook.getBitmap("Ribbon_ShowQID_Large");
                }
                else if (rbnPushBtn.ClassName == "Jalranix.BrxApplication.BrxHideQIDsCmd")
                {
                    rbnPushBtn.ItemText = builderBuilderBuildingBook.getString("MNU_BB_HIDE_QID_Lvl1");
                    rbnPushBtn.ToolTip = builderBuilderBuildingBook.getString("MNU_BB_HIDE_QID_Lvl2");
                    rbnPushBtn.LongDescription = builderBuilderBuildingBook.getString("MNU_BB_HIDE_QID_Lvl3");

                    rbnPushBtn.Image = builderBuilderBuildingBook.getBitmap("Ribbon_HideQID_Small");
                    rbnPushBtn.LargeImage = builderBuilderBuildingBook.getBitmap("Ribbon_HideQID_Large");
                }
                else if (rbnPushBtn.ClassName == "Jalranix.BrxApplication.BrxShowMaterialIDsCmd")
                {
                    rbnPushBtn.ItemText = builderBuilderBuildingBook.getString("MNU_BB_SHOW_MATID_Lvl1");
                    rbnPushBtn.ToolTip = builderBuilderBuildingBook.getString("MNU_BB_SHOW_MATID_Lvl2");
                    rbnPushBtn.LongDescription = builderBuilderBuildingBook.getString("MNU_BB_SHOW_MATID_Lvl3");

                    rbnPushBtn.Image = builderBuilderBuildingBook.getBitmap("Ribbon_ShowMaterialIDs_Small");
                    rbnPushBtn.LargeImage = builderBuilderBuildingBook.getBitmap("Ribbon_ShowMaterialIDs_Large");
                }
                else if (rbnPushBtn.ClassName == "Jalranix.BrxApplication.BrxHideMaterialIDsCmd")
                {
                    rbnPushBtn.ItemText = builderBuilderBuildingBook.getString("MNU_BB_HIDE_MATID_Lvl1");
                    rbnPushBtn.ToolTip = builderBuilderBuildingBook.getString("MNU_BB_HIDE_MATID_Lvl2");
                    rbnPushBtn.LongDescription = builderBuilderBuildingBook.getString("MNU_BB_HIDE_MATID_Lvl3");

                    rbnPushBtn.Image = builderBuilderBuildingBook.getBitmap("Ribbon_HideMaterialIDs_Small");
                    rbnPushBtn.LargeImage = builderBuilderBuildingBook.getBitmap("Ribbon_HideMaterialIDs_Large");
                }
                else if (rbnPushBtn.ClassName == "Jalranix.BrxApplication.BrxChangeUILanguageCmd")
                {
                    // This button takes its texts and images from the calculation module's
                    // resources. All other buttons read from this assembly's building book
                    // resources.
                    rbnPushBtn.ItemText = res_mgr.getString("MNU_BB_ChangeUILanguage_Lvl1");
                    // The tooltip and long description also come from res_mgr, so all five values
                    // of this button follow that manager.
                    rbnPushBtn.ToolTip = res_mgr.getString("MNU_BB_ChangeUILanguage_Lvl2");
                    rbnPushBtn.LongDescription = res_mgr.getString("MNU_BB_ChangeUILanguage_Lvl3");

                    rbnPushBtn.Image = res_mgr.getBitmap("Ribbon_ChangeUILanguage_Small");
                    rbnPushBtn.LargeImage = res_mgr.getBitmap("Ribbon_ChangeUILanguage_Large");
                }
                else if (rbnPushBtn.ClassName == "Jalranix.BrxApplication.BrxPurgeBPQ2014Cmd")
                {
                    // Purge button, labelled from the building book resources by the same scheme.
                    rbnPushBtn.ItemText = builderBuilderBuildingBook.getString("MNU_BB_PURGE_BPQ2014_Lvl1");
                    rbnPushBtn.ToolTip = builderBuilderBuildingBook.getString("MNU_BB_PURGE_BPQ2014_Lvl2");
                    rbnPushBtn.LongDescription = builderBuilderBuildingBook.getString("MNU_BB_PURGE_BPQ2014_Lvl3");

                    rbnPushBtn.Image = builderBuilderBuildingBook.getBitmap("Ribbon_PurgeBPQ_2014_Small");
                    rbnPushBtn.LargeImage = builderBuilderBuildingBook.getBitmap("Ribbon_PurgeBPQ_2014_Large");
                }
            }
            else if (rbnItm.ItemType == RibbonItemType.PulldownButton)
            {
                // A pulldown-typed item that fails the cast is reported as a failure, as in the
                // push-button branch.
                PulldownButton rbnPulldownBtn = rbnItm as PulldownButton;
                if (rbnPulldownBtn == null)
                    return ResultStatus.kFail;

                // The pulldown is identified by its Name, which equals the resource key. Name is
                // never rewritten, so the match still works after any number of language changes.
                if (rbnPulldownBtn.Name == "MNU_BB_QID_Lvl1")
                {
                    // The pulldown's texts use the same Lvl1 to Lvl3 scheme, with its own
                    // Ribbon_QIDs images.
                    rbnPulldownBtn.ItemText = builderBuilderBuildingBook.getString("MNU_BB_QID_Lvl1");
                    rbnPulldownBtn.ToolTip = builderBuilderBuildingBook.getString("MNU_BB_QID_Lvl2");
                    rbnPulldownBtn.LongDescription = builderBuilderBuildingBook.getString("MNU_BB_QID_Lvl3");

                    rbnPulldownBtn.Image = builderBuilderBuildingBook.getBitmap("Ribbon_QIDs_Small");
                    rbnPulldownBtn.LargeImage = builderBuilderBuildingBook.getBitmap("Ribbon_QIDs_Large");
                }

                // Child buttons of a pulldown are translated by recursing into this method. A
                // pulldown with no item list counts as a failure.
                IList<PushButton> subRbnItmList = rbnPulldownBtn.GetItems();
                // This check comes after the pulldown's own texts were set, so those stay in place
                // even when the call reports failure.
                if (subRbnItmList == null)
                    return ResultStatus.kFail;

                // The children are typed PushButton, so each recursive call takes the push-button
                // branch and matches its command class name.
                foreach (RibbonItem subRbnItm in subRbnItmList)
                {
                    if (subRbnItm == null)
                        continue;

                    // A failure in one child is ignored, so the remaining children are still
                    // translated.
                    translateRibbonItem(subRbnItm);
                }
            }

            // OK is returned whenever no check failed, including when no branch matched the item.
            return ResultStatus.kOk;
        }

        #endregion
    }
}
