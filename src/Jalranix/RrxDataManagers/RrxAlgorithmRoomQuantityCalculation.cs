/*
 * Top-level room quantity calculation that chains the individual steps. init creates and adds, in
 * this order, the algorithms for room element detection, circumference, wall surfaces, floor
 * surfaces, slab surfaces, furnishing objects, quantity IDs and schedule export. It then calls the
 * base init and opens the progress dialog with mStepNumber as the total. end runs the base end and
 * then tells the manager that the calculation is complete.
 */
using Jalranix.RrxDiagnosis;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxDataManagers
{
	public class RrxAlgorithmRoomQuantityCalculation : RrxAlgorithmStandard
	{
		/// <summary>
		/// Set by the static initializer, so one shared instance exists before any caller creates
		/// its own.
		/// </summary>
		public static RrxAlgorithmRoomQuantityCalculation mDefaultData = new RrxAlgorithmRoomQuantityCalculation();

		public RrxAlgorithmRoomQuantityCalculation()
		{
		}

		private void releaseResources()
		{
		}

		public override ResultStatus init()
		{
			// Each child is added only after it was constructed; a failure stops the chain with
			// kFail and skips base.init and the progress dialog.
			RrxAlgorithmDetectRoomElements rrxAlgorithmDetectRoomElements = new RrxAlgorithmDetectRoomElements();
			ResultStatus result;
			if (rrxAlgorithmDetectRoomElements == null)
			{
				result = ResultStatus.kFail;
			}
			else
			{
				base.addAlgorithm(rrxAlgorithmDetectRoomElements);
				RrxAlgorithmComputeRoomCircumference rrxAlgorithmComputeRoomCircumference = new RrxAlgorithmComputeRoomCircumference();
				if (rrxAlgorithmComputeRoomCircumference == null)
				{
					result = ResultStatus.kFail;
				}
				else
				{
					base.addAlgorithm(rrxAlgorithmComputeRoomCircumference);
					RrxAlgorithmComputeWallSurfaces rrxAlgorithmComputeWallSurfaces = new RrxAlgorithmComputeWallSurfaces();
					if (rrxAlgorithmComputeWallSurfaces == null)
					{
						result = ResultStatus.kFail;
					}
					else
					{
						base.addAlgorithm(rrxAlgorithmComputeWallSurfaces);
						RrxAlgorithmComputeFloorSurfaces rrxAlgorithmComputeFloorSurfaces = new RrxAlgorithmComputeFloorSurfaces();
						if (rrxAlgorithmComputeFloorSurfaces == null)
						{
							result = ResultStatus.kFail;
						}
						else
						{
							base.addAlgorithm(rrxAlgorithmComputeFloorSurfaces);
							RrxAlgorithmComputeSlabSurfaces rrxAlgorithmComputeSlabSurfaces = new RrxAlgorithmComputeSlabSurfaces();
							if (rrxAlgorithmComputeSlabSurfaces == null)
							{
								result = ResultStatus.kFail;
							}
							else
							{
								base.addAlgorithm(rrxAlgorithmComputeSlabSurfaces);
								RrxAlgorithmComputeFurnishingObjects rrxAlgorithmComputeFurnishingObjects = new RrxAlgorithmComputeFurnishingObjects();
								if (rrxAlgorithmComputeFurnishingObjects == null)
								{
									result = ResultStatus.kFail;
								}
								else
								{
									base.addAlgorithm(rrxAlgorithmComputeFurnishingObjects);
									RrxAlgorithmGenerateQuantityIds rrxAlgorithmGenerateQuantityIds = new RrxAlgorithmGenerateQuantityIds();
									if (rrxAlgorithmGenerateQuantityIds == null)
									{
										result = ResultStatus.kFail;
									}
									else
									{
										base.addAlgorithm(rrxAlgorithmGenerateQuantityIds);
										RrxAlgorithmExportToSchedule rrxAlgorithmExportToSchedule = new RrxAlgorithmExportToSchedule();
										if (rrxAlgorithmExportToSchedule == null)
										{
											result = ResultStatus.kFail;
										}
										else
										{
											base.addAlgorithm(rrxAlgorithmExportToSchedule);
											// base.init runs only after every child has been
											// added, and mStepNumber is read after it as the
											// progress dialog's total.
											base.init();
											RrxUiManager.instance().UpdateProgressDialog(false, null, 0, mStepNumber, 0);
											result = ResultStatus.kOk;
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		public override ResultStatus end()
		{
			// The manager is told that the calculation is complete only after the base end, and
			// kOk is returned regardless of either call's outcome.
			base.end();
			RrxRoomQuantityCalculationManager.instance().completeRoomQuantityCalculation();
			return ResultStatus.kOk;
		}

		/// <summary>
		/// With disposing false only the base is disposed. Otherwise the empty releaseResources
		/// runs and the base follows in a finally block.
		/// </summary>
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
