/*
 * Computes, for roof and soffit elements, per-layer part solids that ignore cutting voids, and
 * creates Revit parts for elements that cannot be handled that way.
 * getRoofSoffitGeometryWithoutSubtractions walks each element's cached floor data. It fills each
 * part cache's SolidWithoutSubstraction from Revit parts or from pieces of the split layer
 * geometry, then trims overlaps between layers. Elements it cannot resolve are collected and
 * passed in one call to getVoidRoofSoffitGeometry. That method creates parts in the document,
 * regenerates it and merges each new part's solid into the layer part cache with the matching
 * material. Both methods call makeStep2 once per element they get through.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers {

  public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard {

    /// <summary>
    /// roof and soffit process:
    ///   computes for each layer part the geometry as if there were no voids created by parts or ComponentInPlace.
    ///   Elements whose geometry is lost by voids are handed to getVoidRoofSoffitGeometry.
    /// </summary>
    /// <param name="roofSoffitList"></param>
    /// <returns></returns>
    protected ResultStatus getRoofSoffitGeometryWithoutSubtractions(
      List<ElementId> roofSoffitList
    ) {
      var dbgLog = BrxLogManager.instance();
      dbgLog.WriteLine("BrxAlgorithmDetectElements::getRoofSoffitGeometryWithoutSubtractions");

      var result = ResultStatus.kOk;
      var doc = BrxContext.currentContext().document();
      var calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
      var voidRoofSoffitIdList = new BrxElementIdArray();
      // voidRoofSoffitIdList and initialPartIdList are the same array, and this using block
      // disposes it when the loop and the void pass are finished, so it must not be used after the
      // block.
      using (var initialPartIdList = voidRoofSoffitIdList)
      using (var intersectionData = new BrxElementIntersectionData()) {
        // The bar is sized to the input count, but makeStep2 is only reached by elements that pass
        // the null and Computed checks, so skipped elements leave steps unused until
        // completeProgressBar2.
        resetProgressBar2(roofSoffitList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetRoofSoffitGeometryWithoutSubstractions));

        // The intersection data is filled from mInitialPartIdList once, before any element is
        // split, and the same object is then passed to the split of every element.
        intersectionData.getPartIds(this.mInitialPartIdList);
        // iterate now roof and soffit getting volumes of their layers
        foreach (var refId in roofSoffitList) {
          var elem = BrxElementId.getElement(refId, doc);
          if (elem == null) {
            continue;
          }

          var roofSoffitData =
            calculationContextData.getElementCacheData(refId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
          // Elements without floor cache data, or already marked Computed, are skipped and get no
          // progress step.
          if (roofSoffitData == null) {
            continue;
          }
          else if (roofSoffitData.Computed) {
            continue;
          }

          // The solid requested with 1 becomes the uncut body that is compared below with the cut
          // Solid. The one requested with 11 is stored through a fresh BrxSolid wrapper rather
          // than as the returned object.
          roofSoffitData.setSolidWithoutSubstractions(BrxBodyManager.instance().getSolid(elem, 1));
          var baseConfiguration = BrxBodyManager.instance().getSolid(elem, 11);
          if (baseConfiguration != null) {
            roofSoffitData.SolidBaseConfiguration = new BrxSolid();
            roofSoffitData.SolidBaseConfiguration.setSolid(baseConfiguration.getSolid());
          }
          // Example: an uncut volume of 2.5 with a cut volume of 0 means voids removed the whole
          // body, so the element is queued for part creation.
          if (BrxUtilDb.isBigger(roofSoffitData.SolidWithoutSubtractions.Volume, 0)
            && BrxUtilDb.isEqual(roofSoffitData.Solid.Volume, 0)) {
            // void through Parts or Family: missing, because only void for other elements
            // can be handled by getVoidRoofSoffitGeometry
            initialPartIdList.add(refId);
          }

          // split floor without "cutting voids"
          var floorWithJoin = new List<BrxSolid>();
          // floorWithJoin receives the split solids, which supply the part caches whose ids do not
          // resolve to a Revit Part.
          this.splitRoofSoffitLayerGeometryWithIntersectingElements(elem, roofSoffitData, intersectionData, floorWithJoin);

          #region void cut as join: cut these in parts as well
          var joinAsVoidCount = 0;
          for (int j = 0, layerCount = roofSoffitData.Layers.Count; j < layerCount; ++j) {
            var layerData = roofSoffitData.Layers[j];
            if (layerData == null)
              continue;
            for (int p = 0, partsCount = layerData.Parts.Count; p < partsCount; ++p) {
              var partCacheData = layerData.Parts[p];
              if (partCacheData == null)
                continue;
              for (int idCount = partCacheData.PartIds.Count, j2 = 0; j2 < idCount; ++j2) {
                // An id that does not resolve to a Part takes its solid from floorWithJoin instead
                // of from a Revit part.
                var part = partCacheData.PartIds.getElementAt(j2) as Part;
                BrxSolid solid;
                if (part == null) {
                  solid = null;

                  int removeIdx = -1;
                  double maxSolidVolume = 0;
                  {
                    // Picks the split piece whose intersection with the part's cut Solid has the
                    // largest volume, and assigns the whole piece, not the intersection. Example:
                    // intersections of 0.4 and 1.2 select the second piece.
                    for (int c = 0, solidCount = floorWithJoin.Count; c < solidCount; ++c) {
                      var cutSolid = floorWithJoin[c];
                      if (cutSolid == null)
                        continue;
                      cutSolid = cutSolid.boolOper(partCacheData.Solid, BrxBoolOperType.kBoolOperIntersect);
                      if (!BrxSolid.isValid(cutSolid))
                        continue;
                      if (removeIdx < 0 || maxSolidVolume < cutSolid.Volume) {
                        maxSolidVolume = cutSolid.Volume;
                        removeIdx = c;
                      }
                    }
                    if (removeIdx >= 0) {
                      solid = floorWithJoin[removeIdx];
                      // Removing the chosen piece keeps it from being assigned to a later part id.
                      floorWithJoin.RemoveAt(removeIdx);
                    }
                  }
                }
                else {
                  // Excluded parts contribute no solid here.
                  if (part.Excluded) {
                    continue;
                  }
                  solid = BrxBodyManager.instance().getSolid(part, 1);
                }

                if (BrxSolid.isValid(solid)) {
                  // The first valid solid for a part cache is stored as is and counted in
                  // joinAsVoidCount. Later ones are united into it, and a failed union keeps the
                  // previous body.
                  if (partCacheData.SolidWithoutSubstraction == null) {
                    partCacheData.SolidWithoutSubstraction = solid;
                    ++joinAsVoidCount;
                  }
                  else {
                    var clonedSolid = partCacheData.SolidWithoutSubstraction.boolOper(solid, BrxBoolOperType.kBoolOperUnite);
                    if (BrxSolid.isValid(clonedSolid)) {
                      partCacheData.SolidWithoutSubstraction.setSolid(clonedSolid.getSolid());
                    }
                  }
                }
              }

              // fallback: should not happen
              if (!BrxSolid.isValid(partCacheData.SolidWithoutSubstraction)) {
                // Without a valid uncut solid the part cache falls back to a copy of its cut solid,
                // so later steps always have a body to work with when Solid is set.
                partCacheData.SolidWithoutSubstraction = partCacheData.Solid != null ? partCacheData.Solid.clone() : null;
              }
              // Removes the excluded part's body from the uncut solid. If the subtraction gives no
              // valid solid, the uncut solid stays unchanged.
              if (BrxSolid.isValid(partCacheData.SolidOfExcludedPart)
                && BrxSolid.isValid(partCacheData.SolidWithoutSubstraction)) {
                var cuttedSolid = partCacheData.SolidWithoutSubstraction.boolOper(partCacheData.SolidOfExcludedPart, BrxBoolOperType.kBoolOperSubtract);
                if (BrxSolid.isValid(cuttedSolid)) {
                  partCacheData.SolidWithoutSubstraction.setSolid(cuttedSolid.getSolid());
                }
              }
            }
          }
          #endregion

          // For elements flagged OriginalWithParts, three passes follow in order: subtract the
          // other layers' cut bodies, drop pieces detached from the cut body, then resolve
          // overlaps between layers.
          if (roofSoffitData.OriginalWithParts) {
            for (int s = 0, layerCount = roofSoffitData.Layers.Count; s < layerCount; ++s) {
              var actualPartList = roofSoffitData.Layers[s];
              if (actualPartList == null)
                continue;

              for (int s2 = 0; s2 < layerCount; ++s2) {
                if (s == s2) {
                  continue;
                }

                var checkPartList = roofSoffitData.Layers[s2];
                if (checkPartList == null)
                  continue;
                for (int s3 = 0, q = actualPartList.Parts.Count; s3 < q; ++s3) {
                  var actualPartData = actualPartList.Parts[s3];
                  if (actualPartData == null || actualPartData.SolidWithoutSubstraction == null) {
                    continue;
                  }

                  for (int i = 0, r = checkPartList.Parts.Count; i < r; ++i) {
                    var checkPartData = checkPartList.Parts[i];
                    if (checkPartData == null) {
                      continue;
                    }
                    else if (checkPartData.Solid != null) {
                      // Each part of another layer contributes its cut Solid, or its excluded body
                      // when Solid is null.
                      actualPartData.SolidWithoutSubstraction = actualPartData.SolidWithoutSubstraction.boolOper(checkPartData.Solid, BrxBoolOperType.kBoolOperSubtract);
                    }
                    else if (checkPartData.SolidOfExcludedPart != null) {
                      actualPartData.SolidWithoutSubstraction = actualPartData.SolidWithoutSubstraction.boolOper(checkPartData.SolidOfExcludedPart, BrxBoolOperType.kBoolOperSubtract);
                    }
                  }
                }
              }
              for (int s2 = 0, q = actualPartList.Parts.Count; s2 < q; ++s2) {
                var actualPartData = actualPartList.Parts[s2];
                if (actualPartData == null || actualPartData.SolidWithoutSubstraction == null || actualPartData.Solid == null) {
                  continue;
                }
                // Uniting the part's own cut Solid back in means the uncut body contains at least
                // the cut body after the subtractions above.
                actualPartData.SolidWithoutSubstraction = actualPartData.SolidWithoutSubstraction.boolOper(actualPartData.Solid, BrxBoolOperType.kBoolOperUnite);
              }
            }

            // #172
            for (int t = 0, p = roofSoffitData.Layers.Count; t < p; ++t) {
              var actualPartList = roofSoffitData.Layers[t];
              if (actualPartList == null)
                continue;
              for (int i = 0, q = actualPartList.Parts.Count; i < q; ++i) {
                var partData = actualPartList.Parts[i];
                if (partData == null) {
                  continue;
                }
                if (partData.SolidWithoutSubstraction == null || partData.Solid == null) {
                  continue;
                }
                using (var array = new BrxArray()) {
                  // Only parts with both solids set are checked, because the cut Solid is the
                  // reference for which pieces remain.
                  partData.SolidWithoutSubstraction.splitInDistinctBodyArray(array);
                  if (array.size() >= 2) {
                    // keep only the solid pieces attached to the solid
                    for (int count = 0, m = array.size(); count < m; ++count) {
                      var bodyList = array.getAt(count) as BrxSolid;
                      // A piece whose intersection with the cut Solid is not valid is subtracted
                      // from the uncut body. Example: of three pieces where only the first touches
                      // Solid, just the first remains.
                      if (!BrxSolid.isValid(partData.Solid.boolOper(bodyList, BrxBoolOperType.kBoolOperIntersect))) {
                        partData.SolidWithoutSubstraction = partData.SolidWithoutSubstraction.boolOper(bodyList, BrxBoolOperType.kBoolOperSubtract);
                      }
                    }
                  }
                }
              }
            }

            for (int t = 0, p = roofSoffitData.Layers.Count; t < p; ++t) {
              var actualPartList = roofSoffitData.Layers[t];
              if (actualPartList == null)
                continue;
              // Only later layers are subtracted, so an overlap stays with the higher-index layer.
              // Example: with layers 0, 1 and 2, layer 0 loses its overlap with 1 and 2, layer 1
              // loses its overlap with 2, and layer 2 keeps everything. Each later layer is
              // subtracted as it was before its own pass.
              for (int t2 = t + 1; t2 < p; ++t2) {
                var checkList = roofSoffitData.Layers[t2];
                if (checkList == null) {
                  continue;
                }
                for (int i = 0, q = actualPartList.Parts.Count; i < q; ++i) {
                  var partData = actualPartList.Parts[i];
                  if (partData == null || partData.SolidWithoutSubstraction == null) {
                    continue;
                  }
                  for (int s3 = 0, r = checkList.Parts.Count; s3 < r; ++s3) {
                    var checkPartData = checkList.Parts[s3];
                    if (checkPartData == null
                      || checkPartData.SolidWithoutSubstraction == null)
                      continue;
                    partData.SolidWithoutSubstraction = partData.SolidWithoutSubstraction.boolOper(checkPartData.SolidWithoutSubstraction, BrxBoolOperType.kBoolOperSubtract);
                  }
                }
              }
            }
          }

          // joinAsVoidCount is zero when no part cache received its first uncut solid in this
          // call. A single-layer element can therefore be added here as well as by the volume
          // check above.
          if (joinAsVoidCount == 0 && roofSoffitData.Layers.Count == 1) {
            // easy because it is only one layer
            initialPartIdList.add(refId);
          }

          // Called once for each element that reaches this point.
          this.makeStep2();
        }

        // The void pass runs once for all queued elements, and its status becomes the return
        // value. With nothing queued, the result stays kOk.
        if (initialPartIdList.Count > 0) {
          var elementList = new List<ElementId>();
          initialPartIdList.convertToElementIdList(elementList);
          result = getVoidRoofSoffitGeometry(elementList);
        }

        this.completeProgressBar2();

        dbgLog.WriteLine("BrxAlgorithmDetectElements::getRoofSoffitGeometryWithoutSubtractions done");
      }

      return result;
    }

    /// <summary>
    /// Creates Revit parts for the given roof and soffit elements, regenerates the document and
    /// merges each part's solid into the layer part cache with the matching material. Returns
    /// kNullReference for a missing document or list and kNotFound for an empty list. Otherwise it
    /// returns kOk, including when Revit rejects the list for part creation.
    /// </summary>
    protected ResultStatus getVoidRoofSoffitGeometry(
      List<ElementId> roofSoffitList
    ) {
      var dbgLog = BrxLogManager.instance();
      dbgLog.WriteLine("BrxAlgorithmDetectElements::getVoidRoofSoffitGeometry");

      var doc = BrxContext.currentContext().document();

      Material voidMaterial = null;
      Material requestedMaterial = null;
      if (doc == null)
        return ResultStatus.kNullReference;
      if (roofSoffitList == null)
        return ResultStatus.kNullReference;
      else if (roofSoffitList.Count == 0)
        return ResultStatus.kNotFound;

      // If Revit reports the list as not valid for parts, nothing is created and the caller still
      // gets kOk.
      if (!Autodesk.Revit.DB.PartUtils.AreElementsValidForCreateParts(doc, roofSoffitList))
        return ResultStatus.kOk;

      dbgLog.WriteLine("create parts for " + roofSoffitList.Count + " roof soffit;");
      // Parts are created for all elements in one call, and the document is regenerated before the
      // parts are read back below.
      Autodesk.Revit.DB.PartUtils.CreateParts(doc, roofSoffitList);
      // try to regenerate document
      BrxUtil.documentRegenerate(null);

      dbgLog.WriteLine("getVoidRoofSoffitGeometry; iterate " + roofSoffitList.Count + " roof soffit");

      BrxCachePartData partCache = null;
      BrxCacheLayerData layerCache;
      BrxSolid subsolid;
      BrxElementId newMaterialId;

      // load new parts
      foreach (var roofSoffitId in roofSoffitList) {
        if (roofSoffitId == null)
          continue;
        var elem = BrxElementId.getElement(roofSoffitId);
        if (elem == null)
          continue;
        var roofSoffitData = BrxCacheFloorData.getCacheFloorData(elem, true);
        if (roofSoffitData == null) {
          continue;
        }

        if (!PartUtils.HasAssociatedParts(doc, roofSoffitId)) {
          continue;
        }

        // Both flags are true, so parts that themselves have parts, and all child parts, are
        // returned as well.
        var associatedPartIdSet = PartUtils.GetAssociatedParts(doc, roofSoffitId, true, true);
        var partCount = 0;
        if (associatedPartIdSet != null) {
          foreach (var partId in associatedPartIdSet) {
            if (partId == null) {
              continue;
            }
            var part = BrxElementId.getElement(partId) as Part;
            if (part == null) {
              continue;
            }

            // The part's material selects the layer. Parts without a material are skipped and not
            // counted.
            BrxUtil.getElementMaterial(part, false, false, ref requestedMaterial);
            if (requestedMaterial == null) {
              continue;
            }

            int storageLayerIndex = -1;
            ResultStatus checkHasMaterial;
            // In-place elements use no material lookup: a single layer takes every part, and with
            // several layers all parts are skipped.
            if (roofSoffitData.IsInPlace) {
              if (roofSoffitData.Layers.Count == 1) {
                storageLayerIndex = 0;
                checkHasMaterial = ResultStatus.kFound;
              }
              else {
                checkHasMaterial = ResultStatus.kNotFound;
              }
            }
            else {
              checkHasMaterial = roofSoffitData.findLayerByMaterial(requestedMaterial.Id, ref storageLayerIndex);
            }
            if (checkHasMaterial != ResultStatus.kFound)
              continue;

            layerCache = roofSoffitData.Layers[storageLayerIndex];
            if (layerCache == null)
              continue;
            partCache = null;
            if (layerCache.Parts.Count > 0) {
              // Looks for an existing part cache with the same material. The break keeps the
              // match, and otherwise partCache is reset, so the loop ends with null when nothing
              // matches.
              for (int k = 0, x = layerCache.Parts.Count; k < x; ++k) {
                partCache = layerCache.Parts[k];
                if (partCache == null) {
                  continue;
                }
                newMaterialId = partCache.MaterialByLayer;
                if (newMaterialId != null) {
                  if (newMaterialId.CompareTo(requestedMaterial) == 0) {
                    break;
                  }
                }
                partCache = null;
              }

              // A match gets the part's solid as its uncut body, or has that solid united into the
              // existing one. A failed union keeps the old body.
              if (partCache != null) {
                if (!BrxSolid.isValid(partCache.SolidWithoutSubstraction)) {
                  partCache.SolidWithoutSubstraction = BrxBodyManager.instance().getSolid(part);
                }
                else {
                  subsolid = BrxBodyManager.instance().getSolid(part);
                  if (BrxSolid.isValid(subsolid)) {
                    var csolid = partCache.SolidWithoutSubstraction.boolOper(subsolid, BrxBoolOperType.kBoolOperUnite);
                    if (BrxSolid.isValid(csolid)) {
                      partCache.SolidWithoutSubstraction = csolid;
                    }
                  }
                }
              }
            }

            // With no match, a new part cache is added. Its material comes from the layer type
            // data, not from the part. Its area and volume are the element's totals for the part's
            // material, not the part's own.
            if (partCache == null) {
              partCache = new BrxCachePartData();
              partCache.PartIds.add(part);
              partCache.MaterialByLayer = new BrxElementId(layerCache.TypeLayerData.MaterialId.ElementId);
              partCache.SolidWithoutSubstraction = BrxBodyManager.instance().getSolid(part);
              partCache.IsExcluded = part.Excluded;
              partCache.Area = elem.GetMaterialArea(requestedMaterial.Id, false);
              partCache.Volume = elem.GetMaterialVolume(requestedMaterial.Id);
              layerCache.Parts.Add(partCache);
            }

            // partCount counts the parts that reached a layer, whether merged or added.
            ++partCount;
          }
        }

        // Example: a single-layer element whose parts all lack a material reaches here with
        // partCount 0 and gets one cache built from the element's own material and solids.
        if (partCount == 0 && roofSoffitData.Layers.Count == 1) {
          // for single layer this method must create part
          // (occur only through manipulation in the database)

          partCache = new BrxCachePartData();
          voidMaterial = null;
          BrxUtil.getElementMaterial(elem, false, false, ref voidMaterial);
          var onlyLayer = roofSoffitData.Layers[0];
          // The cache is only added when the element has a material and the layer exists.
          if (partCache != null && voidMaterial != null && onlyLayer != null) {
            partCache.MaterialByLayer = new BrxElementId(voidMaterial.Id);
            partCache.Solid = roofSoffitData.Solid;
            partCache.SolidWithoutSubstraction = roofSoffitData.SolidWithoutSubtractions;
            partCache.Area = elem.GetMaterialArea(voidMaterial.Id, false);
            partCache.Volume = elem.GetMaterialVolume(voidMaterial.Id);

            onlyLayer.Parts.Add(partCache);
          }
        }

        this.makeStep2();
      }

      dbgLog.WriteLine("BrxAlgorithmDetectElements::getVoidRoofSoffitGeometry done");
      // Elements skipped along the way do not change the status.
      return ResultStatus.kOk;
    }
  }
}
