using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using BrxEnums = Jalranix.BrxEnums;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Runs one pass, or two when existing parts are considered and the model has parts. Each
        /// pass works inside a sub transaction that is always rolled back, so deleted parts, helper
        /// walls and sweeps never stay in the model. Only the cached geometry outlives the pass.
        /// </summary>
        protected BrxEnums.ResultStatus detectWallElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {

            BrxEnums.ResultStatus resultStatus;
            List<ElementId> wallsListWithoutSew, wallsListWithoutSweep, nonLayredWallsList;
            BrxData.BrxElementIdArray nonLayredWallsArray = null;
            int loopIdx, ix, wallIdx;
            int max = 0;
            BrxData.BrxElementIdArray decorWallArray, wallswithAssmlyArray;

            decorWallArray = wallswithAssmlyArray = null;

            using( nonLayredWallsArray = new BrxData.BrxElementIdArray() )
            {
                nonLayredWallsList = new List<ElementId>();

                if( contextData == null )
                    return BrxEnums.ResultStatus.kInvalidInput;

                BrxData.BrxBuildingBookCalculationTypeData calcType = contextData.CurrentCalculationType;

                if( calcType == null )
                    return BrxEnums.ResultStatus.kInvalidInput;

                BrxUtils.BrxCacheManager.instance();
                // Parts are collected once, before any pass. Both the decision to run a second
                // pass and the list of parts to delete in the first pass rest on this one
                // snapshot.
                resultStatus = BrxUtils.BrxCacheManager.getElementsByCategory( BuiltInCategory.OST_Parts, true, false, nonLayredWallsArray );

                // max stays 0 unless existing parts are considered and at least one part exists.
                // In that case the loop below runs for loopIdx 0 and 1.
                if( true == calcType.ConsiderExistingParts )
                {
                    // have to loop twice on walls with parts : first one with the cache computed without the part was created
                    // then with the part
                    if( nonLayredWallsArray.Size > 0 )
                        max = 1;
                }

                for( loopIdx = 0; loopIdx <= max; loopIdx++ )
                {
                    wallsListWithoutSweep = new List<ElementId>();
                    wallsListWithoutSew = new List<ElementId>();

                    if( 0 == loopIdx )
                    {
                        BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements - compute cache for elements without parts created" );
                    }
                    else if( 1 == loopIdx )
                    {
                        BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements - compute cache for elements with original parts" );
                    }

                    using( BrxApplication.BrxSubTransaction newTransaction = new BrxApplication.BrxSubTransaction() )
                    {
                        BrxApplication.BrxSubTransaction activeTransaction;
                        activeTransaction = newTransaction;
                        try
                        {
                            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements - Start sub transaction" );
                            resultStatus = activeTransaction.start();

                            // The first pass measures gross geometry. When parts are ignored, it
                            // measures with all parts removed.
                            if( loopIdx == 0 )
                            {
                                //delete parts if there are some
                                if( false == calcType.ConsiderExistingParts ) // Ignore existing parts
                                {
                                    if( nonLayredWallsArray.Size > 0 )
                                    {
                                        List<ElementId> existingPartsList = new List<ElementId>();

                                        for( ix = 0; ix < nonLayredWallsArray.Size; ix++ )
                                        {
                                            existingPartsList.Add( nonLayredWallsArray.getElementIdAt( ix ) );
                                        }

                                        //delete parts
                                        if( existingPartsList.Count > 0 )
                                        {
                                            // The deletion happens inside the sub transaction, so
                                            // the rollback in the finally block brings the parts
                                            // back.
                                            BrxUtils.BrxUtil.deleteElements( existingPartsList );

                                            // Regenerate so that the geometry read below reflects
                                            // the deleted parts.
                                            BrxUtils.BrxUtil.documentRegenerate(null);
                                        }
                                    }
                                }

                                // Sweep solids are cached before the wall type layer data is
                                // collected, because that data reads the sweeps.
                                makeStep();

                                // first compute the gross of wall sweeps
                                resultStatus = getWallSweepsGeometry();

                                // then compute gross cache geometry of wall type layers (get sweeps, subsurfasses, polyline projections,...,etc
                                resultStatus = collectWallTypeLayerData();

                                makeStep();

                                //get walls gross geometry
                                resultStatus = getWallsGeometry( wallsListWithoutSweep, wallsListWithoutSew, nonLayredWallsList );

                                makeStep();
                            }
                            else if( loopIdx == 1 )
                            {
                                // the model must regenerate for us to access the elements information correctly

                                BrxUtils.BrxUtil.documentRegenerate(null);

                                //add information for walls with existing parts and remove them from the cache elements
                                resultStatus = collectWallTypeLayerData();

                                // compute the global solids for the walls with existing parts
                                resultStatus = getWallsWithExistingPartsGeometry( wallsListWithoutSweep, wallsListWithoutSew, nonLayredWallsList );

                                makeStep();
                            }

                            resultStatus = getWallsIntersectingElements( wallsListWithoutSweep );

                            makeStep();

                            resultStatus = getWallsBaseConfiguration( wallsListWithoutSweep, wallsListWithoutSew );

                            if( nonLayredWallsList.Count > 0 )
                            {

                                using( BrxData.BrxElementIdArray idList = new BrxData.BrxElementIdArray(),
                                                          unwantedArray = new BrxData.BrxElementIdArray() )
                                {
                                    // delete non layered walls created during BIM Book 
                                    // non-layered -> dbWalls -> created walls

                                    BrxUtils.BrxCacheManager.instance();
                                    BrxUtils.BrxCacheManager.getElementsByCategory( BuiltInCategory.OST_Cornices, true, false, idList );
                                    BrxUtils.BrxCacheManager.instance();
                                    BrxUtils.BrxCacheManager.getElementsByCategory( BuiltInCategory.OST_Reveals, true, false, idList );

                                    // Unwanted elements are the non-layered walls minus any
                                    // cornice or reveal ids. Only helper walls are deleted, and
                                    // the sweeps and reveals stay for the reveal geometry below.
                                    unwantedArray.add( nonLayredWallsList );

                                    unwantedArray.remove( idList );

                                    if( unwantedArray.Count > 0 )
                                    {
                                        //	delete the unwanted elements
                                        BrxUtils.BrxUtil.deleteElements( unwantedArray );
                                        BrxUtils.BrxUtil.documentRegenerate(null);
                                    }
                                }

                            }

                            using( decorWallArray = new BrxData.BrxElementIdArray() )
                            {
                                // Walls with and without sweeps are both passed on, because
                                // reveals are measured for every wall, not only those with a
                                // sweep.
                                decorWallArray.add( wallsListWithoutSweep );
                                decorWallArray.add( wallsListWithoutSew );

                                //	Didn't use idList in this function because it just gets the id of walls which have a wall sweep/reveal
                                //	so we still take all walls.
                                removeSweepsAndReveals( decorWallArray, true, false );

                                getWallRevealsGrossGeometry( decorWallArray );

                                makeStep();

                                List<KeyValuePair<ElementId, ElementId>> affectedWallsList = null;

                                // Works in rounds. A wall that hosts another wall of the list is
                                // moved out to the next round. This way the embedded wall is
                                // measured and deleted while its host still exists. The loop ends
                                // once a round defers no host.
                                while( wallsListWithoutSew.Count > 0 )
                                {
                                    List<ElementId> wallsListReprocess = new List<ElementId>();

                                    for( wallIdx = 0; wallIdx < wallsListWithoutSew.Count; wallIdx++ )
                                    {
                                        BrxData.BrxCacheWallData wallCache = contextData.getElementCacheData( wallsListWithoutSew[wallIdx], BrxData.BrxBuildingBookCalculationContextData.ECacheDataType.kElement ) as BrxData.BrxCacheWallData;

                                        if( wallCache == null )
                                        {
                                            continue;
                                        }

                                        // A wall whose host is itself is not deferred.
                                        if( wallCache.Host != null && wallCache.Host.ElementId != wallsListWithoutSew[wallIdx] )
                                        {
                                            int outIdx = wallsListWithoutSew.IndexOf( wallCache.Host.ElementId );

                                            if( outIdx >= 0 )
                                            {
                                                wallsListReprocess.Add( wallsListWithoutSew[outIdx] );
                                                wallsListWithoutSew.RemoveAt( outIdx );

                                                // Removing an entry at or before the current index
                                                // shifts the rest of the list left. Stepping back
                                                // keeps the loop from skipping the wall that moved
                                                // into the current slot.
                                                if( outIdx <= wallIdx )
                                                    wallIdx--;
                                            }
                                        }
                                    }

                                    // affectedWallsList is reset to null after use, so every round
                                    // starts with a fresh list of crossed walls.
                                    resultStatus = removeCrossedWallCutsEmbededWalls( wallsListWithoutSew, wallsListWithoutSweep, ref affectedWallsList );

                                    if( affectedWallsList != null )
                                    {
                                        resultStatus = getCrossedWalls( ref affectedWallsList );
                                        affectedWallsList = null;
                                    }

                                    resultStatus = getWallsGeometryWithoutSubtractions( wallsListWithoutSew );

                                    // The walls measured in this round are deleted so that their
                                    // hosts can be measured without them in the next round.
                                    foreach( ElementId id in wallsListWithoutSew )
                                    {
                                        Element wall = BrxData.BrxElementId.getElement( id );

                                        if( wall == null )
                                            continue;

                                        Element stackedParent = null;

                                        // A wall that is part of a stacked wall is removed by
                                        // deleting its stacked parent. Otherwise the wall itself
                                        // is deleted.
                                        resultStatus = BrxUtils.BrxCacheManager.instance().getWallStackedWall( wall, ref stackedParent );

                                        if( resultStatus == BrxEnums.ResultStatus.kOk && stackedParent != null )
                                        {
                                            BrxUtils.BrxUtil.deleteElement( stackedParent );
                                        }
                                        else
                                        {
                                            BrxUtils.BrxUtil.deleteElement( wall );
                                        }
                                    }

                                    // Regenerate once after all deletions of the round, before the
                                    // deferred hosts are processed.
                                    BrxUtils.BrxUtil.documentRegenerate(null);

                                    wallsListWithoutSew.Clear();
                                    wallsListWithoutSew.AddRange( wallsListReprocess );
                                }

                                // The walls without sweeps are handled only after every wall of
                                // the other list has been deleted.
                                resultStatus = removeCrossedWallCuts( wallsListWithoutSweep, ref affectedWallsList );

                                makeStep();

                                if( affectedWallsList != null )
                                {
                                    resultStatus = getCrossedWalls( ref affectedWallsList );
                                }

                                resultStatus = getWallsGeometryWithoutSubtractions( wallsListWithoutSweep );

                                makeStep();
                            }
                        }
                        catch( Exception ex )
                        {
                            // Exceptions are only logged. The rollback still runs, and the steps
                            // after the transaction still run on whatever cache data was filled
                            // in.
                            BrxUtils.BrxUtil.dbgMessage( ex.ToString() );
                        }
                        finally
                        {
                            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements - Roll back sub transaction" );
                            // This always runs, so every deletion made in this pass is undone
                            // before the net geometry is computed.
                            activeTransaction.rollBack();
                        }

                        //  make walls subarea which are joined

                        getWallsSubareaGeometry( wallsListWithoutSweep, true );

                        using( wallswithAssmlyArray = new BrxData.BrxElementIdArray() )
                        {
                            wallswithAssmlyArray.add( wallsListWithoutSweep );

                            computeWallRevealsNetGeometry( wallswithAssmlyArray );

                            makeStep();

                            resultStatus = getEndsJoiningWalls( wallsListWithoutSweep );

                            makeStep();

                            // The wrapping geometry is computed only when the calculation type
                            // asks for it.
                            if( calcType.ConsiderWallWrap )
                            {
                                resultStatus = getWallsWrappingGeometry( wallsListWithoutSweep );

                                makeStep();
                            }
                        }
                    }
                }
            }

            // Only the status of the last call is returned. Earlier failures do not stop the
            // algorithm.
            return resultStatus;
        }

        /// <summary>
        /// Isolated foundations need no transaction. Asking for each solid once is enough to fill
        /// the body cache.
        /// </summary>
        protected BrxEnums.ResultStatus detectIsolatedFoundationElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            //get the solids for all the isolated foundations that dont have any generating element like dwg imports and directly placed family instances
            BrxEnums.ResultStatus resultStatus = BrxEnums.ResultStatus.kOk;
            
            foreach( Element e in contextData.IsolatedFoundationIds )
            {
                BrxBodyManager.instance().getSolidConst( e, true );
            }

            return resultStatus;
        }

        protected BrxEnums.ResultStatus detectBasicCeilingElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            if( contextData == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            if( contextData.CurrentCalculationType == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            // Ceiling solids are cached before the sub transaction starts, so they come from the
            // unchanged model.
            foreach( Element e in contextData.BasicCeilingIds )
            {
                BrxBodyManager.instance().getSolidConst( e, true );
            }

            List<ElementId> ceilingListWithoutSweep = new List<ElementId>();

            List<ElementId> deletedItems = new List<ElementId>();

            using( BrxApplication.BrxSubTransaction newTransaction = new BrxApplication.BrxSubTransaction() )
            {
                BrxApplication.BrxSubTransaction activeTransaction;
                activeTransaction = newTransaction;
                try
                {
                    BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements - Start sub transaction" );

                    BrxEnums.ResultStatus resultStatus = activeTransaction.start();

                    makeStep();

                    //calculate the gross geometry of ceilings : geometry for basic ceilings, ceilings with split edges and footprint roofs
                    resultStatus = getBasicCeilingsGeometry( ceilingListWithoutSweep, deletedItems );
                    makeStep();

                    //calculate the ceilings that are intersecting with the walls because they have to be computed after the walls are computed
                    resultStatus = getBasicCeilingsIntersectingElements( ceilingListWithoutSweep );
                    makeStep();

                    // now delete the extra part generated by computing geometry

                    if( deletedItems.Count > 0 )
                    {
                        // These deletions are also undone by the rollback below. They only matter
                        // for the geometry measured afterwards inside this transaction.
                        BrxUtils.BrxUtil.deleteElements( deletedItems );
                        BrxUtils.BrxUtil.documentRegenerate(null);
                    }

                    makeStep();

                    // compute the geometries with the subareas subtracted
                    resultStatus = getBasicCeilingsGeometryWithoutSubtractions( ceilingListWithoutSweep );

                    makeStep();
                }
                catch( Exception ex )
                {
                    BrxUtils.BrxUtil.dbgMessage( ex.ToString() );
                }
                finally
                {
                    BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements - Roll back sub transaction" );
                    activeTransaction.rollBack();
                }

                // Subareas are computed after the rollback, on the restored model, from the cached
                // ceiling data.
                BrxEnums.ResultStatus retValue = getBasicCeilingsSubareaGeometry( ceilingListWithoutSweep );

                makeStep();

                return retValue;
            }
        }

        /// <summary>
        /// The geometry steps of one kind of layered host, as detectBasicCeilingElements runs them:
        /// solids cached from the unchanged model, then inside a rolled-back sub transaction the
        /// gross geometry (with the existing parts when the calculation considers them), the
        /// intersecting elements, the removal of the extra parts and the geometry without
        /// subtractions; the subareas come after the rollback.
        /// </summary>
        private BrxEnums.ResultStatus detectLayeredHostElements( BrxData.BrxBuildingBookCalculationContextData contextData, BrxData.BrxElementIdArray hostIds,
            Func<List<ElementId>, List<ElementId>, BrxEnums.ResultStatus> getGeometry,
            Func<List<ElementId>, List<ElementId>, BrxEnums.ResultStatus> getWithExistingPartsGeometry,
            Func<List<ElementId>, BrxEnums.ResultStatus> getIntersectingElements,
            Func<List<ElementId>, BrxEnums.ResultStatus> getGeometryWithoutSubtractions,
            Func<List<ElementId>, BrxEnums.ResultStatus> getSubareaGeometry )
        {
            if( contextData == null || hostIds == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            if( contextData.CurrentCalculationType == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            foreach( Element e in hostIds )
            {
                BrxBodyManager.instance().getSolidConst( e, true );
            }

            List<ElementId> hostList = new List<ElementId>();
            List<ElementId> deletedItems = new List<ElementId>();

            using( BrxApplication.BrxSubTransaction activeTransaction = new BrxApplication.BrxSubTransaction() )
            {
                try
                {
                    BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements - Start sub transaction" );
                    BrxEnums.ResultStatus resultStatus = activeTransaction.start();
                    makeStep();

                    if( contextData.CurrentCalculationType.ConsiderExistingParts )
                        resultStatus = getWithExistingPartsGeometry( hostList, deletedItems );
                    else
                        resultStatus = getGeometry( hostList, deletedItems );
                    makeStep();

                    resultStatus = getIntersectingElements( hostList );
                    makeStep();

                    if( deletedItems.Count > 0 )
                    {
                        BrxUtils.BrxUtil.deleteElements( deletedItems );
                        BrxUtils.BrxUtil.documentRegenerate(null);
                    }
                    makeStep();

                    resultStatus = getGeometryWithoutSubtractions( hostList );
                    makeStep();
                }
                catch( Exception ex )
                {
                    BrxUtils.BrxUtil.dbgMessage( ex.ToString() );
                }
                finally
                {
                    BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements - Roll back sub transaction" );
                    activeTransaction.rollBack();
                }

                BrxEnums.ResultStatus retValue = getSubareaGeometry( hostList );
                makeStep();
                return retValue;
            }
        }

        protected BrxEnums.ResultStatus detectFloorElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            return detectLayeredHostElements( contextData, contextData?.FloorIds, getFloorsGeometry, getFloorsWithExistingPartsGeometry,
                getFloorsIntersectingElements, getFloorsGeometryWithoutSubtractions, getFloorsSubareaGeometry );
        }

        protected BrxEnums.ResultStatus detectFoundationSlabElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            return detectLayeredHostElements( contextData, contextData?.FoundationSlabIds, getSlabsGeometry, getSlabsWithExistingPartsGeometry,
                getSlabsIntersectingElements, getSlabsGeometryWithoutSubtractions, getSlabsSubareaGeometry );
        }

        protected BrxEnums.ResultStatus detectCeilingElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            return detectLayeredHostElements( contextData, contextData?.CompoundCeilingIds, getCeilingsGeometry, getCeilingsWithExistingPartsGeometry,
                getCeilingsIntersectingElements, getCeilingsGeometryWithoutSubtractions, getCeilingsSubareaGeometry );
        }

        protected BrxEnums.ResultStatus detectRoofSoffitElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            return detectLayeredHostElements( contextData, contextData?.RoofSoffitIds, getRoofSoffitGeometry, getRoofSoffitWithExistingPartsGeometry,
                getRoofSoffitIntersectingElements, getRoofSoffitGeometryWithoutSubtractions, getRoofSoffitSubareaGeometry );
        }

        /// <summary>
        /// Roofs: the solids of basic and glazing roofs are cached, the basic roofs' parts are
        /// read when the calculation considers existing parts, then the intersecting elements.
        /// </summary>
        protected BrxEnums.ResultStatus detectRoofElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            if( contextData == null || contextData.CurrentCalculationType == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            foreach( Element e in contextData.BasicRoofIds )
            {
                BrxBodyManager.instance().getSolidConst( e, true );
            }
            foreach( Element e in contextData.GlazingRoofIds )
            {
                BrxBodyManager.instance().getSolidConst( e, true );
            }
            makeStep();

            if( contextData.CurrentCalculationType.ConsiderExistingParts )
                getRoofsWithExistingPartsGeometry( contextData.BasicRoofIds );

            BrxEnums.ResultStatus retValue = getRoofsIntersectingElements( contextData.BasicRoofIds );
            makeStep();
            return retValue;
        }

        /// <summary>Structural framings: their solids are cached, then the elements intersecting them.</summary>
        protected BrxEnums.ResultStatus detectStructuralFrameElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            if( contextData == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            List<ElementId> frameList = new List<ElementId>();
            foreach( Element e in contextData.StructuralFramingIds )
            {
                BrxBodyManager.instance().getSolidConst( e, true );
                frameList.Add( e.Id );
            }
            BrxEnums.ResultStatus retValue = getStructuralFramingIntersectingElements( frameList );
            makeStep();
            return retValue;
        }

        /// <summary>
        /// Gives every curtain mullion its cache data (created with its body when missing) and the
        /// mullion's solid without subtractions.
        /// </summary>
        protected BrxEnums.ResultStatus getCurtainMullionGeometryWithoutSubstactions( BrxData.BrxElementIdArray mullionIds )
        {
            BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if( contextData == null || mullionIds == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            for( int i = 0; i < mullionIds.Size; i++ )
            {
                Element mullion = mullionIds.getElementAt( i );
                if( mullion == null )
                    continue;

                BrxData.BrxCacheHostElementData cacheData = contextData.getElementCacheData( mullion.Id, BrxData.BrxBuildingBookCalculationContextData.ECacheDataType.kElement ) as BrxData.BrxCacheHostElementData;
                if( cacheData == null )
                {
                    cacheData = new BrxData.BrxCacheHostElementData();
                    cacheData.ElementId.setElement( mullion.Id );
                    cacheData.getBody();
                    contextData.addElementCacheData( cacheData, BrxData.BrxBuildingBookCalculationContextData.ECacheDataType.kElement );
                }
                cacheData.setSolidWithoutSubstractions( BrxBodyManager.instance().getSolid( mullion, 1 ) );
            }
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Caches the solid of every sweep and reveal of every wall in the context. It also
        /// records, for each wall, which sweep ids belong to which sweep info id in
        /// mWallToWallSweepInfoMap.
        /// </summary>
        protected BrxEnums.ResultStatus getWallSweepsGeometry()
        {
            using( BrxData.BrxElementIdArray wallIdArray = new BrxData.BrxElementIdArray() )
            {
                BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements::getWallSweepsGeometry" );
                Document document = BrxUtils.BrxContext.currentContext().document();
                int ix = 0, jx;
                WallSweep wallSweep; Element wall;
                BrxData.BrxElementIdArray wallArray;
                WallSweepInfo wallSweepInfo;
                ElementId revealId;

                BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
                if( contextData == null )
                    return BrxEnums.ResultStatus.kInvalidInput;

                // It uses the walls from the calculation context, not the walls passed to the
                // detection step.
                wallArray = contextData.WallIds;

                if( wallArray == null )
                    return BrxEnums.ResultStatus.kInvalidInput;

                // The do-while loops need this size check, because their body runs once before the
                // condition is tested.
                if( 0 < wallArray.Size )
                {
                    do 
                    {
                        wall = wallArray.getElementAt( ix );

                        if( wall != null )
                        {
                            // One id array is reused for all walls and refilled here for the
                            // current wall.
                            BrxData.BrxWallRevealData.getWallSweepRevealIds( wall, wallIdArray, true );

                            jx = 0;

                            if( 0 < wallIdArray.Size )
                            {
                                do
                                {
                                    revealId = wallIdArray.getElementIdAt( jx );

                                    // Null ids are skipped, and so are ids that do not resolve to
                                    // a WallSweep, such as deleted elements.
                                    if( revealId != ( ElementId )null )
                                    {
                                        wallSweep = wallIdArray.getElementAt( jx ) as WallSweep;

                                        if( wallSweep != null )
                                        {
                                            BrxBodyManager.instance().getSolidConst( wallSweep, 0 );

                                            wallSweepInfo = wallSweep.GetWallSweepInfo();

                                            if( wallSweepInfo != null )
                                            {
                                                BrxData.BrxElementIdIntData.addSweepInfo( mWallToWallSweepInfoMap, wall.Id, revealId, wallSweepInfo.Id );
                                            }
                                        }
                                    }

                                    jx = jx + 1;

                                } while( jx < wallIdArray.Size );
                            }
                        }

                        ix = ix + 1;
                    } while( ix < wallArray.Size );
                }
            }

            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Unites the solids of all sweep layers of the wall into pSolidAdd. It also stores pSolid
        /// as the wall body. The solid is not subtracted here.
        /// </summary>
        protected BrxEnums.ResultStatus removeWallSweepGeometryFromSolid( ElementId wallId, Jalranix.BrxGeometry.BrxSolid pSolid, Jalranix.BrxGeometry.BrxSolid pSolidAdd )
        {
            BrxDiagnosis.BrxLogWriter log = null;

            Jalranix.BrxGeometry.BrxSolid solidRemove = new Jalranix.BrxGeometry.BrxSolid();

            BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if( contextData == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            BrxData.BrxCacheWallData cacheWallData = contextData.getElementCacheData( wallId, BrxData.BrxBuildingBookCalculationContextData.ECacheDataType.kElement ) as BrxData.BrxCacheWallData;

            if( cacheWallData == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            for( int ix = 0; ix < cacheWallData.Layers.Count; ix++ )
            {
                BrxData.BrxCacheLayerData cacheLayerData = cacheWallData.Layers[ix];

                if( cacheLayerData != null && cacheLayerData.TypeLayerData != null && cacheLayerData.TypeLayerData.Type == Jalranix.BrxData.BrxCacheTypeLayerData.EType.kSweep )
                {
                    using( log = new BrxDiagnosis.BrxLogWriter( "removeWallSweepGeometryFromSolid" + " ElementId = " + wallId.ToString() ) )
                    {
                        // Layer solids are computed on demand before they are read.
                        cacheLayerData.computeSolids();

                        // The solid without subtractions is preferred. The subtracted solid is
                        // used only when the first one is invalid.
                        if( Jalranix.BrxGeometry.BrxSolid.isValid( cacheLayerData.SolidWithoutSubstraction ) )
                            solidRemove.boolOper2( cacheLayerData.SolidWithoutSubstraction, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperUnite );
                        else
                            solidRemove.boolOper2( cacheLayerData.Solid, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperUnite );
                    }
                }
            }
            // This is stored even when the wall has no sweep layers.
            BrxBodyManager.instance().setSolid( cacheWallData.Element, 10, pSolid );

            // pSolidAdd is left unchanged when no valid sweep solid was united, for example when
            // the wall has no sweep layers.
            if( Jalranix.BrxGeometry.BrxSolid.isValid( solidRemove ) )
            {
                pSolidAdd.setSolid( solidRemove.getSolid() );
            }

            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Subtracts every sweep layer solid from the cached wall solid in place. The result is the
        /// net wall solid without its sweeps.
        /// </summary>
        protected BrxEnums.ResultStatus removeWallSweepGeometryFromSolidWithSubtractions( List<ElementId> wallList )
        {
            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements::removeWallSweepGeometryFromSolidWithSubtractions" );
            Document document = BrxUtils.BrxContext.currentContext().document();

            BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if( contextData == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            foreach( ElementId wallId in wallList )
            {
                // Walls that no longer exist in the document, such as helper walls deleted in a
                // transaction, are skipped.
                if( BrxData.BrxElementId.getElement( wallId, document ) == null )
                    continue;

                BrxData.BrxCacheWallData cacheWallData = contextData.getElementCacheData( wallId, BrxData.BrxBuildingBookCalculationContextData.ECacheDataType.kElement ) as BrxData.BrxCacheWallData;

                if( cacheWallData == null )
                    continue;

                for( int ix = 0; ix < cacheWallData.Layers.Count; ix++ )
                {
                    BrxData.BrxCacheLayerData cacheLayerData = cacheWallData.Layers[ix];

                    if( cacheLayerData != null && cacheLayerData.TypeLayerData != null && cacheLayerData.TypeLayerData.Type == Jalranix.BrxData.BrxCacheTypeLayerData.EType.kSweep )
                    {
                        BrxDiagnosis.BrxLogManager.instance().WriteLine( "removeWallSweepGeometryFromSolidWithSubtractions for wall=" + wallId.IntegerValue );
                        cacheLayerData.computeSolids();
                        // The wall solid is changed in place. Calling this twice for the same wall
                        // subtracts the sweeps again from an already reduced solid.
                        cacheWallData.Solid.boolOper2( cacheLayerData.Solid, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperSubtract );
                    }
                }
            }

            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements::removeWallSweepGeometryFromSolidWithSubtractions done" );
            return BrxEnums.ResultStatus.kOk;
        }
    }
}
