using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxDataManagers;
using EDrx = Jalranix.DrxEnums;

namespace Jalranix.DrxGeometry
{
    /// <summary>
    /// The projection worker of DrxFullGeometryManager, built on the class's own steps.
    /// </summary>
    public partial class DrxFullGeometryManager
    {
        /// <summary>
        /// The plan profile of the element's non-vertical faces (read through the temporary 3D
        /// view when getFrom3DView is set), cut below the top of the section box when one is
        /// given; height receives the vertical span of the faces. Null when nothing projects.
        /// </summary>
        public DrxGeProfile getProjectedProfile(Element elem, bool getFrom3DView, BoundingBoxXYZ sectionBox, ref double height)
        {
            height = 0;
            if (elem == null)
            {
                mLastOperationResultStatus = EDrx.ResultStatus.kInvalidInput;
                return null;
            }
            Options options = DrxBodyManager.instance().getGeometryOptions();
            if (getFrom3DView)
            {
                View view = null;
                if (DrxViewsManager.instance().getTemporary3DView(ref view) == EDrx.ResultStatus.kOk && view != null)
                    options.View = view;
            }
            List<CurveArrArray> curves = null;
            getCurvesFromGeometry(elem, options, ref curves, null, null);
            if (sectionBox != null && curves != null)
                curves = sectionCurvesAtZ(curves, sectionBox.Max.Z, false);

            DrxGeProfile profile = null;
            if (curves != null && curves.Count > 0)
                projectCurvesToProfile(curves, ref profile, ref height);
            mLastOperationResultStatus = profile != null && profile.RingCount > 0
                ? EDrx.ResultStatus.kOk : EDrx.ResultStatus.kNotFound;
            return profile;
        }
    }
}
