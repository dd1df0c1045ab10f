using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxGeometry;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxData;

namespace Jalranix.BrxUtils {


	/// <summary>
	/// Keeps three lists in step with mHostObjectIds: slot i of each list belongs to the id at
	/// index i, and every slot starts empty until first requested.
	/// </summary>
	public class BrxHostObjectCache : IDisposable {

		public readonly List<BrxBoundingBoxXYZ> mHostBoxArray = new List<BrxBoundingBoxXYZ>();
		public readonly List<Element> mHostElemArray = new List<Element>();
		public readonly List<bool> mElemInitArray = new List<bool>();
		public readonly BrxElementIdArray mHostObjectIds = new BrxElementIdArray();

		/// <summary>
		/// Appends one empty slot per id now held in mHostObjectIds. After a second call the lists
		/// line up only if mHostObjectIds was empty before the add. A null argument leaves
		/// everything unchanged.
		/// </summary>
		public void init(ICollection<ElementId> elemIds) {
			if (elemIds != null) {
				mHostObjectIds.add(elemIds);
				int c;
				for (c = mHostObjectIds.Size; 0 < c; c -= 1) {
					mHostBoxArray.Add(null);
					mHostElemArray.Add(null);
					mElemInitArray.Add(false);
				}
			}
		}

		public void init() {
			BrxCacheManager.instance();
			// Fills mHostObjectIds with every HostObject id before the slots are sized from its
			// Size.
			BrxCacheManager.getElementsByClass(typeof(HostObject), true, false, mHostObjectIds);
			int c;
			for (c = mHostObjectIds.Size; 0 < c; c -= 1) {
				mHostBoxArray.Add(null);
				mHostElemArray.Add(null);
				mElemInitArray.Add(false);
			}
		}

		/**
		 * \ingroup    BRX_API
		 * \addtogroup BRX_AlgorithmBuilidingBook_BrxHostObjectCache
		 * \brief      BrxHostObjectCache class.
		 * @{
		 */

	 	/**
	 	 * The method completes the index argument with a corresponding HostObject object.
	 	 * @param i      Index argument.
	 	 * @return       Returns the HostObject object with the specified element.
	 	 */		
		public Autodesk.Revit.DB.HostObject getHostObject(int i) {
			Autodesk.Revit.DB.HostObject r;
			r = mHostElemArray[i] as Autodesk.Revit.DB.HostObject;
			// mElemInitArray marks an index as already looked up, so an id that does not resolve
			// is fetched only once and then returns null without asking again.
			if (r == null && mElemInitArray[i] == false) {
				mElemInitArray[i] = true;
				// An element that is not a HostObject is also treated as a miss and is never
				// stored.
				r = mHostObjectIds.getElementAt(i) as Autodesk.Revit.DB.HostObject;
				if (r == null) {
					return null;
				}
				mHostElemArray[i] = r;
			}
			return r;
		}

	 	/**
	 	 * The method completes the index argument with a corresponding element.
	 	 * @param i      Index argument.
	 	 * @return       Returns the Autodesk::Revit::DB::Element object with the specified element.
	 	 */		
		public Element getElement(int i) {
			Element r;
			r = mHostElemArray[i];
			// This shares the cache with getHostObject. Whichever of the two runs first on an
			// index decides whether the other can still perform a lookup.
			if (r == null && mElemInitArray[i] == false) {
				mElemInitArray[i] = true;
				r = mHostObjectIds.getElementAt(i);
				if (r == null) {
					return null;
				}
				mHostElemArray[i] = r;
			}
			return r;
		}

	 	/**
	 	 * The method poulates the index and HostObject object.
	 	 * @param i      Index.
	 	 * @param host   Parameter of type HostObject.
	 	 * @param view3D Parameter of type View.
	 	 * @return       Returns the HostObject object with the specified index and HostObject object.
	 	 */		
		public BrxBoundingBoxXYZ getHostBox(int i, Autodesk.Revit.DB.Element host, View view3D) {
			BrxBoundingBoxXYZ r;
			r = mHostBoxArray[i];
			// The box is built from host and view3D only on the first call for an index. Later
			// calls return that stored box whatever arguments are passed.
			if (r == null) {
				if (host == null) {
					return null;
				}
				if (view3D == null) {
					return null;
				}
				r = new Jalranix.BrxGeometry.BrxBoundingBoxXYZ();
				if (r == null) {
					return null;
				}
				r.add(host.get_BoundingBox(view3D));
				mHostBoxArray[i] = r;
			}
			return r;
		}

		public void destroy() {
		}

		/**
		 * Dispose.
		 * @param disposing If true, all resources are released.
		 */
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			if (disposing) {
				// The empty try with a finally runs the Dispose even if the thread is aborted at
				// that point.
				try {
				}
				finally {
					mHostObjectIds.Dispose();
				}
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/**
		 * @}
		 */
	}
}
