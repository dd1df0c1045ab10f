using System;

using Autodesk.Revit.DB;

using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData
{
	/// <summary>
	/// Wall data
	/// </summary>
	public class DrxWallOpeningData
						: IComparable, IDisposable
	{
		/// <summary>
		/// The wall's id
		/// </summary>
		protected readonly DrxElementId mWallId = new DrxElementId();

		/// <summary>
		/// The current opening's index
		/// </summary>
		protected int mnCurrentOpeningIndex;

		/// <summary>
		/// The array of opening ids
		/// </summary>
		protected readonly DrxElementIdArray mOpeningIdArray = new DrxElementIdArray();

		/// <summary>
		/// Internal dispose function
		/// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Dispose passes true. The nested finally blocks make sure the wall id is disposed
            // even if disposing the opening array throws.
            if (disposing)
            {
                try
                {
                    //Free your managed resources here
                }
                finally
                {
                    try
                    {
                        mOpeningIdArray.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            mWallId.Dispose();
                        }
                        finally
                        {
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Comparison method
		/// </summary>
		/// <param name="obj">Object to compare to</param>
		/// <returns>Comparison value</returns>
		public virtual int CompareTo(object obj)
        {
            // A null object sorts before any wall, as IComparable expects.
            if (obj == null)
            {
                return 1;
            }
            // Any wall opening data, subclasses included, compares by wall id; other objects are
            // passed whole to the wall id's own CompareTo.
            if (obj is DrxWallOpeningData)
            {
                return mWallId.CompareTo(((DrxWallOpeningData)obj).mWallId);
            }
            else
            {
                return mWallId.CompareTo(obj);
            }
        }

		#region Properties
		/// <summary>
		/// Gets or sets the current opening's index
		/// </summary>
		public int CurrentOpeningIndex
        {
            get { return mnCurrentOpeningIndex; }
            set { mnCurrentOpeningIndex = value; }
        }

		/// <summary>
		/// Gets the wall's element id
		/// </summary>
		public DrxElementId WallId
        {
            get { return mWallId; }
        }

		/// <summary>
		/// Gets the array of opening's element ids
		/// </summary>
		public DrxElementIdArray OpeningIdArray
        {
            get { return mOpeningIdArray; }
        }

		#endregion

		#region IDisposable Members (Free your resources here)

		/// <summary>
		/// Public dispose function
		/// </summary>
		public void Dispose()
        {
            Dispose(true);
            // Tells the garbage collector not to finalize this object, since its resources were
            // just released.
            GC.SuppressFinalize(this);
        }

		#endregion
	}
}
