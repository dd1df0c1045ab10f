using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxDataManagers;
using Jalranix.DrxData.DrxProperties;


namespace Jalranix.DrxData
{
    /// <summary>
    /// Composite custom data that owns an ordered list of child DrxCustomData objects and forwards
    /// each dialog, reset and process call to every child in list order. Entries that are not
    /// DrxCustomData are skipped throughout.
    /// </summary>
    public class DrxStandardData : DrxCustomData
    {
        #region DrxStandardData Constructors and methods

        /// <summary>
        /// Copy the data from the 'obj' object.
        /// </summary>
        ///
        /// <param name="obj">The object from which to copy data. Type is DrxStandardData.</param>
        /// <param name="context">The copying context (small memory footprint, ...)</param>
        public override void copyFrom(object obj, int context)
        {
            // Any object that is not an DrxStandardData leaves this object unchanged, including
            // its current children.
            DrxStandardData structureOther = obj as DrxStandardData;

            if (structureOther != null)
            {
                // Existing children are dropped before copying, so after the call this object
                // holds exactly the other's children and none of its own.
                mCustomDataArray.removeAll();

                for (int i = 0; i < structureOther.mCustomDataArray.size(); ++i)
                {
                    DrxCustomData child = structureOther.mCustomDataArray.getAt(i) as DrxCustomData;

                    if (child != null)
                    {
                        // Each child is cloned and then copied again, so this object owns
                        // independent copies rather than sharing the other's children. A child
                        // whose clone is not DrxCustomData is silently left out.
                        DrxCustomData childCopy = child.clone() as DrxCustomData;

                        if (childCopy != null)
                        {
                            childCopy.copyFrom(child, -1);
                            // Children must point back to this container and not to the source, or
                            // later parent lookups would reach the other object.
                            childCopy.ParentStandardData = this;

                            mCustomDataArray.add(childCopy);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Describes all properties associated with the implemented CustomData, and stores them in a DrxPropertyArrayArray object.
        /// </summary>
        ///
        /// <param name="context">The properties context.</param>
        public override ResultStatus createProperties(DrxPropertiesContext context)
        {
            // Every child adds its own properties to the same array, so the final order of
            // properties follows the order of the children.
            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                DrxCustomData data = mCustomDataArray.getAt(i) as DrxCustomData;
                if (data != null)
                {
                    data.createProperties(context);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Records values from member data into the properties.
        /// </summary>
        ///
        /// <param name="context">The properties context.</param>
        public override ResultStatus setDataToDialog(DrxPropertiesContext context)
        {
            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                DrxCustomData data = mCustomDataArray.getAt(i) as DrxCustomData;
                if (data != null)
                {
                    data.setDataToDialog(context);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Records new values from properties into the member data. This is called by the dialog on the Ok clicked message.
        /// </summary>
        ///
        /// <param name="context">The properties context.</param>
        public override ResultStatus getDataFromDialog(DrxPropertiesContext context)
        {
            // The result is the status of the last child that failed, not the first. Earlier
            // failures are overwritten, and every child is still asked to read its values even
            // after one fails.
            ResultStatus eCurrent;
            ResultStatus eReturn;

            eReturn = ResultStatus.kOk;

            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                DrxCustomData data = mCustomDataArray.getAt(i) as DrxCustomData;
                if (data != null)
                {
                    eCurrent = data.getDataFromDialog(context);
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
        /// <param name="propertyModified">DrxPropertyBase object that has been modified.</param>
        public override ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
        {
            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                DrxCustomData data = mCustomDataArray.getAt(i) as DrxCustomData;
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
        /// <param name="context">The properties context.</param>
        public override ResultStatus afterSetDataToDialog(DrxPropertiesContext context)
        {
            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                DrxCustomData data = mCustomDataArray.getAt(i) as DrxCustomData;
                if (data != null)
                {
                    data.afterSetDataToDialog(context);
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
            DrxStandardData structure = base.clone() as DrxStandardData;
            if (structure == null)
            {
                return null;
            }

            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                DrxCustomData customdata1 = mCustomDataArray.getAt(i) as DrxCustomData;
                if (customdata1 != null)
                {
                    int nType = customdata1.Type;
                    // Children are matched only by mnType, with the first match winning. If two
                    // children share a type, the second source child is copied onto the first
                    // target child as well, and a child type absent from the clone is dropped
                    // without notice.
                    DrxCustomData customdata2 = structure.getCustomData(null, nType);
                    if (customdata2 != null)
                    {
                        customdata2.copyFrom(customdata1, -1);
                        // The child is re-parented to the new clone so that it does not refer back
                        // to this original.
                        customdata2.ParentStandardData = structure;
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
                DrxCustomData data = mCustomDataArray.getAt(i) as DrxCustomData;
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
        /// Processes the data of every included DrxCustomData object.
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
                DrxCustomData dataCustom = mCustomDataArray.getAt(i) as DrxCustomData;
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
        /// Returns a derived DrxCustomData object.
        /// </summary>
        ///
        /// <param name="classType">The type of the class associated to the derived DrxCustomData object to search.</param>
        /// <param name="dataType">The custom data type of the derived DrxCustomData object to search.</param>
        public DrxCustomData getCustomData(Type classType, int dataType)
        {
            for (int i = 0; i < mCustomDataArray.size(); ++i)
            {
                DrxCustomData data = mCustomDataArray.getAt(i) as DrxCustomData;

                if (data != null)
                {
                    // A null classType matches on the data type alone, so any derived class with
                    // that mnType qualifies. Otherwise the runtime type must equal classType
                    // exactly, and subclasses do not match.
                    if (classType == null)
                    {
                        if (data.Type == dataType)
                        {
                            return data;
                        }
                    }
                    else if ((data.GetType() == classType) && (data.Type == dataType))
                    {
                        return data;
                    }
                }
            }

            // Null means no child matched, and also applies when the list is empty.
            return null;
        }

        #endregion //DrxStandardData Constructors and methods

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
        /// The DrxArray object containing the DrxCustomData objects included into this 'standard' custom data.
        /// </summary>
        public DrxArray CustomDataArray
        {
            get { return mCustomDataArray; }
        }

        /// <summary>
        /// Array containing the all DrxCustomData objects included into this DrxStandardData.
        /// </summary>
        protected readonly DrxArray mCustomDataArray = new DrxArray();

        #endregion //Member variables and accessors
    }
}
