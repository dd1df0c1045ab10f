/*
 * A list of per-level DrxFlaNFAData that also carries its own three keyed total tables and an
 * overall total. Dispose releases the tables.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.DrxUtils;
using Jalranix.DrxEnums;

using System.Reflection;

namespace Jalranix.DrxData
{
   /// <summary>
   /// The attribute names the inherited List indexer, Item, as the default member.
   /// </summary>
   [DefaultMember("Item")]
   public class DrxFlaNFADataArray : System.Collections.Generic.List<DrxFlaNFAData>, System.IDisposable
   {
      /// <summary>
      /// Returns kOk without changing the order of the list items.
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
         // onRelease does nothing, so the finally chain does all the work. It disposes the
         // comments, NFA division and type tables in that order, and each step still runs if an
         // earlier one throws. The DrxFlaNFAData items in the list and mTotals are not touched
         // here.
         if ( disposing )
         {
            try
            {
               onRelease();
            }
            finally
            {
               try
               {
                  this.mTotalsByComments.Dispose();
               }
               finally
               {
                  try
                  {
                     this.mTotalsByNFADivision.Dispose();
                  }
                  finally
                  {
                     try
                     {
                        this.mTotalsByType.Dispose();
                     }
                     finally {}
                  }
               }
            }
         }
      }

      /// <summary> Release instance. </summary>
      public void Dispose()
      {
         this.Dispose( true );
         System.GC.SuppressFinalize( this );
      }

      public readonly DrxStringArray mTotalsByType = new DrxStringArray();
      public readonly DrxStringArray mTotalsByNFADivision = new DrxStringArray();
      public readonly DrxStringArray mTotalsByComments = new DrxStringArray();
      /// <summary>
      /// Falls back to a default-constructed object when createInstance returns null, so mTotals
      /// starts non-null.
      /// </summary>
      public DrxFloorDataBase mTotals = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
   }
}
