/*
 * Builds beam-system quantity data for the current building-book calculation. registerData adds an
 * instance to the algorithm cache. runAlgorithmStandard turns each beam-system id into a creation
 * record, then into quantity data that is added to the building data. Last, it updates the new
 * beam-system array against the previous calculation's array, using the property backup values.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;

using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Jalranix.BrxGeometry;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxData;

namespace Jalranix.BrxDataManagers {
	public class BrxAlgorithmBeamSystems : BrxAlgorithmStandard {

		public BrxAlgorithmBeamSystems() {
		}

		void destroy() {
		}
		
		public override object createNew(NewDataType newDataType) {
			return new BrxAlgorithmBeamSystems();
		}

		public override void registerData(BrxRegisterContextData registerContextData) {
			// A priority query only reports the algorithm priority. Any other context, null
			// included, registers a fresh instance under the beam-system algorithm type.
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority) {
				registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
				return;
			}
			else {
				BrxCacheAlgorithmData cacheAlgorithmData;
				cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
				if (cacheAlgorithmData != null) {
					cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiBeamSystem, new BrxAlgorithmBeamSystems());
				}
			}
		}

		public override ResultStatus init() {
			base.init();
			// One main step, matching the single makeStep call at the end of runAlgorithmStandard.
			mStepNumber = 1;
			return ResultStatus.kOk;
		}

		public override Jalranix.BrxEnums.ResultStatus end() {
			return base.end();
		}

		public override ResultStatus runAlgorithmStandard() {
			BrxBuildingBookCalculationContextData calcContext;
			calcContext = BrxBuildingBookManager.instance().CalculationContextData;
			BrxBuildingBookCalculationTypeData calcType = calcContext.CurrentCalculationType;
			BrxElementIdArray beamSystemIds;
			beamSystemIds = calcContext.BeamSystemIds;
			// With no beam systems the method returns before the progress bar is reset or the old
			// array is read.
			if (beamSystemIds.Size <= 0) {
				return ResultStatus.kOk;
			}
			resetProgressBar2(beamSystemIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeStructuralFrames));
			// Read before new data is added, so the update below can compare against the previous
			// calculation's beam systems.
			BrxQuantityDataArray oldBeamSystems = calcContext.OldCalculationType.BuildingData.BeamSystems;

			int i;
			for (i = 0; i < beamSystemIds.Size; i += 1) {
				// The secondary bar advances once per id, even when the element is not a
				// BeamSystem and is skipped.
				makeStep2();
				BrxBeamSystemUtils.beamSystemCreationData_t beamSystemData = new BrxBeamSystemUtils.beamSystemCreationData_t();
				Autodesk.Revit.DB.BeamSystem beamSystem = beamSystemIds.getElementAt(i) as Autodesk.Revit.DB.BeamSystem;
				beamSystemData.BeamSys = beamSystem;
				if (beamSystem != null) {
					beamSystemData.Index = i + 1;
					beamSystemData.BeamSysId = beamSystemIds.getElementIdAt(i);
					beamSystemData.BeamSysElementType = BrxElementId.getElement(beamSystemData.BeamSys.GetTypeId());
					beamSystemData.ComponentBeams = beamSystemData.BeamSys.GetBeamIds();
					Module1.computeBeamSystemDimensions(calcContext, ref beamSystemData);
					BrxQuantityElementBaseData beamSystemQuantityData;
					// A null result leaves this element out of the building data.
					beamSystemQuantityData = BrxAlgorithmUtils.createBeamSystemData(calcContext, ref beamSystemData, beamSystemIds);
					if (beamSystemQuantityData != null) {
						calcContext.CurrentCalculationType.BuildingData.addQuantityData(EElementCategory.kBeamSystems, beamSystemQuantityData);
					}
				}
			}
			BrxPropertiesContext propertiesContext;
			propertiesContext = null;
			try {
				propertiesContext = new BrxPropertiesContext();
				propertiesContext.ExtraData = calcContext.PropertyValueBackupArray;
				// Runs once, after all elements are added. ExtraData carries the property backup
				// values into the update.
				calcContext.CurrentCalculationType.BuildingData.BeamSystems.update(oldBeamSystems, propertiesContext);
				completeProgressBar2();
				makeStep();
			}
			finally {
				// The properties context is disposed even if the update or progress calls throw.
				if (propertiesContext != null) 
					((IDisposable)propertiesContext).Dispose();
			}
			return ResultStatus.kOk;
		}

		/**
		 * Dispose.
		 * @param disposing If true, all resources are released.
		 */
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {

			// base.Dispose runs in finally, so the base class is released even if destroy throws.
			if (disposing) {
				try {
					destroy();
				}
				finally {
					base.Dispose(true);
				}
			}
			else {
				base.Dispose(false);
			}
		}
	}
}
