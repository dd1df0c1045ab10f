/*
 * Holds a cache entry that pairs an element id and a type with a body. Entries order by element id
 * and then by type, so two entries with the same pair compare as equal. The Body getter hands out
 * a fresh copy, and the stored body stays with the entry, which disposes it on Dispose.
 */
using System;

using Jalranix.DrxUtils;


namespace Jalranix.DrxData 
{
	public class DrxCacheBodyData : IComparable, IDisposable
	{
		public DrxCacheBodyData(int elemId, int type) {
			mnElementId = elemId;
			mnType = type;
			mBody = null;
		}
		public DrxCacheBodyData() {
			mnElementId = -1;
			mnType = -1;
			mBody = null;
		}
		private void releaseBody() {
			
			DrxBody body = mBody as DrxBody;
			if (body != null) {
				body.Dispose();
				mBody = null;
			}
			
		}

		public virtual int CompareTo(object obj) {
			DrxCacheBodyData pCachedItem = obj as DrxCacheBodyData;
			int nElemid;
			int nCacheElemid;
			// A null or a non-DrxCacheBodyData argument makes this entry sort after it.
			if (pCachedItem == (DrxCacheBodyData)null) {
				return 1;
			}
			nElemid = mnElementId;
			nCacheElemid = pCachedItem.mnElementId;
			if (nElemid == nCacheElemid) {
				// For example, (7, 0) against (7, 2) gives -1, and (5, 9) against (7, 0) also
				// gives -1, because the type is compared only when the ids tie.
				return mnType.CompareTo(pCachedItem.mnType);
			}
			return nElemid.CompareTo(nCacheElemid);
		}
		public int ElementId {
			get { return mnElementId; }
			set { mnElementId = value; }
		}
		public int Type {
			get { return mnType; }
			set { mnType = value; }
		}
		public DrxBody Body {
			get {
				if (mBody == null) {
					return (DrxBody)null;
				}
				DrxBody body;
				// This is an exact type test, so a planar body keeps its planar type in the copy
				// and every other body is copied as a plain DrxBody.
				if (mBody.GetType() == typeof(DrxBodyPlanar)) {
					DrxBodyPlanar bodyPlanar;
					bodyPlanar = new DrxBodyPlanar();
					body = bodyPlanar;
					if (bodyPlanar == (DrxBodyPlanar)null) {
						return (DrxBody)null;
					}
					bodyPlanar.copyFrom(mBody);
				} else {
					body = new DrxBody();
					if (body == (DrxBody)null) {
						return (DrxBody)null;
					}
					body.op_Assign(mBody);
				}
				return body;
			}
			// The setter stores the reference as given, and releaseBody later disposes it.
			set { mBody = value; }
		}
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				releaseBody();
			}
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#region Members

		protected int mnElementId;
		protected int mnType;
		protected DrxBody mBody;
		#endregion
	}
}
