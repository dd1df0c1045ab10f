/*
 * A named List of RrxIElementData with only a parameterless constructor, so it behaves as the
 * generic list it extends.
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

  //********************************************************************************
  //!\brief  Array of interface element data.
  //********************************************************************************
  [System.Reflection.DefaultMember("Item")]
  public class RrxIElementDataArray : List<RrxIElementData>
  {
    /// <summary>
    /// Creates an empty list with the default capacity.
    /// </summary>
    public RrxIElementDataArray()
    {
    }
  }
}
