/*
 * Describes one spreadsheet entry: which area kind it is (NFA, CFA or GFA), a name, a description,
 * a room id and its range data.
 */
using System;

using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
   public class DrxFlaGFAEntryData : System.IDisposable
   {
      public enum GFAType
      {
         kNFA,
         kCFA,
         kGFA
      }

      public DrxFlaGFAEntryData.GFAType mGFAType;
      public string mName;
      public string mDescription;
      public readonly DrxElementId mRoom = new DrxElementId();
      /// <summary>
      /// Falls back to a default-constructed object if createInstance returns null, so mRangeData
      /// starts non-null.
      /// </summary>
      public DrxFloorDataBase mRangeData = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();

      public void onRelease()
      {
      }

      /// <summary> Dispose instance. </summary>
      [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
      protected virtual void Dispose ( [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing )
      {
         // Only mRoom is disposed. mRangeData and the strings stay as they are.
         if ( disposing )
         {
            try
            {
            }
            finally
            {
               this.mRoom.Dispose();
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
