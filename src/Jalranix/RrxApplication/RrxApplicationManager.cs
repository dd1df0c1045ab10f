using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxData;
using Jalranix.RrxUi;
using Jalranix.RrxDataManagers;
using Jalranix.RrxParameters;

namespace Jalranix.RrxApplication
{
    /// <summary>
    /// A class to manage the supplementaries R&R exterior applications.
    /// </summary>
    public class RrxApplicationManager : IDisposable
    {
        #region RrxApplicationManager Constructors and methods

        /// <summary>
        /// RrxApplicationManager constructor : set default members values
        /// </summary>
        public RrxApplicationManager()
        {
            mbFirstDACHCommandStarted = false;
        }

        /// <summary>
        /// The singleton method.
        /// </summary>
        public static RrxApplicationManager instance()
        {
            // Lazily created on first call without locking, so it relies on calls arriving on a
            // single thread.
            if (mpManager == null)
            {
                mpManager = new RrxApplicationManager();
            }
            return mpManager;
        }

        /// <summary>
        /// This function is executed when the application is registered.
        /// </summary>
        ///
        /// <param name="application">The R&R exterior application to register.</param>
        public ResultStatus registerApplication(RrxExternalApplication application)
        {
            if (application == null)
            {
                return ResultStatus.kNullReference;
            }
            else
            {
                // Duplicates are ignored, so registering twice does not make the application
                // receive each notification twice.
                if (!mApplications.Contains(application))
                {
                    mApplications.Add(application);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// This function is executed when the application is unregistered.
        /// </summary>
        ///
        /// <param name="application">The R&R exterior application to unregister.</param>
        public ResultStatus unregisterApplication(RrxExternalApplication application)
        {
            if (application == null)
            {
                return ResultStatus.kNullReference;
            }
            else
            {
                if (mApplications.Contains(application))
                {
                    mApplications.Remove(application);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// This function is executed when a command is launched.
        /// </summary>
        ///
        /// <param name="application">The R&R exterior application which the user wants to launch.</param>
        public ResultStatus commandStarted(RrxExternalApplication application)
        {
            if (application == null)
            {
                return ResultStatus.kNullReference;
            }

            // The first command to start triggers the one-time object registration, and this must
            // happen before the applications receive commandStarted.
            checkRegisterObjects();

            // Suppress notification on the user application
            //
            RrxApplicationEvents.instance().SuppressNotification = true;

            // Call the command started method
            //
            foreach (RrxExternalApplication app in mApplications)
            {
                // The argument is only checked for null. Every registered application is notified,
                // not just the one passed in.
                if (app != null)
                {
                    app.commandStarted();
                }
            }

            // Reset information
            //
            RrxUiDialog.clearStackDialog();
            // Dialog stack and views cache are cleared at the start, so each command begins
            // without state left by a previous command.
            RrxViewsManager.instance().reset();

            return ResultStatus.kOk;
        }

        /// <summary>
        /// This function is executed when a command is ended.
        /// </summary>
        /// <param name="application">The R&R exterior application which the user wants to quit.</param>
        public ResultStatus commandEnded(RrxExternalApplication application)
        {
            if (application == null)
            {
                return ResultStatus.kNullReference;
            }

            // Call the command ended method
            //
            foreach (RrxExternalApplication app in mApplications)
            {
                if (app != null)
                {
                    app.commandEnded();
                }
            }

            // Reset information
            //
            RrxCacheManager.instance().reset();
            // All shared caches are cleared only after the applications' commandEnded has run, so
            // they can still use cached data while ending. The suppression flag set in
            // commandStarted is lifted last.
            RrxParametersManager.instance().reset(true);
            RrxViewsManager.instance().reset();
            RrxBodyManager.instance().reset();
            RrxSolidManager.instance().reset();

            RrxUiDialog.clearStackDialog();

            // Unsuppress notification on the user application
            //
            RrxApplicationEvents.instance().SuppressNotification = false;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Registers the objects of all registered applications the first time a command is launched.
        /// </summary>
        public ResultStatus checkRegisterObjects()
        {
            if (!mbFirstDACHCommandStarted)
            {
                // The flag is set before registration runs, so a registration that throws is not
                // retried on the next command.
                mbFirstDACHCommandStarted = true;

                foreach (RrxExternalApplication app in mApplications)
                {
                    if (app != null)
                    {
                        app.registerObjects();
                    }
                }

                // The UI factory is initialised after every registered application has registered
                // its objects.
                RrxUiFactory.instanceUi();
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// This function is prompting the user to change the language for the application UI and updates the configuration file accordingly.
        /// </summary>
        public ResultStatus changeUILanguage(String helpFileName, String helpPage)
        {
            RrxXMLParser pXmlParser = null;

            RrxResourceManager pResourceManager;

            String strConfigFile;

            // Show the change culture dialog to choose available language
            Culture eCultureOutput = RrxPrompt.showChangeUiCultureDialog(helpFileName, helpPage);
            // Nothing changes when the dialog is cancelled (RR_INVALID) or when the same language
            // is chosen again.
            if (eCultureOutput != Culture.kInvalid && eCultureOutput != RrxLocalisation.getUiCulture())
            {
                // Update application UI language
                //
                RrxLocalisation.setUiCulture(eCultureOutput);

                foreach (RrxExternalApplication app in mApplications)
                {
                    if (app != null)
                    {
                        app.UILanguageChanged();
                    }
                }

                // Update the configuration file
                //
                using (pXmlParser = new RrxXMLParser())
                {
                    strConfigFile = RrxApplicationOptions.getXMLConfigurationFile();
                    // With no configuration file set, the new language applies only to the current
                    // session.
                    if ((strConfigFile == null) || (strConfigFile.Length <= 0))
                    {
                        return ResultStatus.kOk;
                    }

                    try
                    {
                        System.IO.FileInfo fileInfoRdbCopy = new System.IO.FileInfo(strConfigFile);

                        // The read-only flag is cleared so the save can overwrite the file. Any
                        // exception from here through the save is turned into an error dialog
                        // rather than rethrown.
                        fileInfoRdbCopy.IsReadOnly = false;

                        pXmlParser.WriterInit(strConfigFile);

                        pXmlParser.setAttributeValue("/Configuration", "UILanguage", RrxLocalisation.getTextForConfigFromCulture(eCultureOutput));

                        pXmlParser.WriterSave();
                    }
                    catch (Exception)
                    {
                        pResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);
                        if (pResourceManager != null)
                        {
                            RrxUiManager.instance().showTaskDialog_Error(
                                RrxUiManager.instance().getCurrentDialog(), pResourceManager.getString("Task_Dialog_Error_XML"),
                                String.Format(pResourceManager.getString("Task_Dialog_Error_XML"), pResourceManager.getString("ModuleNameBase")),
                                strConfigFile + " " + pResourceManager.getString("Task_Dialog_Error_XML_Desc"));
                        }
                    }
                }
            }

            // Success is returned even when saving failed; the user only learns of it through the
            // error dialog.
            return ResultStatus.kOk;
        }

        #region Disposable Methods

        /// <summary>
        /// Actual Dispose definition method
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion //Disposable Methods
        #endregion //RrxApplicationManager Constructors and methods

        #region Member variables and accessors

        /// <summary>
        /// The list of all registered 'methods' associated with the R&R exterior applications.
        /// </summary>
        public List<RrxExternalApplication> Applications
        {
            get { return mApplications; }
        }
        private readonly List<RrxExternalApplication> mApplications = new List<RrxExternalApplication>();

        /// <summary>
        /// The indicator that returns if a 'DACH' command is already launched.
        /// </summary>
        public bool FirstDACHCommandStarted
        {
            get { return mbFirstDACHCommandStarted; }
        }
        private bool mbFirstDACHCommandStarted;

        /// <summary>
        /// Member variable
        /// </summary>
        private static RrxApplicationManager mpManager = null;

        #endregion //Member variables and accessors
    }
}
