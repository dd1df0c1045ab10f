namespace Jalranix.BrxData
{
    /// <summary>
    /// Building book values shared by the records' process requests.
    /// </summary>
    public static class BrxBuildingbookGlobals
    {
        /// <summary>
        /// How totals are shown in the worksheet: kSetDefaultTotalsUi answers one of these and
        /// kGetModeForTotalsUi lists those a record offers.
        /// </summary>
        public enum ETotalsInWorksheetMode
        {
            kTotalsInWorksheetModeNone,
            kTotalsInWorksheetModeAll,
            kTotalsInWorksheetModePerSection,
            kTotalsInWorksheetModeModelSelection,
            kTotalsInWorksheetModeComplex
        }
    }
}
