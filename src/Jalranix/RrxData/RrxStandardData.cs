using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxDataManagers;
using Jalranix.RrxData.RrxProperties;


namespace Jalranix.RrxData
{
    /// <summary>
    /// Composite custom data that owns an ordered list of child RrxCustomData objects and forwards
    /// each dialog, reset and process call to every child in list order. Entries that are not
    /// RrxCustomData are skipped throughout.
    /// </summary>
    public class RrxStandardData : RrxCustomData
    {
        #region RrxStandardData Constructors and methods

        /// <summary>
        /// Copy the data from the 'obj' object.
        /// </summary>
        ///
        /// <param name="obj">The object from which to copy data. Type is RrxStandardData.</param>
        /// <param name="context">The copying context (small memory footprint, ...)</param>
        public override void copyFrom(object obj, int context)
        {
            // Any object that is not an RrxStandardData leaves this object unchanged, including
            // its current children.
            RrxStandardData structureOther = obj as RrxStandardData;

            if (structureOther != null)
            {
                // Existing children are dropped before copying, so after the call this object
                // holds exactly the other's children and none of its own.
                mCustomDataArray.removeAll();

                for (int i = 0; i < structureOther.mCustomDataArray.size(); ++i)
                {
                    RrxCustomData source = structureOther.mCustomDataArray.getAt(i) as RrxCustomData;

                    if (source != null)
                    {
                        // Each child is cloned and then copied again, so this object owns
                        // independent copies rather than sharing the other's children. A child
                        // whose clone is not RrxCustomData is silently left out.
                        RrxCustomData copy = source.clone() as RrxCustomData;

                        if (copy != null)
                        {
                            copy.copyFrom(source, -1);
                            // Children must point back to this container and not to the source, or
                            // later parent lookups would reach the other object.
                            copy.mParentStandardData = this;

                            mCustomDataArray.add(copy);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Describes all properties associated with the implemented CustomData, and stores them in a RrxPropertyArrayArray object.
        /// </summary>
        ///
        /// <param name="properties">The RrxPropertyArrayArray object where the properties are stored.</param>
        public override ResultStatus createProperties(RrxPropertyArrayArray properties)
        {
            // Every child adds its own properties to the same array, so the final order of
            // properties follows the order of the children.
            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                RrxCustomData data = mCustomDataArray.getAt(i) as RrxCustomData;
                if (data != null)
                {
                    data.createProperties(properties);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Records values from member data into the properties.
        /// </summary>
        ///
        /// <param name="properties">The RrxPropertyArrayArray object containing properties.</param>
        /// <param name="bAdd">Indicator of dialog mode: add (true) or modify (false).</param>
        public override ResultStatus setDataToDialog(RrxPropertyArrayArray properties, bool bAdd)
        {
            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                RrxCustomData data = mCustomDataArray.getAt(i) as RrxCustomData;
                if (data != null)
                {
                    data.setDataToDialog(properties, bAdd);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Records new values from properties into the member data. This is called by the dialog on the Ok clicked message.
        /// </summary>
        ///
        /// <param name="properties">The RrxPropertyArrayArray object containing properties.</param>
        public override ResultStatus getDataFromDialog(RrxPropertyArrayArray properties)
        {
            // The result is the status of the last child that failed, not the first. Earlier
            // failures are overwritten, and every child is still asked to read its values even
            // after one fails.
            ResultStatus eCurrent;
            ResultStatus eReturn;

            eReturn = ResultStatus.kOk;

            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                RrxCustomData data = mCustomDataArray.getAt(i) as RrxCustomData;
                if (data != null)
                {
                    eCurrent = data.getDataFromDialog(properties);
                    if (eCurrent != ResultStatus.kOk)
                    {
                        eReturn = eCurrent;
                    }
                }
            }

            return eReturn;
        }

        /// <summary>
        /// This function is executed when a property in the dialog is modified.
        /// </summary>
        ///
        /// <param name="propertyModified">RrxPropertyBase object that has been modified.</param>
        public override ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
        {
            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                RrxCustomData data = mCustomDataArray.getAt(i) as RrxCustomData;
                if (data != null)
                {
                    data.onPropertyModified(propertyModified);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// This function is executed to highlight a specific element.
        /// </summary>
        ///
        /// <param name="obj">The pointer used to pass certain information.</param>
        public override ResultStatus highlight(object obj)
        {
            // The container never highlights anything, even if a child supports it.
            return ResultStatus.kNotImplementable;
        }

        /// <summary>
        /// This function is executed after setting the data to the dialog.
        /// </summary>
        ///
        /// <param name="properties">The RrxPropertyArrayArray object containing properties.</param>
        public override ResultStatus afterSetDataToDialog(RrxPropertyArrayArray properties)
        {
            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                RrxCustomData data = mCustomDataArray.getAt(i) as RrxCustomData;
                if (data != null)
                {
                    data.afterSetDataToDialog(properties);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Clones and copies the data from 'this' object.
        /// </summary>
        ///
        /// <returns>A new object containing the same data as 'this' object.</returns>
        public override object clone()
        {
            // base.clone() is expected to build the container with its own fresh set of children.
            // The loop below fills those children with values and never adds children itself.
            RrxStandardData structure = base.clone() as RrxStandardData;
            if (structure == null)
            {
                return null;
            }

            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                RrxCustomData customdata1 = mCustomDataArray.getAt(i) as RrxCustomData;
                if (customdata1 != null)
                {
                    int nType = customdata1.mnType;
                    // Children are matched only by mnType, with the first match winning. If two
                    // children share a type, the second source child is copied onto the first
                    // target child as well, and a child type absent from the clone is dropped
                    // without notice.
                    RrxCustomData customdata2 = structure.getCustomData(null, nType);
                    if (customdata2 != null)
                    {
                        customdata2.copyFrom(customdata1, -1);
                        // The child is re-parented to the new clone so that it does not refer back
                        // to this original.
                        customdata2.mParentStandardData = structure;
                    }
                }
            }

            return structure;
        }

        /// <summary>
        /// Resets to default values. This is called when the dialog is initialized.
        /// </summary>
        public override ResultStatus resetToDefault()
        {
            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                RrxCustomData data = mCustomDataArray.getAt(i) as RrxCustomData;
                if (data != null)
                {
                    // The first child that fails to reset stops the loop, so later children keep
                    // their old values. The failure is not reported; the method still returns
                    // success.
                    if (data.resetToDefault() != ResultStatus.kOk)
                    {
                        break;
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Processes the data of every included RrxCustomData object.
        /// </summary>
        public override ResultStatus process(ProcessType processType, object data)
        {
            // As in getDataFromDialog, every child runs and the returned status is that of the
            // last child that failed, or success if none did.
            ResultStatus eCurrent;
            ResultStatus eReturn;

            eReturn = ResultStatus.kOk;

            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                RrxCustomData dataCustom = mCustomDataArray.getAt(i) as RrxCustomData;
                if (dataCustom != null)
                {
                    eCurrent = dataCustom.process(processType, data);
                    if (eCurrent != ResultStatus.kOk)
                    {
                        eReturn = eCurrent;
                    }
                }
            }

            return eReturn;
        }

        /// <summary>
        /// Returns a derived RrxCustomData object.
        /// </summary>
        ///
        /// <param name="classType">The type of the class associated to the derived RrxCustomData object to search.</param>
        /// <param name="dataType">The custom data type of the derived RrxCustomData object to search.</param>
        public RrxCustomData getCustomData(Type classType, int dataType)
        {
            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                RrxCustomData data = mCustomDataArray.getAt(i) as RrxCustomData;

                if (data != null)
                {
                    // A null classType matches on the data type alone, so any derived class with
                    // that mnType qualifies. Otherwise the runtime type must equal classType
                    // exactly, and subclasses do not match.
                    if (classType == null)
                    {
                        if (data.mnType == dataType)
                        {
                            return data;
                        }
                    }
                    else if ((data.GetType() == classType) && (data.mnType == dataType))
                    {
                        return data;
                    }
                }
            }

            // Null means no child matched, and also applies when the list is empty.
            return null;
        }

        #endregion //RrxStandardData Constructors and methods

        #region Private methods

        #region Disposable Methods

        /// <summary>
        /// Actual Dispose definition method
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    try
                    {
                        // The nested finally makes sure the child array is disposed even if the
                        // base disposal throws.
                        base.Dispose(disposing);
                    }
                    finally
                    {
                        mCustomDataArray.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        #endregion //Disposable methods

        #endregion //Private methods

        #region Member variables and accessors

        /// <summary>
        /// The RrxArray object containing the RrxCustomData objects included into this 'standard' custom data.
        /// </summary>
        public RrxArray CustomDataArray
        {
            get { return mCustomDataArray; }
        }

        /// <summary>
        /// Array containing the all RrxCustomData objects included into this RrxStandardData.
        /// </summary>
        protected readonly RrxArray mCustomDataArray = new RrxArray();

        #endregion //Member variables and accessors
    }
}
