namespace Jalranix.BrxData
{
    /// <summary>
    /// Grid depth of a calculation summary row, as BrxCalculationSummarySubData takes it: 0 is the
    /// project root, then a category, its families, their types and, last, the materials (items).
    /// </summary>
    public enum CalculationSummaryHierarcyLevel
    {
        kHierarchylevelCategory = 1,
        kHierarchylevelSubCategory = 2,
        kHierarchylevelSubSubCategory = 3,
        kHierarchylevelItem = 4
    }
}
