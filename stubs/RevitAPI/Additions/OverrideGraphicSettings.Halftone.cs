// Revit API stand-in: OverrideGraphicSettings.SetHalftone.

namespace Autodesk.Revit.DB
{
    public partial class OverrideGraphicSettings
    {
        public OverrideGraphicSettings SetHalftone(bool halftone) { Halftone = halftone; return this; }
    }
}
