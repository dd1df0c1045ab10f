/*
 * Keeps a named collection of dictionary items and the operations every dictionary shares: open,
 * save, add, duplicate, rename and delete. Every item this class creates comes from createNewItem,
 * which clones the work-with data item, gives the clone a fresh handle id and makes this
 * dictionary its owner. Items can only be created once mWorkWithData is set, through
 * setWorkWithData or a subclass. open and save run getParameters and setParameters against the
 * current document's project information; here those return kNotImplementedYet, so loading and
 * storing work only in subclasses that override them. Add, duplicate and rename look an item up by
 * name first, so names stay unique.
 */
using System;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData
{
    public class DrxDictionaryBaseData : DrxIPersistency, DrxIData, DrxIProjectResourceHandler, IDisposable
    {
        /// <summary>
        /// name of this dictionary
        /// </summary>
        protected string msDictionaryName;

        /// <summary>
        /// Exposed through ParameterId and copied by copyFrom; subclasses use it when they add a
        /// parameter definition.
        /// </summary>
        protected Parameters mParameterId;

        /// <summary>
        /// data item return when working in array context
        /// </summary>
        protected DrxDictionaryItemData mWorkWithData;

        /// <summary>
        /// all items for this dictionary
        /// </summary>
        readonly protected DrxArrayContext mDictionaryItems = new DrxArrayContext(true, -1, true, -2);

        /// <summary>
        /// When true, open creates an item named msDefaultItemName if nothing was loaded, and
        /// deleteItem refuses to remove the last item.
        /// </summary>
        protected bool mbHasDefaultDictionaryItem;

        /// <summary>
        /// Set by open only after getParameters succeeds; cleared by reset.
        /// </summary>
        protected bool mbOpened;

        protected string msDefaultItemName;

        protected string msActiveFamilyDictionary;

        /// <summary>
        /// The context is ignored, so ordering is by dictionary name alone in every context.
        /// </summary>
        public virtual int CompareTo(object obj, int context)
        {
            return CompareTo(obj);
        }

        /// <summary>
        /// A dictionary compares by name, and a plain string is compared with the name directly, so
        /// a dictionary can be matched by its name alone. Any other object, null included, gives
        /// -1. msDictionaryName must be set before comparing.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj is DrxDictionaryBaseData dictData)
            {
                return this.msDictionaryName.CompareTo(dictData.msDictionaryName);
            }
            if (obj is string name)
            {
                return this.msDictionaryName.CompareTo(name);
            }

            return -1;
        }

        /// <summary>
        /// The id is the dictionary name whatever the context.
        /// </summary>
        public virtual object getDataId(int context)
        {
            return this.msDictionaryName;
        }

        public virtual object createNew()
        {
            return null;
        }

        /// <summary>
        /// Only another DrxDictionaryBaseData is copied; other objects leave this one unchanged.
        /// mWorkWithData is a reference assignment, so both dictionaries then clone from the same
        /// template item, while the items go through the collection's own copyFrom with the given
        /// context.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {
            if (obj is DrxDictionaryBaseData dbd)
            {
                this.msDictionaryName = dbd.msDictionaryName;
                this.mWorkWithData = dbd.mWorkWithData;
                this.mDictionaryItems.copyFrom(dbd.mDictionaryItems, context);
                this.mbHasDefaultDictionaryItem = dbd.mbHasDefaultDictionaryItem;
                this.mbOpened = dbd.mbOpened;
                this.msDefaultItemName = dbd.msDefaultItemName;
                this.msActiveFamilyDictionary = dbd.msActiveFamilyDictionary;
                this.mParameterId = dbd.mParameterId;
            }
        }

        public virtual ResultStatus getParameters(DrxPersistencyContext context)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus setParameters(DrxPersistencyContext context)
        {
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Clear working resource contents.
        /// </summary>
        public virtual ResultStatus resetProjectResource()
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus purgeProjectResource()
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus setCultureToProjectResource(Culture culture)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual DrxDictionaryItemData createNewItem()
        {
            DrxDictionaryItemData workWithData;
            // With no template there is nothing to clone, so null.
            if ((workWithData = this.mWorkWithData) == null)
            {
                return null;
            }

            DrxDictionaryItemData drxDictionaryItemData = workWithData.createNew() as DrxDictionaryItemData;
            if (drxDictionaryItemData == null)
            {
                return null;
            }

            // The fresh id keeps the clone apart from its template and from every other item.
            drxDictionaryItemData.getHandle().setNewId();
            drxDictionaryItemData.OwnerDictionary = this;
            return drxDictionaryItemData;
        }

        public virtual ResultStatus createDefaultItem()
        {
            // Gives kFail without a template, just as it does when createNewItem returns null.
            if (this.mWorkWithData == null)
            {
                return ResultStatus.kFail;
            }

            DrxDictionaryItemData drxDictionaryItemData = createNewItem();
            if (drxDictionaryItemData == null)
            {
                return ResultStatus.kFail;
            }

            // The default item is added without the duplicate-name check that addItem makes.
            drxDictionaryItemData.Name = this.msDefaultItemName;
            this.mDictionaryItems.add(drxDictionaryItemData);
            return ResultStatus.kOk;
        }

        public virtual ResultStatus open()
        {
            // Parameters come from the active document's project information element; the using
            // block disposes the context on every return path.
            using (DrxPersistencyContext drxPersistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
            {
                drxPersistencyContext.Element = DrxUtils.DrxContext.currentContext().document().ProjectInformation;
                ResultStatus status = getParameters(drxPersistencyContext);
                // A failed read returns before mbOpened is set, so Opened stays false.
                if (status != ResultStatus.kOk)
                {
                    return status;
                }

                // Example: a dictionary with a default item that loads zero items gets one item
                // named DefaultItemName. If that fails, its status is returned, but the dictionary
                // still counts as opened.
                if (this.mbHasDefaultDictionaryItem && this.mDictionaryItems.size() == 0)
                {
                    status = this.createDefaultItem();
                }

                this.mbOpened = true;

                return status;
            }
        }

        public virtual ResultStatus save()
        {
            using (DrxPersistencyContext drxPersistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
            {
                drxPersistencyContext.Element = DrxUtils.DrxContext.currentContext().document().ProjectInformation;
                // Any status other than kOk from setParameters is passed back unchanged; otherwise
                // kOk.
                ResultStatus status = setParameters(drxPersistencyContext);
                if (status != ResultStatus.kOk)
                {
                    return status;
                }
            }

            return ResultStatus.kOk;
        }

        public virtual ResultStatus addItem(string dictionaryItemName, DrxDictionaryItemData dictionaryItemData)
        {
            // An existing item with this name gives kAlreadyInList, and nothing is created.
            if (this.mDictionaryItems.get(dictionaryItemName, -2) is DrxDictionaryItemData)
            {
                return ResultStatus.kAlreadyInList;
            }

            DrxDictionaryItemData drxDictionaryItemData = createNewItem();
            if (drxDictionaryItemData == null)
            {
                return ResultStatus.kFail;
            }

            // The stored item is a new clone holding the caller's data, not dictionaryItemData
            // itself. The name is set after copyFrom, so it wins over any name the copy brings.
            drxDictionaryItemData.copyFrom(dictionaryItemData, -1);
            drxDictionaryItemData.Name = dictionaryItemName;
            return this.mDictionaryItems.add(drxDictionaryItemData);
        }

        public virtual ResultStatus duplicateItem(string dictionaryItemName, string dictionaryItemNewName)
        {
            if (dictionaryItemName == null ||
                dictionaryItemNewName == null)
            {
                return ResultStatus.kFail;
            }

            DrxDictionaryItemData drxDictionaryItemData = this.mDictionaryItems.get(dictionaryItemName, -2) as DrxDictionaryItemData;
            if (drxDictionaryItemData == null)
            {
                return ResultStatus.kFail;
            }

            // The new name must be free; the source item is left untouched either way.
            if (this.mDictionaryItems.get(dictionaryItemNewName, -2) is DrxDictionaryItemData)
            {
                return ResultStatus.kAlreadyInList;
            }

            DrxDictionaryItemData newItem = this.createNewItem();
            if (newItem == null)
            {
                return ResultStatus.kFail;
            }

            // The duplicate takes the source's data under its own fresh handle id and the new
            // name.
            newItem.copyFrom(drxDictionaryItemData, -1);
            newItem.Name = dictionaryItemNewName;
            return this.mDictionaryItems.add(newItem);
        }

        public virtual ResultStatus deleteItem(string dictionaryItemName)
        {
            if (dictionaryItemName == null)
            {
                return ResultStatus.kFail;
            }

            // With a default item the dictionary must keep at least one item. With one item or
            // none, deletion is refused as kNotExecutable before the name is looked up.
            if (this.mbHasDefaultDictionaryItem && this.mDictionaryItems.size() < 2)
            {
                return ResultStatus.kNotExecutable;
            }

            DrxDictionaryItemData drxDictionaryItemData = this.mDictionaryItems.get(dictionaryItemName, -2) as DrxDictionaryItemData;
            if (drxDictionaryItemData == null)
            {
                return ResultStatus.kFail;
            }

            return this.mDictionaryItems.remove(drxDictionaryItemData);
        }

        /// <summary>
        /// The item is removed and added again, presumably because the collection is keyed by name.
        /// A new name that another item already has is refused before anything changes.
        /// </summary>
        public virtual ResultStatus renameItem(string dictionaryItemName, string dictionaryItemNewName)
        {
            if (dictionaryItemName == null ||
                dictionaryItemNewName == null)
            {
                return ResultStatus.kFail;
            }

            DrxDictionaryItemData drxDictionaryItemData = this.mDictionaryItems.get(dictionaryItemName, -2) as DrxDictionaryItemData;
            if (drxDictionaryItemData == null)
            {
                return ResultStatus.kFail;
            }

            if (this.mDictionaryItems.get(dictionaryItemNewName, -2) is DrxDictionaryItemData)
            {
                return ResultStatus.kAlreadyInList;
            }

            // The same object, with the same handle, is removed and added back, so references to
            // it stay valid.
            this.mDictionaryItems.remove(drxDictionaryItemData);
            drxDictionaryItemData.Name = dictionaryItemNewName;
            this.mDictionaryItems.add(drxDictionaryItemData);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Names come back in collection order; entries that are not DrxDictionaryItemData are
        /// skipped.
        /// </summary>
        public virtual DrxArray getItemNames(bool bForEditing)
        {
            DrxArray drxArray = new DrxArray();

            int count = this.mDictionaryItems.size();
            for (int num = 0; num < count; num++)
            {
                if (this.mDictionaryItems.getAt(num) is DrxDictionaryItemData drxDictionaryItemData)
                {
                    drxArray.add(drxDictionaryItemData.Name);
                }
            }

            return drxArray;
        }

        public virtual DrxArray getFamilyNames()
        {
            return null;
        }

        public virtual bool isCreated()
        {
            return false;
        }

        /// <summary>
        /// Empties the items and marks the dictionary closed, so a later open reloads and may
        /// create the default item again.
        /// </summary>
        public virtual void reset()
        {
            this.mDictionaryItems.deleteAll();
            this.mbOpened = false;
        }

        /// <summary>
        /// Each item appends its own text, followed by a newline. A null str is left null rather
        /// than started. The method is not virtual, so a subclass version hides it.
        /// </summary>
        public void toString(ref string str)
        {
            if (str != null)
            {
                int count = this.mDictionaryItems.size();
                for (int num = 0; num < count; num++)
                {
                    if (this.mDictionaryItems.getAt(num) is DrxDictionaryItemData drxDictionaryItemData)
                    {
                        drxDictionaryItemData.toString(ref str);
                        str += Environment.NewLine;
                    }
                }
            }
        }

        /// <summary>
        /// Family-dictionary support has only defaults here: false, an empty name or null, and
        /// kEmptyString from loadFamilyInFamilyGroup.
        /// </summary>
        public virtual bool changeActiveFamilyDictionary(string familyDictionaryName)
        {
            return false;
        }

        public virtual string getActiveFamilyDictionaryName()
        {
            return string.Empty;
        }

        public virtual DrxDictionaryBaseData getActiveFamilyDictionary()
        {
            return null;
        }

        public virtual DrxDictionaryItemData getDictionaryItemByName(string name)
        {
            return null;
        }

        public virtual bool isFamilyGroup()
        {
            return false;
        }

        public virtual ResultStatus loadFamilyInFamilyGroup(string familyPath)
        {
            return ResultStatus.kEmptyString;
        }

        /// <summary>
        /// Returns the live collection, not a copy, so changes made through it skip the name checks
        /// above.
        /// </summary>
        public virtual DrxArrayContext getDictionaryItems()
        {
            return this.mDictionaryItems;
        }

        /// <summary>
        /// A null argument is ignored, and the current template stays in place.
        /// </summary>
        public void setWorkWithData(DrxDictionaryItemData data)
        {
            if (data != null)
            {
                this.mWorkWithData = data;
            }
        }

        public bool Opened => mbOpened;

        public bool HasDefaultItem => mbHasDefaultDictionaryItem;

        public DrxDictionaryItemData WorkWithData => mWorkWithData;

        public string DictionaryName
        {
            get
            {
                return this.msDictionaryName;
            }
            set
            {
                this.msDictionaryName = value;
            }
        }

        public string DefaultItemName
        {
            get
            {
                return this.msDefaultItemName;
            }
            set
            {
                this.msDefaultItemName = value;
            }
        }

        public Parameters ParameterId
        {
            get
            {
                return this.mParameterId;
            }
            set
            {
                this.mParameterId = value;
            }
        }

        /// <summary>
        /// Only the item collection is released, and only on an explicit Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.mDictionaryItems.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization means a subclass finalizer does not run again after
            // Dispose.
            GC.SuppressFinalize(this);
        }
    }
}
