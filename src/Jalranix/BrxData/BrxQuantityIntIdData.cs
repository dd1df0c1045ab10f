using System;
using System.Linq;
using Autodesk.Revit.DB;

using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
    [System.Runtime.InteropServices.Guid("BFAAD585-FE40-44E8-84D2-A8AECA5C824B")]
    public class BrxQuantityIntIdData : BrxQuantityData
    {
        protected Int32 mnId;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BrxQuantityIntIdData()
        {
            try
            {
                // An id of -1 marks an object whose id has not been set yet.
                mnId = -1;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        #region Methods

        /// <summary>
        /// Dispose unamanged and managed objects.
        /// </summary>
        new private void Dispose()
        {
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        /// <param name="disposing">true when called from Dispose</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Dispose();
                }
                finally
                {
                    // The base class is disposed even when the local cleanup throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Compare with another quantity element data object.
        /// </summary>
        /// <param name="obj">the other object</param>
        /// <param name="context">comparison context</param>
        /// <returns>int</returns>
        public override int CompareTo(object obj, int context)
        {
            return (CompareTo(obj));
        }

        /// <summary>
        /// Compare with another BrxQuantityIntIdData object or int.
        /// </summary>
        /// <param name="obj">the other object</param>
        /// <returns>int</returns>
        public override int CompareTo(object obj)
        {
            if (obj == null)
            {
                return (1);
            }
            var data = obj as BrxQuantityIntIdData;
            if (data == null)
            {
                // Only an exact boxed int matches here; other numeric types such as long or short
                // fall through to -1.
                if (obj.GetType() == typeof(int))
                {
                    Int32 nOtherid = (Int32)obj;
                    return (mnId.CompareTo(nOtherid));
                }
                // Objects of unrelated types always sort before this one.
                return (-1);
            }
            return mnId.CompareTo(data.mnId);
        }

        /// <summary>
        /// Get the unique identifier int.
        /// </summary>
        /// <param name="context">the context to differentiate between ids</param>
        /// <returns>Object</returns>
        public override object getDataId(int context)
        {
            // The id is boxed on return, so callers comparing results must unbox it or use Equals.
            return (mnId);
        }


        /// <summary>
        /// Create a data element object.
        /// </summary>
        /// <param name="newDataType">the data type to create</param>
        /// <returns>Object</returns>
        public override object createNew(NewDataType newDataType)
        {
            return (null);
        }

        /// <summary>
        /// Copy data into this data object.
        /// </summary>
        /// <param name="obj">the data to copy</param>
        /// <param name="context">additional copy context</param>
        public override void copyFrom(object obj, int context)
        {
            var data = obj as BrxQuantityIntIdData;
            if (data == null)
            {
                return;
            }
            base.copyFrom(obj, context);
            mnId = data.mnId;
        }

        /// <summary>
        /// Get/have the int identifier.
        /// </summary>
        public int Id
        {
            get { return (mnId); }
            set { mnId = value; }
        }

        /// <summary>
        /// Compare any field overrides of two BrxQuantityIntIdData objects.
        /// </summary>
        /// <returns>integer result 0 = same, 1 = not</returns>
        public virtual Int32 CompareOverrides(object obj)
        {
            // nPosition and nIndex are written by find and are used again after the first loop.
            Int32 nPosition = 0;
            Int32 nIndex = 0;
            Double dOurValue = 0.0;
            Double dTheirValue = 0.0;
            var other = obj as BrxQuantityIntIdData;
            if (other == null)
            {
                // Returns -1 when the other object is not of this type, which differs from the 0
                // or 1 promised for valid input.
                return -1;
            }
            // Take shortcut if no override fields
            var ourod = mModifiedFields;
            var theirod = other.mModifiedFields;
            // Differing override counts count as different, and no field values are read.
            if (ourod.Count != theirod.Count)
            {
                return 1;
            }

            if (mModifiedFields.Count > 0)
            {
                // Collects the data fields already compared in the first pass so the second pass
                // does not check them again.
                var fields = new BrxIntArray();

                // compare our overrides to their non-override, check value compatibility 
                int nOur = 0;
                for (; nOur < mModifiedFields.Count; ++nOur)
                {
                    Int32 nOverrideIndex = mModifiedFields[nOur];
                    BrxFieldData ourField = null;
                    // Only an override field that find locates leads to a value comparison.
                    if (mFieldArray.find(nOverrideIndex, ref nPosition, ref nIndex) ==
                        ResultStatus.kOk)
                    {
                        ourField = mFieldArray[nPosition];
                        if (ourField != null && ourField.FieldDefinitionData != null)
                        {
                            fields.Add((Int32)ourField.FieldDefinitionData.DataField);
                            // A field whose value cannot be read on either side is treated as
                            // equal.
                            if (getFieldValue(nIndex, ref dOurValue) == ResultStatus.kOk &&
                                other.getFieldValue(nIndex, ref dTheirValue) == ResultStatus.kOk &&
                                BrxUtilDb.compare(dOurValue, dTheirValue) != CompareStatus.kEquals)
                            {
                               return 1;
                            }
                        }
                    }
                }

                // now check their overrides against our non-overrides
                for (int nTheir = 0; nTheir < other.mModifiedFields.Count; ++nTheir)
                {
                    for (int nField = 0; nField < other.mFieldArray.Count; ++nField)
                    {
                        var otherField = other.mFieldArray[nField];
                        if (otherField != null &&
                            (Int32)otherField.FieldDefinitionData.DataField == other.mModifiedFields[nTheir])
                        {
                            nPosition = otherField.FieldDefinitionData.DataIndex;
                            bool bFoundDefinition = otherField.FieldDefinitionData != null;
                            // Fields already handled in the first pass are skipped.
                            if (bFoundDefinition &&
                                 !fields.Contains((Int32)otherField.FieldDefinitionData.DataField))
                            {
                                if (getFieldValue(nPosition, ref dOurValue) == ResultStatus.kOk &&
                                    other.getFieldValue(nPosition, ref dTheirValue) == ResultStatus.kOk &&
                                    BrxUtilDb.compare(dOurValue, dTheirValue) != CompareStatus.kEquals)
                                {
                                   return 1;
                                }
                            }
                            // Stops at the first field that matches the override.
                            break;
                        }
                    }
                }
            }
            return 0;
        }

        #endregion
    }
}
