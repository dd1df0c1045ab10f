using System;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxParameters;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxData
{
	/// <summary>
	/// 
	/// Sample RrxDictionaryData using Family Object in a project file.
	/// 
	/// </summary>
	public class RrxDictionaryFamilyTypeData : RrxDictionaryBaseData
	{
		protected readonly RrxFamily mFamily = new RrxFamily();

		/// <summary>
		/// A dictionary of the types of one family.
		/// </summary>
		public RrxDictionaryFamilyTypeData(string dictionaryName, RrxDictionaryItemData workWithData, RrxFamily family)
			: base(dictionaryName, workWithData)
		{
			if (family != null)
				mFamily = family;
		}


        /// <summary>
        /// 
        /// This function will read dictionary item data
        /// items from an existing Revit element.
        /// 
        /// For each individual type of the family:
        ///
        ///     We ReadElements all of them. All of their
        ///     RrxDictionaryItemData are set correctly.
        /// 
        /// </summary>
        /// <returns>Returns the status of the operation. If not Succeeded,
        /// this indicates an error occurred during the operation.</returns>
        public override ResultStatus open()
		{
			int i, n;
			RrxElementSortedArray elementarr = new RrxElementSortedArray();
			RrxDictionaryItemData dictionaryItemData;
			Autodesk.Revit.DB.ElementType elementType = null;
			ResultStatus result = ResultStatus.kOk;

			using (RrxPersistencyContext context = new RrxPersistencyContext(PersistencyType.kElementParameters))
			{
				if (mWorkWithData == null)
					return (ResultStatus.kFail);

				// The family types are refreshed before being listed; the returned status is later
				// overwritten by the first item read that fails.
				result = mFamily.getFamilyTypes();

				mFamily.Types.convertToElementArray(elementarr);

				if (elementarr == null)
					return (ResultStatus.kFail);

				for (i = 0, n = elementarr.Size; i < n; i++)
				{
					// Each element type of the family becomes one dictionary item, read from that
					// type's own parameters.
					elementType = elementarr[i] as ElementType;

					if (elementType != null)
					{
						dictionaryItemData = createNewItem();
						if (dictionaryItemData != null)
						{
							context.Element = elementType;

							// A failed read on one type does not stop the loop; the item is still
							// added and the first failed status is returned.
							ResultStatus itemResult = dictionaryItemData.getParameters(context);
							if (result == ResultStatus.kOk)
								result = itemResult;

							mDictionaryItems.add(dictionaryItemData);
						}
					} //if
				} //for

				mbOpened = true;
			}

			return (result);
		} //open()


        /// <summary>
        /// 
        /// This function write current data items to an existing Revit element.
        /// 
        /// For each card in the Project Browser:
        /// 
        ///  1. Check out ALL the stamp card in the project file. That is, for
        ///     each individual type of the family member.
        ///      
        ///  2. Find all mDictionaryData items associated with this family type.
        ///     Assign dictionary item data to them. Assign the element to each of
        ///     them.
        ///  
        /// </summary>
        /// <returns>Returns the status of the operation. If not Succeeded,
        /// this indicates an error occurred during the operation.</returns>
        public override ResultStatus save()
		{
			RrxElementSortedArray elementarr = new RrxElementSortedArray();
			int i, n;
			ResultStatus result;
			RrxDictionaryItemData dictionaryItemData;

			using (RrxPersistencyContext context = new RrxPersistencyContext(PersistencyType.kElementParameters))
			{
				result = mFamily.Types.convertToElementArray(elementarr);

				if (elementarr == null)
					return (ResultStatus.kFail);

				// Each item is written to the element type it is bound to; elementarr is built but
				// not used in this loop.
				for (i = 0, n = mDictionaryItems.size(); i < n; i++)
				{
					dictionaryItemData = mDictionaryItems.getAt(i) as RrxDictionaryItemData;

					if (dictionaryItemData != null)
					{
						context.Element = dictionaryItemData.Element;

						result = dictionaryItemData.setParameters(context);
					}
				}

				// Only the status of the last item written is checked, so an earlier failure is
				// hidden when a later write succeeds.
				if (result != ResultStatus.kOk)
					return (result);
			}

			return (ResultStatus.kOk);
		} //save()


        /// <summary>
        /// 
        /// This function add a new dictionary item in the tree data structure.
        /// This function should be accessed from Dictionary Editor constructed
        /// in Dictionary UI level.
        /// 
        /// </summary>
        /// <param name="dictionaryItemName">The dictionary item name.</param>
        /// <param name="dictionaryItemData">The dictionary item data object with
        /// which new instance will be created.</param>
        /// <returns>Returns the status of the operation. If not Succeeded,
        /// this indicates an error occurred during the operation.</returns>
        public override ResultStatus addItem(string dictionaryItemName,
			RrxDictionaryItemData dictionaryItemData)
		{
			if (dictionaryItemName == null)
				return (ResultStatus.kFail);

			if (dictionaryItemData == null)
				return (ResultStatus.kFail);

			// New items are built by duplicating the element type of the first item, so the family
			// must already have at least one type.
			RrxDictionaryItemData template = mDictionaryItems.getAt(0) as RrxDictionaryItemData;
			if (template == null)
				return (ResultStatus.kFail);

			if (mDictionaryItems.get(dictionaryItemName, -2) is RrxDictionaryItemData)
				return (ResultStatus.kAlreadyInList);

            Autodesk.Revit.DB.ElementType newElementType;
			Autodesk.Revit.DB.ElementType templateelemtype = template.Element as Autodesk.Revit.DB.ElementType;
			if (templateelemtype == null)
				return (ResultStatus.kFail);

			// The model type is duplicated before the item is created; if a later step fails, the
			// new type stays in the model with no item for it.
			newElementType = templateelemtype.Duplicate(dictionaryItemName);

			if (newElementType == null)
				return (ResultStatus.kFail);

			RrxDictionaryItemData duplicateItemData;
			duplicateItemData = createNewItem();

			if (duplicateItemData == null)
				return (ResultStatus.kFail);

			// Settings come from the passed item while the element comes from the new type, so the
			// item and its type begin in step.
			duplicateItemData.copyFrom(dictionaryItemData, -1);
			duplicateItemData.Element = newElementType;

			duplicateItemData.Name = dictionaryItemName;
			mDictionaryItems.add(duplicateItemData);

			return (ResultStatus.kOk);
		} //addItem()


        /// <summary>
        /// 
        /// This function duplicates the specified dictionary item by
        /// creating a copy of the dictionary item with a specified or
        /// given new name. This function should be accessed from
        /// Dictionary Editor constructed in Dictionary UI level.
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

			if (mDictionaryItems.get(dictionaryItemNewName, -2) is RrxDictionaryItemData)
				return (ResultStatus.kAlreadyInList);

            Autodesk.Revit.DB.ElementType newElementType;
			Autodesk.Revit.DB.ElementType elemtype = idata.Element as Autodesk.Revit.DB.ElementType;
			if (elemtype == null)
				return (ResultStatus.kFail);

			// Duplicating the model type first gives the copy its own element to store settings
			// on; the name must be accepted by Revit as a new type name.
			newElementType = elemtype.Duplicate(dictionaryItemNewName);

			if (newElementType == null)
				return (ResultStatus.kFail);

			RrxDictionaryItemData duplicateItemData;
			duplicateItemData = createNewItem();

			if (duplicateItemData == null)
				return (ResultStatus.kFail);

			duplicateItemData.copyFrom(idata, -1);
			duplicateItemData.Element = newElementType;

			duplicateItemData.Name = dictionaryItemNewName;
			mDictionaryItems.add(duplicateItemData);

			return (ResultStatus.kOk);
		} //duplicateItem()


        /// <summary>
        /// 
        /// This function deletes the specified dictionary item from the
        /// tree data structure. This function should be accessed from
        /// Dictionary Editor constructed in Dictionary UI level.
        /// </summary>
        /// <param name="dictionaryItemName">The dictionary item name to
        /// be deleted.</param>
        /// <returns>Returns the status of the operation. If not Succeeded,
        /// this indicates an error occurred during the operation.</returns>
        public override ResultStatus deleteItem(string dictionaryItemName)
		{
			if (dictionaryItemName == null)
				return (ResultStatus.kFail);

			// When a default item is required, the last type cannot be deleted.
			if (mbHasDefaultDictionaryItem == true && mDictionaryItems.size() < 2)
				return (ResultStatus.kNotImplementable);

			RrxDictionaryItemData idata = mDictionaryItems.get(dictionaryItemName, -2) as RrxDictionaryItemData;

			if (idata == null)
				return (ResultStatus.kFail);

			// The family type is removed from the model together with the dictionary entry.
			RrxUtil.deleteElement(idata.Element, true);

			return (mDictionaryItems.remove(idata));
		} //deleteItem()


        /// <summary>
        /// 
        /// This function rename the specified dictionary item from the
        /// tree data structure. This function should be accessed from
        /// Dictionary Editor constructed in Dictionary UI level.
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

			if (idata.Element == null)
				return (ResultStatus.kFail);

			// The model type is renamed first, so a name Revit rejects throws before the item's
			// own name changes or the item leaves the list.
			idata.Element.Name = dictionaryItemNewName;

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
			// The dictionary exists exactly when its family is loaded in the document.
			return (mFamily.isFamilyLoaded());
		} //isCreated()


        /// <summary>
        /// 
        /// Reset dictionary data pointer in case the dictionary is
        /// deleted in the RRX_File -> Manage Title Block Defaults tool.
        /// 
        /// </summary>
        public override void reset()
		{
			base.reset();
			mFamily.reset();
		} //reset()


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
			if (Param1)
			{
				try
				{
					base.Dispose(true);
				}
				finally
				{
					// The family is disposed even when the base disposal throws.
					mFamily.Dispose();
				}
			}
			else
			{
				base.Dispose(false);
			}
		} //Dispose()
	} //RrxDictionaryFamilyTypeData
}
