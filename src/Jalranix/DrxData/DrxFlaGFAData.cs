/*
 * Holds one floor-area result set: the GFA, CFA and NFA selection arrays, the spreadsheet entries,
 * and six floor data objects for totals and per-values. Dispose releases the three selection
 * arrays.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.DrxEnums;
using System.Collections.Generic;

namespace Jalranix.DrxData
{
   public class DrxFlaGFAData : System.IDisposable
   {
      public void onRelease()
      {
      }

      /// <summary> Dispose instance. </summary>
      [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
      protected virtual void Dispose ( [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing )
      {
         // The try block is empty, so only the finally chain does work. It disposes the NFA, CFA
         // and GFA selections in that order, and each later step still runs if an earlier one
         // throws. onRelease is not called here, and mExcelData is left untouched.
         if ( disposing )
         {
            try
            {
            }
            finally
            {
               try
               {
                  this.mNFASelectionData.Dispose();
               }
               finally
               {
                  try
                  {
                     this.mCFASelectionData.Dispose();
                  }
                  finally
                  {
                     this.mGFASelectionData.Dispose();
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

      public readonly DrxFloorAreaGFADataArray mGFASelectionData = new DrxFloorAreaGFADataArray();
      public readonly DrxFloorAreaCFADataArray mCFASelectionData = new DrxFloorAreaCFADataArray();
      public readonly DrxFloorAreaNFADataArray mNFASelectionData = new DrxFloorAreaNFADataArray();
      public readonly List<DrxFlaGFAEntryData> mExcelData = new List<DrxFlaGFAEntryData>();

      public bool hasContaining = false;

      /// <summary>
      /// If createInstance returns null, a default-constructed object is used instead, so each of
      /// these six fields starts non-null. They are public and not readonly, so callers can replace
      /// them.
      /// </summary>
      public DrxFloorDataBase mTotalNFA = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
      public DrxFloorDataBase mTotalCFA = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
      public DrxFloorDataBase mTotalGFA = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();

      public DrxFloorDataBase mPerNFA = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
      public DrxFloorDataBase mPerCFA = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
      public DrxFloorDataBase mPerGFA = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
   }
}
