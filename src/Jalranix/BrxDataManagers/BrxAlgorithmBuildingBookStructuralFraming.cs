/*
 * Puts a building-book algorithm on top of BrxAlgorithmStandard under the kBbiStructuralFraming
 * key. Its only state beyond the base is a layer-part counter. Registration does one of two
 * things: it raises the context's priority, or it stores a fresh instance in the algorithm cache.
 * createNew returns new instances the same way. init resets the step number and the counter before
 * a run, and disposal forwards to the base after an empty local release.
 */
using System;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;

//*****************************************************
// class BrxAlgorithmBuildingBookStructuralFraming
//*****************************************************
namespace Jalranix.BrxDataManagers
{
	public class BrxAlgorithmBuildingBookStructuralFraming : BrxAlgorithmStandard
	{
		/// <summary>
		/// Set to zero at construction and again in init, so every run starts with it at zero.
		/// Nothing in this class reads or advances it.
		/// </summary>
		protected int mLayerIndexParts;
		//*****************************************************
		// Constructor. 
		//*****************************************************
		public BrxAlgorithmBuildingBookStructuralFraming()
		{
			bool flag = false;
			// The flag becomes true only after the assignment succeeds. If construction throws,
			// the finally block still runs the base disposal for the half-built object.
			try
			{
				this.mLayerIndexParts = 0;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
				    base.Dispose(true);
				}
			}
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
			return new BrxAlgorithmBuildingBookStructuralFraming();
		}
		//*****************************************************
		// Register your data type and algorithm to cache. 
		//*****************************************************
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			// A kRegisterData context only gets its priority set, and the call returns. A null
			// context or any other type falls through and registers a new instance under
			// kBbiStructuralFraming. That registration is skipped when the cache manager has no
			// algorithm data.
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
				brxCacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiStructuralFraming, new BrxAlgorithmBuildingBookStructuralFraming());
			}
		}
		//*****************************************************
		// Init. 
		//*****************************************************
		public override ResultStatus init()
		{
			// init does not call base.init. It sets the step number to 1 and clears the counter
			// itself.
			this.mStepNumber = 1;
			this.mLayerIndexParts = 0; 
			return ResultStatus.kOk;
		}
		//*****************************************************
		// End. 
		//*****************************************************
		public override ResultStatus end()
		{
			// The base result is discarded, so this override reports kOk whatever the base
			// returns.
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
				// The local release runs first. The finally block keeps base disposal running even
				// if that release throws.
				try
				{
					this.releaseUnmanagedResources();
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
