namespace Jalranix.BrxUi
{
    /// <summary>
    /// The groupings the category tree of the results dialog offers, in the order of its tree
    /// filter box. The first two group by level; below each grouping come the element
    /// categories, and with ByLevelAndType also the element types of each category.
    /// </summary>
    public enum BrxBuildingBookCategoryTreeFilter
    {
        BrxBookFilterByLevel = 0,
        BrxBookFilterByLevelAndType = 1,
        BrxBookFilterByDiscipline = 2,
        BrxBookFilterByDocument = 3
    }
}
