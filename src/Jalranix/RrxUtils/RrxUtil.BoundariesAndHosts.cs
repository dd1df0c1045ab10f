/*
 * Helpers for a Revit document held by the current context: resolving boundary segments to their
 * bounding elements, classifying elements by category and type, measuring heights, finding hosts
 * and related elements, and handling transactions. Most helpers read the document through
 * RrxContext.currentContext() and look elements up with GetElement or RrxElementId.getElement.
 * getRelatedElements calls findHostForElement for walls and calls itself, using the passed
 * RrxElementIdArray as its visited set. transactionComitAndNew and transactionComit share the
 * active command's Transaction slot: the first commits it and installs a new transaction, the
 * second commits it and clears it.
 */
using System;
using System.Collections.Generic;
using Jalranix.RrxEnums;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxGeometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Jalranix.RrxParameters;
using Jalranix.RrxApplication;
using System.Windows;

namespace Jalranix.RrxUtils
{
    public partial class RrxUtil : RrxUtilDb
    {
        /// <summary>
        /// Finds the element bounding a room-style boundary segment. If the segment's own ElementId
        /// resolves, that element is returned with kOk. Otherwise the segment is located in the
        /// boundary list by curve equality, and the list is walked forward and then backward to the
        /// nearest Wall segment whose turn angle qualifies. The status is kNotFound, or
        /// kInvalidInput from the backward pass, even when segmentElement was filled, so callers
        /// must read segmentElement as well as the status.
        /// </summary>
        public static ResultStatus getBoundarySegmentElement( BoundarySegment segment, IList<BoundarySegment> boundary, ref Element segmentElement )
        {
            Document doc = RrxContext.currentContext().document();
            if ( null == doc )
                return ResultStatus.kInvalidInput;
            if ( null == segment )
                return ResultStatus.kInvalidInput;
            Element element = RrxContext.currentContext().document().GetElement( segment.ElementId );
            // The out value is overwritten first, so it becomes null when the segment's id does
            // not resolve.
            segmentElement = element;
            if ( null == element )
            {
                Curve segmentCurve = segment.GetCurve();
                if ( null == segmentCurve )
                    return ResultStatus.kInvalidInput;
                if ( null == boundary )
                    return ResultStatus.kInvalidInput;
                // An unbound curve has no end points, so no chord direction can be formed.
                if ( false == segmentCurve.IsBound )
                    return ResultStatus.kNotFound;
                // Chord from start to end, compared below with each neighbour wall's start
                // tangent.
                XYZ segmentDir = ( segmentCurve.GetEndPoint( 1 ) - segmentCurve.GetEndPoint( 0 ) );
                BoundarySegment segmentOnBoundary = null;
                int i = 0;
                int count = boundary.Count;
                for ( ; i < count; i++ )
                {
                    segmentOnBoundary = boundary[i];
                    if ( null == segmentOnBoundary )
                        continue;
                    Curve curve = segmentOnBoundary.GetCurve();
                    if ( CompareStatus.kEquals == compare( curve, segmentCurve ) )
                        break;
                }
                // i == count means no boundary curve compared equal, for example when the loop ran
                // to 5 of 5 without a break.
                if ( ( null == segmentOnBoundary ) || ( i == count ) )
                    return ResultStatus.kNotFound;
                int nOffset = 0;
                // dir is +1 on the forward pass and -1 on the backward pass; the loop condition
                // (dir -= 2) > -2 turns 1 into -1 (loop again) and -1 into -3 (stop), giving
                // exactly two passes.
                int dir = 1;
                do
                {
                    // Indices wrap around the closed boundary: with count 5 and i 4 the forward
                    // neighbour 5 becomes 0; with i 0 the backward neighbour -1 becomes 4.
                    int segIndex = dir + i;
                    if ( segIndex == count )
                        segIndex = 0;
                    else if ( segIndex == -1 )
                        segIndex = count - 1;
                    int curOffset = 0;
                    // segIndex equals i only when the boundary has a single segment, and then
                    // there is no neighbour to search.
                    if ( segIndex != i )
                    {
                        Element curElement = null;
                        Transform curDerivatives = null;
                        // Steps away from i in direction dir until it reaches a usable wall or
                        // comes back to i; curOffset counts the segments skipped, so it measures
                        // how far the wall is.
                        do
                        {
                            segmentOnBoundary = boundary[segIndex];
                            curElement = doc.GetElement( segmentOnBoundary.ElementId );
                            // The exact type comparison accepts Wall itself, not subclasses of it.
                            if ( ( null != segmentOnBoundary ) && ( null != curElement ) && ( typeof( Wall ) == curElement.GetType() ) )
                            {
                                Curve curCurve = segmentOnBoundary.GetCurve();
                                if ( ( null != curCurve ) && ( true == curCurve.IsBound ) )
                                {
                                    // Normalized parameter 0.0 evaluates at the curve start;
                                    // BasisX of the returned transform is the first derivative,
                                    // the tangent direction there.
                                    curDerivatives = curCurve.ComputeDerivatives( 0.0, true );
                                    if ( null != curDerivatives )
                                        break;
                                }
                            }
                            segIndex += dir;
                            if ( segIndex == count )
                                segIndex = 0;
                            else if ( segIndex == -1 )
                                segIndex = count - 1;
                            curOffset++;
                        } while ( segIndex != i );

                        if ( null != curDerivatives )
                        {
                            XYZ curDir = curDerivatives.BasisX;
                            // AngleOnPlaneTo measures counterclockwise about the given normal, in
                            // the range 0 to 2π; the normal is -Z going forward and +Z going
                            // backward, so the same geometric turn is judged from the side
                            // matching the walk direction.
                            double angle = segmentDir.AngleOnPlaneTo( curDir, ( -dir ) * ( XYZ.BasisZ ) );
                            // The cast value -1 is taken as compare ranking the angle below π.
                            if ( -1 == ( int ) compare( angle, Math.PI ) )
                            {
                                // On the backward pass the closer of the two candidates wins: the
                                // forward result is replaced if none was found or if its offset
                                // was larger, e.g. forward offset 3 against backward offset 1.
                                if ( dir != 1 )
                                {
                                    if ( ( null == segmentElement ) || ( nOffset > curOffset ) )
                                        segmentElement = curElement;

                                    return ResultStatus.kInvalidInput;
                                }
                                // On the forward pass the wall and its distance are only recorded,
                                // so the backward pass can compare against them.
                                segmentElement = curElement;
                                nOffset = curOffset;
                            }
                        }
                    }
                } while ( ( dir -= 2 ) > ( -2 ) );

                return ResultStatus.kNotFound;
            }
            return ResultStatus.kOk;
        }
        public static bool isElementBeam( Element elem )
        {
            if ( null == elem )
                return false;
            if ( null == elem.Category )
                return false;

            // Only structural framing qualifies: either that built-in category or the raw category
            // id checked beside it.
            if ( ( elem.Category.Id.IntegerValue != ( int ) BuiltInCategory.OST_StructuralFraming ) &&
                 ( elem.Category.Id.IntegerValue != -2001327 ) )
                return false;

            FamilyInstance instance = elem as FamilyInstance;
            if ( null == instance )
                return false;

            // Category alone does not settle it; the family instance's StructuralType must be
            // Beam.
            return ( ( StructuralType.Beam == instance.StructuralType ) );
        }

        public static bool isElementBrace( Element elem )
        {
            if ( null == elem )
                return false;
            if ( null == elem.Category )
                return false;

            if ( ( elem.Category.Id.IntegerValue != ( int ) BuiltInCategory.OST_StructuralFraming ) &&
                 ( elem.Category.Id.IntegerValue != -2001327 ) )
                return false;

            FamilyInstance instance = elem as FamilyInstance;
            if ( null == instance )
                return false;

            // Same category test as isElementBeam, told apart only by StructuralType Brace.
            return ( ( StructuralType.Brace == instance.StructuralType ) );
        }

        public static bool isElementEmbededCurtainWall( Element elem )
        {
            if ( null == elem )
                return false;
            if ( null == elem.Category )
                return false;

            if ( elem.Category.Id.IntegerValue != ( int ) BuiltInCategory.OST_Walls )
                return false;

            // The type is fetched by the element's type id; a missing or non-wall type leaves type
            // null and the result false.
            WallType type = RrxElementId.getElement( elem.GetTypeId() ) as WallType;
            if ( ( null != type ) && ( type.Kind == WallKind.Curtain ) )
            {
                Element hostElem = null;
                // The cache manager gives the final answer; the host it reports is not used here.
                if ( ResultStatus.kOk == RrxCacheManager.instance().isEmbeddedCurtainWall( elem, ref hostElem ) )
                    return true;
            }
            return false;
        }

        public static bool isElementCurtainWall( Element elem )
        {
            if ( null == elem )
                return false;
            // Unlike the sibling checks there is no category test; any element whose type is a
            // curtain-kind WallType qualifies.
            WallType wallType = getElementType( elem ) as WallType;
            if ( ( null != wallType ) && ( wallType.Kind == WallKind.Curtain ) )
                return true;
            return false;
        }

        public static bool isElementCurvedWall( Element elem )
        {

            Curve curve = null;
            // Elements without a wall location curve leave curve null and yield false.
            RrxGeometryUtils.getWallLocationCurve( elem, ref curve );
            if ( null == curve ) return false;
            // Any curve other than exactly Line, such as an arc or spline, counts as curved.
            return ( typeof( Line ) != curve.GetType() );
        }

        public static bool isElementStackedWall( Element elem )
        {
            if ( null == elem )
                return false;
            if ( null == elem.Category )
                return false;

            // Only elements in the category with this raw id pass; the stacked kind is then
            // checked on the wall type.
            if ( elem.Category.Id.IntegerValue != -2003500 )
                return false;

            WallType type = RrxElementId.getElement( elem.GetTypeId() ) as WallType;
            if ( ( null != type ) && ( type.Kind == WallKind.Stacked ) )
                return true;
            return false;
        }

        public static bool isElementMarkingTag( Element elem )
        {
            if ( null == elem )
                return false;
            string mark = null;
            int tagNumber = 0;
            // The enums hold no identity-data group nor Mark/TagNumber entries:
            // kInvalid stands for them, so no group is found and the element counts as unmarked.
            RrxParameterDefinitionGroup paramGroup = RrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup( ParameterGroups.kInvalid );
            if ( null == paramGroup )
                return false;

            RrxParameterDefinitionShared paramDef = paramGroup.get_ItemById( Parameters.kParInvalid ) as RrxParameterDefinitionShared;
            // Either a non-empty text value or a non-zero integer value from the definition marks
            // the element.
            if ( ( null != paramDef ) && ( ResultStatus.kOk == paramDef.getParameter( elem, ref mark ) ) && ( null != mark ) && ( 0 != mark.Length ) )
                return true;

            paramDef = paramGroup.get_ItemById( Parameters.kParInvalid ) as RrxParameterDefinitionShared;
            if ( ( null != paramDef ) && ( ResultStatus.kOk == paramDef.getParameter( elem, true, ref tagNumber ) ) && ( 0 != tagNumber ) )
                return true;
            return false;
        }

        public static bool isOpening( Element elem )
        {
            if ( null == elem )
                return false;
            if ( null == elem.Category )
                return false;

            // The checks short-circuit, so the first matching category ends the test.
            return ( isShaftOpening( elem ) ||
                isCeilingOpening( elem ) ||
                isRoofOpening( elem ) ||
                isFloorOpening( elem ) ||
                isWallOpening( elem ) ||
                isColumnOpening( elem ) ||
                isStructuralFramingOpening( elem ) ||
                isGenericModelOpening( elem ) );
        }

        public static bool isColumnOpening( Element elem )
        {
            if ( null == elem )
                return false;
            if ( null == elem.Category )
                return false;
            // The match is by raw category id alone; the element's class is not checked.
            return ( elem.Category.Id.IntegerValue == -2000994 );
        }

        public static bool isStructuralFramingOpening( Element elem )
        {
            if ( null == elem )
                return false;
            if ( null == elem.Category )
                return false;
            return ( elem.Category.Id.IntegerValue == -2000995 );
        }

        /// <summary>
        /// Appends resolved elements to the caller's array without clearing it; null ids and ids
        /// that no longer resolve are skipped silently, so the result can be shorter than the
        /// input.
        /// </summary>
        public static ResultStatus convertElementIdsToElementArray( ICollection<ElementId> elementIds, ElementArray elements )
        {
            ResultStatus status = ResultStatus.kOk;
            if ( null == elementIds )
                return ResultStatus.kInvalidInput;
            if ( null == elements )
                return ResultStatus.kInvalidInput;

            foreach ( ElementId id in elementIds )
            {
                if ( id == null )
                    continue;
                Element elem = RrxContext.currentContext().document().GetElement( id );
                if ( elem == null )
                    continue;
                elements.Append( elem );
            }
            // The status stays kOk whenever both inputs are non-null, even if nothing was
            // appended.
            return status;
        }

        /// <summary>
        /// Returns the height and writes the bottom and top elevations through the ref arguments.
        /// The incoming values act as defaults: if no level is set, the offsets are added to
        /// whatever the caller passed. Elements in other categories return 0.0 and leave both
        /// elevations untouched.
        /// </summary>
        public static Double getElementHeight( Element elem, ref Double dBottomElevation, ref Double dTopElevation )
        {
            Double dHeight = 0.0;

            if ( null == elem )
                return 0.0;

            if ( null == elem.Category )
                return 0.0;

            if ( -2000011 == elem.Category.Id.IntegerValue )
            {
                //  optional level
                Parameter param = elem.get_Parameter( BuiltInParameter.WALL_BASE_CONSTRAINT );

                // A non-positive id means no base level is set, so the caller's bottom value is
                // kept.
                if ( null != param && param.AsElementId().IntegerValue > 0 )
                {
                    Level level = RrxElementId.getElement( param.AsElementId() ) as Level;
                    if ( null != level )
                        dBottomElevation = level.ProjectElevation;
                }

                param = elem.get_Parameter( BuiltInParameter.WALL_BASE_OFFSET );
                // Example: base level at 10 with base offset 2 gives a bottom of 12.
                if ( null != param )
                    dBottomElevation += param.AsDouble();

                param = elem.get_Parameter( BuiltInParameter.WALL_HEIGHT_TYPE );

                // With a top constraint level the height is the difference of elevations: top
                // level 20 with top offset -1 gives 19, and the height 19 - 12 = 7.
                if ( null != param && param.AsElementId().IntegerValue > 0 )
                {
                    Level level = RrxElementId.getElement( param.AsElementId() ) as Level;
                    if ( null != level )
                        dTopElevation = level.ProjectElevation;

                    param = elem.get_Parameter( BuiltInParameter.WALL_TOP_OFFSET );
                    if ( null != param )
                        dTopElevation += param.AsDouble();

                    dHeight = dTopElevation - dBottomElevation;
                }
                else
                {
                    // Without a top level the unconnected height is used directly and the top is
                    // derived from it: bottom 12 and height 8 give a top of 20.
                    param = elem.get_Parameter( BuiltInParameter.WALL_USER_HEIGHT_PARAM );
                    if ( null != param )
                        dHeight = param.AsDouble();
                    dTopElevation = dBottomElevation + dHeight;
                }
            }
            else if ( ( -2000100 == elem.Category.Id.IntegerValue ) || ( -2001330 == elem.Category.Id.IntegerValue ) )
            {
                // Family instances in the two listed categories use base and top level parameters;
                // here the top offset is added even when no top level is set.
                Parameter param = elem.get_Parameter( BuiltInParameter.FAMILY_BASE_LEVEL_PARAM );

                //  optional level
                if ( null != param && param.AsElementId().IntegerValue > 0 )
                {
                    Level level = RrxElementId.getElement( param.AsElementId() ) as Level;
                    if ( null != level )
                        dBottomElevation = level.ProjectElevation;
                }

                param = elem.get_Parameter( BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM );

                //  offset
                if ( null != param )
                    dBottomElevation += param.AsDouble();

                param = elem.get_Parameter( BuiltInParameter.FAMILY_TOP_LEVEL_PARAM );

                //  optional level
                if ( null != param && param.AsElementId().IntegerValue > 0 )
                {
                    Level level = RrxElementId.getElement( param.AsElementId() ) as Level;
                    if ( null != level )
                        dTopElevation = level.ProjectElevation;
                }

                param = elem.get_Parameter( BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM );

                //  offset
                if ( null != param )
                    dTopElevation += param.AsDouble();

                dHeight = ( dTopElevation - dBottomElevation );
            }

            return dHeight;
        }

        public static Double getElementHeight( Element elem )
        {
            // Both elevations start at 0.0, so missing levels are measured from elevation 0.
            double d1;
            Double d2 = 0.0;
            d1 = 0.0;
            return getElementHeight( elem, ref d2, ref d1 );
        }

        public static ResultStatus getElementMaterials( Element element, RrxElementIdArray materials )
        {
            // Forwards to the full overload for all materials, with an undefined face position and
            // NaN for both numeric arguments.
            return getElementMaterials( element, MaterialsType.kAllMaterials, FacePosition.kUndefined, double.NaN, double.NaN, materials );
        }

        public static ResultStatus getElementMaterials( Element element, ElementArray materials )
        {
            return getElementMaterials( element, MaterialsType.kAllMaterials, FacePosition.kUndefined, double.NaN, double.NaN, materials );
        }

        /// <summary>
        /// Searches host objects whose geometry overlaps the element's bounding box and returns the
        /// first whose inserts list the element. On kNotFound, host keeps its previous value.
        /// </summary>
        public static ResultStatus findHostForElement( Element elem, ref Element host )
        {
            View view = null;
            // The bounding box is taken in a temporary 3D view, so it covers the element's 3D
            // extent.
            RrxViewsManager.instance().getTemporary3DView( ref view );
            if ( null == view )
                return ResultStatus.kInvalidInput;

            BoundingBoxXYZ boundingBox = elem.get_BoundingBox( view );
            if ( null == boundingBox )
                return ResultStatus.kInvalidInput;

            Outline outline = new Outline( boundingBox.Min, boundingBox.Max );
            if ( null == outline )
                return ResultStatus.kInvalidInput;

            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter( outline );
            if ( null == filter )
                return ResultStatus.kInvalidInput;

            FilteredElementCollector collector = new FilteredElementCollector( RrxContext.currentContext().document() );
            if ( null == collector )
                return ResultStatus.kInvalidInput;
            // The bounding-box filter only narrows the candidates; the inserts list decides the
            // match.
            IList<Element> elements = collector.OfClass( typeof( HostObject ) ).WherePasses( filter ).ToElements();
            if ( null == elements )
                return ResultStatus.kInvalidInput;
            foreach ( Element curElem in elements )
            {
                HostObject host1 = curElem as HostObject;
                if ( null == host1 )
                    continue;
                // The element is skipped as its own host, which matters for walls, since they are
                // host objects too.
                if ( curElem.Id.Compare( elem.Id ) == 0 )
                    continue;
                // All four flags are set, so rectangular openings, shadows, embedded walls and
                // shared embedded inserts are all listed.
                ICollection<ElementId> ids = host1.FindInserts( true, true, true, true );
                if ( null == ids )
                    continue;
                foreach ( ElementId id in ids )
                {
                    if ( id == null )
                        continue;
                    if ( id.Compare( elem.Id ) == 0 )
                    {
                        host = curElem;
                        return ResultStatus.kOk;
                    }
                }
            }

            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Gathers into relatedElements the element, everything its cached references reach and,
        /// optionally, the solids that cut it. The array doubles as the visited set, so each id is
        /// processed once and reference cycles end.
        /// </summary>
        public static ResultStatus getRelatedElements( Element elem, bool findForHost, bool findCutElements, RrxElementIdArray relatedElements )
        {
            if ( null == elem )
                return ResultStatus.kInvalidInput;

            if ( null == relatedElements )
                return ResultStatus.kInvalidInput;

            int nIndex = 0;

            // An id already in the array means it was visited, which stops the recursion.
            if ( true == relatedElements.find( elem.Id, ref nIndex ) )
                return ResultStatus.kOk;

            // With findForHost set, the search first climbs to the host and starts from there. The
            // original element is added only if the host's references or cutters lead back to it.
            if ( findForHost )
            {
                if ( ( typeof( FamilyInstance ) == elem.GetType() ) || ( elem.GetType().IsSubclassOf( typeof( FamilyInstance ) ) ) )
                {
                    FamilyInstance instance = elem as FamilyInstance;
                    if ( null == instance )
                        return ResultStatus.kInvalidInput;
                    if ( null != instance.Host )
                        return getRelatedElements( instance.Host, findForHost, findCutElements, relatedElements );
                }
                else
                {
                    if ( ( typeof( Opening ) == elem.GetType() ) || ( elem.GetType().IsSubclassOf( typeof( Opening ) ) ) )
                    {
                        Opening opening = elem as Opening;
                        if ( null == opening )
                            return ResultStatus.kInvalidInput;
                        if ( null != opening.Host )
                            return getRelatedElements( opening.Host, findForHost, findCutElements, relatedElements );
                    }
                    else if ( isWall( elem ) )
                    {
                        Element host = null;
                        // A wall's host is searched by bounding box and inserts, which finds hosts
                        // of embedded walls; a failed search just leaves host null.
                        findHostForElement( elem, ref host );
                        if ( null != host )
                        return getRelatedElements( host, findForHost, findCutElements, relatedElements );
                    }
                }
            }

            // The id is recorded before recursing, so references pointing back to this element
            // stop at the check above.
            relatedElements.add( elem.Id );

            List<ElementId> refArray = null;
            RrxCacheManager.instance().getReferences( elem, ref refArray );
            if ( null != refArray )
            {
                System.Collections.Generic.List<ElementId>.Enumerator iter = refArray.GetEnumerator();
                while ( iter.MoveNext() )
                {
                    ElementId id = iter.Current;
                    if ( id == null )
                        continue;
                    if ( elem.Id.Compare( id ) == 0 )
                        continue;
                    Element curElement = RrxElementId.getElement( id );

                    // Referenced elements are followed without climbing to hosts again, but with
                    // the caller's setting for cut elements.
                    getRelatedElements( curElement, false, findCutElements, relatedElements );
                }
            }

            if ( findCutElements == true )
            {
                // Cutting solids are added with both flags off: their own references are still
                // followed, but not their cutters or hosts.
                ICollection<ElementId> cuttingElements = SolidSolidCutUtils.GetCuttingSolids( elem );
                if ( null != cuttingElements )
                {
                    foreach ( ElementId id in cuttingElements )
                    {
                        if ( id == null )
                            continue;
                        Element curElement = RrxElementId.getElement( id );
                        getRelatedElements( curElement, false, false, relatedElements );

                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the localized name of the view type from the base module's resources; null gives
        /// an empty string.
        /// </summary>
        public static string getViewTypeAsString( View view )
        {
            if ( null == view )
                return String.Empty;

            RrxResourceManager resMan = RrxResourceManagerProvider.getResourceManager( Modules.kRrxBase );

            string strViewType;
            if ( ViewType.FloorPlan == view.ViewType )
                strViewType = resMan.getString( "ViewType_Floor" );
            else if ( ViewType.CeilingPlan == view.ViewType )
                strViewType = resMan.getString( "ViewType_Ceiling" );
            else if ( ViewType.Elevation == view.ViewType )
                strViewType = resMan.getString( "ViewType_Elevation" );
            else if ( ViewType.ThreeD == view.ViewType )
                strViewType = resMan.getString( "ViewType_3d" );
            else if ( ViewType.Schedule == view.ViewType )
                strViewType = resMan.getString( "ViewType_Schedule" );
            else if ( ViewType.DrawingSheet == view.ViewType )
                strViewType = resMan.getString( "ViewType_DrawingSheet" );
            else if ( ViewType.Report == view.ViewType )
                strViewType = resMan.getString( "ViewType_Report" );
            else if ( ViewType.DraftingView == view.ViewType )
                strViewType = resMan.getString( "ViewType_DraftingView" );
            else if ( ViewType.Legend == view.ViewType )
                strViewType = resMan.getString( "ViewType_Legend" );
            else if ( ViewType.EngineeringPlan == view.ViewType )
                strViewType = resMan.getString( "ViewType_EngineeringPlan" );
            else if ( ViewType.AreaPlan == view.ViewType )
                strViewType = resMan.getString( "ViewType_AreaPlan" );
            else if ( ViewType.Section == view.ViewType )
                strViewType = resMan.getString( "ViewType_Section" );
            else if ( ViewType.Detail == view.ViewType )
                strViewType = resMan.getString( "ViewType_Detail" );
            else if ( ViewType.CostReport == view.ViewType )
                strViewType = resMan.getString( "ViewType_CostReport" );
            else if ( ViewType.LoadsReport == view.ViewType )
                strViewType = resMan.getString( "ViewType_LoadsReport" );
            else if ( ViewType.PressureLossReport == view.ViewType )
                strViewType = resMan.getString( "ViewType_PressureLossReport" );
            else if ( ViewType.ColumnSchedule == view.ViewType )
                strViewType = resMan.getString( "ViewType_ColumnSchedule" );
            else if ( ViewType.PanelSchedule == view.ViewType )
                strViewType = resMan.getString( "ViewType_PanelSchedule" );
            else if ( ViewType.Walkthrough == view.ViewType )
                strViewType = resMan.getString( "ViewType_Walkthrough" );
            else if ( ViewType.Rendering == view.ViewType )
                strViewType = resMan.getString( "ViewType_Rendering" );
            else
                strViewType = "UnKnOwN ViEw TyPe";

            return strViewType;
        }

        public static XYZ projectPointOnPlane( XYZ point, Plane plane )
        {
            // Normalizing makes d the signed distance to the plane. Example: origin (0,0,0),
            // normal (0,0,2) and point (1,2,5) give d 5 and the projection (1,2,0).
            XYZ normal = plane.Normal.Normalize();
            double d = ( ( point - plane.Origin ).DotProduct( normal ) );

            return ( point - d * normal );
        }

        /// <summary>
        /// Commits the active command's open transaction and starts a new named one in its place.
        /// The new transaction is created first but started only after the commit, since a document
        /// allows one open transaction at a time.
        /// </summary>
        public static ResultStatus transactionComitAndNew( string name )
        {
            RrxExternalCommand command = RrxExternalCommand.getActiveCommand();
            ResultStatus status = ResultStatus.kOk;
            Transaction oldTrans = null;

            Transaction newTrans = new Transaction( RrxContext.currentContext().document(), name );
            if ( null == newTrans )
                return ResultStatus.kInvalidInput;

            try
            {
                if ( null != command )
                    oldTrans = command.Transaction;
                if ( ( null != oldTrans ) && ( true == oldTrans.HasStarted() ) )
                {
                    // If the document is unchanged, the old transaction stays open and the new one
                    // is never started.
                    if ( false == RrxContext.currentContext().document().IsModified )
                        return ResultStatus.kOk;

                    RrxWarningSuppresser.supressWarnings( oldTrans );

                    TransactionStatus transStatus = oldTrans.Commit();
                    // A failed commit is reported as kError, but a new transaction is still
                    // started.
                    status = ( ( transStatus == TransactionStatus.Committed ) ? status : ResultStatus.kError );
                }
            }
            catch ( Exception )
            {
                status = ResultStatus.kError;
            }

            // The slot is cleared before the start attempt, so if starting fails the command holds
            // no transaction.
            if ( null != command )
                command.Transaction = null;


            try
            {
                TransactionStatus newTransStatus = newTrans.Start();
                // A start failure returns kTransactionAborted at once, ahead of any earlier
                // kError.
                if ( newTransStatus != TransactionStatus.Started )
                {
                    status = ResultStatus.kTransactionAborted;
                    return ResultStatus.kTransactionAborted;
                }

                RrxWarningSuppresser.supressWarnings( newTrans );

                // Without an active command the new transaction is started but stored nowhere.
                if ( null != command )
                    command.Transaction = newTrans;
            }
            catch ( Exception )
            {
                status = ResultStatus.kError;
            }

            return status;
        }

        /// <summary>
        /// Commits the active command's transaction if it has started and clears the command's
        /// slot, leaving no transaction open for later edits.
        /// </summary>
        public static ResultStatus transactionComit()
        {
            RrxExternalCommand command = RrxExternalCommand.getActiveCommand();
            ResultStatus status = ResultStatus.kOk;
            Transaction oldTrans = null;

            try
            {
                TransactionStatus transStatus = TransactionStatus.Uninitialized;
                if ( null != command )
                    oldTrans = command.Transaction;
                if ( ( null != oldTrans ) && ( true == oldTrans.HasStarted() ) )
                {
                    transStatus = oldTrans.Commit();

                    status = ( ( transStatus == TransactionStatus.Committed ) ? status : ResultStatus.kError );
                }
                if ( null != command )
                    command.Transaction = null;
            }
            catch ( Exception )
            {
                status = ResultStatus.kError;
            }
            return status;
        }
        /// <summary>
        /// Lists each segment under a header numbered from 1, e.g. "Segment #1:", and formats the
        /// segment with its own toString overload; null gives an empty string.
        /// </summary>
        public static string toString( RrxGeRing ring )
        {
            string str = String.Empty;
            if ( null == ring )
                return str;
            int i = 0;
            int count = ring.SegmentCount;
            for ( ; i < count; i++ )
            {
                str += ( "Segment #" + ( i + 1 ) + ":" ) + Environment.NewLine;
                str += toString( ring.get_Segment( i ) ) + Environment.NewLine;
            }
            return str;
        }

        /// <summary>
        /// Lists each ring under a header numbered from 1, using the ring overload above, so
        /// segment headers nest under each ring.
        /// </summary>
        public static string toString( RrxGeProfile profile )
        {
            string str = String.Empty;
            if ( null == profile )
                return str;
            int i = 0;
            int count = profile.RingCount;
            for ( ; i < count; i++ )
            {
                str += ( "Ring #" + ( i + 1 ) + ":" ) + Environment.NewLine;
                str += toString( profile[i] ) + Environment.NewLine;
            }
            return str;
        }
    }
}
