using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using System.IO;
using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
    /// <summary>
    /// A dictionary class for a group of families
    /// </summary>
    public class BrxDictionaryFamilyGroupData : BrxDictionaryBaseData
    {
        /// <summary>
        /// One family-type dictionary per group member that opened with RsSuccess, rebuilt by
        /// refreshFamilyTypeDictionaries.
        /// </summary>
        protected readonly BrxArray mFamilyDictionaries = new BrxArray();
        protected BrxFamilyGroup mFamilyGroup;

        /// <summary>
        /// Reset project resource
        /// </summary>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public override ResultStatus resetProjectResource()
        {
            // Not supported at the group level, so the caller is told the action does not apply.
            return ResultStatus.kNotThatKindOfElement;
        }

        /// <summary>
        /// Purge project resource
        /// </summary>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public override ResultStatus purgeProjectResource()
        {
            return ResultStatus.kNotThatKindOfElement;
        }

        /// <summary>
        /// Sets culture from BrxCommon
        /// </summary>
        /// 
        /// <param name="culture">The current culture</param>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public override ResultStatus setCultureToProjectResource(Culture culture)
        {
            reset();
            mFamilyGroup.DefaultFamily.setCultureToProjectResource(culture);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Whether the project resource is created or not
        /// </summary>
        /// 
        /// <param name="bCheckForOneCulture">True will check the current culture only; false all culture</param>
        /// <param name="culture">Current culture to check for if bCheckForOneCulture is true or 
        /// [in/out] name of culture that has project resource created - value should be set to 
        /// RcNone before calling function</param>
        /// 
        /// <returns>True if the project resource is created; false otherwise</returns>
        public override bool isCreated(bool bCheckForOneCulture, ref Culture culture)
        {
            bool state = false;
            if (bCheckForOneCulture)
            {
                BrxFamilyGroup fGroup = mFamilyGroup;
                if (fGroup == null || fGroup.DefaultFamily == null)
                {
                    return false;
                }

                // Created means the group's default family is loaded; with bCheckForOneCulture
                // false this is always false.
                state = mFamilyGroup.DefaultFamily.isFamilyLoaded();
            }

            return state;
        }

        /// <summary>
        /// Opens the dictionary
        /// </summary>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public override ResultStatus open()
        {
            if (mWorkWithData == null)
            {
                return ResultStatus.kInvalidInput;
            }

            BrxFamilyGroup fGroup = mFamilyGroup;
            if (fGroup == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Member families are loaded first so the per-family dictionaries have types to read.
            ResultStatus status = fGroup.getFamilies();
            if (mFamilyGroup.DefaultFamily == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The default family becomes the active one, and its items are mirrored into this
            // dictionary.
            refreshFamilyTypeDictionaries();
            msActiveFamilyDictionary = mFamilyGroup.DefaultFamily.NameWithoutExtension;
            updateDictionaryItems();
            mbOpened = true;
            return status;
        }

        /// <summary>
        /// Saves the dictionary
        /// </summary>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public override ResultStatus save()
        {
            ResultStatus result = ResultStatus.kOk;
            int i;
            for (i = 0; i < mFamilyDictionaries.size(); i++)
            {
                if (mFamilyDictionaries.getAt(i) is BrxDictionaryFamilyTypeData dictFamily)
                {
                    // Every family is saved, and the first failure is returned.
                    ResultStatus familyResult = dictFamily.save();
                    if (result == ResultStatus.kOk)
                    {
                        result = familyResult;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Resets the dictionary
        /// </summary>
        public override void reset()
        {
            base.reset();
            mFamilyGroup?.reset();
            mFamilyDictionaries.removeAll();
        }

        /// <summary>
        /// Returns the family names associated to this dictionary
        /// </summary>
        /// 
        /// <returns>Array of string or null if fails</returns>
        public override BrxArray getFamilyNames()
        {
            BrxArray familyNames = new BrxArray();
            int i;
            for (i = 0; i < mFamilyDictionaries.size(); i++)
            {
                if (mFamilyDictionaries.getAt(i) is BrxDictionaryFamilyTypeData dictFamily)
                {
                    // Names are listed in member order, so the default family comes first.
                    familyNames.add(dictFamily.msDictionaryName);
                }
            }

            return familyNames;
        }

        /// <summary>
        /// Gets item names
        /// </summary>
        /// 
        /// <param name="bForEditing">True if the dialog is for editing</param>
        /// 
        /// <returns>String array of item names</returns>
        public override BrxArray getItemNames(bool bForEditing)
        {
            int i;
            BrxArray itemNames = new BrxArray();
            string familyName = null;
            for (int j = 0; j < mFamilyDictionaries.size(); j++)
            {
                if (!(mFamilyDictionaries.getAt(j) is BrxDictionaryFamilyTypeData dictFamily))
                {
                    continue;
                }

                familyName = dictFamily.msDictionaryName;
                BrxArray names = dictFamily.getItemNames(bForEditing);
                for (i = 0; i < names.size(); i++)
                {
                    if (names.getAt(i) is string name)
                    {
                        // Each name is prefixed with its family as "family : type", the form
                        // getDictionaryItemByName splits.
                        itemNames.add(familyName + " : " + name);
                    }
                }
            }

            return itemNames;
        }

        /// <summary>
        /// Changes the active family dictionary
        /// </summary>
        /// 
        /// <param name="familyDictionaryName">Name of the family dictionary</param>
        /// 
        /// <returns>True if passed; otherwise, false</returns>
        public override bool changeActiveFamilyDictionary(string familyDictionaryName)
        {
            // Refused until open has set an active family.
            if (msActiveFamilyDictionary == null)
            {
                return false;
            }

            int i;
            for (i = 0; i < mFamilyDictionaries.size(); i++)
            {
                if (mFamilyDictionaries.getAt(i) is BrxDictionaryFamilyTypeData dictFamily
                    && dictFamily.msDictionaryName.CompareTo(familyDictionaryName) == 0)
                {
                    break;
                }
            }

            // The loop reaching the end means no family has that name; the active family is then
            // left unchanged.
            if (i == mFamilyDictionaries.size())
            {
                return false;
            }

            msActiveFamilyDictionary = familyDictionaryName;
            // This dictionary's items are replaced by those of the new active family.
            updateDictionaryItems();
            return true;
        }

        /// <summary>
        /// Gets active family dictionary name
        /// </summary>
        /// 
        /// <returns>The active family dictionary name</returns>
        public override string getActiveFamilyDictionaryName()
        {
            return msActiveFamilyDictionary;
        }

        /// <summary>
        /// Gets active family dictionary
        /// </summary>
        /// 
        /// <returns>The active family dictionary</returns>
        public override BrxDictionaryBaseData getActiveFamilyDictionary()
        {
            int i;
            for (i = 0; i < mFamilyDictionaries.size(); i++)
            {
                if (mFamilyDictionaries.getAt(i) is BrxDictionaryBaseData dictFamily
                    && dictFamily.msDictionaryName.CompareTo(msActiveFamilyDictionary) == 0)
                {
                    return dictFamily;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets dictionary item by name
        /// </summary>
        /// 
        /// <param name="name">Name of the element</param>
        /// 
        /// <returns>The dictionary item data</returns>
        public override BrxDictionaryItemData getDictionaryItemByName(string name)
        {
            string typeName = string.Empty;
            string familyDictionaryName = string.Empty;
            // Saved so the active family is restored after the lookup below.
            string oldFamDict = msActiveFamilyDictionary;
            if (name == null)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(name))
            {
                // Text before the first " : " is the family; with no separator, or one at the very
                // start, the whole name is taken as the family and the type is empty.
                int colonIndex = name.IndexOf(" : ");
                if (colonIndex < 1)
                {
                    familyDictionaryName = name;
                    typeName = "";
                }
                else
                {
                    familyDictionaryName = name.Substring(0, colonIndex);
                    typeName = name.Substring(colonIndex);
                }

                // For example "Door : Single" gives family "Door" and, once the separator is
                // removed, type "Single".
                typeName = typeName.Replace(" : ", string.Empty);
                if (familyDictionaryName == null)
                {
                    return null;
                }

                if (typeName == null)
                {
                    return null;
                }
            }

            if (changeActiveFamilyDictionary(familyDictionaryName))
            {
                // A missing or unknown type falls back to the family's default item, then to the
                // first item.
                if (string.IsNullOrEmpty(typeName) || mDictionaryItems.get(typeName, -2) == null)
                {
                    typeName = getActiveFamilyDictionary().msDefaultItemName;
                    if (mDictionaryItems.get(typeName, -2) == null)
                    {
                        // This fallback also restores the previous active family.
                        BrxDictionaryItemData firstItem = mDictionaryItems.getAt(0) as BrxDictionaryItemData;
                        changeActiveFamilyDictionary(oldFamDict);
                        return firstItem;
                    }
                }

                BrxDictionaryItemData dictItem = mDictionaryItems.get(typeName, -2) as BrxDictionaryItemData;
                // Restores the active family the caller had before the lookup.
                changeActiveFamilyDictionary(oldFamDict);
                return dictItem;
            }

            return null;
        }

        /// <summary>
        /// Whether or not this dictionary deals with Family Groups
        /// </summary>
        /// 
        /// <returns>True if it is family group; otherwise, false</returns>
        public override bool isFamilyGroup()
        {
            return true;
        }

        /// <summary>
        /// Loads family in the family group
        /// </summary>
        /// 
        /// <param name="familyPath">Path of the family</param>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public override ResultStatus loadFamilyInFamilyGroup(string familyPath)
        {
            BrxFamilyGroup fGroup = mFamilyGroup;
            if (fGroup == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (fGroup.DefaultFamily == null)
            {
                return ResultStatus.kInvalidInput;
            }

            Autodesk.Revit.DB.Family loadedElement = null;
            ResultStatus status = mFamilyGroup.loadFamily(familyPath, ref loadedElement);
            if (status == ResultStatus.kOk)
            {
                // Pending edits are saved before the dictionaries are rebuilt and reopened, which
                // drops unsaved values.
                save();
                refreshFamilyTypeDictionaries();
                // Without a returned family element, the default family becomes active.
                string activeFamilyName = ((loadedElement == null) ? mFamilyGroup.DefaultFamily.NameWithoutExtension : loadedElement.Name);
                changeActiveFamilyDictionary(activeFamilyName);
            }

            return status;
        }

        /// <summary>
        /// Gets dictionary items
        /// </summary>
        /// 
        /// <returns>Array context of dictionary items</returns>
        public override BrxArrayContext getDictionaryItems()
        {
            if (!(getActiveFamilyDictionary() is BrxDictionaryBaseData activeFamDict))
            {
                return null;
            }

            return activeFamDict.getDictionaryItems();
        }

        /// <summary>
        /// Adds an item
        /// </summary>
        /// 
        /// <param name="dictionaryItemName">Name of the dictionary item</param>
        /// <param name="dictionaryItemData">Item data</param>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public override ResultStatus addItem(string dictionaryItemName, BrxDictionaryItemData dictionaryItemData)
        {
            if (!(getActiveFamilyDictionary() is BrxDictionaryBaseData activeFamDict))
            {
                return ResultStatus.kInvalidInput;
            }

            // Adds and deletes act only on the active family's dictionary.
            return activeFamDict.addItem(dictionaryItemName, dictionaryItemData);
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
            if (!(getActiveFamilyDictionary() is BrxDictionaryBaseData activeFamDict))
            {
                return ResultStatus.kInvalidInput;
            }

            return activeFamDict.deleteItem(dictionaryItemName);
        }

        /// <summary>
        /// Returns the family group instance
        /// </summary>
        public BrxFamilyGroup FamilyGroup => mFamilyGroup;

        /// <summary>
        /// Updates dictionary items based on the active family dictionary
        /// </summary>
        protected void updateDictionaryItems()
        {
            BrxDictionaryFamilyTypeData activeFamilyTypeDict = null;
            int i;
            for (i = 0; i < mFamilyDictionaries.size(); i++)
            {
                activeFamilyTypeDict = mFamilyDictionaries.getAt(i) as BrxDictionaryFamilyTypeData;
                // If no family matches, the variable keeps the last dictionary checked, so those
                // items are loaded instead.
                if (activeFamilyTypeDict != null
                    && activeFamilyTypeDict.msDictionaryName.CompareTo(msActiveFamilyDictionary) == 0)
                {
                    break;
                }
            }

            if (activeFamilyTypeDict != null)
            {
                BrxArrayContext arrayContext = activeFamilyTypeDict.getDictionaryItems();
                // Cleared only when some family dictionary exists; with none, the previous items
                // stay.
                mDictionaryItems.removeAll();
                if (arrayContext != null)
                {
                    for (i = 0; i < arrayContext.size(); i++)
                    {
                        mDictionaryItems.add(arrayContext.getAt(i));
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes family type dictionaries
        /// </summary>
        protected void refreshFamilyTypeDictionaries()
        {
            mFamilyDictionaries.removeAll();
            if (mFamilyGroup != null)
            {
                int i;
                for (i = 0; i < mFamilyGroup.size(); i++)
                {
                    BrxFamily family = mFamilyGroup.getAt(i) as BrxFamily;
                    // Each dictionary is named after its family without extension, the name used
                    // for switching the active family.
                    BrxDictionaryFamilyTypeData dictFamily = new BrxDictionaryFamilyTypeData(family.NameWithoutExtension, mWorkWithData, family);
                    // Families whose types fail to open are left out of the group's dictionaries.
                    if (dictFamily != null && dictFamily.open() == 0)
                    {
                        mFamilyDictionaries.add(dictFamily);
                    }
                }
            }
        }

        // Virtual dispose method.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(disposing: true);
                }
                finally
                {
                    // The family dictionaries are released even if base disposal throws.
                    mFamilyDictionaries.Dispose();
                }
            }
            else
            {
                base.Dispose(disposing: false);
            }
        }
    }
}
