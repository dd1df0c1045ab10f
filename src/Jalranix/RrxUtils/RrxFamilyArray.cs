/*
 * A List of RrxFamily that also implements IDisposable. Disposing runs an empty cleanup and
 * neither disposes nor clears the families it holds.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
  using ElementIdArray = List<ElementId>;

  [System.Reflection.DefaultMember("Item")]
  public class RrxFamilyArray : List<RrxFamily>, IDisposable
  {
    public RrxFamilyArray()
    {
    }

    void cleanup()
    {
    }
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        cleanup();
      }
    }
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
