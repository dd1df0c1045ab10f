/*
 * Holds one module's internationalization state: the standard manager and optional custom manager
 * that a derived class assigns, the options data the standard manager creates, and the project
 * resource handlers both managers register into one array. onCommandStarted runs the set-up once
 * per instance: it picks a standard, registers the handlers, creates the options data, fills it
 * from the module's standards XML file and from the element parameters, and imports old data when
 * a previous module version was detected. onCommandEnding writes the options back.
 * resetStandardByProject and importData both read the element data through BrxImportDataInstance,
 * change the project resources, and then write that data back.
 */
#region using

using System;
using System.Runtime.InteropServices;

using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxParameters;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

#endregion

namespace Jalranix.BrxDataManagers
{
    /// <summary>
    /// Per-module holder of the standard and custom managers, the module's options data and the
    /// project resource handlers they register.
    /// </summary>
    public abstract class BrxInternationalizationManager : BrxIProjectResourceHandler, IDisposable
    {
        /// <summary>
        /// Null until createOptionsData succeeds; once set, onCommandStarted returns early, so the
        /// set-up runs only once per instance. It is disposed when it is replaced or when this
        /// manager is disposed.
        /// </summary>
        protected BrxOptionsData mOptionsData = null;
        protected BrxIStandardManager mStandardManager = null;
        protected BrxICustomManager mCustomManager = null;
        /// <summary>
        /// True only during a command whose onCommandStarted imported data from a previous module
        /// version; each command start clears it first.
        /// </summary>
        protected bool mbImportDataInCurrentCommand = false;
        /// <summary>
        /// Copied into the application options before the configuration file is read, so that file
        /// is read for this module.
        /// </summary>
        protected int mnModuleUID = 0;
        /// <summary>
        /// Filled by the managers' registerProjectResourceHandler calls and emptied at the start of
        /// every setStandardAndCustomManager call; reset, culture and isCreated requests are passed
        /// to it.
        /// </summary>
        protected readonly BrxProjectResourceHandlerArray mProjectResourceHandlerArray = new BrxProjectResourceHandlerArray();
        /// <summary>
        /// Appended directly to the extended application path. Both XML readers return kNotSet
        /// while it is null or empty.
        /// </summary>
        protected string msModuleXMLStandardFileName = null;
        /// <summary>
        /// Holds the caller's array only while getStandards runs the parser; otherwise it is null.
        /// </summary>
        protected BrxArray mStandardNameArray = null;
        /// <summary>
        /// Assigned to each new options object by createOptionsData.
        /// </summary>
        protected Parameters mOptionsParameter;
        /// <summary>
        /// The data type that createOptionsData asks the standard manager to create.
        /// </summary>
        protected DataType mOptionsDataType;
        /// <summary>
        /// Set only when onCommandStarted finds a previous version and imports its data.
        /// </summary>
        protected Modules mPreviousModuleVersion;
        protected readonly System.Collections.Generic.List<DataType> mQuantityDataTypes = new System.Collections.Generic.List<DataType>();

        /// <summary>
        /// Records a data type as one of this module's quantity data, each type once.
        /// </summary>
        public void registerQuantityData(DataType dataType)
        {
            if (!mQuantityDataTypes.Contains(dataType))
                mQuantityDataTypes.Add(dataType);
        }

        #region Properties

        public BrxIStandardManager StandardManager
        {
            get { return mStandardManager; }
            set { mStandardManager = value; }
        }

        public BrxICustomManager CustomManager
        {
            get { return mCustomManager; }
            set { mCustomManager = value; }
        }

        public BrxArray StandardNameArray
        {
            get { return mStandardNameArray; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// getStandardNames uses convertStandardToString and leaves out any standard for which it
        /// returns null; the other conversions are left to derived modules.
        /// </summary>
        public abstract string convertStandardToPrefixString(int value);

        public abstract string convertStandardToString(int value);

        public abstract string convertStandardToDetailedString(int value);

        public abstract int convertStringToStandard(string value);

        #region IProjectResourceHandler members

        public virtual ResultStatus resetProjectResource()
        {
            // The handlers registered by the custom manager are reset before those of the
            // standard manager.
            mProjectResourceHandlerArray.resetProjectResource();

            // The reset is committed at once through BrxTransaction, under this method's name.
            BrxTransaction.transactionComitAndNew("BrxInternationalizationManager::resetProjectResource", false);
            return ResultStatus.kOk;
        }

        public virtual ResultStatus purgeProjectResource()
        {
            // The base class purges nothing; derived modules may override it.
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus setCultureToProjectResource(Culture culture)
        {
            // The registered handlers get the culture first, then the resource manager provider
            // records it as the project culture.
            mProjectResourceHandlerArray.setCultureToProjectResource(culture);

            BrxResourceManagerProvider.setProjectCulture(culture);

            return ResultStatus.kOk;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool isCreated([MarshalAs(UnmanagedType.U1)] bool bCheckForOneCulture, ref Culture culture)
        {
            // Both the flag and the culture reference are passed unchanged to the handler array,
            // which gives the answer.
            return mProjectResourceHandlerArray.isCreated(bCheckForOneCulture, ref culture);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool isReadOnly()
        {
            // The base manager is never read-only, and setIsReadOnly below ignores its value.
            return false;
        }

        public virtual void setIsReadOnly([MarshalAs(UnmanagedType.U1)] bool value)
        {
        }

        #endregion

        /// <summary>
        /// The first command in a project picks the standard (an earlier module version's, else
        /// the configuration file's default), sets its managers and creates the options data.
        /// Later commands find the options data in place and do nothing.
        /// </summary>
        public virtual ResultStatus onCommandStarted()
        {
            // Cleared before the early return, so the flag stays true only for the command that
            // did the import.
            mbImportDataInCurrentCommand = false;

            // Options already exist, so the project was set up by an earlier command.
            if (mOptionsData != null)
            {
                return ResultStatus.kOk;
            }

            Modules previousModuleVersion = Modules.kNone;
            Culture culture = BrxResourceManagerProvider.getProjectCulture();
            // -1 means no standard is known yet. The base detectPreviousVersion leaves it
            // unchanged, so the configuration file decides.
            int standard = -1;
            // Only a kOk result counts as a previous version; the base override returns
            // kInvalidData, which means no import.
            bool bPreviousVersion = (detectPreviousVersion(ref previousModuleVersion, ref culture, ref standard) == ResultStatus.kOk);

            if (standard < 0)
            {
                // The application options are disposed as soon as their Standard has been read.
                using (BrxApplicationOptions applicationOptions = new BrxApplicationOptions())
                {
                    readConfigurationXMLFile(applicationOptions);
                    standard = applicationOptions.Standard;
                }
            }

            // In this base class the argument is not read: the call registers the handlers of
            // whichever managers are already assigned.
            setStandardAndCustomManager(standard);
            // Without a standard manager no options data can be created, so the set-up stops here.
            if (mStandardManager == null)
            {
                return ResultStatus.kInvalidInput;
            }

            createOptionsData();
            if (mOptionsData == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // CurrentStandard is set before the standards file is parsed into the same object.
            mOptionsData.CurrentStandard = standard;
            readStandardsXMLFile(mOptionsData);
            // The options the project holds from an earlier command.
            using (BrxPersistencyContext persistencyContext = new BrxPersistencyContext(PersistencyType.kElementParameters))
            {
                mOptionsData.getParameters(persistencyContext);
            }
            // The first argument is false here, while resetStandardByProject passes true. The
            // second says whether a previous version was found.
            mOptionsData.setWorkingFamiliesDefaultFamily(false, bPreviousVersion, this);

            // The import runs last, after the options are complete and the handlers are
            // registered.
            if (bPreviousVersion)
            {
                mPreviousModuleVersion = previousModuleVersion;
                mbImportDataInCurrentCommand = true;
                importData(previousModuleVersion);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// The options are written through a context that persists only modified data. If no
        /// options exist yet, nothing is written. The bSetPersistencyData argument is not read.
        /// </summary>
        public ResultStatus onCommandEnding([MarshalAs(UnmanagedType.U1)] bool bSetPersistencyData)
        {
            // The context is opened before the null check, so it is disposed on the kInvalidInput
            // path too.
            using (BrxPersistencyContext persistencyContext = new BrxPersistencyContext(PersistencyType.kElementParameters))
            {
                if (mOptionsData == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                mOptionsData.setParameters(persistencyContext);
            }
            return ResultStatus.kOk;
        }

        public virtual ResultStatus setStandardAndCustomManager(int value)
        {
            // The list is cleared before the null check, so calling this without a standard
            // manager leaves no handlers registered at all.
            mProjectResourceHandlerArray.clear();

            // Local copies of the two managers are null-checked before use.
            BrxIStandardManager standardManager = mStandardManager;
            if (standardManager == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // If a custom manager exists, the status returned is its status, and the standard
            // manager's status is discarded.
            ResultStatus retVal = standardManager.registerProjectResourceHandler(mProjectResourceHandlerArray);

            BrxICustomManager customManager = mCustomManager;
            if (customManager != null)
            {
                retVal = customManager.registerProjectResourceHandler(mProjectResourceHandlerArray);
            }
            return retVal;
        }

        public virtual ResultStatus resetStandardByProject(int standardNew)
        {
            // Sequence: register the data managers, read the element data, reset the resources,
            // re-register the handlers, rebuild the options for the new standard, then write the
            // element data back.
            BrxImportDataInstance importInstance = BrxImportDataInstance.instance();
            if (importInstance == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Clears anything left from an earlier run before new data is collected.
            importInstance.reset();

            if (mStandardManager == null)
            {
                BrxUtil.dbgMessage("BrxInternationalizationManager::resetStandardByProject, standard manager not set!");
                return ResultStatus.kInvalidInput;
            }

            // The data managers must be registered before getElementData, which reads element
            // data through them; it is written back only after the new standard is in place.
            mStandardManager.registerDataManagers(WorkingElementDataContext.kChangeStandard, importInstance);

            importInstance.getElementData(WorkingElementDataContext.kChangeStandard);

            // Resets every registered handler and commits, before the handler list is rebuilt.
            resetProjectResource();

            setStandardAndCustomManager(standardNew);
            if (mStandardManager == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Disposes the old options and makes a fresh object. Unlike onCommandStarted, it does
            // not read project parameters; it takes only the new standard and its XML file.
            createOptionsData();
            BrxOptionsData od = mOptionsData;
            if (od == null)
            {
                return ResultStatus.kInvalidInput;
            }
            od.CurrentStandard = standardNew;

            readStandardsXMLFile(od);

            // The options' first project culture becomes the culture of the handlers and of the
            // project.
            setCultureToProjectResource(mOptionsData.FirstProjectCulture);

            mOptionsData.setWorkingFamiliesDefaultFamily(true, false, this);

            // The base override only returns kNotImplementedYet; derived modules can fill the new
            // resources here.
            initProjectResourceHandlers();

            // Writes back the element data collected before the reset, so elements keep their
            // values under the new standard.
            importInstance.setElementData();

            // Resetting again leaves the shared import instance empty for later users.
            importInstance.reset();

            return ResultStatus.kOk;
        }

        /// <summary>
        /// A hook for derived modules; it is called only by resetStandardByProject.
        /// </summary>
        public virtual ResultStatus initProjectResourceHandlers()
        {
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Any earlier options object is disposed first, so at most one is held at a time. If the
        /// standard manager makes no BrxOptionsData, mOptionsData stays null.
        /// </summary>
        public virtual ResultStatus createOptionsData()
        {
            if (mStandardManager == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (mOptionsData != null)
            {
                // Disposing here means a replaced options object never stays alive next to its
                // successor.
                mOptionsData.Dispose();
                mOptionsData = null;
            }

            BrxIData data = null;
            // The standard manager decides the concrete options class from mOptionsDataType;
            // anything other than a BrxOptionsData leaves mOptionsData null.
            mStandardManager.createData(ref data, mOptionsDataType);

            BrxOptionsData pOptionsData = data as BrxOptionsData;
            mOptionsData = pOptionsData;

            if (pOptionsData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The options are stored in the module's options parameter.
            pOptionsData.Parameter = mOptionsParameter;

            // Runs only after Parameter is assigned, so the working families are checked on a
            // complete object.
            mOptionsData.checkWorkingFamilies();
            return ResultStatus.kOk;
        }

        public virtual ResultStatus detectPreviousVersion(ref Modules previousModuleVersion, ref Culture culture, ref int standard)
        {
            // The base class never finds a previous version; the ref arguments come back as they
            // were passed.
            return ResultStatus.kInvalidData;
        }

        public ResultStatus getOptionsData(ref BrxOptionsData optionsData)
        {
            // Returns the current reference, which is null before the first successful set-up, and
            // always reports kOk.
            optionsData = mOptionsData;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The standards file is parsed into a throwaway copy of the options, so mOptionsData is
        /// not changed; the parser collects the standard numbers through mStandardNameArray.
        /// </summary>
        public ResultStatus getStandards(BrxArray arr)
        {
            using (BrxXMLParser pReader = new BrxXMLParser())
            {
                // Used only for the texts of the error dialog.
                BrxResourceManager pResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);

                string sFileName = BrxUtilDb.getRevitExtendedApplicationPath();
                BrxOptionsData optionsData = mOptionsData;
                if (optionsData == null)
                {
                    BrxUtil.dbgMessage("BrxInternationalizationManager::getStandards, Options Data not set!");
                    return ResultStatus.kNotSet;
                }

                // The throwaway copy is disposed when the block ends.
                using (BrxOptionsData data = optionsData.createNew(NewDataType.kNewInstance) as BrxOptionsData)
                {
                    if (data == null || sFileName == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    if (string.IsNullOrEmpty(msModuleXMLStandardFileName))
                    {
                        BrxUtil.dbgMessage("BrxInternationalizationManager::getStandards; xml standards file name not set!");
                        return ResultStatus.kNotSet;
                    }
                    sFileName += msModuleXMLStandardFileName;
                    try
                    {
                        pReader.DataReader = data;
                        pReader.init(sFileName);
                        // The parser reports standard numbers into the caller's array only while
                        // getData runs.
                        mStandardNameArray = arr;
                        pReader.getData();
                        mStandardNameArray = null;
                    }
                    catch (Exception)
                    {
                        // A parse failure is shown to the user and the method still returns kOk,
                        // so the caller gets whatever standards were collected before the error.
                        BrxUiManager.instance().showTaskDialog_Error(BrxUiManager.instance().getCurrentDialog(), pResourceManager.getString("Task_Dialog_Error_XML"), string.Format(pResourceManager.getString("Task_Dialog_Error_XML"), pResourceManager.getString("ModuleNameBase")), sFileName + " " + pResourceManager.getString("Task_Dialog_Error_XML_Desc"));
                    }
                }
            }

            return ResultStatus.kOk;
        }

        public ResultStatus getStandardNames(BrxArray arr)
        {
            // The temporary array of standard numbers is disposed when the method returns.
            using (BrxArray standardArray = new BrxArray())
            {
                if (arr == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                // The output is emptied first, so on any later failure the caller gets an empty
                // list.
                arr.removeAll();

                ResultStatus ret = getStandards(standardArray);
                if (ret != ResultStatus.kOk)
                {
                    return ret;
                }

                // A standard that the derived class cannot name is left out.
                for (int i = 0, n = standardArray.size(); i < n; i++)
                {
                    // Example: if getStandards yields 0, 1 and 2 and convertStandardToString
                    // returns null for 1, arr ends up with two names, in the order of 0 then 2.
                    string value = convertStandardToString((int)standardArray.getAt(i));
                    if (value != null)
                    {
                        arr.add(value);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        public ResultStatus readConfigurationXMLFile(BrxApplicationOptions applicationOptions)
        {
            if (applicationOptions == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The module UID must be assigned before initFromXMLfile so the options are read for
            // this module.
            applicationOptions.ModuleUID = mnModuleUID;

            // Fills the options from the configuration file; onCommandStarted then reads their
            // Standard.
            applicationOptions.initFromXMLfile();

            return ResultStatus.kOk;
        }

        /// <summary>
        /// The file path is the extended application path joined directly to
        /// msModuleXMLStandardFileName. Parse errors are shown in a dialog rather than thrown.
        /// </summary>
        public ResultStatus readStandardsXMLFile(BrxOptionsData optionsData)
        {
            using (BrxXMLParser pReader = new BrxXMLParser())
            {
                BrxResourceManager pResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);

                string sFileName = BrxUtilDb.getRevitExtendedApplicationPath();
                if (sFileName == null || optionsData == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (string.IsNullOrEmpty(msModuleXMLStandardFileName))
                {
                    BrxUtil.dbgMessage("BrxInternationalizationManager::readStandardsXMLFile; xml standards file name not set!");
                    return ResultStatus.kNotSet;
                }
                // Example: a path ending in a separator plus a file name gives the full path. The
                // path gets no separator of its own.
                sFileName += msModuleXMLStandardFileName;
                try
                {
                    // The parser writes the file's values straight into the given options object.
                    pReader.DataReader = optionsData;
                    pReader.init(sFileName);
                    pReader.getData();
                }
                catch (Exception)
                {
                    // Errors are reported with the same dialog as getStandards, and kOk is still
                    // returned.
                    BrxUiManager.instance().showTaskDialog_Error(BrxUiManager.instance().getCurrentDialog(), pResourceManager.getString("Task_Dialog_Error_XML"), string.Format(pResourceManager.getString("Task_Dialog_Error_XML"), pResourceManager.getString("ModuleNameBase")), sFileName + " " + pResourceManager.getString("Task_Dialog_Error_XML_Desc"));
                }
            }

            return ResultStatus.kOk;
        }

        protected virtual ResultStatus readOptionsDataFromPreviousVersion(ref Modules previousModuleVersion)
        {
            BrxIStandardManager standardManager = mStandardManager;
            if (standardManager == null)
            {
                BrxUtil.dbgMessage("BrxInternationalizationManager::readOptionsDataFromPreviousVersion, standard manager not set!");
                return ResultStatus.kInvalidInput;
            }

            // The work is delegated to the standard manager, which can update the previous module
            // version through the ref argument.
            return standardManager.readOptionsDataFromPreviousVersion(ref previousModuleVersion);
        }

        /// <summary>
        /// Reads the old element data, purges the old version's resources, resets the parameters,
        /// then writes the data back.
        /// </summary>
        public virtual ResultStatus importData(Modules previousModuleVersion)
        {
            BrxImportDataInstance importInstance = BrxImportDataInstance.instance();
            if (importInstance == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Clears data left over from an earlier run before this import collects new data.
            importInstance.reset();

            if (mStandardManager == null)
            {
                BrxUtil.dbgMessage("BrxInternationalizationManager::importData, standard manager not set!");
                return ResultStatus.kInvalidInput;
            }

            // The data managers are registered for the import context before getElementData reads
            // through them.
            mStandardManager.registerDataManagers(WorkingElementDataContext.kImportData, importInstance);

            importInstance.getElementData(WorkingElementDataContext.kImportData);

            // The previous version's resources are purged only after their element data has been
            // read.
            mStandardManager.purgeProjectResourceData(previousModuleVersion);

            // Parameter definitions are reset before the saved element data is written back.
            BrxParametersManager.instance().reset(true);

            // The write-back status becomes the result of the import.
            ResultStatus retVal = importInstance.setElementData();

            importInstance.reset();

            return retVal;
        }

        /// <summary>
        /// A hook for derived modules; the base returns kNotImplementedYet.
        /// </summary>
        protected virtual ResultStatus init()
        {
            return ResultStatus.kNotImplementedYet;
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// On .NET Framework this attribute lets corrupted-state exceptions raised in this method
        /// reach catch blocks in it.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only an explicit dispose releases the options. The disposing=false path does
            // nothing.
            if (disposing && mOptionsData != null)
            {
                mOptionsData.Dispose();
                mOptionsData = null;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // The finalizer call is suppressed because disposal is already done.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
