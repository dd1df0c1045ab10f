/*
 * Walks an RrxElementIdArray through the non-generic IEnumerator pattern, turning each stored id
 * into a Revit Element. MoveNext advances an index that Current then reads, and Reset puts it back
 * before the first slot.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections;


namespace Jalranix.RrxData
{
	public class RrxElementIdArrayIterator : IEnumerator, IDisposable
	{
		private RrxElementIdArray mArray;

		/// <summary>
		/// Starts at -1, so the first successful MoveNext lands on index 0; Current should be read
		/// only after that.
		/// </summary>
		private int mnIndex;

		public virtual object Current
		{
			get
			{
				int id;
				RrxElementIdArray array = mArray;
				if (array == null)
				{
					return null;
				}
				int index = mnIndex;
				id = array.op_Subscript(index);
				Element element;
				// A negative id gives null instead of an element lookup.
				if (id < 0)
				{
					element = null;
				}
				else
				{
					element = RrxElementId.getElement(id);
				}
				return element;
			}
		}

		public RrxElementIdArrayIterator(RrxElementIdArray arr)
		{
			mArray = arr;
			mnIndex = -1;
		}

		public virtual bool MoveNext()
		{
			int next;
			RrxElementIdArray array = mArray;
			if (array == null)
			{
				return false;
			}
			bool flag = (array.Count > 0 ? true : false);
			if (flag)
			{
				next = mnIndex + 1;
				// With Count 3, indexes 0, 1 and 2 are visited; the fourth call returns false and
				// leaves mnIndex at 2.
				if (next < mArray.Count)
				{
					mnIndex = next;
					return true;
				}
			}
			return false;
		}

		public virtual void Reset()
		{
			mnIndex = -1;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseResources();
			}
		}

		private void ReleaseResources()
		{
		}
	}
}
