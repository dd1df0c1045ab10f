/*
 * Turns the floors collected for a building-book calculation into floor, layer and subarea
 * quantity records. runAlgorithmStandard walks the cached floor ids and rejects single-layer
 * floors whose top faces cover too little of the computed area. It then sends each floor to be
 * skipped, recorded as an invalid floor, or computed layer by layer. computeFloorLayer builds one
 * layer record per cached part, and computeFloorLayerGeometry cuts that part's solid along a plane
 * inside the layer before the shared subarea routine measures it. groupSubarea merges a subarea
 * into a matching entry or names it and adds it through addSubarea, which also notifies the custom
 * algorithms. The part index counter and the subarea name map are instance state shared by every
 * floor this instance handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit;

using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using BrxGeo = Jalranix.BrxGeometry;
using BrxUtils = Jalranix.BrxUtils;
using Revit = Autodesk.Revit.DB;
using BrxUi = Jalranix.BrxUi;
using Jalranix.BrxDataManagers;


namespace Jalranix.BrxDataManagers
{
   public partial class BrxAlgorithmBuildingBookFloor : BrxAlgorithmStandard
   {
      /// <summary>
      /// Counters keyed by the element category name, read through
      /// BrxOutputTotalsData.getTotalFromMap in groupSubarea to number newly created subareas; the
      /// same map serves every floor processed by this instance and is disposed with it.
      /// </summary>
      protected readonly BrxUtils.BrxMap mSubareaNames = new BrxUtils.BrxMap();       // name -> counter
      /// <summary>
      /// Element id of the floor whose parts getFloorLayerPartIndex is currently numbering; a
      /// different id restarts the count kept in mLayerIndexParts.
      /// </summary>
      protected Revit.ElementId mLayerIndexFloorId;
      /// <summary>
      /// Last index handed out by getFloorLayerPartIndex for mLayerIndexFloorId; the first index
      /// for each new floor is 1.
      /// </summary>
      protected int mLayerIndexParts;


	/// <summary>
	/// Factory hook: newDataType is ignored and a fresh, unregistered instance with empty state is
	/// returned.
	/// </summary>
	public override object createNew( Jalranix.BrxEnums.NewDataType newDataType )
            {
		   return new Jalranix.BrxDataManagers.BrxAlgorithmBuildingBookFloor();
	    }

	   /// <summary>
	   /// Serves two requests. A priority query is answered with the algorithm priority. Any other
	   /// request, including a null context that fails the first test, registers a new instance as
	   /// the kBbiFloor algorithm. When the cache manager has no algorithm cache, registration is
	   /// silently skipped.
	   /// </summary>
	   public override void registerData(Jalranix.BrxData.BrxRegisterContextData registerContextData)
            {
		if ( registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority )
                {
		         registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
                }
		else
		{
			   BrxCacheAlgorithmData cacheAlgorithmData = BrxUtils.BrxCacheManager.instance().getCacheAlgorithmData();
			   if ( cacheAlgorithmData != null )
			      cacheAlgorithmData.registerAlgorithm(Jalranix.BrxEnums.AlgorithmType.kBbiFloor,
						new Jalranix.BrxDataManagers.BrxAlgorithmBuildingBookFloor());
		}
           }

        /// <summary>
        /// Resets the step counter to 1 before a run; the result is always kOk.
        /// </summary>
        public override Jalranix.BrxEnums.ResultStatus init()
         {
	    mStepNumber=1;
	    return ( Jalranix.BrxEnums.ResultStatus.kOk );
         }   

        /// <summary>
        /// Lets the base class finish, then reports kOk whatever the base did.
        /// </summary>
        public override Jalranix.BrxEnums.ResultStatus end()
         {
	    base.end();
	    return ( Jalranix.BrxEnums.ResultStatus.kOk );
	 }
   
	/// <summary>
	/// Returns kFail when the base resource manager, the calculation context, its current type, the
	/// floor id list or the type's selection filter is missing. Returns kOk at once when the list
	/// is empty. Otherwise every floor is processed, and the status of the final Floors.update
	/// against the previous calculation's floors is returned.
	/// </summary>
	public override Jalranix.BrxEnums.ResultStatus runAlgorithmStandard()
	{
		BrxLogManager.instance().WriteLine( "BrxAlgorithmBuildingBookFloor::runAlgorithmStandard" );
		BrxBuildingBookCalculationContextData bcalcContextData = BrxBuildingBookManager.instance().CalculationContextData;
		BrxUtils.BrxIntArray floorQIds = null;
		Revit.CompoundStructure structure = null;
		string floorFaceData = null;
		int count = 0;
		int countInPlace = 0;
      
		if (BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBrxBase) == null)
		    return ( Jalranix.BrxEnums.ResultStatus.kFail );

		if ( bcalcContextData == null )
			return ( Jalranix.BrxEnums.ResultStatus.kFail );

		// The current calculation type supplies the building data that receives all new floor
		// records and the NextDataID values used as ids.
		BrxBuildingBookCalculationTypeData calcTypeData =  bcalcContextData.CurrentCalculationType; 
		if ( calcTypeData == null )
			return ( Jalranix.BrxEnums.ResultStatus.kFail );

		BrxElementIdArray idArray = bcalcContextData.FloorIds;
		if ( idArray == null )
			return ( Jalranix.BrxEnums.ResultStatus.kFail );

		int nCount = idArray.Size;
		// The empty-list check comes before resetProgressBar2, so an empty run neither resets the
		// progress bar nor updates the Floors list.
		if ( nCount <= 0 )
			return ( Jalranix.BrxEnums.ResultStatus.kOk );

		resetProgressBar2( nCount, BrxUi.BrxUiConvertBuildingBook.progressOperationString( Jalranix.BrxData.EProgressOperations.kComputeFloors ) );
		// This check sits after the progress bar reset, so a missing filter fails with the bar
		// already sized for nCount steps.
		if ( calcTypeData.SelectionFilter == null)
			return ( Jalranix.BrxEnums.ResultStatus.kFail );

		// Floors of the previous calculation type; they are only read at the end, where
		// Floors.update receives them.
		BrxQuantityDataArray quantityDataArray = BrxBuildingBookManager.instance().CalculationContextData.OldCalculationType.BuildingData.Floors;
		Revit.Level lvl = null;

		for ( int i = 0; i < nCount; i++ )
		{
			// Advances the secondary progress bar once per id, including ids that are skipped
			// afterwards.
			makeStep2();
			Revit.ElementId elemID = idArray.getElementIdAt( i );
			if ( elemID == null )
				continue;

			// The log writer is scoped to this floor, and the using block disposes it on every
			// continue as well.
			using ( BrxLogWriter logWriter = new BrxLogWriter("compute floor=" + " ElementId = " + elemID.ToString() ) )
			{
                Revit.Element elem = idArray.getElementAt( i );
                if ( elem == null )
                        continue;

				// Only floors with a BrxCacheFloorData entry are handled; another cache type or no
				// entry skips the floor.
				BrxCacheFloorData cacheFloorData = bcalcContextData.getElementCacheData( elemID, BrxBuildingBookCalculationContextData.ECacheDataType.kElement ) as BrxCacheFloorData;
				if ( cacheFloorData == null )
						  continue;

				// lvl is cleared before every lookup, so a floor whose level cannot be found never
				// keeps the previous floor's level.
				lvl = null;
				BrxUtils.BrxUtil.getLevel( elem, ref lvl );
				var floor = elem as Revit.Floor;

				// Plausibility test, applied only to floors that are still valid, not voids in
				// place, with a valid cached solid and a compound structure of exactly one layer.
				if ( cacheFloorData.IsValid == true && !cacheFloorData.IsVoidInPlace && BrxGeo.BrxSolid.isValid( cacheFloorData.Solid ) && floor != null && floor.FloorType!= null && floor.FloorType.GetCompoundStructure()!=null && floor.FloorType.GetCompoundStructure().LayerCount==1)
				{
                     double actualArea = 0;
                     double paramArea = 0;
					using (Revit.FaceArray topsideFaces = new Revit.FaceArray())
					{
						// Collects the solid's upward faces into topsideFaces; the FaceArray is
						// disposed at the end of the using block.
						cacheFloorData.Solid.getFacesOnTopOfCurve(null, null, true, false, topsideFaces);

					// compare the area of the top faces with the computed area of the floor
                     foreach (Revit.Face face in topsideFaces)
                     {
                     	if (face != null)
                     	{
                     		actualArea += face.Area;
                     	}
                     }
                     // HOST_AREA_COMPUTED is Revit's own computed area of the floor, in the same
                     // internal units as face.Area.
                     var p = floor.get_Parameter(Revit.BuiltInParameter.HOST_AREA_COMPUTED);
                     if (p != null)
                     {
                     	paramArea = p.AsDouble();
                     }

                     // The floor is marked invalid when its top faces cover less than 90 percent
                     // of Revit's area. For example, faces of 80 against a parameter of 100 give
                     // 80 < 90. A near-zero value on either side leaves the floor valid.
                     if (actualArea > 1e-05 && paramArea > 1e-05 && actualArea < paramArea*.90)
                     	cacheFloorData.IsValid = false;
					}
				}

				bool allPartsExcluded = cacheFloorData.isAllPartsExcluded();
				if ( cacheFloorData.IsValid == true )
				{
					// A valid floor is dropped only when it was originally made of parts, all of
					// those parts are excluded, and it is not a void in place.
					if ( cacheFloorData.OriginalWithParts == allPartsExcluded && cacheFloorData.IsVoidInPlace == false && allPartsExcluded == true )
						continue;
				}
				else if ( cacheFloorData.IsVoidInPlace == false )
				{
					// Invalid floors that are not voids in place never reach the layer
					// computation. With measurable material they get a material-based record from
					// computeInvalidFloor, which advances the same count used for names here;
					// otherwise a placeholder record follows. An invalid void in place matches
					// neither branch and is computed below like a valid floor.
					if ( hasMaterialData( cacheFloorData ) == true )
					{
						computeInvalidFloor( cacheFloorData, calcTypeData.BuildingData, ref count );
						continue;
					}
                    
					// Placeholder record for an invalid floor without material: it carries name,
					// level and type strings and the default area adjustment, but no layers.
					BrxFloorData floorData = BrxFloorData.createInstance();
					if ( floorData == null )
						continue;

					floorData.ElementId.setElement( elemID );
					floorData.ElementTypeId.setElement( elem.GetTypeId() );
					floorData.Id = calcTypeData.BuildingData.NextDataID;

					// Only the placeholder's id is shifted by kStartFloor; computed floors and
					// computeInvalidFloor keep NextDataID unchanged.
					floorData.Id += (int) Jalranix.BrxEnums.Indeces.kStartFloor;

					Revit.Element fd = floorData.ElementId.getElement();

					// In-place families are numbered by their own counter through
					// formatElementName; other floors share count with the computed and
					// material-based invalid floors.
					if ( cacheFloorData.IsInPlace == true )
					{
						countInPlace++;
                        floorFaceData = String.Empty;
                        BrxBuildingBookManager.instance().formatElementName(fd, countInPlace, ref floorFaceData);
					}
					else
					{
						count++;
						floorFaceData = BrxUtils.BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType( fd, EElementCategory.kFloors, true, count );
					}
					floorData.setFieldValue( (int)BrxFloorData.EFields.kName, floorFaceData );
					floorData.setFieldValue((int)BrxFloorData.EFields.kAdjustArea,(double)EFloorAreaAdjust.kDefaultAdjust);
					floorData.setSharedStringLevelType( fd, lvl, null, calcTypeData.BuildingData );
					floorData.ParentData = calcTypeData.BuildingData;

                                            // Marks the cache entry as computed, which also makes
                                            // computeFloorLayerGeometry return early for it later.
                                            cacheFloorData.Computed = true;
                                            calcTypeData.BuildingData.addQuantityData(EElementCategory.kFloors, floorData);
                        
					// Counts the placeholder in the context's invalid floor tally; material-based
					// invalid floors and computed floors are not counted here.
					bcalcContextData.InvalidElements[(int)Jalranix.BrxData.EElementCategory.kFloors]++;
					continue;
				}

				// Full computation, reached by valid floors and by invalid voids in place.
				BrxFloorData computedFloorData = BrxFloorData.createInstance();
				if ( computedFloorData == null )
					continue;

				computedFloorData.ElementId.setElement( elemID );
				computedFloorData.ElementTypeId.setElement( elem.GetTypeId() );
				computedFloorData.Id = calcTypeData.BuildingData.NextDataID;

				Revit.Element floorElem = computedFloorData.ElementId.getElement();

				if ( cacheFloorData.IsInPlace == true )
				{
					countInPlace++;
					floorFaceData = String.Empty;
					BrxBuildingBookManager.instance().formatElementName( floorElem, countInPlace, ref floorFaceData );
				}
				else
				{
					count++;
					floorFaceData = BrxUtils.BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType( floorElem, EElementCategory.kFloors, false, count );
				}
				computedFloorData.setFieldValue( (int)BrxFloorData.EFields.kName, floorFaceData );
				// The ref call fills structure, which is then handed to every computeFloorLayer
				// call for this floor; the variable is declared outside the loop and carries over
				// between floors.
				computedFloorData.setSharedStringLevelType( floorElem, lvl, null, calcTypeData.BuildingData, ref structure );
				computedFloorData.setQuantityId( floorElem, true );
				// Reads back the quantity ids set by setQuantityId; when they come back null,
				// computeFloorLayer fails every layer of this floor.
				computedFloorData.getFieldValue( (int)BrxFloorData.EFields.kQuantityId, ref floorQIds );

				// The flag is read before it is set. The first run over this cache entry therefore
				// passes false and lets computeFloorLayer append a membrane part, while later runs
				// over the same cache pass true and add none.
				bool bMembraneLayerSet = cacheFloorData.MembraneLayerSet;
				if ( bMembraneLayerSet == false )
					cacheFloorData.MembraneLayerSet = true;

				// One call per cached layer; the status of each call is ignored, so a failing
				// layer just contributes no layer records.
				int nLayers = cacheFloorData.Layers.Count;
				for ( int nLayerIndex = 0; nLayerIndex < nLayers; nLayerIndex++ )
					computeFloorLayer( floorElem, computedFloorData, cacheFloorData, floorQIds, structure, bMembraneLayerSet, nLayerIndex, calcTypeData );

				computedFloorData.ParentData = calcTypeData.BuildingData;
				// The parent is set before process runs the element-to-quantity step and before
				// the record is added to the building data.
				computedFloorData.process( Jalranix.BrxEnums.ProcessType.kElement2Quantity, null );
				cacheFloorData.Computed = true;
				calcTypeData.BuildingData.addQuantityData( EElementCategory.kFloors, computedFloorData );
			}
		}

		// After all floors, the new Floors list is reconciled with the previous calculation's
		// floors, and the context's backed-up property values are passed as ExtraData.
		ResultStatus rStatus;
		using ( BrxPropertiesContext context = new BrxPropertiesContext() )
		{
			context.ExtraData = bcalcContextData.PropertyValueBackupArray;
			rStatus = calcTypeData.BuildingData.Floors.update( quantityDataArray, context );

			// Progress is closed and the main step advanced inside the using block after update,
			// whatever status update returned.
			completeProgressBar2();
			makeStep();
			BrxLogManager.instance().WriteLine( "BrxAlgorithmBuildingBookFloor::runAlgorithmStandard done" );
		}
		return rStatus;
	}

	// ----------------------------------------------------------------------------------------------------------

	public ResultStatus	addSubarea( BrxFloorLayerSubareaData subareaData, BrxQuantityDataArray quantityDataArray )
	{
		// A null argument returns kFail before anything is added or any custom algorithm is
		// notified.
		if ( subareaData == null )
			return ( Jalranix.BrxEnums.ResultStatus.kFail );
		if ( quantityDataArray == null )
			return ( Jalranix.BrxEnums.ResultStatus.kFail );

		// The subarea enters the list first; when there are no custom algorithms, this add status
		// is what is returned.
		ResultStatus rStatus = quantityDataArray.add(subareaData);
		
		// Custom algorithms run in reverse order; every one gets the add notification, but only
		// the status from the adjust call of the last one run (index 0) is returned. They take
		// the subarea's rental and usable area first (a standard's rule for which openings count).
		for ( int i = mAlgorithmCustomArray.Size - 1 ; i >= 0 ; i-- )
		{
			BrxAlgorithmCustom algorithmCustom = mAlgorithmCustomArray[i] as BrxAlgorithmCustom;
			if ( algorithmCustom == null )
				continue;

			algorithmCustom.process(Jalranix.BrxEnums.ProcessType.kGetRentalOat, subareaData);
			algorithmCustom.process(Jalranix.BrxEnums.ProcessType.kGetUsableOat, subareaData);
			algorithmCustom.process(Jalranix.BrxEnums.ProcessType.kAddBuildingBookFloorLayerSubareaData, subareaData);		
			rStatus = algorithmCustom.process(Jalranix.BrxEnums.ProcessType.kAdjustBuildingBookFloorLayerSubareaData, subareaData);
		}

		return rStatus;
	}
	
	/// <summary>
	/// Tries to merge floorLayerSubareaData into an existing entry. An entry matches when its first
	/// element has the same category id, family name and element name. Its thickness, surface, side
	/// area and circumference must also lie within 1e-05, and its volume within 0.0001. A match
	/// appends the new ids, quantity ids and geometry, raises the entry's count and returns
	/// kDataGrouped; otherwise the subarea is named and added and kAdded is returned.
	/// </summary>
	public ResultStatus	groupSubarea( BrxFloorLayerSubareaData floorLayerSubareaData, BrxQuantityDataArray quantityDataArray )
	{
		Revit.Element elem = floorLayerSubareaData.ElementIds.getElementAt( 0 );
		if ( elem == null )
			return ( Jalranix.BrxEnums.ResultStatus.kFail );

		// building book, retrieve subarea ...
		string	family1Name = null;
		string	family2Name;
		BrxUi.BrxUiUtil.getElementFamilyName( elem, ref family1Name );

		// The scan stops at the first matching entry, so each subarea joins at most one existing
		// entry.
		int i, nSize = quantityDataArray.size();
		for( i = 0 ; i < nSize ; i++ )
		{
			BrxFloorLayerSubareaData subArea = quantityDataArray.getAt( i ) as BrxFloorLayerSubareaData;
			Revit.Element elem2 = subArea.ElementIds.getElementAt( 0 );
			if ( elem2 == null || elem.Category.Id.IntegerValue != elem2.Category.Id.IntegerValue )
				continue;

			family2Name = null;
			BrxUi.BrxUiUtil.getElementFamilyName( elem2, ref family2Name );

			if ( String.Compare( family1Name, family2Name ) == 0 && String.Compare( elem.Name, elem2.Name ) == 0 )
			{
				// areaTop1 and areaTop2 are reused for every compared field, not only areas; each
				// comparison reloads both values.
				double areaTop1 = 0.0,
					areaTop2 = 0.0;
				floorLayerSubareaData.getFieldValue( (int)BrxFloorLayerSubareaData.EFields.kThickness, ref areaTop1 );
				subArea.getFieldValue( (int)BrxFloorLayerSubareaData.EFields.kThickness, ref areaTop2 );
				// A thickness of 0.30 against 0.300001 passes, while 0.30 against 0.31 moves on to
				// the next entry.
				if ( Math.Abs( areaTop1 - areaTop2 ) > 1e-05 )
					continue;
				floorLayerSubareaData.getFieldValue( (int)BrxFloorLayerSubareaData.EFields.kSurface, ref areaTop1 );
				subArea.getFieldValue( (int)BrxFloorLayerSubareaData.EFields.kSurface, ref areaTop2 );
				if ( Math.Abs( areaTop1 - areaTop2 ) > 1e-05 )
					continue;
				floorLayerSubareaData.getFieldValue( (int)BrxFloorLayerSubareaData.EFields.kVolume, ref areaTop1 );
				subArea.getFieldValue( (int)BrxFloorLayerSubareaData.EFields.kVolume, ref areaTop2 );
				// Volume uses a looser tolerance of 0.0001 than the other fields.
				if ( Math.Abs( areaTop1 - areaTop2 ) > 0.0001 )
					continue;
				floorLayerSubareaData.getFieldValue( (int)BrxFloorLayerSubareaData.EFields.kSideArea, ref areaTop1 );
				subArea.getFieldValue( (int)BrxFloorLayerSubareaData.EFields.kSideArea, ref areaTop2 );
				if ( Math.Abs( areaTop1 - areaTop2 ) > 1e-05 )
					continue;
				floorLayerSubareaData.getFieldValue( (int)BrxFloorLayerSubareaData.EFields.kCircumference, ref areaTop1 );
				subArea.getFieldValue( (int)BrxFloorLayerSubareaData.EFields.kCircumference, ref areaTop2 );
				if ( Math.Abs( areaTop1 - areaTop2 ) > 1e-05 )
					continue;

				// Only the new subarea's own element id is appended, not every id it holds.
				subArea.ElementIds.add( elem.Id );

				BrxUtils.BrxIntArray compoundLayerNumbers, floorLayerNumbers;
				compoundLayerNumbers = null;
				floorLayerNumbers = null;
				floorLayerSubareaData.getFieldValue( (int)BrxFloorLayerSubareaData.EFields.kQuantityId, ref compoundLayerNumbers );
				subArea.getFieldValue( (int)BrxFloorLayerSubareaData.EFields.kQuantityId, ref floorLayerNumbers );
				if ( compoundLayerNumbers != null && floorLayerNumbers != null )
				{
					// A sorted target keeps its order through addSorted; a plain array just gets
					// the numbers appended at the end.
					BrxUtils.BrxIntSortedArray floorLayerNumbersAsSortedArray = floorLayerNumbers as BrxUtils.BrxIntSortedArray;
					if ( floorLayerNumbersAsSortedArray != null )
					{
						floorLayerNumbersAsSortedArray.addSorted(compoundLayerNumbers);
					}
					else
					{
						floorLayerNumbers.AddRange(compoundLayerNumbers);
					}
				}
			
				// Faces and solids are taken over only when the new subarea's list is present,
				// non-empty and starts with a non-null entry; SolidSolids follows the same test as
				// Solids.
				if ( floorLayerSubareaData.Faces != null && floorLayerSubareaData.Faces.Count > 0 && floorLayerSubareaData.Faces[ 0 ] != null )
					subArea.Faces.copyFrom( floorLayerSubareaData.Faces );
				if ( floorLayerSubareaData.Solids != null && floorLayerSubareaData.Solids.Count > 0 && floorLayerSubareaData.Solids[ 0 ] != null )
				{
					subArea.Solids.copyFrom( floorLayerSubareaData.Solids );
					subArea.SolidSolids.AddRange( floorLayerSubareaData.SolidSolids );
				}
           
				if ( floorLayerSubareaData.FacesSideArea != null )
				{
					foreach ( BrxGeo.BrxFaceData data in floorLayerSubareaData.FacesSideArea )
					{
						if ( data == null )
							continue;

						// Each side-area face is copied into a new BrxFaceData, so the merged
						// entry holds its own face data objects.
						BrxGeo.BrxFaceData newData = new BrxGeo.BrxFaceData();
						if ( newData == null )
							continue;
                        
						newData.copyFrom( data );
						subArea.FacesSideArea.Add( newData );
					}
				}
				// The target's grid line array is created on demand so the new subarea's curves
				// can always be appended.
				if ( subArea.FaceCircumference.GridLines == null )
					subArea.FaceCircumference.GridLines = new Revit.CurveArray();
				if ( floorLayerSubareaData.FaceCircumference.GridLines != null )
				{
					foreach ( Revit.Curve data in floorLayerSubareaData.FaceCircumference.GridLines )
						subArea.FaceCircumference.GridLines.Append( data );
				}

				// kCount records how many subareas have been merged into the entry.
				int nCount = 0;
				subArea.getFieldValue( (int)BrxFloorLayerSubareaData.EFields.kCount, ref nCount );
				nCount++;
				subArea.setFieldValue( (int)BrxFloorLayerSubareaData.EFields.kCount, nCount );
				return ( Jalranix.BrxEnums.ResultStatus.kDataGrouped );
			}
		}

		// create new area:
		BrxOutputTotalsData totalSubareaData = BrxOutputTotalsData.getTotalFromMap( BrxUi.BrxUiCmnStringResources.instance().getElementNameByCategory( elem ), mSubareaNames );
		if ( totalSubareaData != null )
		{
			string areaName = null;
			nSize = totalSubareaData.Count + 1;
			totalSubareaData.Count = nSize;
			BrxBuildingBookManager.instance().formatElementName(elem, nSize, ref areaName);
			floorLayerSubareaData.setFieldValue( (int)BrxFloorLayerSubareaData.EFields.kName, areaName );
		}
		// The status of addSubarea is ignored, so the result is kAdded whenever this point is
		// reached.
		addSubarea( floorLayerSubareaData, quantityDataArray );
		return ( Jalranix.BrxEnums.ResultStatus.kAdded );
	}

        // -------------------------
        //  protected methods
        // -------------------------

        protected ResultStatus	computeFloorLayer( Autodesk.Revit.DB.Element elemFloor, BrxFloorData floorData, BrxCacheFloorData cacheFloorData, BrxUtils.BrxIntArray floorQIds, Revit.CompoundStructure structure, [MarshalAs( UnmanagedType.U1 )] bool	bMembraneLayerSet, int nLayerIndex, BrxBuildingBookCalculationTypeData	typeData ) {
		// Creates one BrxFloorLayerData per non-excluded cached part of layer nLayerIndex, adds it
		// to the floor's kLayers list, fills its subareas and computes its field values. Missing
		// cache data, type data, layer or floorQIds give kFail; otherwise the result is kOk, even
		// when parts are skipped.
		if ( cacheFloorData == null )
			return ( Jalranix.BrxEnums.ResultStatus.kFail );
		if ( typeData == null )
			return ( Jalranix.BrxEnums.ResultStatus.kFail );
		
		BrxCacheLayerData cacheLayerData = cacheFloorData.Layers[ nLayerIndex ];
		if ( cacheLayerData == null )
			return ( Jalranix.BrxEnums.ResultStatus.kFail );

		if ( floorQIds == null )
			return ( Jalranix.BrxEnums.ResultStatus.kFail );

		// add membrane layer:
		// -------------------
		if ( cacheLayerData.TypeLayerData != null && cacheLayerData.TypeLayerData.isMembraneLayer() != false || typeData.ConsiderStructuralDeck != true && cacheLayerData.TypeLayerData != null && cacheLayerData.TypeLayerData.isStructuralDeck() != false && cacheLayerData.TypeLayerData.DeckType == Autodesk.Revit.DB.StructDeckEmbeddingType.Bound )
		{
			// A layer counts as a membrane when its type says so, or when structural decks are not
			// considered and it is a bound structural deck. Such a layer gets an extra cached part
			// flagged IsMembraneLayer, but only while the cache's membrane flag was still unset,
			// so repeated runs do not grow the part list.
			if ( bMembraneLayerSet == false )
			{
				BrxCachePartData cachePartData = new BrxCachePartData();
				if ( cachePartData == null )
					return ( Jalranix.BrxEnums.ResultStatus.kFail );

				cachePartData.IsMembraneLayer = true;

				cacheLayerData.Parts.Add( cachePartData );
			}
		}
		int j;
		// The count is read after the membrane part may have been appended, so that part also
		// produces a layer record.
		int nPartCacheData = cacheLayerData.Parts.Count;
		BrxQuantityDataArray floorLayerQIds = null;


		for ( j = 0 ; j < nPartCacheData ; j++ )
		{
			BrxCachePartData cachePartData = cacheLayerData.Parts[ j ];
			if ( cachePartData == null || cachePartData.IsExcluded == true )
				continue;

			BrxFloorLayerData floorLayerData = BrxFloorLayerData.createInstance();
			if ( floorLayerData == null )
				continue;

			// floorLayerQIds is fetched from the floor again for each part because later in the
			// loop it is overwritten with the layer's subarea list.
			floorData.getFieldValue( (int)BrxFloorData.EFields.kLayers, ref floorLayerQIds );
			if ( floorLayerQIds == null )
				continue;

			floorLayerData.Id = typeData.BuildingData.NextDataID;

			floorLayerData.IsFromOriginalPart = cacheFloorData.OriginalWithParts;
			floorLayerData.IsInPlace = cacheFloorData.IsInPlace;
			// The index counts parts across all layers of the same floor element. For example, a
			// floor with two layers of two parts each gets indices 1 to 4, and the next floor
			// restarts at 1.
			floorLayerData.LayerIndex = getFloorLayerPartIndex(elemFloor.Id);

			floorLayerData.PartConstruction = "";

			// A layer with type data supplies its function; without type data, the part's own
			// construction text is stored instead.
			if ( cacheLayerData.TypeLayerData != null )
				floorLayerData.LayerFunction = (byte)cacheLayerData.TypeLayerData.Function;
			else
				floorLayerData.PartConstruction = cachePartData.Construction;

			// Material choice depends on the floor. A floor originally made of parts uses the
			// part's material, and gets none when the part has none. An in-place floor uses the
			// part's material when present. Otherwise the material from the original part is used,
			// else the type layer's material, which may end up null.
			if ( cacheFloorData.OriginalWithParts == true )
			{
				if ( cachePartData.Material != null )
				{
					floorLayerData.setFieldValue( (int)BrxFloorLayerData.EFields.kMaterial, cachePartData.Material.ElementId );
				}
			}
			else 
			if ( cacheFloorData.IsInPlace == true && cachePartData.Material != null )
			{
				floorLayerData.setFieldValue( (int)BrxFloorLayerData.EFields.kMaterial, cachePartData.Material.ElementId );
			}
			else
			{
				Revit.ElementId materialId;
				if ( cachePartData.MaterialFromOriginalPart != null )
					materialId = cachePartData.MaterialFromOriginalPart.ElementId;
				else
					materialId = cacheLayerData.TypeLayerData?.MaterialId.ElementId;

				floorLayerData.setFieldValue( (int)BrxFloorLayerData.EFields.kMaterial, materialId );
			}
			floorLayerData.setFieldValue( (int)BrxFloorLayerData.EFields.kIgnore, false );

			floorLayerData.setFieldValue( (int)BrxFloorLayerData.EFields.kStructure, (int)FloorStructure.kDefaultStructure);

			// Only the first part id is kept as the original part element.
			if ( cacheFloorData.OriginalWithParts == true && cachePartData.PartIds != null && cachePartData.PartIds.Size > 0)
				floorLayerData.OriginalPartElement.setElement(cachePartData.PartIds.getElementIdAt(0));
			floorLayerData.ParentData = floorData;

			floorLayerQIds.add( floorLayerData );
			// From here floorLayerQIds points to the new layer's subarea list, which
			// computeSubareas fills.
			floorLayerData.getFieldValue( (int)BrxFloorLayerData.EFields.kSubareas, ref floorLayerQIds );			

			if ( floorLayerQIds != null )
			{
				Revit.Level level = null;
				// The floor's level is looked up again for each part and passed on to
				// computeSubareas.
				BrxUtils.BrxUtil.getLevel(elemFloor, ref level);
				computeSubareas(cacheFloorData, floorLayerData, cachePartData, floorLayerQIds,
					cacheLayerData, level, floorQIds);

				floorLayerData.calculateAllFieldValues( null, null );

				// For in-place layers the area percentage loses its value-not-set flag after the
				// calculation.
				if ( floorLayerData.IsInPlace == true )
					floorLayerData.reset_ValueNotSet_FieldFlag( (int)BrxFloorLayerData.EFields.kAreaPercentage );
			}
		}
		return ( Jalranix.BrxEnums.ResultStatus.kOk );
	}

	/// <summary>
	/// The part's gross subarea and one subtracted subarea per cutting insert, measured as for
	/// every floor-like layer (BrxLayerSubareaUtil.computeSubareas).
	/// </summary>
	protected ResultStatus computeSubareas( BrxCacheFloorData cacheFloorData, BrxFloorLayerData floorLayerData, BrxCachePartData cachePartData, BrxQuantityDataArray quantityDataArray, BrxCacheLayerData cacheLayerData, Revit.Level level, BrxUtils.BrxIntArray floorQIds )
	{
		// The shared routine gets a geometry callback bound to this part with
		// bIsSinglePartModified false, the subarea factory, and selectors for a subarea's element
		// ids, side-area faces and circumference face. groupSubarea is passed as a callback.
		return ( BrxLayerSubareaUtil.computeSubareas( cacheFloorData, floorLayerData, cachePartData, quantityDataArray, cacheLayerData, floorQIds, Jalranix.BrxEnums.ResultStatus.kFail, false,
			() => computeFloorLayerGeometry( cacheFloorData, cacheLayerData, cachePartData, false ),
			BrxFloorLayerSubareaData.createInstance, sub => sub.ElementIds, sub => sub.FacesSideArea, sub => sub.FaceCircumference, groupSubarea ) );
	}

        /** compute Geometry data for a Floor's Layer
         */
        protected ResultStatus computeFloorLayerGeometry(
            BrxCacheFloorData cacheFloorData,
            BrxCacheLayerData cacheLayerData,
            BrxCachePartData cachePartData,
            [MarshalAs(UnmanagedType.U1)] bool bIsSinglePartModified)  {
            // Builds a slice line inside the part's layer and splits the part's solids along it,
            // storing the line, its normal, the kept pieces and their faces on cachePartData.
            // Missing cache arguments, element or unsubtracted solid, or a failed slice, give
            // kFail. Membrane parts, in-place floors and floors already marked Computed return kOk
            // with nothing stored.
            if (cacheFloorData == null)
                return (Jalranix.BrxEnums.ResultStatus.kFail);

            if (cachePartData == null)
                return (Jalranix.BrxEnums.ResultStatus.kFail);

            if (cacheLayerData == null)
                return (Jalranix.BrxEnums.ResultStatus.kFail);

            if (cacheFloorData.Element == null)
                return (Jalranix.BrxEnums.ResultStatus.kFail);

	   var floor = cacheFloorData.Element as Revit.Floor;
            if (cachePartData.IsMembraneLayer ||
                cacheFloorData.IsInPlace ||
                cacheFloorData.Computed)
            {
                // don't compute area and volume for membrane
                return (Jalranix.BrxEnums.ResultStatus.kOk);
            }

            if (cachePartData.SolidWithoutSubstraction == null)
                return Jalranix.BrxEnums.ResultStatus.kFail;

	   // bIsSinglePartModified selects the part's subtracted solid; otherwise the solid without
	   // subtractions is used.
	   BrxGeo.BrxSolid sol;
           if(bIsSinglePartModified)
		   sol = cachePartData.Solid;
           else
		   sol = cachePartData.SolidWithoutSubstraction;
            Revit.XYZ normal = null;
            Revit.XYZ origin = null;
            if (floor != null && sol != null)
            {
                // The inside point is projected vertically onto the floor's top face to give the
                // plane origin and the face normal there; for a modified part, the point comes
                // from the whole floor's unsubtracted solid. Elements that are not Floors leave
                // origin and normal null and take the unsliced path further down.
                Revit.XYZ insidePoint;
                if (bIsSinglePartModified==false)
                    insidePoint = sol.getPointInsideSolid();
		   else
                    insidePoint =  cacheFloorData.SolidWithoutSubtractions.getPointInsideSolid();

                origin = floor.GetVerticalProjectionPoint(insidePoint, Revit.FloorFace.Top);
                normal = floor.GetNormalAtVerticalProjectionPoint(insidePoint, Revit.FloorFace.Top);
            }

            if (origin != null && normal != null)
            {
		   if(sol == null)  
			return ( ResultStatus.kFail );

                double dOffset;
                // Offset for layers taken from the type, when the floor was not made from parts
                // and the layer is not a bound structural deck. It starts at half this layer's
                // thickness and adds the full thickness of every earlier layer, so the plane sits
                // in the middle of the layer. For thicknesses 0.1, 0.2 and 0.3 with the third
                // layer current, the offset is 0.15 + 0.1 + 0.2 = 0.45.
                if (cacheFloorData.OriginalWithParts == false && cacheLayerData.TypeLayerData != null
                    && (cacheLayerData.TypeLayerData.isStructuralDeck() == false || cacheLayerData.TypeLayerData.DeckType!=Autodesk.Revit.DB.StructDeckEmbeddingType.Bound))
                     {
                         //consider the thickness of structuraldeck
				   dOffset = cacheLayerData.TypeLayerData.Thickness * 0.5 ;
				   int indx;
				   int nLayersCount = cacheFloorData.Layers.Count;
				   for ( indx = 0 ; indx < nLayersCount ; indx++ )
				   {
					  BrxCacheLayerData layerData = cacheFloorData.Layers[indx];
					  if(layerData == null  || layerData.TypeLayerData == null )
						 continue;
					  // When the next layer is a bound structural deck with parts, the offset is
					  // instead recomputed from geometry: the distance from the top plane to the
					  // centroid of the deck's first part, less half this layer's thickness.
					  // Otherwise the summed offset stands.
					  if(layerData == cacheLayerData)
					  {
						 if(indx+1 >=  nLayersCount)
							break;
						 BrxCacheLayerData nextLayer = cacheFloorData.Layers[indx+1];
						 if(nextLayer == null || nextLayer.TypeLayerData == null || nextLayer.TypeLayerData.isStructuralDeck() == false || nextLayer.TypeLayerData.DeckType != Autodesk.Revit.DB.StructDeckEmbeddingType.Bound || nextLayer.Parts.Count <= 0 )
							break;
						 BrxCachePartData nextpart = nextLayer.Parts[0];
						 if(nextpart == null)
							continue;
						 BrxGeo.BrxSolid nextsol;
						 if(bIsSinglePartModified)
							nextsol  = nextpart.Solid;
						 else
							nextsol  = nextpart.SolidWithoutSubstraction;
						 if(nextsol != null )
						 {
							using ( BrxGeo.BrxPlane plane = new BrxGeo.BrxPlane ( normal, origin ) )
							{
							   dOffset = plane.project(nextsol.Centroid).DistanceTo(nextsol.Centroid);
							   dOffset -= cacheLayerData.TypeLayerData.Thickness*0.5;
							}
						 }
						 break;
					  }
					  else
					  dOffset += layerData.TypeLayerData.Thickness;
				   }
			   }
                else
                    {
					// Floors made from parts, layers without type data and bound structural decks
					// take the offset as the distance from the top plane to the solid's centroid.
					using ( BrxGeo.BrxPlane plane = new BrxGeo.BrxPlane ( normal, origin ) )
					{
                        	  dOffset = plane.project(sol.Centroid).DistanceTo(sol.Centroid);
               	      }
			    }
                    
			    // The unmodified case moves the origin against the normal by the offset; a
			    // modified part uses its centroid as the origin directly.
			    if (bIsSinglePartModified==false)
                    	origin -= normal * dOffset;
			    else
				    origin = sol.Centroid;

            Revit.Plane plane2 = Revit.Plane.CreateByNormalAndOrigin(normal, origin);
            if (plane2 == null)
                return (Jalranix.BrxEnums.ResultStatus.kFail);

            Revit.Line sliceCurve = null;

            // The slice line runs through the origin along the plane's X vector, reaching half the
            // bounding box's MinMaxDistance to each side; the plane's Y vector becomes the slice
            // normal.
            double dOuterBoundThickness = ( sol.BoundingBox.MinMaxDistance * 0.5 );
            Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(origin + plane2.XVec * dOuterBoundThickness, origin - plane2.XVec * dOuterBoundThickness, ref sliceCurve);

            if (sliceCurve == null)
                return (Jalranix.BrxEnums.ResultStatus.kFail);

            cachePartData.SliceCurve = sliceCurve;
            cachePartData.SliceNormal = plane2.YVec;

               BrxGeo.BrxSolid sliceSolid = null;
               BrxGeo.BrxSolid excessSolid = null;
            // Only the unmodified case slices the unsubtracted solid; a failed slice there fails
            // the whole call.
            if (bIsSinglePartModified==false)  
            {  // sliced solids
               cachePartData.SolidWithoutSubstraction.slice( cachePartData.SliceCurve, cachePartData.SliceNormal, false, ref sliceSolid, ref excessSolid );

               if ( sliceSolid == null )
                   return ( ResultStatus.kFail );

               cachePartData.SolidWithoutSubstractionSliced = sliceSolid;
	      }
           
            sliceSolid = null;
            if ( cachePartData.Solid != null )
            {
                excessSolid = null;
                // A kMixed slice of the subtracted solid that leaves no excess is retried. The
                // intersection of the unsubtracted and subtracted solids serves as a bound, the
                // unsubtracted solid is sliced instead, and both halves are clipped to that bound.
                // The retry replaces the first result only when every step succeeds.
                if ( cachePartData.Solid.slice( cachePartData.SliceCurve, cachePartData.SliceNormal, false, ref sliceSolid, ref excessSolid ) == Jalranix.BrxEnums.ResultStatus.kMixed )
                {
		   if( sliceSolid != null )
		   {
                   //  if the solid is left touching the line, then the slice operation just return sucess,
                   //   in this case, we should tried slice by the bounding solid( boolopt of solid  with  solidwithoutsubstract.)
                   if ( excessSolid == null )
                   {
                        BrxGeo.BrxSolid boundbefore = cachePartData.SolidWithoutSubstraction.boolOper( cachePartData.Solid, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperIntersect );
                        if ( boundbefore != null )
                        {
                        	BrxGeo.BrxSolid sliceSolid2 = null, excessSolid2 = null;
                            if ( (cachePartData.SolidWithoutSubstraction.slice(cachePartData.SliceCurve, cachePartData.SliceNormal, false, ref sliceSolid2, ref excessSolid2) == Jalranix.BrxEnums.ResultStatus.kOk)
                            && (sliceSolid2!=null && excessSolid2!=null)
                            && (sliceSolid2.boolOper2(boundbefore, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperIntersect) == Jalranix.BrxEnums.ResultStatus.kOk)
                            && (excessSolid2.boolOper2(boundbefore, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperIntersect) == Jalranix.BrxEnums.ResultStatus.kOk) )
                            {
                                sliceSolid = sliceSolid2;
                                excessSolid = excessSolid2;
                            }
                        }
                    }
                    }
                }
                // The larger half by volume is kept: when the slice half is missing or smaller
                // than the excess, the excess is used. Volumes of 2 and 5 keep the 5.
                if ( sliceSolid == null || excessSolid != null && sliceSolid.Volume < excessSolid.Volume )
                    sliceSolid = excessSolid;

                if ( sliceSolid != null )
                    {
                    cachePartData.SolidSliced = sliceSolid;
                    // The faces of the kept solid that lie on top of the slice curve are gathered
                    // into FacesSliced.
                    sliceSolid.getFacesWithSurfaceOnTopOfCurve(cachePartData.SliceCurve, cachePartData.SliceNormal, cachePartData.FacesSliced );
                    }

            }
            }
            else
            {
                // Without an origin and normal nothing is cut: the slice curve and normal are
                // cleared, and the unsubtracted solid stands in for its sliced form.
                cachePartData.SliceCurve = null;
                cachePartData.SliceNormal = null;
                cachePartData.SolidWithoutSubstractionSliced = cachePartData.SolidWithoutSubstraction;
            }

            // In the unmodified case, faces on top of the slice curve are collected from the
            // sliced unsubtracted solid; on the unsliced path the curve passed is null.
            if (bIsSinglePartModified==false)
                cachePartData.SolidWithoutSubstractionSliced.getFacesWithSurfaceOnTopOfCurve(cachePartData.SliceCurve, cachePartData.SliceNormal, cachePartData.FacesWithoutSubstractionSliced );

        return ( ResultStatus.kOk );
    }

	[ return: MarshalAs( UnmanagedType.U1 ) ]
    protected bool hasMaterialData(BrxCacheFloorData cacheFloorData)
    {
        // Tells whether any layer of the floor has measurable material. A layer with parts decides
        // by its first part's volume alone. A layer without parts decides by the element's volume
        // of its type material. Both are compared against 1e-06. runAlgorithmStandard uses this to
        // route invalid floors to computeInvalidFloor.
        if ( cacheFloorData == null )
            return false;

        Revit.Element elem = cacheFloorData.Element;
        foreach( BrxCacheLayerData data in cacheFloorData.Layers )
        {
            if ( data == null )
                continue;

            if ( data.Parts.Count > 0 )
            {
                // A layer whose first part has no volume is passed over, even if its type material
                // has volume on the element.
                if ( data.Parts[ 0 ].Volume > 1e-06 )
                    return true;
                continue;
            }

            if ( data.TypeLayerData != null && data.TypeLayerData.MaterialId != null && elem.GetMaterialVolume( data.TypeLayerData.MaterialId.ElementId ) > 1e-06 )
                return true;
        }

        return false;
    }

    protected ResultStatus	computeInvalidFloor( BrxCacheFloorData cacheFloorData, BrxBuildingData buildingData, ref int floorIndex)
    {
        // Builds a material-only floor record for an invalid floor. Each cached layer gets one
        // layer record with a single subarea marked kInvalid. Its surface and volume come from the
        // first part, or from Revit's material area and volume on the element when the layer has
        // no parts. floorIndex is the caller's shared counter, raised by one for the name, and the
        // status of addQuantityData is returned.
        if ( cacheFloorData == null )
            return ( Jalranix.BrxEnums.ResultStatus.kFail );
        if ( buildingData == null )
            return ( Jalranix.BrxEnums.ResultStatus.kFail );

        BrxQuantityDataArray floorQuantityDataArray = null;

		Revit.Element elem = cacheFloorData.Element;

		BrxUtils.BrxIntArray floorQIds = null;
		Revit.CompoundStructure structure = null;

		// Invalid floor, as  a base CommonData :
		BrxFloorData floorData = BrxFloorData.createInstance();
		if ( floorData == null )
			return ( Jalranix.BrxEnums.ResultStatus.kFail );

		floorData.ElementId.setElement( cacheFloorData.ElementId );
		floorData.ElementTypeId.setElement( elem.GetTypeId() );
		// Unlike the placeholder in runAlgorithmStandard, this id is not shifted by kStartFloor.
		floorData.Id = buildingData.NextDataID;

         elem = floorData.ElementId.getElement();

		// Raising the caller's counter here keeps invalid floors in the same naming sequence as
		// the computed floors.
		floorIndex++;

		int nCountInstance = floorIndex;
		string floorFaceData = BrxUtils.BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(elem, Jalranix.BrxData.EElementCategory.kFloors, false, nCountInstance);

		floorData.setFieldValue( (int)BrxFloorData.EFields.kName, floorFaceData );

		Revit.Level lvl = null;
		BrxUtils.BrxUtil.getLevel( elem, ref lvl );
		floorData.setSharedStringLevelType( elem, lvl, null, buildingData, ref structure );
		floorData.setQuantityId( elem, true );
		floorData.getFieldValue( (int)BrxFloorData.EFields.kQuantityId, ref floorQIds );
            Revit.Parameter prmAutoCalcThicknessByStruturalLayer = elem.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);

		int i, nCount;

		for( i = 0, nCount = cacheFloorData.Layers.Count ; i < nCount ; i++ )
		{
			BrxCacheLayerData cacheLayerData = cacheFloorData.Layers[ i ];
			if ( cacheLayerData == null )
				continue;

			BrxFloorLayerData floorLayerData = BrxFloorLayerData.createInstance();
			if ( floorLayerData == null )
				continue;

			floorData.getFieldValue( (int)BrxFloorData.EFields.kLayers, ref floorQuantityDataArray );
			if ( floorQuantityDataArray == null )
				continue;

			floorLayerData.Id = buildingData.NextDataID;

			floorLayerData.IsFromOriginalPart = cacheFloorData.OriginalWithParts;
			floorLayerData.IsInPlace = cacheFloorData.IsInPlace;
			// Layer indices continue the per-floor counter, so each layer of this floor gets the
			// next number.
			floorLayerData.LayerIndex = getFloorLayerPartIndex(elem.Id);

			floorLayerData.PartConstruction = "";
			if ( cacheLayerData.TypeLayerData != null )
				floorLayerData.LayerFunction = (byte)cacheLayerData.TypeLayerData.Function;

                    // Material comes only from type data; a layer without type data gets no
                    // material.
                    if (cacheLayerData.TypeLayerData != null)
                        floorLayerData.setFieldValue((int)BrxFloorLayerData.EFields.kMaterial, cacheLayerData.TypeLayerData.MaterialId.ElementId);

            floorLayerData.setFieldValue( (int)BrxFloorLayerData.EFields.kIgnore, false );
            
            floorLayerData.setFieldValue( (int)BrxFloorLayerData.EFields.kStructure, (int)FloorStructure.kDefaultStructure);
			floorLayerData.ParentData = floorData;

				floorQuantityDataArray.add( floorLayerData );

				// floorQuantityDataArray held the floor's layer list and now holds the new layer's
				// subarea list; the next layer reads the layer list again first.
				floorLayerData.getFieldValue( (int)BrxFloorLayerData.EFields.kSubareas, ref floorQuantityDataArray );			

				if ( floorQuantityDataArray != null )
				{
					BrxFloorLayerSubareaData sub = BrxFloorLayerSubareaData.createInstance();
					if ( sub != null )
					{
						sub.Id = buildingData.NextDataID;
						sub.ElementIds.add( elem.Id );
						
						double dNetArea = 0.0,
							dTopArea = 0.0,
							dGrossVolume = 0.0, 
							dThickness = 0.0;
						sub.Id = buildingData.NextDataID;
						sub.ElementIds.add( elem.Id );
						// area from parts
						if ( cacheLayerData.Parts.Count > 0 )
						{
							// Only the first part supplies area and volume; further parts of the
							// layer are not added.
							BrxCachePartData cachePartData = cacheLayerData.Parts[ 0 ];
							dNetArea = cachePartData.Area;
							dGrossVolume = cachePartData.Volume;
						}
						else
						if ( cacheLayerData.TypeLayerData != null && cacheLayerData.TypeLayerData.MaterialId != null )
						{
							// false is passed as GetMaterialArea's paint flag, so the area of the
							// material in the element's geometry is taken rather than a painted
							// area.
							dNetArea += elem.GetMaterialArea( cacheLayerData.TypeLayerData.MaterialId.ElementId, false );
							dGrossVolume += elem.GetMaterialVolume( cacheLayerData.TypeLayerData.MaterialId.ElementId );
						}
                        if (prmAutoCalcThicknessByStruturalLayer != null)
                            dTopArea = prmAutoCalcThicknessByStruturalLayer.AsDouble();

						if (cacheLayerData.TypeLayerData != null)
							dThickness = cacheLayerData.TypeLayerData.Thickness;

						// Each invalid-layer subarea stands alone, with count 1, sign set to true,
						// zero side area and the floor's quantity ids.
						sub.setFieldValue( (int)BrxFloorLayerSubareaData.EFields.kCount, 1 );
						BrxUi.BrxUiCmnStringResources.instance();
						sub.setFieldValue((int)BrxFloorLayerSubareaData.EFields.kName, BrxUi.BrxUiCmnStringResources.getString( BrxUi.BrxUiCmnStringResources.EStrings.kNoNameFloorLayerSubareaSubareaOne ));
						sub.setFieldValue( (int)BrxFloorLayerSubareaData.EFields.kSign, true );
						sub.setFieldValue( (int)BrxFloorLayerSubareaData.EFields.kThickness, dThickness );
						sub.setFieldValue( (int)BrxFloorLayerSubareaData.EFields.kSurface, dNetArea );
						sub.setFieldValue( (int)BrxFloorLayerSubareaData.EFields.kVolume, dGrossVolume );
						sub.setFieldValue( (int)BrxFloorLayerSubareaData.EFields.kSideArea, 0.0 );
						sub.setFieldValue( (int)BrxFloorLayerSubareaData.EFields.kCircumference, dTopArea );
						sub.setFieldValue( (int)BrxFloorLayerSubareaData.EFields.kQuantityId, floorQIds );
						sub.setFieldValue( (int)BrxFloorLayerSubareaData.EFields.kIgnore, false );

						sub.setFieldValue( (int)BrxFloorLayerSubareaData.EFields.kQuantityType, (int)EFloorFaceClass.kInvalid );

						sub.ParentData = floorLayerData;

						// The subarea goes to addSubarea directly, without the matching in
						// groupSubarea, so the custom algorithms are still notified.
						addSubarea( sub, floorQuantityDataArray );

						floorLayerData.calculateAllFieldValues( null, null );
					}
				}
			}

        floorData.ParentData = buildingData;
		// As in the full path, the floor is processed, its cache entry marked computed, and the
		// record added to the building data's floors.
		floorData.process( Jalranix.BrxEnums.ProcessType.kElement2Quantity, null );
		cacheFloorData.Computed = true;
        return buildingData.addQuantityData(EElementCategory.kFloors, floorData);
	}

    protected int getFloorLayerPartIndex(Revit.ElementId elId)
    {
		// Returns 1, 2, 3 and so on for consecutive calls with the same element id, and restarts
		// at 1 when a different id arrives. For example, ids A, A, B, A give 1, 2, 1, 1.
		if (elId != mLayerIndexFloorId)
		{
            mLayerIndexParts = 0;
            mLayerIndexFloorId = elId;
		}

        int ret = ++mLayerIndexParts;
        mLayerIndexParts = ret;
        return ret;
    }

        // -------------------------
	// disposable implementation
	// -------------------------
	[HandleProcessCorruptedStateExceptions()]
	protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing) 
	{
		// Disposing releases the base resources first and then the subarea name map; the finally
		// block disposes the map even when the base Dispose throws. The finalizer path only
		// forwards to the base.
		if ( disposing == true )
		{
			try
			{
				base.Dispose( true );
			}
			finally
			{
				mSubareaNames.Dispose();
			}
		}
		else
		 base.Dispose( false );
	}
   }
}
