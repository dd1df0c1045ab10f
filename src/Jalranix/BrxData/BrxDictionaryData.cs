using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxParameters;

namespace Jalranix.BrxData
{
	#region BrxDictionaryData class
	[System.Runtime.InteropServices.Guid("195C31A0-8A99-4dc3-AFE5-5247D05F2BF0")]
	public class BrxDictionaryData : BrxDictionaryBaseData
	{
		/// <summary>The dictionary named dictionaryName, working on workWithData.</summary>
		public BrxDictionaryData(string dictionaryName, BrxDictionaryItemData workWithData)
		{
			msDictionaryName = dictionaryName;
			mWorkWithData = workWithData;
			mParameterDefinitionGroupArray = BrxParametersManager.instance().ParameterDefinitionGroupArray;
		}

		#region Methods

		/// <summary>
		/// Opens first so every stored item is loaded before its extensible storage is deleted,
		/// then reset drops the in-memory state. The returned status is that of the last item whose
		/// storage was deleted, or Success if no item has storage.
		/// </summary>
		public override ResultStatus resetProjectResource()
		{
			ResultStatus resultStatus = ResultStatus.kOk;

			// get extensible storages
			open();
			for (int i = 0, size = mDictionaryItems.size(); i < size; i++)
			{
				BrxDictionaryItemData item = mDictionaryItems.getAt(i) as BrxDictionaryItemData;
				if (item != null)
				{
					BrxIExtensibleStorage extensibleStorage = item as BrxIExtensibleStorage;
					if (extensibleStorage != null)
					{
						resultStatus = extensibleStorage.deleteExtensibleStorage();
					}
				}
			}
			reset();

			return resultStatus;
		}

		/// <summary>
		/// A read-only dictionary leaves item storage alone and only purges its parameter
		/// definition. Otherwise every item's storage is deleted as in resetProjectResource.
		/// </summary>
		public override ResultStatus purgeProjectResource()
		{
			ResultStatus resultStatus = ResultStatus.kOk;

			// if write protected get project information ExtensibleStorage
			if (mbIsReadOnly)
			{
				// reset clears the cached parameter definition, so the check below looks it up
				// again without asking to create it.
				reset();
				resultStatus = checkParameterDefinition(false);
				if (ParameterDefinition != null)
				{
					resultStatus = ParameterDefinition.purgeProjectResource();
				}

			}
			// else get all ExtensibleStorages
			else
			{
				open();
				for (int i = 0, size = mDictionaryItems.size(); i < size; i++)
				{
					BrxDictionaryItemData item = mDictionaryItems.getAt(i) as BrxDictionaryItemData;
					if (item != null)
					{
						BrxIExtensibleStorage extensibleStorage = item as BrxIExtensibleStorage;
						if (extensibleStorage != null)
						{
							resultStatus = extensibleStorage.deleteExtensibleStorage();
						}
					}
				}
				reset();
			}

			return resultStatus;
		}

		public override ResultStatus setCultureToProjectResource(Culture culture)
		{
			return ResultStatus.kNotModified;
		}

		/// <summary>
		/// True only when the current document's project information has a parameter whose name
		/// equals the parameter definition's name. Neither argument is read here.
		/// </summary>
		public override bool isCreated(bool bCheckForOneCulture, ref Culture culture)
		{
			bool result = false;

			Document document = BrxContext.currentContext().document();
			if (document == null)
			{
				return false;
			}

			checkParameterDefinition(false);
			if (ParameterDefinition == null)
			{
				return false;
			}

			foreach (Parameter param in document.ProjectInformation.Parameters)
			{
				if (param == null)
				{
					continue;
				}
				if (param.Definition == null)
				{
					continue;
				}
				if (param.Definition.Name == ParameterDefinition.Name)
				{
					result = true;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Appends each item's text followed by a newline. A null string is left unchanged.
		/// </summary>
		public void toString(ref string str)
		{
			if (null != str)
			{
				for (int i = 0, size = mDictionaryItems.size(); i < size; i++)
				{
					BrxDictionaryItemData item = mDictionaryItems.getAt(i) as BrxDictionaryItemData;
					if (item != null)
					{
						item.toString(ref str);
						str += Environment.NewLine;
					}
				}
			}
		}

		/// <summary>
		/// Reads the items stored with the project information (the context's element), in the
		/// dictionary's parameter, as setParameters writes them. Nothing stored leaves the list
		/// empty, and open makes the default item.
		/// </summary>
		public override ResultStatus getParameters(BrxPersistencyContext context)
		{
			if (context == null || context.Element == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (checkParameterDefinition(false) != ResultStatus.kOk || mWorkWithData == null)
			{
				return ResultStatus.kOk;
			}
			using (BrxParameterBufferData buffer = new BrxParameterBufferData())
			{
				int version = 0;
				if (buffer.beginGetParameters(context.Element, mParameterDefinition, ref version) != ResultStatus.kOk)
				{
					return ResultStatus.kOk;
				}
				// Each item is made from the work-with data and reads itself.
				mDictionaryItems.DefaultData = mWorkWithData;
				ResultStatus resultStatus = buffer.getParameter(mDictionaryItems, context);
				for (int i = 0, size = mDictionaryItems.size(); i < size; i++)
				{
					BrxDictionaryItemData item = mDictionaryItems.getAt(i) as BrxDictionaryItemData;
					if (item != null)
					{
						item.OwnerDictionary = this;
					}
				}
				return resultStatus == ResultStatus.kOk ? buffer.endGetParameters() : resultStatus;
			}
		}

		/// <summary>
		/// Stores the items with the project information (the context's element), in the
		/// dictionary's parameter: their number, then each item as it writes itself.
		/// </summary>
		public override ResultStatus setParameters(BrxPersistencyContext context)
		{
			if (context == null || context.Element == null)
			{
				return ResultStatus.kInvalidInput;
			}
			ResultStatus resultStatus = checkParameterDefinition(true);
			if (resultStatus != ResultStatus.kOk)
			{
				return resultStatus;
			}
			using (BrxParameterBufferData buffer = new BrxParameterBufferData())
			{
				buffer.beginSetParameters(1);
				resultStatus = buffer.addParameter(mDictionaryItems, context);
				return resultStatus == ResultStatus.kOk ? buffer.endSetParameters(context.Element, mParameterDefinition) : resultStatus;
			}
		}

		public override ResultStatus open()
		{
			ResultStatus resultStatus = ResultStatus.kOk;

			using (BrxPersistencyContext persistencyContext = new BrxPersistencyContext(PersistencyType.kElementParameters))
			{
				// Items are read from the parameters of the current document's project
				// information.
				persistencyContext.Element = BrxContext.currentContext().document().ProjectInformation;
				resultStatus = getParameters(persistencyContext);
				if (resultStatus != ResultStatus.kOk)
				{
					return resultStatus;
				}

				// The default item is created only when this dictionary requires one and nothing
				// was loaded.
				if (mbHasDefaultDictionaryItem && mDictionaryItems.size() == 0)
				{
					resultStatus = createDefaultItem();
				}

				// The dictionary counts as opened even if creating the default item failed; that
				// failure is still returned.
				mbOpened = true;
			}

			return resultStatus;
		}

		public override ResultStatus save()
		{
			return base.save();
		}

		/// <summary>
		/// Duplicate a dictionary item.
		/// @param dictionaryItemName The name of the dictionary item to be duplicated.
		/// @param dictionaryItemNewName The name of the new dictionary item.
		/// </summary>
		public override ResultStatus duplicateItem(string dictionaryItemName, string dictionaryItemNewName)
		{
			if (dictionaryItemName == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (dictionaryItemNewName == null)
			{
				return ResultStatus.kInvalidInput;
			}

			BrxDictionaryItemData itemToBeDuplicated = mDictionaryItems.get(dictionaryItemName, -2) as BrxDictionaryItemData;
			if (itemToBeDuplicated == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// The new name must not already be in use, or nothing is created.
			if (mDictionaryItems.get(dictionaryItemNewName, -2) is BrxDictionaryItemData)
			{
				return ResultStatus.kAlreadyInList;
			}

			BrxDictionaryItemData itemDuplicated = createNewItem();
			if (itemDuplicated == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// The copy comes first so that the copied name is then replaced by the new one.
			itemDuplicated.copyFrom(itemToBeDuplicated, -1);
			itemDuplicated.Name = dictionaryItemNewName;
			return mDictionaryItems.add(itemDuplicated);
		}

		/// <summary>
		/// Delete a dictionary item.
		/// @param dictionaryItemName The name of the dictionary item to be deleted.
		/// </summary>
		public override ResultStatus deleteItem(string dictionaryItemName)
		{
			if (dictionaryItemName == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// A dictionary that requires a default item always keeps at least one item.
			if (mbHasDefaultDictionaryItem)
			{
				if (mDictionaryItems.size() < 2)
				{
					return ResultStatus.kNotExecutable;
				}
			}

			BrxDictionaryItemData item = mDictionaryItems.get(dictionaryItemName, -2) as BrxDictionaryItemData;
			if (item == null)
			{
				return ResultStatus.kInvalidInput;
			}

			// delete extensible storage
			BrxIExtensibleStorage extensibleStorage = item as BrxIExtensibleStorage;
			if (extensibleStorage != null)
			{
				extensibleStorage.deleteExtensibleStorage();
			}

			return mDictionaryItems.remove(item);
		}

		/// <summary>
		/// Rename a dictionary item.
		/// @param dictionaryItemName The name of the dictionary item to be renamed.
		/// @param dictionaryItemNewName The new name of the dictionary item.
		/// </summary>
		public override ResultStatus renameItem(string dictionaryItemName, string dictionaryItemNewName)
		{
			if (dictionaryItemName == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (dictionaryItemNewName == null)
			{
				return ResultStatus.kInvalidInput;
			}

			BrxDictionaryItemData itemToBeRenamed = mDictionaryItems.get(dictionaryItemName, -2) as BrxDictionaryItemData;
			if (itemToBeRenamed == null)
			{
				return ResultStatus.kInvalidInput;
			}

			if (mDictionaryItems.get(dictionaryItemNewName, -2) is BrxDictionaryItemData)
			{
				return ResultStatus.kAlreadyInList;
			}

			// Removing and re-adding lets the collection file the item under its new name.
			mDictionaryItems.remove(itemToBeRenamed);
			itemToBeRenamed.Name = dictionaryItemNewName;
			mDictionaryItems.add(itemToBeRenamed);

			return ResultStatus.kOk;
		}

		public override void reset()
		{
			base.reset();

			// Clearing the definition forces the next checkParameterDefinition to resolve it
			// again.
			mParameterDefinition = null;
		}

		public virtual ResultStatus updateElementReferences(BrxElementIdClonedArray elementIdClonedArray)
		{
			// To prevent derived classes to have to override this function even when there is never element id cloned
			// it returns success and not NotOverridden when elementIdClonedArray is not null.
			if (elementIdClonedArray != null)
			{
				return ResultStatus.kOk;
			}
			return ResultStatus.kInvalidInput;
		}
		#endregion

		#region "Accessors"

		public BrxParameterDefinitionExtended ParameterDefinition { get { return mParameterDefinition; } }

		/// <summary>
		/// Null when no item has been recorded as edited.
		/// </summary>
		public BrxDictionaryItemData LastItemEdited { get { return mLastItemEditedHandle.isNull() ? null : mDictionaryItems.get(mLastItemEditedHandle) as BrxDictionaryItemData; } }
		public BrxHandle LastItemEditedHandle { get { return mLastItemEditedHandle; } }
		public BrxDictionaryItemData LastItemCalculated { get { return mLastItemCalculatedHandle.isNull() ? null : mDictionaryItems.get(mLastItemCalculatedHandle) as BrxDictionaryItemData; } }
		public BrxHandle LastItemCalculatedHandle { get { return mLastItemCalculatedHandle; } }
		#endregion

		#region Protected methods

		/// <summary>
		/// Resolves the cached definition on first use. It finds the group named after the
		/// dictionary, then finds the definition of that name on the project information
		/// category; the group and definition are added only when bCreateIfNotExist is true.
		/// </summary>
		public ResultStatus checkParameterDefinition(bool bCreateIfNotExist)
		{
			ResultStatus resultStatus = ResultStatus.kOk;
			if (mParameterDefinition == null)
			{
				if (msDictionaryName == null)
				{
					return ResultStatus.kInvalidInput;
				}

				BrxParameterDefinitionGroupArray parameterDefinitionGroupArray = mParameterDefinitionGroupArray;
				if (parameterDefinitionGroupArray == null)
				{
					return ResultStatus.kInvalidInput;
				}

				BrxParameterDefinitionGroup group = parameterDefinitionGroupArray.getGroupByName(
					msDictionaryName,
					bCreateIfNotExist);
				if (group == null)
				{
					return ResultStatus.kInvalidInput;
				}

				BrxParameterDefinition parameterDefinition = mParameterDefinitionGroupArray.ParameterDefinitionArray.getParameterDefinitionByName(msDictionaryName);
				if (parameterDefinition == null && bCreateIfNotExist)
				{
					resultStatus = mParameterDefinitionGroupArray.ParameterDefinitionArray.addParameterDefinitionExtended(
						msDictionaryName,
						mParameterId,
						group,
						BuiltInCategory.OST_ProjectInformation,
						ref mParameterDefinition);
				}
				else
				{
					// A definition that is not a BrxParameterDefinitionExtended casts to null, and
					// the method then returns BadParms.
					mParameterDefinition = parameterDefinition as BrxParameterDefinitionExtended;
				}
			}
			if (mParameterDefinition == null)
			{
				return ResultStatus.kInvalidInput;
			}
			return resultStatus;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The nested finally blocks dispose both handles even if base disposal throws.
				try
				{
					base.Dispose(true);
				}
				finally
				{
					try
					{
						mLastItemCalculatedHandle.Dispose();
					}
					finally
					{
						mLastItemEditedHandle.Dispose();
					}
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion

		#region Class members

		protected BrxParameterDefinitionGroupArray mParameterDefinitionGroupArray;
		protected BrxParameterDefinitionExtended mParameterDefinition;
		protected readonly BrxHandle mLastItemEditedHandle = new BrxHandle(true);                // Last item that was edited with the property inspector
		protected readonly BrxHandle mLastItemCalculatedHandle = new BrxHandle(true);            // Last item that was calculated when the property inspector was not active
																				   //  (document loaded and board/panel data needed by apps that monitor board by processing database events)
		#endregion
	}
	#endregion
}
