/*
 * Computes ramp quantities and holds helpers that create quantity records. runAlgorithmStandard
 * first gets from Module1.deleteRampsTemporarily, per ramp id, a collection of element ids. From
 * it, it builds boundary curve arrays and associated railings, and it reads the geometry options
 * once. It then builds one record per ramp from these maps and adds only the records whose
 * quantities were computed, before updating against the previous calculation's ramps.
 * BrxAlgorithmUtils gives railing, ramp, stair and beam-system records the same initial fields and
 * turns the per-ramp element ids into boundary curves.
 */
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
					cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiRamp, new BrxAlgorithmRamp());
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

		public override ResultStatus runAlgorithmStandard()
		{
			BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
			BrxBuildingBookCalculationTypeData currentCalculationType = calculationContextData.CurrentCalculationType;
			BrxElementIdArray rampIds = calculationContextData.RampIds;
			// An empty id list returns kOk without a progress bar or an update of the old list.
			if (rampIds.Count == 0)
			{
				return ResultStatus.kOk;
			}
			base.resetProgressBar2(rampIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeRamps));
			BrxQuantityDataArray ramps = calculationContextData.OldCalculationType.BuildingData.Ramps;
			// All three maps are keyed by ramp id. They are built once before the loop, and each
			// ramp is then looked up in them.
			Dictionary<ElementId, System.Collections.Generic.ICollection<ElementId>> deletedElements = Module1.deleteRampsTemporarily(rampIds);
			Dictionary<ElementId, CurveArray> rampBoundaries = BrxAlgorithmUtils.computeRampBoundaries(deletedElements);
			Dictionary<ElementId, System.Collections.Generic.ICollection<ElementId>> rampRailings = Module1.getAssociatedRailings(deletedElements);
			Options geometryOptions = BrxBodyManager.instance().getGeometryOptions();
			for (int i = 0; i < rampIds.Size; i++)
			{
				base.makeStep2();
				rampIds.getElementIdAt(i);
				Element elementAt = rampIds.getElementAt(i);
				BrxRampData brxRampData = BrxAlgorithmUtils.createRampData(i, elementAt, currentCalculationType);
				// A record is added only when it was created and computeRampQuantities returned
				// true. Subcomponents are computed after the quantities, and failing ramps still
				// advance the progress bar.
				if (brxRampData != null && Module1.computeRampQuantities(elementAt, rampBoundaries, geometryOptions, brxRampData))
				{
					Module1.computeRampSubcomponents(elementAt, rampRailings, calculationContextData, rampIds, brxRampData);
					currentCalculationType.BuildingData.addQuantityData(EElementCategory.kRamps, brxRampData);
				}
			}
			using BrxPropertiesContext brxPropertiesContext = new BrxPropertiesContext();
			brxPropertiesContext.ExtraData = calculationContextData.PropertyValueBackupArray;
			// The list captured before the loop is merged with the new records, with the property
			// backup array as extra data.
			calculationContextData.CurrentCalculationType.BuildingData.Ramps.update(ramps, brxPropertiesContext);
			base.completeProgressBar2();
			base.makeStep();
			return ResultStatus.kOk;
		}
	}

    /// <summary>
    /// Helpers of the ramp, railing, stair and beam system steps: the new quantity data of an
    /// element (named, numbered and tied to its element, type and level as the truss step does)
    /// and the ramp path lines.
    /// </summary>
    internal static class BrxAlgorithmUtils
    {
        /// <summary>Ties new data to its element: ids, data id, name (index counts from 0), quantity id, level/type/family.</summary>
        private static bool initQuantityData(BrxQuantityElementBaseData data, int index, Element element, BrxBuildingBookCalculationTypeData calcType, int nameField)
        {
            // Callers turn a false result into a null record. The name number is index + 1, so
            // index 0 becomes 1, and nameField is each record type's own kName field.
            if (data == null || element == null || calcType == null)
                return false;
            data.ElementId.setElement(element.Id);
            data.ElementTypeId.setElement(element.GetTypeId());
            data.Id = calcType.BuildingData.NextDataID;
            string name = null;
            BrxBuildingBookManager.instance().formatElementName(element, index + 1, ref name);
            data.setFieldValue(nameField, name);
            data.setQuantityId(element, true);
            // Level, type and family strings are shared through the current building data, with
            // the level taken from getLevelStructures.
            data.setSharedStringLevelTypeFamily(element, BrxUtil.getLevelStructures(element), null, calcType.BuildingData);
            data.ParentData = calcType.BuildingData;
            return true;
        }

        internal static BrxRailingData createRailingData(int index, Element element, BrxBuildingBookCalculationTypeData calcType)
        {
            BrxRailingData data = BrxRailingData.createInstance();
            return initQuantityData(data, index, element, calcType, (int)BrxRailingData.EFields.kName) ? data : null;
        }

        internal static BrxRampData createRampData(int index, Element element, BrxBuildingBookCalculationTypeData calcType)
        {
            BrxRampData data = BrxRampData.createInstance();
            return initQuantityData(data, index, element, calcType, (int)BrxRampData.EFields.kName) ? data : null;
        }

        internal static BrxStairData createStairData(int index, Element element, BrxBuildingBookCalculationTypeData calcType)
        {
            BrxStairData data = BrxStairData.createInstance();
            return initQuantityData(data, index, element, calcType, (int)BrxStairData.EFields.kName) ? data : null;
        }

        /// <summary>
        /// The sketch lines of each ramp: the model curves among the elements deleted with it.
        /// </summary>
        internal static Dictionary<ElementId, CurveArray> computeRampBoundaries(Dictionary<ElementId, ICollection<ElementId>> rampComponents)
        {
            Dictionary<ElementId, CurveArray> boundaries = new Dictionary<ElementId, CurveArray>();
            // Null collections and ids that are not model curves with a geometry curve are
            // ignored. For example, a ramp with four ids, three of them model curves, gets an
            // array of three curves.
            foreach (KeyValuePair<ElementId, ICollection<ElementId>> ramp in rampComponents)
            {
                CurveArray curves = new CurveArray();
                if (ramp.Value != null)
                {
                    foreach (ElementId id in ramp.Value)
                    {
                        ModelCurve modelCurve = BrxElementId.getElement(id) as ModelCurve;
                        if (modelCurve != null && modelCurve.GeometryCurve != null)
                            curves.Append(modelCurve.GeometryCurve);
                    }
                }
                // A ramp without curves gets no entry, so lookups in this map must allow missing
                // keys.
                if (curves.Size > 0)
                    boundaries[ramp.Key] = curves;
            }
            return boundaries;
        }

        /// <summary>The beam system's data from the dimensions computeBeamSystemDimensions collected; its beams become subcomponents.</summary>
        internal static BrxQuantityElementBaseData createBeamSystemData(BrxBuildingBookCalculationContextData calcContext, ref BrxBeamSystemUtils.beamSystemCreationData_t beamSysData, BrxElementIdArray beamSystemIds)
        {
            BrxBeamSystemData data = BrxBeamSystemData.createInstance();
            // Index is passed minus one because initQuantityData adds one, so Index 3 is named
            // with number 3. A failed initialisation returns null.
            if (!initQuantityData(data, beamSysData.Index - 1, beamSysData.BeamSys, calcContext.CurrentCalculationType, (int)BrxBeamSystemData.EFields.kName))
                return null;
            data.setFieldValue((int)BrxBeamSystemData.EFields.kArea, beamSysData.Area);
            data.setFieldValue((int)BrxBeamSystemData.EFields.kCircumference, beamSysData.Circumference);
            data.setFieldValue((int)BrxBeamSystemData.EFields.kLength, beamSysData.Height);
            data.setFieldValue((int)BrxBeamSystemData.EFields.kWidth, beamSysData.Width);
            BrxQuantityDataArray components = null;
            // The components array is fetched from the record's kComponents field by reference,
            // and Module1 fills it with the beam system's subcomponents.
            data.getFieldValue((int)BrxBeamSystemData.EFields.kComponents, ref components);
            Module1.addBeamSystemSubcomponents(calcContext, ref beamSysData, beamSystemIds, components, data);
            return data;
        }
    }
}
