using System;
using System.Collections.Generic;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
	/// <summary>
	/// Measuring that the building-book algorithms of the layered elements share.
	/// </summary>
	internal static class BrxLayerSubareaUtil
	{
		/// <summary>
		/// The part of each insert body inside a part's solid, insert by insert as they are
		/// enumerated. Inserts without element or valid body, and bodies that miss the part, are
		/// skipped.
		/// </summary>
		public static IEnumerable<(BrxCacheInsertData insertData, BrxSolid cut)> getInsertCuts(BrxCacheInsertDataArray inserts, BrxSolid partSolid)
		{
			foreach (BrxCacheInsertData insertData in inserts)
			{
				if (insertData == null || insertData.Element == null || !BrxSolid.isValid(insertData.Solid))
				{
					continue;
				}
				BrxSolid cut = insertData.Solid.boolOper(partSolid, BrxBoolOperType.kBoolOperIntersect);
				if (!BrxSolid.isValid(cut))
				{
					continue;
				}
				yield return (insertData, cut);
			}
		}

		/// <summary>
		/// The subareas of a floor, foundation slab, ceiling or roof soffit part: the part's own
		/// subarea measured gross (slice of the solid without subtractions: surface, volume,
		/// vertical side faces, perimeter), then one subtracted subarea per insert whose opening
		/// body cuts the part. A membrane part has no solid: its surface is where its neighbour
		/// layers touch (taken as on a ceiling where bCeilingMembrane), and it gets no opening
		/// subareas. Missing input returns failStatus; computeLayerGeometry slices the part first.
		/// The four subarea types number their fields alike: 0 count, 2 sign, 3 thickness,
		/// 4 surface, 5 volume, 6 side area, 7 circumference, 8 quantity ids, 9 ignore,
		/// 10 quantity type.
		/// </summary>
		public static ResultStatus computeSubareas<TSubarea>(BrxCacheFloorData cacheData, BrxQuantityElementBaseData layerData, BrxCachePartData cachePartData, BrxQuantityDataArray quantityDataArray, BrxCacheLayerData cacheLayerData, BrxIntArray qIds, ResultStatus failStatus, bool bCeilingMembrane, Action computeLayerGeometry,
			Func<TSubarea> createInstance, Func<TSubarea, BrxElementIdArray> elementIds, Func<TSubarea, List<BrxFaceData>> facesSideArea, Func<TSubarea, BrxFaceData> faceCircumference, Func<TSubarea, BrxQuantityDataArray, ResultStatus> groupSubarea) where TSubarea : BrxQuantityElementBaseData
		{
			if (cacheData == null || layerData == null || cachePartData == null || quantityDataArray == null || cacheLayerData == null)
			{
				return failStatus;
			}
			Element element = cacheData.Element;
			BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
			if (element == null || contextData == null || contextData.CurrentCalculationType == null)
			{
				return failStatus;
			}
			BrxBuildingData buildingData = contextData.CurrentCalculationType.BuildingData;
			computeLayerGeometry();
			double thickness = 0.0;
			if (cacheLayerData.TypeLayerData != null)
			{
				thickness = cacheLayerData.TypeLayerData.Thickness;
			}
			TSubarea subarea = createInstance();
			if (subarea == null)
			{
				return failStatus;
			}
			subarea.Id = buildingData.NextDataID;
			elementIds(subarea).add(element.Id);
			subarea.ParentData = layerData;
			double surface = 0.0;
			double volume = 0.0;
			double sideArea = 0.0;
			double circumference = 0.0;
			using (CurveArrArray curves = new CurveArrArray())
			{
				if (cachePartData.IsMembraneLayer)
				{
					int layerIndex = cacheData.Layers.IndexOf(cacheLayerData);
					if (bCeilingMembrane)
					{
						cacheLayerData.getCeilingFacesForMembrane(cacheData, layerIndex, subarea, ref surface, curves);
					}
					else
					{
						cacheLayerData.getFloorFacesForMembrane(cacheData, layerIndex, subarea, ref surface, curves);
					}
				}
				else if (cachePartData.SolidWithoutSubstraction != null)
				{
					foreach (Face face in cachePartData.FacesWithoutSubstractionSliced)
					{
						surface += face.Area;
						CurveArrArray loops = curves;
						BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref loops);
					}
					subarea.addFaces(cachePartData.FacesWithoutSubstractionSliced, cachePartData.SliceCurve, cachePartData.SliceNormal, EFaceType.kElementSlice);
					volume = cachePartData.SolidWithoutSubstraction.Volume;
					// Side faces are the vertical faces around the edge of the part.
					foreach (Face face in cachePartData.SolidWithoutSubstraction.getFaceArray())
					{
						PlanarFace planarFace = face as PlanarFace;
						if (planarFace == null || !BrxUtil.isZero(planarFace.FaceNormal.Z))
						{
							continue;
						}
						sideArea += face.Area;
						BrxFaceData faceData = new BrxFaceData();
						faceData.setGeometry(face);
						facesSideArea(subarea).Add(faceData);
					}
					subarea.setGeometry(cachePartData.SolidWithoutSubstraction, false);
				}
				circumference = BrxGeometryUtils.getLength(curves);
				BrxFaceData circumferenceFace = faceCircumference(subarea);
				if (circumferenceFace.GridLines == null)
				{
					circumferenceFace.GridLines = new CurveArray();
				}
				foreach (CurveArray loop in curves)
				{
					foreach (Curve curve in loop)
					{
						circumferenceFace.GridLines.Append(curve);
					}
				}
			}
			subarea.setFieldValue(0, 1);
			subarea.setFieldValue(2, true);
			subarea.setFieldValue(3, thickness);
			subarea.setFieldValue(4, surface);
			subarea.setFieldValue(5, volume);
			subarea.setFieldValue(6, sideArea);
			subarea.setFieldValue(7, circumference);
			subarea.setFieldValue(8, qIds);
			subarea.setFieldValue(9, false);
			subarea.setFieldValue(10, 3);
			groupSubarea(subarea, quantityDataArray);
			if (cachePartData.IsMembraneLayer || cachePartData.SolidWithoutSubstraction == null)
			{
				return ResultStatus.kOk;
			}
			// Openings: the part of each insert body inside the part, measured on its top faces.
			foreach ((BrxCacheInsertData insertData, BrxSolid cut) in getInsertCuts(cacheData.Inserts, cachePartData.SolidWithoutSubstraction))
			{
				TSubarea opening = createInstance();
				if (opening == null)
				{
					continue;
				}
				opening.Id = buildingData.NextDataID;
				elementIds(opening).add(insertData.Element.Id);
				opening.ParentData = layerData;
				double openingSurface = 0.0;
				using (FaceArray faces = new FaceArray())
				{
					cut.getTopBottomSolidFaces(true, faces);
					foreach (Face face in faces)
					{
						openingSurface += face.Area;
					}
					opening.addFaces(faces, cachePartData.SliceCurve, cachePartData.SliceNormal, EFaceType.kElementSlice);
				}
				opening.setGeometry(cut, false);
				opening.setFieldValue(0, 1);
				opening.setFieldValue(2, false);
				opening.setFieldValue(3, thickness);
				opening.setFieldValue(4, openingSurface);
				opening.setFieldValue(5, cut.Volume);
				opening.setFieldValue(6, 0.0);
				opening.setFieldValue(7, 0.0);
				opening.setFieldValue(8, qIds);
				opening.setFieldValue(9, false);
				opening.setFieldValue(10, 5);
				groupSubarea(opening, quantityDataArray);
			}
			return ResultStatus.kOk;
		}
	}
}
