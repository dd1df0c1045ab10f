/*
 * Manages the room assignment dictionary, whose items wrap room categories and whose families come
 * from DrxRoomAssignmentTypeFamilyGroup. A default item is kept beside the stored items: open
 * creates it once, name lookups return it for its own name or any unknown one, and it is added to
 * lists not meant for editing. Those lookups dereference it, so open must run before them. The
 * previous-version methods migrate data: one collects a room category per legacy family type, the
 * other merges such a list into the active family dictionary and saves it.
 */
using System;

using Jalranix.DrxDataManagers;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;

using Autodesk.Revit.DB;

namespace Jalranix.DrxData
{
    public class DrxDictionaryRoomAssignmentTypeData : DrxDictionaryFamilyGroupData
    {
        /// <summary>
        /// Null until the first open; it is not kept in mDictionaryItems.
        /// </summary>
        private DrxRoomCategoryDictionaryItemData mDefaultAssignmentTypeData = null;
        /// <summary>
        /// Family read only by readDataFromPreviousVersion and disposed last in Dispose(true).
        /// </summary>
        private readonly DrxFamily mRoomAssignmentTypeACL = new DrxFamily();
        /// <summary>
        /// The room assignment dictionary, under the name its users look it up by, working on
        /// room categories, whose families are the room assignment type group.
        /// </summary>
        public DrxDictionaryRoomAssignmentTypeData()
        {
            msDictionaryName = "JALRANIX_DICTIONARY_ROOM_ASSIGNEMENT_STYLE";
            mWorkWithData = DrxRoomCategoryDictionaryItemData.mDefaultData;
            mRoomAssignmentTypeACL = new DrxFamily();
            mFamilyGroup = new DrxRoomAssignmentTypeFamilyGroup();
        }

        public DrxFamily RoomAssignmentTypeACL
        {
            get
            {
                return mRoomAssignmentTypeACL;
            }
        }
        public override DrxDictionaryItemData createNewItem()
        {
            DrxRoomCategoryDictionaryItemData loItemData = new DrxRoomCategoryDictionaryItemData();
            loItemData.getHandle().setNewId();
            return loItemData;
        }

        /// <summary>
        /// Does nothing, because the default item is the one open creates, not an entry made here.
        /// </summary>
        public override ResultStatus createDefaultItem()
        {
            return ResultStatus.kOk;
        }

        public override ResultStatus open()
        {
            // Created only once; later opens keep it, so its name is msDefaultItemName as it was
            // on the first open.
            if (mDefaultAssignmentTypeData == null)
            {
                mDefaultAssignmentTypeData = createNewItem() as DrxRoomCategoryDictionaryItemData;
                if (mDefaultAssignmentTypeData != null)
                {
                    mDefaultAssignmentTypeData.Name = msDefaultItemName;
                }
            }
            return base.open();
        }

        public override DrxDictionaryItemData getDictionaryItemByName(string name)
        {
            if (name == null)
                return null;
            if (mDefaultAssignmentTypeData.Name.CompareTo(name) == 0)
                return mDefaultAssignmentTypeData;
            DrxDictionaryItemData mgDataItem = base.getDictionaryItemByName(name);
            // A name that is not found yields the default item, so only a null name gives null.
            if (mgDataItem == null)
                return mDefaultAssignmentTypeData;
            return mgDataItem;
        }

        public override DrxArray getItemNames(bool bForEditing)
        {
            DrxArray itemNames = base.getItemNames(bForEditing);
            if (itemNames == null)
                return null;
            // The default name is offered for picking but left out of editing lists.
            if (!bForEditing)
                itemNames.add(mDefaultAssignmentTypeData.Name);
            return itemNames;
        }

        public override void reset()
        {
            base.reset();
            // Resetting the family group lets it choose its family file again from the current
            // standard.
            DrxFamilyGroup pkFamilyGroup = mFamilyGroup;
            if (pkFamilyGroup != null)
            {
                pkFamilyGroup.reset();
            }
        }

        /// <summary>
        /// Reads the room categories of the previous version: one a type of the legacy room
        /// assignment family, named as the type, when that family is loaded.
        /// </summary>
        public ResultStatus readDataFromPreviousVersion(DrxArray arr)
        {
            if (arr == null)
                return ResultStatus.kNotSet;
            // No loaded legacy family means nothing to migrate; that counts as success with arr
            // unchanged.
            if (mRoomAssignmentTypeACL == null || !mRoomAssignmentTypeACL.isFamilyLoaded())
                return ResultStatus.kOk;
            mRoomAssignmentTypeACL.getFamilyTypes();
            foreach (Element type in mRoomAssignmentTypeACL.Types)
            {
                DrxRoomCategoryData data = DrxRoomCategoryData.createInstance();
                if (type == null || data == null)
                    continue;
                data.Name = type.Name;
                arr.add(data);
            }
            return ResultStatus.kOk;
        }

        public ResultStatus setDataFromPreviousVersion(DrxArray arr)
        {
            using (ElementArray familyElements = new ElementArray())
            {
                if (arr == null)
                    return ResultStatus.kNotSet;
                int liSize = arr.size();
                // An empty list returns before open and save, so the dictionary is left untouched.
                if (liSize == 0)
                    return ResultStatus.kOk;
                if (mFamilyGroup == null)
                    return ResultStatus.kNotSet;
                open();
                DrxDictionaryBaseData dictionary = getActiveFamilyDictionary();
                if(dictionary == null)
                    return ResultStatus.kNotSet;

                liSize--;
                for (; liSize >= 0; liSize--)
                {
                    DrxRoomCategoryData loData = arr.getAt(liSize) as DrxRoomCategoryData;
                    if (loData == null)
                        continue;
                    DrxRoomCategoryDictionaryItemData loItem = mDictionaryItems.get(loData.Name) as DrxRoomCategoryDictionaryItemData;
                    if (loItem != null)
                    {
                        // An existing item keeps its own category object and copies the migrated
                        // values into it.
                        loItem.RoomCategoryData.copyFrom(loData, -1);
                    }
                    else
                    {
                        // A missing name is made by duplicating the default item in the active
                        // family dictionary; the migrated object itself, not a copy, then becomes
                        // the item's category.
                        dictionary.duplicateItem(msDefaultItemName, loData.Name);
                        loItem = dictionary.getDictionaryItems().get(loData.Name) as DrxRoomCategoryDictionaryItemData;
                        if (loItem != null)
                        {
                            loItem.RoomCategoryData = loData;
                        }
                    }
                }
                // Saved once, after every entry of arr is merged.
                dictionary.save();
            }
            return ResultStatus.kOk;
        }

        private void Dispose()
        {
        }
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
                return;
            }
            try
            {
                Dispose();
            }
            finally
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    mRoomAssignmentTypeACL.Dispose();
                }
            }
        }
    }
}
