/*
 * Builds ceiling geometry for a building book. It reads the compound ceilings from the calculation
 * context and sorts them into ceilings that still need Revit parts and ceilings that only need to
 * be re-linked. It creates parts for the valid candidates and regenerates the document. It then
 * fills each ceiling's cache layers: without parts, from material quantities; with parts, by
 * merging each part's solid, area and volume into a BrxCachePartData entry per material. The
 * progress bar is reset once, advanced by makeStep2 in three loops, and completed at the end.
 */
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Jalranix.BrxDataManagers
{
  public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
  {
    #region Protected Functions
    /// <summary>
    /// Ceilings Geometry
    /// Collects the compound ceilings, creates their parts and stores the geometry
    /// and materials of the parts in the ceilings cache.
    /// </summary>
    /// <param name="ceilingList">Receives the ceilings that were processed</param>
    /// <param name="pSubAreaIDs">Receives the sub areas referenced by the ceilings</param>
    /// <returns></returns>
    protected ResultStatus getCeilingsGeometry(List<ElementId> ceilingList, List<ElementId> pSubAreaIDs)
    {
      BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getCeilingsGeometry");
      //Elemet Material
      Material elementMaterial = null;
      // Reused by each pass of the first loop; holds the ceiling being classified.
      Element element;
      
      Document RevitDocument = BrxContext.currentContext().document();

      // These locals and cacheItem are reassigned for every ceiling, and cachedRefData is set back
      // to null after it is used so the next reference lookup starts from null.
      bool bIsComputedCeil;
      bool bIsOriginalWithParts;
      List<ElementId> cachedRefData = null;
      BrxCacheFloorData cacheItem;

      // Supplies the compound ceiling ids here and the cache lookup used in the geometry pass.
      BrxBuildingBookCalculationContextData ctxData = BrxBuildingBookManager.instance().CalculationContextData;

      //gestao do progress bar
      resetProgressBar2(ctxData.CompoundCeilingIds.Size * 3, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetCompoundCeilingGeometry));

      // A null output list returns kNullReference before any ceiling is read, although the
      // progress bar has already been reset by then.
      if (pSubAreaIDs == null)
        return ResultStatus.kNullReference;

      if (ceilingList == null)
        return ResultStatus.kNullReference;

      //for each ceilings, discover computed ceilings list
      //constant, because list must not be modified
      using (BrxElementIdArray allCeilingArray = new BrxElementIdArray())
      {
        // The progress total is three times this count, one step per ceiling for each of the three
        // loops below that call makeStep2.
        allCeilingArray.add(ctxData.CompoundCeilingIds);

        BrxLogManager.instance().WriteLine($"collect ceilings from all type of ceilings Total of { allCeilingArray.Size} elements");
        List<ElementId> toRegenList = new List<ElementId>();

        foreach (var oneElement in allCeilingArray)
        {
          element = (Element)oneElement;
          //create cache ceilings
          if (PartUtils.HasAssociatedParts(RevitDocument, element.Id))
            continue;
          
          // A ceiling with no cache entry is skipped, gets no progress step, and is never added to
          // either list, so it gets no parts and no geometry.
          cacheItem = BrxCacheFloorData.getCacheFloorData(element, true);
          if (cacheItem == null)
            continue;

          // A ceiling whose cache item is not yet Computed is a candidate for part creation. An
          // already computed ceiling goes to toRegenList only to be re-linked.
          bIsComputedCeil = !cacheItem.Computed;
          if (bIsComputedCeil)
          {
            //is original element with parts or wall with split?
            bIsOriginalWithParts = PartUtils.HasAssociatedParts(RevitDocument, element.Id);
            bIsComputedCeil = !bIsOriginalWithParts;
            // This flag later picks the Parts or Ceilings category as the default material source,
            // and it decides whether MaterialFromOriginalPart is recorded.
            cacheItem.OriginalWithParts = bIsOriginalWithParts;

            if (bIsComputedCeil)
            {
              ceilingList.Add(element.Id);
            }
            else
            {
              toRegenList.Add(element.Id);
            }
          }
          else
          {
            toRegenList.Add(element.Id);
          }

          makeStep2();
        }

        BrxLogManager.instance().WriteLine("generate ceiling part elements");
        if ((ceilingList != null) && (ceilingList.Count > 0))
        {
          List<ElementId> candidateIds = new List<ElementId>();

          // Each id is tested alone so that one element that cannot take parts is dropped instead
          // of failing the whole batch, which is then tested again as a set.
          foreach (var id in ceilingList)
          {
            List<ElementId> candidatesList = new List<ElementId>();
            candidatesList.Add(id);
            if (PartUtils.AreElementsValidForCreateParts(RevitDocument, candidatesList))
              candidateIds.Add(id);
          }

          if (candidateIds.Count > 0)
          {
            if (PartUtils.AreElementsValidForCreateParts(RevitDocument, candidateIds))
            {
              BrxLogManager.instance().WriteLine($"create parts for {candidateIds.Count} elements");
              // The regenerate after CreateParts lets the HasAssociatedParts and
              // GetAssociatedParts calls below see the new parts.
              PartUtils.CreateParts(RevitDocument, candidateIds);
              BrxUtil.documentRegenerate(null);
            }
          }
        }


        //regenerate association between parts and element ceilings 
        using (BrxArray arr = new BrxArray())
        {
          // The logged count is taken before toRegenList is appended. Afterwards the caller's
          // ceilingList holds both groups.
          BrxLogManager.instance().WriteLine($"collect part elements associated to ceilings; Total of {ceilingList.Count} elements");

          ceilingList.AddRange (toRegenList);

          foreach (var id in ceilingList)
          {
            Element ele = BrxElementId.getElement(id, RevitDocument);

            if (ele == null) continue;

            //only create association for ceiling catched elements
            cacheItem = BrxCacheFloorData.getCacheFloorData(ele, true);

            if (cacheItem == null)
              continue;

            //get subareas associated with this ceiling
            BrxCacheManager.instance().getElementReferences(ele, ref cachedRefData);

            if (cachedRefData != null && cachedRefData.Count > 0)
            {
              foreach (var subId in cachedRefData)
              {
                Element subEle = BrxElementId.getElement(subId, RevitDocument);
                if (null != subEle && subEle.Category != null)
                  pSubAreaIDs.Add(subId);
              }
              cachedRefData = null;
            }

            // A ceiling still without parts is marked invalid. Each of its layers gets one
            // excluded part entry holding the ceiling's Revit area and volume for the layer's
            // NewMaterialId. For example, 12.5 and 0.25 for that material give a part with Area
            // 12.5 and Volume 0.25.
            if (!PartUtils.HasAssociatedParts(RevitDocument, id))
            {
              makeStep2();
              cacheItem.IsValid = false;
              //element without part
              foreach (var layer in cacheItem.Layers)
              {
                BrxCachePartData partData = new BrxCachePartData();

                if (partData != null)
                {
                  double area = ele.GetMaterialArea(layer.TypeLayerData.NewMaterialId.ElementId, false);
                  double volume = ele.GetMaterialVolume(layer.TypeLayerData.NewMaterialId.ElementId);
                  partData.Area = area + partData.Area;
                  partData.Volume = volume + partData.Volume;
                }
                partData.IsExcluded = true;
                layer.Parts.Add(partData);
              }
            }
            else
            {
              BrxElementPartsData partsData = new BrxElementPartsData();
              partsData.ElementId = new BrxElementId(id);
              // With includePartsWithAssociatedParts false, only the leaf parts are wrapped as
              // BrxPartData for the geometry pass.
              var parts = PartUtils.GetAssociatedParts(RevitDocument, id, false, true);
              foreach (var pId in parts)
              {
                Part partElt = BrxElementId.getElement(pId, RevitDocument) as Part;
                if (partElt == null)
                  continue;

                //evaluate part that modifies the initila element of being merged with others
                if (PartUtils.IsMergedPart(partElt))
                {
                  using (BrxElementIdArray mergedParts = new BrxElementIdArray())
                  {
                    BrxUtil.getPartOriginalElementIds(partElt, mergedParts);
                    if (mergedParts.Size > 1)
                      continue;
                  }
                }

                BrxPartData partData = new BrxPartData();
                if (partData == null)
                  continue;

                partData.setPartElement(partElt);
                partsData.Parts.Add(partData);
              }

              // This second query also returns parts that have parts of their own. Every one is
              // switched into quantity takeoff and un-excluded; the regenerate at the end of the
              // loop applies these changes before any solid is read.
              var partsNotUsedForCalc = PartUtils.GetAssociatedParts(RevitDocument, id, true, true);
              foreach (var pId in partsNotUsedForCalc)
              {
                Part part = BrxElementId.getElement(pId, RevitDocument) as Part;
                if (part == null)
                  continue;

                Parameter partUsedParam = part.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.DPART_IS_USED_IN_QUANTITY_TAKEOFF);
                if (partUsedParam == null)
                  continue;
                else
                {
                  if (partUsedParam.AsInteger() == 0)
                    partUsedParam.Set(1);
                  if (part.Excluded)
                    part.Excluded = false;
                }
              }

              // Only ceilings that have parts reach arr, and each one adds a progress step.
              arr.add(partsData);
              makeStep2();
            }
          }

          BrxUtil.documentRegenerate(null);

          //create callback ceilings
          BrxLogManager.instance().WriteLine($"get geometry and materials from parts for {arr.size()} ceilings");
          Category category = null;
          //obter geometria e materiais deste ceilings
          for (int j = 0; j < arr.size(); j++)
          {
            BrxElementPartsData data = arr.getAt(j) as BrxElementPartsData;
            if (data == null || null == data.ElementId)
              continue;

            Element ele = data.ElementId.getElement();
            if (null == ele)
              continue;

            // The cache item is looked up through the context, and any entry that is not floor
            // data is skipped.
            cacheItem = ctxData.getElementCacheData(ele.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
            if (cacheItem == null)
              continue;

            foreach (var p in data.Parts)
            {
              if (p == null)
                continue;

              Part pEle = null;
              p.getPartElement(ref pEle);

              if (pEle == null)
                continue;

              // finMaterial is the part's own material and keys the part entries. elementMaterial
              // is resolved next and is used to pick the layer.
              Material finMaterial = p.Material;

              elementMaterial = null;
              BrxUtil.getElementMaterial(pEle, false, false, ref elementMaterial);

              // Fallback: if the part reports exactly one material id and it is -1
              // (InvalidElementId), the category material is used. That is the Parts category when
              // the original had parts, otherwise the Ceilings category.
              if (elementMaterial == null)
              {
                ICollection<ElementId> matList = pEle.GetMaterialIds(false);

                if ((null != matList) && (matList.Count == 1))
                {
                  foreach (ElementId matId in matList)
                  {
                    if (matId.IntegerValue == -1)
                    {
                      category = null;
                      if (cacheItem.OriginalWithParts)
                      {
                        BrxCacheManager.instance().getCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Parts, ref category);
                      }
                      else
                      {
                        BrxCacheManager.instance().getCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Ceilings, ref category);
                      }
                      if (null != category)
                      {
                        elementMaterial = category.Material;
                      }
                    }
                  }
                }
              }

              // The last fallback is the part's own material. A part with no material at all is
              // dropped.
              if (null == elementMaterial)
              {
                elementMaterial = p.Material;
                if (null == elementMaterial)
                  continue;
              }

              int originalMat = p.MaterialByOriginal;
              int layerId = -1;
              bool isNewLayer = true;
              BrxCacheLayerData layerData;
              // An in-place ceiling must have exactly one layer, layer 0. That layer's MaterialId
              // is overwritten with each part's material, so the last part processed sets it.
              if (cacheItem.IsInPlace)
              {
                //find best material and layer to insert this part
                //for in place know there is only one composite layers
                if (cacheItem.Layers.Count != 1)
                  continue;

                layerId = 0;
                layerData = cacheItem.Layers[0];
                if (null == layerData)
                  continue;

                layerData.TypeLayerData.MaterialId.setElement(finMaterial);
              }
              else
              {
                // Otherwise the layer is the one whose material matches elementMaterial, and a
                // part with no matching layer is dropped.
                ResultStatus status = cacheItem.findLayerByMaterial(elementMaterial.Id, ref layerId);
                if (status != ResultStatus.kFound)
                  continue;
              }

              layerData = cacheItem.Layers[layerId];
              if (layerData == null)
                continue;

              BrxCachePartData partData = null;

              if (finMaterial != null)
              {
                // This searches the layer for an entry with the same final material. The loop ends
                // with partData null when none matches.
                foreach (var part in layerData.Parts)
                {
                  partData = part;
                  if (null == partData)
                    continue;

                  if (partData.Material.ElementId.IntegerValue == finMaterial.Id.IntegerValue)
                    break;
                  partData = null;
                }
              }

              // A new entry takes the part's excluded flag. MaterialFromOriginalPart is set only
              // when the original had parts and MaterialByOriginal is 0.
              if (null == partData)
              {
                partData = new BrxCachePartData();
                if (null == partData)
                  continue;

                partData.PartIds.add(pEle);
                partData.Material = new BrxElementId(finMaterial.Id);
                partData.MaterialByLayer = new BrxElementId(elementMaterial.Id);
                partData.IsExcluded = pEle.Excluded;

                if (cacheItem.OriginalWithParts && originalMat == 0)
                {
                  partData.MaterialFromOriginalPart = new BrxElementId(finMaterial.Id);
                }
                layerData.Parts.Add(partData);
              }
              else
              {
                // An existing entry becomes non-excluded as soon as any part added to it is not
                // excluded.
                isNewLayer = false;
                partData.PartIds.add(pEle);

                if (partData.IsExcluded && !p.PartExcluded)
                  partData.IsExcluded = false;
              }

              BrxSolid solid = BrxBodyManager.instance().getSolid(pEle);

              // Included parts are united into Solid and excluded parts into SolidOfExcludedPart.
              // A union result is kept only when it is valid; otherwise the earlier solid stays.
              if (p.PartExcluded == false)
              {
                if (partData.Solid == null)
                {
                  partData.Solid = solid;
                }
                else if (solid != null)
                {
                  BrxSolid retSolid = partData.Solid.boolOper(solid, BrxBoolOperType.kBoolOperUnite);
                  if (BrxSolid.isValid(retSolid))
                  {
                    partData.Solid.setSolid(retSolid.getSolid());
                  }
                }

                // For an in-place ceiling, quantities are added only when the entry is new.
                // Otherwise every included part adds them. The amount added is the ceiling's whole
                // area and volume for elementMaterial, so two parts with the same material and 20
                // each add 40.
                if (!cacheItem.IsInPlace || isNewLayer)
                {
                  if (elementMaterial.Id.Compare(BrxBuildingBookManager.instance().NoMaterialElement.Id) != 0)
                  {
                    partData.Area = ele.GetMaterialArea(elementMaterial.Id, false) + partData.Area;
                    partData.Volume = ele.GetMaterialVolume(elementMaterial.Id) + partData.Volume;
                  }
                  else if (solid != null)
                  {
                    partData.Area = partData.Area + solid.SurfaceArea;
                    partData.Volume = partData.Volume + solid.Volume;
                  }
                }
              }
              else
              {
                if (partData.SolidOfExcludedPart == null)
                {
                  partData.SolidOfExcludedPart = solid;
                }
                else if (solid != null)
                {
                  BrxSolid retSolid = partData.SolidOfExcludedPart.boolOper(solid, BrxBoolOperType.kBoolOperUnite);
                  if (BrxSolid.isValid(retSolid))
                  {
                    partData.SolidOfExcludedPart.setSolid(retSolid.getSolid());
                  }
                }
              }
            }
            // Entries skipped for a missing element or cache item make no progress step.
            makeStep2();
          }

          completeProgressBar2();

          BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getCeilingsGeometry done");
        }
      }

      // Returns kOk even when ceilings or parts were skipped along the way.
      return ResultStatus.kOk;

    }//getCeilingsGeometry ()

    #endregion protected function
  }//class BrxAlgorithmDetectElements
}
