/*
 * Builds quantity data for each multi-element part listed in the calculation context. registerData
 * files an instance in the algorithm cache under the multi-element-parts type.
 * runAlgorithmStandard checks the resource managers and context, then walks the part ids with a
 * progress bar. For each part it fills a new record from the solid, the part parameters, the
 * material, the part strings and the level, and adds it to the current building data. At the end
 * it updates the new list against the previous calculation's list and returns that status.
 */
using System;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
	public class BrxAlgorithmMultiElementPart : BrxAlgorithmStandard
	{
		/// <summary>
		/// The three parameters read from each part are stored unchanged in fields 4, 5 and 6, next
		/// to the solid-derived area and volume in fields 2 and 3.
		/// </summary>
		private const BuiltInParameter PartAreaParameter = (BuiltInParameter)(-1001136);

		private const BuiltInParameter PartVolumeParameter = (BuiltInParameter)(-1001135);

		private const BuiltInParameter PartPerimeterParameter = (BuiltInParameter)(-1001134);

		public override object createNew(NewDataType newDataType)
		{
			return new BrxAlgorithmMultiElementPart();
		}

		/// <summary>
		/// A non-null context that only asks for priority gets kAlgorithm and nothing is
		/// registered. Any other call, including one with a null context, registers a fresh
		/// instance.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData == null || registerContextData.Type != BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
				if (cacheAlgorithmData != null)
				{
					cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiMultiElementParts, new BrxAlgorithmMultiElementPart());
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
			// Sets one outer step, which the makeStep call at the end of runAlgorithmStandard
			// uses.
			mStepNumber = 1;
			return ResultStatus.kOk;
		}

		public override ResultStatus end()
		{
			base.end();
			return ResultStatus.kOk;
		}

		public override ResultStatus runAlgorithmStandard()
		{
			BrxLogManager.instance().WriteLine("BrxAlgorithmMultiElementPart::runAlgorithmStandard");
			using BrxElementIdArray localElementIds = new BrxElementIdArray();
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			// Each missing prerequisite ends the run with kError before any data is touched.
			if (resourceManager == null)
			{
				return ResultStatus.kError;
			}
			BrxResourceManager brxBaseResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
			if (brxBaseResourceManager == null)
			{
				return ResultStatus.kError;
			}
			BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
			if (calculationContextData == null)
			{
				return ResultStatus.kError;
			}
			BrxBuildingBookCalculationTypeData currentCalculationType = calculationContextData.CurrentCalculationType;
			if (currentCalculationType == null)
			{
				return ResultStatus.kError;
			}
			BrxElementIdArray multiElementPartIds = calculationContextData.MultiElementPartIds;
			if (multiElementPartIds == null)
			{
				return ResultStatus.kError;
			}
			int size = multiElementPartIds.Size;
			// With no parts, the run returns kOk before the progress bar starts and before the old
			// list is updated.
			if (size <= 0)
			{
				return ResultStatus.kOk;
			}
			base.resetProgressBar2(size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeMultiElementParts));
			BrxBuildingBookCalculationTypeData currentCalculationType2 = BrxBuildingBookManager.instance().CalculationContextData.CurrentCalculationType;
			if (currentCalculationType2 == null)
			{
				return ResultStatus.kError;
			}
			// The run also stops with kError when the current type has no selection filter.
			if (currentCalculationType2.SelectionFilter == null)
			{
				return ResultStatus.kError;
			}
			// The previous calculation's list is captured before the loop so that update at the
			// end can compare against it.
			BrxQuantityDataArray multiElementParts = BrxBuildingBookManager.instance().CalculationContextData.OldCalculationType.BuildingData.MultiElementParts;
			// These strings are declared outside the loop and are passed by reference to
			// getMultiPartStrings for each part.
			string structureText = null;
			string functionText = null;
			string designCodeText = null;
			string commentText = null;
			for (int i = 0; i < size; i++)
			{
				base.makeStep2();
				// The parameter values and their flags are reset for each part. Fields 4 and 5 are
				// written only when the parameter actually had a value.
				double volumeParameterValue = 0.0;
				double areaParameterValue = 0.0;
				bool hasAreaValue = false;
				bool hasVolumeValue = false;
				ElementId elementIdAt = multiElementPartIds.getElementIdAt(i);
				// makeStep2 has already run, so null ids and every skipped part below still
				// advance the progress bar.
				if (!(elementIdAt == null))
				{
					using (BrxLogWriter logWriter = new BrxLogWriter("compute multiElementPart= ElementId = " + elementIdAt))
					{
						Part part = multiElementPartIds.getElementAt(i) as Part;
						if (part == null)
						{
							continue;
						}
						BrxMultiElementPartData multiElementPartData = BrxMultiElementPartData.createInstance();
						if (multiElementPartData == null)
						{
							continue;
						}
						multiElementPartData.ElementId.setElement(elementIdAt);
						multiElementPartData.Id = currentCalculationType.BuildingData.NextDataID;
						// The name is a resource prefix plus a 1-based counter. For example, i = 2
						// gives the prefix followed by 3 in field 0.
						string text = string.Format("{0}{1}", resourceManager.getString("ElementMultiElementPart"), i + 1);
						multiElementPartData.setFieldValue(0, text);
						Material material = null;
						BrxUtil.getElementMaterial(part, false, false, ref material);
						Parameter areaParameter = part.get_Parameter(PartAreaParameter);
						if (areaParameter != null && areaParameter.HasValue)
						{
							areaParameterValue = areaParameter.AsDouble();
							hasAreaValue = true;
						}
						Parameter volumeParameter = part.get_Parameter(PartVolumeParameter);
						if (volumeParameter != null && volumeParameter.HasValue)
						{
							volumeParameterValue = volumeParameter.AsDouble();
							hasVolumeValue = true;
						}
						BrxSolid solid = BrxBodyManager.instance().getSolid(part);
						// A part without a solid gets no record at all.
						if (solid == null)
						{
							continue;
						}
						double area = solid.getSolid().SurfaceArea;
						double volume = solid.Volume;
						// Below 1e-6 the solid's value counts as zero and falls back to a model
						// value. A solid volume of 0 with a volume parameter of 2.5 stores 2.5 in
						// field 3, and area falls back to the material area only when a material
						// was found.
						if (area < 1E-06 && material != null)
						{
							area = part.GetMaterialArea(material.Id, false);
						}
						if (volume < 1E-06 && volumeParameter != null)
						{
							volume = volumeParameter.AsDouble();
						}
						// The same solid is stored under both flag values.
						multiElementPartData.setGeometry(solid, false);
						multiElementPartData.setGeometry(solid, true);
						multiElementPartData.setFieldValue(2, area);
						multiElementPartData.setFieldValue(3, volume);
						// The material is read again here, and field 1 gets its id only when this
						// lookup yields one.
						BrxQuantityElementBaseData.getElementMaterial(part, false, ref material);
						if (material != null)
						{
							multiElementPartData.setFieldValue(1, material.Id);
						}
						if (hasAreaValue)
						{
							multiElementPartData.setFieldValue(4, areaParameterValue);
						}
						if (hasVolumeValue)
						{
							multiElementPartData.setFieldValue(5, volumeParameterValue);
						}
						Parameter perimeterParameter = part.get_Parameter(PartPerimeterParameter);
						if (perimeterParameter != null && perimeterParameter.HasValue)
						{
							multiElementPartData.setFieldValue(6, perimeterParameter.AsDouble());
						}
						multiElementPartData.setQuantityId(part, true);
						BrxUtil.getMultiPartStrings(part, ref structureText, ref functionText, ref designCodeText, ref commentText);
						multiElementPartData.setFieldValue(9, structureText);
						multiElementPartData.setFieldValue(10, functionText);
						multiElementPartData.setFieldValue(11, designCodeText);
						// A null or empty comment is replaced by the kNoComment resource string,
						// so field 13 always gets text.
						if (commentText == null || commentText == "")
						{
							BrxUiCmnStringResources.instance();
							commentText = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kNoComment);
						}
						multiElementPartData.setFieldValue(13, commentText);
						Level level = null;
						BrxUtil.getLevel(part, ref level);
						multiElementPartData.setSharedStringLevel(part, level, currentCalculationType.BuildingData);
						string value;
						// Field 12 gets the level name, or the resource string for a part with no
						// associated level.
						if (level != null)
						{
							value = level.Name;
						}
						else
						{
							value = brxBaseResourceManager.getString("Str_Non_Associated_Level");
						}
						multiElementPartData.setFieldValue(12, value);
						// The parent is set before the record is added to the building data's
						// multi-element parts.
						multiElementPartData.ParentData = currentCalculationType.BuildingData;
						currentCalculationType.BuildingData.addQuantityData(EElementCategory.kMultiElementParts, multiElementPartData);
					}
				}
			}
			using BrxPropertiesContext brxPropertiesContext = new BrxPropertiesContext();
			// The property backup array is handed to update as extra data. update merges the new
			// list with the list captured before the loop, and its status becomes the method's
			// result.
			brxPropertiesContext.ExtraData = calculationContextData.PropertyValueBackupArray;
			ResultStatus result = currentCalculationType2.BuildingData.MultiElementParts.update(multiElementParts, brxPropertiesContext);
			base.completeProgressBar2();
			base.makeStep();
			BrxLogManager.instance().WriteLine("BrxAlgorithmMultiElementPart::runAlgorithmStandard done");
			return result;
		}
	}
}
