/*
 * Walks a ring's native segment list as a linked list. MoveNext reads the segment count on its
 * first step, starts at the ring's Segments head, and then follows the next pointer stored in each
 * node. Current wraps the present node and indices in a new BrxGeRingSegment on every access.
 * Reset returns to the position before the first node, so the count is read again on the next
 * step.
 */
namespace Jalranix.BrxGeometry {
using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

public class BrxGeRingSegmentIterator : IEnumerator, IDisposable
{
	private int mnRingIndex;
	private int mnSegmentIndex;
	private int mnSegmentCount;
	private unsafe contour2d* mSegment;
	private BrxGeRing mRing;

	// Constructors 
	public unsafe BrxGeRingSegmentIterator(BrxGeRing ring, int ringIndex)
	{
		this.mRing = ring;
		this.mSegment = null;
		this.mnRingIndex = ringIndex;
		// -1 means positioned before the first segment.
		this.mnSegmentIndex = -1;
	}

	private void cleanUp()
	{
	}

	public virtual unsafe Object Current
	{
		get
		{
			// A fresh object is built on each read, so two reads of Current are not the same
			// instance.
			BrxGeRingSegment ret = new BrxGeRingSegment();
			if (ret == null)
				return null;

			ret.Ring = this.mRing;
			ret.Segment = this.mSegment;
			ret.RingIndex = this.mnRingIndex;
			ret.SegmentIndex = this.mnSegmentIndex;

			return ret;
		}
	}

	[return:MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool MoveNext()
	{
		BrxGeRing ring = this.mRing;
		if (ring == null)
			return false;

		// The count is cached on the first step only; later steps use the stored value.
		if (this.mnSegmentIndex == -1)
			this.mnSegmentCount = this.mRing.SegmentCount;

		int count = this.mnSegmentCount;
		if (count > 0)
		{
			int index = this.mnSegmentIndex;
			// With count 3, the steps yield indices 0, 1 and 2. The fourth step moves to index 3
			// and returns true only if that link is non-null. The fifth returns false.
			if (index < count)
			{
				int nextIndex = index + 1;
				this.mnSegmentIndex = nextIndex;
				if (nextIndex == 0)
					this.mSegment = (contour2d*)(this.mRing.Segments);
				else
					this.mSegment = (contour2d*)(*(long*)this.mSegment);
				if (this.mSegment != null)
					return true;
			}
		}
		return false;
	}

	public virtual  unsafe void Reset()
    {
        // Resetting the index to -1 makes the next MoveNext start from the head and read
        // SegmentCount again.
        mnSegmentIndex = -1;
        mSegment = null;
    }

    public int RingIndex { get { return mnRingIndex; } set { mnRingIndex = value;} }

	public int SegmentIndex { get { return mnSegmentIndex; } set { mnSegmentIndex = value; } }

	public BrxGeRing Ring { get { return mRing; } set { mRing = value; } }

  ////////////////
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bO)
  {
    if (bO)
      this.cleanUp();
  }
public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

}

}
