/*
 * Computes quantity records for the basic ceilings in a building book calculation.
 * runAlgorithmStandard walks the ceiling ids in the calculation context and checks each cached
 * solid. It then adds to the current building data either a marker record for an invalid ceiling
 * or a full record with name, level, material and subareas. computeSubareas builds one subarea for
 * the whole ceiling and one per insert opening through computeSubarea. groupSubarea merges each
 * opening into a matching subarea or appends it, and addSubarea lets every custom algorithm
 * process the appended subarea. At the end the new ceiling array is updated against the ceilings
 * of the previous calculation.
 */
using System;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxData;
using Autodesk.Revit.DB;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;

namespace Jalranix.BrxDataManagers
{
	public partial class BrxAlgorithmBasicCeiling : BrxAlgorithmStandard
	{
		/// <summary>
		/// Released in Dispose after the base class has been disposed.
		/// </summary>
		private readonly BrxMap mSubareaNames = new BrxMap();

		/// <summary>
		/// Returns a fresh instance whatever newDataType is, so no state carries over from this
		/// one.
		/// </summary>
		public override object createNew(NewDataType newDataType)
		{
			return new BrxAlgorithmBasicCeiling();
		}

		/// <summary>
		/// A priority query only reports kAlgorithm and returns without registering. Any other
		/// call, including one with a null context, registers a new instance under kBbiBasicCeiling
		/// when the algorithm cache exists.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData != null && registerContextData.Type == global::Jalranix.BrxData.BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				registerContextData.Priority = global::Jalranix.BrxData.BrxRegisterContextData.EPriority.kAlgorithm;
				return;
			}
			BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
			if (cacheAlgorithmData != null)
			{
				cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiBasicCeiling, new BrxAlgorithmBasicCeiling());
			}
		}

		public override ResultStatus init()
		{
			// Only the step counter is reset; the per-run counters and names are locals of
			// runAlgorithmStandard.
			mStepNumber = 1;
			return ResultStatus.kOk;
		}

		public override ResultStatus end()
		{
			base.end();
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Returns kError when a resource manager, the context, the current calculation type or the
		/// ceiling id array is missing. Returns kOk at once when there are no ceilings, before the
		/// progress bar is touched. Otherwise it returns the status of the final array update.
		/// </summary>
		public override ResultStatus runAlgorithmStandard()
		{
			BrxLogManager.instance().WriteLine("BrxAlgorithmBasicCeiling::runAlgorithmStandard");
			// Both counters are shared by invalid and valid records over the whole loop. For
			// example, a type ceiling, an invalid type ceiling and another type ceiling are
			// numbered 1, 2 and 3.
			int typeIndex = 0;
			int inPlaceIndex = 0;
			string name = null;
			BrxIntArray quantityIds = null;
			BrxResourceManager dataResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
			BrxResourceManager uiResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			if (dataResourceManager == null)
			{
				return ResultStatus.kError;
			}
			if (uiResourceManager == null)
			{
				return ResultStatus.kError;
			}
			BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
			if (contextData == null)
			{
				return ResultStatus.kError;
			}
			BrxBuildingBookCalculationTypeData calculationType = contextData.CurrentCalculationType;
			if (calculationType == null)
			{
				return ResultStatus.kError;
			}
			BrxElementIdArray ceilingIds = contextData.BasicCeilingIds;
			if (ceilingIds == null)
			{
				return ResultStatus.kError;
			}
			int ceilingCount = ceilingIds.Size;
			if (ceilingCount <= 0)
			{
				return ResultStatus.kOk;
			}
			resetProgressBar2(ceilingCount, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeBasicCeilings));
			// The previous calculation's ceilings are read before any record is added, and they
			// serve as the baseline for the update after the loop.
			BrxQuantityDataArray oldCeilings = BrxBuildingBookManager.instance().CalculationContextData.OldCalculationType.BuildingData.CeilingsBasic;
			// Shared across iterations and passed by ref to getLevel for each element.
			Level level = null;
			for (int index = 0; index < ceilingCount; index++)
			{
				// The step is made before any skip, so every id advances the bar once, even when
				// it produces no record.
				makeStep2();
				ElementId elementId = ceilingIds.getElementIdAt(index);
				if (elementId == null)
				{
					continue;
				}
				using (BrxLogWriter logWriter = new BrxLogWriter("compute basic ceiling=" + " ElementId = " + elementId.ToString()))
				{
					Element element = ceilingIds.getElementAt(index);
					if (element == null)
					{
						continue;
					}
					BrxCacheBasicCeilingData cacheData = contextData.getElementCacheData(elementId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheBasicCeilingData;
					if (cacheData.IsValid && !cacheData.IsVoidInPlace && BrxSolid.isValid(cacheData.Solid))
					{
						ElementId typeId = element.GetTypeId();
						if (typeId == null)
						{
							continue;
						}
						CeilingType ceilingType = element.Document.GetElement(typeId) as CeilingType;
						if (ceilingType == null)
						{
							continue;
						}
						// The area check runs only for ceiling types without a compound structure.
						// It sums the solid's top faces and compares the sum with
						// HOST_AREA_COMPUTED.
						if (ceilingType.GetCompoundStructure() == null)
						{
							double faceArea = 0.0;
							double parameterArea = 0.0;
							using (FaceArray faces = new FaceArray())
							{
								cacheData.Solid.getTopBottomSolidFaces(true, faces);
								foreach (Face face in faces)
								{
									if (face != null)
									{
										faceArea = face.Area + faceArea;
									}
								}
								Parameter areaParameter = element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
								if (areaParameter != null)
								{
									parameterArea = areaParameter.AsDouble();
								}
								// Both areas must exceed 1e-05, and the face sum must fall below
								// 90% of the parameter. With a parameter of 100, a face sum of 85
								// marks the ceiling invalid, while a sum of 95 leaves it valid.
								if (faceArea > 1e-05 && parameterArea > 1e-05 && faceArea < parameterArea * 0.9)
								{
									cacheData.IsValid = false;
								}
							}
						}
					}
					// An invalid ceiling that is not a void in-place element still gets a record,
					// so it is listed with name, level and a field 4 value of -2.0, but without
					// material or subareas.
					if (!cacheData.IsValid && !cacheData.IsVoidInPlace)
					{
						BrxBasicCeilingData invalidData = BrxBasicCeilingData.createInstance();
						if (invalidData == null)
						{
							continue;
						}
						invalidData.ElementId.setElement(elementId);
						invalidData.ElementTypeId.setElement(element.GetTypeId());
						invalidData.Id = calculationType.BuildingData.NextDataID;
						invalidData.ParentData = calculationType.BuildingData;
						// The id is offset by kFirstViewportFormsId after it is taken from
						// NextDataID.
						invalidData.Id = invalidData.Id + (int)ReservedId.kFirstViewportFormsId;
						Element invalidElement = invalidData.ElementId.getElement();
						if (cacheData.IsInPlace)
						{
							inPlaceIndex++;
							name = string.Empty;
							BrxBuildingBookManager.instance().formatElementName(invalidElement, inPlaceIndex, ref name);
						}
						else
						{
							typeIndex++;
							// In-place elements are named by the building book manager with their
							// running index. Other elements are named from category, family and
							// type with typeIndex; this call passes true, whereas the valid path
							// passes false.
							name = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(invalidElement, EElementCategory.kCeilingsBasic, true, typeIndex);
						}
						invalidData.setFieldValue(0, name);
						invalidData.setFieldValue(4, -2.0);
						BrxUtil.getLevel(invalidElement, ref level);
						invalidData.setSharedStringLevelType(invalidElement, level, null, calculationType.BuildingData);
						invalidData.ParentData = calculationType.BuildingData;
						cacheData.Computed = true;
						calculationType.BuildingData.addQuantityData(EElementCategory.kCeilingsBasic, invalidData);
						// Slot 16 of InvalidElements is incremented once for each such record.
						contextData.InvalidElements[16] = contextData.InvalidElements[16] + 1;
						continue;
					}
					BrxBasicCeilingData ceilingData = BrxBasicCeilingData.createInstance();
					if (ceilingData == null)
					{
						continue;
					}
					ceilingData.ElementId.setElement(elementId);
					ceilingData.ElementTypeId.setElement(element.GetTypeId());
					ceilingData.Id = calculationType.BuildingData.NextDataID;
					ceilingData.ParentData = calculationType.BuildingData;
					Element ceilingElement = ceilingData.ElementId.getElement();
					if (cacheData.IsInPlace)
					{
						inPlaceIndex++;
						name = string.Empty;
						BrxBuildingBookManager.instance().formatElementName(ceilingElement, inPlaceIndex, ref name);
					}
					else
					{
						typeIndex++;
						name = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(ceilingElement, EElementCategory.kCeilingsBasic, false, typeIndex);
					}
					ceilingData.setFieldValue(0, name);
					BrxUtil.getLevel(ceilingElement, ref level);
					ceilingData.setSharedStringLevelTypeFamily(ceilingElement, level, null, calculationType.BuildingData);
					// The quantity id is set first so that field 3 can be read back and handed to
					// every subarea as field 2.
					ceilingData.setQuantityId(ceilingElement, true);
					ceilingData.getFieldValue(3, ref quantityIds);
					Material material = null;
					BrxUtil.getElementMaterial(ceilingElement, false, true, ref material);
					// The material falls back in order: the element's own material, then its
					// category's material, then the manager's NoMaterialElement.
					if (material == null)
					{
						if (ceilingElement.Category != null)
						{
							material = ceilingElement.Category.Material;
						}
						if (material == null)
						{
							material = BrxBuildingBookManager.instance().NoMaterialElement as Material;
						}
					}
					ceilingData.setFieldValue(2, material.Id);
					ceilingData.setFieldValue(6, false);
					BrxQuantityDataArray subareas = null;
					// Field 1 holds the subarea array. If it is missing, the ceiling is skipped
					// without a record and without being marked computed.
					ceilingData.getFieldValue(1, ref subareas);
					if (subareas == null)
					{
						continue;
					}
					// Subareas are filled before finalize runs and before geometry is set, and the
					// record is added to the building data only after both.
					computeSubareas(cacheData, subareas, ceilingData, quantityIds);
					ceilingData.process(ProcessType.kFinalize, null);
					cacheData.Computed = true;
					ceilingData.setGeometry(cacheData.Solid, false);
					calculationType.BuildingData.addQuantityData(EElementCategory.kCeilingsBasic, ceilingData);
				}
			}
			ResultStatus result;
			// The property value backup is passed as extra data to the update. The progress bar
			// completes and the main step advances only after every ceiling has been processed.
			using (BrxPropertiesContext propertiesContext = new BrxPropertiesContext())
			{
				propertiesContext.ExtraData = contextData.PropertyValueBackupArray;
				result = calculationType.BuildingData.CeilingsBasic.update(oldCeilings, propertiesContext);
				completeProgressBar2();
				makeStep();
				BrxLogManager.instance().WriteLine("BrxAlgorithmBasicCeiling::runAlgorithmStandard done");
			}
			return result;
		}

		/// <summary>
		/// Appends the subarea and then lets each custom algorithm process it, from the last array
		/// entry to the first. The returned status comes from the last custom algorithm to run,
		/// which is the one with the lowest index, or from the add itself when there is none.
		/// </summary>
		public ResultStatus addSubarea(BrxBasicCeilingSubareaData subareaData, BrxQuantityDataArray quantityDataArray)
		{
			if (subareaData == null)
			{
				return ResultStatus.kError;
			}
			if (quantityDataArray == null)
			{
				return ResultStatus.kError;
			}
			ResultStatus status = quantityDataArray.add(subareaData);
			int i = mAlgorithmCustomArray.Size - 1;
			if (i >= 0)
			{
				do
				{
					if (mAlgorithmCustomArray[i] is BrxAlgorithmCustom brxAlgorithmCustom)
					{
						status = brxAlgorithmCustom.process(ProcessType.kSubtype, subareaData);
					}
				}
				while (--i >= 0);
			}
			return status;
		}

		/// <summary>
		/// Builds the whole-ceiling subarea from the top faces of the solid without subtractions,
		/// then one subarea per insert. The perimeter of the first subarea is written only at the
		/// end, because computeSubarea appends each opening's loops to curveLoops.
		/// </summary>
		public ResultStatus computeSubareas(BrxCacheBasicCeilingData cacheBasicCeilingData, BrxQuantityDataArray quantityDataArray, BrxBasicCeilingData basicCeilingData, BrxIntArray pQIds)
		{
			BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
			if (contextData == null)
			{
				return ResultStatus.kError;
			}
			BrxBuildingBookCalculationTypeData calculationType = contextData.CurrentCalculationType;
			if (calculationType == null)
			{
				return ResultStatus.kError;
			}
			BrxBasicCeilingSubareaData subarea = BrxBasicCeilingSubareaData.createInstance();
			if (subarea == null)
			{
				return ResultStatus.kError;
			}
			subarea.ElementIds.add(cacheBasicCeilingData.ElementId.ElementId);
			subarea.Id = calculationType.BuildingData.NextDataID;
			subarea.ParentData = basicCeilingData;
			double area = 0.0;
			double circumference = 0.0;
			ResultStatus result;
			using (FaceArray faces = new FaceArray())
			{
				Curve directionCurve = null;
				XYZ direction = null;
				using (CurveArrArray curveLoops = new CurveArrArray())
				{
					// Only planar top faces with at least one converted loop contribute area and
					// direction.
					cacheBasicCeilingData.SolidWithoutSubtractions.getTopBottomSolidFaces(true, faces);
					foreach (Face face in faces)
					{
						if (face == null)
						{
							continue;
						}
						PlanarFace planarFace = face as PlanarFace;
						if (planarFace == null)
						{
							continue;
						}
						CurveArrArray loops = curveLoops;
						BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref loops);
						if (curveLoops.Size <= 0)
						{
							continue;
						}
						area = face.Area + area;
						BoundingBoxUV boundingBox = planarFace.GetBoundingBox();
						double length = planarFace.Evaluate(boundingBox.Min).DistanceTo(planarFace.Evaluate(boundingBox.Max));
						XYZ center = planarFace.Evaluate(0.5 * (boundingBox.Min + boundingBox.Max));
						Line line = Line.CreateBound(center - length * planarFace.XVector, center + length * planarFace.XVector);
						directionCurve = line;
						// The cross product of normal and line direction lies in the face plane at
						// right angles to XVector.
						direction = planarFace.FaceNormal.CrossProduct(line.Direction).Normalize();
						if (curveLoops.Size > 0 && directionCurve != null && direction != null)
						{
							subarea.addFaces(curveLoops, directionCurve, direction, EFaceType.kElementSlice, true);
						}
					}
					subarea.setGeometry(cacheBasicCeilingData.SolidWithoutSubtractions, false);
					// The count is 1 and the label is the basic ceiling category name. Field 6 is
					// true here, while opening subareas set false; field 7 is 3 here and 5 for
					// openings. The circumference is still 0 at this point.
					subarea.setFieldValue(0, 1);
					BrxUiCmnStringResources.instance();
					subarea.setFieldValue(1, BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryCeilingsBasic));
					subarea.setFieldValue(2, pQIds);
					subarea.setFieldValue(3, area);
					subarea.setFieldValue(4, circumference);
					subarea.setFieldValue(5, false);
					subarea.setFieldValue(6, true);
					subarea.setFieldValue(7, 3);
					addSubarea(subarea, quantityDataArray);
					int insertNumber = 0;
					// Inserts without opening bodies are skipped. insertNumber grows only for
					// inserts that reach computeSubarea, even if that call then returns kNotFound.
					for (int j = 0, count = cacheBasicCeilingData.Inserts.Count; j < count; j++)
					{
						BrxCacheBasicCeilingInsertData insertData = cacheBasicCeilingData.Inserts[j];
						if (insertData == null || insertData.OpeningBodies.Count == 0)
						{
							continue;
						}
						BrxSolid openingBody = insertData.OpeningBodies[0];
						for (int k = 1, bodyCount = insertData.OpeningBodies.Count; k < bodyCount; k++)
						{
							if (BrxSolid.isValid(insertData.OpeningBodies[k]))
							{
								// Each further valid body is united onto the first body.
								// computeSubarea rejects the result if it is not a valid solid.
								openingBody = openingBody.boolOper(insertData.OpeningBodies[k], BrxBoolOperType.kBoolOperUnite);
							}
						}
						computeSubarea(++insertNumber, insertData, cacheBasicCeilingData, openingBody, quantityDataArray, basicCeilingData, curveLoops, calculationType);
						contextData.ElementHostIdToSubComponentIdsMap.add(cacheBasicCeilingData.ElementId.ElementId, insertData.ElementId.ElementId);
					}
					// The subarea is re-read from index 0, where addSubarea placed it when the
					// array was empty on entry.
					subarea = quantityDataArray.getAt(0) as BrxBasicCeilingSubareaData;
					// curveLoops now holds the ceiling outline plus every opening loop, so an
					// outline of 40 with one opening of 8 gives 48.
					circumference = BrxGeometryUtils.getLength(curveLoops);
					if (subarea.FaceCircumference.GridLines == null)
					{
						subarea.FaceCircumference.GridLines = new CurveArray();
					}
					foreach (CurveArray loop in curveLoops)
					{
						foreach (Curve curve in loop)
						{
							if (curve != null)
							{
								subarea.FaceCircumference.GridLines.Append(curve);
							}
						}
					}
					result = subarea.setFieldValue(4, circumference);
				}
			}
			return result;
		}

		/// <summary>
		/// One insert's opening: the part of the opening body inside the whole ceiling, measured on
		/// its top faces, as a subtracted subarea. Its loops are added to the ceiling's loops, so
		/// the first subarea's perimeter counts the opening edges too.
		/// </summary>
		public ResultStatus computeSubarea(int insertNumber, BrxCacheBasicCeilingInsertData insertData, BrxCacheBasicCeilingData cacheBasicCeilingData, BrxSolid openingBody, BrxQuantityDataArray quantityDataArray, BrxBasicCeilingData basicCeilingData, CurveArrArray curveLoops, BrxBuildingBookCalculationTypeData calculationType)
		{
			if (insertData == null || !BrxSolid.isValid(openingBody) || quantityDataArray == null || calculationType == null)
			{
				return ResultStatus.kError;
			}
			Element insert = insertData.ElementId.getElement();
			if (insert == null)
			{
				return ResultStatus.kError;
			}
			// Only the part of the opening inside the unsubtracted ceiling counts. An empty
			// intersection returns kNotFound and adds nothing to the array or to curveLoops.
			BrxSolid cut = openingBody.boolOper(cacheBasicCeilingData.SolidWithoutSubtractions, BrxBoolOperType.kBoolOperIntersect);
			if (!BrxSolid.isValid(cut))
			{
				return ResultStatus.kNotFound;
			}
			BrxBasicCeilingSubareaData subarea = BrxBasicCeilingSubareaData.createInstance();
			if (subarea == null)
			{
				return ResultStatus.kError;
			}
			subarea.ElementIds.add(insert.Id);
			subarea.Id = calculationType.BuildingData.NextDataID;
			subarea.ParentData = basicCeilingData;
			double area = 0.0;
			// The loops are handed on to the ceiling's loops, so they are not disposed here.
			CurveArrArray loops = new CurveArrArray();
			using (FaceArray faces = new FaceArray())
			{
				cut.getTopBottomSolidFaces(true, faces);
				foreach (Face face in faces)
				{
					if (face == null)
					{
						continue;
					}
					CurveArrArray faceLoops = loops;
					BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref faceLoops);
					area = face.Area + area;
				}
				subarea.addFaces(loops, EFaceType.kElementSlice);
				// Field 4 holds only this opening's own loop length, which groupSubarea compares
				// when merging.
				subarea.setFieldValue(4, BrxGeometryUtils.getLength(loops));
				foreach (CurveArray loop in loops)
				{
					curveLoops.Append(loop);
				}
			}
			subarea.setGeometry(cut, false);
			BrxIntArray quantityIds = null;
			basicCeilingData.getFieldValue(3, ref quantityIds);
			string name = string.Empty;
			// The name comes from the insert and its running number within this ceiling.
			BrxBuildingBookManager.instance().formatElementName(insert, insertNumber, ref name);
			subarea.setFieldValue(0, 1);
			subarea.setFieldValue(1, name);
			subarea.setFieldValue(2, quantityIds);
			subarea.setFieldValue(3, area);
			subarea.setFieldValue(5, false);
			// An opening is subtracted from the ceiling total.
			subarea.setFieldValue(6, false);
			subarea.setFieldValue(7, 5);
			// Returns kOk when the opening is merged into an existing subarea and kNotJoined when
			// it is appended.
			return groupSubarea(subarea, quantityDataArray);
		}

		/// <summary>
		/// The first subarea that matches in category id, family name, element name, area (field 3)
		/// and perimeter (field 4), each within 1e-05, absorbs the new one. For example, two
		/// openings of the same family and type with area 2.0 and perimeter 6.0 merge, giving a
		/// count of 2. The ceiling's own subarea is compared as well.
		/// </summary>
		public ResultStatus groupSubarea(BrxBasicCeilingSubareaData basicCeilingSubareaData, BrxQuantityDataArray quantityDataArray)
		{
			Element element = basicCeilingSubareaData.ElementIds.getElementAt(0);
			if (element == null)
			{
				return ResultStatus.kError;
			}
			string familyName = null;
			BrxUiUtil.getElementFamilyName(element, ref familyName);
			for (int i = 0, count = quantityDataArray.size(); i < count; i++)
			{
				BrxBasicCeilingSubareaData existingSubarea = quantityDataArray.getAt(i) as BrxBasicCeilingSubareaData;
				Element existingElement = existingSubarea.ElementIds.getElementAt(0);
				if (existingElement == null || element.Category.Id.IntegerValue != existingElement.Category.Id.IntegerValue)
				{
					continue;
				}
				string existingFamilyName = null;
				BrxUiUtil.getElementFamilyName(existingElement, ref existingFamilyName);
				// string.Compare here is case-sensitive and culture-sensitive.
				if (string.Compare(familyName, existingFamilyName) != 0 || string.Compare(element.Name, existingElement.Name) != 0)
				{
					continue;
				}
				double value = 0.0;
				double existingValue = 0.0;
				basicCeilingSubareaData.getFieldValue(3, ref value);
				existingSubarea.getFieldValue(3, ref existingValue);
				if (Math.Abs(value - existingValue) > 1e-05)
				{
					continue;
				}
				basicCeilingSubareaData.getFieldValue(4, ref value);
				existingSubarea.getFieldValue(4, ref existingValue);
				if (Math.Abs(value - existingValue) > 1e-05)
				{
					continue;
				}
				// On a match, the existing subarea takes the element id, the quantity ids, a copy
				// of the first face, the solids and the grid lines, so the new subarea object is
				// not added to the array.
				existingSubarea.ElementIds.add(element.Id);
				BrxIntArray quantityIds = null;
				BrxIntArray existingQuantityIds = null;
				basicCeilingSubareaData.getFieldValue(2, ref quantityIds);
				existingSubarea.getFieldValue(2, ref existingQuantityIds);
				if (quantityIds != null && existingQuantityIds != null)
				{
					existingQuantityIds.AddRange(quantityIds);
				}
				if (basicCeilingSubareaData.Faces != null && basicCeilingSubareaData.Faces.Count > 0 && basicCeilingSubareaData.Faces[0] != null)
				{
					BrxFaceData faceData = new BrxFaceData();
					faceData.copyFrom(basicCeilingSubareaData.Faces[0]);
					existingSubarea.Faces.Add(faceData);
				}
				if (basicCeilingSubareaData.Solids != null && basicCeilingSubareaData.Solids.Count > 0 && basicCeilingSubareaData.Solids[0] != null)
				{
					existingSubarea.Solids.copyFrom(basicCeilingSubareaData.Solids);
				}
				if (existingSubarea.FaceCircumference.GridLines == null)
				{
					existingSubarea.FaceCircumference.GridLines = new CurveArray();
				}
				if (basicCeilingSubareaData.FaceCircumference.GridLines != null)
				{
					foreach (Curve gridLine in basicCeilingSubareaData.FaceCircumference.GridLines)
					{
						existingSubarea.FaceCircumference.GridLines.Append(gridLine);
					}
				}
				int subareaCount = 0;
				existingSubarea.getFieldValue(0, ref subareaCount);
				// Field 0 holds the number of merged openings and is incremented once per merge.
				existingSubarea.setFieldValue(0, ++subareaCount);
				return ResultStatus.kOk;
			}
			// Without a match the subarea is appended through addSubarea, so custom algorithms
			// process it like the whole-ceiling subarea.
			addSubarea(basicCeilingSubareaData, quantityDataArray);
			return ResultStatus.kNotJoined;
		}

		protected override void Dispose(bool disposing)
		{
			// mSubareaNames is disposed in the finally block even if base disposal throws. On the
			// finalizer path only the base is disposed.
			if (disposing)
			{
				try
				{
					base.Dispose(true);
				}
				finally
				{
					((IDisposable)mSubareaNames).Dispose();
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
