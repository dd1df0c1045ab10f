using System;
using System.Linq;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxData.BrxProperties;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Standard class for data with specific type in the database
    /// </summary>
    public class BrxStandardData : BrxCustomData
    {

        /// <summary>
        /// Copy from an object of a class derived from BrxStandardData
        /// </summary>
        /// <param name="obj">The object derived from BrxStandardData to copy from</param>
        /// <param name="context">The copy context</param>
        public override void copyFrom(object obj, int context)
        {
            // Inputs that are not standard data are ignored and leave this object unchanged.
            BrxStandardData standardDataFrom = obj as BrxStandardData;
            if (null != standardDataFrom)
            {
                // Existing custom data is discarded first, so the result mirrors the source
                // instead of merging with it.
                mCustomDataArray.removeAll();
                for (int i = 0; i < standardDataFrom.mCustomDataArray.size(); i++)
                {
                    BrxCustomData customData = standardDataFrom.mCustomDataArray.getAt(i) as BrxCustomData;
                    if (null != customData)
                    {
                        // Each entry is deep-copied and re-parented to this object, so the copies
                        // never point back at the source's owner. Entries whose clone returns null
                        // are silently dropped.
                        BrxCustomData customDataNew = customData.clone() as BrxCustomData;
                        if (null != customDataNew)
                        {
                            // This repeats the copy clone already made, which leaves any
                            // subclass's copyFrom state up to date.
                            customDataNew.copyFrom(customData, -1);
                            customDataNew.ParentStandardData = this;
                            mCustomDataArray.add(customDataNew);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create properties for custom data
        /// </summary>
        /// <param name="context">The creation context</param>
        /// <returns>
        /// rsOk(0): OK
        /// </returns>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            // Each step is forwarded to every custom data entry in array order. Individual results
            // are ignored and rsOk is always returned.
            for (int i = 0; i < mCustomDataArray.size(); i++)
            {
                BrxCustomData customData = mCustomDataArray.getAt(i) as BrxCustomData;
                if (null != customData)
                    customData.createProperties(context);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Set the data to dialog
        /// </summary>
        /// <param name="context">The context</param>
        /// <returns>
        /// rsOk(0): OK
        /// </returns>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            for (int i = 0; i < mCustomDataArray.size(); i++)
            {
                BrxCustomData customData = mCustomDataArray.getAt(i) as BrxCustomData;
                if (null != customData)
                    customData.setDataToDialog(context);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Get data from a dialog
        /// </summary>
        /// <param name="context">The context</param>
        /// <returns>
        /// rsOk:      Data are got from the dialog
        /// Otherwise: The last failing status returned by a custom data
        /// </returns>
        public override ResultStatus getDataFromDialog(BrxPropertiesContext context)
        {
            // Failures do not stop the loop. The last non-OK status wins: for example, results OK,
            // A, OK, B give B.
            ResultStatus resultStatus = ResultStatus.kOk;
            for (int i = 0; i < mCustomDataArray.size(); i++)
            {
                BrxCustomData customData = mCustomDataArray.getAt(i) as BrxCustomData;
                if (null != customData)
                {
                    ResultStatus customStatus = customData.getDataFromDialog(context);
                    resultStatus = customStatus == ResultStatus.kOk ? resultStatus : customStatus;
                }
            }
            return resultStatus;
        }

        /// <summary>
        /// This method is invoked when a property has been modified
        /// </summary>
        /// <param name="propertyModified">The modified property</param>
        /// <param name="context">The context</param>
        /// <returns>
        /// rsOk(0): OK
        /// </returns>
        public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            for (int i = 0; i < mCustomDataArray.size(); i++)
            {
                BrxCustomData customData = mCustomDataArray.getAt(i) as BrxCustomData;
                if (null != customData)
                    customData.onPropertyModified(propertyModified, context);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Highlight the object
        /// </summary>
        /// <param name="obj">The object to highlight</param>
        /// <returns>
        /// rsNotImplemented(11): Function is not implemented in current class
        /// </returns>
        public override ResultStatus highlight(object obj)
        {
            // Standard data does not forward highlight to its custom data.
            return ResultStatus.kNotImplementedYet;
        }

        public override ResultStatus afterSetDataToDialog(BrxPropertyArrayArray properties)
        {
            for (int i = 0; i < mCustomDataArray.size(); i++)
            {
                BrxCustomData customData = mCustomDataArray.getAt(i) as BrxCustomData;
                if (null != customData)
                    customData.afterSetDataToDialog(properties);
            }
            return ResultStatus.kOk;
        }


        public override object clone()
        {
            // The base clone uses createNew and copyFrom, so the copy may already hold custom
            // data. Entries are then matched by type, and the n-th entry of a given type receives
            // the values of the n-th source entry of that type.
            BrxStandardData iterator = base.clone() as BrxStandardData;
            if (null == iterator)
            {
                return null;
            }
            for (int i = 0; i < mCustomDataArray.size(); i++)
            {
                BrxCustomData customData = mCustomDataArray.getAt(i) as BrxCustomData;
                if (null != customData)
                {
                    int nType = customData.Type;
                    // If the clone has no custom data of that type, the source entry is skipped
                    // rather than added.
                    int nOccurrence = 0;
                    for (int j = 0; j < i; j++)
                    {
                        BrxCustomData customDataPrevious = mCustomDataArray.getAt(j) as BrxCustomData;
                        if (null != customDataPrevious && customDataPrevious.Type == nType)
                            nOccurrence++;
                    }
                    BrxCustomData customDataNew = getCustomDataOccurrence(iterator.mCustomDataArray, nType, nOccurrence);
                    if (null != customDataNew)
                    {
                        customDataNew.copyFrom(customData, -1);
                        customDataNew.ParentStandardData = iterator;
                    }
                }
            }
            return iterator;
        }

        private static BrxCustomData getCustomDataOccurrence(BrxArray array, int dataType, int occurrence)
        {
            for (int i = 0; i < array.size(); i++)
            {
                BrxCustomData customData = array.getAt(i) as BrxCustomData;
                if (null != customData && customData.Type == dataType && occurrence-- == 0)
                    return customData;
            }
            return null;
        }

        /// <summary>
        /// Reset the data to its default values
        /// </summary>
        /// <returns>
        /// rsOk(0): OK
        /// </returns>
        public override ResultStatus resetToDefault()
        {
            // The reset stops at the first entry that fails, yet the method still reports rsOk.
            for (int i = 0; i < mCustomDataArray.size(); i++)
            {
                BrxCustomData customData = mCustomDataArray.getAt(i) as BrxCustomData;
                if (null != customData && customData.resetToDefault() != ResultStatus.kOk)
                {
                    break;
                }
            }
            return ResultStatus.kOk;
        }

        public override ResultStatus process(ProcessType processType, object data)
        {
            ResultStatus resultStatus = ResultStatus.kOk;
            for (int i = 0; i < mCustomDataArray.size(); i++)
            {
                BrxCustomData customData = mCustomDataArray.getAt(i) as BrxCustomData;
                if (null != customData)
                {
                    ResultStatus customStatus = customData.process(processType, data);
                    // The same rule as getDataFromDialog applies: every entry runs and the last
                    // failure is returned.
                    resultStatus = customStatus == ResultStatus.kOk ? resultStatus : customStatus;
                }
            }
            return resultStatus;
        }

        /// <summary>
        /// A null classType matches on the data type alone; otherwise the exact runtime class must
        /// also match, and subclasses do not count. The first match wins, and null is returned if
        /// nothing matches.
        /// </summary>
        public BrxCustomData getCustomData(Type classType, int dataType)
        {
            for (int i = 0; i < mCustomDataArray.size(); i++)
            {
                BrxCustomData customData = mCustomDataArray.getAt(i) as BrxCustomData;
                if (null != customData)
                {
                    if (null == classType)
                    {
                        if (customData.Type == dataType)
                        {
                            return customData;
                        }
                    }
                    else if (customData.GetType() == classType && customData.Type == dataType)
                    {
                        return customData;
                    }
                }
            }
            return null;
        }

        public virtual ResultStatus sendImportParameter(int parameterType, object parameterValue)
        {
            // Each entry overwrites the status, so only the last entry's result is returned, even
            // if an earlier one failed.
            ResultStatus resultStatus = ResultStatus.kOk;
            for (int i = 0; i < mCustomDataArray.size(); i++)
            {
                BrxCustomData customData = mCustomDataArray.getAt(i) as BrxCustomData;
                if (null != customData)
                {
                    resultStatus = customData.importParameter(parameterType, parameterValue);
                }
            }
            return resultStatus;
        }

        /// <summary>
        /// This exposes the live array; changes made through it affect this object directly.
        /// </summary>
        public BrxArray CustomDataArray
        {
            get
            {
                return mCustomDataArray;
            }
        }

        public object ParentData
        {
            get
            {
                return mParentData;
            }
            set
            {
                mParentData = value;
            }
        }

        /// <summary>
        /// On an explicit Dispose, the custom data array is released even if the base release
        /// throws.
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
                    mCustomDataArray.Dispose();
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Each standard custom data has a custom data array
        /// </summary>
        protected readonly BrxArray mCustomDataArray = new BrxArray();
        /// <summary>
        /// Each standard custom data has a parent object or data, eg. database data
        /// </summary>
        protected object mParentData;
    }
}
