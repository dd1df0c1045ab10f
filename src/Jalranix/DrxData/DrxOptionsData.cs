/*
 * Holds module options on top of DrxStandardData: the current standard index, the first project
 * culture, the parameter and module selectors, and a list of working-family entries. The base
 * virtuals turn working families off. A subclass that turns them on supplies the family count, the
 * edit names and the dictionary names. In the property-grid flow, createProperties builds one
 * string-list row per family from its dictionary, setDataToDialog writes the stored names in, and
 * getDataFromDialog reads the edited names back. checkWorkingFamilies fills entries from
 * project-resource defaults. setWorkingFamiliesDefaultFamily then points each dictionary's default
 * family at the stored name, falls back to the standard's name where needed, and may warn or start
 * a family file check.
 */
using Autodesk.Revit.DB;
using Jalranix.DrxApplication;
using Jalranix.DrxEnums;
using Jalranix.DrxData;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxParameters;
using Jalranix.DrxUtils;
using Jalranix.DrxDataManagers;
using Jalranix.DrxUi;

namespace Jalranix.DrxData
{
	public class DrxOptionsData : DrxStandardData
	{
		public enum EXMLStatus
		{
			kInitial,
			kWorkingFamilies,
			kSize
		}

		protected Jalranix.DrxEnums.Culture mFirstProjectCulture;

		/// <summary>
		/// reset sets this to -1.
		/// </summary>
		protected int mnCurrentStandard;

		protected Jalranix.DrxEnums.Parameters mParameter;

		protected Jalranix.DrxEnums.Modules mModule;

		/// <summary>
		/// Holds DrxWorkingFamilyData entries that callers read by working-family id. Every reader
		/// casts each entry and skips entries that do not match.
		/// </summary>
		protected readonly DrxArray mWorkingFamilies = new DrxArray();

		public int CurrentStandard
		{
			get
			{
				return mnCurrentStandard;
			}
			set
			{
				mnCurrentStandard = value;
			}
		}

		public Jalranix.DrxEnums.Culture FirstProjectCulture
		{
			get
			{
				return mFirstProjectCulture;
			}
			set
			{
				mFirstProjectCulture = value;
			}
		}

		public Jalranix.DrxEnums.Parameters Parameter
		{
			get
			{
				return mParameter;
			}
			set
			{
				mParameter = value;
			}
		}

		public Jalranix.DrxEnums.Modules Module
		{
			get
			{
				return mModule;
			}
			set
			{
				mModule = value;
			}
		}

		public DrxArray WorkingFamilies => mWorkingFamilies;

		/// <summary>
		/// Runs the base properties first, then adds one property array for working families when
		/// they are enabled. Each family whose dictionary resolves and has a non-null name list
		/// gets one row. Rows are numbered consecutively, so a skipped family leaves no gap.
		/// Example: with three families where the second has no dictionary, the rows are 0 and 1.
		/// Resolving a dictionary also marks the matching entry as loaded.
		/// </summary>
		public override ResultStatus createProperties(DrxPropertiesContext context)
		{
			if (context == null)
			{
				return ResultStatus.kInvalidInput;
			}
			DrxPropertyArrayArray properties = context.Properties;
			if (properties == null)
			{
				return ResultStatus.kInvalidInput;
			}
			DrxPropertyArray ppPropertyArray = null;
			int nextRow = 0;
			base.createProperties(context);
			if (isWorkingFamiliesEnabled())
			{
				properties.createPropertyArray(ref ppPropertyArray, getWorkingFamiliesModuleEditName(), getWorkingFamiliesModuleEditIndex());
				if (ppPropertyArray != null)
				{
					for (int i = 0; i < getWorkingFamiliesCount(); i++)
					{
						DrxDictionaryFamilyGroupData workingFamiliesDictionaryFamilyGroupData = getWorkingFamiliesDictionaryFamilyGroupData(i);
						if (workingFamiliesDictionaryFamilyGroupData != null)
						{
							DrxArray familyNames = workingFamiliesDictionaryFamilyGroupData.getFamilyNames();
							if (familyNames != null)
                            {
								DrxResourceManagerProvider.getResourceManager(Jalranix.DrxEnums.Modules.kDrxBase);
                                int row = nextRow;
								nextRow++;
								DrxPropertyStringList.createProperty(getWorkingFamiliesFamilyEditName(i), ppPropertyArray, row, familyNames, false, false);
							}
						}
					}
				}
			}
			return ResultStatus.kOk;
		}

		public override ResultStatus setDataToDialog(DrxPropertiesContext context)
		{
			// The null check sits inside the using block, so the parameters object is disposed on
			// every return path.
			using (DrxPropertyParameters drxPropertyParameters = new DrxPropertyParameters())
			{
				if (context == null)
				{
					return ResultStatus.kInvalidInput;
				}
				bool add = context.Add;
				// The base values are written before the working-family properties are checked.
				// When families are disabled or their array is missing, only the base values reach
				// the dialog.
				base.setDataToDialog(context);
				DrxPropertyArrayArray properties = context.Properties;
				if (properties == null)
				{
					return ResultStatus.kInvalidInput;
				}
				DrxPropertyArray ppPropertyArray = null;
				if (!isWorkingFamiliesEnabled())
				{
					return ResultStatus.kOk;
				}
				properties.getPropertyArray(ref ppPropertyArray, getWorkingFamiliesModuleEditName());
				if (ppPropertyArray == null)
				{
					return ResultStatus.kOk;
				}
				int num = 0;
				int familyCount = getWorkingFamiliesCount();
				if (0 < familyCount)
				{
					do
					{
						if (mWorkingFamilies.getAt(num) is DrxWorkingFamilyData drxWorkingFamilyData)
						{
							drxPropertyParameters.setStringValue(drxWorkingFamilyData.FamilyName, add, false, false);
							DrxPropertyBase.setPropertyValue(getWorkingFamiliesFamilyEditName(num), ppPropertyArray, drxPropertyParameters);
						}
						num++;
					}
					while (num < familyCount);
					return ResultStatus.kOk;
				}
				return ResultStatus.kOk;
			}
		}

		public override ResultStatus getDataFromDialog(DrxPropertiesContext context)
		{
			DrxPropertyArray drxPropertyArray = null;
			string ppszValue = null;
			if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Only kOk and kParameterValueAltered from the base go on to read the family names,
            // and both end in kOk. Any other base status is returned unchanged.
            ResultStatus status = base.getDataFromDialog(context);
			switch (status)
			{
				case ResultStatus.kOk:
				case ResultStatus.kParameterValueAltered:
					{
						DrxPropertyArrayArray properties = context.Properties;
						if (properties == null)
						{
							return ResultStatus.kInvalidInput;
						}
						if (properties.DataGridView == null)
						{
							return ResultStatus.kInvalidInput;
						}
						if (isWorkingFamiliesEnabled())
						{
							properties.getPropertyArray(ref drxPropertyArray, getWorkingFamiliesModuleEditName());
							if (drxPropertyArray != null)
							{
								ppszValue = null;
								int num = 0;
								int familyCount = getWorkingFamiliesCount();
								if (0 < familyCount)
								{
									do
									{
										// An entry is updated only when the property value reads
										// back kOk and an entry exists at that index. Otherwise
										// the stored name is kept.
										if (DrxPropertyStringList.getPropertyValue(ref ppszValue, getWorkingFamiliesFamilyEditName(num), drxPropertyArray) == ResultStatus.kOk && mWorkingFamilies.getAt(num) is DrxWorkingFamilyData drxWorkingFamilyData)
										{
											drxWorkingFamilyData.FamilyName = ppszValue;
										}
										num++;
									}
									while (num < familyCount);
								}
							}
						}
						return ResultStatus.kOk;
					}
				default:
					return status;
			}
		}

		/// <summary>
		/// Only checks that the modified property reaches a grid through two parent links. No
		/// option data changes here.
		/// </summary>
		public override ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
		{
			if (propertyModified == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (propertyModified.Parent == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (propertyModified.Parent.Parent == null)
			{
				return ResultStatus.kInvalidInput;
			}
			return ((propertyModified.Parent.Parent.DataGridView != null) ? ResultStatus.kOk : ResultStatus.kInvalidInput);
		}

		/// <summary>
		/// Looks up the definition for mParameter. Returns null when none is found or when it is
		/// not a shared definition.
		/// </summary>
		public DrxParameterDefinitionShared getParameterDefinition()
		{
			DrxParameterDefinition parameterDefinition = null;
			DrxParametersManager.instance().ParameterDefinitionGroupArray.getDefinition(mParameter, ref parameterDefinition);
			return parameterDefinition as DrxParameterDefinitionShared;
		}

		/// <summary>
		/// Needs both a dictionary for the id and an entry at the same index; without either it
		/// returns null. On success it sets the entry's IsLoaded flag.
		/// setWorkingFamiliesDefaultFamily uses that flag to decide whether a missing family raises
		/// a warning.
		/// </summary>
		protected DrxDictionaryFamilyGroupData getWorkingFamiliesDictionaryFamilyGroupData(int workingFamilyId)
		{
			string workingFamiliesDictionaryName = getWorkingFamiliesDictionaryName(workingFamilyId);
			if (workingFamiliesDictionaryName == null)
			{
				return null;
			}
			DrxDictionaryFamilyGroupData dictionary = DrxDictionaryManager.instance().getDictionary(workingFamiliesDictionaryName) as DrxDictionaryFamilyGroupData;
			if (dictionary == null)
			{
				return null;
			}
			DrxArray familyNames = dictionary.getFamilyNames();
			if (familyNames == null || familyNames.size() == 0)
			{
				dictionary.FamilyGroup.DefaultFamily.getFamilyTypes();
			}
			DrxWorkingFamilyData drxWorkingFamilyData = mWorkingFamilies.getAt(workingFamilyId) as DrxWorkingFamilyData;
			if (drxWorkingFamilyData == null)
			{
				return null;
			}
			drxWorkingFamilyData.IsLoaded = true;
			return dictionary;
		}

		/// <summary>
		/// Resets only the standard index and the culture to -1; working-family entries are kept.
		/// </summary>
		public virtual void reset()
		{
			mnCurrentStandard = -1;
			mFirstProjectCulture = (Culture)(-1);
		}

		/// <summary>
		/// The base defaults (disabled, zero count, -1 ids and null names) make every
		/// working-family step in this class return early or do nothing.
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

		public ResultStatus checkWorkingFamilies()
		{
			// The flag is computed once, before the loop: it is set when the list holds fewer
			// entries than the family count.
			int num = ((mWorkingFamilies.size() < getWorkingFamiliesCount()) ? 1 : 0);
			DrxResourceManager projectResourceManager = DrxResourceManagerProvider.getProjectResourceManager(Jalranix.DrxEnums.Modules.kDrxBase_Project);
			for (int i = 0; i < getWorkingFamiliesCount(); i++)
			{
				string workingFamiliesDictionaryName = getWorkingFamiliesDictionaryName(i);
				if (workingFamiliesDictionaryName == null)
				{
					continue;
				}
				DrxDictionaryFamilyGroupData drxDictionaryFamilyGroupData = DrxDictionaryManager.instance().getDictionary(workingFamiliesDictionaryName, false) as DrxDictionaryFamilyGroupData;
				if (drxDictionaryFamilyGroupData != null)
				{
					// Each existing dictionary is reset, whether or not entries are added.
					drxDictionaryFamilyGroupData.reset();
				}
				// While the flag is set, an entry is appended for every id that has a default
				// name, taking the resource string with its extension removed. When the dictionary
				// is missing, the ?. skips naming its default family, but the entry is still
				// added.
				if (num != 0)
				{
					DrxWorkingFamilyData drxWorkingFamilyData = new DrxWorkingFamilyData();
					if (drxWorkingFamilyData != null && projectResourceManager != null)
					{
						string workingFamiliesDefaultFamilyName = getWorkingFamiliesDefaultFamilyName(i);
						if (workingFamiliesDefaultFamilyName != null)
						{
							drxDictionaryFamilyGroupData?.FamilyGroup.DefaultFamily.FamilyName.set(workingFamiliesDefaultFamilyName, true, Jalranix.DrxEnums.Modules.kDrxBase_Project, DrxResourceManagerProvider.getProjectCulture());
							drxWorkingFamilyData.Id = i;
							drxWorkingFamilyData.FamilyName = DrxUtil.getFileNameWithoutExtension(projectResourceManager.getString(workingFamiliesDefaultFamilyName));
							mWorkingFamilies.add(drxWorkingFamilyData);
						}
					}
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Does nothing unless working families are enabled. The command used for warnings is the
		/// active external command's, or -1 when there is none. The per-family results are
		/// collected first, and then at most one dialog and one family-file check follow after the
		/// loop.
		/// </summary>
		public ResultStatus setWorkingFamiliesDefaultFamily(bool bResetStandardByProject, bool bRevitProjectHasWorkedWithJALRANIXModuleBefore, DrxInternationalizationManager internationalizationManager)
		{
			if (!isWorkingFamiliesEnabled())
			{
				return ResultStatus.kOk;
			}
			bool bFamilyFileMissing = false;
			DrxResourceManager projectResourceManager = DrxResourceManagerProvider.getProjectResourceManager(Jalranix.DrxEnums.Modules.kDrxBase_Project);
			Commands command = (Commands)(-1);
			if (DrxExternalCommand.getActiveCommand() is DrxExternalCommand drxExternalCommand)
			{
				command = drxExternalCommand.Command;
			}
			if (projectResourceManager == null)
			{
				return ResultStatus.kInvalidInput;
			}
			bool bWarningsEnabled = isWorkingFamiliesWarningEnabled(command);
			int i = 0;
			int num = getWorkingFamiliesCount();
			if (0 < num)
			{
				bool bMissingFamily = false;
                do
                {
                    string workingFamiliesDictionaryName = getWorkingFamiliesDictionaryName(i);
                    // A family is processed only when its dictionary resolves and an entry exists
                    // at the same index.
                    if (!(workingFamiliesDictionaryName == null) && DrxDictionaryManager.instance().getDictionary(workingFamiliesDictionaryName, false) is DrxDictionaryFamilyGroupData familyGroupDictionary && mWorkingFamilies.getAt(i) is DrxWorkingFamilyData drxWorkingFamilyData)
                    {
                        // If the project has used the module before and the stored family is not
                        // loaded and compatible with its group, a fresh options object is loaded
                        // from the standards file and its name for this id replaces the stored
                        // one. In the do-while, continue jumps to the ++i < num test, so the loop
                        // still advances. The file-existence check below is skipped for that id.
                        if (bRevitProjectHasWorkedWithJALRANIXModuleBefore && !familyGroupDictionary.FamilyGroup.isFamilyLoadedAndCompatibleWithTheGroup(drxWorkingFamilyData.FamilyName))
                        {
                            if (bWarningsEnabled && drxWorkingFamilyData.IsLoaded)
                            {
                                // The missing-family warning is raised only for entries that an
                                // earlier dictionary lookup marked as loaded.
                                bMissingFamily = true;
                            }
                            if (!(createNew() is DrxOptionsData drxOptionsData) || internationalizationManager == null)
                            {
                                continue;
                            }
                            drxOptionsData.checkWorkingFamilies();
                            internationalizationManager.readStandardsXMLFile(drxOptionsData);
                            if (!(drxOptionsData.mWorkingFamilies.get(i) is DrxWorkingFamilyData standardWorkingFamily) || standardWorkingFamily.FamilyName == null)
                            {
                                continue;
                            }
                            drxWorkingFamilyData.FamilyName = standardWorkingFamily.FamilyName;
                            using (DrxPersistencyContext drxPersistencyContext = new DrxPersistencyContext(PersistencyType.kXML))
                            {
                                setParameters(drxPersistencyContext);
                                // Example: a stored name of Door becomes Door.rfa as the
                                // dictionary's default family file.
                                string text = drxWorkingFamilyData.FamilyName + ".rfa";
                                familyGroupDictionary.FamilyGroup.DefaultFamily.FamilyName.set(text, false, (Jalranix.DrxEnums.Modules)(-1), default(Jalranix.DrxEnums.Culture));
                                familyGroupDictionary.reset();
                            }
                        }
                        else
                        {
                            string text = drxWorkingFamilyData.FamilyName + ".rfa";
                            familyGroupDictionary.FamilyGroup.DefaultFamily.FamilyName.set(text, false, (Jalranix.DrxEnums.Modules)(-1), default(Jalranix.DrxEnums.Culture));
                        }
                        if (bWarningsEnabled)
                        {
                            // The result is OR-ed across families, so one missing file is enough
                            // to trigger the check after the loop.
                            bFamilyFileMissing = (!familyGroupDictionary.FamilyGroup.DefaultFamily.familyFileExist()) | bFamilyFileMissing;
                        }
                    }
                }
                while (++i < num);
				if (bRevitProjectHasWorkedWithJALRANIXModuleBefore && bMissingFamily)
				{
					DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Jalranix.DrxEnums.Modules.kDrxBase);
					if (resourceManager == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    DrxUiManager.instance().showTaskDialog_Instruction(DrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_WorkingFamilyMissing"), resourceManager.getString("TaskDialog_WorkingFamilyMissing"), TaskDialogButtons.kOk);
				}
				if (bFamilyFileMissing)
				{
					// The family file check runs on the external application registered for
					// mModule.
					DrxExternalApplication drxExternalApplication = DrxApplicationManager.instance()[mModule];
					if (drxExternalApplication == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    drxExternalApplication.checkFamilyFiles();
				}
			}
			return ResultStatus.kOk;
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The nested finally blocks make each later cleanup step run even if an earlier
				// one throws: resources first, then the base, then the working-family list.
				try
				{
					releaseResources();
				}
				finally
				{
					try
					{
						base.Dispose(true);
					}
					finally
					{
						mWorkingFamilies.Dispose();
					}
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void releaseResources()
		{
		}
	}
}
