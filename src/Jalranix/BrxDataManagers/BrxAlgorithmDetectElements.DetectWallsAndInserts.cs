/*
 * Gathers and filters model elements for a building-book calculation. One routine records, for
 * each structural framing member, which other elements its solid actually overlaps. Five detection
 * routines fill the context's wall, stacked wall, curtain wall, mullion, window, door and opening
 * id lists. Each one clears its target list, appends elements from the category cache only when
 * the selection filter asks for them, then walks the list backwards and removes elements that are
 * demolished, on an unselected level or of an unselected type. Three ref flags tell the caller
 * whether any category was requested, whether any element passed a level test, and whether
 * anything survived.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
  public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
  {
    /// <summary>
    /// Tests every element in the listed categories against each framing id in frameList, and adds
    /// to that framing's cached IntersectingElements the id of each element whose solid overlaps
    /// it. Framing ids with no element, no cache entry or no bounding box are skipped silently. The
    /// method returns kOk in every path, including when there are no candidates.
    /// </summary>
    protected ResultStatus getStructuralFramingIntersectingElements(
      List<ElementId> frameList)
    {
      BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getStructuralFramingIntersectingElements");

      Document doc = BrxContext.currentContext().document();
      // These categories form the candidate set. Structural framing is among them so a member can
      // meet other framing; the self-match is skipped in the inner loop.
      List<ElementFilter> filters = new List<ElementFilter>();
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Roofs));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Floors));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFoundation));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructConnections));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_GenericModel));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Site));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Topography));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Parking));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Planting));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Entourage));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_ArcWallRectOpening));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_ShaftOpening));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_FloorOpening));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_RoofOpening));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_FaceOpening));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_WallOpening));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallPanels));
      filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallMullions));

      // An element passes the OR filter if it belongs to any one of the listed categories.
      LogicalOrFilter orFilter = new LogicalOrFilter(filters);
      FilteredElementCollector collector = new FilteredElementCollector(doc);
      collector.WherePasses(orFilter);
      ICollection<ElementId> elementIds = collector.ToElementIds();
      // With no candidates no framing can gain an intersecting element, so the method returns
      // before creating the cache or touching the progress bar.
      if (elementIds == null || elementIds.Count == 0)
        return ResultStatus.kOk;

      // The cache is addressed by position, 0 to Size-1, and supplies each candidate's element and
      // box; the finally block disposes it even if a step throws.
      BrxHostObjectCache structuralConnectionsCache = new BrxHostObjectCache();
      try
      {
        structuralConnectionsCache.init(elementIds);

        // The bar is sized to the framing count, and makeStep2 runs once per framing, including
        // framings that are skipped.
        resetProgressBar2(frameList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetStructuralFramingIntersectingElements));
        BrxLogManager.instance().WriteLine("getStructuralFramingIntersectingElements; iterate " + frameList.Count + " structural framings");
        foreach (ElementId frameId in frameList)
        {
          makeStep2();

          Element frame = BrxElementId.getElement(frameId, doc);
          if (frame == null)
            continue;

          // Framing geometry comes from the calculation context cache, looked up as element data
          // and cast to column data; a missing or differently typed entry skips the framing.
          BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
          BrxCacheColumnData structuralFramingData = contextData.getElementCacheData(frameId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheColumnData;
          if (structuralFramingData == null)
            continue;

          // The framing's box is the cheap first test against each candidate box, before any solid
          // work is done.
          BrxBoundingBoxXYZ structuralFramingBoundingBox = structuralFramingData.Solid.BoundingBox;
          if (structuralFramingBoundingBox == null)
            continue;

          ElementId connectingElementId = null;
          int itemId;
          // Every framing is compared with every cached candidate, so the work grows as framings
          // times candidates.
          int connectionsAmount = structuralConnectionsCache.mHostObjectIds.Size;
          for (itemId = 0; itemId < connectionsAmount; ++itemId)
          {
            Element connectingElement = structuralConnectionsCache.getElement(itemId);
            if (connectingElement != null) connectingElementId = connectingElement.Id;
            // Skips the framing itself, comparing the two ids by integer value.
            if (connectingElementId != null && frameId.IntegerValue == connectingElementId.IntegerValue)
              continue;

            // The candidate box is fetched for mView, and candidates whose box misses the
            // framing's box are rejected before any solid is built.
            BrxBoundingBoxXYZ connectingBoundingBox = structuralConnectionsCache.getHostBox(itemId, connectingElement, mView);
            if (!structuralFramingBoundingBox.intersect(connectingBoundingBox))
              continue;

            if (connectingElement == null)
              continue;

            FamilyInstance fi = connectingElement as FamilyInstance;
            // Generic model family instances that have a host are excluded; unhosted generic
            // models and all other categories go on to the solid test.
            if (connectingElement.Category.BuiltInCategory == BuiltInCategory.OST_GenericModel &&
                fi != null && fi.Host != null)
              continue;

            // The candidate's solid comes from the body manager at index 0; an invalid solid drops
            // the candidate.
            BrxSolid securedStructuralConnectionDataSolid = BrxBodyManager.instance().getSolid(connectingElement, 0);
            if (!BrxSolid.isValid(securedStructuralConnectionDataSolid))
              continue;

            // Interference is tested in both directions, and the pair is dropped only when both
            // calls report kBodiesDoNotInterfere, so a positive result from either side is enough
            // to continue.
            if (securedStructuralConnectionDataSolid.bodyInterfere(structuralFramingData.Solid) == BrxBodyInterferenceType.kBodiesDoNotInterfere &&
                structuralFramingData.Solid.bodyInterfere(securedStructuralConnectionDataSolid) == BrxBodyInterferenceType.kBodiesDoNotInterfere)
              continue;

            // The intersection solid measures the real overlap. A volume below 1e-7 counts as
            // touching only and is skipped. If the boolean operation returns null, the element is
            // still recorded, because the interference test has already passed.
            BrxSolid securedStructuralConnectionDataIntersectingSolid = securedStructuralConnectionDataSolid.boolOper(structuralFramingData.Solid, BrxBoolOperType.kBoolOperIntersect);
            if (securedStructuralConnectionDataIntersectingSolid != null && securedStructuralConnectionDataIntersectingSolid.Volume < 1e-7)
              continue;

            structuralFramingData.IntersectingElements.add(connectingElementId);
          }
        }
        BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getStructuralFramingIntersectingElements done");
        completeProgressBar2();
      }
      finally
      {
        structuralConnectionsCache.Dispose();
      }
      return ResultStatus.kOk;
    }
    /// <summary>
    /// Rebuilds the context's wall, stacked wall and curtain wall id lists from the selection
    /// filter. Walls and curtain panels are gathered into WallIds and filtered there; curtain walls
    /// and stacked walls found in that list are moved to their own lists. Stacked walls are then
    /// gathered directly and filtered against the stacked wall types. Returns kInvalidInput if a
    /// required object is null, otherwise the status of the last cache or level call.
    /// </summary>
    protected ResultStatus detectWalls(
      BrxBuildingBookCalculationContextData contextData,
      ref bool bGoodRange,
      ref bool bGoodSelection,
      ref bool bGoodLevels)
    {
      ResultStatus eResultStatus = ResultStatus.kOk;
      if (contextData == null)
        return ResultStatus.kInvalidInput;

      BrxBuildingBookCalculationTypeData calculationTypeData = contextData.CurrentCalculationType;
      if (calculationTypeData == null)
        return ResultStatus.kInvalidInput;

      BrxSelectionFilterData selectionFilterData = calculationTypeData.SelectionFilter;
      if (selectionFilterData == null)
        return ResultStatus.kInvalidInput;

      BrxElementIdArray itemIds = contextData.WallIds;
      if (itemIds == null)
        return ResultStatus.kInvalidInput;

      // Each list is cleared because the cache calls below append to it rather than replace it.
      itemIds.clear();

      BrxElementIdArray stackedWallItemIds = contextData.StackedWallIds;
      if (stackedWallItemIds == null)
        return ResultStatus.kInvalidInput;

      stackedWallItemIds.clear();

      BrxElementIdArray curtainWallIds = contextData.CurtainWallIds;
      if (curtainWallIds == null)
        return ResultStatus.kInvalidInput;

      curtainWallIds.clear();

      // Walls and curtain panels are fetched when either wall types or curtain wall types are
      // selected; curtain walls are split out of this shared list later.
      if ((selectionFilterData.SelectedWallFamiliesAndTypes != null && selectionFilterData.SelectedWallFamiliesAndTypes.Size > 0) ||
        (selectionFilterData.SelectedCurtainWallFamiliesAndTypes != null && selectionFilterData.SelectedCurtainWallFamiliesAndTypes.Size > 0))
      {
        bGoodRange = true;
        // Both calls append to itemIds; only the second call's status is kept.
        BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Walls, true, false, itemIds);
        eResultStatus = BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_CurtainWallPanels, true, false, itemIds);
      }

      if (itemIds.Size > 0)
      {
        resetProgressBar2(itemIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectWallElements));

        int itemId = 0,
            itemsCount = 0;

        // The loop runs from the last index down, so removeAt on the current index does not shift
        // the indexes still to be visited. With 3 items, removing index 2 leaves indexes 1 and 0
        // pointing at the same elements as before.
        itemsCount = itemIds.Size - 1;
        for (itemId = itemsCount; itemId >= 0; --itemId)
        {
          Element wall = itemIds.getElementAt(itemId);
          if (!BrxUtil.isWall(wall))
          {
            itemIds.removeAt(itemId);
            makeStep2();
            continue;
          }
          // Elements with any demolished phase are dropped, as are walls that
          // isWallReplacementOfDemolishedFilling reports.
          if (wall == null || wall.DemolishedPhaseId != ElementId.InvalidElementId || BrxUtil.isWallReplacementOfDemolishedFilling(wall))
          {
            itemIds.removeAt(itemId);
            makeStep2();
            continue;
          }
          // Walls that belong to a stacked wall are kept only when the filter's kNbr flag is set.
          if (BrxUtil.isWallInsideStackedWall(wall) &&
            !selectionFilterData[EFilterCategory.kNbr])
          {
            itemIds.removeAt(itemId);
            makeStep2();
            continue;
          }

          // An element with no level passes only when NonAssociatedLevelChecked is set; an element
          // with a level passes only if wall.LevelId is in SelectedLevels.
          Level level = null;
          eResultStatus = BrxUtil.getLevel(wall, ref level);
          if (level == null)
          {
            if (!selectionFilterData.NonAssociatedLevelChecked)
            {
              itemIds.removeAt(itemId);
              makeStep2();
              continue;
            }
          }
          else
          {
            int levelIndex = 0;
            if (!selectionFilterData.SelectedLevels.find(wall.LevelId, ref levelIndex))
            {
              itemIds.removeAt(itemId);
              makeStep2();
              continue;
            }
          }
          // bGoodLevels is set as soon as any wall passes the level test, even if its type is
          // rejected next, so the caller can tell a level mismatch from a type mismatch.
          bGoodLevels = true;
          int familyAndTypeIndex = 0;
          // A wall is kept if its type id appears in either the wall type selection or the curtain
          // wall type selection.
          if (!selectionFilterData.SelectedWallFamiliesAndTypes.find(wall.GetTypeId(), ref familyAndTypeIndex) &&
            !selectionFilterData.SelectedCurtainWallFamiliesAndTypes.find(wall.GetTypeId(), ref familyAndTypeIndex))
          {
            itemIds.removeAt(itemId);
            makeStep2();
            continue;
          }
          // Curtain walls move to curtainWallIds and leave the plain wall list.
          if (BrxUtil.isElementCurtainWall(wall))
          {
            curtainWallIds.add(itemIds.getElementIdAt(itemId));
            itemIds.removeAt(itemId);
            makeStep2();
            continue;
          }
          // Stacked walls found here move to stackedWallItemIds and are checked again in the
          // stacked wall loop below, against the stacked wall types.
          if (BrxUtil.isElementStackedWall(wall))
          {
            stackedWallItemIds.add(wall);
            itemIds.removeAt(itemId);
            continue;
          }
          makeStep2();
        }
        // The selection counts as good if any of the three lists still holds an element.
        if (itemIds.Size > 0 ||
          stackedWallItemIds.Size > 0 ||
          curtainWallIds.Size > 0)
        {
          bGoodSelection = true;
        }
        completeProgressBar2();
      }

      // Stacked walls from the cache are appended to the list that may already hold stacked walls
      // moved out above.
      if (selectionFilterData.SelectedStackedWallFamiliesAndTypes != null &&
        selectionFilterData.SelectedStackedWallFamiliesAndTypes.Size > 0)
      {
        bGoodRange = true;
        eResultStatus = BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_StackedWalls, true, false, stackedWallItemIds);
      }
      if (stackedWallItemIds.Size > 0)
      {
        // Backwards walk again, so removals keep the remaining indexes valid. The demolished and
        // level rules match the wall loop; the type test uses only the stacked wall types.
        int i = stackedWallItemIds.Size - 1;
        for (; i >= 0; --i)
        {
          makeStep2();

          Element wall = stackedWallItemIds.getElementAt(i);
          if (wall == null || wall.DemolishedPhaseId != ElementId.InvalidElementId)
          {
            stackedWallItemIds.removeAt(i);
            continue;
          }

          Level level = null;
          eResultStatus = BrxUtil.getLevel(wall, ref level);
          if (level == null)
          {
            if (!selectionFilterData.NonAssociatedLevelChecked)
            {
              stackedWallItemIds.removeAt(i);
              continue;
            }
          }
          else
          {
            int levelIndex = 0;
            if (!selectionFilterData.SelectedLevels.find(wall.LevelId, ref levelIndex))
            {
              stackedWallItemIds.removeAt(i);
              continue;
            }
          }
          bGoodLevels = true;
          int familyAndTypeIndex = 0;
          if (!selectionFilterData.SelectedStackedWallFamiliesAndTypes.find(wall.GetTypeId(), ref familyAndTypeIndex))
          {
            stackedWallItemIds.removeAt(i);
            continue;
          }
        }
        // bGoodSelection is only ever set to true here, never cleared, so a good result from the
        // wall pass stands.
        if (stackedWallItemIds.Size > 0) bGoodSelection = true;
      }

      return eResultStatus;
    }
    /// <summary>
    /// Rebuilds CurtainMullionIds. It fetches mullions only when mullion types are selected, then
    /// drops mullions that are demolished, on an unselected level or of an unselected type.
    /// </summary>
    protected ResultStatus detectCurtainMullions(
      BrxBuildingBookCalculationContextData contextData,
      ref bool bGoodRange,
      ref bool bGoodSelection,
      ref bool bGoodLevels)
    {
      ResultStatus eResultStatus = ResultStatus.kOk;
      if (contextData == null)
        return ResultStatus.kInvalidInput;

      BrxBuildingBookCalculationTypeData calculationTypeData = contextData.CurrentCalculationType;
      if (calculationTypeData == null)
        return ResultStatus.kInvalidInput;

      BrxSelectionFilterData selectionFilterData = calculationTypeData.SelectionFilter;
      if (selectionFilterData == null)
        return ResultStatus.kInvalidInput;

      BrxElementIdArray itemIds = contextData.CurtainMullionIds;
      if (itemIds == null)
        return ResultStatus.kInvalidInput;

      // Cleared first because the cache call appends.
      itemIds.clear();

      if (selectionFilterData.SelectedCurtainMullionFamiliesAndTypes != null &&
        selectionFilterData.SelectedCurtainMullionFamiliesAndTypes.Size > 0)
      {
        bGoodRange = true;
        eResultStatus = BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_CurtainWallMullions, true, false, itemIds);
      }
      if (itemIds.Size > 0)
      {
        resetProgressBar2(itemIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectCurtainMullionElements));

        // Reverse order keeps the remaining indexes valid while items are removed.
        int itemId = itemIds.Size - 1;
        for (; itemId >= 0; --itemId)
        {
          Element curtainMullion = itemIds.getElementAt(itemId);
          if (curtainMullion == null || curtainMullion.DemolishedPhaseId != ElementId.InvalidElementId)
          {
            itemIds.removeAt(itemId);
            makeStep2();
            continue;
          }

          Level level = null;
          // Uses getLevel and then tests the element's own LevelId against SelectedLevels, as the
          // wall routine does.
          eResultStatus = BrxUtil.getLevel(curtainMullion, ref level);
          if (level == null)
          {
            if (!selectionFilterData.NonAssociatedLevelChecked)
            {
              itemIds.removeAt(itemId);
              makeStep2();
              continue;
            }
          }
          else
          {
            int index = 0;
            if (!selectionFilterData.SelectedLevels.find(curtainMullion.LevelId, ref index))
            {
              itemIds.removeAt(itemId);
              makeStep2();
              continue;
            }
          }
          // Set before the type test, so a mullion on a selected level marks the levels as good
          // even if its type is rejected.
          bGoodLevels = true;
          int index2 = 0;
          if (!selectionFilterData.SelectedCurtainMullionFamiliesAndTypes.find(curtainMullion.GetTypeId(), ref index2))
          {
            itemIds.removeAt(itemId);
            makeStep2();
            continue;
          }
          makeStep2();
        }
        completeProgressBar2();
        // The flag is set only when at least one mullion survives.
        if (itemIds.Size > 0) bGoodSelection = true;
      }
      return eResultStatus;
    }
    /// <summary>
    /// Rebuilds WindowIds from the selected window types. A temporary 3D view is required; without
    /// one the method returns kInvalidInput before any window is fetched, even when no window types
    /// are selected.
    /// </summary>
    protected ResultStatus detectWindows(
      BrxBuildingBookCalculationContextData contextData,
      ref bool bGoodRange,
      ref bool bGoodSelection,
      ref bool bGoodLevels)
    {
      if (contextData == null)
        return ResultStatus.kInvalidInput;

      BrxBuildingBookCalculationTypeData calculationTypeData = contextData.CurrentCalculationType;
      if (calculationTypeData == null)
        return ResultStatus.kInvalidInput;

      BrxSelectionFilterData selectionFilterData = calculationTypeData.SelectionFilter;
      if (selectionFilterData == null)
        return ResultStatus.kInvalidInput;

      BrxElementIdArray itemIds = contextData.WindowIds;
      if (itemIds == null)
        return ResultStatus.kInvalidInput;

      itemIds.clear();

      View temporary3DView = null;
      // eResultStatus starts as the view call's status and is later replaced by the cache and
      // level calls.
      ResultStatus eResultStatus = BrxViewsManager.instance().getTemporary3DView(ref temporary3DView);
      if (temporary3DView == null)
        return ResultStatus.kInvalidInput;

      if (selectionFilterData.SelectedWindowFamiliesAndTypes != null &&
        selectionFilterData.SelectedWindowFamiliesAndTypes.Size > 0)
      {
        bGoodRange = true;
        eResultStatus = BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Windows, true, false, itemIds);
      }

      if (itemIds.Size > 0)
      {
        resetProgressBar2(itemIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectWindowElements));

        int itemId = 0,
            itemsCount = 0;

        itemsCount = itemIds.Size - 1;
        for (itemId = itemsCount; itemId >= 0; --itemId)
        {
          Element element = itemIds.getElementAt(itemId);
          FamilyInstance window = element as FamilyInstance;
          // Only family instances with no SuperComponent are kept, so windows nested inside
          // another family are not counted on their own.
          if (window == null || window.SuperComponent != null)
          {
            itemIds.removeAt(itemId);
            makeStep2();
            continue;
          }
          if (element == null || element.DemolishedPhaseId != ElementId.InvalidElementId)
          {
            itemIds.removeAt(itemId);
            makeStep2();
            continue;
          }

          Level pElementLevel = null;
          // The level comes from getElementLevel, and the found level's Id, not element.LevelId,
          // is matched against SelectedLevels.
          eResultStatus = BrxUtil.getElementLevel(element, ref pElementLevel);
          if (pElementLevel == null)
          {
            if (!selectionFilterData.NonAssociatedLevelChecked)
            {
              itemIds.removeAt(itemId);
              makeStep2();
              continue;
            }
          }
          else
          {
            int indexFind = 0;
            if (!selectionFilterData.SelectedLevels.find(pElementLevel.Id, ref indexFind))
            {
              itemIds.removeAt(itemId);
              makeStep2();
              continue;
            }
          }
          // Marks that a window passed the level test before its type is checked.
          bGoodLevels = true;
          int indexFilterData = 0;
          if (!selectionFilterData.SelectedWindowFamiliesAndTypes.find(element.GetTypeId(), ref indexFilterData))
          {
            itemIds.removeAt(itemId);
            makeStep2();
            continue;
          }

          // Windows hosted in a curtain wall that report no materials are kept only if they have a
          // bounding box in the temporary 3D view. Windows with materials, or with any other host,
          // pass this step.
          if (BrxUtil.isElementCurtainWall(window.Host))
          {
            ICollection<ElementId> pMaterialIds = window.GetMaterialIds(false);
            if (pMaterialIds == null || pMaterialIds.Count == 0)
            {
              if (window.get_BoundingBox(temporary3DView) == null)
              {
                itemIds.removeAt(itemId);
                makeStep2();
                continue;
              }
            }
          }
          makeStep2();
        }

        completeProgressBar2();
        // The flag is set only when at least one window remains.
        if (itemIds.Size > 0) bGoodSelection = true;
      }

      return eResultStatus;
    }
    /// <summary>
    /// Rebuilds DoorIds the same way windows are handled, using the door type selection. Unlike the
    /// window routine, it does not reject doors that have a SuperComponent.
    /// </summary>
    protected ResultStatus detectDoors(
      BrxBuildingBookCalculationContextData contextData,
      ref bool bGoodRange,
      ref bool bGoodSelection,
      ref bool bGoodLevels)
    {
      if (contextData == null)
        return ResultStatus.kInvalidInput;

      BrxBuildingBookCalculationTypeData calculationTypeData = contextData.CurrentCalculationType;
      if (calculationTypeData == null)
        return ResultStatus.kInvalidInput;

      BrxSelectionFilterData selectionFilterData = calculationTypeData.SelectionFilter;
      if (selectionFilterData == null)
        return ResultStatus.kInvalidInput;

      BrxElementIdArray itemIds = contextData.DoorIds;
      if (itemIds == null)
        return ResultStatus.kInvalidInput;

      itemIds.clear();

      View temporary3DView = null;
      // The temporary 3D view is needed for the bounding box test on curtain wall doors; without
      // it the method ends with kInvalidInput.
      ResultStatus eResultStatus = BrxViewsManager.instance().getTemporary3DView(ref temporary3DView);
      if (temporary3DView == null)
        return ResultStatus.kInvalidInput;

      if (selectionFilterData.SelectedDoorFamiliesAndTypes != null &&
        selectionFilterData.SelectedDoorFamiliesAndTypes.Size > 0)
      {
        bGoodRange = true;
        eResultStatus = BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Doors, true, false, itemIds);
      }
      if (itemIds.Size > 0)
      {
        resetProgressBar2(itemIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectDoorElements));

        int i = itemIds.Size - 1;
        for (; i >= 0; --i)
        {
          Element element = itemIds.getElementAt(i);
          FamilyInstance door = element as FamilyInstance;
          if (door == null)
          {
            itemIds.removeAt(i);
            makeStep2();
            continue;
          }
          if (element == null || element.DemolishedPhaseId != ElementId.InvalidElementId)
          {
            itemIds.removeAt(i);
            makeStep2();
            continue;
          }

          Level level = null;
          // As with windows, the level found by getElementLevel is matched by its Id.
          eResultStatus = BrxUtil.getElementLevel(element, ref level);
          if (level == null)
          {
            if (!selectionFilterData.NonAssociatedLevelChecked)
            {
              itemIds.removeAt(i);
              makeStep2();
              continue;
            }
          }
          else
          {
            int index = 0;
            if (!selectionFilterData.SelectedLevels.find(level.Id, ref index))
            {
              itemIds.removeAt(i);
              makeStep2();
              continue;
            }
          }
          // Set before the type test, so the caller learns that some door sat on a selected level
          // even if every door type is rejected.
          bGoodLevels = true;
          int index2 = 0;
          if (!selectionFilterData.SelectedDoorFamiliesAndTypes.find(element.GetTypeId(), ref index2))
          {
            itemIds.removeAt(i);
            makeStep2();
            continue;
          }
          // A door in a curtain wall with no materials survives only if the temporary 3D view
          // gives it a bounding box.
          if (BrxUtil.isElementCurtainWall(door.Host))
          {
            ICollection<ElementId> pMaterialIds = door.GetMaterialIds(false);
            if (pMaterialIds == null || pMaterialIds.Count == 0)
            {
              if (door.get_BoundingBox(temporary3DView) == null)
              {
                itemIds.removeAt(i);
                makeStep2();
                continue;
              }
            }
          }
          makeStep2();
        }
        completeProgressBar2();
        if (itemIds.Size > 0) bGoodSelection = true;
      }
      return eResultStatus;
    }
    /// <summary>
    /// Rebuilds OpeningIds from several opening categories, each fetched only when its filter flag
    /// or type selection is set. Survivors must not be demolished, must pass the level rule, and,
    /// if they are generic model openings, must match the selected generic model types.
    /// </summary>
    protected ResultStatus detectOpenings(
      BrxBuildingBookCalculationContextData contextData,
      ref bool bGoodRange,
      ref bool bGoodSelection,
      ref bool bGoodLevels)
    {
      ResultStatus eResultStatus = ResultStatus.kOk;
      if (contextData == null)
        return ResultStatus.kInvalidInput;

      BrxBuildingBookCalculationTypeData calculationTypeData = contextData.CurrentCalculationType;
      if (calculationTypeData == null)
        return ResultStatus.kInvalidInput;

      BrxSelectionFilterData selectionFilterData = calculationTypeData.SelectionFilter;
      if (selectionFilterData == null)
        return ResultStatus.kInvalidInput;

      BrxElementIdArray itemIds = contextData.OpeningIds;
      if (itemIds == null)
        return ResultStatus.kInvalidInput;

      itemIds.clear();

      // Every enabled category appends to the same list; three separate groups below are all gated
      // by the kNbr flag.
      if (selectionFilterData[EFilterCategory.kShaft_Openings])
      {
        bGoodRange = true;
        BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_ShaftOpening, true, false, itemIds);
      }
      if (selectionFilterData[EFilterCategory.kFloor_Openings])
      {
        bGoodRange = true;
        BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_FloorOpening, true, false, itemIds);
      }
      if (selectionFilterData[EFilterCategory.kNbr])
      {
        bGoodRange = true;
        BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_FaceOpening, true, false, itemIds);
      }
      if (selectionFilterData[EFilterCategory.kRoofOpening_Openings])
      {
        bGoodRange = true;
        BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_RoofOpening, true, false, itemIds);
        // The roof opening flag also brings in ceiling openings.
        BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_CeilingOpening, true, false, itemIds);
      }
      if (selectionFilterData[EFilterCategory.kNbr])
      {
        bGoodRange = true;
        BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_ElectricalCircuitHole, true, false, itemIds);
        BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_ElectricalFixtureHole, true, false, itemIds);
      }
      if (selectionFilterData[EFilterCategory.kNbr])
      {
        bGoodRange = true;
        BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_MechanicalEquipmentHole, true, false, itemIds);
      }
      if (selectionFilterData.SelectedOpeningGenericModelFamiliesAndTypes != null &&
        selectionFilterData.SelectedOpeningGenericModelFamiliesAndTypes.Size > 0)
      {
        bGoodRange = true;
        // The whole generic model category is fetched; the loop checks types only for elements
        // that isGenericModelOpening reports.
        eResultStatus = BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_GenericModel, true, false, itemIds);
      }

      if (itemIds.Size > 0)
      {
        resetProgressBar2(itemIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectOpeningElements));

        int itemId = 0,
            itemsCount = 0;

        // Reverse order keeps the remaining indexes valid while items are removed.
        itemsCount = itemIds.Size - 1;
        for (itemId = itemsCount; itemId >= 0; --itemId)
        {
          Element opening = itemIds.getElementAt(itemId);
          if (opening == null || opening.DemolishedPhaseId != ElementId.InvalidElementId)
          {
            itemIds.removeAt(itemId);
            makeStep2();
            continue;
          }

          Level level = null;
          eResultStatus = BrxUtil.getElementLevel(opening, ref level);
          // An opening with no level is kept only when NonAssociatedLevelChecked is set.
          if (level == null && !selectionFilterData.NonAssociatedLevelChecked)
          {
            itemIds.removeAt(itemId);
            makeStep2();
            continue;
          }
          int index = 0;
          // Shaft openings skip the selected level check, so a shaft on any level is kept; an
          // opening with no level reaches this line only when non-associated levels are allowed,
          // and also passes.
          if (!BrxUtil.isShaftOpening(opening) && level != null && !selectionFilterData.SelectedLevels.find(level.Id, ref index))
          {
            itemIds.removeAt(itemId);
            makeStep2();
            continue;
          }
          bGoodLevels = true;
          // Generic model elements that isGenericModelOpening does not report pass this step
          // without a type check.
          if (BrxUtil.isGenericModelOpening(opening))
          {
            if (!selectionFilterData.SelectedOpeningGenericModelFamiliesAndTypes.find(opening.GetTypeId(), ref index))
            {
              itemIds.removeAt(itemId);
              makeStep2();
              continue;
            }
          }
          makeStep2();
        }
        completeProgressBar2();
        // The flag is set only when at least one opening remains after filtering.
        if (itemIds.Size > 0) bGoodSelection = true;
      }
      return eResultStatus;
    }
  }
}
