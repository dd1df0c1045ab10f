/*
 * Holds a single static list of solids that any code can add to or read.
 */
using Jalranix.BrxGeometry;
using System.Collections.Generic;

namespace Jalranix.BrxDataManagers
{
    class BrxSolidDrawHelper
    {
        public static readonly List<BrxSolid> dbgDrawSolidList = new List<BrxSolid>();
    }
}
