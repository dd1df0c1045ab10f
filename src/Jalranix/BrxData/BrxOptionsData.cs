/*
 * Holds a module's options: the current standard, the data model that chooses between standard
 * custom data and quantity data, the project's first culture, and a list of working families. The
 * standard and the option values are saved in one parameter on the project information, and
 * property-dialog calls are passed on to the data object that the data model selects. For working
 * families, checkWorkingFamilies rebuilds the dictionaries and adds missing entries.
 * setWorkingFamiliesDefaultFamily then points each dictionary's default family at its entry's
 * family file, with a fallback to a fresh options object read from the standards file. Most
 * working-family hooks return empty values here and take effect only when a derived class
 * overrides them.
 */
#region Namespaces
using System;
using System.Runtime.ExceptionServices;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

using Jalranix.BrxParameters;
using Jalranix.BrxData.BrxProperties;

using Jalranix.BrxDataManagers;

using Jalranix.BrxApplication;
using Jalranix.BrxUi;
#endregion

namespace Jalranix.BrxData
{
	/// <summary>
	/// <para>BrxOptionsData class.</para>
	/// </summary>
	public partial class BrxOptionsData : BrxIPersistency, BrxIDataProperties, BrxIRegisterData, IDisposable
    {
		/// <summary>
		/// Reads the options the project holds (kElementParameters): the options parameter on the
		/// project information gives the standard they were stored under and, when that is the
		/// current standard, the option values (as the quantity data lays its fields out). The
		/// standards file (kXML) is read by the module's options.
		/// </summary>
		public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
		{
			if (context == null)
				return ResultStatus.kInvalidInput;
			if (context.Type != PersistencyType.kElementParameters)
				return ResultStatus.kOk;
			// The ?. chain gives null when there is no current context or document, and that case
			// ends in kNotFound below.
			Autodesk.Revit.DB.Element projectInfo = BrxContext.currentContext()?.document()?.ProjectInformation;
			using (BrxParameterBufferData buffer = new BrxParameterBufferData())
			{
				int version = 0, standard = -1;
				// Reading stops with kNotFound when there is no project information, when the
				// parameter cannot be opened, or when its first value, the standard, cannot be
				// read. version is filled by beginGetParameters and is not used further here.
				if (projectInfo == null || buffer.beginGetParameters(projectInfo, mParameter, ref version) != ResultStatus.kOk || buffer.getParameter(ref standard) != ResultStatus.kOk)
					return ResultStatus.kNotFound;
				// Values stored under another standard are never loaded, so options for one
				// standard never read values laid out for a different standard.
				if (standard != mnCurrentStandard)
					return ResultStatus.kNotThatKindOfElement;
				if (mQuantityData == null)
					return ResultStatus.kOk;
				// The quantity data reads its fields from the same buffer, positioned just after
				// the standard, so the field order must match the order that setParameters writes.
				context.BufferData = buffer;
				ResultStatus status = mQuantityData.getParameters(context);
				// endGetParameters runs only after the quantity data has read successfully, and
				// its status becomes the result.
				return status == ResultStatus.kOk ? buffer.endGetParameters() : status;
			}
		}

		/// <summary>
		/// Stores the options in the project (kElementParameters): the current standard and the
		/// option values, in the options parameter of the project information.
		/// </summary>
		public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
		{
			if (context == null)
				return ResultStatus.kInvalidInput;
			if (context.Type != PersistencyType.kElementParameters)
				return ResultStatus.kOk;
			// Without a current context, document or project information, the method returns
			// kNullReference and writes nothing.
			Autodesk.Revit.DB.Element projectInfo = BrxContext.currentContext()?.document()?.ProjectInformation;
			if (projectInfo == null)
				return ResultStatus.kNullReference;
			using (BrxParameterBufferData buffer = new BrxParameterBufferData())
			{
				// The standard is written first and the values after it, in the same order that
				// getParameters reads them back.
				buffer.beginSetParameters(1);
				buffer.addParameter(mnCurrentStandard);
				context.BufferData = buffer;
				// Without quantity data, a single 0 is written where the values would go, so the
				// parameter still holds the standard followed by one value.
				ResultStatus status = mQuantityData != null ? mQuantityData.setParameters(context) : buffer.addParameter(0);
				// The parameter on the project information is written only if every value was
				// added successfully; otherwise the failing status is returned.
				return status == ResultStatus.kOk ? buffer.endSetParameters(projectInfo, mParameter) : status;
			}
		}

		/// <summary>
		/// Options data stand once per module, so the base has no id; derived options give one.
		/// </summary>
		public virtual object getDataId(int context)
		{
		    return null;
		}

		// The options show, fill and read back their rows through the data of their model: the
		// standard's custom data, or the quantity data's fields.
		public virtual Jalranix.BrxEnums.ResultStatus createProperties(BrxPropertiesContext context)
		{
			BrxIDataProperties data = optionsDataProperties();
			return data != null ? data.createProperties(context) : ResultStatus.kOk;
		}

		public virtual Jalranix.BrxEnums.ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			BrxIDataProperties data = optionsDataProperties();
			return data != null ? data.setDataToDialog(context) : ResultStatus.kOk;
		}

		public virtual Jalranix.BrxEnums.ResultStatus getDataFromDialog(BrxPropertiesContext context)
		{
			BrxIDataProperties data = optionsDataProperties();
			return data != null ? data.getDataFromDialog(context) : ResultStatus.kOk;
		}

		/// <summary>
		/// kFieldArray selects the quantity data, and every other data model selects the standard
		/// data. The selected object may be null, in which case createProperties, setDataToDialog
		/// and getDataFromDialog return kOk and do nothing.
		/// </summary>
		private BrxIDataProperties optionsDataProperties()
		{
			return mDataModel == InternationalizationDataModel.kFieldArray ? mQuantityData : mStandardData;
		}

        #region enums
        public enum EXMLStatus
        {
            kInitial,
            kWorkingFamilies,
            kSize
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Orders options by their standard type. A comparison happens only when context is -1, the
        /// data model is kStandardCustom and standard data is set. The other side is then either
        /// another options object's standard data or a boxed int taken as a standard type. A null
        /// obj gives 1, and every other case gives -1, so two options that cannot be compared never
        /// count as equal.
        /// </summary>
        public virtual int CompareTo(Object obj, int context)
        {
            if (obj == null)
            {
                return 1;
            }
            if (context == -1)
            {
                BrxOptionsData optionsData = obj as BrxOptionsData;
                if (mDataModel == InternationalizationDataModel.kStandardCustom)
                {
                    if (mStandardData != null)
                    {
                        if (optionsData != null && optionsData.mStandardData != null)
                        {
                            return mStandardData.Type.CompareTo(optionsData.mStandardData.Type);
                        }
                        else if (obj.GetType() == typeof(int))
                        {
                            return mStandardData.Type.CompareTo((int)obj);
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Uses context -1, which is the only context in which the two-argument overload compares
        /// anything.
        /// </summary>
        public virtual int CompareTo(Object obj)
        {
            return this.CompareTo(obj, -1);
        }

        /// <summary>
        /// Returns null here. setWorkingFamiliesDefaultFamily needs an override that returns a
        /// fresh options object; otherwise its fallback path changes nothing.
        /// </summary>
        public virtual Object createNew(NewDataType newDataType)
        {
            return null;
        }

        /// <summary>
        /// Copies only through the standard data, and only under the kStandardCustom model. It
        /// passes obj itself to the standard data's copyFrom. The standard number, culture, module
        /// and working families are not copied.
        /// </summary>
        public virtual void copyFrom(Object obj, int context)
        {
            BrxOptionsData optionsData = obj as BrxOptionsData;
            if (optionsData != null)
            {
                if (mDataModel == InternationalizationDataModel.kStandardCustom)
                {
                    if (mStandardData != null)
                    {
                        mStandardData.copyFrom(obj, context);
                    }
                }
            }
        }

        /// <summary>
        /// The call goes to the quantity data whatever the data model is; without quantity data it
        /// returns kOk.
        /// </summary>
        public virtual ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            if (mQuantityData != null)
            {
                return mQuantityData.onPropertyModified(propertyModified, context);
            }
            return ResultStatus.kOk;
        }
        public virtual ResultStatus highlight(Object obj)
        {
            return ResultStatus.kNotImplementable;
        }

        public virtual void registerData(BrxRegisterContextData registerContextData)
        {
        }

        /// <summary>
        /// Looks up mParameter in the manager's definition groups. Returns null when the definition
        /// is missing or is not a shared definition; the status of getDefinition is not used.
        /// </summary>
        public BrxParameterDefinitionShared getParameterDefinition()
        {
            BrxParameterDefinition definition = null;
            BrxParametersManager.instance().ParameterDefinitionGroupArray.getDefinition(this.mParameter, ref definition);
            BrxParameterDefinitionShared parameterDefinition = definition as BrxParameterDefinitionShared;
            if (parameterDefinition == null)
            {
                return null;
            }
            return parameterDefinition;
        }

        /// <summary>
        /// Clears only the current standard, setting it to -1, and the first culture. The data
        /// objects, module, parameter and working-family list are kept.
        /// </summary>
        public virtual void reset()
        {
            mnCurrentStandard = -1;
            mFirstProjectCulture = Culture.kInvalid;
        }
        public virtual ResultStatus resetToDefault()
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The base hooks report working families as disabled with a count of 0, and their ids,
        /// indexes and names default to -1 or null. checkWorkingFamilies and
        /// setWorkingFamiliesDefaultFamily therefore do nothing until a derived class overrides
        /// these hooks.
        /// </summary>
        public virtual bool isWorkingFamiliesEnabled()
        {
            return false;
        }
        public virtual int getWorkingFamiliesCount()
        {
            return 0;
        }
        public virtual int getWorkingFamiliesModuleXMLId()
        {
            return -1;
        }
        public virtual int getWorkingFamiliesFamilyXMLId(int workingFamilyId)
        {
            return -1;
        }
        public virtual string getWorkingFamiliesModuleEditName()
        {
            return null;
        }
        public virtual int getWorkingFamiliesModuleEditIndex()
        {
            return -1;
        }
        public virtual string getWorkingFamiliesFamilyEditName(int workingFamilyId)
        {
            return null;
        }
        public virtual string getWorkingFamiliesDictionaryName(int workingFamilyId)
        {
            return null;
        }
        public virtual string getWorkingFamiliesDefaultFamilyName(int workingFamilyId)
        {
            return null;
        }
        public virtual bool isWorkingFamiliesWarningEnabled(Commands command)
        {
            return false;
        }
        /// <summary>
        /// Resets every working-family dictionary. Working-family entries are added only when fewer
        /// are stored than the count, and then one for each slot that has a default family name and
        /// no entry yet. Slot i is given Id i.
        /// </summary>
        public ResultStatus checkWorkingFamilies()
        {
            // This is decided once before the loop; a partly filled list is topped up only with the
            // slots it does not hold yet.
            bool bAddToWorkingFamilies = (mWorkingFamilies.size() < getWorkingFamiliesCount());
            
            // Without the project resource manager no entries are added, but each named dictionary
            // is still reset.
            BrxResourceManager projectResourceManager = BrxResourceManagerProvider.getProjectResourceManager(Modules.kBrxBase_Project);
            int i;
            // getWorkingFamiliesCount is virtual and is called again on every pass.
            for (i = 0; i < getWorkingFamiliesCount(); i++)
            {
                string name = getWorkingFamiliesDictionaryName(i);
                if (name == null)
                {
                    // A slot with no dictionary name is skipped entirely and gets no entry.
                    continue;
                }
                BrxDictionaryFamilyGroupData dictionaryFamilyGroupData = BrxDictionaryManager.instance().getDictionary(name, false) as BrxDictionaryFamilyGroupData;
                if (dictionaryFamilyGroupData != null)
                {
                    dictionaryFamilyGroupData.reset();
                }
                if (bAddToWorkingFamilies == true && hasWorkingFamily(i) == false)
                {
                    BrxWorkingFamilyData workingFamilyData = new BrxWorkingFamilyData();
                    if (workingFamilyData != null && projectResourceManager != null)
                    {
                        string defaultFamilyName = getWorkingFamiliesDefaultFamilyName(i);
                        if (defaultFamilyName != null)
                        {
                            if (dictionaryFamilyGroupData != null)
                            {
                                // The dictionary's default family is set from the default name
                                // together with the project module and culture. The entry instead
                                // keeps the string that the project resources give for that name,
                                // without its extension; for example, a string "Beam.rfa" gives
                                // "Beam".
                                dictionaryFamilyGroupData.FamilyGroup.DefaultFamily.FamilyName.set(defaultFamilyName, true, Modules.kBrxBase_Project, BrxResourceManagerProvider.getProjectCulture());
                            }

                            // Id i ties the entry to slot i, and hasWorkingFamily finds entries by
                            // this Id.
                            workingFamilyData.Id = i;
                            workingFamilyData.FamilyName = BrxUtil.getFileNameWithoutExtension(projectResourceManager.getString(defaultFamilyName));
                            mWorkingFamilies.add(workingFamilyData);
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }
        /// <summary>
        /// For each slot that has a dictionary and an entry, sets the dictionary's default family
        /// to the entry's family name plus ".rfa". When the project has used the module before and
        /// that family is not loaded or not compatible with the group, it takes the name from a
        /// fresh options object read from the standards file instead. After the loop it may show
        /// one missing-family dialog and ask the module's application to check its family files. It
        /// returns kOk when working families are disabled, and kFail when a resource manager or the
        /// application is missing.
        /// </summary>
        public ResultStatus setWorkingFamiliesDefaultFamily(bool bResetStandardByProject, bool bRevitProjectHasWorkedWithJALRANIXModuleBefore, BrxInternationalizationManager internationalizationManager)
        {
            if (isWorkingFamiliesEnabled() == false)
            {
                return ResultStatus.kOk;
            }

            bool bDefaultFamilyModified = false;

            BrxResourceManager projectResourceManager = BrxResourceManagerProvider.getProjectResourceManager(Modules.kBrxBase_Project);
            if(projectResourceManager == null)
            {
                return ResultStatus.kFail;
            }
            
            bool bWorkingFamilyLoaded = false;

            // kNone is used when no external command is active; the warning hook decides based on
            // this command.
            Commands command = unchecked(Commands.kNone);
            BrxExternalCommand externalCommand = BrxExternalCommand.getActiveCommand();
            if(externalCommand != null)
            {
                command = externalCommand.Command;
            }

            bool bWarningEnabled = isWorkingFamiliesWarningEnabled(command);

            int i;
            for (i = 0; i < getWorkingFamiliesCount(); i++)
            {
                string name = getWorkingFamiliesDictionaryName(i);
                if(name == null)
                {
                    continue;
                }
                BrxDictionaryFamilyGroupData dictionaryFamilyGroupData = BrxDictionaryManager.instance().getDictionary(name, false) as BrxDictionaryFamilyGroupData;
                if (dictionaryFamilyGroupData != null)
                {
                    // The entry is taken by position i, so entries are expected in slot order, as
                    // checkWorkingFamilies adds them. A slot without an entry at that position is
                    // skipped.
                    BrxWorkingFamilyData workingFamilyData = mWorkingFamilies.getAt(i) as BrxWorkingFamilyData;
                    if (workingFamilyData != null)
                    {
                        bool bDefaultFamilySet = false;
                        // The fallback path is taken only when the project has worked with the
                        // module before and the stored family is not loaded or not compatible with
                        // the group.
                        if (bRevitProjectHasWorkedWithJALRANIXModuleBefore == true && dictionaryFamilyGroupData.FamilyGroup.isFamilyLoadedAndCompatibleWithTheGroup(workingFamilyData.FamilyName) == false)
                        {
                            // A family that had been loaded earlier and is now missing, with
                            // warnings on, leads to the single dialog shown after the loop.
                            if (bWarningEnabled == true && workingFamilyData.IsLoaded == true)
                            {
                                bWorkingFamilyLoaded = true;
                            }

                            // The fresh options object is first filled with default entries and
                            // then read from the standards file, so its slot i holds the
                            // standard's family name.
                            BrxOptionsData optionsData = createNew(NewDataType.kNewInstance) as BrxOptionsData;

                            if (optionsData != null && internationalizationManager != null)
                            {
                                optionsData.checkWorkingFamilies();
                                internationalizationManager.readStandardsXMLFile(optionsData);
                                BrxWorkingFamilyData dataTemp = optionsData.mWorkingFamilies.get(i) as BrxWorkingFamilyData;
                                if (dataTemp != null && dataTemp.FamilyName != null)
                                {
                                    // Only the entry's family name is replaced; its Id and
                                    // IsLoaded flag stay as they were.
                                    workingFamilyData.FamilyName = dataTemp.FamilyName;
                                    using (BrxPersistencyContext persistencyContext = new BrxPersistencyContext(PersistencyType.kXML))
                                    {
                                        setParameters(persistencyContext);
                                        string familyFile = workingFamilyData.FamilyName + ".rfa";
                                        // Here the name is set as a plain file name with no module
                                        // or culture, unlike the module-and-culture call in
                                        // checkWorkingFamilies.
                                        dictionaryFamilyGroupData.FamilyGroup.DefaultFamily.FamilyName.set(familyFile, false, Modules.kNone, default(Culture));
                                        dictionaryFamilyGroupData.reset();
                                    }
                                    bDefaultFamilySet = true;
                                }
                            }
                        }
                        else
                        {
                            // In the normal path the entry's name is used as it is: "Beam" becomes
                            // "Beam.rfa", and a null FamilyName gives ".rfa".
                            string familyFile = workingFamilyData.FamilyName + ".rfa";
                            dictionaryFamilyGroupData.FamilyGroup.DefaultFamily.FamilyName.set(familyFile, false, Modules.kNone, default(Culture));
                            bDefaultFamilySet = true;
                        }

                        // With warnings on, a default family whose file does not exist leads to
                        // the family-file check after the loop.
                        if (bWarningEnabled == true && bDefaultFamilySet == true && dictionaryFamilyGroupData.FamilyGroup.DefaultFamily.familyFileExist() == false)
                        {
                            bDefaultFamilyModified = true;
                        }
                    }
                }
            }

            // The dialog is shown at most once per call, however many slots were missing a family.
            if (bRevitProjectHasWorkedWithJALRANIXModuleBefore == true && bWorkingFamilyLoaded == true)
            {
                BrxResourceManager resourceManagerCommon = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
                if (resourceManagerCommon == null)
                {
                    return ResultStatus.kFail;
                }

                BrxUiManager.instance().showTaskDialog_Instruction(BrxUiManager.instance().getCurrentDialog(), resourceManagerCommon.getString("TaskDialog_Title_WorkingFamilyMissing"),
                                                                    resourceManagerCommon.getString("TaskDialog_WorkingFamilyMissing"),
                                                                    TaskDialogButtons.kOk);
            }

            if (bDefaultFamilyModified == true)
            {
                // The application is looked up by this options object's module.
                BrxExternalApplication externalApplication = Jalranix.CyvivikApplication.CyvivikApplicationManager.instance()[mModule];
                if (externalApplication == null)
                {
                    return ResultStatus.kFail;
                }
                externalApplication.checkFamilyFiles();
            }

            return ResultStatus.kOk;
        }
        #endregion

        #region Public properties
        public BrxStandardData StandardData
        {
            get { return mStandardData; }
            set { mStandardData = value; }
        }
        public BrxQuantityData QuantityData
        {
            get { return mQuantityData; }
            set { mQuantityData = value; }
        }
        public int CurrentStandard
        {
            get { return mnCurrentStandard; }
            set { mnCurrentStandard = value; }
        }
        public Culture FirstProjectCulture
        {
            get { return mFirstProjectCulture; }
            set { mFirstProjectCulture = value; }
        }
        public Parameters Parameter
        {
            get { return mParameter; }
            set { mParameter = value; }
        }
        public Modules Module
        {
            get { return mModule; }
            set { mModule = value; }
        }
        public BrxArray WorkingFamilies
        {
            get { return mWorkingFamilies; }
        }
        public InternationalizationDataModel DataModel
        {
            get { return mDataModel; }
            set { mDataModel = value; }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// <para>Release Managed and UnManaged resources. When Dispose = true, it is a deterministic call. When Dispose = false, it is a non-deterministic call equivalent to a destructor.</para>
        /// </summary>
        /// <param name="disposing"> Indicate the way of Dispose calling, deterministic (true) or non-deterministic (false).</param>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Managed Resources.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // Only the working-family list is released; the standard data and quantity
                    // data are not disposed here.
                    mWorkingFamilies.Dispose();
                }
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Returns the dictionary for a working-family slot. When the dictionary lists no family
        /// names, it loads the default family's types first. It then marks the slot's entry, taken
        /// by position, as loaded, and setWorkingFamiliesDefaultFamily later uses that flag to
        /// decide whether to warn. It returns null without marking anything when the name, the
        /// dictionary or the entry is missing.
        /// </summary>
        protected BrxDictionaryFamilyGroupData getWorkingFamiliesDictionaryFamilyGroupData(int workingFamilyId)
        {
            string name = getWorkingFamiliesDictionaryName(workingFamilyId);
            if(name == null)
            {
                return null;
            }
            BrxDictionaryFamilyGroupData dictionaryData = BrxDictionaryManager.instance().getDictionary(name) as BrxDictionaryFamilyGroupData;
            if (dictionaryData == null)
            {
                return null;
            }

            BrxArray familyNames = dictionaryData.getFamilyNames();
            if (familyNames == null || familyNames.size() == 0)
            {
                dictionaryData.FamilyGroup.DefaultFamily.getFamilyTypes();
            }

            BrxWorkingFamilyData workingFamilyData = mWorkingFamilies.getAt(workingFamilyId) as BrxWorkingFamilyData;
            if (workingFamilyData == null)
            {
                return null;
            }
            
            workingFamilyData.IsLoaded = true;
            return dictionaryData;
        }

        /// <summary>
        /// Searches entries by Id, not by position, checking each one in turn.
        /// </summary>
        private bool hasWorkingFamily(int workingFamilyId)
        {
            for (int j = 0; j < mWorkingFamilies.size(); j++)
            {
                BrxWorkingFamilyData data = mWorkingFamilies.getAt(j) as BrxWorkingFamilyData;
                if (data != null && data.Id == workingFamilyId)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Protected member variables
        protected BrxStandardData mStandardData;
        protected BrxQuantityData mQuantityData;
        protected Culture mFirstProjectCulture;
        /// <summary>
        /// Set to -1 by reset. It is stored first in the project parameter, and on reading, stored
        /// values are loaded only when the stored standard equals this field.
        /// </summary>
        protected int mnCurrentStandard;
        protected Parameters mParameter;
        protected Modules mModule;
        /// <summary>
        /// Holds BrxWorkingFamilyData entries. The field is readonly and is disposed together with
        /// the options.
        /// </summary>
        protected readonly BrxArray mWorkingFamilies = new BrxArray();
        /// <summary>
        /// Selects which data object answers property calls: kFieldArray uses mQuantityData and
        /// every other model uses mStandardData. CompareTo and copyFrom act only under
        /// kStandardCustom.
        /// </summary>
        protected InternationalizationDataModel mDataModel;
        #endregion

        #region Implement IDisposable interface
        /// <summary>
        /// <para>Deterministic call of either Dispose (true) or Destructor (false).</para>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
