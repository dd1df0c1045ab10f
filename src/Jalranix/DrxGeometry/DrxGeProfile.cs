using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Jalranix.DrxGeometry;
using Jalranix.DrxUtils;
using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxGeometry
{
	[Guid("B724B551-96F0-4bdb-AF88-C703D2A293C0")]
	public partial class DrxGeProfile : DrxIPersistency, DrxIData, IDisposable
	{
		/// <summary>
		/// Rings in insertion order; rings with IsVoid set are holes. The profile owns these rings:
		/// CleanUp, Dispose, deleteAllRings and the boolean "2" methods dispose them, so one ring
		/// must not sit in two profiles that are both disposed.
		/// </summary>
		protected readonly List<DrxGeRing> mRings = new List<DrxGeRing>();

		public DrxGeProfile()
		{
		}

		/// <summary>
		/// Reads and writes the shared Module1 length tolerance. Setting it keeps the current
		/// angular tolerance, so every later geometry call in the process uses the new value.
		/// </summary>
		public static double Engine2DTolLen
		{
			get { return Module1.getTolLen(); }
			set { Module1.setTolerance(value, Module1.getTolAng()); }
		}

		public int RingCount
		{
			get { return mRings.Count; }
		}

		/// <summary>
		/// Returns a ring by specified index
		/// </summary>
		/// <param name="index">index of ring, 0-based</param>
		/// <returns>Ring.</returns>
		[IndexerName("Ring")]
		public DrxGeRing this[int index]
		{
			get
			{
				return mRings[index];
			}
		}

		/// <summary>
		/// Area of the profile.
		/// </summary>
		public double Area
		{
			// Plain sum of ring areas. Void rings only reduce the total if their own Area is
			// negative; a ring area of 10 and a hole of -2 give 8.
			get
			{
				double area = 0;

				foreach (DrxGeRing oRing in mRings)
					area += oRing.Area;

				return area;
			}
		}

		/// <summary>
		/// Perimeter of the profile.
		/// </summary>
		public double Perimeter
		{
			get
			{
				double perimeter = 0;

				foreach (DrxGeRing oRing in mRings)
					perimeter += oRing.Perimeter;

				return perimeter;
			}
		}

		private void CleanUp()
		{
			foreach (DrxGeRing oRing in mRings)
				if (oRing != null) oRing.Dispose();

			mRings.Clear();
		}

		/// <summary>
		/// Always -1, so no profile ever compares equal to another, itself included.
		/// </summary>
		public virtual int CompareTo(object obj, int context)
		{
			return -1;
		}

		public virtual int CompareTo(object obj)
		{
			return CompareTo(obj, -1);
		}

		public virtual ResultStatus getParameters(DrxPersistencyContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual ResultStatus setParameters(DrxPersistencyContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual object getDataId(int context)
		{
			return null;
		}

		public virtual object createNew()
		{
			return new DrxGeProfile();
		}

		public virtual void copyFrom(object obj, int context)
		{
		}

		/// <summary>
		/// This function creates a profile from a given set of Revit CurveArrays.
		/// </summary>
		/// <param name="curves">A set of Revit CurveArrays.</param>
		/// <returns>A new DrxGeProfile object or null if no valid profile can be created.</returns>
		public static DrxGeProfile createFromCurves(CurveArrArray curves)
		{
			// The profile is created before the null checks, so a null argument returns null and
			// the new instance is dropped.
			DrxGeProfile profile = new DrxGeProfile();

			if (curves == null) return null;

			CurveArrArrayIterator saIt = curves.ForwardIterator();

			if (saIt == null) return null;

			saIt.Reset();

			while (saIt.MoveNext())
				profile.addRing(DrxGeRing.createFromCurves(saIt.Current as CurveArray));
			return profile;
		}

		#region profile debugging

		public void dbgDisplayProfile()
		{
		}

		public void dbgDisplayProfile(bool bDetailLines)
		{
		}

		public void dbgDisplayProfile(Colors ringColor, Colors voidColor, double height, bool bDetailLines, bool bInsertTextNote, ref Group group)
		{
		}

		public void dbgDisplayProfile(Colors ringColor, Colors voidColor, double height)
		{
		}

		public void dbgDisplayProfileWithInfo()
		{
		}

		#endregion


		public UV pointInsideProfile()
		{
			return pointInsideProfile(null);
		}

		public bool isPointInsideContour(UV pnt)
		{
			if (pnt == null)
				return false;

			foreach (DrxGeRing ring in mRings)
				if (!ring.IsVoid && ring.isPointInsideRing(pnt))
					return true;

			return false;
		}

		/// <summary>
		/// A point counts as inside when it lies in more solid rings than hole rings. Inside one
		/// solid and one hole gives 1 against 1, which is outside.
		/// </summary>
		public bool isPointInsideContour2(UV pnt)
		{
			if (pnt == null)
				return false;

			int iPositiveRings = 0;
			int iNegativeRings = 0;

			foreach (DrxGeRing ring in mRings)
			{
				if (ring.isPointInsideRing(pnt))
				{
					if (ring.IsVoid)
						iNegativeRings++;
					else
						iPositiveRings++;
				}
			}

			// Equal counts, including zero of each, fall through to false.
			if (iPositiveRings != iNegativeRings)
				return iPositiveRings > iNegativeRings;

			return false;
		}

		public bool isClosed()
		{
			foreach (DrxGeRing ring in mRings)
				if (!ring.isClosed()) return false;

			return true;
		}

		public bool isValid()
		{
			foreach (DrxGeRing ring in mRings)
				if (!ring.isValidRing()) return false;

			return true;
		}

		/// <summary>
		/// Takes the given ring itself, not a copy. Rings with |Area| under 0.0001 are refused,
		/// whatever the ring orientation.
		/// </summary>
		public ResultStatus addRing(DrxGeRing ring)
		{
			if (ring == null)
				return ResultStatus.kInvalidInput;

			if (Math.Abs(ring.Area) < 0.0001)
				return ResultStatus.kInvalidData;

			mRings.Add(ring);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// This function adds copy of a given ring.
		/// </summary>
		/// <param name="ring">A DrxGeRing object</param>
		/// <returns>ResultStatus.kOk on success or an error.</returns>
		public ResultStatus addRingCopy(DrxGeRing ring)
		{
			if (ring == null)
				return ResultStatus.kInvalidInput;

			if (Math.Abs(ring.Area) < 0.0001)
				return ResultStatus.kInvalidData;

			// The copy takes the source segments but not IsVoid, so the new ring keeps whatever
			// default a new DrxGeRing has.
			DrxGeRing _ring = new DrxGeRing();
			if (_ring != null)
			{
				_ring.addSegmentsFrom(ref ring);
				mRings.Add(_ring);
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Stops at the first loop that fails and returns that status; loops added before it stay
		/// in the profile.
		/// </summary>
		public ResultStatus addRingsFrom(IList<IList<BoundarySegment>> arrArr)
		{
			ResultStatus rs = ResultStatus.kOk;

			if (arrArr == null)
				return ResultStatus.kInvalidInput;


			foreach (IList<BoundarySegment> arr in arrArr)
			{
				rs = addRingFrom(arr);
				if (rs != ResultStatus.kOk)
					return rs;
			}

			// Overlapping loops are merged while void flags are kept. Only the first ring is
			// checked for self-intersection.
			uniteAllRings(false);

			if (isSelfIntersecting())
				rs = validateSelfIntersecting2();

			return rs;
		}

		/// <summary>
		/// This function adds collections copy of a given curves.
		/// </summary>
		/// <param name="curves">A pointer to a Revit CurveArrArray object</param>
		/// <returns>ResultStatus.kOk on success or an error.</returns>
		public ResultStatus addRingsFrom(CurveArrArray curves)
		{
			// Unlike addRing, this path adds rings straight to mRings, so null or zero-area rings
			// are not filtered out.
			if (curves == null)
				return ResultStatus.kInvalidInput;

			using (CurveArrArrayIterator it = curves.ForwardIterator())
			{
				while (it.MoveNext())
				{
					CurveArray curveLoop = it.Current as CurveArray;
					mRings.Add(DrxGeRing.createFromCurves(curveLoop));
				}
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// This function adds rings from a given profile.
		/// </summary>
		/// <param name="profile">A DrxGeProfile object</param>
		/// <returns>ResultStatus.kOk on success or an error.</returns>
		public ResultStatus addRingsFrom(DrxGeProfile profile)
		{
			// Each ring is copied, so the source profile keeps ownership of its rings. addRing
			// silently drops copies with near-zero area.
			DrxGeRing oRing;

			DrxGeRing ring1 = null;
			foreach (DrxGeRing ring in profile.mRings)
			{
				ring1 = ring;

				oRing = new DrxGeRing();
				oRing.addSegmentsFrom(ref ring1);
				addRing(oRing);
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Builds one closed ring from a room boundary loop and tags each segment with the id of
		/// the element that bounds it.
		/// </summary>
		public ResultStatus addRingFrom(IList<BoundarySegment> arr)
		{
			CurveArray curves = null;
			Element element = null;
			DrxGeRing _ring = new DrxGeRing();
			ResultStatus rs;
			int iTempElementId;

			using (curves = new CurveArray())
			{
				List<int> elementIds = new List<int>();
				element = null;

				if (DrxContext.currentContext().document() == null)
					return ResultStatus.kInvalidInput;

				if (arr == null)
					return ResultStatus.kInvalidInput;

				if (elementIds == null)
					return ResultStatus.kInvalidInput;

				foreach (BoundarySegment oTempBoundarySegment in arr)
				{
					if (oTempBoundarySegment == null)
						continue;

					curves.Append(oTempBoundarySegment.GetCurve());

					element = DrxContext.currentContext().document().GetElement(oTempBoundarySegment.ElementId);

					if (element == null)
					{
						// When the segment's own ElementId has no element, a fallback lookup is
						// tried; if that finds nothing too, the segment gets id -1.
						DrxUtil.getBoundarySegmentElement(oTempBoundarySegment, arr, ref element);
						if (element == null)
							iTempElementId = -1;
						else
							iTempElementId = element.Id.IntegerValue;
					}
					else
						iTempElementId = element.Id.IntegerValue;

					elementIds.Add(iTempElementId);
				}

				// curves and elementIds are filled in the same loop with null segments skipped, so
				// entry n of one matches entry n of the other.
				rs = _ring.addSegmentsFrom(curves, elementIds);
				if (rs != ResultStatus.kOk)
					return rs;

				_ring.closeRing();
				mRings.Add(_ring);
				object oCurves = curves;
				DrxUtil.clearObject(ref oCurves);
				return ResultStatus.kOk;
			}
		}

		public int indexOf(  DrxGeRing ringPtr)
		{
			if (ringPtr == null)
				return -1;
			int index = mRings.IndexOf(ringPtr);

			return index;
		}

		/// <summary>
		/// This function appends ring(s) from a given profile and empties that profile. 
		/// The Transfer is done by appending ring(s) to this profile by copying the 
		/// ring(s) pointers from the other profile.
		/// </summary>
		/// <param name="profile">A reference to a DrxGeProfile object</param>
		/// <returns>ResultStatus.kOk on success or an error.</returns>
		public ResultStatus transferRingsFrom(ref DrxGeProfile profile)
		{
			// Moves ring references rather than copies and then empties the source, so each ring
			// stays owned by exactly one profile.
			int i = 0;
			int iSize = 0;

			DrxGeProfile oTempProfile = profile;
			if (oTempProfile == null)
				return ResultStatus.kInvalidInput;

			iSize = oTempProfile.mRings.Count;
			for (; i < iSize; i++)
			{
				DrxGeRing ring = profile.mRings[i];
				mRings.Add(ring);
			}

			profile.mRings.Clear();

			return ResultStatus.kOk;
		}

		/// <summary>
		/// This function returns a bounding box of this profile. 
		/// </summary>
		/// <param name="box">A pointer to Jalranix.PrilavelGeometry.PrilavelBoundingBoxUV object</param>
		/// <returns>ResultStatus.kOk on success or an error.</returns>
		public ResultStatus getBox(Jalranix.PrilavelGeometry.PrilavelBoundingBoxUV box)
		{
			// Rings only add to the box and it is never reset here, so the caller must reset it or
			// get the union with whatever the box held before.
			if (box == null)
				return ResultStatus.kInvalidInput;

			foreach (DrxGeRing ring in mRings)
				ring.getBox(box);

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Removes all rings, but does NOT delete them.
		/// </summary>
		public void removeAllRings()
		{
			mRings.Clear();
		}

		/// <summary>
		/// Walks backwards so disposal order is the reverse of insertion order.
		/// </summary>
		public void deleteAllRings()
		{
			for (int i = mRings.Count - 1; i >= 0; --i)
			{
				DrxGeRing ring = mRings[i];
				if (ring != null)
					ring.Dispose();
			}
			mRings.Clear();
		}

		public void removeRingAt(int index)
		{
			mRings.RemoveAt(index);
		}

		/// <summary>
		/// Unlike deleteAllVoidRings, the removed holes are not disposed; the caller keeps them.
		/// </summary>
		public void removeAllVoidRings()
		{
			for (int i = mRings.Count - 1; i >= 0; --i)
			{
				DrxGeRing ring = mRings[i];
				if (ring != null && ring.IsVoid)
					mRings.RemoveAt(i);
			}
		}

		public void deleteAllVoidRings()
		{
			for (int i = mRings.Count - 1; i >= 0; --i)
			{
				DrxGeRing ring = mRings[i];
				if (ring != null && ring.IsVoid)
				{
					ring.Dispose();
					mRings.RemoveAt(i);
				}
			}
		}

		public int ringCount()
		{
			return mRings.Count;
		}

		public DrxGeRing ring(int index)
		{
			return mRings[index];
		}

		/// <summary>
		/// This function scans the profile and joins the collinear segments.
		/// </summary>
		/// <param name="bCheckInfo">A bool flag</param>
		public void joinCollinearSegments(bool bCheckInfo)
		{
			foreach (DrxGeRing ring in mRings)
			{
				ring.joinCollinearSegments(bCheckInfo);
			}
		}

		/// <summary>
		/// This function subtract a given profile from this profile.
		/// </summary>
		/// <param name="profile">A DrxGeProfile object</param>
		/// <returns>ResultStatus.kOk on success or an error.</returns>
		public ResultStatus subtractProfile2(DrxGeProfile profile)
		{
			// If the subtraction leaves nothing while this profile's area is bigger than the cut,
			// the result counts as degenerate: this profile is kept unchanged and a warning is
			// returned. On success every old ring is disposed and the result rings move in.
			if (profile == null)
				return ResultStatus.kInvalidInput;

			DrxGeProfile res = subtractProfile(profile);
			// A null result leaves this profile unchanged and still returns EqSuccess.
			if (res != null)
			{
				if (res.mRings.Count == 0)
				{
					double dArea = this.Area;
					double dProfileArea = profile.Area;

					if (DrxUtilDb.isBigger(dArea, dProfileArea))
					{
						res.Dispose();
						return ResultStatus.kInvalidData;
					}
				}

				foreach (DrxGeRing oRing in mRings)
				{
					if (oRing != null)
						oRing.Dispose();
				}

				mRings.Clear();

				foreach (DrxGeRing oRing in res.mRings)
				{
					if (oRing != null)
						mRings.Add(oRing);
				}

				// The result is emptied before it is disposed so the rings just moved in are not
				// disposed with it.
				res.mRings.Clear();

				res.Dispose();
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// This function unite a given profile with this profile. The result is stored in this profile
		/// </summary>
		/// <param name="profile">A DrxGeProfile object</param>
		/// <returns>ResultStatus.kOk on success or an error.</returns>
		public ResultStatus unionWith2(DrxGeProfile profile)
		{
			if (profile == null)
				return ResultStatus.kInvalidInput;

			// When this profile is empty the other profile's rings are copied in and no union is
			// run.
			if (mRings.Count == 0)
			{
				addRingsFrom(profile);
				return ResultStatus.kOk;
			}

			DrxGeProfile res = unionWith(profile);

			if (res != null)
			{
				foreach (DrxGeRing oRing in mRings)
				{
					if (oRing != null)
						oRing.Dispose();
				}

				mRings.Clear();

				foreach (DrxGeRing oRing in res.mRings)
				{
					if (oRing != null)
						mRings.Add(oRing);
				}

				res.mRings.Clear();

				res.Dispose();
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Merges all rings into one union. Above 10 rings a pairwise pre-merge is done first,
		/// using bounding-box overlap to cut down the cost of the final union.
		/// </summary>
		public void uniteAllRings(bool setToNonVoid) 
{
	if	(mRings.Count	<	2) 
	{
		return;
	}

	DrxGeProfile	p1, p2;

	// first set all rings to non-void
	if	(setToNonVoid)
	{
		for	(int	i=0;	i<mRings.Count; i++)
			mRings[i].IsVoid = false;
	}


	Jalranix.PrilavelGeometry.PrilavelBoundingBoxUV	bBox1 = null, bBox2 = null;

	if	(mRings.Count > 10)
	{
        using (bBox1 = new Jalranix.PrilavelGeometry.PrilavelBoundingBoxUV())
        using (bBox2 = new Jalranix.PrilavelGeometry.PrilavelBoundingBoxUV())
		{
			for	(int i = 0; i < mRings.Count - 1;	i++)
			{
				DrxGeRing r1 = mRings[i];
				if	(r1 != null)
				{
					bBox1.reset();
					r1.getBox(bBox1);

					bool bRemoveRing = false;
					for	(int j = i + 1;	j < mRings.Count;	j++)
					{
						DrxGeRing r2 = mRings[j];
						if	(r2 != null)
						{
							bBox2.reset();
							r2.getBox(bBox2);
							// check two rings map to each other.
							if	 (bBox1.intersect(bBox2) )
							{
								List<DrxGeRing> uRings = r1.unionWith(r2);
								if	(uRings != null)
								{
									// Only a union that gives exactly one ring is taken; two or
									// more results mean the rings did not truly merge, so the
									// partial results are disposed and both rings stay.
									if	(uRings.Count != 1)
									{
										for	(int k = uRings.Count - 1; k >= 0; k--)
										{
											if	(uRings[k] != null)
											{
												uRings[k].Dispose();
												uRings[k] = null;
											}
										}
									}
									else
									{
										if	(uRings[0] != null)
										{
											r1.Dispose();
											r2.Dispose();
											r1 = uRings[0];
											r1.joinCollinearSegments(false);
											bBox1.reset();
											r1.getBox(bBox1);
											// The merged ring takes slot i and j is removed; j--
											// revisits the ring that moved into slot j.
											mRings[i] = r1;
											mRings.RemoveAt(j);
											j--;
											bRemoveRing = true;
										}
									}
								}
							}
						}
					}
					// i-- runs slot i again so the grown ring is tested against all later rings
					// once more.
					if	(bRemoveRing)
						i--;
				}
			}
		}
	}

	p1 = new DrxGeProfile();
	// Splits the rings into the first and the rest so a single union call merges them all. p1 and
	// p2 take the ring objects themselves, and addRing drops near-zero-area rings.
	p1.addRing(mRings[0]);

	p2 = new DrxGeProfile();
	for	(int	i=1;	i<mRings.Count;	i++) 
	{
		p2.addRing(mRings[i]);
	}

	DrxGeProfile p = p1.unionWith(p2);

	// Cleared before the transfer so the union result replaces the old rings instead of being
	// appended.
	mRings.Clear();
	transferRingsFrom(ref p);

	if	(p1 != null)
		p1.Dispose();
	if	(p2 != null)
		p2.Dispose();
	if	(p != null)
		p.Dispose();
}

public void uniteAllRings2() 
{
	if	(mRings.Count	<	2) 
	{
		return;
	}
	DrxGeProfile	p1;
	DrxGeProfile	p2;

	for	(int	i=0;	i<mRings.Count;	i++) 
	{
		mRings[i].IsVoid = false;
		for	(int	j=0;	j<i;	j++) 
		{
			// Exact duplicates of an earlier ring are removed and disposed; j = i ends the inner
			// loop for that slot.
			if	(mRings[i].isEqual(mRings[j])) 
			{
				DrxGeRing	temp = mRings[i];
				mRings.RemoveAt(i);
				i--;
				if	(temp != null)
					temp.Dispose();
				j = i;
			}
		}
	}

	Jalranix.PrilavelGeometry.PrilavelBoundingBoxUV	bBox1 = null, bBox2 = null;

	if	(mRings.Count > 10)
	{
        using (bBox1 = new Jalranix.PrilavelGeometry.PrilavelBoundingBoxUV())
        using (bBox2 = new Jalranix.PrilavelGeometry.PrilavelBoundingBoxUV())
		{
			for	(int i = 0; i < mRings.Count - 1;	i++)
			{
				DrxGeRing r1 = mRings[i];
				if	(r1 != null)
				{
					bBox1.reset();
					r1.getBox(bBox1);

					bool bRemoveRing = false;
					for	(int j = i + 1;	j < mRings.Count;	j++)
					{
						DrxGeRing r2 = mRings[j];
						if	(r2 != null)
						{
							bBox2.reset();
							r2.getBox(bBox2);
							// check two rings map to each other.
							if	 (bBox1.intersect(bBox2) )
							{
								List<DrxGeRing> uRings = r1.unionWith(r2);
								if	(uRings != null)
								{
									if	(uRings.Count != 1)
									{
										for	(int k = uRings.Count - 1; k >= 0; k--)
										{
											if	(uRings[k] != null)
											{
												uRings[k].Dispose();
												uRings[k] = null;
											}
										}
									}
									else
									{
										if	(uRings[0] != null)
										{
											r1.Dispose();
											r2.Dispose();
											r1 = uRings[0];
											r1.joinCollinearSegments(false);
											bBox1.reset();
											r1.getBox(bBox1);
											mRings[i] = r1;
											mRings.RemoveAt(j);
											j--;
											bRemoveRing = true;
										}
									}
								}
							}
						}
					}
					if	(bRemoveRing)
						i--;
				}
			}
		}
	}

	p1 = new DrxGeProfile();
	p1.addRing(mRings[0]);

	p2 = new DrxGeProfile();
	for	(int	i=1;	i<mRings.Count;	i++) 
	{
	    int ringIndexToContainNewRing = -1;

	    // Looks for the smallest ring in p1 that holds this ring with no collinear overlapping
	    // edge; such a ring nests inside it as the opposite kind (solid in a hole, hole in a
	    // solid) and is not merged.
	    for (int j = 0; j < p1.mRings.Count; ++j)
        {
            if (mRings[i].isContainedIn(p1.mRings[j]))
            {
                int iSegmentsCollinearWithContainerRingCount = 0;
                for (int segmentIndex = mRings[i].SegmentCount - 1; segmentIndex >= 0; --segmentIndex)
                {
                    if (p1.mRings[j].isCurveCollinearAndOverlapping(mRings[i], segmentIndex))
                    {
                        ++iSegmentsCollinearWithContainerRingCount;
                    }
                }

                if (iSegmentsCollinearWithContainerRingCount == 0)
                {
                    if (ringIndexToContainNewRing < 0)
                        ringIndexToContainNewRing = j;
                    else
                    {
                        // When several rings contain it, the smallest one by area is kept as the
                        // direct parent.
                        ringIndexToContainNewRing = DrxUtilDb.isSmaller(p1.mRings[j].Area, p1.mRings[ringIndexToContainNewRing].Area) ? j : ringIndexToContainNewRing;
                    }
                }
            }
        }

	    if (ringIndexToContainNewRing >= 0)
	    {
	        mRings[i].IsVoid = !p1.mRings[ringIndexToContainNewRing].IsVoid;
	        p1.addRing(mRings[i]);
	    }
	    else
        {
            p2.addRing(mRings[i]);
        }

    }

	DrxGeProfile p;

	p = p1.unionWith(p2);

	mRings.Clear();
	transferRingsFrom(ref p);

	if	(p1 != null)
		p1.Dispose();
	if	(p2 != null)
		p2.Dispose();
	if	(p != null)
		p.Dispose();
}

		/// <summary>
		/// This function stretches this profile along, it uses a single largest/middle curve for that.
		/// </summary>
		/// <param name="dist">Distance in feet</param>
		public void stretchProfile(double dist)
		{
			// Collinear segments are joined first so the middle curve is picked from whole edges.
			joinCollinearSegments(false);
			Curve curve = getMiddleCurve();

			if (curve != null)
			{
				stretchAlongCurve(curve, dist);
			}
		}

		/// <summary>
		/// This function stretches this profile along a given curve.
		/// </summary>
		/// <param name="curve">Any Revit curve object</param>
		/// <param name="dist">Distance in feet</param>
		public void stretchAlongCurve(Curve curve, double dist)
		{
			if (curve == null)
				return;

			foreach (DrxGeRing oRing in mRings)
				oRing.stretchAlongCurve(curve, dist);
		}

		/// <summary>
		/// This function stretches this profile in order to make it equal in length to a given length.
		/// </summary>
		/// <param name="curve">Any Revit curve object</param>
		public void stretchProfileToCurve(Curve curve)
		{
			if (curve == null)
				return;

			foreach (DrxGeRing oRing in mRings)
				oRing.stretchToCurve(curve);
		}
		/// <summary>
		/// This function stretches this profile in order to make it equal in length to a given profile.
		/// </summary>
		/// <param name="profile">A DrxGeProfile object</param>
		public void stretchProfileToProfile(DrxGeProfile profile)
		{
			if (profile == null)
				return;
			joinCollinearSegments(false);
			Curve curve = profile.getMiddleCurve();
			if (curve != null)
			{
				stretchProfileToCurve(curve);
			}
		}

		/// <summary>
		/// This function translates this profile by a given vector.
		/// </summary>
		/// <param name="vector">new Revit UV with a vector</param>
		public void translateBy(UV vector)
		{
			if (vector == null)
				return;

			foreach (DrxGeRing oRing in mRings)
				oRing.translateBy(vector);
		}

		/// <summary>
		/// This function rotates this profile CCW by a given angle.
		/// </summary>
		/// <param name="angle">Rotation angle</param>
		public void rotateBy(double angle)
		{
			// Each ring turns about its own centroid, so the rings do not keep their positions
			// relative to each other; use the overload with a center to turn the whole profile.
			foreach (DrxGeRing oRing in mRings)
				oRing.rotateBy(oRing.Centroid, angle);
		}

		/// <summary>
		/// This function rotates this profile CCW by a given angle.
		/// </summary>
		/// <param name="center">The center of rotation</param>
		/// <param name="angle">Rotation angle</param>
		public void rotateBy(UV center, double angle)
		{
			if (center == null)
				return;

			foreach (DrxGeRing oRing in mRings)
				oRing.rotateBy(center, angle);
		}

		/// <summary>
		/// This function transforms this profile by a given Revit transform.
		/// </summary>
		/// <param name="transf">The Revit transformation</param>
		public void transformBy(Transform transf)
		{
			if (transf == null)
				return;

			foreach (DrxGeRing oRing in mRings)
				oRing.transformBy(transf);
		}

		/// <summary>
		/// Existing output profiles are emptied without disposing their rings. Solid pieces are
		/// added on their side; hole pieces are turned solid and subtracted from what is already on
		/// that side, so the solid rings must come before their holes in mRings.
		/// </summary>
		public void split(Line line, ref DrxGeProfile profileLeft, ref DrxGeProfile profileRight)
		{
			List<DrxGeRing> rings_left = null;
			List<DrxGeRing> rings_right = null;

			if (line == null)
				return;
			if (profileLeft == null)
				profileLeft = new DrxGeProfile();
			else
				profileLeft.mRings.Clear();

			if (profileRight == null)
				profileRight = new DrxGeProfile();
			else
				profileRight.mRings.Clear();

			foreach (DrxGeRing r in mRings)
			{
				bool	isVoid = r.IsVoid;
				rings_left = null;
				rings_right = null;
				
				r.split(line, ref rings_left, ref rings_right);
				
				foreach (DrxGeRing ring in rings_left)
				{
					if (isVoid)
					{
						DrxGeProfile	tempProfile = new DrxGeProfile();
						ring.IsVoid = false;
						tempProfile.addRing(ring);

						profileLeft.subtractProfile2(tempProfile);
					}
					else
						profileLeft.addRing(ring);
				}

				foreach (DrxGeRing ring in rings_right)
				{
					if (isVoid)
					{
						DrxGeProfile	tempProfile = new DrxGeProfile();
						ring.IsVoid = false;
						tempProfile.addRing(ring);

						profileRight.subtractProfile2(tempProfile);
					}
					else
						profileRight.addRing(ring);
				}
			}
		}

		public double distanceFromPointToProfile(UV point)
		{
			// Gives Double.MaxValue when there are no rings.
			double minDist = Double.MaxValue;

			foreach (DrxGeRing ring in mRings)
			{
				double ringDist = ring.distanceFromPointToRing(point);
				if (ringDist < minDist)
					minDist = ringDist;
			}

			return minDist;
		}

		/// <summary>
		/// This function return a distance from a point on a XY-plane to a nearest curve in a profle.
		/// </summary>
		/// <param name="point">A Revit XYZ object</param>
		/// <returns>A double value, a distance in feet.</returns>
		public double distanceFromPointToProfile(XYZ point)
		{
			return distanceFromPointToProfile(DrxUtil.XYZtoUV(point));
		}

		/// <summary>
		/// This function makes all exterior rings non-void.
		/// </summary>
		/// <returns>ResultStatus value</returns>
		public ResultStatus makeAllExteriorRingsNonVoid()
		{
			// Every ring is first made solid; a ring inside any other ring then becomes a hole.
			// Nesting deeper than one level is not told apart, so an island inside a hole is also
			// a hole.
			Dictionary<int, bool> interiorLookupTable = new Dictionary<int, bool>();

			if (mRings.Count < 2)
			{
				if (mRings.Count == 1 && mRings[0].IsVoid == true)
				{
					mRings[0].IsVoid = false;
				}

				return ResultStatus.kOk;
			}

			for (int i = 0; i < mRings.Count; i++)
			{
				if (mRings[i].IsVoid == true)
					mRings[i].IsVoid = false;
				interiorLookupTable.Add(i, true);
			}

			for (int i = 0; i < mRings.Count; i++)
			{
				for (int j = 0; j < mRings.Count; j++)
				{
					if (i != j)
						if (mRings[i].isInsideOf(mRings[j]))
						{
							interiorLookupTable[i] = false;
							// Setting j to Count ends the inner loop after the first ring that
							// contains it.
							j = mRings.Count;
						}
				}
			}

			for (int i = 0; i < mRings.Count; i++)
			{
				if (!interiorLookupTable[i])
					mRings[i].IsVoid = true;
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// This function removes interior rings, it is used for invalid topologies.
		/// </summary>
		/// <returns>ResultStatus value</returns>
		public ResultStatus removeInteriorRings()
		{
			DrxGeProfile oTempProfile = null;
			oTempProfile = getOuterContour();
			if (oTempProfile != null && oTempProfile.mRings.Count > 0)
			{
				mRings.Clear();
				this.transferRingsFrom(ref oTempProfile);
			}
			else
			{
				// Fallback used when getOuterContour gives nothing: drop every ring that lies
				// inside another. When the removed index k is below i, i steps back so it still
				// points at the same ring.
				for (int i = 0, j = 0; i < mRings.Count; i++)
				{
					for (int k = 0; k < mRings.Count; k++)
					{
						if (i == k)
							continue;

						DrxGeRing ring = mRings[i];
						if (mRings[k].isInsideOf(ring))
						{
							mRings.RemoveAt(k);
							j = (k < i) ? 1 : 0;
							
							i -= j;
							k--;
						}
					}
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// This function align rings closer.
		/// </summary>
		public void fixNearbyRings()
		{
			int i, j;
			int iSize = mRings.Count;
			// iSize is read once because alignTo leaves the ring count unchanged. Every later ring
			// is snapped to each earlier one, so later rings move and the first never does.
			for (i = 0; i < iSize; i++)
			{
				DrxGeRing r1 = mRings[i];
				for (j = i + 1; j < iSize; j++)
				{
					mRings[j].alignTo(r1);
				}
			}
		}

		/// <summary>
		/// This function offsets this profile rings and make a new profile of inside placed rings.
		/// </summary>
		/// <param name="dOffset">The offset from inner side of this profile</param>
		/// <param name="profile">A reference to the new profile</param>
		/// <param name="bOffsetSignSameForAllRings">A bool flag, default: true</param>
		/// <returns>ResultStatus value</returns>
		public ResultStatus offset(double dOffset, ref DrxGeProfile profile, bool bOffsetSignSameForAllRings)
		{
			int iSize;
			int i;

			DrxGeRing ring = null;

			if (DrxUtilDb.compare(dOffset, 0) == CompareStatus.kEquals)
				return ResultStatus.kInvalidData;

			if (mRings.Count == 0)
				return ResultStatus.kInvalidData;

			profile = new DrxGeProfile();
			iSize = mRings.Count;
			for (i = 0; i < iSize; i++)
			{
				ring = null;
				// With the flag false, ring 0 is offset with the given sign and every later ring
				// with the opposite sign.
				if (i == 1 && !bOffsetSignSameForAllRings)
				{
					dOffset = dOffset * -1;
				}

				// On any failure the output is emptied and the status is OperationFailed; a ring
				// with near-zero area after the offset also counts as a failure.
				if (mRings[i].offset(dOffset, ref ring) != ResultStatus.kOk)
				{
					profile.mRings.Clear();
					return ResultStatus.kFail;
				}

				if (profile.addRing(ring) != ResultStatus.kOk)
				{
					profile.mRings.Clear();
					return ResultStatus.kFail;
				}
			}
			return ResultStatus.kOk;
		}

		public ResultStatus offset(double dOffset, ref DrxGeProfile profile)
		{
			return offset(dOffset, ref profile, true);
		}

		/// <summary>
		/// This function makes a collection copy of Revit curves by a given profile.
		/// </summary>
		/// <param name="arr">A pointer to a Revit CurveArrArray object</param>
		/// <returns>ResultStatus value</returns>
		public ResultStatus getCurves(CurveArrArray arr)
		{
			int i;
			int iSize;
			CurveArray curves;
			DrxGeRing ring;

			if (arr == null)
				return ResultStatus.kInvalidInput;

			iSize = mRings.Count;
			for (i = 0; i < iSize; i++)
			{
				ring = mRings[i];
				if (ring != null)
				{
					curves = new CurveArray();
					if (curves != null)
					{
						ring.getCurves(curves);
						arr.Append(curves);
					}
				}
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// This function returns height and width of this profile.
		/// </summary>
		/// <param name="verticalAxis">A Revit XYZ object, that represents a vertical axis of an object</param>
		/// <param name="dHeight">A reference to a double variable, height is saved here.</param>
		/// <param name="dWidth">A reference to a double variable, width is saved here.</param>
		/// <returns>ResultStatus value</returns>
		public ResultStatus getHeightAndWidth(XYZ verticalAxis, ref double dHeight, ref double dWidth)
		{
			Jalranix.PrilavelGeometry.PrilavelBoundingBoxUV box = new Jalranix.PrilavelGeometry.PrilavelBoundingBoxUV();
			if (verticalAxis == null)
				return ResultStatus.kInvalidInput;

			if (box == null)
				return ResultStatus.kInvalidInput;

			// The box is turned so verticalAxis lines up with +Y; V length then gives height along
			// that axis and U length gives width.
			box.Transform = Transform.CreateRotationAtPoint(XYZ.BasisZ, verticalAxis.AngleOnPlaneTo(XYZ.BasisY, XYZ.BasisZ), XYZ.Zero);

			getBox(box);

			dHeight = box.LengthV;
			dWidth = box.LengthU;
			return ResultStatus.kOk;
		}

		public ResultStatus getDepthWidthDiameter(XYZ orientation, ref double dDepth, ref double dWidth, ref double dDiameter)
		{
			ResultStatus rs = getHeightAndWidth(orientation, ref dDepth, ref dWidth);
			dDiameter = 0.0;
			// A single circular ring reports the value from isCircle doubled as its diameter and
			// zero depth and width; the status is still the one from getHeightAndWidth.
			if (mRings.Count == 1 && mRings[0].isCircle(ref dDiameter))
			{
				dDiameter = dDiameter * 2.0;
				dWidth = 0.0;
				dDepth = 0.0;
				return rs;
			}
			else
				return rs;
		}

		/// <summary>
		/// This function return a orientation of this profile
		/// </summary>
		/// <returns>Revit XYZ object</returns>
		public XYZ getOrientation()
		{
			// Orientation comes from the first ring only; an empty profile gives +Y.
			if (mRings.Count > 0)
				return mRings[0].getOrientation();
			return XYZ.BasisY;
		}

		public unsafe bool isSelfIntersecting()
		{
			// Only the first ring is tested.
			if (mRings.Count > 0 && mRings[0] != null && mRings[0].Segments != null)
				return (NativeGeometry.isContourSelfIntersecting((contour2d*)mRings[0].Segments) == 1);
			else
				return false;
		}

		public ResultStatus validateSelfIntersecting2()
		{
			List<DrxGeRing> newRings = new List<DrxGeRing>();
			List<DrxGeRing> oTempRings = new List<DrxGeRing>();
			DrxGeRing oRing = null;

			// Runs backwards so RemoveAt does not shift rings not yet visited. Valid pieces are
			// gathered and appended at the end so they are not checked again in this pass.
			for (int i = mRings.Count - 1; i >= 0; --i)
			{
				oRing = mRings[i];
				if (oRing == null) continue;

				if (!oRing.isSelfIntersecting())
					continue;

				oRing.extractValidRingsFromSelfIntersecting(ref oTempRings);
				if (oTempRings.Count == 0)
					continue;

				foreach (DrxGeRing ring1 in oTempRings)
				{
					if (ring1 == null)
						continue;

					newRings.Add(ring1);
				}

				oTempRings.Clear();
				mRings.RemoveAt(i);
				oRing.Dispose();

			}


			foreach (DrxGeRing ring in newRings)
			{
				if (ring == null)
					continue;

				mRings.Add(ring);
			}

			return ResultStatus.kOk;
		}

		public void untessellate()
		{
			foreach (DrxGeRing oRing in mRings)
				oRing.untessellate();
		}

		/// <summary>
		/// Shared static instance; disposing it or adding rings to it affects every user.
		/// </summary>
		public static DrxGeProfile mDefaultData = new DrxGeProfile();

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// free managed resources
				CleanUp();
			}
		}


		#region IDisposable Members

		/// <summary>
		/// Releases all rings held by this profile.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion


	}
}
