/*
 * Holds one cached body keyed by element id and type, and orders entries by element id first and
 * then by type so they can be sorted and found by that pair. The Body getter hands out a fresh
 * copy of the stored body, while getActualBody hands out the stored instance itself. Disposing the
 * entry disposes the stored body.
 */
using Jalranix.RrxUtils;
using System;
using System.Runtime.InteropServices;

namespace Jalranix.RrxData
{
	public class RrxCacheBodyData : IComparable, IDisposable
	{
		protected int mnElementId;

		protected int mnType;

		protected RrxBody mBody;

		public int ElementId
		{
			get
			{
				return this.mnElementId;
			}
			set
			{
				this.mnElementId = value;
			}
		}

		public int Type
		{
			get
			{
				return this.mnType;
			}
			set
			{
				this.mnType = value;
			}
		}

		public RrxBody Body
		{
			get
			{
				if (this.mBody == null)
				{
					return null;
				}
				RrxBody result;
				// The check is on the exact runtime type, so only RrxBodyPlanar is copied as
				// planar and any other body is copied into a plain RrxBody.
				if (this.mBody.GetType() == typeof(RrxBodyPlanar))
				{
					RrxBodyPlanar rrxBodyPlanar = new RrxBodyPlanar();
					result = rrxBodyPlanar;
					rrxBodyPlanar.copyFrom(this.mBody);
				}
				else
				{
					result = new RrxBody();
					result.op_Assign(this.mBody);
				}
				return result;
			}
			set
			{
				// Stores the reference without copying, and the entry then owns it: ReleaseBody
				// disposes it.
				this.mBody = value;
			}
		}

		public RrxCacheBodyData(int elemId, int type)
		{
			this.mnElementId = elemId;
			this.mnType = type;
			this.mBody = null;
		}

		public RrxCacheBodyData()
		{
			// -1 for both fields means no element and no type has been set.
			this.mnElementId = -1;
			this.mnType = -1;
			this.mBody = null;
		}

		private void ReleaseBody()
		{
			RrxBody rrxBody = this.mBody;
			if (rrxBody != null)
			{
				((IDisposable)rrxBody).Dispose();
				this.mBody = null;
			}
		}

		public virtual int CompareTo(object obj)
		{
			RrxCacheBodyData rrxCacheBodyData = obj as RrxCacheBodyData;
			if (rrxCacheBodyData == null)
			{
				// Null or any non-entry argument makes this entry compare greater.
				return 1;
			}
			// Example: (5, 2) against (5, 7) ties on id and compares types, giving a negative
			// result; (4, 9) against (5, 0) is negative from the ids alone.
			int thisValue = this.mnElementId;
			int otherElementId = rrxCacheBodyData.mnElementId;
			int result;
			if (thisValue == otherElementId)
			{
				thisValue = this.mnType;
				result = thisValue.CompareTo(rrxCacheBodyData.mnType);
			}
			else
			{
				result = thisValue.CompareTo(otherElementId);
			}
			return result;
		}

		public RrxBody getActualBody()
		{
			// Unlike Body, this is the stored instance, so changes to it change the cached body.
			return this.mBody;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.ReleaseBody();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
