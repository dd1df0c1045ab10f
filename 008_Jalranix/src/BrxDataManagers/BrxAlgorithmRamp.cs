using System;
using System.Collections.Generic;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Autodesk.Revit.DB;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
	public class BrxAlgorithmRamp : BrxAlgorithmStandard
	{

		public override object createNew(NewDataType newDataType)
		{
			return new BrxAlgorithmRamp();
		}

		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData == null || registerContextData.Type != BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
				if (cacheAlgorithmData != null)
				{
					cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiRamp, (BrxAlgorithm)new BrxAlgorithmRamp());
				}
			}
			else
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		public override ResultStatus init()
		{
			base.init();
			mStepNumber = 1;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// The ramp lookups below are built once for all ramps before the loop: components per
		/// ramp, then boundaries and related ids from those components.
		/// </summary>
		public override ResultStatus runAlgorithmStandard()
		{
			BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
			BrxBuildingBookCalculationTypeData currentCalculationType = calculationContextData.CurrentCalculationType;
			BrxElementIdArray rampIds = calculationContextData.RampIds;
			if (rampIds.Count == 0)
			{
				return ResultStatus.kOk;
			}
			base.resetProgressBar2(rampIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeRamps));
			BrxQuantityDataArray ramps = calculationContextData.OldCalculationType.BuildingData.Ramps;
			Dictionary<ElementId, System.Collections.Generic.ICollection<ElementId>> dictionary = Module1.deleteRampsTemporarily(rampIds);
			Dictionary<ElementId, CurveArray> dictionary2 = BrxAlgorithmUtils.computeRampBoundaries(dictionary);
			Dictionary<ElementId, System.Collections.Generic.ICollection<ElementId>> dictionary3 = Module1.getAssociatedRailings(dictionary);
			Options geometryOptions = BrxBodyManager.instance().getGeometryOptions();
			for (int i = 0; i < rampIds.Size; i++)
			{
				// The step comes first so that ramps that fail still advance the progress bar.
				base.makeStep2();
				rampIds.getElementIdAt(i);
				Element elementAt = rampIds.getElementAt(i);
				BrxRampData brxRampData = BrxAlgorithmUtils.createRampData(i, elementAt, currentCalculationType);
				// A ramp is added only when its data exists and its geometry computed; properties
				// are not computed for failed ramps.
				if (brxRampData != null && Module1.computeRampQuantities(elementAt, dictionary2, geometryOptions, brxRampData))
				{
					Module1.computeRampSubcomponents(elementAt, dictionary3, calculationContextData, rampIds, brxRampData);
					currentCalculationType.BuildingData.addQuantityData(EElementCategory.kRamps, (BrxQuantityElementBaseData)brxRampData);
				}
			}
			using BrxPropertiesContext brxPropertiesContext = new BrxPropertiesContext();
			brxPropertiesContext.ExtraData = calculationContextData.PropertyValueBackupArray;
			// Like railings, the merge status is discarded and kOk is returned.
			calculationContextData.CurrentCalculationType.BuildingData.Ramps.update(ramps, brxPropertiesContext);
			base.completeProgressBar2();
			base.makeStep();
			return ResultStatus.kOk;
		}
	}
}
