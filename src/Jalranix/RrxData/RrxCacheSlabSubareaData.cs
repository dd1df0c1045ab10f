/*
 * Carries one slab subarea's box, wall body and body-touch data. On disposal only the box is
 * released, in a finally block after the empty releaseResources, so it is freed even if that step
 * throws.
 */
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxData
{
	public class RrxCacheSlabSubareaData : IDisposable
	{
		/// <summary>
		/// Creates the member containers.
		/// </summary>
		public RrxCacheSlabSubareaData()
		{
			mBox = new RrxCurveVectorBox();
		}

		public RrxArray mBodyTouchDataArray;

		public readonly RrxCurveVectorBox mBox;

		public RrxBody mWallBody;

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.releaseResources();
				}
				finally
				{
					this.mBox.Dispose();
				}
			}
		}

		private void releaseResources()
		{
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
