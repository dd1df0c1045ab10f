/*
 * Collects geometry for roof soffits that already have Revit parts and stores it in each soffit's
 * floor cache entry, with one layer per part. A first pass sorts soffits that have parts by their
 * cache state into the caller's list. A second pass gathers each soffit's referenced sub-areas and
 * its usable parts into a temporary array. A third pass writes material, area, volume,
 * construction text and solids into the cache, skipping entries already marked Computed. Excluded
 * parts are switched on so their solids can be read, then after a document regeneration their
 * solids are merged into the excluded-part solid and they are excluded again.
 */
using System.Collections.Generic;
using System.Linq;

using Jalranix.BrxEnums;


using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;

using Jalranix.BrxUtils;
using Jalranix.BrxData;
using Jalranix.BrxUi;
using Jalranix.BrxGeometry;
using Jalranix.BrxDiagnosis;

namespace Jalranix.BrxDataManagers
{
	public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
	{
		/// <summary>
		/// Appends soffit ids to roofSoffitList and existing sub-area ids to pSubAreaIDs, so both
		/// lists are owned by the caller and keep their earlier content. Returns kInvalidInput when
		/// either list is null, otherwise kOk.
		/// </summary>
		protected ResultStatus getRoofSoffitWithExistingPartsGeometry(List<ElementId> roofSoffitList, List<ElementId> pSubAreaIDs)
		{
			BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getRoofSoffitWithExistingPartsGeometry");

			BrxBuildingBookCalculationContextData calcContextData = BrxBuildingBookManager.instance().CalculationContextData;

			// The bar is sized for three steps per soffit before the input checks, so it is reset
			// even when the method returns early; each of the three loops below advances it with
			// makeStep2.
			resetProgressBar2(calcContextData.RoofSoffitIds.Size * 3, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetGeometryForExistingParts));
			if(pSubAreaIDs == null)
				return ResultStatus.kInvalidInput;
			if(roofSoffitList == null)
				return ResultStatus.kInvalidInput;
			Document document = BrxContext.currentContext().document();
			List<ElementId> subAreaIDs = null;

			List<ElementId> roofSoffitToAnalizeList = new List<ElementId>();

			BrxLogManager.instance().WriteLine("collect roof soffit from all type of roof soffit ");
			// Only soffits that have associated parts go further; the others are skipped without a
			// progress step.
			foreach (Element roofSoffit in calcContextData.RoofSoffitIds)
			{
				if (!PartUtils.HasAssociatedParts(document, roofSoffit.Id))
					continue;
				BrxCacheFloorData roofSoffitCachedData = BrxCacheFloorData.getCacheFloorData(roofSoffit, true);
				if (roofSoffitCachedData == null)
					continue;
				// When the cache entry is not yet Computed, the assignment inside the condition
				// refreshes OriginalWithParts from the document; short-circuiting leaves the flag
				// unchanged for computed entries. Entries whose flag ends up false go straight
				// into the caller's list, and all others are held back.
				if (!roofSoffitCachedData.Computed && !(roofSoffitCachedData.OriginalWithParts = PartUtils.HasAssociatedParts(document, roofSoffit.Id)))
					roofSoffitList.Add(roofSoffit.Id);
				else
					roofSoffitToAnalizeList.Add(roofSoffit.Id);

				makeStep2();
			}

			using(BrxArray floorDataList = new BrxArray())
			{
				// The held-back soffits are appended after those added in the first pass, so every
				// soffit in the list gets its parts collected.
				roofSoffitList.AddRange(roofSoffitToAnalizeList);
				BrxLogManager.instance().WriteLine("collect part elements associated to roof soffit; Total of " + roofSoffitList.Count + " roof soffit");
				foreach (ElementId elementId in roofSoffitList)
				{
					Element roofSoffitElement = BrxElementId.getElement(elementId, document);
					if(roofSoffitElement == null)
						continue;
					BrxCacheFloorData roofSoffitElementCachedData = BrxCacheFloorData.getCacheFloorData(roofSoffitElement,true);
					if (roofSoffitElementCachedData == null)
						continue;

					// Fills subAreaIDs by reference. Only sub-areas that still resolve to an
					// element are passed to the caller, and the variable is reset so the next
					// soffit's lookup starts from null.
					BrxCacheManager.instance().getElementReferences(roofSoffitElement, ref subAreaIDs);
					if (subAreaIDs?.Count > 0)
					{
						foreach (var subAreaId in subAreaIDs)
						{
							if (BrxElementId.getElement(subAreaId, document) != null)
								pSubAreaIDs.Add(subAreaId);
						}

						subAreaIDs = null;
					}

					BrxElementPartsData elementFloorPartsData = new BrxElementPartsData();
					elementFloorPartsData.ElementId = new BrxElementId(elementId);


					ICollection<ElementId> elementPartIds = PartUtils.GetAssociatedParts(document, elementId, false, true);
					using (BrxElementIdArray partIds = new BrxElementIdArray())
					{
						foreach (ElementId partId in elementPartIds)
						{
							Part partElemnet = BrxElementId.getElement(partId, document) as Part;
							if (partElemnet == null)
								continue;

							// A part counts as merged if Revit reports it as merged or if it has
							// merged sub-part ids.
							bool isMergedPart = PartUtils.IsMergedPart(partElemnet);
							if (!isMergedPart)
							{
								partIds.clear();
								if (BrxUtil.getPartMergedSubPartIds(partElemnet, partIds) == ResultStatus.kOk && partIds.Size > 0)
									isMergedPart = true;
							}
							if (isMergedPart)
							{
								using (BrxElementIdArray partsIds = new BrxElementIdArray())
								{
									BrxUtil.getPartOriginalElementIds(partElemnet, partsIds);
									// A merged part built from more than one original element is
									// left out of this soffit's part list, so it is not attributed
									// to this soffit alone.
									if (partsIds.Size > 1)
									{ 
										continue;
									}

								}
							}


							BrxPartData partData = new BrxPartData();

							if (partData == null)
								continue;

							partData.setPartElement(partElemnet);

							elementFloorPartsData.Parts.Add(partData);
						}

						// Each soffit that reaches this point gets an entry, even when none of its
						// parts were kept.
						floorDataList.add(elementFloorPartsData);

						makeStep2();
					}
				}
						
				bool recalculate = false;
				#region Collect Floor geometry
				BrxLogManager.instance().WriteLine("get geometry and materials from parts for " + floorDataList.size() + " RoofSoffit");
				for (int i = 0, iMax = floorDataList.size(); i < iMax; ++i)
				{
					if (!(floorDataList.getAt(i) is BrxElementPartsData floorData) || floorData.ElementId == null)
						continue;
					Element floorElement = floorData.ElementId.getElement();
					if (floorElement == null)
						continue;
					if (!(calcContextData.getElementCacheData(floorElement.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) is BrxCacheFloorData floorElementCachedData))
						continue;
					// Computed entries keep their existing layers; the others have their layers
					// cleared and rebuilt with one layer and one part record per part.
					if (floorElementCachedData.Computed)
						continue;
					floorElementCachedData.Layers.Clear();
					for (int j = 0, jMax = floorData.Parts.Count; j < jMax; ++j)
					{
						BrxPartData partData = floorData.Parts[j];
						if (partData == null)
							continue;
						Part partElement = null;
						partData.getPartElement(ref partElement);
						if (partElement == null)
							continue;
						Material partMaterial = partData.Material;
						Material material = partData.Material;
						int materialFromOriginalPart = partData.MaterialByOriginal;
						BrxCacheLayerData layerCashedData = new BrxCacheLayerData();
						if (layerCashedData == null)
							continue;

						floorElementCachedData.Layers.Add(layerCashedData);
						BrxCachePartData partCachedData = new BrxCachePartData();
						if (partCachedData == null)
							continue;

						partCachedData.PartIds.add(partElement);
						partCachedData.Material = new BrxElementId(partMaterial.Id);
						partCachedData.MaterialByLayer = new BrxElementId(material.Id);
						partCachedData.IsExcluded = partElement.Excluded;
						// Excluded parts are switched back on so their geometry can be read after
						// regeneration. The recorded IsExcluded flag lets the second pass find
						// these parts and restore them. Changing Excluded edits the document, so
						// this needs an open Revit transaction.
						if (partElement.Excluded)
						{
							partElement.Excluded = false;
							recalculate = true;
						}

						// The original-part material is recorded only for soffits flagged
						// OriginalWithParts, and only when MaterialByOriginal is 0.
						if (floorElementCachedData.OriginalWithParts && materialFromOriginalPart == 0)
							partCachedData.MaterialFromOriginalPart = new BrxElementId(partMaterial.Id);

						Parameter parameter = partElement.get_Parameter((BuiltInParameter)(-1001139));
						if (parameter != null)
							partCachedData.Construction = parameter.AsString();

						layerCashedData.Parts.Add(partCachedData);

						// The solid is fetched for every part, but it is stored in Solid or in
						// SolidOfExcludedPart depending on the part data's PartExcluded flag.
						BrxSolid partSolid = BrxBodyManager.instance().getSolid(partElement);

						if (!partData.PartExcluded)
						{

							if (partCachedData.Solid == null)
							{
								partCachedData.Solid = partSolid;
							}
							else
							{
								if (partSolid != null)
								{
									BrxSolid unionSolid = partCachedData.Solid.boolOper(partSolid,
										BrxEnums.BrxBoolOperType.kBoolOperUnite);
									// A union result that fails validation is dropped, and the
									// earlier solid is kept.
									if (BrxSolid.isValid(unionSolid))
									{
										partCachedData.Solid.setSolid(unionSolid.getSolid());
									}
								}
							}

							// The area and volume come from the part itself for this material, so
							// parts that share a material each receive only their own share.
							partCachedData.Area +=
								partElement.GetMaterialArea(material.Id, false);
							partCachedData.Volume +=
								partElement.GetMaterialVolume(material.Id);
						}
						else
						{
							if (partCachedData.SolidOfExcludedPart == null)
							{
								partCachedData.SolidOfExcludedPart = partSolid;
							}
							else
							{

								if (partSolid != null)
								{
									BrxSolid unionSolid = partCachedData.SolidOfExcludedPart.boolOper(partSolid,
										BrxEnums.BrxBoolOperType.kBoolOperUnite);
									if (BrxSolid.isValid(unionSolid))
									{
										partCachedData.SolidOfExcludedPart.setSolid(unionSolid.getSolid());
									}
								}
							}
						}
								

					}
					makeStep2();
				}
				#endregion

				if(recalculate)
				{
					// Regeneration makes the parts that were switched on above produce their
					// geometry before their solids are read again.
					BrxUtil.documentRegenerate(null);

					#region Collect Floor geometry
					for (int i = 0, iMax = floorDataList.size(); i < iMax; ++i)
					{
						if (!(floorDataList.getAt(i) is BrxElementPartsData floorData) || floorData.ElementId == null)
							continue;
						if (!(calcContextData.getElementCacheData(floorData.ElementId.ElementId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) is BrxCacheFloorData floorElementCachedData))
							continue;
						if (floorElementCachedData.Computed)
							continue;
						// Only soffits flagged OriginalWithParts have their excluded parts
						// revisited. For each of them, every part recorded as excluded gets its
						// solid merged in and is then excluded again.
						if (!floorElementCachedData.OriginalWithParts)
							continue;
						foreach (BrxCacheLayerData layerCashedData in floorElementCachedData.Layers)
						{
							if (layerCashedData == null)
								continue;
							foreach (BrxCachePartData partCachedData in layerCashedData.Parts)
							{
								if (partCachedData == null)
									continue;
								if (!partCachedData.IsExcluded)
									continue;

								for (int j = 0, jMax = partCachedData.PartIds.Count; j < jMax; ++j)
								{
									Part partElement = partCachedData.PartIds.getElementAt(j) as Part;
									if (partElement == null)
										continue;

									// A fresh solid is read from the regenerated part instead of
									// reusing the one fetched before regeneration.
									BrxSolid partSolid = new BrxSolid();
									if (partSolid == null)
										continue;

									partSolid.getSolid(partElement);

									if (partCachedData.SolidOfExcludedPart == null)
									{
										partCachedData.SolidOfExcludedPart = partSolid;
									}
									else
									{

										if (partSolid != null)
										{
											BrxSolid unionSolid = partCachedData.SolidOfExcludedPart.boolOper(partSolid,
												BrxEnums.BrxBoolOperType.kBoolOperUnite);
											if (BrxSolid.isValid(unionSolid))
											{
												partCachedData.SolidOfExcludedPart.setSolid(unionSolid.getSolid());
											}
										}
									}

									// Restores the exclusion cleared in the first geometry pass,
									// so these parts end up excluded in the document as they were
									// before.
									partElement.Excluded = true;

								}
							}
						}
					}
					#endregion
				}

				// Completes the bar whether or not every planned step was taken.
				base.completeProgressBar2();

				BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getRoofSoffitWithExistingPartsGeometry done");
			}
			return ResultStatus.kOk;
		}
	}
}
