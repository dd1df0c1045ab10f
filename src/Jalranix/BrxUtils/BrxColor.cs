/*
 * Turns a packed Colors value into a Revit Color.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Autodesk.Revit.DB;
//---------------------------------------
using Jalranix.BrxEnums;
//---------------------------------------

namespace Jalranix.BrxUtils
{
  public class BrxColor : IDisposable
  {
    public BrxColor()
    {

    }

    private void  initializeMembers()
    {
      try
      {
      }
      finally { }
    }

    private static readonly List<Autodesk.Revit.DB.Color> mColors = new System.Collections.Generic.List<Color>();

    /// <summary>
    /// Red, green and blue come from bits 24-31, 16-23 and 8-15, and the low byte is dropped; for
    /// example, 0x11223344 gives red 0x11, green 0x22, blue 0x33.
    /// </summary>
    public static Color getColor(Colors color)
    {
      return new Color((byte)(((uint)color >> 24) & 0xFF), (byte)(((uint)color >> 16) & 0xFF), (byte)(((uint)color >> 8) & 0xFF));
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        initializeMembers();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }    
  }
}
