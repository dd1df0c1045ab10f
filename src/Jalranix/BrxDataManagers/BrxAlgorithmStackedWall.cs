/*
 * Adds a stacked-wall building-book algorithm to the BrxAlgorithmStandard framework under the
 * kBbiStackedWall key, with no state of its own. registerData either raises the priority of a
 * kRegisterData context or places a new instance in the algorithm cache. createNew produces
 * further instances for the framework. init and end make only small changes to the base behaviour,
 * and disposal releases nothing locally before delegating to the base.
 */
using System;
using System.Windows.Forms;

using Autodesk.Revit.DB;

using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;

//*****************************************************
// class BrxAlgorithmStackedWall
//*****************************************************
namespace Jalranix.BrxDataManagers
{
	public class BrxAlgorithmStackedWall : BrxAlgorithmStandard
	{
		//*****************************************************
		// Constructor. 
		//*****************************************************
		public BrxAlgorithmStackedWall()
		{
		}

		//*****************************************************
		// releaseUnmanagedResources. 
		//*****************************************************
		private void releaseUnmanagedResources()
		{
		}
		//*****************************************************
		// createNew
		//*****************************************************
		public override object createNew(NewDataType newDataType)
		{
			return new BrxAlgorithmStackedWall();
		}
		//*****************************************************
		// Register your data type and algorithm to cache. 
		//*****************************************************
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			// A non-null kRegisterData context just takes the kAlgorithm priority and returns. Any
			// other case registers a new instance, but only if the cache manager returns algorithm
			// data.
			if (registerContextData != null)
			{
				if (registerContextData.Type == BrxRegisterContextData.EType.kRegisterData)
				{
					registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
					return;
				}
			}
			BrxCacheAlgorithmData brxCacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
			if (brxCacheAlgorithmData != null)
			{
				brxCacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiStackedWall, new BrxAlgorithmStackedWall());
			}
		}
		//*****************************************************
		// Init. 
		//*****************************************************
		public override ResultStatus init()
		{
			// base.init is not called here. The override only sets the step number to 1.
			this.mStepNumber = 1; 
			return ResultStatus.kOk;
		}
		//*****************************************************
		// End. 
		//*****************************************************
		public override ResultStatus end()
		{
			// The base status is ignored, so this always returns kOk.
			base.end();
			return ResultStatus.kOk;
		}
		//*****************************************************
		// Dispose. 
		//*****************************************************
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The finally block guarantees base.Dispose(true) runs even if the local release
				// throws.
				try
				{
					releaseUnmanagedResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
