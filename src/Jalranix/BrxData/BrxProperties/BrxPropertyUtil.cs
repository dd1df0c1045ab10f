using System;
using System.Runtime.InteropServices;

using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;

namespace Jalranix.BrxData.BrxProperties
{
    /// <summary>
    /// Utility class to handle create property.
    /// </summary>
    public class BrxPropertyUtil : IDisposable
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public BrxPropertyUtil()
        {

        }

        /// <summary>
        /// Overridable dispose hook; the argument is true only when called through the public
        /// Dispose. This class holds nothing of its own to release.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        /// <summary>
        /// Runs the dispose hook with true, then suppresses finalization so no finalizer pass
        /// follows.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A static function for creating BrxPropertyStringList with list of "Yes" and "No".
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <param name="properties">The property array,this parameter sometimes is null.</param>
        /// <param name="index">The index.</param>
        /// <param name="multiEdit">A boolean to indicates whether this property supports editing multiple values at the same time.</param>
        /// <returns>A BrxPropertyStringList created after successful calling of this function,otherwise it returns null.</returns>
        public static BrxPropertyStringList createPropertyStringListYesNo(string name, BrxPropertyArray properties,
            Int32 index, [MarshalAs(UnmanagedType.U1)] Boolean multiEdit)
        {
            // Builds the two-entry choice list handed to createProperty; the list holds only the
            // two converted strings.
            BrxArray brxArray = new BrxArray(false, true, -1);
            bool completed = false;
            BrxPropertyStringList result;
            try
            {
                // Order matters: entry 0 is the text for true and entry 1 the text for false, so
                // the grid always lists the true choice first.
                brxArray.add(BrxUiConvert.boolToYesNo(true));
                brxArray.add(BrxUiConvert.boolToYesNo(false));
                // A null from createProperty is passed straight back to the caller as the result.
                BrxPropertyStringList brxPropertyStringList = BrxPropertyStringList.createProperty(name, properties, index, brxArray, multiEdit);
                if (brxPropertyStringList != null)
                {
                    completed = true;
                    result = brxPropertyStringList;
                }
                else
                {
                    completed = true;
                    result = null;
                }
            }
            finally
            {
                if (!completed)
                {
                    ((IDisposable)brxArray).Dispose();
                }
            }
            ((IDisposable)brxArray).Dispose();
            return result;
        }

        /// <summary>
        /// A static function for getting property value of BrxPropertyStringList with list of "Yes" and "No".
        /// </summary>
        /// <param name="value">The property value of the property to be get.By reference, [out] parameter.</param>
        /// <param name="name">The name of the property to be get.</param>
        /// <param name="properties">The property array,this parameter cannot be null,otherwise it returns BrxEnums.ResultStatus.kNotFound.</param>
        /// <returns>A BrxEnums.ResultStatus enum.If the property col_value type is not BrxPropertyParameters,then returns BrxEnums.ResultStatus.kNotFound.
        /// If it's successful,then returns BrxEnums.ResultStatus.kOk.</returns>
        public static ResultStatus getPropertyValueStringListYesNo(ref Boolean value, string name, BrxPropertyArray properties)
        {
            string str = null;
            // On any status other than Ok, the ref value is left exactly as the caller passed it
            // in.
            ResultStatus propertyValue = BrxPropertyStringList.getPropertyValue(ref str, name, properties);
            ResultStatus result;
            if (propertyValue != ResultStatus.kOk)
            {
                result = propertyValue;
            }
            else
            {
                // The stored text is mapped back through yesNoToBool, so it must be a string
                // produced by boolToYesNo when the list was built.
                value = BrxUiConvert.yesNoToBool(str);
                result = ResultStatus.kOk;
            }
            return result;
        }

        /// <summary>
        /// A static function for setting property value of BrxPropertyStringList with list of "Yes" and "No".
        /// </summary>
        /// <param name="value">The property value to be set.</param>
        /// <param name="name">The name of the property to be set.</param>
        /// <param name="properties">The property array,this parameter cannot be null,otherwise it returns BrxEnums.ResultStatus.kNotFound.</param>
        /// <param name="bAdd">A boolean member,to determine whether it's an internal setting or external setting.
        /// Set adding to the persistent value list if true,it means this function is a user operation,
        /// if false,it means this is an internal value.</param>
        /// <param name="bReadOnly">A boolean member indicates whether the property is readonly or not.</param>
        /// <param name="bNotAvailable">A boolean member indicates whether the property is available or not.</param>
        /// <returns>A BrxEnums.ResultStatus enum.If the property col_value type is not BrxPropertyParameters,then returns BrxEnums.ResultStatus.kNotFound.
        /// If it's successful,then returns BrxEnums.ResultStatus.kOk.</returns>
        public static ResultStatus setPropertyValueStringListYesNo([MarshalAs(UnmanagedType.U1)] Boolean value,
            string name, BrxPropertyArray properties, [MarshalAs(UnmanagedType.U1)] Boolean bAdd,
            [MarshalAs(UnmanagedType.U1)] Boolean bReadOnly, [MarshalAs(UnmanagedType.U1)] Boolean bNotAvailable)
        {
            // The boolean is stored as its display string, so the stored value matches one of the
            // list entries built by createPropertyStringListYesNo.
            BrxPropertyParameters brxPropertyParameters = new BrxPropertyParameters();
            brxPropertyParameters.setStringValue(BrxUiConvert.boolToYesNo(value), bAdd,
                bReadOnly, bNotAvailable);
            return BrxPropertyBase.setPropertyValue(name, properties, brxPropertyParameters);
        }

        /// <summary>
        /// A static function for creating BrxPropertyStringList with list of "+" and "-".
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <param name="properties">The property array,this parameter sometimes is null.</param>
        /// <param name="index">The index.</param>
        /// <param name="multiEdit">A boolean to indicates whether this property supports editing multiple values at the same time.</param>
        /// <returns>A BrxPropertyStringList created after successful calling of this function,otherwise it returns null.</returns>
        public static BrxPropertyStringList createPropertyStringListSign(string name, BrxPropertyArray properties,
            Int32 index, [MarshalAs(UnmanagedType.U1)] Boolean multiEdit)
        {
            // Same shape as the yes/no list: two entries built from signToString, true first and
            // false second.
            BrxArray brxArray = new BrxArray(false, true, -1);
            bool completed = false;
            BrxPropertyStringList result;
            try
            {
                brxArray.add(BrxUiConvert.signToString(true));
                brxArray.add(BrxUiConvert.signToString(false));
                BrxPropertyStringList brxPropertyStringList = BrxPropertyStringList.createProperty(name, properties, index, brxArray, multiEdit);
                if (brxPropertyStringList != null)
                {
                    completed = true;
                    result = brxPropertyStringList;
                }
                else
                {
                    completed = true;
                    result = null;
                }
            }
            finally
            {
                if (!completed)
                {
                    ((IDisposable)brxArray).Dispose();
                }
            }
            ((IDisposable)brxArray).Dispose();
            return result;
        }

        /// <summary>
        /// A static function for getting property value of BrxPropertyStringList with list of "+" and "-".
        /// </summary>
        /// <param name="value">The property value of the property to be get.By reference, [out] parameter.</param>
        /// <param name="name">The name of the property to be get.</param>
        /// <param name="properties">The property array,this parameter cannot be null,otherwise it returns BrxEnums.ResultStatus.kNotFound.</param>
        /// <returns>A BrxEnums.ResultStatus enum.If the property col_value type is not BrxPropertyParameters,then returns BrxEnums.ResultStatus.kNotFound.
        /// If it's successful,then returns BrxEnums.ResultStatus.kOk.</returns>
        public static ResultStatus getPropertyValueStringListSign(ref Boolean value, string name, BrxPropertyArray properties)
        {
            string str = null;
            // On any status other than Ok, the ref value is left untouched.
            ResultStatus propertyValue = BrxPropertyStringList.getPropertyValue(ref str, name, properties);
            ResultStatus result;
            if (propertyValue != ResultStatus.kOk)
            {
                result = propertyValue;
            }
            else
            {
                // The text is converted with stringToSign, the inverse of the signToString used to
                // build the list entries.
                value = BrxUiConvert.stringToSign(str);
                result = ResultStatus.kOk;
            }
            return result;
        }

        /// <summary>
        /// A static function for setting property value of BrxPropertyStringList with list of "+" and "-".
        /// </summary>
        /// <param name="value">The property value to be set.</param>
        /// <param name="name">The name of the property to be set.</param>
        /// <param name="properties">The property array,this parameter cannot be null,otherwise it returns BrxEnums.ResultStatus.kNotFound.</param>
        /// <param name="bAdd">A boolean member,to determine whether it's an internal setting or external setting.
        /// Set adding to the persistent value list if true,it means this function is a user operation,
        /// if false,it means this is an internal value.</param>
        /// <param name="bReadOnly">A boolean member indicates whether the property is readonly or not.</param>
        /// <param name="bNotAvailable">A boolean member indicates whether the property is available or not.</param>
        /// <returns>A BrxEnums.ResultStatus enum.If the property col_value type is not BrxPropertyParameters,then returns BrxEnums.ResultStatus.kNotFound.
        /// If it's successful,then returns BrxEnums.ResultStatus.kOk.</returns>
        public static ResultStatus setPropertyValueStringListSign([MarshalAs(UnmanagedType.U1)] Boolean value,
            string name, BrxPropertyArray properties, [MarshalAs(UnmanagedType.U1)] Boolean bAdd,
            [MarshalAs(UnmanagedType.U1)] Boolean bReadOnly, [MarshalAs(UnmanagedType.U1)] Boolean bNotAvailable)
        {
            // The sign is stored as its display string, so it matches one of the two list entries.
            BrxPropertyParameters brxPropertyParameters = new BrxPropertyParameters();
            brxPropertyParameters.setStringValue(BrxUiConvert.signToString(value), bAdd,
                bReadOnly, bNotAvailable);
            return BrxPropertyBase.setPropertyValue(name, properties, brxPropertyParameters);
        }

        /// <summary>
        /// Returns the string list stored under name, building it from the dictionary of the
        /// handle's item only when none exists yet. A null name, array, handle or non-dictionary
        /// item, or a missing dictionary or name list, gives null.
        /// </summary>
        public static BrxPropertyStringList createPropertyStringListDictionaryItems(string name, BrxPropertyArray properties,
            Int32 index, BrxHandle value, [MarshalAs(UnmanagedType.U1)] Boolean multiEdit)
        {
            if (name == null)
            {
                return null;
            }
            if (properties == null)
            {
                return null;
            }
            // An existing list is returned as is, before the handle is looked at, so its entries
            // are never rebuilt from the dictionary on later calls.
            BrxPropertyStringList brxPropertyStringList = properties.get(name) as BrxPropertyStringList;
            if (brxPropertyStringList == null)
            {
                if (value == null)
                {
                    return null;
                }
                BrxDictionaryItemData brxDictionaryItemData = value.ObjectData as BrxDictionaryItemData;
                if (brxDictionaryItemData == null)
                {
                    return null;
                }
                BrxDictionaryBaseData dictionary = BrxDictionaryManager.instance().getDictionary(brxDictionaryItemData.dictionaryName());
                if (dictionary == null)
                {
                    return null;
                }
                // Entries come from getItemNames(false) in the order it returns them.
                BrxArray itemNames = dictionary.getItemNames(false);
                if (itemNames == null)
                {
                    return null;
                }
                brxPropertyStringList = new BrxPropertyStringList();
                if (brxPropertyStringList == null)
                {
                    return null;
                }
                brxPropertyStringList.Name = name;
                brxPropertyStringList.Index = index;
                // The control is keyed by the same string as the property name.
                brxPropertyStringList.ControlName = name;
                brxPropertyStringList.MultiEdit = multiEdit;
                Int32 i = 0;
                Int32 size = itemNames.size();
                // An empty dictionary still yields a property, with no entries, and that property
                // is added to the array.
                if (0 < size)
                {
                    do
                    {
                        // Entries that are not strings are skipped, so the list can be shorter
                        // than the dictionary.
                        string text = itemNames.getAt(i) as string;
                        if (text != null)
                        {
                            brxPropertyStringList.StringEntries.Add(text);
                        }
                        i++;
                    }
                    while (i < size);
                }
                // Adding the new list to the array means the next call with this name finds it and
                // returns early.
                properties.add(brxPropertyStringList);
            }
            return brxPropertyStringList;
        }

        /// <summary>
        /// The handle is both input and output. It selects the dictionary, and on Ok it is
        /// repointed to the item named by the current property text. Any other result leaves it
        /// unchanged.
        /// </summary>
        public static ResultStatus getPropertyValueStringListDictionaryItems(BrxHandle value, string name, BrxPropertyArray properties)
        {
            if (name == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            if (properties == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            BrxPropertyStringList brxPropertyStringList = properties.get(name) as BrxPropertyStringList;
            if (brxPropertyStringList == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            // An invalid current value reports InvalidValue. Every other failure here reports
            // NotApplicable.
            if (brxPropertyStringList.Value[PropertyStatus.kNotAvailable])
            {
                return ResultStatus.kInvalidInput;
            }
            string text = brxPropertyStringList.Value.ValueCurrent as string;
            if (text == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            if (value == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            BrxDictionaryItemData brxDictionaryItemData = value.ObjectData as BrxDictionaryItemData;
            if (brxDictionaryItemData == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            BrxDictionaryBaseData dictionary = BrxDictionaryManager.instance().getDictionary(brxDictionaryItemData.dictionaryName());
            if (dictionary == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            // For family groups the setter writes the text as "Owner : Name", and the item is
            // found through getDictionaryItemByName. For other dictionaries the bare name is
            // looked up in the item collection.
            if (dictionary.isFamilyGroup())
            {
                brxDictionaryItemData = dictionary.getDictionaryItemByName(text);
            }
            else
            {
                brxDictionaryItemData = (dictionary.getDictionaryItems().get(text, -2) as BrxDictionaryItemData);
            }
            if (brxDictionaryItemData == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            // Only the handle is copied into the caller's object. The item data itself is not
            // shared.
            value.setHandle(brxDictionaryItemData.getHandle());
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes the handle's item name into an existing string list. Read-only and not-available
        /// are always written as false, and only bAdd comes from the caller.
        /// </summary>
        public static ResultStatus setPropertyValueStringListDictionaryItems(BrxHandle value, string name, BrxPropertyArray properties, [MarshalAs(UnmanagedType.U1)] Boolean bAdd)
        {
            BrxPropertyParameters brxPropertyParameters = null;
            if (name == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            if (properties == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            if (value == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            BrxDictionaryItemData brxDictionaryItemData = value.ObjectData as BrxDictionaryItemData;
            if (brxDictionaryItemData == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            BrxDictionaryBaseData dictionary = BrxDictionaryManager.instance().getDictionary(brxDictionaryItemData.dictionaryName());
            if (dictionary == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            // The dictionary must provide a name list even though the list itself is not used
            // below; without it nothing is written.
            if (dictionary.getItemNames(false) == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            BrxPropertyStringList brxPropertyStringList = properties.get(name) as BrxPropertyStringList;
            if (brxPropertyStringList == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            brxPropertyParameters = new BrxPropertyParameters();
            ResultStatus resultStatus;
            // A family-group item with an owner is written as owner and item joined by " : ". For
            // example, owner "Walls" and item "W1" give "Walls : W1", the form the getter resolves
            // with getDictionaryItemByName.
            if (dictionary.isFamilyGroup() && brxDictionaryItemData.OwnerDictionary != null)
            {
                resultStatus = brxPropertyParameters.setStringValue(string.Concat(brxDictionaryItemData.OwnerDictionary.DictionaryName, " : ", brxDictionaryItemData.Name), bAdd, false, false);
            }
            else
            {
                resultStatus = brxPropertyParameters.setStringValue(brxDictionaryItemData.Name, bAdd, false, false);
            }
            // The value is applied directly to the found list. The returned status comes from
            // setStringValue, not from this call.
            brxPropertyStringList.setValue(brxPropertyParameters);
            return resultStatus;
        }
    }
}
