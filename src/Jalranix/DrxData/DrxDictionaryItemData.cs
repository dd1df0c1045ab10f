/*
 * Dictionary items that are keyed and looked up by name. A comparison with context -2 matches an
 * item against another item's name or a plain string, which lets a dictionary's item list find
 * entries by name. copyFrom carries over only the name, so callers that duplicate an item must set
 * its Element themselves afterwards. getData reaches the item's dictionary through
 * DrxDictionaryManager, using the name from dictionaryName(), and looks the item up there by guid.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;

using Jalranix.DrxDataManagers;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
    public class DrxDictionaryItemData : DrxObjectData
    {
        protected string msName;
        protected readonly DrxElementId mElement = new DrxElementId();
        protected DrxDictionaryBaseData mOwnerDictionary;

        private void ReleaseManaged()
        {
        }

        /// <summary>
        /// Context -1 defers to the base ordering. Context -2 compares names, so msName must be set
        /// first. Any other context, or an object that is neither an item nor a string, gives -10.
        /// </summary>
        public override int CompareTo(object obj, int context)
        {
            if (context == -1)
            {
                return base.CompareTo(obj);
            }
            if (context == -2)
            {
                DrxDictionaryItemData rrxDictionaryItemData = obj as DrxDictionaryItemData;
                if (rrxDictionaryItemData != null)
                {
                    return this.msName.CompareTo(rrxDictionaryItemData.msName);
                }
                string text = obj as string;
                if (text != null)
                {
                    return this.msName.CompareTo(text);
                }
            }
            return -10;
        }
        public override int CompareTo(object obj)
        {
            return base.CompareTo(obj);
        }
        public override object getDataId(int context)
        {
            // The data id is the item's name, the same key that a context -2 comparison matches.
            return this.msName;
        }
        public override object createNew()
        {
            return null;
        }
        public override void copyFrom(object obj, int context)
        {
            // Only the name is copied; the element and the owner dictionary stay as they were on
            // this item.
            DrxDictionaryItemData rrxDictionaryItemData = obj as DrxDictionaryItemData;
            if (rrxDictionaryItemData != null)
            {
                this.msName = rrxDictionaryItemData.msName;
            }
        }
        public override ResultStatus getData(ref Guid guid, ref DrxObjectData data)
        {
            // If the dictionary is not found, data is left untouched; if only the item is missing,
            // data is set to null and kNotFound is returned.
            ResultStatus resultStatus = ResultStatus.kOk;
            DrxDictionaryBaseData dictionary = DrxDictionaryManager.instance().getDictionary(this.dictionaryName());
            if (dictionary == null)
            {
                return ResultStatus.kNotFound;
            }
            DrxObjectData rrxObjectData = dictionary.getDictionaryItems().get(guid) as DrxObjectData;
            data = rrxObjectData;
            if (rrxObjectData == null)
            {
                resultStatus = ResultStatus.kNotFound;
            }
            return resultStatus;
        }
        public virtual void toString(ref string str)
        {
            // Appends the name and a separator, so "A, " with name "B" becomes "A, B, ". A null
            // str stays null.
            if (str != null)
            {
                string text = str + this.msName;
                str = text;
                str = text + ", ";
            }
        }
        public virtual string dictionaryName()
        {
            return null;
        }

        /// <summary>
        /// An item holds no element references of its own to update.
        /// </summary>
        public virtual ResultStatus updateElementReferences(DrxElementIdClonedArray elementIdClonedArray)
        {
            return ResultStatus.kNotImplementable;
        }

        public virtual void renameDictData(string newName)
        {
        }

        /// <summary>
        /// The nested finally blocks make sure the element id is disposed even if releasing managed
        /// data or the base disposal throws. The non-disposing path leaves mElement alone.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([In][MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseManaged();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        ((IDisposable)this.mElement).Dispose();
                    }
                }
                return;
            }
            base.Dispose(false);
        }
        #region Properties
        public string Name
        {
            get
            {
                return this.msName;
            }
            set
            {
                this.msName = value;
            }
        }
        public Element Element
        {
            // The element is kept as a DrxElementId, and the getter asks it for the element on
            // every read.
            get
            {
                return this.mElement.getElement();
            }
            set
            {
                this.mElement.setElement(value);
            }
        }
        public DrxDictionaryBaseData OwnerDictionary
        {
            get
            {
                return this.mOwnerDictionary;
            }
            set
            {
                this.mOwnerDictionary = value;
            }
        }
        #endregion
    }
}
