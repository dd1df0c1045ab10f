/*
 * Describes one working-family slot: its Id, its family name and whether the family was loaded.
 * Entries are ordered and found by Id, either against another entry or against a plain int.
 * copyFrom copies the Id and the name but not the loaded flag. Reading and writing parameters are
 * not implemented and return kNotImplementedYet.
 */
#region Namespaces
using System;
using Jalranix.BrxEnums;
#endregion

namespace Jalranix.BrxData
{
	/// <summary>
	/// <para>BrxWorkingFamilyData class.</para>
	/// </summary>
	public class BrxWorkingFamilyData : BrxIData, BrxIPersistency, IDisposable
    {
		public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
		{
		    return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
		}

		public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
		{
		    return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
		}

        #region Constructors
        // Default constructor
        public BrxWorkingFamilyData()
        {
            // -1 marks an entry not yet tied to a slot; checkWorkingFamilies numbers slots from 0.
            mnId = -1;
            msFamilyName = null;
            mbIsLoaded = false;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The context argument is ignored and the call goes to the Id comparison.
        /// </summary>
        public virtual int CompareTo(object obj, int context)
        {
            return this.CompareTo(obj);
        }
        /// <summary>
        /// An object whose exact type is BrxWorkingFamilyData (a subclass does not qualify), or a
        /// boxed int, is compared by Id. Null and any other type give 1. Example: Id 2 against 5
        /// gives -1, and Id 5 against 5 gives 0.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            if (obj.GetType() == typeof(BrxWorkingFamilyData))
            {
                return this.mnId.CompareTo(((BrxWorkingFamilyData)obj).mnId);
            }
            if (obj.GetType() == typeof(int))
            {
                return this.mnId.CompareTo((int)obj);
            }
            return 1;
        }

        /// <summary>
        /// Returns the Id boxed as an int, which is the form CompareTo accepts as a key.
        /// </summary>
        public virtual object getDataId(int context)
        {
            return mnId;
        }

        public virtual object createNew(NewDataType newDataType)
        {
            return new BrxWorkingFamilyData();
        }

        /// <summary>
        /// Copies the Id and the name only; IsLoaded keeps this entry's own value. An obj that is
        /// not a BrxWorkingFamilyData changes nothing.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {
            BrxWorkingFamilyData data = obj as BrxWorkingFamilyData;
            if (data != null)
            {
                mnId = data.mnId;
                msFamilyName = data.msFamilyName;
            }
        }
        #endregion

        #region Public properties
        public int Id
        {
            get { return mnId; }
            set { mnId = value; }
        }

        public string FamilyName
        {
            get { return msFamilyName; }
            set { msFamilyName = value; }
        }

        /// <summary>
        /// Set by getWorkingFamiliesDictionaryFamilyGroupData and read by
        /// setWorkingFamiliesDefaultFamily to decide whether a missing family triggers a warning.
        /// </summary>
        public bool IsLoaded
        {
            get { return mbIsLoaded; }
            set { mbIsLoaded = value; }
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

        #region Protected member variables
        protected int mnId;
        protected string msFamilyName;
        protected bool mbIsLoaded;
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
