/*
 * Pairs two element id lists, both created empty by the constructor, named for visibility on and
 * off.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Jalranix.BrxData
{
    class BrxVisibilityIds
    {
        public List<ElementId> idsVisibleOn;
        public List<ElementId> idsVisibleOff;

        public BrxVisibilityIds()
        {
            idsVisibleOn = new List<ElementId>();
            idsVisibleOff = new List<ElementId>();
        }
    }
}
