/*
 * Holds a list of BrxParameter captures of an element's writable parameters and compares two such
 * lists. The instance add fills the list, optionally keeping only parameters whose names appear in
 * a sorted name set. The static add collects the parameter names of a family manager into such a
 * set. CompareTo checks each parameter of this list against the matching parameter in the other
 * list.
 */
#region Namespaces
using System;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxUtils;
#endregion

namespace Jalranix.BrxParameters
{
	/// <summary>
	/// <para>BrxParameterArray class.</para>
	/// </summary>
	public class BrxParameterArray : IComparable, IDisposable
    {
        #region Public methods
        /// <summary>
        /// Walks this list in order and looks up each parameter's match in the other list with
        /// get(parameter). It returns -1 as soon as a match is missing, returns the first nonzero
        /// value from compareTo, and returns 0 otherwise. Parameters found only in the other list
        /// are never visited, so A.CompareTo(B) can be 0 while B.CompareTo(A) is -1. A null or
        /// non-array obj gives 1.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            BrxParameterArray parameters = obj as BrxParameterArray;
            if (parameters == null)
            {
                return 1;
            }

            for (int i = 0; i < this.mArray.size(); i++)
            {
                BrxParameter parameter = mArray.getAt(i) as BrxParameter;
                if (parameter != null)
                {
                    BrxParameter otherParameter = parameters.mArray.get(parameter) as BrxParameter;
                    if (otherParameter == null)
                    {
                        return -1;
                    }
                    int result = parameter.compareTo(otherParameter);
                    if (result != 0)
                    {
                        return result;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Creates arr when it is null, which is why it is passed by ref, and then adds the
        /// definition name of each family parameter. Parameters with a null definition are skipped,
        /// and nothing happens when mgr is null.
        /// </summary>
        public static void add(FamilyManager mgr, ref BrxStringSortedArray arr)
        {
            if (mgr != null)
            {
                if(arr == null)
                {
                    BrxStringSortedArray arrTemp = new BrxStringSortedArray();
                    arr = arrTemp;
                    if (arr == null)
                    {
                        return;
                    }
                }

                FamilyParameterSet parameters = mgr.Parameters;
                if (parameters != null)
                {
                    foreach (FamilyParameter parameter in parameters)
                    {
                        if (parameter == null)
                        {
                            continue;
                        }
                        if (parameter.Definition == null)
                        {
                            continue;
                        }
                        arr.add(parameter.Definition.Name);
                    }
                }
            }
        }
        /// <summary>
        /// Appends one new BrxParameter for each writable parameter of elem. Read-only parameters
        /// are skipped, and so are parameters whose name is not in parameterNames when that set is
        /// given; a null parameterNames keeps every writable parameter. Definition ids are shared
        /// through parameterDefinitionIdArray. Nothing is added when elem or the id array is null,
        /// and the list is not cleared first, so repeated calls keep appending.
        /// </summary>
        public void add(Element elem, BrxArray parameterDefinitionIdArray, BrxStringSortedArray parameterNames)
        {
            if (elem != null && parameterDefinitionIdArray != null)
            {
                ParameterSet parameters = elem.Parameters;
                int index = -1;
                if (parameters != null)
                {
                    foreach (Parameter parameter in parameters)
                    {
                        if (parameter != null)
                        {
                            if (parameter.IsReadOnly)
                            {
                                continue;
                            }
                            if (parameterNames != null && parameterNames.find(parameter.Definition.Name, ref index) == false)
                            {
                                continue;
                            }
                            BrxParameter newParameter = new BrxParameter();
                            if (newParameter == null)
                            {
                                continue;
                            }
                            newParameter.set(parameter, parameterDefinitionIdArray);
                            this.mArray.add(newParameter);
                        }
                    }
                }
            }
        }
        #endregion

        #region Public properties

        #endregion

        #region Protected methods
        /// <summary>
        /// <para>Release Managed and UnManaged resources. When Dispose = true, it is a deterministic call. When Dispose = false, it is a non-deterministic call equivalent to a destructor.</para>
        /// </summary>
        /// <param name="disposing"> Indicate the way of Dispose calling, deterministic (true) or non-deterministic (false).</param>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Managed Resources.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // Only the list is released here; Dispose(false) releases nothing.
                    mArray.Dispose();
                }
            }
        }
        #endregion

        #region Private methods

        #endregion

        #region Private member variables
        /// <summary>
        /// Filled in the order in which add visits elem's parameters; every entry is a
        /// BrxParameter.
        /// </summary>
        private readonly BrxArray mArray = new BrxArray();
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
