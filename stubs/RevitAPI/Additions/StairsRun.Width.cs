// Revit API stand-in: a stairs run's width.

namespace Autodesk.Revit.DB.Architecture
{
    public partial class StairsRun
    {
        /// <summary>The run's width (the model file sets it).</summary>
        public double ActualRunWidth { get; set; }
    }
}
