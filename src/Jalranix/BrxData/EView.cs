namespace Jalranix.BrxData
{
    /// <summary>
    /// The views a record can be shown in, as a kGetValidViews process request lists them (the
    /// ids BrxRoofSoffitData.process puts in the context's ExtraData). Named EView, not View, so
    /// that it does not clash with Autodesk.Revit.DB.View where both namespaces are used.
    /// </summary>
    public enum EView
    {
        kSectionView,
        kPlanView,
        kSchedule,
        kFaceMaterialView,
        kPrintView
    }
}
