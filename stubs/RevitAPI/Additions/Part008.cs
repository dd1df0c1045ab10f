// Revit API stand-in: members part 008 calls
namespace Autodesk.Revit.DB.Architecture
{
    public partial class StairsRun
    {
        /// <summary>The run's width (the model file sets it).</summary>
        public double ActualRunWidth { get; set; }
    }
}
