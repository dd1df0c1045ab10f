/*
 * Finds the model elements that touch each basic ceiling, then builds the solids used to split a
 * ceiling into subareas for each insert. getBasicCeilingsIntersectingElements records inserts on
 * each ceiling's cache entry and removes the Revit cut between ceiling and insert.
 * getBasicCeilingsGeometryWithoutSubtractions stores two more solids on the same entry.
 * getBasicCeilingsSubareaGeometry subtracts the ceiling solid from one of them, splits the
 * remainder into separate bodies and attaches the matching bodies to each insert. The methods
 * share state only through the BrxCacheBasicCeilingData entries, and all three skip entries marked
 * Computed; only the subarea step sets that flag, so it must run last for a ceiling to pass
 * through the other two.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        #region calculation step 3

        /// <summary>
        /// Returns kOk on every path, including when no candidate is found; a ceiling or element
        /// that cannot be resolved is simply skipped.
        /// </summary>
        protected ResultStatus getBasicCeilingsIntersectingElements(List<ElementId> ceilingList)
        {
            // For scheduling, we don't need to check intersections, since scheduling always uses the "with subtractions" 
            // solid (i.e., the solid with all holes).  However, for the cost calculations we need to know what elements
            // actually cut a ceiling insert.  Then we need to use the solid that lacks the inserts.
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getBasicCeilingsIntersectingElements");
            ResultStatus result = ResultStatus.kOk;

            Document document = BrxContext.currentContext().document();

            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            bool didUpdate = false;

            // The category filters are combined with OR over the whole document, so an element in
            // any listed category becomes a candidate for every ceiling.
            List<ElementFilter> fList = new List<ElementFilter>();

            fList.Add(new ElementCategoryFilter(BuiltInCategory.OST_GenericModel));
            fList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Ceilings));
            fList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000996)));
            fList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000899)));
            fList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Columns));
            fList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Floors));
            fList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000997)));
            fList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000995)));
            fList.Add(new ElementCategoryFilter((BuiltInCategory)(-2003417)));
            fList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000897)));
            fList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000026)));
            fList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000021)));
            fList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000999)));
            fList.Add(new ElementCategoryFilter(BuiltInCategory.OST_Walls));
            LogicalOrFilter categoryFilter = new LogicalOrFilter(fList);
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(categoryFilter);
            ICollection<ElementId> hostGeometryIds = collector.ToElementIds();

            // An empty candidate set returns before the host cache and progress bar are set up, so
            // no progress is reported.
            if (hostGeometryIds == null || hostGeometryIds.Count == 0)
            {
                // Hmm... Nothing to check against...
                return result;
            }
            // The cache lives for the whole ceiling loop and the final regenerate, and is disposed
            // when the using block ends.
            using (var mHostObjectIds = new BrxHostObjectCache())
            {
                mHostObjectIds.init(hostGeometryIds);

                resetProgressBar2(ceilingList.Count,
                                  BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetCeilingsIntersectingElements));
                BrxLogManager.instance().WriteLine($"getBasicCeilingsIntersectingElements; iterate {ceilingList.Count} ceilings");
                foreach (ElementId ceilingElementId in ceilingList)
                {
                    // The step is taken before any skip, so the bar advances exactly once per id
                    // in ceilingList.
                    makeStep2();
                    Element ceiling = BrxElementId.getElement(ceilingElementId, document);
                    if (ceiling == null)
                    {
                        continue;
                    }
                    BrxCacheBasicCeilingData cachedData = calculationContextData.getElementCacheData(
                        ceilingElementId,
                        BrxBuildingBookCalculationContextData.ECacheDataType.kElement)
                        as BrxCacheBasicCeilingData;
                    // Ceilings without a basic-ceiling cache entry, or whose entry is already
                    // Computed, are left untouched.
                    if (cachedData == null || cachedData.Computed == true)
                    {
                        continue;
                    }

                    // The ceiling solid's bounding box is a cheap prefilter that runs before any
                    // boolean operation.
                    BrxBoundingBoxXYZ mainBox = cachedData.Solid.BoundingBox;
                    if (mainBox == null)
                    {
                        continue;
                    }

                    // prevId keeps the id of the last non-null element, so when getElement returns
                    // null at index i, the check below still compares against the previous
                    // element's id.
                    ElementId prevId = null;
                    Element elem;
                    int i;
                    // With an empty cache every ceiling is skipped here, though the progress bar
                    // still advances.
                    int s = mHostObjectIds.mHostObjectIds.Size;
                    if (s <= 0)
                    {
                        continue;
                    }

                    for (i = 0; i < s; ++i)
                    {
                        elem = mHostObjectIds.getElement(i);
                        if (elem != null)
                        {
                            prevId = elem.Id;
                        }

                        // Excludes the ceiling itself by integer id; for example, ceiling 1234 is
                        // never tested against element 1234.
                        if ((prevId == null) ||
                            (ceilingElementId.IntegerValue != prevId.IntegerValue))
                        {
                            // FamilySymbol types are excluded. A null element still reaches
                            // getHostBox and is dropped only after the box test.
                            if (elem == null ||
                                elem.GetType() != typeof(FamilySymbol))
                            {
                                BrxBoundingBoxXYZ auxBox = mHostObjectIds.getHostBox(i, elem, mView);

                                // For this category the candidate box is shifted in Z by the
                                // difference of the two MinMaxDistance values before the overlap
                                // test; values of 3.0 and 0.5 give a shift of 2.5.
                                if (elem != null && elem.Category.BuiltInCategory == (BuiltInCategory)(-2000899))
                                {
                                    auxBox.addZ(mainBox.MinMaxDistance-auxBox.MinMaxDistance);
                                }

                                // A box miss ends work on this candidate before any solid is
                                // built.
                                if (!mainBox.intersect(auxBox) || elem == null)
                                {
                                    continue;
                                }

                                // Generic-model family instances that have a host are skipped;
                                // unhosted ones go on to the solid test.
                                if (elem.Category.BuiltInCategory == BuiltInCategory.OST_GenericModel)
                                {
                                    FamilyInstance doorInstance = elem as FamilyInstance;

                                    if (doorInstance != null && doorInstance.Host != null)
                                    {
                                        // Skip ElementIds which have coordinates that
                                        // intersect with document - but which are hosted.
                                        continue;
                                    }
                                }

                                // When the body manager returns no body for index 0, the element
                                // is ignored.
                                BrxSolidConst thiselem_body = BrxBodyManager.instance().getSolidConst(elem, 0);
                                if (thiselem_body != null)
                                {
                                    BrxSolid commonSolid = thiselem_body.boolOper(cachedData.Solid, BrxBoolOperType.kBoolOperIntersect);
                                    if (commonSolid != null)
                                    {
                                        double volume = commonSolid.Volume;
                                        // The negated test records an insert when the common
                                        // volume is 1e-07 or less, including zero or NaN; a larger
                                        // overlap adds nothing.
                                        if (!(volume > 1e-07))
                                        {
                                            BrxCacheBasicCeilingInsertData insertData = new BrxCacheBasicCeilingInsertData();
                                            insertData.ElementId.setElement(elem);
                                            cachedData.Inserts.Add(insertData);

                                            // Removing the cut changes the model, which is why
                                            // didUpdate is set and the document is regenerated
                                            // after the loop.
                                            SolidSolidCutUtils.RemoveCutBetweenSolids(document, ceiling, elem); // revit command to remove unnecessary cuts

                                            didUpdate = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The document is regenerated once after all ceilings, and only when at least one
                // cut was removed, not after each element.
                if (didUpdate)
                {
                    BrxUtil.documentRegenerate(null);
                }

                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getBasicCeilingsIntersectingElements done");
                completeProgressBar2();
            }
            return ResultStatus.kOk;

        }

        /// <summary>
        /// Fills two solids on each basic-ceiling cache entry that is not yet Computed, using
        /// solids from the body manager. Ceilings with no entry are passed over. Always returns
        /// kOk.
        /// </summary>
        protected ResultStatus getBasicCeilingsGeometryWithoutSubtractions(List<ElementId> ceilingList)
        {
            // To determine the quantity, we need a solid that doesn't include any items in the wall or ceiling
            // (like electrical fixtures, other ceilings, doors, etc.), but that does include the subtractions
            // built into the Revit wall.

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getBasicCeilingsGeometryWithoutSubtractions");
            using (BrxElementIntersectionData elementIntersection = new BrxElementIntersectionData())
            {
                resetProgressBar2(ceilingList.Count,
                                  BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetBasicCeilingGeometryWithoutSubstractions));
                // The intersection helper receives mInitialPartIdList inside its using block and
                // is disposed after the loop.
                elementIntersection.getPartIds(this.mInitialPartIdList);

                Document document = BrxContext.currentContext().document();

                BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;

                foreach (ElementId ceilingElementId in ceilingList)
                {
                    Element ceiling = BrxElementId.getElement(ceilingElementId, document);
                    if (ceiling == null)
                    {
                        continue;
                    }

                    BrxCacheBasicCeilingData basicCeilingData = calculationContextData.getElementCacheData(
                        ceilingElementId,
                        BrxBuildingBookCalculationContextData.ECacheDataType.kElement)
                        as BrxCacheBasicCeilingData;
                    if (basicCeilingData != null && basicCeilingData.Computed == false)
                    {
                        // The body requested as kBody_WithSubtractions is the one stored through
                        // setSolidWithoutSubstractions. It is stored without a null check.
                        BrxSolid wall = BrxBodyManager.instance().getSolid(ceiling, (int)BrxBodyManager.ECommonBodyType.kBody_WithSubtractions);
                        basicCeilingData.setSolidWithoutSubstractions(wall);

                        // The base configuration is stored only when the manager returns one. A
                        // new BrxSolid is set from wallConfig's solid rather than keeping
                        // wallConfig itself.
                        BrxSolid wallConfig = BrxBodyManager.instance().getSolid(ceiling, (int)BrxBodyManager.ECommonBodyType.kBody_BaseConfiguration);
                        if (wallConfig != null)
                        {
                            basicCeilingData.SolidBaseConfiguration = new BrxSolid();
                            basicCeilingData.SolidBaseConfiguration.setSolid(wallConfig.getSolid());
                        }
                        // The step is taken only for processed ceilings, so the bar can stop short
                        // of ceilingList.Count; completeProgressBar2 closes it anyway.
                        makeStep2();
                    }
                }

                completeProgressBar2();
                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getBasicCeilingsGeometryWithoutSubtractions done");
            }
            return ResultStatus.kOk;

        }

        /// <summary>
        /// Works on the context's BasicCeilingIds rather than on ceilingList. Returns kError when
        /// the context, its CurrentCalculationType or the id array is null; otherwise it returns
        /// the status described at the lookup below.
        /// </summary>
        protected ResultStatus getBasicCeilingsSubareaGeometry(List<ElementId> ceilingList)
        {
            // This computes the split of single compound geometry to multiple geometries to compute quantities
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getBasicCeilingsSubareaGeometry");
            ResultStatus result = ResultStatus.kOk;

            Document document = BrxContext.currentContext().document();

            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (calculationContextData == null)
            {
                return ResultStatus.kError;
            }
            if (calculationContextData.CurrentCalculationType == null)
            {
                return ResultStatus.kError;
            }

            BrxElementIdArray basicCeilingIds = calculationContextData.BasicCeilingIds;
            if( basicCeilingIds == null)
            {
                return ResultStatus.kError;
            }

            if (basicCeilingIds.Size>0)
            {
                BrxLogManager.instance().WriteLine($"{basicCeilingIds.Size } basic ceilings");
                // Walks from the last index down: a Size of 4 gives 3, 2, 1, 0. The bar takes one
                // step per id, including ids that resolve to null.
                for (int basicIndex = basicCeilingIds.Size - 1; basicIndex >= 0; --basicIndex)
                {
                    makeStep2();
                    Element basicCeiling = basicCeilingIds.getElementAt(basicIndex);
                    if (basicCeiling != null)
                    {
                        BrxCacheBasicCeilingData cachedData = calculationContextData.getElementCacheData(
                            basicCeiling.Id,
                            BrxBuildingBookCalculationContextData.ECacheDataType.kElement)
                            as BrxCacheBasicCeilingData;

                        // Entries already Computed are not split again.
                        if (cachedData != null && cachedData.Computed == false)
                        {
                            // Subtracting the ceiling's Solid from SolidWithoutSubtractions leaves
                            // the volume where the two differ, which is then split into its
                            // disconnected pieces.
                            BrxSolid diff = cachedData.SolidWithoutSubtractions.boolOper(cachedData.Solid, BrxBoolOperType.kBoolOperSubtract);
                            if (BrxSolid.isValid(diff))
                            {
                                BrxArray subAreaBody;
                                subAreaBody = new BrxArray(false, false, 0);
                                diff.splitInDistinctBodyArray(subAreaBody);

                                // When the difference is invalid or splits into no bodies,
                                // Computed stays false and the entry stays open to all three
                                // methods on a later run.
                                if (subAreaBody.size() > 0)
                                {
                                    for (int insertIndex = 0, s=cachedData.Inserts.Count; insertIndex < s; ++insertIndex)
                                    {
                                        var basicCeilingInsertData = cachedData.Inserts[insertIndex];
                                        if (basicCeilingInsertData != null)
                                        {
                                            Element insertElementPtr = basicCeilingInsertData.ElementId.getElement();
                                            if (insertElementPtr != null)
                                            {
                                                // Search for the subarea body associated with this element.
                                                List<int> bodyIndexFound = null;
                                                // findBodyForElement fills bodyIndexFound with
                                                // indices into subAreaBody. With three bodies and a
                                                // result of [0, 2], bodies 0 and 2 go to this
                                                // insert; body 1 goes only to an insert whose lookup
                                                // returns it.
                                                result = findBodyForElement(ref subAreaBody, insertElementPtr, basicCeiling, cachedData, ref bodyIndexFound);
                                                // Bodies are attached only when the lookup returns
                                                // kOk. result is overwritten for each insert, so
                                                // the method returns the status of the last lookup,
                                                // or kOk when none ran.
                                                if (result == ResultStatus.kOk && bodyIndexFound != null)
                                                {
                                                    foreach (int bodyIndex in bodyIndexFound)
                                                    {
                                                        // An entry that is not a BrxSolid becomes null
                                                        // through the as cast before the isValid check.
                                                        BrxSolid bsolidSubAreaBody = subAreaBody.getAt(bodyIndex) as BrxSolid;

                                                        if (BrxSolid.isValid(bsolidSubAreaBody))
                                                        {
                                                            basicCeilingInsertData.OpeningBodies.Add(bsolidSubAreaBody);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Computed is set even when no insert found a body, and from
                                    // then on this method and the two earlier ones skip the entry.
                                    cachedData.Computed = true;
                                }
                            }
                        }
                    }
                }
            }
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getBasicCeilingsSubareaGeometry done");
            return result;
        }
        #endregion


    }

}
