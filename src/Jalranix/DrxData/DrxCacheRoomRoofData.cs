/*
 * Caches, for one computation height, the floor ids, per-room roof profiles and height-line curves
 * used by the height-under-roof work. getCacheRoomRoofData finds or creates the entry for a height
 * inside a DrxDoubleArray keyed by height. getFloorsProfile builds the floors' projected union on
 * first call and then keeps returning it. Dispose releases the height-line curves and then the
 * floor id array.
 */
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;

using System;
using System.Collections.Generic;

using System.Runtime.ExceptionServices;
using System.Security;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;

namespace Jalranix.DrxData
{
	public class DrxCacheRoomRoofData : IDisposable
	{
		public readonly DrxElementIdArray mFloors = new DrxElementIdArray();
		public readonly List<DrxCacheRoomRoofDataProfiles> mRooms;
		public readonly CurveArray mHeightLines;

		/// <summary>
		/// Once set, this union is returned as is, so floors added to mFloors later are not merged
		/// in.
		/// </summary>
		private DrxGeProfile mFloorsProfile;

		public DrxGeProfile getFloorsProfile() {

			if (mFloorsProfile != null)
				return mFloorsProfile;

			// Each floor's plan projection is merged into the running union; null elements and
			// floors without a projection are skipped.
			foreach (Element e in mFloors) {
				if (e == null)
					continue;

				DrxGeProfile profileFloor = DrxFullGeometryManager.instance().getProjectedProfile(e, true, null);
				if (profileFloor == null)
					continue;

				DrxGeProfile profileUnion = mFloorsProfile;
				if (profileUnion == null)
					mFloorsProfile = profileFloor;
				else
					mFloorsProfile = profileUnion.unionWith(profileFloor);
			}

			// With no floors, an empty profile is cached so callers get a non-null result; if
			// floors exist but none projects, null is returned and the union is retried on the
			// next call.
			if (mFloors.Size == 0) {
				mFloorsProfile = new DrxGeProfile();
				if (mFloorsProfile == null)
					return null;
			}

			return mFloorsProfile;
		}

		public static DrxCacheRoomRoofData getCacheRoomRoofData(double height, Jalranix.DrxUtils.DrxDoubleArray heightArray)
		{
			if (heightArray == null)
				return null;

			// The lookup uses DrxDoubleArray.find, which compares keys with DrxUtilDb.compare, so
			// a height that compares equal to a stored key reuses that key's entry.
			DrxCacheRoomRoofData data = heightArray.getAt(height) as DrxCacheRoomRoofData;
			if (data == null) {
				data = new DrxCacheRoomRoofData();
				if (data == null)
					return null;

				heightArray.insertSorted(height, data);
			}

			return data;
		}


		#region Dispose
		public void releaseResources() {
		}

		// Dispose() calls Dispose(true)
		[HandleProcessCorruptedStateExceptions]

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing) {
				try {
					;
				} finally {
					try {
						// Each release sits in a finally block, so the floor ids are still
						// released if releasing the curves throws.
						mHeightLines.Dispose();
					} finally {
						try {
							mFloors.Dispose();
						} finally {
							;
						}
					}
				}
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
