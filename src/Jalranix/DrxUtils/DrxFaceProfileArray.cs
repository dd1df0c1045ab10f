/*
 * A list of face profiles for one element, which Element reads from the first entry, with a cached
 * plan projection and curve arrays for height lines. getProjectedProfile unions the entries'
 * profiles on first use. findOverlapingRoof walks a map of roof ids from its last entry downward
 * and reports whether any roof's solid crosses a height line.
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
using Autodesk.Revit.DB.Architecture;

using Jalranix.PrilavelGeometry;

namespace Jalranix.DrxUtils
{
	[System.Reflection.DefaultMember("Item")]
	public class DrxFaceProfileArray : List<DrxFaceProfile>, IDisposable
	{

		public DrxGeProfile mProjectedProfile;

		public readonly CurveArray mHeightLines;
		public readonly CurveArray mHeightLinesOnRoof;
		public readonly DrxBoundingBoxXYZ mBox3d;
		private void releaseResources() {
		}

		/// <summary>
		/// The union is built only while mProjectedProfile is null, so an empty list returns null
		/// and tries again on the next call.
		/// </summary>
		public DrxGeProfile getProjectedProfile() {

			if (mProjectedProfile == null) {

				foreach (DrxFaceProfile p in this) {
					if (p == null)
						continue;

					DrxGeProfile profile = mProjectedProfile;

					if (profile == null)
						mProjectedProfile = p.mProfile;
					else
						mProjectedProfile = profile.unionWith(p.mProfile);
				}
			}

			return mProjectedProfile;
		}

		/// <summary>
		/// Visits entries from the last index down to nIndexMin + 1, with nIndexMin itself
		/// excluded; for example, 5 entries and nIndexMin 1 check indices 4, 3 and 2. Each key is
		/// used as an element id, and a curve for which both intersection points are set marks an
		/// overlap, returned as kTransactionAborted; otherwise kNotFound.
		/// </summary>
		public static ResultStatus findOverlapingRoof(DrxMap roofsAtHeight, int nIndexMin, CurveArray roofHeightLines)
		{
			if (roofsAtHeight == null)
				return ResultStatus.kNullReference;

			if (roofHeightLines == null)
				return ResultStatus.kNullReference;

			ResultStatus nResult = ResultStatus.kOk;
			PrilavelSolid solid = null;

			int nAtMin = roofsAtHeight.size() - 1;

			XYZ computationHeightP1 = null;
			XYZ computationHeightP2 = null;

			IComparable key = null;
			object value = null;

			for (int a = nAtMin; a > nIndexMin; a--) {
				nResult = roofsAtHeight.getAt(a, ref key, ref value);
				Element roof = DrxElementId.getElement((int)key);
				if (roof != null) {
					// Each roof gets its own solid, released by the using block before the next
					// roof is checked.
					using(solid = new PrilavelSolid()) {
						solid.getSolid(roof);
						foreach (Curve cHL in roofHeightLines) {
							if (cHL == null)
								continue;

							nResult = solid.intersectWithCurve(cHL, ref computationHeightP1, ref computationHeightP2);

							if (computationHeightP1 != null && computationHeightP2 != null) {
								nResult = ResultStatus.kTransactionAborted;
								break;
							}
						}
						if (nResult == ResultStatus.kTransactionAborted)
							break;
					}
				}
			}

			if (nResult == ResultStatus.kTransactionAborted)
				return nResult;

			return ResultStatus.kNotFound;
		}

		#region get/set
		/// <summary>
		/// The element of DrxFaceProfile at index 0 or null
		/// </summary>
		public Element Element {
			get {
				if (this.Count == 0)
					return null;

				// Takes the element of the first profile; later entries are not consulted.
				return this[0].mElement.getElement();
			}
		}
		#endregion

		#region Dispose
		// Dispose() calls Dispose(true)
		[HandleProcessCorruptedStateExceptions]

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Releases the box and then both curve arrays, each inside finally so a throwing
			// release does not skip the others.
			if (disposing)
				try
				{
					this.releaseResources();
				}
				finally
				{
					try
					{
						mBox3d.Dispose();
					}
					finally
					{
						try
						{
							mHeightLinesOnRoof.Dispose();
						}
						finally
						{
							mHeightLines.Dispose();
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
