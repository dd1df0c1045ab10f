using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;
using Jalranix.BrxData.BrxProperties;

namespace Jalranix.BrxData
{
    /// <summary>
    /// This is the base dictionary database item class
    /// </summary>
    public class BrxDictionaryItemData : BrxObjectData
    {

        /// <summary>
        /// Constructor
        /// </summary>
        protected BrxDictionaryItemData() : base()
        {
            // A new item has an empty name and an unset element, no owner dictionary, and its own
            // standard data.
            msName = string.Empty;
            mElement = new BrxElementId();
            mOwnerDictionary = null;
            mStandardData = new BrxStandardData();
        }


        /// <summary>
        /// Generic comparator
        /// </summary>
        /// <param name="obj">The object to compare as per context</param>
        /// <param name="context">The comparison context as per DictionaryItemComparingContext</param>
        /// <returns>
        /// ocSame(0):       The objects are the same
        /// ocGreater(1):    The current object is greater than the object to compare
        /// ocLess(-1):      The current object is less than the object to compare
        /// ocNotComparable: The objects cannot be compared
        /// </returns>
        public override int CompareTo(object obj, int context)
        {
            // Context -1 uses the base comparison. Context -2 compares names case-insensitively,
            // taking either another item or a plain string.
            if (-1 == context)
            {
                return base.CompareTo(obj);
            }
            if (-2 == context)
            {
                BrxDictionaryItemData dataCompared = obj as BrxDictionaryItemData;
                if (null != dataCompared)
                {
                    return string.Compare(msName, dataCompared.msName, true);
                }
                string str = obj as string;
                if (null != str)
                {
                    return string.Compare(msName, str, true);
                }
            }
            // -10 is the "not comparable" result, returned for unknown contexts or unsupported
            // argument types.
            return -10;
        }

        /// <summary>
        /// Compare object name
        /// </summary>
        /// <param name="obj">The object to compare</param>
        /// <returns>
        /// iSame(0):        The two objects are the same
        /// iGreater(1):     The current object is greater than the compared one
        /// iLess(-1):       The current object is less than the compared one
        /// ocNotComparable: The objects cannot be compared
        /// </returns>
        public override int CompareTo(object obj)
        {
            return base.CompareTo(obj);
        }

        /// <summary>
        /// Get the database data item id
        /// </summary>
        /// <param name="context">The context where the id is used in</param>
        /// <returns>The name of the item</returns>
        public override object getDataId(int context)
        {
            // Items are identified by name, not by handle, so names are expected to be unique
            // within a dictionary.
            return msName;
        }

        /// <summary>
        /// Invoked to create new
        /// </summary>
        /// <param name="newDataType">The creation to perform as per BrxEnums.NewDataType</param>
        /// <returns>The object as the new database item or null if failed</returns>
        public override object createNew(NewDataType newDataType)
        {
            return null;
        }

        /// <summary>
        /// Copy from the given database data item
        /// </summary>
        /// <param name="obj">The object to copy from</param>
        /// <param name="context">The copy context</param>
        public override void copyFrom(object obj, int context)
        {
            BrxDictionaryItemData dataCopyFrom = obj as BrxDictionaryItemData;
            if (null != dataCopyFrom)
            {
                // Only the name and the standard data are copied. The element, the owner
                // dictionary and the handle stay as they were.
                msName = dataCopyFrom.msName;
                mStandardData.copyFrom(dataCopyFrom.mStandardData, context);
            }
        }

        /// <summary>
        /// Get the object data associated with the given GUID
        /// </summary>
        /// <param name="guid">The GUID associated</param>
        /// <param name="data">The data object to return</param>
        /// <returns>
        /// rsOk(0):                     OK
        /// rsInvalidInput(3):           Failed to find the corresponding dictionary
        /// rsFailedToOpenDictionary(7): No data with the given GUID in the dictionary
        /// </returns>
        public override ResultStatus getData(ref Guid guid, ref BrxObjectData data)
        {
            ResultStatus resultStatus = ResultStatus.kOk;
            // The dictionary is looked up by the name from dictionaryName(), which is null unless
            // a subclass overrides it.
            BrxDictionaryBaseData dictionaryData = BrxDictionaryManager.instance().getDictionary(dictionaryName());
            if (null == dictionaryData)
            {
                return ResultStatus.kInvalidInput;
            }
            BrxObjectData objectData = dictionaryData.getDictionaryItems().get(guid) as BrxObjectData;
            // The out value is always assigned, and it is null when the GUID is not found.
            data = objectData;
            if (null == objectData)
            {
                resultStatus = ResultStatus.kFail;
            }
            return resultStatus;
        }

        public virtual void toString(ref string str)
        {
            // A null string is left null and is not started from empty. Each call appends the name
            // followed by a comma separator.
            if (str != null)
            {
                str += msName;
                str += ", ";
            }
        }

        public virtual string dictionaryName()
        {
            return null;
        }

        public virtual ResultStatus updateElementReferences(BrxElementIdClonedArray elementIdClonedArray)
        {
            return ResultStatus.kNotImplementable;
        }

        /// <summary>
        /// Get or set the name of the database data item
        /// </summary>
        public string Name
        {
            get
            {
                return msName;
            }
            set
            {
                msName = value;
            }
        }

        /// <summary>
        /// Get or set the element in the an element database item
        /// </summary>
        public Element Element
        {
            get
            {
                // An unset element id gives null instead of a lookup in the model.
                if (mElement.ElementId != null)
                {
                    return mElement.getElement();
                }
                return null;
            }
            set
            {
                mElement.setElement(value);
            }
        }

        public BrxDictionaryBaseData OwnerDictionary
        {
            get
            {
                return mOwnerDictionary;
            }
            set
            {
                mOwnerDictionary = value;
            }
        }

        public BrxStandardData StandardData
        {
            get
            {
                return mStandardData;
            }
        }

        public virtual void renameDictData(string newName)
        {
        }

        /// <summary>
        /// Each database data item has a name. This is not used by all items
        /// </summary>
        protected string msName;
        /// <summary>
        /// Each database data item may be associated with an element. This is not used by all items
        /// </summary>
        protected readonly BrxElementId mElement;
        /// <summary>
        /// Each database data item may have an owner dictionary
        /// </summary>
        protected BrxDictionaryBaseData mOwnerDictionary;
        /// <summary>
        /// Each database data item may have a standard data
        /// </summary>
        protected readonly BrxStandardData mStandardData;

        /// <summary>
        /// Releases run in this order: the base members, then the standard data, then the element
        /// link. Each step runs even if an earlier one throws.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    try
                    {
                        mStandardData.Dispose();
                    }
                    finally
                    {
                        mElement.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
