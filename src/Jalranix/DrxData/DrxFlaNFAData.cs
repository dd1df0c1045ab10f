/*
 * Holds NFA data for one level: its room data, the level name, three keyed total tables (by type,
 * by NFA division and by comments) and the level's overall totals. Dispose clears the references
 * first, then releases the tables and the room data.
 */
namespace Jalranix.DrxData
{
   public class DrxFlaNFAData : System.IDisposable
   {

      private void onRelease()
      {
         mLevelName = null;
         mTotals = null;
      }

      /// <summary> Dispose instance. </summary>
      [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
      protected virtual void Dispose ( [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing )
      {
         // onRelease runs first and sets mLevelName and mTotals to null. The nested finally blocks
         // then dispose the comments, NFA division and type tables and mRoomDatas, in that order,
         // each still running if an earlier one throws.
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
                     finally
                     {
                        try
                        {
                           this.mRoomDatas.Dispose();
                        }
                        finally
                        {
                        }
                     }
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





      public readonly DrxRoomDataArray mRoomDatas = new DrxRoomDataArray();
      public string mLevelName = null;
      public readonly Jalranix.DrxUtils.DrxStringArray mTotalsByType = new Jalranix.DrxUtils.DrxStringArray();
      public readonly Jalranix.DrxUtils.DrxStringArray mTotalsByNFADivision = new Jalranix.DrxUtils.DrxStringArray();
      public readonly Jalranix.DrxUtils.DrxStringArray mTotalsByComments = new Jalranix.DrxUtils.DrxStringArray();
      /// <summary>
      /// Not readonly, and set to null on disposal, so reading it after Dispose gives null.
      /// </summary>
      public DrxFloorDataBase mTotals = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
   }
}
