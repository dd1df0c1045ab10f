using Jalranix.RrxDiagnosis;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxDataManagers
{
	public partial class RrxAlgorithmComputeRoomCircumference : RrxAlgorithmStandard
	{
		/// <summary>
		/// Tells which phase the circumference step is in; it starts with no computation.
		/// </summary>
		private enum EContext
		{
			kNoComputation,
			kComputeRoomCircumference,
			kCreateRoomQuantityIds
		}

		// The phase field (its declaration was lost with the decompiled class).
		private EContext mContext;

		public RrxAlgorithmComputeRoomCircumference()
		{
			mContext = RrxAlgorithmComputeRoomCircumference.EContext.kNoComputation;
		}

		private void releaseResources()
		{
		}

		public override ResultStatus end()
		{
			base.end();
			return ResultStatus.kOk;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					releaseResources();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
