// No copy of these classes stands in any family: written from their caller
// (BrxQuantityDataArray), which copies and matches quantity data under these contexts.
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
}
