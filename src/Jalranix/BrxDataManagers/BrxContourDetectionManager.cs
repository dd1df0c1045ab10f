/*
 * Finds closed plan outlines formed by Revit walls, parts, columns, curtain systems and roofs, and
 * by chains of model or detail curves. The level-based methods share one pipeline: pick candidate
 * elements, project each to a 2D profile, keep its outer contour and move its rings into one
 * working profile. They then snap rings whose middle-curve ends lie within 0.2 of another ring,
 * drop invalid rings and unite the rest. Roofs enter only the level method, as a horizontal
 * section at the level bottom rather than a projection. The object returned by instance() keeps a
 * lazily built list of sorted level elevations, which getLevelRestrictions fills and the per-level
 * wall method clears at its end.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Autodesk.Revit;

using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxDataManagers
{
	public partial class BrxContourDetectionManager
	{
		/// <summary>
		/// Sorted elevations of every level, built on first use by getLevelRestrictions; null means
		/// not yet built. The per-level detectWallCountour sets it back to null when it finishes,
		/// so its next run reads the levels again.
		/// </summary>
		private List<double> mLevelHeightsCache;
		/// <summary>
		/// The single manager handed out by instance(); because it also holds the level cache
		/// above, every caller of instance() shares that cache.
		/// </summary>
		private static BrxContourDetectionManager mpInstance = null;

		public BrxContourDetectionManager()
		{
			mLevelHeightsCache = null;
		}

		/// <summary>
		/// Creates the manager on the first call and returns that same object on every later call.
		/// </summary>
		public static BrxContourDetectionManager instance()
		{
			if( mpInstance == null )
				mpInstance = new BrxContourDetectionManager();

			return mpInstance;
		}

		/// <summary>
		/// Builds the united plan contours of everything that crosses the height band between
		/// levelBottom and levelTop. detectedElements and detectedContours are cleared and
		/// refilled, and detectedElementsProfiles gets one projected profile per kept element.
		/// level is only checked for null: the band comes from the two ref values, which are read
		/// but never written. Returns kInvalidInput for a null list, contour profile or level,
		/// kFail when no iterator is returned, else kOk.
		/// </summary>
		public ResultStatus detectElementsCountoursOnLevel( Level level, ref double levelBottom, ref double levelTop, BrxAlgorithm algorithm, BrxElementIdArray detectedElements, List<BrxGeProfile> detectedElementsProfiles, BrxGeProfile detectedContours )
		{
			ResultStatus rs = ResultStatus.kFail;
			BrxGeProfile profile = null;
			BrxGeProfile profileConsolidated = new BrxGeProfile( );
			BrxGeProfile profileOfUniteContours = null;

			// Rings from curtain walls and curtain systems. Membership lets a ring, or the ring
			// nearest to it, be snapped in the later pass without the 0.0164 gap test that other
			// rings must pass.
			List<BrxGeRing> unitedContoursVoids = new List<BrxGeRing>( );

			Document doc = BrxContext.currentContext().document();
			
			// The null checks run in this order, so a null detectedContours returns after
			// detectedElements has already been cleared.
			if( detectedElements == null )
				return ResultStatus.kInvalidInput;

			detectedElements.clear( );
			if( detectedContours == null )
				return ResultStatus.kInvalidInput;

			detectedContours.removeAllRings();
			if( level == null )
				return ResultStatus.kInvalidInput;
			
			// These filters only feed the collector; the BrxUtil test inside the loop below
			// decides which elements are kept.
			ElementClassFilter filterWalls = new ElementClassFilter(typeof(Wall));
			ElementClassFilter filterNotParts = new ElementClassFilter(typeof(Part), true);
			ElementClassFilter filterNotFamilyInstance = new ElementClassFilter(typeof(FamilyInstance), true);
			ElementClassFilter filterNotCurtainSystem = new ElementClassFilter(typeof(CurtainSystem), true);
			ElementCategoryFilter filterColumns = new ElementCategoryFilter(BuiltInCategory.OST_Columns);
			ElementCategoryFilter filterStructuralColumns = new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns);
			LogicalAndFilter finalFilterColumns = new LogicalAndFilter(filterNotFamilyInstance, filterColumns);
			LogicalAndFilter finalFilterStructuralColumns = new LogicalAndFilter(filterNotFamilyInstance, filterStructuralColumns);
			LogicalOrFilter unitedFilter1 = new LogicalOrFilter(filterWalls, finalFilterColumns);
			LogicalOrFilter unitedFilter2 = new LogicalOrFilter(filterNotParts, unitedFilter1);
			LogicalOrFilter unitedFilter3 = new LogicalOrFilter(unitedFilter2, finalFilterStructuralColumns);
			LogicalOrFilter unitedFilter4 = new LogicalOrFilter(unitedFilter3, filterNotCurtainSystem);
			
			FilteredElementCollector fec = new FilteredElementCollector(BrxContext.currentContext().document());
			FilteredElementIterator iterator = fec.WherePasses(unitedFilter4).GetElementIterator();
			if( iterator == null )
			{
				rs = ResultStatus.kFail;
				return rs;
			}
			iterator.Reset();

			// The progress callback is advanced four times in this method, once before each major
			// stage, and only when an algorithm object is given.
			if( algorithm != null )
				algorithm.makeStep2();

			if( iterator.MoveNext( ) )
			{
				do
				{
					Element element = iterator.Current;
					if( element == null )
						continue;

					// Skips type definitions, so only placed instances are measured.
					if( element.GetType().IsSubclassOf(typeof(ElementType)) )
						continue;

					// Keeps walls that have not been split into parts, parts, columns or
					// structural columns, and curtain systems. A wall with parts is skipped
					// because its parts can pass the isPart test on their own.
					if( !( ( BrxUtil.isWall( element ) && !PartUtils.HasAssociatedParts( doc, element.Id ) ) || BrxUtil.isPart( element ) || BrxUtil.isColumnOrStructuralColumn( element ) || BrxUtil.isCurtainSystem( element ) ) )
						continue;

					BrxSolidConst solid = BrxBodyManager.instance().getSolidConst(element, 0);
					if( solid == null )
						continue;

					BrxBoundingBoxXYZ box = solid.BoundingBox;
					if( box == null )
						continue;

					// Keeps elements whose solid box overlaps the band shrunk by 0.2 at each end.
					// With levelBottom 0 and levelTop 10, a box with Max.Z 0.15 or Min.Z 9.9 is
					// dropped, while one spanning 0.3 to 9.7 is kept.
					if( box.Max.Z < levelBottom + 0.2 || box.Min.Z > levelTop - 0.2 )
						continue;
					
					detectedElements.Append(element);
				} while( iterator.MoveNext() );
			}

			// Elements to drop are collected here and removed from detectedElements only after the
			// loop, so the array being enumerated is not changed while it is walked.
			BrxElementIdArray wallsUnderPart = new BrxElementIdArray( );
			using( wallsUnderPart )
			{
				List<ElementId> references = null;
				foreach( Element element in detectedElements )
				{
					if( element.Category != null )
					{
						// For a wall, every referenced element that is a stacked wall is dropped.
						// When that element is in the stacked-wall category, its member walls are
						// dropped as well. The continue keeps walls out of the part test below.
						if( element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls )
						{
							references = null;
							BrxCacheManager.instance().getElementReferences( element, ref references );
							if( references == null )
								continue;

							foreach( ElementId reference in references )
							{
								Element refelem = doc.GetElement(reference);
								if( refelem == null )
									continue;

								if( BrxUtil.isElementStackedWall( refelem ) )
								{
									wallsUnderPart.Append(refelem);
									if( refelem.Category != null && refelem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StackedWalls )
									{
										using( ElementArray walls = new ElementArray( ) )
										{
											BrxCacheManager.instance().getStackedWallWalls( refelem, walls );
											wallsUnderPart.add( walls );
										}
									}
								}
							}
							continue;
						}
					}
					// An unmerged part cut from exactly one roof, floor or ceiling is dropped, so
					// slab and roof parts add no projected outline; roofs are added later as
					// sections.
					if( element.GetType() == typeof( Part ) && !PartUtils.IsMergedPart( element as Part ) )
					{
						using( BrxElementIdArray partOriginalIds = new BrxElementIdArray( ) )
						{
							BrxUtil.getPartOriginalElementIds( element as Part, partOriginalIds );
							if( partOriginalIds.Count != 1 )
								continue;

							if( partOriginalIds[0] == null )
								continue;

							if( partOriginalIds[0].Category == null )
								continue;

							if( !(partOriginalIds[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs ||
								partOriginalIds[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors ||
								partOriginalIds[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings) )
								continue;

							wallsUnderPart.Append( element );
						}
					}
				}

				foreach( Element element in wallsUnderPart )
					detectedElements.remove(element);
			}

			if( algorithm != null )
				algorithm.makeStep2();

			foreach( Element element in detectedElements )
			{
				// The arc-conversion flag on BrxGeRing is global. Its value is therefore saved,
				// forced on during projection for walls and for unmerged parts of a single wall,
				// and then restored, so later projections see the caller's setting.
				bool convertOtherTypesToArc = BrxGeRing.getConvertOtherTypesToArc();
				if( element.GetType() == typeof( Wall ) )
				{
					BrxGeRing.setConvertOtherTypesToArc( true );
				}
				else if( element.GetType() == typeof( Part ) && !PartUtils.IsMergedPart( element as Part ) )
				{
					using( BrxElementIdArray partOriginalIds = new BrxElementIdArray( ) )
					{
						BrxUtil.getPartOriginalElementIds( element as Part, partOriginalIds );
						if( partOriginalIds.Count == 1 && partOriginalIds[0] != null && partOriginalIds[0].GetType() == typeof( Wall ) )
							BrxGeRing.setConvertOtherTypesToArc( true );
					}
				}
				profile = BrxFullGeometryManager.instance().getProjectedProfile( element, true );
				BrxGeRing.setConvertOtherTypesToArc( convertOtherTypesToArc );

				// Added before the null checks, so this call appends exactly one entry per
				// element, in detectedElements order, nulls included.
				detectedElementsProfiles.Add( profile );
				if( profile == null )
					continue;

				profileOfUniteContours = profile.getOuterContour();
				if( profileOfUniteContours == null )
					continue;

				if( profileOfUniteContours.RingCount == 0 )
					continue;

				// The outer ring is forced to be solid so the later void comparisons treat it as
				// material.
				if( profileOfUniteContours[0].IsVoid )
					profileOfUniteContours[0].IsVoid = false;

				// A merged part with several loops keeps all of its profile's rings rather than
				// only the outer contour.
				if( profile.ringCount() > 1 && element.GetType() == typeof( Part ) && PartUtils.IsMergedPart( element as Part ) )
				{
					profileOfUniteContours.removeAllRings();
					profileOfUniteContours.addRingsFrom( profile );
				}

				profileOfUniteContours.joinCollinearSegments( false );
				
				// for walls, curtain systems and stacked walls
				bool isConsiderAsClosed = false;
				// Only curtain walls and curtain systems set isConsiderAsClosed; columns placed as
				// family instances keep the default false.
				if( element.GetType() == typeof(Wall) )
				{
					isConsiderAsClosed = false;
					Wall wall = element as Wall;

					if( wall != null && wall.WallType.Kind == WallKind.Curtain )
					{
						isConsiderAsClosed = true;
					}
				}
				else if( element.GetType() == typeof(FamilyInstance) )
				{
					if( element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns )
					{
						isConsiderAsClosed = false;
					}
					else if( element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns )
					{
						isConsiderAsClosed = false;
					}
				}
				else if( element.GetType() == typeof(CurtainSystem) )
				{
					isConsiderAsClosed = true;
				}
				if( isConsiderAsClosed )
				{
					for( int i = 0; i < profileOfUniteContours.RingCount; i++ )
						unitedContoursVoids.Add( profileOfUniteContours[i] );
				}

				// Moves this element's rings into the working profile that the snapping pass
				// reads.
				profileConsolidated.transferRingsFrom( ref profileOfUniteContours );
			}

			// for roofs
			iterator = fec.WherePasses( new ElementCategoryFilter( BuiltInCategory.OST_Roofs ) ).GetElementIterator();
			if( iterator.MoveNext( ) )
			{
				do
				{
					Element element = iterator.Current;
					if( element == null )
						continue;

					if( element.GetType().IsSubclassOf(typeof(ElementType)) )
						continue;

					if( !BrxUtil.isRoof( element ) )
						continue;

					BrxSolid solid = BrxBodyManager.instance().getSolid(element, 0);
					if( solid == null )
						continue;

					BrxBoundingBoxXYZ box = solid.BoundingBox;
					if( box == null )
						continue;

					if( box.Max.Z < levelBottom + 0.2 || box.Min.Z > levelTop - 0.2 )
						continue;

					profile = null;
					solid.elevationSectionProfile( levelBottom, ref profile );
					if( profile == null )
						continue;

					profileConsolidated.transferRingsFrom( ref profile );
				} while( iterator.MoveNext() );
			}

			// Merges collinear segments once all element and roof rings are gathered, before the
			// snapping pass.
			profileConsolidated.joinCollinearSegments( false );


			if( algorithm != null )
				algorithm.makeStep2();

			// Snapping pass: for each ring, each end of its middle curve looks for the nearest
			// other ring within 0.2, giving one candidate per end. Rings are changed in place, so
			// rings visited later already see earlier stretches. Example: if the start point is
			// 0.1 from ring B and 0.15 from ring C, B becomes closestRingStart; a ring 0.25 away
			// is never chosen.
			for( int i = 0; i < profileConsolidated.RingCount; i++ )
			{
				BrxGeRing contour = profileConsolidated[i];
				if( contour == null )
					continue;

				BrxGeRing closestRing = null, closestRingStart = null;
				Curve contourMiddle = contour.getMiddleCurve();
				if( contourMiddle == null || !contourMiddle.IsBound )
					continue;

				XYZ pntStart = contourMiddle.GetEndPoint(0);
				XYZ pntEnd = contourMiddle.GetEndPoint(1);

				double min1Start = double.MaxValue;
				double min1 = double.MaxValue;

				for( int j = 0; j < profileConsolidated.RingCount; j++ )
				{
					if( i == j )
						continue;

					BrxGeRing contourTest = profileConsolidated[j];
					if( contourTest == null )
						continue;

					double dist = contourTest.distanceFromPointToRing(pntStart);
					if( BrxUtilDb.compare(System.Math.Abs(dist), 0.2) == CompareStatus.kSmaller && BrxUtilDb.compare(dist, min1Start) == CompareStatus.kSmaller )
					{
						closestRingStart = contourTest;
						min1Start = dist;
					}

					dist = contourTest.distanceFromPointToRing(pntEnd);
					if( BrxUtilDb.compare(System.Math.Abs(dist), 0.2) == CompareStatus.kSmaller && BrxUtilDb.compare(dist, min1) == CompareStatus.kSmaller )
					{
						closestRing = contourTest;
						min1 = dist;
					}
				}

				bool isVoid = unitedContoursVoids.Contains(contour);

				if( closestRingStart != null )
				{
					bool isVoidMin = unitedContoursVoids.Contains(closestRingStart);
					// A candidate is joined only when either ring is a curtain ring or the rings
					// are closer than 0.0164. The trial union then decides. One ring means they
					// already merge, so nothing is stretched. Two rings with equal void flags mean
					// separate pieces, so the contour is stretched to meet the neighbour. Two
					// rings with different flags are left alone, and any other count stretches.
					if( isVoid || isVoidMin || contour.distanceTo(closestRingStart) < 0.0164 )
					{
						List<BrxGeRing> unitedContour = contour.unionWith(closestRingStart);
						if( unitedContour.Count == 2 )
						{
							if( unitedContour[0].IsVoid == unitedContour[1].IsVoid )
								contour.stretchToRing(closestRingStart);
						}
						else if( unitedContour.Count != 1 )
						{
							contour.stretchToRing(closestRingStart);
						}
					}
				}
				if( closestRing != null )
				{
					bool isVoidMin = unitedContoursVoids.Contains(closestRing);
					// Same rule for the ring nearest the end point, so both ends can stretch the
					// same contour.
					if( isVoid || isVoidMin || contour.distanceTo(closestRing) < 0.0164 )
					{
						List<BrxGeRing> unitedContour = contour.unionWith(closestRing);
						if( unitedContour.Count == 2 )
						{
							if( unitedContour[0].IsVoid == unitedContour[1].IsVoid )
								contour.stretchToRing(closestRing);
						}
						else if( unitedContour.Count != 1 )
						{
							contour.stretchToRing(closestRing);
						}
					}
				}
			}

			if( algorithm != null )
				algorithm.makeStep2();

			// Walks backwards so that removing a ring does not shift the indices still to be
			// checked.
			for( int i = profileConsolidated.RingCount - 1; i >= 0; i-- )
			{
				if( !profileConsolidated[i].isValidRing() )
					profileConsolidated.removeRingAt(i);
			}

			// Unites the remaining rings, then moves them into the caller's profile.
			profileConsolidated.uniteAllRings( false );

			detectedContours.transferRingsFrom( ref profileConsolidated );
			detectedContours.joinCollinearSegments( false );

			rs = ResultStatus.kOk;
			return rs;
		}

		/// <summary>
		/// Runs the per-level detection for every level whose band the wall's solid box overlaps,
		/// with bAddDetectedElements true, so found elements go into detectedElements. Each
		/// per-level status and ring is discarded. After the input checks, the method returns kOk
		/// whatever the per-level calls report.
		/// </summary>
		public ResultStatus detectWallCountour( Element initialWall, ElementArray detectedWalls, BrxElementIdArray detectedElements )
		{
			if( initialWall == null )
				return ResultStatus.kInvalidInput;

			BrxSolidConst initialSolid = BrxBodyManager.instance().getSolidConst(initialWall, 0);
			if( initialSolid == null )
				return ResultStatus.kInvalidInput;

			BrxBoundingBoxXYZ initialWallBBox = initialSolid.BoundingBox;
			if( initialWallBBox == null )
				return ResultStatus.kInvalidInput;

			Level foundLevel = null;
			using( BrxElementIdArray levels = new BrxElementIdArray( ) )
			{
				BrxCacheManager.instance();
				BrxCacheManager.getElementsByClass( typeof( Level ), true, false, levels );

				List<double> levelsElevations = new List<double>();
				foreach( Element level in levels )
				{
					Level revitLevel = level as Level;
					if( revitLevel != null )
						levelsElevations.Add(revitLevel.Elevation);
				}
				// Sorted so that the entry after a level's elevation is the next higher one.
				levelsElevations.Sort();

				BrxGeRing ring = null;
				foreach( Element level in levels )
				{
					foundLevel = level as Level;
					if( foundLevel == null )
						continue;

					double topLevelZ = foundLevel.Elevation;
					double bottomLevelZ = double.MaxValue;

					int numLevels = levelsElevations.Count;

					// Band for this level: topLevelZ holds its own elevation and bottomLevelZ the
					// next higher one. For elevations 0, 12 and 24, the level at 12 gets 12 to 24
					// and the level at 0 gets -100 to 12. The level at 24 gets 24 to 124 because
					// the loop ends without a match. With a single level, both extensions apply.
					int i = 0;
					for( ; i < numLevels - 1; i++ )
					{
						if( System.Math.Abs(levelsElevations[i] - topLevelZ) < 0.000001 )
						{
							bottomLevelZ = levelsElevations[i+1];
							break;
						}
					}
					if( i == numLevels - 1 )
						bottomLevelZ = topLevelZ + 100;

					if( i == 0 )
						topLevelZ = topLevelZ - 100;

					// Skips levels whose band the wall box does not overlap, with a 0.000001
					// tolerance.
					if( initialWallBBox.Max.Z < topLevelZ + 0.000001 )
						continue;

					if( initialWallBBox.Min.Z > bottomLevelZ - 0.000001 )
						continue;

					detectWallCountour( initialWall, foundLevel, true, detectedWalls, detectedElements, ref ring );
				}
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Finds the smallest closed plan ring around initialWall on one level. The ring is built
		/// from initialWall and every wall, part, column and curtain system whose box cuts that
		/// level's band. On success, detectedContour holds that ring. Then either initialWall is
		/// appended to detectedWalls (when bAddDetectedElements is false) or the elements touching
		/// the ring go into detectedElements. Returns kFail when no enclosed ring is found.
		/// </summary>
		public ResultStatus detectWallCountour( Element initialWall, Level level, [MarshalAs( UnmanagedType.U1 )]bool bAddDetectedElements, ElementArray detectedWalls, BrxElementIdArray detectedElements, ref BrxGeRing detectedContour )
		{
			ResultStatus result = ResultStatus.kFail;
			if( initialWall == null )
				return ResultStatus.kInvalidInput;

			if( level == null )
				return ResultStatus.kInvalidInput;

			BrxGeProfile profile = null;

			using( ElementArray filteredElements = new ElementArray() )
			{
				Document doc = BrxContext.currentContext().document();

				// Set when a curtain system has a projected area above 0.000001, or when a merged
				// part projects to more than one ring; it enables the open-contour fallback at the
				// end.
				bool hasOpenCurtainSystemCountours = false;
				if( initialWall.GetType() == typeof( CurtainSystem ) )
				{
					profile = BrxFullGeometryManager.instance().getProjectedProfileOfCurtainSystem( initialWall );
				}
				if( profile != null && profile.Area > 0.000001 )
				{
					hasOpenCurtainSystemCountours = true;
				}

				double initialWallZMin = 0;
				// Once the input checks pass, detectedContour is cleared here, so every later
				// failure leaves it null.
				detectedContour = null;

				// initialWallZMin goes by ref into this projection and into every later projection
				// below.
				profile = BrxFullGeometryManager.instance().getProjectedProfile( initialWall, true, null, ref initialWallZMin, true );
				// If it's part and has multiloops, then we show, that there are undetected path(s)
				// This fixes detection of multistory window
				if( initialWall.GetType() == typeof( Part ) && PartUtils.IsMergedPart( initialWall as Part ) )
					hasOpenCurtainSystemCountours |= profile != null && profile.ringCount() > 1;

				if( profile == null )
					return ResultStatus.kFail;

				// The wall's profile can't contain voids

				BrxGeProfile tmpProfile = profile.getOuterContour();
				if( tmpProfile == null )
					return ResultStatus.kFail;

				if( tmpProfile[0].IsVoid )
					tmpProfile[0].IsVoid = false;

				List<BrxGeRing> unitedContoursVoids = new List<BrxGeRing>( );
				// For a curtain system, every ring after the first in its outer contour counts as
				// a curtain ring for the snapping rule.
				if( initialWall.GetType() == typeof( CurtainSystem ) )
				{
					for( int i = 1; i < tmpProfile.RingCount; i++ )
						unitedContoursVoids.Add( tmpProfile[i] );
				}

				// Taken from the initial element's full profile; the final ring must contain this
				// point.
				UV testPoint = profile.pointInsideProfile();

				// When a progress dialog is open, it is stepped four times in this method, once
				// before each stage.
				if( BrxUiManager.instance().getCurrentProgressDialog() != null )
					BrxUiManager.instance().ProgressDialogPerfomStep( false );

				ElementClassFilter filterWalls = new ElementClassFilter(typeof(Wall));
				ElementClassFilter filterNotParts = new ElementClassFilter(typeof(Part), true);
				ElementClassFilter filterNotFamilyInstance = new ElementClassFilter(typeof(FamilyInstance), true);
				ElementClassFilter filterNotCurtainSystem = new ElementClassFilter(typeof(CurtainSystem), true);
				ElementCategoryFilter filterColumns = new ElementCategoryFilter(BuiltInCategory.OST_Columns);
				ElementCategoryFilter filterStructuralColumns = new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns);
				LogicalAndFilter finalFilterColumns = new LogicalAndFilter(filterNotFamilyInstance, filterColumns);
				LogicalAndFilter finalFilterStructuralColumns = new LogicalAndFilter(filterNotFamilyInstance, filterStructuralColumns);
				LogicalOrFilter unitedFilter1 = new LogicalOrFilter(filterWalls, finalFilterColumns);
				LogicalOrFilter unitedFilter2 = new LogicalOrFilter(filterNotParts, unitedFilter1);
				LogicalOrFilter unitedFilter3 = new LogicalOrFilter(unitedFilter2, finalFilterStructuralColumns);
				LogicalOrFilter unitedFilter4 = new LogicalOrFilter(unitedFilter3, filterNotCurtainSystem);

				FilteredElementCollector fec = new FilteredElementCollector(BrxContext.currentContext().document());
				FilteredElementIterator iterator = fec.WherePasses(unitedFilter4).GetElementIterator();
				if( iterator == null )
				{
					result = ResultStatus.kFail;
					return result;
				}
				// The initial element goes first. The loop below skips it by id, since its profile
				// is already the working profile and the first entry of processedProfiles.
				filteredElements.Append(initialWall);

				iterator.Reset();
				if( iterator.MoveNext() )
				{
					do
					{
						Element element = iterator.Current;
						if( element == null )
							continue;

						if( element.GetType().IsSubclassOf(typeof(ElementType)) )
							continue;

						if( element.Id.Equals( initialWall.Id ) )
							continue;

						if( !( ( BrxUtil.isWall( element ) && !PartUtils.HasAssociatedParts( doc, element.Id ) ) || BrxUtil.isPart( element ) || BrxUtil.isColumnOrStructuralColumn( element ) || BrxUtil.isCurtainSystem( element ) ) )
							continue;

						// elementCutsLevel tests the element's box in a temporary 3D view against
						// the band from this level up to the next one.
						if( elementCutsLevel( element, level ) )
							filteredElements.Append(element);
					} while( iterator.MoveNext() );
				}

				if( BrxUiManager.instance().getCurrentProgressDialog() != null )
					BrxUiManager.instance().ProgressDialogPerfomStep(false);

				// processedProfiles mirrors filteredElements by index: entry 0 is the initial
				// profile, and each later element adds one entry, nulls included.
				List<BrxGeProfile> processedProfiles = new List<BrxGeProfile>();
				processedProfiles.Add( profile );

				foreach( Element element in filteredElements )
				{
					if( element.Id.Equals( initialWall.Id ) )
						continue;

					profile = BrxFullGeometryManager.instance().getProjectedProfile( element, true, null, ref initialWallZMin, true );
					processedProfiles.Add( profile );

					if( profile == null )
						continue;

					BrxGeProfile profile2 = profile.getOuterContour();
					if( profile2 == null )
						continue;

					if( profile2.RingCount == 0 )
						continue;

					if( profile2[0].IsVoid )
						profile2[0].IsVoid = false;

					profile2.joinCollinearSegments(false);

					bool isConsiderAsClosed = false;

					// for walls, curtain systems and stacked walls
					if( element.GetType() == typeof(Wall) )
					{
						isConsiderAsClosed = false;
						Wall wall = element as Wall;

						if( wall != null && wall.WallType.Kind == WallKind.Curtain )
						{
							isConsiderAsClosed = true;
						}
					}
					else if( element.GetType() == typeof(FamilyInstance) )
					{
						if( element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns )
						{
							isConsiderAsClosed = false;
						}
						else if( element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns )
						{
							isConsiderAsClosed = false;
						}
					}
					else if( element.GetType() == typeof(CurtainSystem) )
					{
						isConsiderAsClosed = true;
					}
					if( isConsiderAsClosed )
					{
						for( int i = 0; i < profile2.RingCount; i++ )
							unitedContoursVoids.Add( profile2[i] );
					}

					tmpProfile.transferRingsFrom(ref profile2);
				}

				tmpProfile.joinCollinearSegments(false);

				if (BrxUiManager.instance().getCurrentProgressDialog() != null)
					BrxUiManager.instance().ProgressDialogPerfomStep(false);

				// Same snapping pass as in detectElementsCountoursOnLevel: find the nearest ring
				// within 0.2 of each middle-curve end, join when either ring is a curtain ring or
				// the gap is under 0.0164, and let the trial union decide whether to stretch.
				for (int i = 0; i < tmpProfile.RingCount; i++)
				{
					BrxGeRing contour = tmpProfile[i];
					if (contour == null)
						continue;

					BrxGeRing closestRing = null, closestRingStart = null;
					Curve contourMiddle = contour.getMiddleCurve();
					if (contourMiddle == null || !contourMiddle.IsBound)
						continue;

					XYZ pntStart = contourMiddle.GetEndPoint(0);
					XYZ pntEnd = contourMiddle.GetEndPoint(1);

					double min1Start = double.MaxValue;
					double min1 = double.MaxValue;

					for ( int j = 0; j < tmpProfile.RingCount; j++)
					{
						if( i == j )
							continue;

						BrxGeRing contourTest = tmpProfile[j];
						if( contourTest == null )
							continue;

						double dist = contourTest.distanceFromPointToRing(pntStart);
						if (BrxUtilDb.compare(System.Math.Abs(dist), 0.2) == CompareStatus.kSmaller && BrxUtilDb.compare(dist, min1Start) == CompareStatus.kSmaller)
						{
							closestRingStart = contourTest;
							min1Start = dist;
						}

						dist = contourTest.distanceFromPointToRing(pntEnd);
						if (BrxUtilDb.compare(System.Math.Abs(dist), 0.2) == CompareStatus.kSmaller && BrxUtilDb.compare(dist, min1) == CompareStatus.kSmaller)
						{
							closestRing = contourTest;
							min1 = dist;
						}
					}

					bool isVoid = unitedContoursVoids.Contains(contour);

					if( closestRingStart != null )
					{
						bool isVoidMin = unitedContoursVoids.Contains(closestRingStart);
						if( isVoid || isVoidMin || contour.distanceTo( closestRingStart ) < 0.0164 )
						{
							List<BrxGeRing> unitedContour = contour.unionWith(closestRingStart);
							if( unitedContour.Count == 2 )
							{
								if( unitedContour[0].IsVoid == unitedContour[1].IsVoid )
									contour.stretchToRing(closestRingStart);
							}
							else if( unitedContour.Count != 1 )
							{
								contour.stretchToRing(closestRingStart);
							}
						}
					}
					if (closestRing != null)
					{
						bool isVoidMin = unitedContoursVoids.Contains(closestRing);
						if( isVoid || isVoidMin || contour.distanceTo( closestRing ) < 0.0164 )
						{
							List<BrxGeRing> unitedContour = contour.unionWith(closestRing);
							if( unitedContour.Count == 2 )
							{
								if( unitedContour[0].IsVoid == unitedContour[1].IsVoid )
									contour.stretchToRing(closestRing);
							}
							else if( unitedContour.Count != 1 )
							{
								contour.stretchToRing(closestRing);
							}
						}
					}
				}

				// Removes invalid rings back to front so the indices stay valid.
				for( int ringIndex = tmpProfile.RingCount - 1; ringIndex >= 0; ringIndex-- )
				{
					if( !tmpProfile[ringIndex].isValidRing() )
						tmpProfile.removeRingAt(ringIndex);
				}

				tmpProfile.uniteAllRings( false );

				if( BrxUiManager.instance().getCurrentProgressDialog() != null )
					BrxUiManager.instance().ProgressDialogPerfomStep(false);

				// Picks the smallest solid ring that contains testPoint. If solid rings of area 50
				// and 20 both contain it, the one of area 20 wins.
				BrxGeRing ringFinal = null;
				for( int ringIndex = 0; ringIndex < tmpProfile.RingCount; ringIndex++ )
				{
					var crtRing = tmpProfile[ringIndex];
					if( !crtRing.IsVoid && crtRing.isPointInsideRing(testPoint) )
					{
						if( null == ringFinal )
							ringFinal = crtRing;
						else if( crtRing.Area < ringFinal.Area )
							ringFinal = crtRing;
					}
				}


				if( ringFinal != null )
				{
					// The ring is accepted only if some void ring lies inside it, and the first
					// such void ends the search. Without one, result stays kFail unless the
					// fallback below applies.
					for( int ringIndex = 0; ringIndex < tmpProfile.RingCount; ringIndex++ )
					{
						if( tmpProfile[ringIndex].IsVoid && tmpProfile[ringIndex].isInsideOf(ringFinal) )
						{
							detectedContour = ringFinal;

							if( !bAddDetectedElements )
							{
								detectedWalls.Append(initialWall);
							}
							else
							{
								// Reduces the working profile to the found ring alone, so
								// getElementsTouchingProfile tests elements against it and nothing
								// else.
								tmpProfile.removeAllRings();
								tmpProfile.addRing(detectedContour);
								getElementsTouchingProfile(filteredElements, processedProfiles, tmpProfile, detectedElements);
							}

							result = ResultStatus.kOk;
							break;
						}
					}
				}
				// for detecting open curtain system's contour
				if( hasOpenCurtainSystemCountours && detectedElements.Size == 0 && detectedWalls.Size == 0 && processedProfiles.Count > 0 )
				{
					// Reached only when neither output list received anything; the contour is then
					// the first ring of the initial element's own profile.
					detectedContour = processedProfiles[0][0];

					if( !bAddDetectedElements )
					{
						detectedWalls.Append(initialWall);
					}
					else
					{
						tmpProfile.removeAllRings();
						tmpProfile.addRing(detectedContour);
						getElementsTouchingProfile(filteredElements, processedProfiles, tmpProfile, detectedElements);
					}

					result = ResultStatus.kOk;
				}

				mLevelHeightsCache = null;
			}
			return result;
		}

		/// <summary>
		/// Stretches each ring of the curtain system's projected profile toward its two nearest
		/// other rings, measured by distanceTo, then returns the first ring of the resulting outer
		/// contour. detectedContour is left unchanged when the projection is null or the outer
		/// contour has no rings.
		/// </summary>
		public ResultStatus detectCurtainSystemCountour( CurtainSystem curtainSystem, ref BrxGeRing detectedContour )
		{
			ResultStatus rs = ResultStatus.kFail;
			BrxGeProfile profile = BrxFullGeometryManager.instance().getProjectedProfile( curtainSystem, true );
			if( profile == null )
				return ResultStatus.kFail;

			for( int i = 0; i < profile.RingCount; i++ )
			{
				BrxGeRing ring = profile[i];
				if( ring == null )
					continue;

				BrxGeRing neighbourRing1 = null, neighbourRing2 = null;
				double dist;
				double minDist1 = double.MaxValue, minDist2 = double.MaxValue;


				for( int j = 0; j < profile.RingCount; j++ )
				{
					if( i == j )
						continue;

					BrxGeRing ring2 = profile[j];
					if( ring2 == null )
						continue;

					dist = ring.distanceTo(ring2);
					// Keeps the two smallest distances. For distances 5 then 3, the first sets
					// neighbourRing1 at 5; the second demotes that ring to neighbourRing2 and
					// takes its place at 3. The minDist1 < minDist2 test stops the MaxValue
					// placeholder from being demoted on the first hit.
					if( dist < minDist1 )
					{
						if( minDist1 < minDist2 )
						{
							neighbourRing2 = neighbourRing1;
							minDist2 = minDist1;
						}
						neighbourRing1 = ring2;
						minDist1 = dist;

					}
					else if( dist < minDist2 )
					{
						neighbourRing2 = ring2;
						minDist2 = dist;
					}
				}

				ring.stretchToRing(neighbourRing1);
				ring.stretchToRing(neighbourRing2);
			}

			BrxGeProfile profileOut = profile.getOuterContour();
			if( profileOut != null && profileOut.RingCount > 0 )
			{
				detectedContour = profileOut[0];
				rs = ResultStatus.kOk;
			}
			return rs;
		}

		/// <summary>
		/// Collects every allowed curve joined to initialCurve, directly or through other curves,
		/// builds a profile from them and succeeds only if its first ring is closed. Model curves
		/// accept model lines and arcs, and detail curves accept detail lines and arcs; anything
		/// else returns kNotImplementable. On success only initialCurve, not the whole chain, is
		/// appended to detectedCurves.
		/// </summary>
		public ResultStatus detectCurveCountour( Element initialCurve, ElementArray detectedCurves, ref BrxGeRing detectedContour, BrxIContourDetection iContourDetection )
		{
			ResultStatus rs = ResultStatus.kFail;

			List<System.Type> allowedTypes = new List<System.Type>( );
			if( initialCurve.GetType().IsSubclassOf( typeof( ModelCurve ) ) )
			{
				allowedTypes.Add( typeof( ModelLine ) );
				allowedTypes.Add( typeof( ModelArc ) );
			}
			else if( initialCurve.GetType().IsSubclassOf( typeof( DetailCurve ) ) )
			{
				allowedTypes.Add( typeof( DetailLine ) );
				allowedTypes.Add( typeof( DetailArc ) );
			}
			if( allowedTypes.Count == 0 )
				return ResultStatus.kNotImplementable;

			List<Element> elements = new List<Element>();

			elements.Add(initialCurve);
			recursiveFindJoinedElements(allowedTypes, initialCurve, elements, iContourDetection);

			CurveArray curvesForCountour = new CurveArray( );
			foreach( Element elm in elements )
			{
				Curve elmCurve = getGeometryCurveFor2DEngine(elm);
				if( elmCurve == null )
					continue;

				curvesForCountour.Append( elmCurve );
			}

			BrxGeProfile tmpPr = BrxGeProfile.createFromCurves( curvesForCountour, true );
			if( tmpPr != null && tmpPr.RingCount > 0 && tmpPr[0].isClosed() )
			{
				detectedContour = tmpPr[0];
				detectedCurves.Append( initialCurve );
				rs = ResultStatus.kOk;
			}
			return rs;
		}

		/// <summary>
		/// Builds one profile from all the given model or detail curves and reports each ring that
		/// is both closed and valid. For each such ring, it appends the ring to detectedContours
		/// and, at the same position in detectedCurves, the elements whose curve is collinear with
		/// and overlaps that ring. Returns kFail if no profile is built, kInvalidData if no ring
		/// qualifies, else kOk.
		/// </summary>
		public ResultStatus filterCurveCountours( ElementArray allCurves, List<ElementArray> detectedCurves, List<BrxGeRing> detectedContours )
		{
			ResultStatus status = ResultStatus.kInvalidData;

			CurveArray curves = new CurveArray();
			foreach(Element element in allCurves)
			{
				if( element == null )
					continue;

				Curve curve = getGeometryCurveFor2DEngine(element);
				if( curve == null )
					continue;

				curves.Append(curve);
			}

			BrxGeProfile tmpPr = BrxGeProfile.createFromCurves( curves, false );
			if( tmpPr == null )
				return ResultStatus.kFail;

			for( int i = 0; i < tmpPr.RingCount; i++ )
			{
				if( tmpPr[i].isClosed() && tmpPr[i].isValidRing() )
				{
					detectedContours.Add( tmpPr[i] );

					status = ResultStatus.kOk;

					ElementArray tmpArr = new ElementArray(  );
					foreach( Element el in allCurves )
					{
						// Curves are rebuilt from the elements for every qualifying ring, so the
						// work grows with rings times curves.
						Curve curve = getGeometryCurveFor2DEngine(el);
						if( curve == null )
							continue;

						if( tmpPr[i].isCurveCollinearAndOverlapping(curve) )
							tmpArr.Append(el);
					}

					detectedCurves.Add( tmpArr );
				}
			}

			return status;
		}

		/// <summary>
		/// Adds element, then every allowed curve reachable from it through end joins.
		/// </summary>
		public ResultStatus getJoinedElements(List<System.Type> allowedTypes, Element element, List<Element> joinedElements, BrxIContourDetection iContourDetection)
		{
			joinedElements.Add( element );
			recursiveFindJoinedElements(allowedTypes, element, joinedElements, iContourDetection);

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Depth-first walk over the elements joined at both ends of checkedElement's location
		/// curve. A joined element is added and walked in turn only if its exact type is allowed
		/// and the detection interface does not mark it as a representation line or group member.
		/// It must also have no id already in the list, and that check keeps a closed loop of
		/// curves from recursing forever. Returns early, adding nothing, when the location is not
		/// exactly a LocationCurve or iContourDetection is null.
		/// </summary>
		private ResultStatus recursiveFindJoinedElements(List<System.Type> allowedTypes, Element checkedElement, List<Element> elements, BrxIContourDetection iContourDetection)
		{
			if( checkedElement.Location.GetType() != typeof(LocationCurve) )
				return ResultStatus.kNotThatKindOfElement;

			LocationCurve lc = checkedElement.Location as LocationCurve;
			if( lc == null )
				return ResultStatus.kNotThatKindOfElement;

			if( iContourDetection == null )
				return ResultStatus.kInvalidInput;

			foreach( Element element in lc.get_ElementsAtJoin(0) )
			{
				if( !allowedTypes.Contains(element.GetType()) )
					continue;

				if( iContourDetection.isRepresentationLineOrPartOfRepresentationGroup( element ) )
					continue;

				bool found = true;
				foreach( Element e in elements )
				{
					if( e.Id.IntegerValue == element.Id.IntegerValue )
					{
						found = false;
						break;
					}
				}
				if( found )
				{
					elements.Add(element);
					recursiveFindJoinedElements(allowedTypes, element, elements, iContourDetection);
				}
			}
			foreach( Element element in lc.get_ElementsAtJoin(1) )
			{
				if( !allowedTypes.Contains(element.GetType()) )
					continue;

				if( iContourDetection.isRepresentationLineOrPartOfRepresentationGroup( element ) )
					continue;

				bool found = true;
				foreach( Element e in elements )
				{
					if( e.Id.IntegerValue == element.Id.IntegerValue )
					{
						found = false;
						break;
					}
				}
				if( found )
				{
					elements.Add(element);
					recursiveFindJoinedElements(allowedTypes, element, elements, iContourDetection);
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// True when the element's box in a temporary 3D view overlaps the band from the level's
		/// elevation to the next higher level, with a 0.000001 tolerance. With levels at 0 and 12,
		/// level 0 gives the band 0 to 12, and a box from 11.5 to 20 cuts it. Returns false when no
		/// view or no box is available.
		/// </summary>
		private bool elementCutsLevel( Element elem, Level level )
		{
			double z2 = 0;
			double z1 = 0;
			getLevelRestrictions( level, ref z1, ref z2 );

			View view = null;

			view = null;
			if( BrxViewsManager.instance().getTemporary3DView( ref view ) == ResultStatus.kOk && view != null )
			{
				BoundingBoxXYZ bbox = elem.get_BoundingBox(view);
				if( bbox == null )
					return false;

				if( bbox.Max.Z < z1 + 0.000001 )
					return false;

				if( bbox.Min.Z > z2 - 0.000001 )
					return false;

				return true;
			}
			return false;
		}
		/// <summary>
		/// Sets h1 to the level's elevation and h2 to the next higher elevation in the cache,
		/// building and sorting the cache on first use. For the highest level, or an elevation not
		/// in the list, h2 becomes double.MaxValue. With an empty cache neither branch assigns h2,
		/// so the caller's value is kept.
		/// </summary>
		private void getLevelRestrictions( Level level, ref double h1, ref double h2 )
		{
			h1 = level.Elevation;
			if (mLevelHeightsCache == null)
			{
				mLevelHeightsCache = new List<double>();
				using( BrxElementIdArray levels = new BrxElementIdArray( ) )
				{
					BrxCacheManager.instance();
					BrxCacheManager.getElementsByClass( typeof( Level ), true, false, levels );

					foreach( Element levelElement in levels )
					{
						Level revitLevel = levelElement as Level;
						if( revitLevel != null )
							mLevelHeightsCache.Add( revitLevel.Elevation );
					}
					mLevelHeightsCache.Sort();
				}
			}

			int numLevels = mLevelHeightsCache.Count;

		    int i = 0;
			for (; i < numLevels - 1; i++)
			{
				if (System.Math.Abs(mLevelHeightsCache[i] - h1) < 0.000001)
				{
					h2 = mLevelHeightsCache[i + 1];
					break;
				}
			}
			if( i == numLevels - 1 )
				h2 = double.MaxValue;
		}

		/// <summary>
		/// Returns the geometry curve of a model or detail curve, or null for any other element.
		/// Curves with no sketch plane, or whose plane normal is parallel to world Z, come back
		/// unchanged. Others are rotated about the origin by the angle between Z and the normal,
		/// around the axis given by their cross product. A plane with its normal along X, for
		/// example, gives a quarter-turn about Y.
		/// </summary>
		private Curve getGeometryCurveFor2DEngine(Element el)
		{
			if( !( el.GetType().IsSubclassOf( typeof( ModelCurve ) ) || el.GetType().IsSubclassOf( typeof( DetailCurve ) ) ) )
				return null;

			CurveElement curveElement = el as CurveElement;
			if( curveElement == null )
				return null;

			Curve returnCurve = curveElement.GeometryCurve;
			if( returnCurve == null )
				return null;

			SketchPlane sketchPlane = curveElement.SketchPlane;
			Plane plane;
			if( sketchPlane != null )
				plane = sketchPlane.GetPlane();
			else
				plane = null;

			if( plane == null )
				return returnCurve;

			double angle = XYZ.BasisZ.AngleTo( plane.Normal );
			if( BrxUtilDb.compare(angle, 0.0) == CompareStatus.kEquals || BrxUtilDb.compare(angle, System.Math.PI) == CompareStatus.kEquals )
			{
				return returnCurve;
			}
			Transform loc = Transform.CreateRotationAtPoint( XYZ.BasisZ.CrossProduct( plane.Normal ), angle, XYZ.Zero );
			return returnCurve.CreateTransformed( loc );
		}
	}
}
