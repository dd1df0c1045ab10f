using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
    /// <summary>
    ///描述:          DrxDictionaryFamilyGroupData
    ///               以 Family 接口为前的功能（非静态）词典数据提供的数据词典加载 标准和非标准 族。
    ///               它的类型符号的特征，也描述了加载该组和新的族的能力
    /// </summary>
    public class DrxDictionaryFamilyGroupData : DrxDictionaryBaseData
    {
        /// <summary>
        /// There is one family-type dictionary per group member, rebuilt by
        /// refreshFamilyTypeDictionaries and owned and disposed by this object.
        /// </summary>
        protected readonly DrxArray mFamilyDictionaries = new DrxArray();     
        protected DrxFamilyGroup    mFamilyGroup;           //族组

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Base class dispose
                    base.Dispose(disposing);
                }
                finally
                {
                    mFamilyDictionaries.Dispose();
                }
            }
            else
            {
                // Call the base destructor
                base.Dispose(disposing);
            }
        }

        //
        // Summary:
        //     Opens the dictionary group.
        //
        // Returns:
        //     ResultStatus.kOk in case of success, ResultStatus.kFail or one of the
        //     other failed ResultStatus enumeration value in case of an error
        public override ResultStatus open()
        {
            if (mWorkWithData == null)
                return DrxEnums.ResultStatus.kFail;

            DrxFamilyGroup group = mFamilyGroup;

            if (group == null)
                return DrxEnums.ResultStatus.kFail;

            ResultStatus status = group.getFamilies();
            // The default family must exist because its name becomes the initial active
            // dictionary.
            if (mFamilyGroup.DefaultFamily == null)
                return DrxEnums.ResultStatus.kFail;

            // The dictionaries are rebuilt before the active name is set, since
            // updateDictionaryItems looks that name up in them.
            refreshFamilyTypeDictionaries();
            msActiveFamilyDictionary = mFamilyGroup.DefaultFamily.NameWithoutExtension;
            updateDictionaryItems();
            mbOpened = true;
            return status;
        }

        //
        // Summary:
        //     Saves data to disk.
        //
        // Returns:
        //     ResultStatus.kOk in case of success, ResultStatus.kFail or one of the
        //     other failed ResultStatus enumeration value in case of an error

        //  save 会发现在这种情况下，如果检查任何家庭类型字典更改和字典系列为此他们相应的  
        //  “工作与”的数据
        public override ResultStatus save()
        {
            DrxEnums.ResultStatus status = DrxEnums.ResultStatus.kOk;
         
            for (int i = 0; i < mFamilyDictionaries.size(); i++)
            {
                DrxDictionaryFamilyTypeData familyTypeDict = mFamilyDictionaries.getAt(i) as DrxDictionaryFamilyTypeData;
                if (familyTypeDict != null)
                {
                    // Every dictionary is saved, and the first failed status is returned.
                    DrxEnums.ResultStatus dictStatus = familyTypeDict.save();
                    if (status == DrxEnums.ResultStatus.kOk)
                        status = dictStatus;
                }
            }
            return status;
        }

        //
        // Summary:
        //     Returns true, if the dictionary is created.
        //
        // Returns:
        //     true if created
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isCreated()
        {
            DrxFamilyGroup group = mFamilyGroup;
            if (group == null)
                return false;

            if (group.DefaultFamily == null)
                return false;

            // The group counts as created only when its default family is loaded in the project.
            return mFamilyGroup.DefaultFamily.isFamilyLoaded();
        }


		//
		// Summary:
		//     Resets the dictionary.
		public override void reset()
		{
			base.reset();
			DrxFamilyGroup group = mFamilyGroup;
			if (group != null)
				group.reset();

			mFamilyDictionaries.removeAll();
		}

		//
		// Summary:
		//     Gets the family dictionary names.
		//
		// Returns:
		//     The list of the contained dictionary names.
		public override DrxArray getFamilyNames()
		{
			DrxArray names = new DrxArray();

			for (int i = 0; i < mFamilyDictionaries.size(); i++)
			{
				DrxDictionaryFamilyTypeData familyTypeDict = mFamilyDictionaries.getAt(i) as DrxDictionaryFamilyTypeData;
				if (familyTypeDict != null)
				{
					// Names are listed in group order, which puts the default family first.
					names.add(familyTypeDict.DictionaryName);
				}
			}
			return names;
		}

		//
		// Summary:
		//     Returns the family dictionary item names.
		//
		// Parameters:
		//   bForEditing:
		//     if set to true it shows the dictionary item list for editing (with potential
		//     fixup family types appearing at the end of the list).
		// Returns:
		//     On success the list of the contained dictionary item names.   On failure empty
		//     list
		public override DrxArray getItemNames([MarshalAs(UnmanagedType.U1)] bool bForEditing)
		{
			DrxArray names = new DrxArray();
			string dictName = null;

			for (int i = 0; i < mFamilyDictionaries.size(); i++)
			{
				DrxDictionaryFamilyTypeData familyTypeDict = mFamilyDictionaries.getAt(i) as DrxDictionaryFamilyTypeData;
				if (familyTypeDict != null)
				{
					dictName = familyTypeDict.DictionaryName;
				}

				// Each item name is prefixed with its dictionary, for example "Elbow : 90deg",
				// which is the format that getDictionaryItemByName splits.
				DrxArray itemNames = familyTypeDict.getItemNames(bForEditing);
				for (int j = 0; j < itemNames.size(); j++)
				{
					String itemName = (itemNames.getAt(j) as String);
					if (itemName != null)
						names.add(dictName + " : " + itemName);
				}
			}
			return names;
		}

		//
		// Summary:
		//     Changes the active family dictionary.
		//
		// Parameters:
		//   familyDictionaryName:
		//     Family dictionary name as provided by the getFamilyDictionaryNames method.
		//
		// Returns:
		//     true if it succeeds, false if it fails.
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool changeActiveFamilyDictionary(String familyDictionaryName)
		{
			// No switch is possible until open has set an initial active name.
			if (msActiveFamilyDictionary == null)
				return false;

			for (int i = 0; i < mFamilyDictionaries.size(); i++)
			{
				DrxDictionaryFamilyTypeData familyTypeDict = mFamilyDictionaries.getAt(i) as DrxDictionaryFamilyTypeData;
				if (familyTypeDict != null && familyTypeDict.DictionaryName.CompareTo(familyDictionaryName) == 0)
				{
					msActiveFamilyDictionary = familyDictionaryName;
					updateDictionaryItems();
					return true;
				}
			}
			return false;
		}

		//
		// Summary:
		//     Gets the name of the active family dictionary.
		//
		// Returns:
		//     The name of the active family dictionary on success, empty string on failure
		public override string getActiveFamilyDictionaryName()
		{
			return msActiveFamilyDictionary;
		}

		//
		// Summary:
		//     Returns the active family dictionary.
		//
		// Returns:
		//     The active dictionary on success, 0 (null pointer) on failure
		public override DrxDictionaryBaseData getActiveFamilyDictionary()
		{
			for (int i = 0; i < mFamilyDictionaries.size(); i++)
			{
				DrxDictionaryBaseData familyDict = mFamilyDictionaries.getAt(i) as DrxDictionaryBaseData;
				if (familyDict != null && familyDict.DictionaryName.CompareTo(msActiveFamilyDictionary) == 0)
				{
					return familyDict;
				}
			}
			return null;
		}

		//
		// Summary:
		//     Gets a dictionary item data by name.
		//
		// Parameters:
		//   name:
		//     The name of the dictionary item. This name can be found in the list provided
		//     by a call to the method getDictionaryItemNames. In case it cannot be found it returns the specifc <dictionary name.default> item within the dictinoary (if exists)
        //    么包含的词典项目列表要求的方法 getDictionaryItemNames 在情况下，它无法找到它返回 <dictionary name.default> 项内 dictinoary （如果存在）
		//
		// Returns:
		//     The dictionary item on success, 0 (null pointer) on failure
		public override DrxDictionaryItemData getDictionaryItemByName(string name)
		{
			string familyDictionaryName = string.Empty;
			string typeName = string.Empty;
			string strCurrentFamilyDictName = msActiveFamilyDictionary;

			int shiftIndex = 0;
            if (name == null)
                return null;

			if (!string.IsNullOrEmpty(name))
			{
                shiftIndex = name.IndexOf(" : ");
                // A separator at index 0 or a missing separator means the whole string is treated
                // as the dictionary name with no type name.
                if (shiftIndex < 1)
                {
                    familyDictionaryName = name;
                    typeName = "";
                }
                else
                {
					familyDictionaryName = name.Substring(0, shiftIndex);
					typeName = name.Substring(shiftIndex);
                }

                typeName = typeName.Replace(" : ", string.Empty);

                if (familyDictionaryName == null)
                    return null;

                if (typeName == null)
                    return null;

			}

			// The lookup temporarily activates the requested dictionary, because mDictionaryItems
			// only mirrors the active one. Every successful path restores the previous active
			// dictionary before returning.
			if (changeActiveFamilyDictionary(familyDictionaryName))
			{
				if (String.IsNullOrEmpty(typeName) || mDictionaryItems.get(typeName, -2) == null)
				{
					// An empty or unknown type name falls back to the dictionary's default item,
					// and then to its first item.
					typeName = getActiveFamilyDictionary().DefaultItemName;

                    if (mDictionaryItems.get(typeName, -2) == null)
                    {
                        DrxDictionaryItemData item = mDictionaryItems.getAt(0) as DrxDictionaryItemData;
                        changeActiveFamilyDictionary(strCurrentFamilyDictName);
                        return item;
                    }
				}
				DrxDictionaryItemData itemData = mDictionaryItems.get(typeName, -2) as DrxDictionaryItemData; 
                changeActiveFamilyDictionary(strCurrentFamilyDictName);
				return itemData;        //退出设置当前族类型字典。
			}

			return null;
		}

        //
        // Summary:
        //     Identifies the dictionary as family group.
        //
        // Returns:
        //     true on family group; otherwise false
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isFamilyGroup()
        {
            return true;
        }

        //  ResultStatus loadFamilyInFamilyGroup(string familyPath);   将看到兼容族的组和   加载族添加到列表中 
        // (完成后， 如果该家庭已经不 内的项目中加载)
        //
        // Summary:
        //     Loads a family within a family group.
        //
        // Parameters:
        //   familyPath:
        //     The path of the family within the file system..
        //
        // Returns:
        //     ResultStatus.kOk in case of success, ResultStatus.kFail or one of the
        //     other failed ResultStatus enumeration value in case of an error
        public override ResultStatus loadFamilyInFamilyGroup(string familyPath)
        {
            string printDefName;
            Autodesk.Revit.DB.Family family = null;
            DrxFamilyGroup group = mFamilyGroup;

            if (group == null)
                return DrxEnums.ResultStatus.kFail;

            if (group.DefaultFamily == null)
                return DrxEnums.ResultStatus.kFail;

            // The dictionaries are only saved and refreshed after a Succeeded load. AlreadyExists
            // and the other statuses leave them untouched.
            ResultStatus status = mFamilyGroup.loadFamily(familyPath, ref family);
            if (status == ResultStatus.kOk)
            {
                // Pending edits are saved before the refresh, because
                // refreshFamilyTypeDictionaries discards and recreates all dictionary objects.
                save();
                refreshFamilyTypeDictionaries();
                if (family != null)
                    printDefName = family.Name;
                else
                    printDefName = mFamilyGroup.DefaultFamily.NameWithoutExtension;

                // The newly loaded family becomes the active dictionary, provided its name matches
                // a dictionary name.
                changeActiveFamilyDictionary(printDefName);
            }
            return status;

        }

        //
        // Summary:
        //     Gets the group.
        //
        // Returns:
        //     The group.
        public DrxFamilyGroup FamilyGroup { get { return mFamilyGroup; } }


        //
        // Summary:
        //     Refreshes the family type dictionaries.
        public void refreshFamilyTypeDictionaries()
        {
            mFamilyDictionaries.removeAll();
            DrxFamilyGroup group = mFamilyGroup;
            if (group != null)
            {
                for (int i = 0; i < group.size(); i++)
                {
                    DrxFamily fam = mFamilyGroup.getAt(i) as DrxFamily;
                    DrxDictionaryFamilyTypeData familyTypeDict = new DrxDictionaryFamilyTypeData(fam.NameWithoutExtension, mWorkWithData, fam);
                    // A dictionary whose open fails is dropped, so mFamilyDictionaries can be
                    // shorter than the group.
                    if (familyTypeDict != null && familyTypeDict.open() == ResultStatus.kOk)
                        mFamilyDictionaries.add(familyTypeDict);
                }
            }

        }

        protected void updateDictionaryItems()
        {
            DrxDictionaryFamilyTypeData familyTypeDict = null;

            for (int i = 0; i < mFamilyDictionaries.size(); i++)
            {
                familyTypeDict = mFamilyDictionaries.getAt(i) as DrxDictionaryFamilyTypeData;
                // If no name matches, the loop ends on the last dictionary, whose items are then
                // copied in.
                if (familyTypeDict != null && familyTypeDict.DictionaryName.CompareTo(msActiveFamilyDictionary) == 0)
                    break;
            }
            if (familyTypeDict != null)
            {
                mDictionaryItems.removeAll();
                for (int i = 0; i < familyTypeDict.getDictionaryItems().size(); i++)
                {
                    mDictionaryItems.add(familyTypeDict.getDictionaryItems().getAt(i));
                }
            }
        }



    }
}
