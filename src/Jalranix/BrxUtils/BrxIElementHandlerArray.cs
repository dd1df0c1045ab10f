/*
 * A List of BrxIElementHandler items with no members of its own.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Jalranix.BrxUtils
{
    [System.Reflection.DefaultMember("Item")]
    public class BrxIElementHandlerArray
        : List<BrxIElementHandler>
    {
        public BrxIElementHandlerArray()
        {
        }
    }
}
