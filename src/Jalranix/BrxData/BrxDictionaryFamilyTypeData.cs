using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
    /// <summary>
    /// A dictionary class for family types
    /// </summary>
    public class BrxDictionaryFamilyTypeData : BrxDictionaryBaseData
    {
        /// <summary>
        /// Family whose types back this dictionary; disposed together with the dictionary in
        /// Dispose.
        /// </summary>
        protected readonly BrxFamily mFamily;

        /// <summary>The dictionary of the family's types, named dictionaryName.</summary>
        public BrxDictionaryFamilyTypeData(string dictionaryName, BrxDictionaryItemData workWithData, BrxFamily family)
        {
            msDictionaryName = dictionaryName;
            mWorkWithData = workWithData;
            if (family != null)
                mFamily = family;
        }


        /// <summary>
        /// Opens the dictionary
        /// </summary>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public override ResultStatus open()
        {
            // One Undo-type persistency context is shared by every item; only its Element is
            // swapped before each read.
            using (BrxPersistencyContext ctx = new BrxPersistencyContext(PersistencyType.kElementParameters))
            {
                // Checked inside the using block so the context is still disposed on the early
                // return.
                if (mWorkWithData == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                // Refreshes the family's type list before reading it; this status is overwritten
                // by the first item read below that fails.
                ResultStatus status = mFamily.getFamilyTypes();
                BrxElementSortedArray types = mFamily.Types;
                if (types == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                int i;
                // Only ElementType entries become items; other entries in the sorted array are
                // skipped.
                for (i = 0; i < types.Size; i++)
                {
                    if (types[i] is ElementType elementType)
                    {
                        BrxDictionaryItemData dictData = createNewItem();
                        if (dictData != null)
                        {
                            ctx.Element = elementType;
                            // Loads the item's values from the element now assigned to the shared
                            // context; the first read that fails stays the status.
                            ResultStatus itemStatus = dictData.getParameters(ctx);
                            if (status == ResultStatus.kOk)
                                status = itemStatus;
                            mDictionaryItems.add(dictData);
                        }
                    }
                }

                // Marked opened even when an item read failed; the caller sees the status of the
                // first item read that failed.
                mbOpened = true;
                // With no types at all, this is the status from getFamilyTypes.
                return status;
            }
        }

        /// <summary>
        /// Saves the dictionary
        /// </summary>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public override ResultStatus save()
        {
            using (BrxPersistencyContext ctx = new BrxPersistencyContext(PersistencyType.kElementParameters))
            {
                // Refuses to save when the family has no type list, even if items are already
                // held.
                if (mFamily.Types == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                ResultStatus result = ResultStatus.kOk;
                int i;
                // Every item is written, but each result overwrites the previous one, so only the
                // last item's failure is reported.
                for (i = 0; i < mDictionaryItems.size(); i++)
                {
                    if (mDictionaryItems.getAt(i) is BrxDictionaryItemData dictData)
                    {
                        ctx.Element = dictData.Element;
                        result = dictData.setParameters(ctx);
                    }
                }

                // Compared with zero, so RsSuccess is taken to be the zero value of ResultStatus.
                if (result != 0)
                {
                    return result;
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds an item to the dictionary
        /// </summary>
        /// 
        /// <param name="dictionaryItemName">Name of the dictionary item</param>
        /// <param name="dictionaryItemData">Item data</param>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public override ResultStatus addItem(string dictionaryItemName, BrxDictionaryItemData dictionaryItemData)
        {
            if (dictionaryItemName == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (dictionaryItemData == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The first item is the template that is duplicated; an empty dictionary cannot take a
            // new item.
            BrxDictionaryItemData item = mDictionaryItems.getAt(0) as BrxDictionaryItemData;
            if (item == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Name lookup with -2 is used the same way in every method here; a hit means the name
            // is already taken.
            if (mDictionaryItems.get(dictionaryItemName, -2) is BrxDictionaryItemData)
            {
                return ResultStatus.kAlreadyInList;
            }

            ElementType et = item.Element as ElementType;
            if (et == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Creates the new element type in the model by duplicating the template type under the
            // new name.
            ElementType newEt = et.Duplicate(dictionaryItemName);
            if (newEt == null)
            {
                return ResultStatus.kInvalidInput;
            }

            BrxDictionaryItemData newDictItem = createNewItem();
            if (newDictItem == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Values come from the passed data, while the element and name are set afterwards so
            // the copy cannot overwrite them.
            newDictItem.copyFrom(dictionaryItemData, -1);
            newDictItem.Element = newEt;
            newDictItem.Name = dictionaryItemName;
            mDictionaryItems.add(newDictItem);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Duplicates item
        /// </summary>
        /// 
        /// <param name="dictionaryItemName">Name of the dictionary item</param>
        /// <param name="dictionaryItemNewName">New name of the dictionary item</param>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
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

            BrxDictionaryItemData dictionaryItem = mDictionaryItems.get(dictionaryItemName, -2) as BrxDictionaryItemData;
            if (dictionaryItem == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (mDictionaryItems.get(dictionaryItemNewName, -2) is BrxDictionaryItemData)
            {
                return ResultStatus.kAlreadyInList;
            }

            ElementType fromType = dictionaryItem.Element as ElementType;
            if (fromType == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The model element is duplicated before the item is built, so a failure from here on
            // leaves the new type in the model with no item.
            ElementType toType = fromType.Duplicate(dictionaryItemNewName);
            if (toType == null)
            {
                return ResultStatus.kInvalidInput;
            }

            BrxDictionaryItemData newDictItem = createNewItem();
            if (newDictItem == null)
            {
                return ResultStatus.kInvalidInput;
            }

            newDictItem.copyFrom(dictionaryItem, -1);
            newDictItem.Element = toType;
            newDictItem.Name = dictionaryItemNewName;
            // Unlike addItem, the copied data is also renamed because it came from an item with
            // the old name.
            newDictItem.renameDictData(dictionaryItemNewName);
            mDictionaryItems.add(newDictItem);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Deletes item
        /// </summary>
        /// 
        /// <param name="dictionaryItemName">Name of the dictionary item</param>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public override ResultStatus deleteItem(string dictionaryItemName)
        {
            if (dictionaryItemName == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // When a default item is required, at least one item must remain, so a dictionary
            // holding one item refuses deletion.
            if (mbHasDefaultDictionaryItem && mDictionaryItems.size() < 2)
            {
                return ResultStatus.kFail;
            }

            if (!(mDictionaryItems.get(dictionaryItemName, -2) is BrxDictionaryItemData dictionaryItem))
            {
                return ResultStatus.kInvalidInput;
            }

            // The model element is deleted first; the method's result is only that of removing the
            // item from the list.
            BrxUtil.deleteElement(dictionaryItem.Element);
            return mDictionaryItems.remove(dictionaryItem);
        }

        /// <summary>
        /// Renames item
        /// </summary>
        /// 
        /// <param name="dictionaryItemName">Name of the dictionary item</param>
        /// <param name="dictionaryItemNewName">New name of the dictionary item</param>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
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

            if (!(mDictionaryItems.get(dictionaryItemName, -2) is BrxDictionaryItemData dictionaryItem))
            {
                return ResultStatus.kInvalidInput;
            }

            if (dictionaryItem.Element == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Renames the model element first, then the item and its data, keeping all three names
            // equal. A name the model rejects throws before the item leaves the list.
            dictionaryItem.Element.Name = dictionaryItemNewName;
            // Removed and re-added around the rename, presumably so a name-keyed list files it
            // under the new name.
            mDictionaryItems.remove(dictionaryItem);
            dictionaryItem.Name = dictionaryItemNewName;
            dictionaryItem.renameDictData(dictionaryItemNewName);
            mDictionaryItems.add(dictionaryItem);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Whether the project resource is created or not
        /// </summary>
        /// 
        /// <param name="bCheckForOneCulture">True will check the current culture only; false all culture</param>
        /// <param name="culture">Current culture to check for if bCheckForOneCulture is true or 
        /// [in/out] name of culture that has project resource created - value should be set to 
        /// RcNone before calling the function</param>
        /// 
        /// <returns>True the project resource is created; false otherwise</returns>
        public override bool isCreated(bool bCheckForOneCulture, ref Culture culture)
        {
            bool state = false;
            if (bCheckForOneCulture)
            {
                // Only the single-culture check is answered; with false the result is always false
                // and culture is left unchanged.
                state = mFamily.isFamilyLoaded();
            }

            return state;
        }

        /// <summary>
        /// Resets the dictionary
        /// </summary>
        public override void reset()
        {
            base.reset();
            // Base state is cleared before the family's cached types.
            mFamily.reset();
        }

        // Virtual dispose method.
        protected override void Dispose(bool disposing)
        {
            // Managed disposal releases the family even when base disposal throws.
            if (disposing)
            {
                try
                {
                    base.Dispose(disposing: true);
                }
                finally
                {
                    mFamily.Dispose();
                }
            }
            else
            {
                base.Dispose(disposing: false);
            }
        }
    }
}
