/*
 * Starts and stops the base module of the Revit add-in. On startup it stores itself as the static
 * application instance and keeps the add-in id. It then registers with the application manager,
 * sets up the shared event hub, and attaches the updater, cache and export managers as event
 * handlers. Last, it registers an updater that fires on geometry changes in a fixed set of
 * categories, and it needs the stored add-in id to be set before that. On shutdown it unregisters,
 * turns off event notification and removes the updater, while the other overrides answer the
 * module callbacks.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxApplication;
using Jalranix.RrxUi;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using System.Reflection;

namespace Jalranix.RrxApplication
{
    [Regeneration(RegenerationOption.Manual)]
    public class RrxCommonApp : RrxExternalApplication, IExternalApplication
    {
        /// <summary>
        /// Set to the running instance in OnStartup and returned by getApplication. It stays null
        /// until startup reaches that assignment, and RrxUpdater.GetUpdaterId reads the add-in id
        /// through it.
        /// </summary>
        static RrxCommonApp mApplication = null;
        private RrxUpdater mUpdater;
        /// <summary>
        /// Holds the add-in id captured at startup. The updater combines it with its fixed GUID to
        /// form its UpdaterId.
        /// </summary>
        private AddInId mAddInId;
        private RrxUpdaterElementBodyData mCacheElementBodyData;
        public virtual Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
        {
            // The module is unregistered first. Then SuppressNotification is set, so
            // RrxUpdater.Execute stops forwarding element changes to the event handlers.
            RrxApplicationManager.instance().unregisterApplication(this);
            // mUpdater is still null when startup never reached the point of creating it, and then
            // there is no updater to unregister.
            RrxApplicationEvents.instance().SuppressNotification = true;
            //-----------------------------------------------
            if (mUpdater != null)
                UpdaterRegistry.UnregisterUpdater(this.mUpdater.GetUpdaterId());
            //-----------------------------------------------


            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public virtual Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            // 1. This method is where everything begins
            // it will be called by Revit before any other method

            if (application == null)
                return Autodesk.Revit.UI.Result.Failed;
            if (application.ControlledApplication == null)
                return Autodesk.Revit.UI.Result.Failed;

            // Every step below runs inside this context, which is disposed when the block ends,
            // whether startup returns Succeeded or Failed.
            using (RrxContext dummyContext = new RrxContext(Jalranix.RrxEnums.Projects.kNone, application, false))
            {
                try
                {
                    ResultStatus status = ResultStatus.kOk;
                    // These two assignments must come before the updater is registered, because
                    // RegisterUpdater and every AddTrigger call GetUpdaterId, which reads the
                    // add-in id through getApplication.
                    mApplication = this;

                    // for the updater
                    mAddInId = application.ActiveAddInId;

                    // 2. Register this TAR DACH module with DACH framework
                    status = RrxApplicationManager.instance().registerApplication(this);

                    // 3. Initialize the event handler with the Revit application
                    status = RrxApplicationEvents.instance().initApplicationEvents(application);

                    // 4. Register DACH internal event handlers:
                    status = RrxApplicationEvents.instance().registerEventHandler(RrxUpdaterManager.instance());
                    status = RrxApplicationEvents.instance().registerEventHandler(RrxCacheManager.instance());

                    // The export manager handles kFileExporting and kFileExported by turning a 3D
                    // visibility parameter on the material family's types on and back off.
                    status = RrxApplicationEvents.instance().registerEventHandler(RrxExportManager.instance());

                    // 5. Create updaters and register elements
                    status = RrxUpdaterManager.instance().registerUpdaterElementData(RrxUpdaterElementBodyData.mDefaultData,
                                                                                     RrxUpdaterManager.EDataType.kElementBodyData);
                    
                    //6. Generica External Updaters
                    //------------------------------
                    mUpdater = new RrxUpdater();
                    if (mUpdater != null)
                    {
                        // Registration comes before the triggers, since each AddTrigger names the
                        // updater by its registered id.
                        UpdaterRegistry.RegisterUpdater(mUpdater);

                        //------------------------------------------------------------------
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_Walls), Element.GetChangeTypeGeometry());
                        // Each trigger pairs the same updater id with one category filter and
                        // geometry changes, so Execute runs when the geometry of an element in any
                        // of these categories changes. Some categories are given as raw numbers
                        // cast to BuiltInCategory.
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_Windows), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_Doors), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter((BuiltInCategory)(-2000997)), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter((BuiltInCategory)(-2000999)), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter((BuiltInCategory)(-2000182)), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter((BuiltInCategory)(-2000181)), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_Floors), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter((BuiltInCategory)(-2000898)), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_Roofs), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_Ceilings), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter((BuiltInCategory)(-2000899)), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_Columns), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_StructuralFramingSystem), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter((BuiltInCategory)(-2000321)), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallPanels), Element.GetChangeTypeGeometry());
                        UpdaterRegistry.AddTrigger(this.mUpdater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallMullions), Element.GetChangeTypeGeometry());
                    }
                    //------------------------------

                    //------------------------------
                    IntPtr rootHandle = RrxUiManager.instance().getRevitWindowHandle();

                    RrxResourceManager resWindowsDebugMessages = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase, RrxUtil.getCommonAssembly());

                    // Reaching this line means no step threw, so startup reports Succeeded.
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                catch (Exception ex)
                {
                    // Any exception during startup is shown in an error task dialog with a
                    // localized title and message, the module name filled into the message and the
                    // exception text as detail, and then Failed is returned.
                    RrxResourceManager res = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase, RrxUtil.getCommonAssembly());
                    RrxUiManager.instance().showTaskDialog_Error(RrxUiManager.instance().getCurrentDialog(),
                                                                res.getString("TaskDialog_ApplicationLoadFailed"),
                                                                string.Format(res.getString("ERROR_DachCommand_Crashed"), res.getString("ModuleNameBase")),
                                                                ex.ToString());
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
        }
        /// <summary>
        /// Called at the start of each command, so every command begins with the dictionary manager
        /// reset.
        /// </summary>
        public override ResultStatus commandStarted()
        {
            //Notify the Dictionary Manager that a new command has started.
            RrxDictionaryManager.instance().reset();
            return ResultStatus.kOk;
        }
        public override ResultStatus commandEnded()
        {
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Returns the localized module name from the base module's resources, or null when no
        /// resource manager is found for the executing assembly.
        /// </summary>
        public override System.String name()
        {
            RrxResourceManager res = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase, Assembly.GetExecutingAssembly());
            if (res == null) return null;
            return res.getString("ModuleNameBase");
        }
        public override Modules module() { return Modules.kRrxBase; }

        /// <summary>
        /// Creates the build-number data for the base module and registers it with the shared event
        /// hub so that it receives events; the method returns kOk.
        /// </summary>
        public override ResultStatus registerObjects()
        {
            RrxBuildNumberData buildData = new RrxBuildNumberData(Modules.kRrxBase);
            if (buildData != null)
                RrxApplicationEvents.instance().registerEventHandler(buildData);
            RrxUiUtil ui = RrxUiUtil.getInstance();
            return ResultStatus.kOk;
        }

        public override ResultStatus UILanguageChanged()
        {
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Returns the instance stored by OnStartup, or null before startup has run.
        /// </summary>
        public static RrxCommonApp getApplication() { return RrxCommonApp.mApplication; }
        public AddInId AddInId
        {
            get { return this.mAddInId; }
        }
    }
}
