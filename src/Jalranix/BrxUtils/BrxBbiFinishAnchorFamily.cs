using System;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.Versioning;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.Diagnostics.CodeAnalysis;

namespace Jalranix.BrxUtils
{
  public class BrxBbiFinishAnchorFamily : BrxFamily
  {
    /// <summary>
    /// The anchor is a non-parametric family named BbiFileFamily_Anchor, with an empty second
    /// argument.
    /// </summary>
    public BrxBbiFinishAnchorFamily() : base("BbiFileFamily_Anchor", "", BrxFamily.Type.kSpecialtyEquipmentType)
    {
    }

    private void ReleaseResources()
    {
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        /// Disposes of all resources (managed and unmanaged) by this instance.

        try
        {
          ReleaseResources();
        }
        finally
        {
          // The base dispose runs in finally so the base class still cleans up if ReleaseResources
          // throws.
          base.Dispose(true);
        }
      }
      else
      {
        /// Allows an object to try to free resources and perform other cleanup operations before it is reclaimed by garbage collection.

        base.Dispose(false);
      }
    }
  }
}
