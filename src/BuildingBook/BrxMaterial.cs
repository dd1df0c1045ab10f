/*
 * Deletes a material from the current Revit document by element id, skipping null or invalid ids.
 * The pair variant ignores the parameter key and deletes the material held as the pair's value.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxUtils;

namespace BuildingBook;

struct BrxMaterialDeleter
{
    public void op_FunctionCall(ElementId mtlId)
    {
        if (mtlId != null && mtlId != ElementId.InvalidElementId)
        {
            try
            {
                BrxContext.currentContext().document().Delete(mtlId);
            }
            catch (ApplicationException)
            {
                // Its still used by another material, no problem
            }
        }
    }
}

struct BrxParamWithMaterialPairDeleter
{
    public void op_FunctionCall(KeyValuePair<BuiltInParameter, ElementId> kvp)
    {
        BrxMaterialDeleter deleter = new();
        deleter.op_FunctionCall(kvp.Value);
    }
}
