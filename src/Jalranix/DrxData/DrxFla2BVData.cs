/*
 * Groups the room data, an optional room group and two keyed total tables used for one output.
 * Dispose releases them in a fixed order.
 */
namespace Jalranix.DrxData
{
   public class DrxFla2BVData : System.IDisposable
   {
      private void onRelease()
      {
         mRoomGroupData = null;
      }

      /// <summary> Dispose instance. </summary>
      [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
      protected virtual void Dispose ( [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing )
      {
         // Each nested finally runs even if the step before it throws. mRoomGroupData is first set
         // to null, without being disposed here. Then mTotalsGrpRed, mTotalsRoomRed and mRoomDatas
         // are disposed, in that order.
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
                  this.mTotalsGrpRed.Dispose();
               }
               finally
               {
                  try
                  {
                     this.mTotalsRoomRed.Dispose();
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

      /// <summary> Release instance. </summary>
      public void Dispose()
      {
         this.Dispose( true );
         System.GC.SuppressFinalize( this );
      }

      /// <summary>
      /// These fields are readonly, so Dispose always reaches the same instances that were created
      /// with the object.
      /// </summary>
      public readonly DrxRoomDataArray mRoomDatas = new DrxRoomDataArray();

      public DrxRoomGroupData mRoomGroupData = null;

      public readonly Jalranix.DrxUtils.DrxStringArray mTotalsRoomRed = new Jalranix.DrxUtils.DrxStringArray();
      public readonly Jalranix.DrxUtils.DrxStringArray mTotalsGrpRed = new Jalranix.DrxUtils.DrxStringArray();

      public bool mbIsVirtualRoomGroup = false;
   }
}
