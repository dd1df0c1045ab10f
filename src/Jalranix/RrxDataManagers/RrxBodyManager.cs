/*
 * Keeps a single shared cache of element bodies keyed by (element id, type), plus the detail level
 * and other settings used when reading geometry. getBody builds a lookup key, returns a copy of
 * the cached body on a hit, and on a miss builds the body from the element, stores it and returns
 * a copy. The short overloads default the approximation to 32 and the type to 0. reset disposes
 * every entry and clears the cache and the active element list.
 */
using Jalranix.RrxData;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.RrxDataManagers
{
	public partial class RrxBodyManager : IDisposable
	{
		private static RrxBodyManager mpInstance = null;

		private ViewDetailLevel mDetailLevel;

		private readonly RrxArray mBodyCache = new RrxArray();

		private int mnBodyType;

		private BoundingBoxXYZ mTempView3DBox;

		private readonly RrxElementIdArray mActiveElementsForSetGeometry = new RrxElementIdArray();

		private double mdSolidMinimVolume;

		public ViewDetailLevel DetailLevel
		{
			get
			{
				return this.mDetailLevel;
			}
			set
			{
				this.mDetailLevel = value;
			}
		}

		public int BodyType
		{
			get
			{
				return this.mnBodyType;
			}
			set
			{
				this.mnBodyType = value;
			}
		}

		public BoundingBoxXYZ TempView3DBox
		{
			get
			{
				if (this.mTempView3DBox == null)
				{
					Autodesk.Revit.DB.View view = null;
					// The temporary 3D view is looked up at the current detail level; if none
					// comes back the box stays null and the next read tries again.
					RrxViewsManager.instance().getTemporary3DView(ref view, this.mDetailLevel);
					if (view != null)
					{
						this.mTempView3DBox = view.CropBox;
					}
				}
				return this.mTempView3DBox;
			}
			set
			{
				this.mTempView3DBox = value;
			}
		}

		public RrxElementIdArray ActiveElementsForSetGeometry
		{
			get
			{
				return this.mActiveElementsForSetGeometry;
			}
		}

		public double SolidMinimVolume
		{
			get
			{
				return this.mdSolidMinimVolume;
			}
			set
			{
				this.mdSolidMinimVolume = value;
			}
		}

		public static RrxBodyManager instance()
		{
			if (RrxBodyManager.mpInstance == null)
			{
				RrxBodyManager.mpInstance = new RrxBodyManager();
			}
			return RrxBodyManager.mpInstance;
		}

		public RrxBody getBody(Element elem, [MarshalAs(UnmanagedType.U1)] bool bForceUpdate)
		{
			if (elem == null)
			{
				return null;
			}
			if (bForceUpdate)
			{
				RrxCacheBodyData rrxCacheBodyData = new RrxCacheBodyData(elem.Id.IntegerValue, 0);
				// Only the type-0 entry is dropped, the same key the next call looks up, so it is
				// rebuilt from the element.
				this.mBodyCache.@remove(rrxCacheBodyData);
			}
			return this.getBody(elem, 32, 0);
		}

		public RrxBody getBody(Element elem)
		{
			return this.getBody(elem, 32, 0);
		}

		public RrxBody getBody(Element elem, int approx)
		{
			return this.getBody(elem, approx, 0);
		}

		/// <summary>The options the bodies read element geometry with: the manager's detail level, with references.</summary>
		public Options getGeometryOptions()
		{
			Options options = new Options();
			options.ComputeReferences = true;
			options.DetailLevel = this.mDetailLevel;
			return options;
		}

		/// <summary>
		/// The element's body of the given type from the cache (a copy); built from the element
		/// and cached the first time. approx is the body's approximation.
		/// </summary>
		public RrxBody getBody(Element elem, int approx, int type)
		{
			if (elem == null)
			{
				return null;
			}
			RrxCacheBodyData key = new RrxCacheBodyData(elem.Id.IntegerValue, type);
			int index = 0;
			// find fills index with the position of a hit; on a miss the same index is passed to
			// add.
			if (this.mBodyCache.find(key, ref index))
			{
				RrxCacheBodyData cached = this.mBodyCache.getAt(index) as RrxCacheBodyData;
				// The key was only needed for the search; its body is still null, so disposing it
				// releases nothing.
				key.Dispose();
				// Returns a copy, so callers cannot alter the cached body through it.
				return cached.Body;
			}
			RrxBody body = new RrxBody();
			body.Approx = approx;
			body.setGeometry(elem);
			// The key now owns the body and becomes the stored cache entry.
			key.Body = body;
			this.mBodyCache.add(key, ref index);
			// Like the hit path, this returns a copy rather than the instance just cached.
			return key.Body;
		}

		public void reset()
		{
			int i;
			// Each entry is disposed, releasing its body, before the array is emptied.
			for (i = this.mBodyCache.size() - 1; i >= 0; i--)
			{
				RrxCacheBodyData rrxCacheBodyData = this.mBodyCache.getAt(i) as RrxCacheBodyData;
				if (rrxCacheBodyData != null)
				{
					((IDisposable)rrxCacheBodyData).Dispose();
				}
			}
			this.mBodyCache.removeAll();
			this.mActiveElementsForSetGeometry.clear();
			// The minimum solid volume goes back to -1.0 along with the cleared cache.
			this.mdSolidMinimVolume = -1.0;
		}

		public void DoNothing()
		{
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// The finally block makes the body cache get disposed even if disposing the id
				// array throws.
				try
				{
					((IDisposable)this.mActiveElementsForSetGeometry).Dispose();
				}
				finally
				{
					((IDisposable)this.mBodyCache).Dispose();
				}
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
