/*
 * Computes and caches the geometry of the walls and the other layered hosts (floors, foundation
 * slabs, ceilings, roof soffits, roofs), and also of isolated foundations, structural framing and
 * curtain mullions, for the building-book calculation. Each detect method that changes the model
 * does its work inside a BrxSubTransaction, and that transaction is always rolled back. Inside it
 * the method creates Revit parts or deletes parts, sweeps, embedded walls and helper elements, so
 * that the model yields the wanted solids. It then reads those solids and quantities into cache
 * records held by the calculation context. Steps that need the restored model, such as subarea
 * geometry and the reveals' net geometry, run after the rollback. getWallSweepsGeometry fills
 * mWallToWallSweepInfoMap, which fillWallLayersFromParts reads later, so the sweeps must be read
 * before the parts.
 */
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
        /// Runs the wall pipeline once, or twice when existing parts are considered and the model
        /// holds parts. Pass 0 reads every wall without parts; unless existing parts are
        /// considered, those parts are deleted first. Pass 1 reads the walls that carried parts.
        /// Each pass has its own sub transaction, rolled back at its end, so the parts, deletions
        /// and material copies of pass 0 are gone when pass 1 starts. The status returned is
        /// whatever the last step assigned.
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

            // The array is filled below with the elements of the Parts category. Its size decides
            // whether a second pass runs, and when parts are ignored, its contents are what pass 0
            // deletes.
            using( nonLayredWallsArray = new BrxData.BrxElementIdArray() )
            {
                nonLayredWallsList = new List<ElementId>();

                // Returning here leaves the using block, so the parts array is still disposed.
                if( contextData == null )
                    return BrxEnums.ResultStatus.kInvalidInput;

                BrxData.BrxBuildingBookCalculationTypeData calcType = contextData.CurrentCalculationType;

                if( calcType == null )
                    return BrxEnums.ResultStatus.kInvalidInput;

                BrxUtils.BrxCacheManager.instance();
                resultStatus = BrxUtils.BrxCacheManager.getElementsByCategory( BuiltInCategory.OST_Parts, true, false, nonLayredWallsArray );

                // max stays 0 unless existing parts are considered and at least one part exists.
                // Example: ConsiderExistingParts true with 5 parts in the model runs loopIdx 0 and
                // 1. With no parts, or with parts ignored, only loopIdx 0 runs.
                if( true == calcType.ConsiderExistingParts )
                {
                    // have to loop twice on walls with parts : first one with the cache computed without the part was created
                    // then with the part
                    if( nonLayredWallsArray.Size > 0 )
                        max = 1;
                }

                for( loopIdx = 0; loopIdx <= max; loopIdx++ )
                {
                    // Both lists are rebuilt for each pass. wallsListWithoutSweep receives every
                    // wall read in the pass; wallsListWithoutSew receives the embedded walls and
                    // their hosts.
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

                    // Everything up to the finally block runs in this sub transaction. The model
                    // changes made there are undone by the rollback: deleted parts, created parts,
                    // deleted sweeps and embedded walls, and material copies. The cache data
                    // written to the context in the meantime is kept.
                    using( BrxApplication.BrxSubTransaction newTransaction = new BrxApplication.BrxSubTransaction() )
                    {
                        BrxApplication.BrxSubTransaction activeTransaction;
                        activeTransaction = newTransaction;
                        try
                        {
                            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements - Start sub transaction" );
                            resultStatus = activeTransaction.start();

                            if( loopIdx == 0 )
                            {
                                //delete parts if there are some
                                if( false == calcType.ConsiderExistingParts ) // Ignore existing parts
                                {
                                    // Only pass 0 deletes parts, and only when existing parts are
                                    // ignored. The deletion and the regeneration happen before any
                                    // geometry is read, so every wall then lacks parts and
                                    // getWallsGeometry makes new ones for it.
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
                                            BrxUtils.BrxUtil.deleteElements( existingPartsList );

                                            BrxUtils.BrxUtil.documentRegenerate(null);
                                        }
                                    }
                                }

                                // The order of the next steps matters. getWallSweepsGeometry fills
                                // mWallToWallSweepInfoMap, and collectWallTypeLayerData adds the
                                // sweep layers, before getWallsGeometry reads the parts.
                                // fillWallLayersFromParts places sweep parts on those layers and
                                // looks up their solids through that map.
                                makeStep();

                                // first compute the gross of wall sweeps
                                resultStatus = getWallSweepsGeometry();

                                // then compute gross cache geometry of wall type layers (get sweeps, subsurfasses, polyline projections,...,etc
                                // (the repeated materials of a type copied for the parts made below)
                                using( BrxData.BrxMaterialsMap materials = new BrxData.BrxMaterialsMap() )
                                    resultStatus = collectWallTypeLayerData( materials );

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

                                // Pass 1 collects the layer data again without a materials map, so
                                // no material copies are made in it. It reads only the walls that
                                // had parts in the model; the parts pass 0 created were removed by
                                // the rollback.
                                makeStep();
                            }

                            // From here both passes continue with the walls of the current pass
                            // only.
                            resultStatus = getWallsIntersectingElements( wallsListWithoutSweep );

                            makeStep();

                            // This runs before any sweep, reveal or embedded wall is deleted
                            // below, so the base configuration is each wall's body as the pass
                            // found it.
                            resultStatus = getWallsBaseConfiguration( wallsListWithoutSweep, wallsListWithoutSew );

                            // The elements listed in nonLayredWallsList are deleted, except those
                            // in the Cornices and Reveals categories. idList collects both of
                            // those categories into one array, and unwantedArray is the list minus
                            // that array. Regeneration follows only when something was deleted.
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

                            // decorWallArray holds every wall of the pass; embedded walls and
                            // their hosts may be listed twice. Only sweeps are removed, so the
                            // reveals remain for getWallRevealsGrossGeometry to read. The sweeps
                            // come back with the rollback.
                            using( decorWallArray = new BrxData.BrxElementIdArray() )
                            {
                                decorWallArray.add( wallsListWithoutSweep );
                                decorWallArray.add( wallsListWithoutSew );

                                //	Didn't use idList in this function because it just gets the id of walls which have a wall sweep/reveal
                                //	so we still take all walls.
                                removeSweepsAndReveals( decorWallArray, true, false );

                                getWallRevealsGrossGeometry( decorWallArray );

                                makeStep();

                                // affectedWallsList is filled through the ref argument of the
                                // crossed-wall-cut removal and consumed by getCrossedWalls. Inside
                                // the loop it is reset to null after each use, so every round
                                // starts without it.
                                List<KeyValuePair<ElementId, ElementId>> affectedWallsList = null;

                                // Embedded walls are taken from the inside out. In each round, a
                                // wall whose cached Host is also in the list has that host moved
                                // to wallsListReprocess. The remaining walls get their geometry
                                // and are then deleted, and the next round runs on the hosts.
                                // Example: [A, B, C] with A and C embedded in B gives round 1 on
                                // [A, C] and round 2 on [B].
                                while( wallsListWithoutSew.Count > 0 )
                                {
                                    List<ElementId> wallsListReprocess = new List<ElementId>();

                                    for( wallIdx = 0; wallIdx < wallsListWithoutSew.Count; wallIdx++ )
                                    {
                                        BrxData.BrxCacheWallData wallCache = contextData.getElementCacheData( wallsListWithoutSew[wallIdx], BrxData.BrxBuildingBookCalculationContextData.ECacheDataType.kElement ) as BrxData.BrxCacheWallData;

                                        // A wall without a wall cache record skips only the host
                                        // check. It stays in the round and is deleted with the
                                        // others.
                                        if( wallCache == null )
                                        {
                                            continue;
                                        }

                                        if( wallCache.Host != null && wallCache.Host.ElementId != wallsListWithoutSew[wallIdx] )
                                        {
                                            int outIdx = wallsListWithoutSew.IndexOf( wallCache.Host.ElementId );

                                            if( outIdx >= 0 )
                                            {
                                                wallsListReprocess.Add( wallsListWithoutSew[outIdx] );
                                                wallsListWithoutSew.RemoveAt( outIdx );

                                                // Keeps wallIdx on the wall being examined when the
                                                // removed host sat before it or at it. Example: [B,
                                                // A] with A hosted by B. At wallIdx 1, B is removed
                                                // from index 0 and wallIdx drops to 0. The loop
                                                // increment brings it back to 1, which ends the loop
                                                // because the list is now [A].
                                                if( outIdx <= wallIdx )
                                                    wallIdx--;
                                            }
                                        }
                                    }

                                    // removeCrossedWallCutsEmbededWalls receives this round's
                                    // walls together with all walls of the pass. If it returns
                                    // affected wall pairs, getCrossedWalls consumes them.
                                    resultStatus = removeCrossedWallCutsEmbededWalls( wallsListWithoutSew, wallsListWithoutSweep, ref affectedWallsList );

                                    if( affectedWallsList != null )
                                    {
                                        resultStatus = getCrossedWalls( ref affectedWallsList );
                                        affectedWallsList = null;
                                    }

                                    // The geometry without subtractions is taken for this round's
                                    // walls while they still exist; they are deleted just below.
                                    resultStatus = getWallsGeometryWithoutSubtractions( wallsListWithoutSew );

                                    foreach( ElementId id in wallsListWithoutSew )
                                    {
                                        Element wall = BrxData.BrxElementId.getElement( id );

                                        if( wall == null )
                                            continue;

                                        Element stackedParent = null;

                                        // When a stacked parent is found, the parent is deleted
                                        // instead of the wall. Otherwise, including when the
                                        // lookup fails, the wall itself is deleted.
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

                                    // A single regeneration per round, after all deletions, so
                                    // that the hosts handled in the next round are read without
                                    // the walls that were embedded in them.
                                    BrxUtils.BrxUtil.documentRegenerate(null);

                                    // The next round processes only the hosts moved out in this
                                    // round. The loop ends when a round moves none.
                                    wallsListWithoutSew.Clear();
                                    wallsListWithoutSew.AddRange( wallsListReprocess );
                                }

                                // affectedWallsList is null here, because every round resets it
                                // after use. This call removes the crossed-wall cuts for all walls
                                // of the pass.
                                resultStatus = removeCrossedWallCuts( wallsListWithoutSweep, ref affectedWallsList );

                                makeStep();

                                if( affectedWallsList != null )
                                {
                                    resultStatus = getCrossedWalls( ref affectedWallsList );
                                }

                                // Taken for every wall of the pass with the sweeps and the
                                // embedded walls deleted from the model.
                                resultStatus = getWallsGeometryWithoutSubtractions( wallsListWithoutSweep );

                                makeStep();
                            }
                        }
                        catch( Exception ex )
                        {
                            // An exception ends the transaction work of the pass early and is only
                            // reported through dbgMessage. The finally block still rolls back, and
                            // the steps after it still run.
                            BrxUtils.BrxUtil.dbgMessage( ex.ToString() );
                        }
                        finally
                        {
                            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements - Roll back sub transaction" );
                            activeTransaction.rollBack();
                        }

                        //  make walls subarea which are joined

                        getWallsSubareaGeometry( wallsListWithoutSweep, true );

                        // These steps run on the restored model. The reveals' gross bodies are cut
                        // to the walls' bodies without subtractions, then getEndsJoiningWalls
                        // runs, and getWallsWrappingGeometry runs only when ConsiderWallWrap is
                        // set.
                        using( wallswithAssmlyArray = new BrxData.BrxElementIdArray() )
                        {
                            wallswithAssmlyArray.add( wallsListWithoutSweep );

                            computeWallRevealsNetGeometry( wallswithAssmlyArray );

                            makeStep();

                            resultStatus = getEndsJoiningWalls( wallsListWithoutSweep );

                            makeStep();

                            if( calcType.ConsiderWallWrap )
                            {
                                resultStatus = getWallsWrappingGeometry( wallsListWithoutSweep );

                                makeStep();
                            }
                        }
                    }
                }
            }

            return resultStatus;
        }

        /// <summary>
        /// Only fills the body cache: getSolidConst is called for each isolated foundation and its
        /// result is not kept. The status returned is always kOk.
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

        /// <summary>
        /// The basic ceilings take no layer-data step and have no existing-parts branch. Their
        /// solids are cached from the unchanged model first. Then, in a rolled-back sub
        /// transaction, come the gross geometry, the intersecting elements, the deletion of
        /// deletedItems, and the geometry without subtractions.
        /// </summary>
        protected BrxEnums.ResultStatus detectBasicCeilingElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            if( contextData == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            if( contextData.CurrentCalculationType == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            foreach( Element e in contextData.BasicCeilingIds )
            {
                BrxBodyManager.instance().getSolidConst( e, true );
            }

            // getBasicCeilingsGeometry fills ceilingListWithoutSweep. The list then carries the
            // ceilings through every later step, including the subarea step after the rollback.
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
                        // The elements gathered in deletedItems are deleted only after the
                        // intersecting elements are found, so that step still sees them. The
                        // geometry without subtractions is then read without them.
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

                // Runs after the rollback, so the subareas are taken on the restored model. Its
                // status is the one returned; the statuses of the transaction steps are dropped.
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
            // The callers pass nullable context properties such as contextData?.FloorIds. A null
            // context or a null list therefore ends here with kInvalidInput.
            if( contextData == null || hostIds == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            if( contextData.CurrentCalculationType == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            // The solids are cached before the transaction starts, so they reflect the model
            // without the parts created or deleted below.
            foreach( Element e in hostIds )
                BrxBodyManager.instance().getSolidConst( e, true );

            List<ElementId> hostList = new List<ElementId>();
            List<ElementId> deletedItems = new List<ElementId>();

            using( BrxApplication.BrxSubTransaction activeTransaction = new BrxApplication.BrxSubTransaction() )
            {
                try
                {
                    BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements - Start sub transaction" );
                    BrxEnums.ResultStatus resultStatus = activeTransaction.start();
                    makeStep();

                    // The hosts' caches are built on their types' layer data, as the walls' are
                    // (the repeated materials of a type copied for the parts made below).
                    using( BrxData.BrxMaterialsMap materials = new BrxData.BrxMaterialsMap() )
                        foreach( Element e in hostIds )
                            collectTypeLayerData( null, e.GetTypeId(), BrxBuildingBookManager.instance().NoMaterialElement?.Id, materials );

                    // Exactly one gross-geometry delegate runs, chosen by ConsiderExistingParts.
                    // Both receive hostList and deletedItems; hostList then carries the hosts
                    // through every later step.
                    if( contextData.CurrentCalculationType.ConsiderExistingParts )
                        resultStatus = getWithExistingPartsGeometry( hostList, deletedItems );
                    else
                        resultStatus = getGeometry( hostList, deletedItems );
                    makeStep();

                    // The intersecting elements are found before deletedItems is deleted, so they
                    // are computed with those elements still present.
                    resultStatus = getIntersectingElements( hostList );
                    makeStep();

                    if( deletedItems.Count > 0 )
                    {
                        // Regeneration follows only a deletion. After it, the geometry without
                        // subtractions is read without the deleted elements.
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

                // Runs after the rollback on hostList, which still lists the hosts read in the
                // transaction. Its status is the one returned.
                BrxEnums.ResultStatus retValue = getSubareaGeometry( hostList );
                makeStep();
                return retValue;
            }
        }

        /// <summary>
        /// Floors take the shared layered-host steps. The ?. only avoids dereferencing a null
        /// context here; detectLayeredHostElements rejects it.
        /// </summary>
        protected BrxEnums.ResultStatus detectFloorElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            return detectLayeredHostElements( contextData, contextData?.FloorIds, getFloorsGeometry, getFloorsWithExistingPartsGeometry,
                getFloorsIntersectingElements, getFloorsGeometryWithoutSubtractions, getFloorsSubareaGeometry );
        }

        /// <summary>
        /// Foundation slabs take the same steps with the slab delegates. A null context or slab
        /// list gives kInvalidInput.
        /// </summary>
        protected BrxEnums.ResultStatus detectFoundationSlabElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            return detectLayeredHostElements( contextData, contextData?.FoundationSlabIds, getSlabsGeometry, getSlabsWithExistingPartsGeometry,
                getSlabsIntersectingElements, getSlabsGeometryWithoutSubtractions, getSlabsSubareaGeometry );
        }

        /// <summary>
        /// Compound ceilings take the layered-host steps. The basic ceilings go through
        /// detectBasicCeilingElements instead.
        /// </summary>
        protected BrxEnums.ResultStatus detectCeilingElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            return detectLayeredHostElements( contextData, contextData?.CompoundCeilingIds, getCeilingsGeometry, getCeilingsWithExistingPartsGeometry,
                getCeilingsIntersectingElements, getCeilingsGeometryWithoutSubtractions, getCeilingsSubareaGeometry );
        }

        /// <summary>
        /// Roof soffits take the layered-host steps with their own geometry, intersection and
        /// subarea delegates.
        /// </summary>
        protected BrxEnums.ResultStatus detectRoofSoffitElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            return detectLayeredHostElements( contextData, contextData?.RoofSoffitIds, getRoofSoffitGeometry, getRoofSoffitWithExistingPartsGeometry,
                getRoofSoffitIntersectingElements, getRoofSoffitGeometryWithoutSubtractions, getRoofSoffitSubareaGeometry );
        }

        /// <summary>
        /// Roofs: the glazing roofs' solids are cached; the basic roofs go through the steps of the
        /// other layered hosts: their parts give their layers (with the existing parts when the
        /// calculation considers them), then their intersecting elements and their geometry
        /// without subtractions.
        /// </summary>
        protected BrxEnums.ResultStatus detectRoofElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            // Checked here, and not only in detectLayeredHostElements, because the glazing roofs
            // are read from the context before that call.
            if( contextData == null || contextData.CurrentCalculationType == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            foreach( Element e in contextData.GlazingRoofIds )
            {
                BrxBodyManager.instance().getSolidConst( e, true );
            }
            // Two of the roof delegates ignore what they are given. The existing-parts one adds
            // every basic roof to roofList itself, calls getRoofsWithExistingPartsGeometry on the
            // whole array and does not touch deletedItems. The intersecting one also uses the
            // whole array rather than roofList. The subarea step only returns kOk.
            return detectLayeredHostElements( contextData, contextData.BasicRoofIds, getRoofsGeometry,
                ( roofList, deletedItems ) => { roofList.AddRange( contextData.BasicRoofIds.Cast<Element>().Select( e => e.Id ) ); return getRoofsWithExistingPartsGeometry( contextData.BasicRoofIds ); },
                roofList => getRoofsIntersectingElements( contextData.BasicRoofIds ), getRoofsGeometryWithoutSubtractions, roofList => BrxEnums.ResultStatus.kOk );
        }

        /// <summary>
        /// The basic roofs' gross geometry, as the ceilings' (getCeilingsGeometry): parts are made
        /// for the roofs that have none, and each part goes with its solid and its material's area
        /// and volume to the first layer of its material that holds none yet (else the first of
        /// it); a roof without parts is marked invalid. roofList gets the roofs read.
        /// </summary>
        protected BrxEnums.ResultStatus getRoofsGeometry( List<ElementId> roofList, List<ElementId> deletedItems )
        {
            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements::getRoofsGeometry" );
            Document document = BrxUtils.BrxContext.currentContext().document();
            BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            List<ElementId> newRoofs = new List<ElementId>();
            // First loop: each roof that has a cache record and is not Computed goes to roofList.
            // OriginalWithParts records whether the roof already had parts. Only roofs without
            // parts that Revit accepts on their own are queued for new parts.
            foreach( Element roof in contextData.BasicRoofIds )
            {
                BrxData.BrxCacheRoofData roofData = BrxData.BrxCacheRoofData.getCacheRoofData( roof, true );
                if( roofData == null || roofData.Computed )
                    continue;
                roofData.OriginalWithParts = PartUtils.HasAssociatedParts( document, roof.Id );
                roofList.Add( roof.Id );
                if( !roofData.OriginalWithParts && PartUtils.AreElementsValidForCreateParts( document, new List<ElementId> { roof.Id } ) )
                    newRoofs.Add( roof.Id );
            }
            // All queued roofs get their parts in one call, followed by one regeneration, so that
            // GetAssociatedParts below finds them.
            if( newRoofs.Count > 0 )
            {
                PartUtils.CreateParts( document, newRoofs );
                BrxUtils.BrxUtil.documentRegenerate( null );
            }

            // Second loop: every roof read above, whether its parts are new or old. A roof that
            // still has no parts gets IsValid false, and its layers receive nothing.
            foreach( ElementId roofId in roofList )
            {
                Element roof = BrxData.BrxElementId.getElement( roofId, document );
                BrxData.BrxCacheRoofData roofData = BrxData.BrxCacheRoofData.getCacheRoofData( roofId );
                ICollection<ElementId> partIds = PartUtils.GetAssociatedParts( document, roofId, false, true );
                roofData.IsValid = partIds.Count > 0;
                foreach( ElementId partId in partIds )
                {
                    Part part = BrxData.BrxElementId.getElement( partId, document ) as Part;
                    Material material = null;
                    BrxUtils.BrxUtil.getElementMaterial( part, false, false, ref material );
                    // A part whose material cannot be read is skipped; there is no fallback to the
                    // no-material element here.
                    if( material == null )
                        continue;
                    var layers = roofData.Layers.Where( l => l != null && l.TypeLayerData != null && l.TypeLayerData.NewMaterialId.CompareTo( material.Id ) == 0 ).ToList();
                    // Example: layers [M, N, M], all with new material M or N, and three parts of
                    // M. The first part goes to layer 0, the second to layer 2, the third back to
                    // layer 0. Each part gets its own partData; roof parts are not grouped by
                    // material.
                    BrxData.BrxCacheRoofLayerData layer = layers.FirstOrDefault( l => l.Parts.Count == 0 ) ?? layers.FirstOrDefault();
                    if( layer == null )
                        continue;
                    BrxData.BrxCachePartData partData = new BrxData.BrxCachePartData();
                    partData.PartIds.add( part );
                    partData.Material = new BrxData.BrxElementId( material.Id );
                    partData.MaterialByLayer = new BrxData.BrxElementId( material.Id );
                    partData.IsExcluded = part.Excluded;
                    partData.Solid = BrxBodyManager.instance().getSolid( part );
                    // Area and volume come from the whole roof for the part's material, through
                    // GetMaterialArea and GetMaterialVolume, not from the part's solid.
                    partData.Area = roof.GetMaterialArea( material.Id, false );
                    partData.Volume = roof.GetMaterialVolume( material.Id );
                    layer.Parts.Add( partData );
                }
            }
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// The roofs' solids without subtractions, their parts' (their own solids: roofs take no
        /// openings here) and their layers' (the union of their parts').
        /// </summary>
        protected BrxEnums.ResultStatus getRoofsGeometryWithoutSubtractions( List<ElementId> roofList )
        {
            foreach( ElementId roofId in roofList )
            {
                BrxData.BrxCacheRoofData roofData = BrxData.BrxCacheRoofData.getCacheRoofData( roofId );
                // Roofs without a record, or already Computed, are left as they are.
                if( roofData == null || roofData.Computed )
                    continue;
                // The roof body from the body manager, read with argument 1, becomes the roof's
                // solid without subtractions.
                roofData.setSolidWithoutSubstractions( BrxBodyManager.instance().getSolid( BrxData.BrxElementId.getElement( roofId ), 1 ) );
                foreach( BrxData.BrxCacheRoofLayerData layer in roofData.Layers )
                {
                    // Null layers and null part lists are tolerated. Each part's solid without
                    // subtraction is set from Solid.clone(), and computeSolids then runs on the
                    // layer.
                    foreach( BrxData.BrxCachePartData partData in layer?.Parts ?? new List<BrxData.BrxCachePartData>() )
                    {
                        if( partData?.Solid != null )
                            partData.SolidWithoutSubstraction = partData.Solid.clone();
                    }
                    layer?.computeSolids();
                }
            }
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>Structural framings: their solids are cached, then the elements intersecting them.</summary>
        protected BrxEnums.ResultStatus detectStructuralFrameElements( BrxData.BrxBuildingBookCalculationContextData contextData )
        {
            if( contextData == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            // frameList gets every structural framing, each after its solid is cached. The
            // intersecting-elements step receives the full list, and its status is returned.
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
                // A mullion without a record gets one here. Its body is read before the record is
                // registered in the context, so later lookups by id find it. Existing records are
                // reused.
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

        protected BrxEnums.ResultStatus getWallSweepsGeometry()
        {
            // wallIdArray is reused for every wall; getWallSweepRevealIds refills it with that
            // wall's sweeps, selected by the true argument.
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

                wallArray = contextData.WallIds;

                if( wallArray == null )
                    return BrxEnums.ResultStatus.kInvalidInput;

                // The do-while loops run only after their size checks, so an empty wall list, or a
                // wall without sweeps, does nothing.
                if( 0 < wallArray.Size )
                {
                    do 
                    {
                        wall = wallArray.getElementAt( ix );

                        if( wall != null )
                        {
                            BrxData.BrxWallRevealData.getWallSweepRevealIds( wall, wallIdArray, true );

                            jx = 0;

                            if( 0 < wallIdArray.Size )
                            {
                                do
                                {
                                    revealId = wallIdArray.getElementIdAt( jx );

                                    if( revealId != null)
                                    {
                                        wallSweep = wallIdArray.getElementAt( jx ) as WallSweep;

                                        if( wallSweep != null )
                                        {
                                            // getSolidConst with argument 0 caches the sweep's
                                            // body; the result is not kept here.
                                            BrxBodyManager.instance().getSolidConst( wallSweep, 0 );

                                            wallSweepInfo = wallSweep.GetWallSweepInfo();

                                            if( wallSweepInfo != null )
                                            {
                                                // Records the sweep's id and the id of its
                                                // WallSweepInfo under the wall in
                                                // mWallToWallSweepInfoMap. fillWallLayersFromParts
                                                // passes this map to getWallSweepSolid to give sweep
                                                // parts their solids.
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
        /// Unites the solids of the wall's sweep layers into solidRemove. Each layer contributes
        /// its solid without subtraction, or its Solid when that one is invalid. pSolid itself is
        /// not changed: it is stored in the body manager for the wall element under argument 10.
        /// The union, when valid, is copied into pSolidAdd. A wall without a record gives
        /// kInvalidInput and leaves both solids untouched.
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
                        // computeSolids runs first so that the layer's solids are current when
                        // read.
                        cacheLayerData.computeSolids();

                        if( Jalranix.BrxGeometry.BrxSolid.isValid( cacheLayerData.SolidWithoutSubstraction ) )
                            solidRemove.boolOper2( cacheLayerData.SolidWithoutSubstraction, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperUnite );
                        else
                            solidRemove.boolOper2( cacheLayerData.Solid, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperUnite );
                    }
                }
            }
            BrxBodyManager.instance().setSolid( cacheWallData.Element, 10, pSolid );

            if( Jalranix.BrxGeometry.BrxSolid.isValid( solidRemove ) )
            {
                pSolidAdd.setSolid( solidRemove.getSolid() );
            }

            return BrxEnums.ResultStatus.kOk;
        }

        protected BrxEnums.ResultStatus removeWallSweepGeometryFromSolidWithSubtractions( List<ElementId> wallList )
        {
            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements::removeWallSweepGeometryFromSolidWithSubtractions" );
            Document document = BrxUtils.BrxContext.currentContext().document();

            BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if( contextData == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            // Walls no longer in the document, or without a record, are skipped.
            foreach( ElementId wallId in wallList )
            {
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
                        // Each sweep layer's Solid is subtracted from the wall's cached Solid in
                        // place. Example: a wall with two sweep layers has both taken out in turn.
                        cacheWallData.Solid.boolOper2( cacheLayerData.Solid, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperSubtract );
                    }
                }
            }

            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements::removeWallSweepGeometryFromSolidWithSubtractions done" );
            return BrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// The cached layer data of a host type (given or by id), each layer with its material or
        /// the no-material element; null when the type has none. With a materials map (inside the
        /// pass's transaction, before the parts are made) the second and later layers of one
        /// material get their copy of it (addMaterial), set on the type's structure and as the
        /// layer's new material, so that their parts and quantities stay apart; the rollback takes
        /// the copies out again. The map is reset for each type, so that a type called again
        /// gets the copies it has.
        /// </summary>
        private BrxData.BrxCacheElementTypeData collectTypeLayerData( HostObjAttributes hostType, ElementId hostTypeId, ElementId noMaterialId, BrxData.BrxMaterialsMap materials = null )
        {
            BrxData.BrxCacheElementTypeData typeData = null;
            if( BrxData.BrxCacheElementTypeData.getElementTypeData( hostType, hostTypeId, true, ref typeData ) != BrxEnums.ResultStatus.kOk || typeData == null )
                return null;

            // When only the id is given, the type is looked up. It stays null if the id is not a
            // host type, and then no material copies are made.
            hostType = hostType ?? BrxData.BrxElementId.getElement( hostTypeId ) as HostObjAttributes;
            CompoundStructure structure = null;
            materials?.resetMaterialData();
            for( int ix = 0; ix < typeData.TypeLayers.Count; ix++ )
            {
                BrxData.BrxCacheTypeLayerData typeLayer = typeData.TypeLayers[ix];
                if( typeLayer == null )
                    continue;
                ElementId materialId = typeLayer.MaterialId.ElementId, copyId = null;
                // The material is read only when there is both a map and a type. Without a map,
                // every layer keeps its own material id, so pass 1 and the callers without a map
                // make no copies.
                Material material = materials != null && hostType != null ? BrxData.BrxElementId.getElement( materialId ) as Material : null;
                if( material != null && materials.addMaterial( material, true, ref copyId ) == BrxEnums.ResultStatus.kOk && copyId != null )
                {
                    // The compound structure is fetched at most once per call, and each copied
                    // material is set at the layer's index ix.
                    structure = structure ?? hostType.GetCompoundStructure();
                    structure.SetMaterialId( ix, copyId );
                    materialId = copyId;
                }
                // A layer with no material, or an invalid one, falls back to the no-material
                // element. If that element is also missing, NewMaterialId keeps its earlier value.
                if( materialId != null && materialId != ElementId.InvalidElementId )
                    typeLayer.NewMaterialId.setElement( materialId );
                else if( noMaterialId != null )
                    typeLayer.NewMaterialId.setElement( noMaterialId );
            }
            // The structure is written back once, after all layers, and only when at least one
            // copy was set.
            if( structure != null )
                hostType.SetCompoundStructure( structure );
            // LayerCount and Init are set whether or not any layer changed.
            typeData.LayerCount = typeData.TypeLayers.Count;
            typeData.Init = true;
            return typeData;
        }

        /// <summary>
        /// Gives every wall of the context its type's layer records and, for each of the wall's
        /// sweeps, a sweep layer (type kSweep, the sweep's material): the parts made from a sweep
        /// carry that material and so land on it. A type layer's new material is its own, or the
        /// no-material element where it has none. Walls are read once; a wall that already has
        /// its sweep layers gets none again. Sweep layers stay on the wall's own record, not on
        /// its type's layers, which all walls of the type share.
        /// </summary>
        protected BrxEnums.ResultStatus collectWallTypeLayerData( BrxData.BrxMaterialsMap materials = null )
        {
            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements::collectWallTypeLayerData" );
            BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if( contextData == null || contextData.WallIds == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            ElementId noMaterialId = BrxBuildingBookManager.instance().NoMaterialElement?.Id;

            foreach( Element wall in contextData.WallIds )
            {
                // Elements that are not Wall, or that have no WallType, are skipped and get no
                // wall record here.
                Wall basicWall = wall as Wall;
                if( basicWall == null || basicWall.WallType == null )
                    continue;

                BrxData.BrxCacheElementTypeData typeData = collectTypeLayerData( basicWall.WallType, null, noMaterialId, materials );
                if( typeData == null )
                    continue;

                BrxData.BrxCacheWallData wallData = BrxData.BrxCacheWallData.getCacheWallData( wall, true );
                // This check lets pass 1 call the method again without adding a second set of
                // sweep layers to walls already read in pass 0.
                if( wallData == null || wallData.Layers.Any( l => l != null && l.isWallSweep() ) )
                    continue;

                using( BrxData.BrxElementIdArray sweepIds = new BrxData.BrxElementIdArray() )
                {
                    BrxData.BrxWallRevealData.getWallSweepRevealIds( wall, sweepIds, true );
                    for( int ix = 0; ix < sweepIds.Size; ix++ )
                    {
                        Element sweep = sweepIds.getElementAt( ix );
                        if( sweep == null )
                            continue;

                        Material material = null;
                        BrxUtils.BrxUtil.getElementMaterial( sweep, true, true, ref material );
                        // A sweep whose material cannot be read takes the no-material element. If
                        // that element is missing too, the sweep layer keeps empty material ids.
                        ElementId sweepMaterialId = material != null ? material.Id : noMaterialId;

                        BrxData.BrxCacheTypeLayerData sweepLayer = new BrxData.BrxCacheTypeLayerData();
                        sweepLayer.Type = BrxData.BrxCacheTypeLayerData.EType.kSweep;
                        sweepLayer.Name = sweep.Name;
                        if( sweepMaterialId != null )
                        {
                            sweepLayer.MaterialId.setElement( sweepMaterialId );
                            sweepLayer.NewMaterialId.setElement( sweepMaterialId );
                        }
                        BrxData.BrxCacheLayerData layerData = new BrxData.BrxCacheLayerData();
                        layerData.TypeLayerData = sweepLayer;
                        wallData.Layers.Add( layerData );
                    }
                }
            }

            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// The gross geometry of the walls without parts: each wall gets its cache record and
        /// goes to wallList; a wall embedded in another wall (an insert of it) gets that wall as
        /// its host, and both go to embeddedWallList as well. Parts are made for the walls where
        /// Revit allows it and read into the wall layers (fillWallLayersFromParts). Walls that
        /// already have parts are left to getWallsWithExistingPartsGeometry. nonLayeredWallList
        /// is where helper walls made here would go; none are made.
        /// </summary>
        protected BrxEnums.ResultStatus getWallsGeometry( List<ElementId> wallList, List<ElementId> embeddedWallList, List<ElementId> nonLayeredWallList )
        {
            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements::getWallsGeometry" );
            if( wallList == null || embeddedWallList == null || nonLayeredWallList == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            Document document = BrxUtils.BrxContext.currentContext().document();
            BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if( contextData == null || contextData.WallIds == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            // Two steps per wall: collectWalls steps once for every wall in the context, and the
            // fill loop steps once per new wall. Example: 10 walls, 4 of them with parts, give 10
            // steps in collectWalls and at most 6 in the fill loop, within the 20 set.
            resetProgressBar2( contextData.WallIds.Size * 2, BrxUi.BrxUiConvertBuildingBook.progressOperationString( BrxData.EProgressOperations.kGetWallGeometry ) );

            List<ElementId> newWalls = new List<ElementId>();
            // collectWalls is lazy, so wallList fills only as this loop enumerates it.
            // collectEmbeddedWalls must therefore run after the loop, as it does.
            foreach( (Element wall, BrxData.BrxCacheWallData wallData) in collectWalls( document, contextData, wallList, false ) )
            {
                // Computed walls stay in wallList but get no new parts or layer data.
                if( !wallData.Computed )
                    newWalls.Add( wall.Id );
            }

            collectEmbeddedWalls( wallList, embeddedWallList );

            // Each wall is tested alone, so that one unsuitable wall does not keep the others
            // from getting parts.
            List<ElementId> partWalls = newWalls.Where( id => PartUtils.AreElementsValidForCreateParts( document, new List<ElementId> { id } ) ).ToList();
            if( partWalls.Count > 0 )
            {
                PartUtils.CreateParts( document, partWalls );
                BrxUtils.BrxUtil.documentRegenerate( null );
            }

            // Every new wall is filled, including those Revit refused parts for. Those have no
            // parts, so fillWallLayersFromParts marks them invalid.
            foreach( ElementId wallId in newWalls )
            {
                makeStep2();
                Element wall = BrxData.BrxElementId.getElement( wallId, document );
                BrxData.BrxCacheWallData wallData = BrxData.BrxCacheWallData.getCacheWallData( wall, false );
                if( wallData != null )
                    fillWallLayersFromParts( wall, wallData, document );
            }

            completeProgressBar2();
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// The gross geometry of the walls that had parts in the model: the layers are read from
        /// those parts (what a first pass put there is dropped first) and the walls go to
        /// wallList, the embedded ones to embeddedWallList too.
        /// </summary>
        protected BrxEnums.ResultStatus getWallsWithExistingPartsGeometry( List<ElementId> wallList, List<ElementId> embeddedWallList, List<ElementId> nonLayeredWallList )
        {
            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements::getWallsWithExistingPartsGeometry" );
            if( wallList == null || embeddedWallList == null || nonLayeredWallList == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            Document document = BrxUtils.BrxContext.currentContext().document();
            BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if( contextData == null || contextData.WallIds == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            // One progress step per wall, all of them taken inside collectWalls.
            resetProgressBar2( contextData.WallIds.Size, BrxUi.BrxUiConvertBuildingBook.progressOperationString( BrxData.EProgressOperations.kGetGeometryForExistingParts ) );

            foreach( (Element wall, BrxData.BrxCacheWallData wallData) in collectWalls( document, contextData, wallList, true ) )
            {
                // Computed walls keep their layers and parts as they are.
                if( wallData.Computed )
                    continue;

                foreach( BrxData.BrxCacheLayerData layer in wallData.Layers )
                {
                    if( layer != null )
                        layer.Parts.Clear();
                }
                fillWallLayersFromParts( wall, wallData, document );
            }

            collectEmbeddedWalls( wallList, embeddedWallList );

            completeProgressBar2();
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// The calculation's walls with parts (bWithParts) or without, one by one: each gets its
        /// cache record, marked so, and goes to wallList.
        /// </summary>
        private IEnumerable<(Element wall, BrxData.BrxCacheWallData wallData)> collectWalls( Document document, BrxData.BrxBuildingBookCalculationContextData contextData, List<ElementId> wallList, bool bWithParts )
        {
            foreach( Element wall in contextData.WallIds )
            {
                makeStep2();
                // HasAssociatedParts is checked on the current model, so the answer reflects the
                // parts deleted or created earlier in the same transaction.
                if( PartUtils.HasAssociatedParts( document, wall.Id ) != bWithParts )
                    continue;

                BrxData.BrxCacheWallData wallData = BrxData.BrxCacheWallData.getCacheWallData( wall, true );
                if( wallData == null )
                    continue;

                wallData.OriginalWithParts = bWithParts;
                // WallHasLocationCurve is false for any wall whose Location is not a
                // LocationCurve.
                wallData.WallHasLocationCurve = wall.Location is LocationCurve;
                wallList.Add( wall.Id );
                yield return ( wall, wallData );
            }
        }

        /// <summary>
        /// A wall of wallList that is an insert of another wall of the list gets that wall as its
        /// host; both go to embeddedWallList (once each).
        /// </summary>
        private void collectEmbeddedWalls( List<ElementId> wallList, List<ElementId> embeddedWallList )
        {
            Document document = BrxUtils.BrxContext.currentContext().document();
            foreach( ElementId hostId in wallList )
            {
                HostObject host = BrxData.BrxElementId.getElement( hostId, document ) as HostObject;
                if( host == null )
                    continue;

                // FindInserts with only includeEmbeddedWalls set returns the walls embedded in the
                // host. Inserts outside wallList, and the host itself, are ignored. Example: wall
                // A embedded in wall B, both in wallList: A's Host becomes B, and embeddedWallList
                // gets A and then B.
                foreach( ElementId insertId in host.FindInserts( false, false, true, false ) )
                {
                    if( !wallList.Contains( insertId ) || insertId == hostId )
                        continue;

                    // getCacheWallData is called without the create flag, so an insert without a
                    // record is skipped.
                    BrxData.BrxCacheWallData insertData = BrxData.BrxCacheWallData.getCacheWallData( BrxData.BrxElementId.getElement( insertId, document ), false );
                    if( insertData == null )
                        continue;

                    insertData.Host = new BrxData.BrxElementId( hostId );
                    if( !embeddedWallList.Contains( insertId ) )
                        embeddedWallList.Add( insertId );
                    if( !embeddedWallList.Contains( hostId ) )
                        embeddedWallList.Add( hostId );
                }
            }
        }

        /// <summary>
        /// Reads the wall's parts into its layers, as getFloorsGeometry does for floors: a part
        /// goes to the layer of its material (a sweep's part to the sweep layer, which takes the
        /// sweep's solid), parts of one material are grouped, their solids united and the wall's
        /// material area and volume added. Excluded parts only add to the excluded solid. A wall
        /// without parts is marked invalid and each layer gets one excluded entry with the wall's
        /// quantities of its material.
        /// </summary>
        private void fillWallLayersFromParts( Element wall, BrxData.BrxCacheWallData wallData, Document document )
        {
            ElementId noMaterialId = BrxBuildingBookManager.instance().NoMaterialElement?.Id;
            ICollection<ElementId> partIds = PartUtils.GetAssociatedParts( document, wall.Id, false, true );

            // With no parts, each layer gets one excluded entry carrying the wall's area and
            // volume for the layer's new material. The quantities are kept although the layer has
            // no solid.
            if( partIds.Count == 0 )
            {
                wallData.IsValid = false;
                foreach( BrxData.BrxCacheLayerData layer in wallData.Layers )
                {
                    if( layer == null || layer.TypeLayerData == null )
                        continue;
                    BrxData.BrxCachePartData excluded = new BrxData.BrxCachePartData();
                    excluded.Area = wall.GetMaterialArea( layer.TypeLayerData.NewMaterialId.ElementId, false );
                    excluded.Volume = wall.GetMaterialVolume( layer.TypeLayerData.NewMaterialId.ElementId );
                    excluded.IsExcluded = true;
                    layer.Parts.Add( excluded );
                }
                return;
            }

            wallData.IsValid = true;
            using( BrxData.BrxElementIdArray sweepIds = new BrxData.BrxElementIdArray(), sweepMaterialIds = new BrxData.BrxElementIdArray() )
            {
                // The wall's sweeps and their materials are read once per wall, for
                // getWallSweepSolid below.
                BrxData.BrxWallRevealData.getWallSweepRevealIds( wall, sweepIds, true );
                BrxData.BrxWallRevealData.getElementMaterialIds( sweepIds, sweepMaterialIds );

                foreach( ElementId partId in partIds )
                {
                    Part part = BrxData.BrxElementId.getElement( partId, document ) as Part;
                    if( part == null )
                        continue;

                    Material material = null;
                    BrxUtils.BrxUtil.getElementMaterial( part, false, false, ref material );
                    // A part with no readable material falls back to the no-material element;
                    // without that element, the part is skipped.
                    ElementId materialId = material != null ? material.Id : noMaterialId;
                    if( materialId == null )
                        continue;

                    // An in-place wall has one layer, which takes every part.
                    int layerIndex = -1;
                    if( wallData.IsInPlace )
                    {
                        // An in-place wall whose layer count is not exactly one gets none of its
                        // parts.
                        if( wallData.Layers.Count != 1 )
                            continue;
                        layerIndex = 0;
                    }
                    else
                    {
                        // The first layer of the part's material that holds no part yet (the
                        // finish layers on both faces may share a material), else the first of it.
                        int firstOfMaterial = -1;
                        // Example: layers [P, B, P] and parts P1, B1, P2, P3 in that order. P1
                        // goes to layer 0, B1 to layer 1, P2 to layer 2 because layer 0 already
                        // holds a part, and P3 back to layer 0 as the first P layer. The loop
                        // stops at the first empty match.
                        for( int ix = 0; ix < wallData.Layers.Count && layerIndex < 0; ix++ )
                        {
                            BrxData.BrxCacheLayerData candidate = wallData.Layers[ix];
                            if( candidate != null && candidate.TypeLayerData != null && candidate.TypeLayerData.NewMaterialId.CompareTo( materialId ) == 0 )
                            {
                                if( firstOfMaterial < 0 )
                                    firstOfMaterial = ix;
                                if( candidate.Parts.Count == 0 )
                                    layerIndex = ix;
                            }
                        }
                        if( layerIndex < 0 )
                            layerIndex = firstOfMaterial;
                        if( layerIndex < 0 )
                            continue;
                    }

                    BrxData.BrxCacheLayerData layer = wallData.Layers[layerIndex];
                    if( layer == null )
                        continue;

                    BrxData.BrxCachePartData partData = null;
                    foreach( BrxData.BrxCachePartData existing in layer.Parts )
                    {
                        // Within a layer, parts are grouped by the integer value of their material
                        // id. In the example above, P3 joins P1's entry.
                        if( existing != null && existing.Material != null && existing.Material.ElementId != null && existing.Material.ElementId.IntegerValue == materialId.IntegerValue )
                        {
                            partData = existing;
                            break;
                        }
                    }

                    bool isNew = partData == null;
                    if( isNew )
                    {
                        partData = new BrxData.BrxCachePartData();
                        partData.Material = new BrxData.BrxElementId( materialId );
                        partData.MaterialByLayer = new BrxData.BrxElementId( materialId );
                        partData.IsExcluded = part.Excluded;
                        partData.IsPartFromWallSweep = layer.isWallSweep();
                        if( wallData.OriginalWithParts )
                            partData.MaterialFromOriginalPart = new BrxData.BrxElementId( materialId );
                        layer.Parts.Add( partData );
                    }
                    else if( partData.IsExcluded && !part.Excluded )
                    {
                        partData.IsExcluded = false;
                    }
                    partData.PartIds.add( part );

                    BrxGeometry.BrxSolid partSolid = BrxBodyManager.instance().getSolid( part );
                    // An excluded part adds only to SolidOfExcludedPart. It adds nothing to Solid,
                    // to the sweep solid or to area and volume, even when it opened the group.
                    if( part.Excluded )
                    {
                        partData.SolidOfExcludedPart = unite( partData.SolidOfExcludedPart, partSolid );
                        continue;
                    }
                    partData.Solid = unite( partData.Solid, partSolid );

                    // A sweep layer's part takes the sweep's own solid.
                    if( layer.isWallSweep() )
                        BrxData.BrxWallRevealData.getWallSweepSolid( sweepMaterialIds, sweepIds, wallData, materialId, mWallToWallSweepInfoMap, partData );

                    // Area and volume are added once per group, when it is created. For a real
                    // material they are the wall's totals; for the no-material element they are
                    // the surface area and volume of the part that opened the group.
                    if( !isNew )
                        continue;

                    if( noMaterialId == null || materialId.IntegerValue != noMaterialId.IntegerValue )
                    {
                        partData.Area += wall.GetMaterialArea( materialId, false );
                        partData.Volume += wall.GetMaterialVolume( materialId );
                    }
                    else if( partSolid != null )
                    {
                        partData.Area += partSolid.SurfaceArea;
                        partData.Volume += partSolid.Volume;
                    }
                }
            }
        }

        /// <summary>The union of the two solids (a copy of the second when the first is none); an invalid union keeps the first.</summary>
        internal static BrxGeometry.BrxSolid unite( BrxGeometry.BrxSolid solid, BrxGeometry.BrxSolid other )
        {
            // Mutates and returns the first solid, so callers assign the result back; that is how
            // a null first solid becomes a new one. Example: unite(null, s) gives a new solid
            // built from s, and unite(a, null) gives a unchanged.
            if( other == null )
                return solid;
            if( solid == null )
                return new BrxGeometry.BrxSolid( other.getSolid() );
            BrxGeometry.BrxSolid united = solid.boolOper( other, BrxEnums.BrxBoolOperType.kBoolOperUnite );
            if( BrxGeometry.BrxSolid.isValid( united ) )
                solid.setSolid( united.getSolid() );
            return solid;
        }

        /// <summary>
        /// The base configuration of the walls (both lists, each once): the wall's body as the
        /// element stands, stored as a copy in the wall's SolidBaseConfiguration, as the floor
        /// and ceiling steps do.
        /// </summary>
        protected BrxEnums.ResultStatus getWallsBaseConfiguration( List<ElementId> wallList, List<ElementId> embeddedWallList )
        {
            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements::getWallsBaseConfiguration" );
            if( wallList == null || embeddedWallList == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            Document document = BrxUtils.BrxContext.currentContext().document();
            BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if( contextData == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            // Concat followed by Distinct, so a wall that is in both lists, such as an embedded
            // wall or its host, is read once.
            foreach( ElementId wallId in wallList.Concat( embeddedWallList ).Distinct() )
            {
                Element wall = BrxData.BrxElementId.getElement( wallId, document );
                BrxData.BrxCacheWallData wallData = contextData.getElementCacheData( wallId, BrxData.BrxBuildingBookCalculationContextData.ECacheDataType.kElement ) as BrxData.BrxCacheWallData;
                if( wall == null || wallData == null || wallData.Computed )
                    continue;

                // The body is read with argument 11. A null body leaves any earlier
                // SolidBaseConfiguration in place.
                BrxGeometry.BrxSolid solid = BrxBodyManager.instance().getSolid( wall, 11 );
                if( solid != null )
                    wallData.SolidBaseConfiguration = new BrxGeometry.BrxSolid( solid.getSolid() );
            }
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Deletes the sweeps (bRemoveSweeps) and the reveals (bRemoveReveals) of the walls and
        /// regenerates, so that the wall solids read next stand without them.
        /// </summary>
        protected BrxEnums.ResultStatus removeSweepsAndReveals( BrxData.BrxElementIdArray wallIds, bool bRemoveSweeps, bool bRemoveReveals )
        {
            if( wallIds == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            List<ElementId> toDelete = new List<ElementId>();
            using( BrxData.BrxElementIdArray ids = new BrxData.BrxElementIdArray() )
            {
                for( int ix = 0; ix < wallIds.Size; ix++ )
                {
                    Element wall = wallIds.getElementAt( ix );
                    if( wall == null )
                        continue;
                    // Two passes per wall: pass 0 for sweeps and pass 1 for reveals, each skipped
                    // when its flag is off. ids is refilled each time, and an id already collected
                    // from another wall is not added twice.
                    for( int pass = 0; pass < 2; pass++ )
                    {
                        bool bSweeps = pass == 0;
                        if( bSweeps ? !bRemoveSweeps : !bRemoveReveals )
                            continue;
                        BrxData.BrxWallRevealData.getWallSweepRevealIds( wall, ids, bSweeps );
                        for( int jx = 0; jx < ids.Size; jx++ )
                        {
                            ElementId id = ids.getElementIdAt( jx );
                            if( id != null && !toDelete.Contains( id ) )
                                toDelete.Add( id );
                        }
                    }
                }
            }

            if( toDelete.Count == 0 )
                return BrxEnums.ResultStatus.kOk;

            // Everything is deleted in one call, followed by one regeneration. The deletion's
            // status is returned; with nothing to delete, the method returned kOk above without
            // regenerating.
            BrxEnums.ResultStatus status = BrxUtils.BrxUtil.deleteElements( toDelete );
            BrxUtils.BrxUtil.documentRegenerate( null );
            return status;
        }

        /// <summary>
        /// The gross geometry of the walls' reveals: each reveal of a wall gets an entry in the
        /// wall's sweep/reveal insert data, holding the reveal's body (its profile swept along the
        /// wall), unless it has one.
        /// </summary>
        protected BrxEnums.ResultStatus getWallRevealsGrossGeometry( BrxData.BrxElementIdArray wallIds )
        {
            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements::getWallRevealsGrossGeometry" );
            BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if( wallIds == null || contextData == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            using( BrxData.BrxElementIdArray revealIds = new BrxData.BrxElementIdArray() )
            {
                for( int ix = 0; ix < wallIds.Size; ix++ )
                {
                    Element wall = wallIds.getElementAt( ix );
                    if( wall == null )
                        continue;
                    BrxData.BrxCacheWallData wallData = contextData.getElementCacheData( wall.Id, BrxData.BrxBuildingBookCalculationContextData.ECacheDataType.kElement ) as BrxData.BrxCacheWallData;
                    // Computed walls, and walls without a record, keep their entries as they are.
                    if( wallData == null || wallData.Computed )
                        continue;

                    BrxData.BrxWallRevealData.getWallSweepRevealIds( wall, revealIds, false );
                    for( int jx = 0; jx < revealIds.Size; jx++ )
                    {
                        Element reveal = revealIds.getElementAt( jx );
                        // A reveal that already has an entry is skipped, so calling again, as pass
                        // 1 does, adds no duplicates.
                        if( reveal == null || wallData.SweepRevealInsertDataArray.Any( d => d != null && d.ElementId.ElementId == reveal.Id ) )
                            continue;

                        // A reveal whose body, read with argument 0, is invalid gets no entry.
                        BrxGeometry.BrxSolid body = BrxBodyManager.instance().getSolid( reveal, 0 );
                        if( !BrxGeometry.BrxSolid.isValid( body ) )
                            continue;

                        BrxData.BrxCacheInsertData revealData = new BrxData.BrxCacheInsertData();
                        revealData.ElementId.setElement( reveal.Id );
                        revealData.setSolid( new BrxGeometry.BrxSolid( body.getSolid() ) );
                        wallData.SweepRevealInsertDataArray.Add( revealData );
                    }
                }
            }
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// The net geometry of the walls' reveals: each reveal body kept by
        /// getWallRevealsGrossGeometry is cut down to the part that lies in the wall's body
        /// without subtractions, which is what the reveal takes out of the wall.
        /// </summary>
        protected BrxEnums.ResultStatus computeWallRevealsNetGeometry( BrxData.BrxElementIdArray wallIds )
        {
            BrxDiagnosis.BrxLogManager.instance().WriteLine( "BrxAlgorithmDetectElements::computeWallRevealsNetGeometry" );
            BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if( wallIds == null || contextData == null )
                return BrxEnums.ResultStatus.kInvalidInput;

            for( int ix = 0; ix < wallIds.Size; ix++ )
            {
                ElementId wallId = wallIds.getElementIdAt( ix );
                BrxData.BrxCacheWallData wallData = contextData.getElementCacheData( wallId, BrxData.BrxBuildingBookCalculationContextData.ECacheDataType.kElement ) as BrxData.BrxCacheWallData;
                // Walls without a valid solid without subtractions are skipped, since there is
                // nothing to intersect the reveals with.
                if( wallData == null || wallData.Computed || !BrxGeometry.BrxSolid.isValid( wallData.SolidWithoutSubtractions ) )
                    continue;

                foreach( BrxData.BrxCacheInsertData revealData in wallData.SweepRevealInsertDataArray )
                {
                    // Entries that are sweeps rather than reveals are skipped, as are entries
                    // without a valid solid.
                    if( revealData == null || !( revealData.ElementId.getElement() is WallSweep reveal && reveal.GetWallSweepInfo().WallSweepType == WallSweepType.Reveal ) || !BrxGeometry.BrxSolid.isValid( revealData.Solid ) )
                        continue;

                    // Example: a reveal body lying half inside the wall keeps only the inside
                    // half. If the intersection is invalid, the gross body stays.
                    BrxGeometry.BrxSolid net = revealData.Solid.boolOper( wallData.SolidWithoutSubtractions, BrxEnums.BrxBoolOperType.kBoolOperIntersect );
                    if( BrxGeometry.BrxSolid.isValid( net ) )
                        revealData.setSolid( net );
                }
            }
            return BrxEnums.ResultStatus.kOk;
        }
    }
}
