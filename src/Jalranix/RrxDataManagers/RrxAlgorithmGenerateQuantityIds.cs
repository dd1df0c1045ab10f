/*
 * Runs the quantity ID generation step. init sizes the progress by the manager's room boundary
 * segment count. run, inside a log scope, caches the open views, flushes the ID manager's tag data
 * and then restores the original view.
 */
using Jalranix.RrxDiagnosis;
using Jalranix.RrxEnums;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxDataManagers
{
	public class RrxAlgorithmGenerateQuantityIds : RrxAlgorithmStandard
	{
		public RrxAlgorithmGenerateQuantityIds()
		{
		}

		private void releaseResources()
		{
		}

		public override ResultStatus init()
		{
			mStepNumber = RrxRoomQuantityCalculationManager.instance().ProgressRoomBoundarySegmentNumber;
			return ResultStatus.kOk;
		}

		public override ResultStatus run()
		{
			ResultStatus result;
			using (new RrxLogWriter("RBI Generate Quantity Ids"))
			{
				RrxViewsManager.instance().cacheOpenViews();
				// The ID manager sees this algorithm only while flushTagData runs.
				RrxQuantityIdManager.instance().Algorithm = this;
				result = RrxQuantityIdManager.instance().flushTagData();
				RrxQuantityIdManager.instance().Algorithm = null;
				RrxViewsManager.instance().resetToOriginalView();
			}
			return result;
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
