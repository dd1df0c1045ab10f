/*
 * Abstract base that ties a module's standard manager, optional custom manager, options data and
 * registered project resource handlers together across a command's lifetime. onCommandStarted runs
 * init once, builds the options data when none exists, reads them from the project and may import
 * a previous module version. onCommandEnding writes them back. setStandardAndCustomManager
 * rebuilds mProjectResourceHandlerArray from the managers currently held, and the resource methods
 * fan out over that array. resetStandardByProject captures element data, resets resources,
 * rebuilds managers and options for the new standard, then writes the captured data back.
 * Subclasses supply the standard/string conversions, init, detectPreviousVersion and
 * initProjectResourceHandlers.
 */
#region using

using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxParameters;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;

#endregion


namespace Jalranix.DrxDataManagers
{
    /// <summary>
    /// Acts as a project resource handler itself by forwarding each call to the handlers collected
    /// in mProjectResourceHandlerArray; it is disposable because it owns that array.
    /// </summary>
    public abstract class DrxInternationalizationManager : DrxIProjectResourceHandler, IDisposable
    {
        /// <summary>
        /// Owned by this manager: createOptionsData disposes the previous instance before replacing
        /// it, and reset disposes it. While it is null, onCommandStarted and onCommandEnding return
        /// kInvalidInput.
        /// </summary>
        protected DrxOptionsData mOptionsData = null;
        protected DrxIStandardManager mStandardManager = null;
        protected DrxICustomManager mCustomManager     = null;
        /// <summary>
        /// Only reset assigns this field; it is cleared there with the custom manager.
        /// </summary>
        protected bool mbCustomManagerInitialized      = false;
        /// <summary>
        /// Guards init so it runs once per instance; reset does not clear it, so init is not
        /// repeated after a reset.
        /// </summary>
        protected bool mbInitialized                   = false;
        /// <summary>
        /// True only after onCommandStarted has imported a previous module version in the current
        /// command; cleared at the start of every command and by reset.
        /// </summary>
        protected bool mbImportDataInCurrentCommand    = false;
        /// <summary>
        /// Copied into the application options before the configuration XML is read, so the read
        /// targets this module.
        /// </summary>
        protected int mnModuleUID                      = 0;
        /// <summary>
        /// Readonly so the same array instance is refilled by setStandardAndCustomManager and
        /// disposed in Dispose(bool).
        /// </summary>
        protected readonly DrxArray mProjectResourceHandlerArray = new DrxArray();
        /// <summary>
        /// Appended directly to the extended application path to form the standards file path;
        /// while null or empty, getStandards and readStandardsXMLFile return kNotSet.
        /// </summary>
        protected string msModuleXMLStandardFileName = null;
        /// <summary>
        /// Points at the caller's array only while getStandards runs the parser, so code reading
        /// StandardNameArray during the parse sees that array; it is null otherwise.
        /// </summary>
        protected DrxArray mStandardNameArray                   = null;
        /// <summary>
        /// Assigned to the Parameter of each options data built by createOptionsData.
        /// </summary>
        protected Parameters mOptionsParameter;
        /// <summary>
        /// Remembered by onCommandStarted so importProgressAlgorithm imports the same version
        /// again.
        /// </summary>
        protected Modules mPreviousModuleVersion;

        #region Properties

        public DrxIStandardManager StandardManager
        {
            get { return mStandardManager; }
            set { mStandardManager = value; }
        }

        public DrxICustomManager CustomManager
        {
            get { return mCustomManager; }
            set { mCustomManager = value; }
        }

        public int ModuleUID
        {
            get { return mnModuleUID; }
            set { mnModuleUID = value; }
        }

        public DrxArray StandardNameArray
        {
            // Read-only; non-null only during the parse inside getStandards.
            get { return mStandardNameArray; }
        }

        public Parameters OptionsParameter
        {
            get { return mOptionsParameter; }
            set { mOptionsParameter = value; }
        }

        public bool ImportDataInCurrentCommand 
        {
            get { return mbImportDataInCurrentCommand; }
            set { mbImportDataInCurrentCommand = value; } 
        }
        #endregion

        #region Public methods

        public abstract string convertStandardToPrefixString(int value);

        /// <summary>
        /// A null result is treated as an unknown standard: onCommandStarted then keeps the
        /// configured standard, and getStandardNames leaves that standard out of its list.
        /// </summary>
        public abstract string convertStandardToString(int value);

        public abstract string convertStandardToDetailedString(int value);

        public abstract int convertStringToStandard(string value);

        #region IProjectResourceHandler members

        public virtual ResultStatus resetProjectResource()
        {
            // Walks the array from the last registered handler to the first, so handlers are reset
            // in reverse registration order; entries that are not DrxIProjectResourceHandler are
            // skipped.
            for (int i = mProjectResourceHandlerArray.size() - 1; i >= 0; i--)
            {
                DrxIProjectResourceHandler pProjectResourceHandler = mProjectResourceHandlerArray.getAt(i) as DrxIProjectResourceHandler;
                if (pProjectResourceHandler != null)
                {
                    pProjectResourceHandler.resetProjectResource();
                }
            }

            // The current transaction is committed and a new one started only after every handler
            // has been reset, tagged with this method's name.
            DrxUtil.transactionComitAndNew("DrxInternationalizationManager::resetProjectResource");
            return ResultStatus.kOk;
        }

        public virtual ResultStatus purgeProjectResource()
        {
            // The base does not purge anything and reports kNotImplementedYet.
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus setCultureToProjectResource(Culture culture)
        {
            // Same reverse-order walk as resetProjectResource; the global project culture is set
            // only after all handlers have received it.
            for (int i = mProjectResourceHandlerArray.size() - 1; i >= 0; i--)
            {
                DrxIProjectResourceHandler pProjectResourceHandler = mProjectResourceHandlerArray.getAt(i) as DrxIProjectResourceHandler;
                if (pProjectResourceHandler != null)
                {
                    pProjectResourceHandler.setCultureToProjectResource(culture);
                }
            }

            DrxResourceManagerProvider.setProjectCulture(culture);

            return ResultStatus.kOk;
        }
        #endregion

        /// <summary>
        /// Sets up the options at the start of a command; the application manager's commandStarted
        /// and the modules' overrides read mOptionsData and mbImportDataInCurrentCommand
        /// afterwards. The first command
        /// initializes the manager; the standard comes from the configuration file unless the
        /// project keeps another, its managers and options are created, the options are read from
        /// the project, and a project of a previous module version is imported once.
        /// </summary>
        public virtual ResultStatus onCommandStarted()
        {
            // Cleared first so a command without an import reports false even when the previous
            // command imported.
            mbImportDataInCurrentCommand = false;
            if (!mbInitialized)
            {
                // The base init returns kNotImplementedYet; its result is ignored and the flag is
                // set anyway.
                init();
                mbInitialized = true;
            }

            // Options are built only when none exist, which means the first command or the first
            // after reset.
            if (mOptionsData == null)
            {
                int standard = -1;
                using (DrxApplicationOptions applicationOptions = new DrxApplicationOptions())
                {
                    readConfigurationXMLFile(applicationOptions);
                    standard = applicationOptions.Standard;
                }
                // The base implementation ignores the value and re-registers the handlers of the
                // managers already held; the returned status is not checked here.
                setStandardAndCustomManager(standard);
                createOptionsData(standard);
                // A project keeps the standard chosen for it (the options' Change...): where the
                // options it holds name another, that standard's managers and options are taken.
                using (DrxPersistencyContext persistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
                {
                    mOptionsData?.getParameters(persistencyContext);
                }
                // Example: the configuration gives 1, the project stored 2, and
                // convertStandardToString(2) is non-null, so managers and options are rebuilt for
                // 2. If the stored standard converts to null, the configured standard stays.
                if (mOptionsData != null && mOptionsData.CurrentStandard != standard && convertStandardToString(mOptionsData.CurrentStandard) != null)
                {
                    standard = mOptionsData.CurrentStandard;
                    setStandardAndCustomManager(standard);
                    createOptionsData(standard);
                }
            }
            // Reached when createOptionsData failed, either because there is no standard manager
            // or because the created data was not a DrxOptionsData.
            if (mOptionsData == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Read again on every command so the options match the parameters now stored in the
            // project, even when they were created in an earlier command.
            using (DrxPersistencyContext persistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
            {
                mOptionsData.getParameters(persistencyContext);
            }

            Modules previousModuleVersion = Modules.kNone;
            Culture culture = Culture.kInvalid;
            int previousStandard = -1;
            // The base detectPreviousVersion returns kInvalidData without touching its arguments,
            // so previousModuleVersion stays kNone and nothing is imported unless a subclass
            // overrides it. The returned status, culture and previousStandard are not used here.
            detectPreviousVersion(ref previousModuleVersion, ref culture, ref previousStandard);
            if (previousModuleVersion != Modules.kNone)
            {
                mPreviousModuleVersion = previousModuleVersion;
                importData(previousModuleVersion);
                mbImportDataInCurrentCommand = true;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes the options back into the project's element parameters; the persistency context
        /// is disposed on both return paths by the using block.
        /// </summary>
        public ResultStatus onCommandEnding([MarshalAs(UnmanagedType.U1)] bool bSetPersistencyData)
        {
            using (DrxPersistencyContext persistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
            {
                if (mOptionsData == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                mOptionsData.setParameters(persistencyContext);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Drops the managers and disposes the options so the next onCommandStarted rebuilds them.
        /// mbInitialized and the handler array are left as they are.
        /// </summary>
        public void reset()
        {
            mStandardManager = null;
            if (mOptionsData != null)
            {
                mOptionsData.Dispose();
                mOptionsData = null;
            }
            mCustomManager            = null;
            mbCustomManagerInitialized = false;
            mbImportDataInCurrentCommand = false;
        }

        public virtual ResultStatus setStandardAndCustomManager(int value)
        {
            // The array is emptied before the null check, so with no standard manager it stays
            // empty and kInvalidInput is returned.
            mProjectResourceHandlerArray.removeAll();

            DrxIStandardManager standardManager = mStandardManager;
            if (standardManager == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The standard manager's handlers are registered first, so they are at the low indices
            // and are visited last by the reverse-order walks.
            ResultStatus retVal = standardManager.registerProjectResourceHandler(mProjectResourceHandlerArray);

            DrxICustomManager customManager = mCustomManager;
            if (customManager != null)
            {
                // When a custom manager exists, its registration status replaces the standard
                // manager's as the returned result.
                retVal = customManager.registerProjectResourceHandler(mProjectResourceHandlerArray);
            }
            return retVal;
        }

        /// <summary>
        /// The import instance is reset before use and again at the end, so it carries no state
        /// into or out of this change.
        /// </summary>
        public virtual ResultStatus resetStandardByProject(int standardNew)
        {
            DrxImportDataInstance importInstance = DrxImportDataInstance.instance();
            if (importInstance == null)
            {
                return ResultStatus.kInvalidInput;
            }
            importInstance.reset();

            if (mStandardManager == null)
            {
                DrxUtil.dbgMessage("DrxInternationalizationManager::importData, standard manager not set!");
                return ResultStatus.kInvalidInput;
            }

            // Data managers are registered for the change-standard context so that getElementData
            // captures element data before the project resources are reset.
            mStandardManager.registerDataManagers(WorkingElementDataContext.kChangeStandard, importInstance);

            importInstance.getElementData(WorkingElementDataContext.kChangeStandard);

            // Reset project resources
            resetProjectResource();

            // The handler array is rebuilt here so the culture and initProjectResourceHandlers
            // below reach the handlers of the new setup.
            setStandardAndCustomManager(standardNew);
            if (mStandardManager == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // createOptionsData disposes the old options and stores the new standard in the new
            // ones.
            createOptionsData(standardNew);
            DrxOptionsData od = mOptionsData;
            if (od == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Errors while parsing are shown in a task dialog inside readStandardsXMLFile and do
            // not stop this sequence.
            readStandardsXMLFile(od);

            setCultureToProjectResource(mOptionsData.FirstProjectCulture);

            // Default working families are set only after the standards file has filled the new
            // options.
            mOptionsData.setWorkingFamiliesDefaultFamily(true, false, this);

            initProjectResourceHandlers();

            // Writes the element data captured before the reset back through the registered data
            // managers.
            importInstance.setElementData();

            importInstance.reset();

            return ResultStatus.kOk;
        }

        public virtual ResultStatus initProjectResourceHandlers()
        {
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Disposes any previous options before creating new ones. mOptionsData is assigned before
        /// the type check, so on failure it is null rather than the old instance.
        /// </summary>
        public virtual ResultStatus createOptionsData(int standard)
        {
            if (mStandardManager == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (mOptionsData != null)
            {
                mOptionsData.Dispose();
                mOptionsData = null;
            }

            DrxStandardData data = null;
            // The standard manager creates the data kind requested by kApplicationOptions; the
            // result is accepted only if it is a DrxOptionsData.
            mStandardManager.createData(ref data, (int)LoadStandardDataWhat.kApplicationOptions);

            DrxOptionsData pOptionsData = data as DrxOptionsData;
            mOptionsData = pOptionsData;

            if (pOptionsData == null)
            {
                return ResultStatus.kInvalidInput;
            }

            pOptionsData.CurrentStandard = standard;
            // The options are kept in the module's options parameter.
            pOptionsData.Parameter = mOptionsParameter;
            // Runs after the standard and parameter are set on the new options.
            mOptionsData.checkWorkingFamilies();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The base reports no previous version and leaves all three arguments unchanged.
        /// </summary>
        public virtual ResultStatus detectPreviousVersion(ref Modules previousModuleVersion, ref Culture culture, ref int standard)
        {
            return ResultStatus.kInvalidData;
        }

        /// <summary>
        /// Hands out the live options instance, which may be null; it always returns kOk.
        /// </summary>
        public ResultStatus getOptionsData(ref DrxOptionsData optionsData)
        {
            optionsData = mOptionsData;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Parses the standards file into a throwaway options instance made from the current one,
        /// so the current options stay untouched while the caller's array receives the standards.
        /// </summary>
        public ResultStatus getStandards(DrxArray arr)
        {
            using (DrxXMLParser pReader = new DrxXMLParser())
            {
                DrxResourceManager pResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

                string sFileName = DrxUtilDb.getRevitExtendedApplicationPath();
                DrxOptionsData optionsData = mOptionsData;
                if (optionsData == null)
                {
                    DrxUtil.dbgMessage("DrxInternationalizationManager::getStandards, Options Data not set!");
                    return ResultStatus.kNotSet;
                }

                // The copy created by createNew is disposed when this block ends.
                using (DrxOptionsData data = optionsData.createNew() as DrxOptionsData)
                {
                    if (data == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    if (sFileName == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    if (string.IsNullOrEmpty(msModuleXMLStandardFileName))
                    {
                        DrxUtil.dbgMessage("DrxInternationalizationManager::readStandardsXMLFile; xml standards file name not set!");
                        return ResultStatus.kNotSet;
                    }
                    // Plain string concatenation: no separator is added, so the file name must
                    // carry any needed separator itself.
                    sFileName += msModuleXMLStandardFileName;
                    try
                    {
                        pReader.DataReader = data;
                        if (sFileName == null)
                        {
                            pReader.Dispose();
                            return ResultStatus.kInvalidInput;
                        }
                        
                        pReader.init(sFileName);
                        mStandardNameArray = arr;
                        ResultStatus ret = pReader.getData();
                        // Cleared right after a successful parse so StandardNameArray is null
                        // outside this call.
                        mStandardNameArray = null;
                    }
                    catch (Exception)
                    {
                        // A parse exception is shown as an error task dialog, and the method still
                        // returns kOk.
                        DrxUiManager.instance().showTaskDialog_Error(DrxUiManager.instance().getCurrentDialog(), pResourceManager.getString("Task_Dialog_Error_XML"), string.Format(pResourceManager.getString("Task_Dialog_Error_XML"), pResourceManager.getString("ModuleNameBase")), sFileName + " " + pResourceManager.getString("Task_Dialog_Error_XML_Desc"));
                    }
                }
            }

            return ResultStatus.kOk;
        }

        public ResultStatus getStandardNames(DrxArray arr)
        {
            using (DrxArray standardArray = new DrxArray())
            {
                // arr is checked only after the scratch array is created, which the using block
                // disposes on every return path.
                if (arr == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                // The caller's array is always emptied before filling.
                arr.removeAll();

                // Any status other than kOk from getStandards is passed straight back, leaving arr
                // empty.
                ResultStatus ret = getStandards(standardArray);
                if (ret != ResultStatus.kOk)
                {
                    return ret;
                }

                // An empty or unreadable standards file still yields one entry, because the list
                // falls back to AreaCalculationStandard.kInternational.
                if (standardArray.size() == 0)
                {
                    standardArray.add(AreaCalculationStandard.kInternational);
                }

                // Each standard is converted to its display string. Example: a scratch array
                // holding only kInternational yields a single string if convertStandardToString
                // maps it, or none if it returns null.
                for (int i = 0, n = standardArray.size(); i < n; i++)
                {
                    AreaCalculationStandard standard = (AreaCalculationStandard)standardArray.getAt(i);
                    string value = convertStandardToString((int)standard);
                    if (value != null)
                    {
                        arr.add(value);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The UID must be set before initFromXMLfile so that the read targets this module; the
        /// read's own outcome is not checked.
        /// </summary>
        public ResultStatus readConfigurationXMLFile(DrxApplicationOptions applicationOptions)
        {
            if (applicationOptions == null)
            {
                return ResultStatus.kInvalidInput;
            }
            
            applicationOptions.ModuleUID = mnModuleUID;

            applicationOptions.initFromXMLfile();
                
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Fills the given options from the module's standards XML file. Parse exceptions are shown
        /// in a task dialog and kOk is still returned.
        /// </summary>
        public ResultStatus readStandardsXMLFile(DrxOptionsData optionsData)
        {
            using (DrxXMLParser pReader = new DrxXMLParser())
            {

                DrxResourceManager pResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

                string sFileName = DrxUtilDb.getRevitExtendedApplicationPath();
                if (sFileName == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                if (optionsData == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (string.IsNullOrEmpty(msModuleXMLStandardFileName))
                {
                    DrxUtil.dbgMessage("DrxInternationalizationManager::readStandardsXMLFile; xml standards file name not set!");
                    return ResultStatus.kNotSet;
                }
                sFileName += msModuleXMLStandardFileName;
                try
                {
                    // The parser writes what it reads into optionsData, which acts as its data
                    // reader.
                    pReader.DataReader = optionsData;
                    if (sFileName == null)
                    {
                        pReader.Dispose();
                        return ResultStatus.kInvalidInput;
                    }

                    pReader.init(sFileName);
                    ResultStatus ret = pReader.getData();
                }
                catch (Exception e) 
                {
                    string exceptionMsg = e.Message;            //to show the exception catch use this variable
                    DrxUiManager.instance().showTaskDialog_Error(DrxUiManager.instance().getCurrentDialog(), pResourceManager.getString("Task_Dialog_Error_XML"), string.Format(pResourceManager.getString("Task_Dialog_Error_XML"), pResourceManager.getString("ModuleNameBase")), sFileName + " " + pResourceManager.getString("Task_Dialog_Error_XML_Desc"));
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Forwards to the standard manager, which may update previousModuleVersion through the ref
        /// argument.
        /// </summary>
        protected virtual ResultStatus readOptionsDataFromPreviousVersion(ref Modules previousModuleVersion)
        {
            DrxIStandardManager standardManager = mStandardManager;
            if (standardManager == null)
            {
                DrxUtil.dbgMessage("DrxInternationalizationManager::readOptionsDataFromPreviousVersion, standard manager not set!");
                return ResultStatus.kInvalidInput;
            }

            return standardManager.readOptionsDataFromPreviousVersion(ref previousModuleVersion);
        }

        /// <summary>
        /// Order matters: import data managers are registered, element data is captured, the
        /// previous version's resources are purged, the parameters manager is reset, and only then
        /// is the captured data written back.
        /// </summary>
        protected virtual ResultStatus importData(Modules previousModuleVersion)
        {
            DrxImportDataInstance importInstance = DrxImportDataInstance.instance();
            if (importInstance == null)
            {
                return ResultStatus.kInvalidInput;
            }
            importInstance.reset();

            if (mStandardManager == null)
            {
                DrxUtil.dbgMessage("DrxInternationalizationManager::importData, standard manager not set!");
                return ResultStatus.kInvalidInput;
            }

            mStandardManager.registerDataManagers(WorkingElementDataContext.kImportData, importInstance);

            // A progress step is taken only while a progress dialog is open.
            if (DrxUiManager.instance().getCurrentProgressDialog() != null)
			{
				DrxUiManager.instance().ProgressDialogPerfomStep(false);
			}

            importInstance.getElementData(WorkingElementDataContext.kImportData);

            mStandardManager.purgeProjectResourceData(previousModuleVersion);

            if (DrxUiManager.instance().getCurrentProgressDialog() != null)
            {
                DrxUiManager.instance().ProgressDialogPerfomStep(false);
            }

            // Reset between the purge and setElementData, so the write-back starts from a fresh
            // parameters state.
            DrxParametersManager.instance().reset(true);

            // The status of the write-back is what this method returns; the earlier steps'
            // statuses are not checked.
            ResultStatus retVal = importInstance.setElementData();

            importInstance.reset();

            return retVal;
        }

        protected virtual ResultStatus init()
        {
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Event-handler signature, so it can be attached to an event. When a progress dialog is
        /// open, its title and text are set from base-module resources before the import runs.
        /// </summary>
        protected void importProgressAlgorithm(object sender, EventArgs e)
        {
            if (DrxUiManager.instance().getCurrentProgressDialog() != null)
            {
                DrxResourceManager pResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
                // A missing resource manager ends the handler without importing.
                if (pResourceManager == null)
				{
					return;
				}
                DrxUiManager.instance().UpdateProgressDialog(false, pResourceManager.getString("TaskDialog_Title_Progress_Import"), pResourceManager.getString("TaskDialog_Progess_Import"), 0, 20, 1);
            }

            // Imports the version stored by onCommandStarted; if none was stored, the field holds
            // its default value.
            importData(mPreviousModuleVersion);
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// Empty hook that Dispose(bool) calls before disposing the handler array.
        /// </summary>
        private void releaseResources()
        {
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only an explicit Dispose disposes the handler array. The finally block makes sure
            // the array is disposed even if releaseResources throws.
            if (disposing)
            {
                try
                {
                    releaseResources();
                }
                finally
                {
                    mProjectResourceHandlerArray.Dispose();
                }
            }
        }

        /// <summary>
        /// Disposes the managed resources and suppresses finalization for this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
