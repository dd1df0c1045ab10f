// The projections of BrxFullGeometryManager.
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;

namespace Jalranix.BrxGeometry
{
    public partial class BrxFullGeometryManager
    {
        /// <summary>
        /// The projection of an element's geometry onto the XY plane; maxHeight gets the height its
        /// curves span. With a section box only the part below the box's top is taken; with
        /// bJoinCollinear the collinear segments of the rings are joined.
        /// </summary>
        public BrxGeProfile getProjectedProfile(Element elem, bool getFrom3DView, BoundingBoxXYZ sectionBox, ref double maxHeight, bool bJoinCollinear)
        {
            if (elem == null)
            {
                mLastOperationResultStatus = ResultStatus.kInvalidInput;
                return null;
            }
            Options options = new Options();
            if (getFrom3DView)
            {
                View view = null;
                BrxViewsManager.instance().getTemporary3DView(ref view);
                options.View = view;
            }
            List<CurveArrArray> curvesArr = new List<CurveArrArray>();
            getCurvesFromGeometry(elem, options, ref curvesArr);
            if (sectionBox != null)
                curvesArr = sectionCurvesAtZ(curvesArr, sectionBox.Max.Z, false);
            BrxGeProfile profile = null;
            projectCurvesToProfile(curvesArr, ref profile, ref maxHeight);
            if (profile != null && bJoinCollinear)
                profile.joinCollinearSegments(false);
            mLastOperationResultStatus = profile == null ? ResultStatus.kNotFound : ResultStatus.kOk;
            return profile;
        }

        /// <summary>The projection of a curtain system's panels onto the XY plane.</summary>
        public BrxGeProfile getProjectedProfileOfCurtainSystem(Element elem)
        {
            if (!(elem is CurtainSystem))
                return null;
            double height = 0.0;
            return getProjectedProfile(elem, false, null, ref height, false);
        }
    }
}
