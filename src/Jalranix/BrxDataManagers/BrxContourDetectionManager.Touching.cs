using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxGeometry;
using Jalranix.BrxData;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxContourDetectionManager
    {
        /// <summary>
        /// Adds to detectedElements each element whose projected profile overlaps profile. Entry
        /// 0 of processedProfiles is the initial wall's; entry n+1 belongs to element n.
        /// </summary>
        void getElementsTouchingProfile(ElementArray filteredElements, List<BrxGeProfile> processedProfiles, BrxGeProfile profile, BrxElementIdArray detectedElements)
        {
            if (filteredElements == null || processedProfiles == null || profile == null || detectedElements == null)
                return;
            int j = 1;
            foreach (Element element in filteredElements)
            {
                if (j >= processedProfiles.Count)
                    break;
                BrxGeProfile elementProfile = processedProfiles[j++];
                if (elementProfile == null)
                    continue;
                BrxGeProfile common = profile.intersectWith(elementProfile);
                if (common != null && System.Math.Abs(common.Area) > 1e-6)
                    detectedElements.add(element);
            }
        }
    }
}
