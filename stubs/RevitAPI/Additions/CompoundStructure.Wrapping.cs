// Revit API stand-in: a compound structure's last core layer, its wrapping and end caps.

namespace Autodesk.Revit.DB
{
    public enum EndCapCondition { NoEndCap, EndCapExterior, EndCapInterior }
    public enum OpeningWrappingCondition { None, Exterior, Interior, ExteriorAndInterior }

    public partial class CompoundStructure
    {
        /// <summary>The last core layer: the last structure layer (the first core layer when there is none).</summary>
        public int GetLastCoreLayerIndex()
        {
            int last = mLayers.FindLastIndex(l => l.Function == MaterialFunctionAssignment.Structure);
            return last < 0 ? GetFirstCoreLayerIndex() : last;
        }
        /// <summary>Whether the layer wraps at ends and inserts: every layer outside the core.</summary>
        public bool ParticipatesInWrapping(int layerIdx)
            => layerIdx >= 0 && layerIdx < mLayers.Count && (layerIdx < GetFirstCoreLayerIndex() || layerIdx > GetLastCoreLayerIndex());
        public EndCapCondition EndCap { get; set; } = EndCapCondition.NoEndCap;
        public OpeningWrappingCondition OpeningWrapping { get; set; } = OpeningWrappingCondition.None;
    }
}
