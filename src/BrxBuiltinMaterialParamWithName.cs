/*
 * Pairs a Revit built-in parameter with a display name, as one small mutable value type.
 */
using Autodesk.Revit.DB;

internal struct BrxBuiltinMaterialParamWithName
{
    public Autodesk.Revit.DB.BuiltInParameter Param;
    public string Name;
    public BrxBuiltinMaterialParamWithName(Autodesk.Revit.DB.BuiltInParameter Param, string Name)
    {
        this.Param = Param;
        this.Name = Name;
    }
}
