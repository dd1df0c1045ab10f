using Jalranix.BrxEnums;

namespace Jalranix.BrxDataManagers
{
    /// <summary>
    /// Sub-operations of the building book calculation that are created by algorithm type beside
    /// the element kinds of AlgorithmType. Their numbers follow AlgorithmType.kSize, so they only
    /// yield an algorithm where one is registered under that number.
    /// </summary>
    public static class BrxAlgorithmDynamicData
    {
        public enum SubOperation
        {
            FindHookParameter = AlgorithmType.kSize,
            ExtractDynamicCalculation,
            ExportExtractData,
            PrepareContexts,
            ComputeRevisions,
            ClearQuantitiesPA,
            CacheDataCalculation,
            ComputeGirt,
            ComputeDownspout,
            ComputeLouver,
            ComputeSpecialPart,
            ComputeColumnFireProtection,
            ComputeCoveringExterior,
            ComputeCoveringInterior,
            ComputeHostFrieze,
            ApplyDefinitionParameterNames,
            ComputeMeasureTag,
            ProcessViewsQuantities,
            CorrectingTool,
        }
    }
}
