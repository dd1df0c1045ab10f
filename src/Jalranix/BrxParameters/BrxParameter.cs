/*
 * Captures one Revit parameter's definition and value in plain fields, so values can be kept and
 * compared after the element has been read. set shares definition ids through an array supplied by
 * the caller, so parameters with the same definition point at the same id object. There are two
 * orderings: CompareTo orders by definition id, for use as a lookup key, and compareTo orders by
 * storage type and then by value.
 */
#region Namespaces
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxUtils;
#endregion

namespace Jalranix.BrxParameters
{
	/// <summary>
	/// <para>BrxParameter class.</para>
	/// </summary>
	public class BrxParameter : IComparable, IDisposable
    {
        #region Constructors
        // Default constructor.
        public BrxParameter()
        {
            // By default, BrxParameter is an invalid parameter (ParameterDefinitionId is null).
            mParameterDefinitionId = null;
            // 0 is the value of StorageType.None, so a fresh parameter matches none of the
            // branches in compareTo.
            mnStorageType = 0;
            mdValue = 0.0;
            mnValue = 0;
            msValue = null;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// A parameter without a definition id sorts before everything, even null. When this
        /// parameter has an id, a null or non-BrxParameter obj gives 1. Otherwise only the
        /// definition ids decide, whatever the values are.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            BrxParameterDefinitionId parameterDefinitionID = this.mParameterDefinitionId;
            if (parameterDefinitionID == null)
            {
                return -1;
            }
            BrxParameter parameter = obj as BrxParameter;
            if (parameter == null)
            {
                return 1;
            }
            return parameterDefinitionID.CompareTo(parameter.mParameterDefinitionId);
        }
        /// <summary>
        /// Orders by storage type first and then by the value field that type uses; definition ids
        /// are not compared. Example: two Integer parameters holding 3 and 7 give -1, and a Double
        /// against a String gives a negative result because 2 is less than 3. Any other type,
        /// including 0 on both sides, gives -1, so such parameters never compare equal.
        /// </summary>
        public int compareTo(BrxParameter parameter)
        {
            if (parameter == null)
            {
                return 1;
            }

            //// Compare storage types.
            int number = this.mnStorageType.CompareTo(parameter.mnStorageType);
            if (number != 0)
            {
                return number;
            }

            //Storage Type
            //Integer = 1 : value stored in mnValue
            //Double  = 2 : value stored in mdValue
            //String  = 3 : value stored in msValue
            //ElementId = 4 : value stored in mnValue
            if (mnStorageType == (byte)StorageType.Double)
            {
                // For doubles and strings the result of BrxUtilDb.compare is cast to int.
                number = (int)BrxUtilDb.compare(this.mdValue, parameter.mdValue);
                return number;
            }
            else if (mnStorageType == (byte)StorageType.Integer)
            {
                number = this.mnValue.CompareTo(parameter.mnValue);
                return number;
            }
            else if (mnStorageType == (byte)StorageType.String)
            {
                number = (int)BrxUtilDb.compare(this.msValue, parameter.msValue);
                return number;
            }
            else if (mnStorageType == (byte)StorageType.ElementId)
            {
                number = this.mnValue.CompareTo(parameter.mnValue);
                return number;
            }

            return -1;
        }
        /// <summary>
        /// Does nothing when either argument is null. Otherwise it reuses the definition id in the
        /// array that matches parameter's definition, or adds a new one, and keeps that id. It then
        /// copies the value from the field that matches the storage type. Value fields of other
        /// types keep whatever they held before.
        /// </summary>
        public void set(Parameter parameter, BrxArray parameterDefinitionIdArray)
        {
            if (parameter != null && parameterDefinitionIdArray != null)
            {
                using (BrxParameterDefinitionId parameterDefinitionIdTemp = new BrxParameterDefinitionId())
                {
                    BrxParameterDefinitionId parameterDefinitionId = null;

                    // Find if the array of ParameterDefinitionId already contains this parameter definition.
                    int index = -1;
                    parameterDefinitionIdTemp.set(parameter.Definition);
                    // A temporary id built from the definition serves only as the search key for
                    // find.
                    if (parameterDefinitionIdArray.find(parameterDefinitionIdTemp, ref index) == true)
                    {
                        parameterDefinitionId = parameterDefinitionIdArray.getAt(index) as BrxParameterDefinitionId;
                    }

                    // Set the ParameterDefinitionId.
                    if (parameterDefinitionId == null)
                    {
                        // A new id, not the temporary one, goes into the array, because the
                        // temporary id is disposed when the using block ends.
                        parameterDefinitionId = new BrxParameterDefinitionId();
                            parameterDefinitionId.set(parameter.Definition);
                            parameterDefinitionIdArray.add(parameterDefinitionId);
                    }
                    this.mParameterDefinitionId = parameterDefinitionId;

                    // Set the m_counter and value.
                    if (parameter.StorageType == StorageType.Double)
                    {
                        mnStorageType = (byte)StorageType.Double;
                        mdValue = parameter.AsDouble();
                    }
                    else if (parameter.StorageType == StorageType.Integer)
                    {
                        mnStorageType = (byte)StorageType.Integer;
                        mnValue = parameter.AsInteger();
                    }
                    else if (parameter.StorageType == StorageType.String)
                    {
                        mnStorageType = (byte)StorageType.String;
                        msValue = parameter.AsString();
                    }
                    else if (parameter.StorageType == StorageType.ElementId)
                    {
                        ElementId elementId = parameter.AsElementId();
                        mnStorageType = (byte)StorageType.ElementId;
                        // A null ElementId leaves mnValue unchanged while the storage type is
                        // still set to ElementId.
                        if (elementId != null)
                        {
                            // An ElementId is kept as its integer value in mnValue, the same field
                            // Integer uses; the storage type tells the two apart.
                            mnValue = elementId.IntegerValue;
                        }
                    }
                }
            }
        }
        #endregion

        #region Public properties
        public BrxParameterDefinitionId ParameterDefinitionId
        {
            get { return mParameterDefinitionId; }
            set { mParameterDefinitionId = value; }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// <para>Release Managed and UnManaged resources. When Dispose = true, it is a deterministic call. When Dispose = false, it is a non-deterministic call equivalent to a destructor.</para>
        /// </summary>
        /// <param name="disposing"> Indicate the way of Dispose calling, deterministic (true) or non-deterministic (false).</param>
        protected virtual void Dispose(bool disposing)
        {
            // Managed Resources.
            if (disposing)
            {
            }
        }
        #endregion

        #region Private methods

        #endregion

        #region Private member variables
        private BrxParameterDefinitionId mParameterDefinitionId;
        /// <summary>
        /// Holds a StorageType value cast to byte, and this value decides which of the value fields
        /// counts.
        /// </summary>
        private byte mnStorageType;
        private double mdValue;
        private int mnValue;
        private string msValue;
        #endregion

        #region Implement IDisposable interface
        /// <summary>
        /// <para>Deterministic call of either Dispose (true) or Destructor (false).</para>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
