using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Jalranix.RrxParameters;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
	/// <summary>
	/// 
	/// Sample Revit Extensible storage dictionary class.
	///
	/// </summary>
	[Guid("195C31A0-8A99-4dc3-AFE5-5247D05F2BF0")]
	public class RrxDictionaryData : RrxDictionaryBaseData
	{
        /// <summary>
        /// 
        /// Constructor.
        /// 
        /// </summary>
        /// <param name="dictionaryName">Input dictionary name.</param>
        /// <param name="defaultDictionaryItemData">Input data object.</param>
        public RrxDictionaryData(string dictionaryName, 
			RrxDictionaryItemData defaultDictionaryItemData) :
			base(dictionaryName, defaultDictionaryItemData)
		{
			// Takes the definition group array once from the shared parameters manager; later
			// changes to that manager's array reference are not seen here.
			mParameterDefinitionGroupArray = RrxParametersManager.instance().ParameterDefinitionGroupArray;
			mParameterDefinition = null;
		} //RrxDictionaryData()


        /// <summary>
        /// 
        /// Convert object data into string.
        /// 
        /// </summary>
        /// <param name="str">Ouput string.</param>
        public void toString(ref string str)
		{
			// A null string is left untouched; callers must pass at least an empty string to
			// receive output.
			if (str == null)
				return;

			// Each item is appended followed by CRLF, so n items give n lines; items that are not
			// RrxDictionaryItemData are skipped.
			int n = mDictionaryItems.size();

			for (int i = 0; i < n; i++)
			{
				RrxDictionaryItemData dictionaryItemData = mDictionaryItems.getAt(i) as RrxDictionaryItemData;

				if (dictionaryItemData != null)
				{
					dictionaryItemData.toString(ref str);
					str += "\r\n";
				}
			} //for
		} //toString()


        /// <summary>
        /// Reads the items that setParameters stored in the dictionary's parameter of the project
        /// information (the context's element): their count, then each item as createNewItem makes
        /// it. A project without that parameter, or with it empty, holds none, and open makes the
        /// default item.
        /// </summary>
        public override ResultStatus getParameters(RrxPersistencyContext context)
        {
            if (context == null || context.Element == null)
                return (ResultStatus.kInvalidInput);
            if (!isCreated())
                return (ResultStatus.kOk);

            using (RrxParameterBufferData buffer = new RrxParameterBufferData())
            {
                int nVersion = 0, nCount = 0;
                ResultStatus result = buffer.beginGetParameters(context.Element, mParameterDefinition, ref nVersion);
                if (result != ResultStatus.kOk || buffer.Length == 0)
                    return (ResultStatus.kOk);

                buffer.getParameter(ref nCount);
                context.BufferData = buffer;
                mDictionaryItems.deleteAll();
                for (int i = 0; i < nCount; i++)
                {
                    RrxDictionaryItemData dictionaryItemData = createNewItem();
                    if (dictionaryItemData == null)
                        return (ResultStatus.kFail);
                    result = dictionaryItemData.getParameters(context);
                    if (result != ResultStatus.kOk)
                        return (result);
                    mDictionaryItems.add(dictionaryItemData);
                }
                context.BufferData = null;
                return (buffer.endGetParameters());
            }
        } //getParameters()


        /// <summary>
        /// Writes the items to the dictionary's parameter of the project information (the
        /// context's element), as getParameters reads them.
        /// </summary>
        public override ResultStatus setParameters(RrxPersistencyContext context)
        {
            if (context == null || context.Element == null)
                return (ResultStatus.kInvalidInput);
            ResultStatus result = checkParameterDefinition(true);
            if (result != ResultStatus.kOk)
                return (result);

            using (RrxParameterBufferData buffer = new RrxParameterBufferData())
            {
                buffer.beginSetParameters(0);
                buffer.addParameter(mDictionaryItems.size());
                context.BufferData = buffer;
                for (int i = 0; i < mDictionaryItems.size(); i++)
                {
                    RrxDictionaryItemData dictionaryItemData = mDictionaryItems.getAt(i) as RrxDictionaryItemData;
                    result = dictionaryItemData == null ? ResultStatus.kFail : dictionaryItemData.setParameters(context);
                    if (result != ResultStatus.kOk)
                        return (result);
                }
                context.BufferData = null;
                return (buffer.endSetParameters(context.Element, mParameterDefinition));
            }
        } //setParameters()


        /// <summary>
        /// 
        /// This function will read dictionary item data
        /// items from an Extensible Storage object.
        /// 
        /// </summary>
        /// <returns>Returns the status of the operation. If not Succeeded,
        /// this indicates an error occurred during the operation.</returns>
        public override ResultStatus open()
		{		
			ResultStatus result;

			using (RrxPersistencyContext context = new RrxPersistencyContext(PersistencyType.kElementParameters))
			{
				// The dictionary is stored on the project information element, so there is one
				// such dictionary per document.
				context.Element = RrxContext.currentContext().document().ProjectInformation;

				result = getParameters(context);

				// On a read failure the method returns before mbOpened is set, leaving the
				// dictionary unopened.
				if (result != ResultStatus.kOk)
					return (result);

				// A default item is created only when the read returned nothing, so an opened
				// dictionary that needs a default always has at least one item.
				if (mbHasDefaultDictionaryItem == true && mDictionaryItems.size() == 0)
				{
					result = createDefaultItem();
				}

				mbOpened = true;
			}

			return (result);
		} //open()


        /// <summary>
        /// 
        /// This function will write or save current dictionary item data
        /// items to an Extensible Storage object.
        /// 
        /// </summary>
        /// <returns>Returns the status of the operation. If not Succeeded,
        /// this indicates an error occurred during the operation.</returns>
        public override ResultStatus save()
		{
			return (base.save());
		} //save()


        /// <summary>
        /// 
        /// This function duplicates the specified dictionary item by
        /// creating a copy of the dictionary item with a specified or
        /// given new name.
        /// 
        /// </summary>
        /// <param name="dictionaryItemName">The name of the dictionary
        /// item entry to be duplicated.</param>
        /// <param name="dictionaryItemNewName">The new name with which
        /// the dictionary item entry is to be duplicated.</param>
        /// <returns>Returns the status of the operation. If not Succeeded,
        /// this indicates an error occurred during the operation.</returns>
        public override ResultStatus duplicateItem(string dictionaryItemName,
			string dictionaryItemNewName)
		{
			if (dictionaryItemName == null)
				return (ResultStatus.kFail);

			if (dictionaryItemNewName == null)
				return (ResultStatus.kFail);

			RrxDictionaryItemData idata = mDictionaryItems.get(dictionaryItemName, -2) as RrxDictionaryItemData;

			if (idata == null)
				return (ResultStatus.kFail);

			// A name that is already in use is refused, so item names stay unique within the
			// dictionary.
			if (mDictionaryItems.get(dictionaryItemNewName, -2) is RrxDictionaryItemData)
				return (ResultStatus.kAlreadyInList);

			RrxDictionaryItemData duplicateItemData = this.createNewItem();

			if (duplicateItemData == null)
				return (ResultStatus.kFail);

			duplicateItemData.copyFrom(idata, -1);

			duplicateItemData.Name = dictionaryItemNewName;

			return (mDictionaryItems.add(duplicateItemData)); //set name to new name and add it to tree
		} //duplicateItem()


        /// <summary>
        /// 
        /// This function deletes the specified dictionary item from
        /// the tree data structure.
        /// 
        /// </summary>
        /// <param name="dictionaryItemName">The dictionary item name to
        /// be deleted.</param>
        /// <returns>Returns the status of the operation. If not Succeeded,
        /// this indicates an error occurred during the operation.</returns>
        public override ResultStatus deleteItem(string dictionaryItemName)
		{
			if (dictionaryItemName == null)
				return (ResultStatus.kFail);

			// When a default item is required, the last remaining item can never be deleted.
			if (mbHasDefaultDictionaryItem == true && mDictionaryItems.size() < 2)
				return (ResultStatus.kNotImplementable);

			RrxDictionaryItemData idata = mDictionaryItems.get(dictionaryItemName, -2) as RrxDictionaryItemData;

			if (idata == null)
				return (ResultStatus.kFail);

			return (mDictionaryItems.remove(idata));
		} //deleteItem()


        /// <summary>
        /// 
        /// This function rename the specified dictionary item from
        /// the tree data structure.
        /// 
        /// </summary>
        /// <param name="dictionaryItemName">The original dictionary
        /// item name.</param>
        /// <param name="dictionaryItemNewName">The new dictionary item
        /// name.</param>
        /// <returns>Returns the status of the operation. If not Succeeded,
        /// this indicates an error occurred during the operation.</returns>
        public override ResultStatus renameItem(string dictionaryItemName, string dictionaryItemNewName)
		{
			if (dictionaryItemName == null)
				return (ResultStatus.kFail);

			if (dictionaryItemNewName == null)
				return (ResultStatus.kFail);

			RrxDictionaryItemData idata = mDictionaryItems.get(dictionaryItemName, -2) as RrxDictionaryItemData;

			if (idata == null)
				return (ResultStatus.kFail);

			if (mDictionaryItems.get(dictionaryItemNewName, -2) is RrxDictionaryItemData)
				return (ResultStatus.kAlreadyInList);

			// The item is removed and then re-added under its new name so that lookup by name uses
			// the new key.
			mDictionaryItems.remove(idata);

			idata.Name = dictionaryItemNewName;

			mDictionaryItems.add(idata);

			return (ResultStatus.kOk);
		} //renameItem()


        /// <summary>
        /// 
        /// This function checks if the dictionary has been initialized.
        /// 
        /// </summary>
        /// <returns>Returns whether the dictionary has been created.</returns>
        public override bool isCreated()
		{
			// Looks up the definition without creating it, so this check never adds a parameter
			// definition.
			checkParameterDefinition(false);

			if (mParameterDefinition == null)
				return false;

			foreach (Parameter p in RrxContext.currentContext().document().ProjectInformation.Parameters)
			{
				if (p == null)
					continue;
				if (p.Definition == null)
					continue;

				// The dictionary counts as created only when the project information element
				// already carries a parameter whose name matches the definition.
				if (p.Definition.Name == mParameterDefinition.Name)
				{
					return (true);
				}
			}

			return (false);
		} //isCreated()


        /// <summary>
        /// 
        /// Reset dictionary data pointer in case the dictionary is
        /// deleted in the RRX_File -> Manage Title Block Defaults tool.
        /// If RRX Stamp happens after the defaults are deleted and 
        /// mDictionaryData has been already created before defaults were
        /// deleted then this function is needed to set updateOriginalFromCopy
        /// to false.
        /// 
        /// </summary>
        public override void reset()
		{
			base.reset();
			// Clearing the cached definition makes the next check look it up again, so a deleted
			// dictionary is not used through a stale definition.
			mParameterDefinition = null;
		} //reset()


		/// <summary>
		/// 
		/// Return the underlying RrxParameterDefinition object.
		/// 
		/// </summary>		
		public RrxParameterDefinitionExtended ParameterDefinition
		{
			get { return (mParameterDefinition); }
		} //ParameterDefinition


		/// <summary>
		/// 
		/// Check if the ParameterDefinition object exists, if not, make a new one.
		/// 
		/// </summary>
		protected ResultStatus checkParameterDefinition(bool bCreateIfNotExist)
		{
			ResultStatus result = ResultStatus.kOk;

			if (mParameterDefinition == null)
			{
				RrxParameterDefinition p = null;

				if (msDictionaryName == null)
					return (ResultStatus.kFail);

				RrxParameterDefinitionGroupArray pa = mParameterDefinitionGroupArray;
				if (pa == null)
					return ResultStatus.kFail;

				// The group is looked up by the dictionary name; the true argument is passed
				// through to getGroupByName as it stands.
				RrxParameterDefinitionGroup g = pa.getGroupByName(msDictionaryName, true);
				if (g == null)
					return ResultStatus.kFail;

				p = mParameterDefinitionGroupArray.ParameterDefinitionArray.getParameterDefinitionByName(msDictionaryName);

				// When no definition with this name exists, one is registered against the project
				// information category and then read back by id.
				if (p == null)
				{
					mParameterDefinitionGroupArray.ParameterDefinitionArray.addParameterDefinitionExtended(msDictionaryName, mParameterId,
						g, BuiltInCategory.OST_ProjectInformation);

					result = mParameterDefinitionGroupArray.getDefinition(mParameterId, ref p);
				}

				// A definition that is not RrxParameterDefinitionExtended becomes null here and
				// the method reports Failed.
				mParameterDefinition = p as RrxParameterDefinitionExtended;
			}

			if (mParameterDefinition == null)
				return (ResultStatus.kFail);

			return (result);
		} //checkParameterDefinition()


        /// <summary>
        /// 
        /// Function is called when Revit actually wants to remove the
        /// object from the Revit database.
        /// 
        /// </summary>
        /// <param name="Param1">If true, perform final cleanup; if false,
        /// return because this could be called from the garbage collector
        /// finalizer.</param>
        [HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool Param1)
		{
			base.Dispose(Param1);
		} //Dispose()


		protected RrxParameterDefinitionGroupArray mParameterDefinitionGroupArray;
		protected RrxParameterDefinitionExtended mParameterDefinition;
	} //RrxDictionaryData
}
