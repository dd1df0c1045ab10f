/*
 * Computes railing quantities. registerData files an instance under kBbiRailings.
 * runAlgorithmStandard builds one record per railing id in the calculation context and sets its
 * element count. It computes quantities from geometry for family instances and from the element
 * otherwise, then lets Module1 handle floor-hosted railings before adding the record. Finally it
 * updates the new list against the previous calculation's railings.
 */
using System;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Autodesk.Revit.DB;
using Jalranix.BrxUtils;
using System.Runtime.InteropServices;

namespace Jalranix.BrxDataManagers
{
	public class BrxAlgorithmRailing : BrxAlgorithmStandard
	{

		public override object createNew(NewDataType newDataType)
		{
			return new BrxAlgorithmRailing();
		}

		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData == null || registerContextData.Type != BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
				if (cacheAlgorithmData != null)
				{
					cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiRailings, new BrxAlgorithmRailing());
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

		/// <summary>
		/// base.init runs first, then one outer step is set for the makeStep call at the end of the
		/// run.
		/// </summary>
		public override ResultStatus init()
		{
			base.init();
			mStepNumber = 1;
			return ResultStatus.kOk;
		}

		public override ResultStatus runAlgorithmStandard()
		{
			BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
			BrxBuildingBookCalculationTypeData currentCalculationType = calculationContextData.CurrentCalculationType;
			BrxElementIdArray railingIds = calculationContextData.RailingIds;
			// An empty id list returns kOk without a progress bar or an update of the old list.
			if (railingIds.Count == 0)
			{
				return ResultStatus.kOk;
			}
			base.resetProgressBar2(railingIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeRailings));
			// The previous calculation's railings are captured before the loop for the update at
			// the end.
			BrxQuantityDataArray railings = calculationContextData.OldCalculationType.BuildingData.Railings;
			for (int i = 0; i < railingIds.Size; i++)
			{
				base.makeStep2();
				Element element = railingIds.getElementAt(i);
				// Missing elements and elements without a type are skipped, but the step has
				// already counted.
				if (element == null || element.GetTypeId() == ElementId.InvalidElementId)
				{
					continue;
				}
				BrxRailingData brxRailingData = BrxAlgorithmUtils.createRailingData(i, element, currentCalculationType);
				if (brxRailingData == null)
				{
					continue;
				}
				// The geometry instance count replaces the record's count only when it is
				// positive. Three instances give 3, while 0 keeps the count set at creation; field
				// 7 stores the final value either way.
				int elementGeometryInstanceCountFirstDepthLevel = BrxUtil.getElementGeometryInstanceCountFirstDepthLevel(element);
				if (elementGeometryInstanceCountFirstDepthLevel > 0)
				{
					brxRailingData.ElementCount = elementGeometryInstanceCountFirstDepthLevel;
				}
				brxRailingData.setFieldValue(7, brxRailingData.ElementCount);
				// Family instances get quantities from their geometry, and every other railing
				// element uses the element-based computation.
				if (element is FamilyInstance familyInstance)
				{
					Module1.computeRailingQuantitiesFromGeometry(familyInstance, brxRailingData);
				}
				else
				{
					Module1.computeRailingQuantities(element, brxRailingData);
				}
				// The cast gives null for elements that are not Railing objects.
				Module1.registerFloorHostedRailing(railingIds, calculationContextData, currentCalculationType, element as Autodesk.Revit.DB.Architecture.Railing, brxRailingData);
				currentCalculationType.BuildingData.addQuantityData(EElementCategory.kRailings, brxRailingData);
			}
			using BrxPropertiesContext brxPropertiesContext = new BrxPropertiesContext();
			brxPropertiesContext.ExtraData = calculationContextData.PropertyValueBackupArray;
			calculationContextData.CurrentCalculationType.BuildingData.Railings.update(railings, brxPropertiesContext);
			base.completeProgressBar2();
			base.makeStep();
			return ResultStatus.kOk;
		}
	}
}
