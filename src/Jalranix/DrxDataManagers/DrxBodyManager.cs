/*
 * Keeps a single process-wide manager that caches DrxCacheBodyData entries for Revit elements,
 * along with a detail level and a body type setting. The getBody overloads all pass on to a
 * three-argument getBody, which receives 32 and 0 unless told otherwise. A forced update first
 * drops the element's cached entry. reset disposes every entry and empties the cache; Dispose
 * disposes the cache array itself.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Runtime.ExceptionServices;
using Jalranix.DrxUtils;
using Jalranix.DrxData;

namespace Jalranix.DrxDataManagers
{
	public partial class DrxBodyManager : IDisposable
	{
		public static DrxBodyManager instance() {
			// The instance is created on the first call and kept in a static field from then on.
			if (mpInstance == null)
				mpInstance = new DrxBodyManager();
			return mpInstance;
		}

		public DrxBody getBody(Element elem,
						   bool bForceUpdate) {
			if (elem == null) {
				return (DrxBody)null;
			}
			if (bForceUpdate == true) {
				DrxCacheBodyData item;
				// The key's type 0 matches the 0 passed to getBody below.
				item = new DrxCacheBodyData(elem.Id.IntegerValue, 0);
				if (item == (DrxCacheBodyData)null) {
					return (DrxBody)null;
				}
				mBodyCache.remove(item);
			}
			return getBody(elem, 32, 0);
		}

		public DrxBody getBody(Element elem) {
			return getBody(elem, 32, 0);
		}

		public DrxBody getBody(Element elem,
							 int approx) {
			return getBody(elem, approx, 0);
		}

		public void reset() {
			// Every entry is disposed, releasing its body, before removeAll drops the references.
			for (int n = mBodyCache.size() - 1; n >= 0; n--) {
				DrxCacheBodyData r = mBodyCache.getAt(n) as DrxCacheBodyData;
				if (r != null)
					r.Dispose();
			}
			mBodyCache.removeAll();
		}

		#region Properties

		public Autodesk.Revit.DB.ViewDetailLevel DetailLevel {
			get { return mDetailLevel; }
			set { mDetailLevel = value; }
		}
		public int BodyType {
			get { return mnBodyType; }
			set { mnBodyType = value; }
		}

		#endregion

		#region Members

		static DrxBodyManager mpInstance = null;
		public void cachePurge() { }
		private Autodesk.Revit.DB.ViewDetailLevel mDetailLevel;

		private readonly DrxArray mBodyCache = new DrxArray();
		private int mnBodyType;

		#endregion
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				try {
					mBodyCache.Dispose();
				} finally {
				}
			}
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
