/*
 * Coordinates every registered external application around the host's command lifecycle and UI
 * language changes, through one lazily created shared instance. A command runs commandStarted,
 * optionally commandEnding, and then commandEnded. The start and ending steps turn application
 * event notifications off, and only commandEnded turns them back on. The start and end steps also
 * reset shared views and caches. The first commandStarted triggers a one-time object registration,
 * which ends by asking the quantity configuration manager to register its collected data, and that
 * manager looks applications up through this class's module indexer.
 */
using Jalranix.BrxApplication;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;
using Jalranix.CyvivikDataManagers;
using Jalranix.CyvivikUi;
using Jalranix.BrxEnums;
using System;

namespace Jalranix.CyvivikApplication
{
    public class CyvivikApplicationManager : IDisposable
    {
        /// <summary>
        /// Shared instance returned by instance(); it is created on the first call and never
        /// cleared here.
        /// </summary>
        private static CyvivikApplicationManager mpManager = null;
        /// <summary>
        /// Set by the first checkRegisterObjects call and never reset, so the one-time registration
        /// runs at most once per manager.
        /// </summary>
        private bool mbFirstJALRANIXCommandStarted;
        private readonly System.Collections.Generic.List<BrxExternalApplication> mApplications = new System.Collections.Generic.List<BrxExternalApplication>();
        public CyvivikApplicationManager() { mbFirstJALRANIXCommandStarted = false; }

        public static CyvivikApplicationManager instance()
        {
            if (null == mpManager)
            {
                mpManager = new CyvivikApplicationManager();
            }
            return mpManager;
        }

        /// <summary>
        /// Adding an application that is already listed is a no-op that still returns kOk, so each
        /// instance appears at most once. List order is registration order, which sets the order of
        /// every notification loop and decides which application the module indexer finds first.
        /// </summary>
        public ResultStatus registerApplication(BrxExternalApplication application)
        {
            if (null == application)
            {
                return ResultStatus.kInvalidInput;
            }

            if (!mApplications.Contains(application))
            {
                mApplications.Add(application);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Removing an application that was never registered also returns kOk.
        /// </summary>
        public ResultStatus unregisterApplication(BrxExternalApplication application)
        {
            if (null == application)
            {
                return ResultStatus.kInvalidInput;
            }

            if (mApplications.Contains(application))
            {
                mApplications.Remove(application);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// The argument is only checked for null; every registered application is notified, not
        /// just the one passed. Registration runs before notifications are suppressed. Each
        /// application's internationalization manager hears of the start before the application
        /// itself, and views are reset last.
        /// </summary>
        public ResultStatus commandStarted(BrxExternalApplication application)
        {
            if (null == application)
            {
                return ResultStatus.kInvalidInput;
            }

            checkRegisterObjects();

            BrxApplicationEvents.instance().SuppressNotification = true;

            foreach (BrxExternalApplication considerApplication in mApplications)
            {
                if (null != considerApplication)
                {
                    BrxInternationalizationManager internationalization = considerApplication.getInternationalizationManager();

                    if (null != internationalization)
                    {
                        internationalization.onCommandStarted();
                    }

                    considerApplication.commandStarted();
                }
            }

            BrxViewsManager.instance().reset();

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Every application is told the command ended, then the cache, parameter, view and body
        /// managers are reset. All of this happens while notifications are still suppressed.
        /// </summary>
        public ResultStatus commandEnded(BrxExternalApplication application)
        {
            if (null == application)
            {
                return ResultStatus.kInvalidInput;
            }

            foreach (BrxExternalApplication considerApplication in mApplications)
            {
                if (null != considerApplication)
                {
                    considerApplication.commandEnded();
                }
            }

            Jalranix.BrxUtils.BrxCacheManager.instance().reset();
            Jalranix.BrxParameters.BrxParametersManager.instance().reset(true);
            BrxViewsManager.instance().reset();
            BrxBodyManager.instance().reset();

            // IMPORTANT - This is set in commandStarted
            BrxApplicationEvents.instance().SuppressNotification = false;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Suppresses notifications and passes bSetPersistencyData to each application's
        /// internationalization manager; the applications themselves are not called. Notifications
        /// stay off until commandEnded.
        /// </summary>
        public ResultStatus commandEnding(BrxExternalApplication application, bool bSetPersistencyData)
        {
            if (null == application)
            {
                return ResultStatus.kInvalidInput;
            }

            BrxApplicationEvents.instance().SuppressNotification = true;

            foreach (BrxExternalApplication considerApplication in mApplications)
            {
                if (null != considerApplication)
                {
                    BrxInternationalizationManager internationalization = considerApplication.getInternationalizationManager();

                    if (null != internationalization)
                    {
                        internationalization.onCommandEnding(bSetPersistencyData);
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// The flag is set before the loop, so any later call just returns kOk. The order matters:
        /// applications register their objects, then the UI factory is created and the fields
        /// manager reset, and only then is quantity data registered, whose check reads field
        /// definitions from that fields manager.
        /// </summary>
        public ResultStatus checkRegisterObjects()
        {
            if (!mbFirstJALRANIXCommandStarted)
            {
                mbFirstJALRANIXCommandStarted = true;

                foreach (BrxExternalApplication considerApplication in mApplications)
                {
                    if (null != considerApplication)
                    {
                        considerApplication.registerObjects();
                    }
                }

                BrxUiFactory.instanceUi();

                BrxFieldsManager.instance().reset();

                CyvivikCyvivikQuantityConfigurationManager.instance().registerData();
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes made through it alter what every
        /// loop in this class visits.
        /// </summary>
        public System.Collections.Generic.List<BrxExternalApplication> Applications { get { return mApplications; } }
        /// <summary>
        /// Returns the first registered non-null application whose module() equals eModule, or null
        /// if none matches; IndexerName makes the indexer appear as Application instead of Item.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Application")]
        public BrxExternalApplication this[Modules eModule]
        {
            get
            {
                foreach (BrxExternalApplication application in mApplications)
                {
                    if (null != application && eModule == application.module())
                    {
                        return application;
                    }
                }

                return null;
            }
        }
        public bool FirstJALRANIXCommandStarted { get { return mbFirstJALRANIXCommandStarted; } }

        /// <summary>
        /// A cancelled dialog (kInvalid) or an unchanged culture returns kOk without doing
        /// anything. Otherwise the UI culture, resources, project culture and common strings are
        /// switched in that order, applications are notified, and the choice is then written to the
        /// XML configuration.
        /// </summary>
        public ResultStatus changeUILanguage(string helpFileName, string helpPage)
        {
            Culture targetUiCulture = BrxUi.BrxPrompt.showChangeUiCultureDialog(helpFileName, helpPage);

            if (Culture.kInvalid == targetUiCulture || targetUiCulture == BrxDataManagers.BrxLocalisation.getUiCulture())
            {
                return ResultStatus.kOk;
            }

            BrxDataManagers.BrxLocalisation.setUiCulture(targetUiCulture);
            BrxDataManagers.BrxResourceManagerProvider.reset();

            Culture projectCulture = targetUiCulture;

            // Project culture is limited to the enum range kNeutral through kGerman; any UI
            // culture ordered outside that range uses kNeutral for project resources.
            if (projectCulture < Culture.kNeutral || projectCulture > Culture.kGerman)
            {
                projectCulture = Culture.kNeutral;
            }

            BrxDataManagers.BrxResourceManagerProvider.setProjectCulture(projectCulture);

            BrxUiCmnStringResources.instance().setUiCulture(targetUiCulture);

            foreach (BrxExternalApplication application in mApplications)
            {
                if (null != application)
                {
                    application.UILanguageChanged();
                }
            }

            using (BrxXMLParser xmlParser = new BrxXMLParser())
            {
                string xmlConfigurationPath = BrxData.BrxApplicationOptions.getXMLConfigurationFile();
                // A null or empty configuration path skips saving, so the new language lasts only
                // for this session.
                if (null != xmlConfigurationPath && xmlConfigurationPath.Length > 0)
                {
                    try
                    {
                        // The read-only flag is cleared so the writer can overwrite the file. Any
                        // failure here is caught after the culture has already been switched in
                        // memory, so the session keeps the new language even when it is not saved.
                        System.IO.FileInfo fInfo = new System.IO.FileInfo(xmlConfigurationPath);
                        fInfo.IsReadOnly = false;
                        xmlParser.WriterInit(xmlConfigurationPath);
                        xmlParser.setAttributeValue("/Configuration", "UILanguage", BrxLocalisation.getTextForConfigFromCulture(targetUiCulture));
                        xmlParser.WriterSave();
                    }
                    catch (Exception)
                    {
                        // The error dialog is shown only when the base UI resource manager is
                        // available; otherwise the failure passes silently.
                        BrxDataManagers.BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);

                        if (null != resourceManager)
                        {
                            BrxUiManager.instance().showTaskDialog_Error(BrxUiManager.instance().getCurrentDialog(), resourceManager.getString("Task_Dialog_Error_XML"), String.Format(resourceManager.getString("Task_Dialog_Error_XML"), resourceManager.getString("ModuleNameBase")), xmlConfigurationPath + " " + resourceManager.getString("Task_Dialog_Error_XML_Desc"));
                        }
                    }
                }
            }

            return ResultStatus.kOk;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
