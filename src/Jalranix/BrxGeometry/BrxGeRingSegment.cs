/*
 * Describes one position inside a ring: the owning ring, its ring and segment indices, and a raw
 * pointer to that native node. BrxGeRingSegmentIterator.Current creates these objects. Dispose
 * only calls the empty cleanUp, so nothing native is freed here.
 */
namespace Jalranix.BrxGeometry {
using Autodesk.Revit.DB;
using System;
using System.Runtime.InteropServices;
using Jalranix.BrxUtils;

public class BrxGeRingSegment
    : IDisposable
{
	private BrxGeRing mRing;
	private int mnRingIndex;
	private int mnSegmentIndex;
	private unsafe contour2d* mSegment;
	private Curve mCurve;

	// Constructors 
	public unsafe BrxGeRingSegment()
	{
		// An index of -1 marks a value that has not been set; the iterator fills these in.
		this.mSegment = null;
		this.mnRingIndex = -1;
		this.mnSegmentIndex = -1;
		this.mCurve = null;
		this.mRing = null;
	}

	private void cleanUp()
	{
	}

    public int RingIndex
    {
        get { return mnRingIndex; }
        set { mnRingIndex = value; }
    }

	public int SegmentIndex 
    {
        get { return mnSegmentIndex; }
        set { mnSegmentIndex = value; }
    }

	/// <summary>
	/// Write-only; mCurve is never read in this class.
	/// </summary>
	public Curve Curve
    {
        set { mCurve = value; }
    }

	public BrxGeRing Ring 
    {
        get { return mRing; }
        set { mRing = value; }
    }

	/// <summary>
	/// A borrowed pointer into the ring's list; this object does not free it.
	/// </summary>
	public unsafe contour2d* Segment 
    {
        get { return mSegment; }
        set { mSegment = value; }
    }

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
