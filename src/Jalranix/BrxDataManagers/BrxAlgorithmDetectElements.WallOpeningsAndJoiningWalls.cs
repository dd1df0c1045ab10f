/*
 * For one wall, finds the solid that a single hosted or referencing element cuts out of it, and
 * records which walls meet each end of each wall. The opening search tries the wall's referencing
 * elements one at a time: it deletes all the others plus sweeps and reveals, regenerates,
 * subtracts the cached SolidBaseConfiguration from the wall solid, then rolls everything back. It
 * stops at the first non-empty result. The joining search intersects the location curves of
 * uncomputed walls pairwise and files each partner under the start or end list of the wall's
 * cached data.
 */
using System;
using System.Collections.Generic;

using Jalranix.BrxApplication;
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

using static Jalranix.BrxUtils.BrxUtil;
using static Jalranix.BrxData.BrxBuildingBookCalculationContextData;
using static Jalranix.BrxEnums.CompareStatus;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard  
    {
        #region create_wall_opening_bodies

        #region original_algorithm
        /// <summary>
        /// Writes its result into the caller-supplied openingsSubtractionBody through op_Assign
        /// instead of returning a solid. Walls whose cache entry is already Computed return kOk
        /// with the body untouched.
        /// </summary>
        protected ResultStatus getWallOpeningBodies_RemoveAllFillingsButOneAtATime(Element wall , BrxSolid openingsSubtractionBody )
        {
            if (wall == null) return ResultStatus.kInvalidInput;
            if (openingsSubtractionBody == null) return ResultStatus.kInvalidInput;

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getWallOpeningBodies_RemoveAllFillingsButOneAtATime");
            
            Document document = BrxContext.currentContext().document();
            if (document == null) return ResultStatus.kInvalidInput;
            
            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (calculationContextData == null) return ResultStatus.kInvalidInput;

            BrxCacheManager cacheManager = BrxCacheManager.instance();
            if (cacheManager == null) return ResultStatus.kInvalidInput;

            BrxCacheWallData cacheWallData = calculationContextData.getElementCacheData(wall.Id, ECacheDataType.kElement) as BrxCacheWallData;

            if (cacheWallData == null) return ResultStatus.kInvalidInput;
            
            if (cacheWallData.Computed) return ResultStatus.kOk;

            BrxLogManager.instance().WriteLine("get wall opening bodies" );

            List<ElementId> referencesList = null;

            // The reference list is filled through ref; if it is still null, the call reports
            // kInvalidInput.
            cacheManager.getElementReferences(wall , ref referencesList );

            if (referencesList == null) return ResultStatus.kInvalidInput;  
            
            for ( int t = 0, ts = referencesList.Count; t < ts; t++ )
            {       
                ElementId referenced_id = referencesList[t];

                if (referenced_id == null) continue;

                Element referenced_element = BrxElementId.getElement(referenced_id, document);
                if (referenced_element == null) continue;

                // Sweeps and reveals are never kept as the isolated element; they are stripped
                // from the wall further down in any case.
                if (isSweep(referenced_element) || isReveal(referenced_element)) continue;

                // Each candidate gets its own sub-transaction so the rollback in finally restores
                // every deleted element. Without it, deletions would pile up and later candidates
                // would be tested against a stripped wall.
                using (BrxSubTransaction subTransaction = new BrxSubTransaction())
                {                    
                    try
                    {
                        ResultStatus result = subTransaction.start();
                        
                        // Deletes every referenced id except the kept one, matching on
                        // IntegerValue. With references A, B and C and B kept, A and C are
                        // deleted.
                        for (int j = 0; j < ts; j++)
                        {
                            ElementId id = referencesList[j];
                            if (id == null) continue;
                            if (id.IntegerValue == referenced_id.IntegerValue)
                            {
                                continue;
                            }

                            deleteElement(id);
                        }
                    
                        using (BrxElementIdArray elementsToBeProcessed = new BrxElementIdArray())
                        {
                            elementsToBeProcessed.add(wall);
                            // Removing the wall's own sweeps and reveals leaves only the kept
                            // element's effect in the wall geometry.
                            removeSweepsAndReveals(elementsToBeProcessed, true, true);

                            // Regeneration must come before getSolid so the solid reflects the
                            // deletions.
                            documentRegenerate(document);
                    
                            BrxSolid brxSolid = new BrxSolid();
                            brxSolid.getSolid(wall);

                            if (BrxSolid.isValid(brxSolid))
                            {
                                // The result of the subtract operation between the regenerated
                                // wall solid and the cached base configuration becomes the
                                // candidate opening body.
                                openingsSubtractionBody.op_Assign(brxSolid.boolOper(cacheWallData.SolidBaseConfiguration, BrxBoolOperType.kBoolOperSubtract));

                                // If the result has the same volume as the wall solid, nothing was
                                // cut away, so the body is reset and does not count as found.
                                if (BrxSolid.isValid(openingsSubtractionBody) && BrxUtilDb.compare(brxSolid.Volume, openingsSubtractionBody.Volume) == 0)
                                {
                                    openingsSubtractionBody.reset();
                                }
                            }
                        }
                    }

                    catch (Exception e)
                    {
						// Exceptions are only logged; the finally block still rolls the
						// sub-transaction back.
						dbgMessage(e.ToString());
                    }
                    finally
                    {
                        subTransaction.rollBack();
                    }
                }

                // The first candidate that yields a valid body ends the search, so at most one
                // element's opening is captured per call.
                if ( BrxSolid.isValid(openingsSubtractionBody)) break;
            }

            // Returns kOk even when no body was found; callers have to test the body's validity
            // themselves.
            return ResultStatus.kOk;
        }
        #endregion

        #endregion

        #region detect_walls_ends

        /// <summary>
        /// Walls must be processed together because each intersecting pair writes into both walls'
        /// cache data.
        /// </summary>
        protected ResultStatus getEndsJoiningWalls(List<ElementId> wallList)
        {
            if (wallList == null) return ResultStatus.kInvalidInput;
            
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getEndsJoiningWalls" );

            Document document = BrxContext.currentContext().document();
            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            BrxCacheManager cacheManager = BrxCacheManager.instance();

            // Only walls whose Location is a LocationCurve enter this list.
            List<BrxEndsJoiningWallData> endsJoiningWallDataList = new List<BrxEndsJoiningWallData>();

            IntersectionResultArray results = null;

            foreach (ElementId id in wallList)
            {                
                Wall wall = BrxElementId.getElement(id, document) as Wall;

                if (wall == null) continue;

                BrxCacheWallData cacheWallData = calculationContextData.getElementCacheData(id, ECacheDataType.kElement) as BrxCacheWallData;

                // Computed walls are excluded, so they neither receive entries nor appear as
                // partners of other walls.
                if (cacheWallData == null || cacheWallData.Computed) continue;


                BrxEndsJoiningWallData wallEndsData = new BrxEndsJoiningWallData();
                if (wallEndsData != null)
                {
                    wallEndsData.mCacheWallData = cacheWallData;

                    wallEndsData.mWallId.setElement(id);

                    if (wall.Location != null)
                    {
                        LocationCurve locationCurve = wall.Location as LocationCurve;
                        if (locationCurve != null)
                        {
                            wallEndsData.mLocationCurve = locationCurve.Curve;
                            wallEndsData.bIsFlipped = wall.Flipped;
                            endsJoiningWallDataList.Add(wallEndsData);
                        }
                    }
                }
            }

            // Visits each unordered pair once: i stops one short of the end and j starts after i.
            for (int i = 0, ts = endsJoiningWallDataList.Count; i < ts-1; i++)
            {          
                BrxEndsJoiningWallData first = endsJoiningWallDataList[i];

                if (first == null || first.mLocationCurve == null || first.mCacheWallData == null) continue;

                for (int j = i+1 ; j < ts; j++)
                {
                    BrxEndsJoiningWallData second = endsJoiningWallDataList[j];

                    if (second == null || second.mLocationCurve == null || second.mCacheWallData == null ) continue;

                    // Disjoint pairs are skipped, and only the first intersection result is used.
                    if (first.mLocationCurve.Intersect(second.mLocationCurve, out results) == SetComparisonResult.Disjoint) continue;

                    if (results == null || results.Size == 0) continue;

                    IntersectionResult result = results[0];

                    if (result == null) continue;

                    // U is the raw parameter on the first curve; normalizing maps it to 0..1. For
                    // a flipped wall it is mirrored so start and end follow the wall's
                    // orientation. For example, a normalized 1.0 on a flipped wall becomes 0 and
                    // counts as the start.
                    double param = first.mLocationCurve.ComputeNormalizedParameter(result.UVPoint.U);

                    if (first.bIsFlipped) param = 1 - param;
                    
                    // Ends are matched within 1e-07 of 0 or 1. An intersection at 0.3 matches
                    // neither end, so a joint in the middle of a wall is not recorded for that
                    // wall.
                    if ( param < 1e-07 ) first.mCacheWallData.EndsJoiningWallsIdsS.add(second.mWallId.ElementId);

                    else if ( param > 0.9999999 ) first.mCacheWallData.EndsJoiningWallsIdsE.add(second.mWallId.ElementId);

                    
                    // V is the parameter on the second curve, classified the same way so the
                    // second wall records the first at its own end.
                    param = second.mLocationCurve.ComputeNormalizedParameter(result.UVPoint.V);

                    if ( second.bIsFlipped) param = 1 - param;
                    
                    if ( param < 1e-07 ) second.mCacheWallData.EndsJoiningWallsIdsS.add(first.mWallId.ElementId);

                    else if ( param > 0.9999999 ) second.mCacheWallData.EndsJoiningWallsIdsE.add(first.mWallId.ElementId);
                }            
            }

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getEndsJoiningWalls end");

            return ResultStatus.kOk;
        }

        #endregion
     }    
}
