/*
 * Enumerates a DrxElementIdArray by position, yielding the element for each id rather than the id.
 * The position starts at -1 before the first MoveNext. Count is read on every MoveNext, so the
 * iterator follows ids added to or removed from the array while it runs.
 */
namespace Jalranix.DrxData
{
	using System;
	using Jalranix.DrxEnums;
	using System.Runtime.InteropServices;
	using System.Collections;
	using System.Diagnostics.CodeAnalysis;
	using Autodesk.Revit.DB;

	#region Class
	public class DrxElementIdArrayIterator: IEnumerator, IDisposable
	{
		private DrxElementIdArray mArray;
		private int mnIndex;
		public DrxElementIdArrayIterator(DrxElementIdArray arr)
		{
			mArray = arr;
			mnIndex = -1;
		}

		#region Finalizing
		private void DisposeInternal()
		{
		}
		protected virtual void Dispose(bool disposing)
		{
            if (disposing)
                DisposeInternal();
        }
		public void Dispose()
		{
            Dispose(true);			
			GC.SuppressFinalize(this);
        }
        #endregion

		#region IEnumerator
		/// <summary>
		/// Resolves the element anew on each read; before the first MoveNext, op_Subscript gives -1
		/// and Current is null.
		/// </summary>
		public virtual Object Current
		{
			get 
			{
				DrxElementIdArray array = mArray;
				if (array == null)
					return null;
 	            int nId = array.op_Subscript(mnIndex);
				if (nId < 0)
					return null;
				return DrxElementId.getElement(nId);
			}
		} // Current
		
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool MoveNext()
		{
			DrxElementIdArray array = mArray;
			if (array == null)
				return false;
			if (array.Count > 0)
			{
				int nIndex = mnIndex + 1;
				if (nIndex < mArray.Count)
				{
					mnIndex = nIndex;
					return true;
				}
			}
			return false;
		} // MoveNext()

		public virtual void Reset()
		{
			mnIndex = -1;
		} // Reset()
		#endregion
	}
	#endregion
}
