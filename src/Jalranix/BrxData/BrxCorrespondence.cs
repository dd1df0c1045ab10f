// BrxQuantityDataArray and BrxQuantityData copy and match quantity data under these contexts.
namespace Jalranix.BrxData
{
    /// <summary>The contexts copyFrom takes.</summary>
    public static class BrxCorrespondence
    {
        /// <summary>The plain copy, the context the part's copies pass (-1).</summary>
        public const int ContextCopy = -1;
    }

    /// <summary>The contexts getDataId takes.</summary>
    public static class BrxIndexes
    {
        /// <summary>The data's own id (not the layer-index context 2).</summary>
        public const int GuidData = 0;
    }

    /// <summary>The contexts quantity data is copied and identified under during an update.</summary>
    public enum NewDataAdditionalContext
    {
        /// <summary>The id a record's grid row is found by (context -1).</summary>
        kUpdateDataChange = -1,
        /// <summary>A copy made while an update runs: calculated fields are not copied.</summary>
        kUpdateInProgress = 1,
    }
}
