/*
 * Public-field record for one layer's wrap data: flags, width, function, and full, half and
 * half-cut geometry filled by other code. The constructor sets mExterior true and everything else
 * to false, zero, None or null.
 */
namespace Jalranix.BrxData;

using Jalranix.BrxGeometry;
using Autodesk.Revit.DB;
using System;
using System.Runtime.InteropServices;

public class BrxCacheLayerWrapData : IDisposable
{
	public bool mWraps;

	public bool mExterior;

	public double mWidth;

	public MaterialFunctionAssignment mFunction;

	public BrxGeProfile mProfile;

	public BrxSolid mSolid;

	public BrxGeProfile mHalfProfile;

	public BrxSolid mHalfSolid;

	public Curve mHalfCurve;

	public XYZ mHalfNormal;

	public BrxGeProfile mHalfCutProfile;

	public BrxSolid mHalfCutSolid;

	public CurveArray mHalfFillingProfile;

	public bool mHasNicheBack;

	public BrxCacheLayerWrapData()
	{
		this.mWraps = false;
		this.mExterior = true;
		this.mWidth = 0.0;
		this.mFunction = MaterialFunctionAssignment.None;
		this.mProfile = null;
		this.mSolid = null;
		this.mHalfProfile = null;
		this.mHalfSolid = null;
		this.mHalfCurve = null;
		this.mHalfNormal = null;
		this.mHalfCutProfile = null;
		this.mHalfCutSolid = null;
		this.mHalfFillingProfile = null;
		this.mHasNicheBack = false;
	}

	private void cleanup()
	{
	}

	/// <summary>
	/// Only the half geometry and mHasNicheBack are carried over, and the clone shares those
	/// objects with the source rather than copying them; mWraps, mExterior, mWidth, mFunction,
	/// mProfile, mSolid, mHalfProfile and mHalfCutProfile keep the constructor defaults.
	/// </summary>
	public BrxCacheLayerWrapData cloneWithGeometry()
	{
		return new BrxCacheLayerWrapData
		{
			mHalfSolid = this.mHalfSolid,
			mHalfCurve = this.mHalfCurve,
			mHalfNormal = this.mHalfNormal,
			mHalfCutSolid = this.mHalfCutSolid,
			mHalfFillingProfile = this.mHalfFillingProfile,
			mHasNicheBack = this.mHasNicheBack
		};
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			cleanup();
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
