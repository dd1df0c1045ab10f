/*
 * Builds, for each floor or foundation slab in the given list, a second set of per-part layer
 * solids (SolidWithoutSubstraction) next to each part's existing Solid, and stores them in the
 * shared calculation cache. Both methods follow the same path: read the element's kFloor body and
 * centerline-based body, split the layer geometry against intersecting elements, then give each
 * layer part a body from its Revit Part or, for entries without one, from the intersecting piece
 * it overlaps most. When the element was originally divided into parts, three more boolean passes
 * trim overlap between layers. Some elements are collected while the loop runs and handed together
 * to getVoidFloorsGeometry at the end: those whose cut solid is empty while the other solid has
 * volume, and those left with one layer where no part received a first body. Progress bar 2 is
 * reset before the loop, stepped once per processed element and completed at the end.
 */
namespace Jalranix.BrxDataManagers
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Runtime;


  using Autodesk.Revit.DB;
  using Jalranix.BrxData;
  using Jalranix.BrxGeometry;
  using Jalranix.BrxUtils;
  using Jalranix.BrxUi;
  using Jalranix.BrxEnums;
  using Jalranix.BrxDiagnosis;


  public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
  {
    /// <summary>
    /// Handles floors. Only ids whose element resolves and whose cache entry is a BrxCacheFloorData
    /// not yet Computed are processed; other ids are skipped without advancing the progress bar.
    /// Returns kOk unless at least one element was queued for recalculation, in which case the
    /// status of getVoidFloorsGeometry is returned.
    /// </summary>
    protected ResultStatus getFloorsGeometryWithoutSubtractions(List<ElementId> floorList)
    {
      BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsGeometryWithoutSubtractions");
      Document doc = BrxContext.currentContext().document();
      BrxBuildingBookCalculationContextData cd = BrxBuildingBookManager.instance().CalculationContextData;
      ResultStatus result = ResultStatus.kOk;


      // Collects ids across the whole loop, so getVoidFloorsGeometry runs once for all queued
      // elements instead of once per element.
      using (BrxElementIdArray floorsToRecalculate = new BrxElementIdArray())
      {

        // A single intersection-data object, loaded with mInitialPartIdList, is shared by every
        // element's split call in the loop.
        using (BrxElementIntersectionData ied = new BrxElementIntersectionData())
        {
          // The bar total is floorList.Count, but makeStep2 runs only for processed elements. When
          // ids are skipped, the bar stays below its total until completeProgressBar2 finishes it.
          this.resetProgressBar2(floorList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetFloorGeometryWithoutSubstractions));
          ied.getPartIds(mInitialPartIdList);
          foreach (ElementId elementId in floorList)
          {
            Element element = BrxElementId.getElement(elementId, doc);
            if (element != null)
            {
              // The 'as' cast gives null for any other cache data type, and such ids are skipped
              // just like entries already marked Computed.
              BrxCacheFloorData cacheData = cd.getElementCacheData(elementId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
              if (cacheData != null && !cacheData.Computed)
              {
                cacheData.setSolidWithoutSubstractions(BrxBodyManager.instance().getSolid(element, (int)EBrxSolidType.kFloor));
                // The centerline-curve body is copied into a new BrxSolid through
                // setSolid/getSolid instead of storing the returned object. When it is null,
                // SolidBaseConfiguration keeps its earlier value.
                BrxSolid tSolid = BrxBodyManager.instance().getSolid(element, (int)EBrxSolidType.kElementCenterlineCurveMethod);
                if (tSolid != null)
                {
                  cacheData.SolidBaseConfiguration = new BrxSolid();
                  cacheData.SolidBaseConfiguration.setSolid(tSolid.getSolid());
                }

                // Queues elements whose uncut element solid has volume while the cut Solid is
                // empty. For example, volumes of 12.0 and 0.0 queue the element. The same id can
                // be added again by the single-layer check further down.
                if (BrxUtilDb.isBigger(cacheData.SolidWithoutSubtractions.Volume, 0.0) && BrxUtilDb.isEqual(cacheData.Solid.Volume, 0.0))
                {
                  floorsToRecalculate.add(elementId);
                }

                // Receives the pieces produced by the split. Each piece is removed once it is
                // assigned, so a piece is given to at most one part entry.
                List<BrxSolid> intersectingGeometry = new List<BrxSolid>();
                this.splitFloorLayerGeometryWithIntersectingElements(element, cacheData, ied, intersectingGeometry);
                // Counts only parts whose SolidWithoutSubstraction was null and received its first
                // body in this loop. Bodies united into an existing solid, and solids already set
                // before the loop, are not counted.
                int missingSolids = 0;
                for (int i = 0; i < cacheData.Layers.Count; ++i)
                {
                  BrxCacheLayerData layer = cacheData.Layers[i];
                  if (layer != null)
                  {
                    for (int j = 0; j < layer.Parts.Count; ++j)
                    {
                      BrxCachePartData cPart = layer.Parts[j];
                      if (cPart != null)
                      {
                        for (int k = 0; k < cPart.PartIds.Count; ++k)
                        {
                          // Any entry that is not a Part, whether null or another element type, is
                          // matched against the intersecting pieces instead.
                          Part part = cPart.PartIds.getElementAt(k) as Part;
                          BrxSolid tsolid = null;
                          if (part == null)
                          {
                            // Picks the piece whose intersection with cPart.Solid is valid and
                            // largest. For example, overlaps of 2.0, invalid and 5.0 give pos 2.
                            // The 'pos < 0' test accepts the first valid overlap whatever its
                            // volume. The whole piece is taken, not the intersection.
                            int pos = -1;
                            double currBest = 0.0;
                            for (int l = 0; l < intersectingGeometry.Count; ++l)
                            {
                              BrxSolid intersection = intersectingGeometry[l];
                              if (intersection != null)
                              {
                                intersection = intersection.boolOper(cPart.Solid, BrxBoolOperType.kBoolOperIntersect);
                                if (BrxSolid.isValid(intersection))
                                {
                                  if (pos < 0 || currBest < intersection.Volume)
                                  {
                                    currBest = intersection.Volume;
                                    pos = l;
                                  }
                                }
                              }
                            }
                            if (pos >= 0)
                            {
                              tsolid = intersectingGeometry[pos];
                              intersectingGeometry.RemoveAt(pos);
                            }
                          }
                          else if (part.Excluded)
                          {
                            // Excluded Parts add no body here. Their volume comes in only through
                            // SolidOfExcludedPart after the loop.
                            continue;
                          }
                          else
                          {
                            // Included Parts use their own kFloor body.
                            tsolid = BrxBodyManager.instance().getSolid(part, (int)EBrxSolidType.kFloor);
                          }


                          if (BrxSolid.isValid(tsolid))
                          {
                            // The first valid body is stored as is. Later bodies are united into
                            // it, and a union that comes back invalid leaves the current solid
                            // unchanged.
                            if (cPart.SolidWithoutSubstraction == null)
                            {
                              cPart.SolidWithoutSubstraction = tsolid;
                              ++missingSolids;
                            }
                            else
                            {
                              BrxSolid tmp = cPart.SolidWithoutSubstraction.boolOper(tsolid, BrxBoolOperType.kBoolOperUnite);
                              if (BrxSolid.isValid(tmp))
                              {
                                // The result is written into the existing object with setSolid, so
                                // the reference held by cPart stays the same.
                                cPart.SolidWithoutSubstraction.setSolid(tmp.getSolid());
                              }
                            }
                          }

                        }

                        // Fallback: a part that received no valid body takes a copy of its cut solid. After
                        // this step SolidWithoutSubstraction is valid whenever Solid is.
                        if (!BrxSolid.isValid(cPart.SolidWithoutSubstraction))
                        {
                          cPart.SolidWithoutSubstraction = cPart.Solid != null ? cPart.Solid.clone() : null;
                        }

                        // Removes the excluded part's volume. If the subtraction comes back
                        // invalid, the solid is left as it was.
                        if (BrxSolid.isValid(cPart.SolidOfExcludedPart) && BrxSolid.isValid(cPart.SolidWithoutSubstraction))
                        {
                          BrxSolid tmp = cPart.SolidWithoutSubstraction.boolOper(cPart.SolidOfExcludedPart, BrxBoolOperType.kBoolOperSubtract);
                          if (BrxSolid.isValid(tmp))
                          {
                            cPart.SolidWithoutSubstraction.setSolid(tmp.getSolid());
                          }
                        }
                      }
                    }
                  }
                }

                // The three passes run in a fixed order, and each uses the results of the one
                // before. Pass one cuts other layers' solids out of each part and then adds back
                // the part's own Solid. Pass two drops lumps that do not touch the part's Solid.
                // Pass three removes overlap between layers, keeping it in the later layer.
                if (cacheData.OriginalWithParts)
                {
                  for (int i = 0; i < cacheData.Layers.Count; ++i)
                  {
                    BrxCacheLayerData bcl = cacheData.Layers[i];
                    if (bcl != null)
                    {
                      // j runs over every other layer in both directions, so each layer is cut by
                      // all the others, not only by those after it.
                      for (int j = 0; j < cacheData.Layers.Count; ++j)
                      {
                        if (i != j)
                        {
                          BrxCacheLayerData bcl2 = cacheData.Layers[j];
                          if (bcl2 != null)
                          {
                            for (int k = 0; k < bcl.Parts.Count; ++k)
                            {
                              BrxCachePartData cpd = bcl.Parts[k];
                              if (cpd != null && cpd.SolidWithoutSubstraction != null)
                              {
                                for (int l = 0; l < bcl2.Parts.Count; ++l)
                                {
                                  BrxCachePartData cpd2 = bcl2.Parts[l];
                                  if (cpd2 != null)
                                  {
                                    // A part's cut Solid is used when it exists. Its excluded-part
                                    // solid is used only when Solid is null. These results are
                                    // assigned without a validity check.
                                    if (cpd2.Solid != null)
                                    {
                                      cpd.SolidWithoutSubstraction = cpd.SolidWithoutSubstraction.boolOper(cpd2.Solid, BrxBoolOperType.kBoolOperSubtract);
                                    }
                                    else if (cpd2.SolidOfExcludedPart != null)
                                    {
                                      cpd.SolidWithoutSubstraction = cpd.SolidWithoutSubstraction.boolOper(cpd2.SolidOfExcludedPart, BrxBoolOperType.kBoolOperSubtract);
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                      // Uniting with the part's own Solid after the subtractions makes the part's
                      // cut body fully contained in SolidWithoutSubstraction again.
                      for (int j = 0; j < bcl.Parts.Count; ++j)
                      {
                        BrxCachePartData cpd = bcl.Parts[j];
                        if (cpd != null && cpd.SolidWithoutSubstraction != null && cpd.Solid != null)
                        {
                          cpd.SolidWithoutSubstraction = cpd.SolidWithoutSubstraction.boolOper(cpd.Solid, BrxBoolOperType.kBoolOperUnite);
                        }
                      }
                    }
                  }

                  // Pass two: removes disconnected lumps of a part's solid that do not overlap the
                  // part's cut Solid.
                  for (int i = 0; i < cacheData.Layers.Count; ++i)
                  {
                    BrxCacheLayerData bcl = cacheData.Layers[i];
                    if (bcl != null)
                    {
                      for (int j = 0; j < bcl.Parts.Count; ++j)
                      {
                        BrxCachePartData cpd = bcl.Parts[j];
                        if (cpd != null && cpd.SolidWithoutSubstraction != null && cpd.Solid != null)
                        {
                          BrxArray ba = new BrxArray();
                          using (ba)
                          {
                            cpd.SolidWithoutSubstraction.splitInDistinctBodyArray(ba);
                            // A solid made of a single body, or of none, is left untouched.
                            if (ba.size() < 2)
                            {
                              continue;
                            }

                            for (int j2 = 0; j2 < ba.size(); ++j2)
                            {
                              BrxSolid bs = ba.getAt(j2) as BrxSolid;
                              // cpd.Solid is non-null here because of the check above. For
                              // example, a result split into three lumps, where one lump misses
                              // Solid, keeps the two lumps that touch it.
                              if (!BrxSolid.isValid(cpd.Solid.boolOper(bs, BrxBoolOperType.kBoolOperIntersect)))
                              {
                                cpd.SolidWithoutSubstraction = cpd.SolidWithoutSubstraction.boolOper(bs, BrxBoolOperType.kBoolOperSubtract);
                              }
                            }
                          }
                        }
                      }
                    }
                  }

                  // Pass three: because j starts at i + 1, only earlier layers lose volume. With
                  // three layers, layer 0 loses what layers 1 and 2 cover, layer 1 loses what
                  // layer 2 covers, and layer 2 is unchanged.
                  for (int i = 0; i < cacheData.Layers.Count; ++i)
                  {
                    BrxCacheLayerData bcl = cacheData.Layers[i];
                    if (bcl != null)
                    {
                      for (int j = i + 1; j < cacheData.Layers.Count; ++j)
                      {
                        BrxCacheLayerData bcl2 = cacheData.Layers[j];
                        if (bcl2 != null)
                        {
                          for (int k = 0; k < bcl.Parts.Count; ++k)
                          {
                            BrxCachePartData cpd = bcl.Parts[k];
                            if (cpd != null && cpd.SolidWithoutSubstraction != null)
                            {
                              for (int l = 0; l < bcl2.Parts.Count; ++l)
                              {
                                BrxCachePartData cpd2 = bcl2.Parts[l];
                                if (cpd2 != null && cpd2.SolidWithoutSubstraction != null)
                                {
                                  cpd.SolidWithoutSubstraction = cpd.SolidWithoutSubstraction.boolOper(cpd2.SolidWithoutSubstraction, BrxBoolOperType.kBoolOperSubtract);
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }

                // A single-layer element where no part received a first body in the loop is sent
                // to recalculation.
                if (missingSolids == 0 && cacheData.Layers.Count == 1)
                {
                  floorsToRecalculate.add(elementId);
                }


                // Advances the bar only for elements that reached processing.
                this.makeStep2();
              }
            }
          }

          // When nothing was queued, result stays kOk. Otherwise the ids are copied into a List
          // and the recalculation's status replaces it.
          if (floorsToRecalculate.Count > 0)
          {
            List<ElementId> list = new List<ElementId>();
            floorsToRecalculate.convertToElementIdList(list);
            result = getVoidFloorsGeometry(list);
          }
          // Runs whether or not a recalculation took place.
          this.completeProgressBar2();
          BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsGeometryWithoutSubtractions done");
        }
      }
      return result;
    }

    /// <summary>
    /// Runs the same algorithm as getFloorsGeometryWithoutSubtractions for foundation slabs. It
    /// differs only in the progress label and in splitting layers with
    /// splitSlabLayerGeometryWithIntersectingElements. Its log lines carry the same text as the
    /// floor method's.
    /// </summary>
    protected ResultStatus getSlabsGeometryWithoutSubtractions(List<ElementId> floorList)
    {
      BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsGeometryWithoutSubtractions");
      Document doc = BrxContext.currentContext().document();
      BrxBuildingBookCalculationContextData cd = BrxBuildingBookManager.instance().CalculationContextData;
      ResultStatus result = ResultStatus.kOk;


      // Gathers queued ids for the single getVoidFloorsGeometry call made after the loop.
      using (BrxElementIdArray floorsToRecalculate = new BrxElementIdArray())
      {

        using (BrxElementIntersectionData ied = new BrxElementIntersectionData())
        {
          // The bar total is the full id count, while steps happen only for processed slabs.
          this.resetProgressBar2(floorList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetFoundationSlabGeometryWithoutSubstractions));
          ied.getPartIds(mInitialPartIdList);
          foreach (ElementId elementId in floorList)
          {
            Element element = BrxElementId.getElement(elementId, doc);
            if (element != null)
            {
              // Slabs use the same BrxCacheFloorData type. Other cache types and entries already
              // Computed are skipped.
              BrxCacheFloorData cacheData = cd.getElementCacheData(elementId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
              if (cacheData != null && !cacheData.Computed)
              {
                cacheData.setSolidWithoutSubstractions(BrxBodyManager.instance().getSolid(element, (int)EBrxSolidType.kFloor));
                // The centerline-curve body is copied into a new SolidBaseConfiguration object.
                // When it is null, the old value is kept.
                BrxSolid tSolid = BrxBodyManager.instance().getSolid(element, (int)EBrxSolidType.kElementCenterlineCurveMethod);
                if (tSolid != null)
                {
                  cacheData.SolidBaseConfiguration = new BrxSolid();
                  cacheData.SolidBaseConfiguration.setSolid(tSolid.getSolid());
                }

                // Queues slabs with an uncut volume above zero and an empty cut Solid, for example
                // 8.0 against 0.0.
                if (BrxUtilDb.isBigger(cacheData.SolidWithoutSubtractions.Volume, 0.0) && BrxUtilDb.isEqual(cacheData.Solid.Volume, 0.0))
                {
                  floorsToRecalculate.add(elementId);
                }

                List<BrxSolid> intersectingGeometry = new List<BrxSolid>();
                // Fills intersectingGeometry with the pieces that the part-less entries below draw
                // from.
                this.splitSlabLayerGeometryWithIntersectingElements(element, cacheData, ied, intersectingGeometry);
                // Counts first-time assignments only, as in the floor method.
                int missingSolids = 0;
                for (int i = 0; i < cacheData.Layers.Count; ++i)
                {
                  BrxCacheLayerData layer = cacheData.Layers[i];
                  if (layer != null)
                  {
                    for (int j = 0; j < layer.Parts.Count; ++j)
                    {
                      BrxCachePartData cPart = layer.Parts[j];
                      if (cPart != null)
                      {
                        for (int k = 0; k < cPart.PartIds.Count; ++k)
                        {
                          Part part = cPart.PartIds.getElementAt(k) as Part;
                          BrxSolid tsolid = null;
                          if (part == null)
                          {
                            // Chooses the piece with the largest valid overlap with cPart.Solid
                            // and removes it from the pool, so later entries cannot reuse it.
                            int pos = -1;
                            double currBest = 0.0;
                            for (int l = 0; l < intersectingGeometry.Count; ++l)
                            {
                              BrxSolid intersection = intersectingGeometry[l];
                              if (intersection != null)
                              {
                                intersection = intersection.boolOper(cPart.Solid, BrxBoolOperType.kBoolOperIntersect);
                                if (BrxSolid.isValid(intersection))
                                {
                                  if (pos < 0 || currBest < intersection.Volume)
                                  {
                                    currBest = intersection.Volume;
                                    pos = l;
                                  }
                                }
                              }
                            }
                            if (pos >= 0)
                            {
                              tsolid = intersectingGeometry[pos];
                              intersectingGeometry.RemoveAt(pos);
                            }
                          }
                          else if (part.Excluded)
                          {
                            // Excluded Parts add nothing to the united body.
                            continue;
                          }
                          else
                          {
                            tsolid = BrxBodyManager.instance().getSolid(part, (int)EBrxSolidType.kFloor);
                          }


                          if (BrxSolid.isValid(tsolid))
                          {
                            // The first valid body is stored directly. Later ones are united in
                            // place, and an invalid union is ignored.
                            if (cPart.SolidWithoutSubstraction == null)
                            {
                              cPart.SolidWithoutSubstraction = tsolid;
                              ++missingSolids;
                            }
                            else
                            {
                              BrxSolid tmp = cPart.SolidWithoutSubstraction.boolOper(tsolid, BrxBoolOperType.kBoolOperUnite);
                              if (BrxSolid.isValid(tmp))
                              {
                                cPart.SolidWithoutSubstraction.setSolid(tmp.getSolid());
                              }
                            }
                          }

                        }

                        // Parts still without a valid body fall back to their cut solid.
                        if (!BrxSolid.isValid(cPart.SolidWithoutSubstraction))
                        {
                          // Falls back to a copy of the cut solid, so SolidWithoutSubstraction is valid
                          // whenever Solid is.
                          cPart.SolidWithoutSubstraction = cPart.Solid != null ? cPart.Solid.clone() : null;
                        }

                        // Subtracts the excluded part's volume. An invalid result leaves the solid
                        // as it was.
                        if (BrxSolid.isValid(cPart.SolidOfExcludedPart) && BrxSolid.isValid(cPart.SolidWithoutSubstraction))
                        {
                          BrxSolid tmp = cPart.SolidWithoutSubstraction.boolOper(cPart.SolidOfExcludedPart, BrxBoolOperType.kBoolOperSubtract);
                          if (BrxSolid.isValid(tmp))
                          {
                            cPart.SolidWithoutSubstraction.setSolid(tmp.getSolid());
                          }
                        }
                      }
                    }
                  }
                }

                // The same three ordered passes as for floors: cut by the other layers and re-add
                // the part's own Solid, drop lumps that miss Solid, then trim earlier layers by
                // later ones.
                if (cacheData.OriginalWithParts)
                {
                  for (int i = 0; i < cacheData.Layers.Count; ++i)
                  {
                    BrxCacheLayerData bcl = cacheData.Layers[i];
                    if (bcl != null)
                    {
                      for (int j = 0; j < cacheData.Layers.Count; ++j)
                      {
                        if (i != j)
                        {
                          BrxCacheLayerData bcl2 = cacheData.Layers[j];
                          if (bcl2 != null)
                          {
                            for (int k = 0; k < bcl.Parts.Count; ++k)
                            {
                              BrxCachePartData cpd = bcl.Parts[k];
                              if (cpd != null && cpd.SolidWithoutSubstraction != null)
                              {
                                for (int l = 0; l < bcl2.Parts.Count; ++l)
                                {
                                  BrxCachePartData cpd2 = bcl2.Parts[l];
                                  if (cpd2 != null)
                                  {
                                    // The part's Solid takes precedence over SolidOfExcludedPart
                                    // as the cutting body.
                                    if (cpd2.Solid != null)
                                    {
                                      cpd.SolidWithoutSubstraction = cpd.SolidWithoutSubstraction.boolOper(cpd2.Solid, BrxBoolOperType.kBoolOperSubtract);
                                    }
                                    else if (cpd2.SolidOfExcludedPart != null)
                                    {
                                      cpd.SolidWithoutSubstraction = cpd.SolidWithoutSubstraction.boolOper(cpd2.SolidOfExcludedPart, BrxBoolOperType.kBoolOperSubtract);
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                      // Restores the part's own cut body after the cross-layer subtractions.
                      for (int j = 0; j < bcl.Parts.Count; ++j)
                      {
                        BrxCachePartData cpd = bcl.Parts[j];
                        if (cpd != null && cpd.SolidWithoutSubstraction != null && cpd.Solid != null)
                        {
                          cpd.SolidWithoutSubstraction = cpd.SolidWithoutSubstraction.boolOper(cpd.Solid, BrxBoolOperType.kBoolOperUnite);
                        }
                      }
                    }
                  }

                  for (int i = 0; i < cacheData.Layers.Count; ++i)
                  {
                    BrxCacheLayerData bcl = cacheData.Layers[i];
                    if (bcl != null)
                    {
                      for (int j = 0; j < bcl.Parts.Count; ++j)
                      {
                        BrxCachePartData cpd = bcl.Parts[j];
                        if (cpd != null && cpd.SolidWithoutSubstraction != null && cpd.Solid != null)
                        {
                          BrxArray ba = new BrxArray();
                          using (ba)
                          {
                            cpd.SolidWithoutSubstraction.splitInDistinctBodyArray(ba);
                            // Solids of fewer than two bodies need no pruning.
                            if (ba.size() < 2)
                            {
                              continue;
                            }

                            for (int j2 = 0; j2 < ba.size(); ++j2)
                            {
                              BrxSolid bs = ba.getAt(j2) as BrxSolid;
                              // A lump with no valid overlap with the part's Solid is subtracted
                              // away.
                              if (!BrxSolid.isValid(cpd.Solid.boolOper(bs, BrxBoolOperType.kBoolOperIntersect)))
                              {
                                cpd.SolidWithoutSubstraction = cpd.SolidWithoutSubstraction.boolOper(bs, BrxBoolOperType.kBoolOperSubtract);
                              }
                            }
                          }
                        }
                      }
                    }
                  }

                  for (int i = 0; i < cacheData.Layers.Count; ++i)
                  {
                    BrxCacheLayerData bcl = cacheData.Layers[i];
                    if (bcl != null)
                    {
                      // Starting j at i + 1 leaves the overlap with the later layer and leaves the
                      // last layer untouched.
                      for (int j = i + 1; j < cacheData.Layers.Count; ++j)
                      {
                        BrxCacheLayerData bcl2 = cacheData.Layers[j];
                        if (bcl2 != null)
                        {
                          for (int k = 0; k < bcl.Parts.Count; ++k)
                          {
                            BrxCachePartData cpd = bcl.Parts[k];
                            if (cpd != null && cpd.SolidWithoutSubstraction != null)
                            {
                              for (int l = 0; l < bcl2.Parts.Count; ++l)
                              {
                                BrxCachePartData cpd2 = bcl2.Parts[l];
                                if (cpd2 != null && cpd2.SolidWithoutSubstraction != null)
                                {
                                  cpd.SolidWithoutSubstraction = cpd.SolidWithoutSubstraction.boolOper(cpd2.SolidWithoutSubstraction, BrxBoolOperType.kBoolOperSubtract);
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }

                // Sends single-layer slabs where no part received a first body to recalculation.
                if (missingSolids == 0 && cacheData.Layers.Count == 1)
                {
                  floorsToRecalculate.add(elementId);
                }


                this.makeStep2();
              }
            }
          }

          // Queued ids are recalculated in one getVoidFloorsGeometry call, and its status becomes
          // the method's result.
          if (floorsToRecalculate.Count > 0)
          {
            List<ElementId> list = new List<ElementId>();
            floorsToRecalculate.convertToElementIdList(list);
            result = getVoidFloorsGeometry(list);
          }
          // Finishes the bar after any recalculation.
          this.completeProgressBar2();
          BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsGeometryWithoutSubtractions done");
        }
      }
      return result;
    }
  }
}
