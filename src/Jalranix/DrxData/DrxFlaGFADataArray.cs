/*
 * Pairs a string-keyed collection, mData, with six floor data objects for totals and per-values.
 * Dispose releases only mData.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.DrxUtils;
using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
   public class DrxFlaGFADataArray : System.IDisposable
   {
      /// <summary>
      /// Each field falls back to a default-constructed object when createInstance returns null.
      /// </summary>
      public DrxFloorDataBase mTotalNFA = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
      public DrxFloorDataBase mTotalCFA = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
      public DrxFloorDataBase mTotalGFA = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();

      public DrxFloorDataBase mPerNFA = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
      public DrxFloorDataBase mPerCFA = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
      public DrxFloorDataBase mPerGFA = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();

      public readonly DrxStringArray mData = new DrxStringArray();

      /// <summary>
      /// Returns kOk without reordering mData. The entries keep whatever order they were inserted
      /// in.
      /// </summary>
      public ResultStatus sort()
      {
         return ResultStatus.kOk;
      }

      public void onRelease()
      {
      }

      /// <summary> Dispose instance. </summary>
      [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
      protected virtual void Dispose ( [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing )
      {
         // The empty try leaves the finally as the only step. It disposes mData, and the six floor
         // data fields are not touched.
         if ( disposing )
         {
            try
            {
            }
            finally
            {
               this.mData.Dispose();
            }
         }
      }

      /// <summary> Release instance. </summary>
      public void Dispose()
      {
         this.Dispose( true );
         System.GC.SuppressFinalize( this );
      }
   }
}
