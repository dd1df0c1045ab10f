/*
 * Holds the bodies, opening bodies, per-element subarea entries and request flags that a slab
 * subarea computation works with, and frees them when disposed. Dispose(true) first releases the
 * cached bodies through releaseResources, then the subarea array, then the opening-body container.
 * Nested finally blocks let each later step run even when an earlier one throws.
 */
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB;
using System;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxData
{
	public class RrxCacheSlabComputeSubareas : IDisposable
	{
		/// <summary>
		/// Creates the member containers.
		/// </summary>
		public RrxCacheSlabComputeSubareas()
		{
			mOpeningBodies = new RrxArray();
			mElemSlabSubareaArray = new RrxIntInfoSortedArray();
		}

		public readonly RrxArray mOpeningBodies;

		public RrxBody mBodyWithoutSubtractions;

		public RrxBody mFullbody;

		public RrxBody mOpeningBody;

		public RrxBody mCeilBody;

		public bool mbGetTouchingProfiles;

		public bool mbGetOpeningBodies;

		public bool mbGetDownFaces;

		public readonly RrxIntInfoSortedArray mElemSlabSubareaArray;

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Runs before the containers are disposed, because it still reads the entries
					// of mOpeningBodies.
					this.releaseResources();
				}
				finally
				{
					try
					{
						this.mElemSlabSubareaArray.Dispose();
					}
					finally
					{
						this.mOpeningBodies.Dispose();
					}
				}
			}
		}

		private void releaseResources()
		{
			RrxBody body = this.mBodyWithoutSubtractions;
			if (body != null)
			{
				body.Dispose();
				// Nulling the field after disposal makes a second Dispose call skip this body.
				this.mBodyWithoutSubtractions = null;
			}
			RrxBody fullBody = this.mFullbody;
			if (fullBody != null)
			{
				fullBody.Dispose();
				this.mFullbody = null;
			}
			// Entries that are not RrxBody instances are left alone, and the container itself is
			// disposed later in Dispose.
			int i = 0;
			int count = this.mOpeningBodies.size();
			if (i < count)
			{
				do
				{
					RrxBody openingBody = this.mOpeningBodies.getAt(i) as RrxBody;
					if (openingBody != null)
					{
						openingBody.Dispose();
					}
					i++;
				}
				while (i < count);
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
