/*
 * Area calculation algorithm base that holds a calculation context and a room id list, disposes
 * them together with its base, and on completion hands control back to the room manager. set fills
 * the context and the rooms. checkOutComputedRooms can narrow the room list to rooms the cache
 * marks as not yet computed. end closes the full geometry manager unless mbFullGeoManagerStatus is
 * set, then calls completeAreaCalculation on the room manager.
 */
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
    public class DrxAlgorithmAreaCalculation : DrxAlgorithmStandard
    {
        protected DrxRoomManager mRoomManager = null;

        protected readonly DrxAreaCalculationContext mContext = null;
        protected readonly DrxElementIdArray mRooms = null;

        /// <summary>
        /// When false, end calls done on the full geometry manager singleton; when true, end leaves
        /// it alone.
        /// </summary>
        protected bool mbFullGeoManagerStatus = false;

        /// <summary>
        /// The nested try/finally blocks run base disposal first, then mRooms, then mContext, so
        /// each later step still runs when an earlier one throws.
        /// </summary>
        override protected void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                    //add your cleanup here
                }
                finally
                {
                    //cleanup base
                    {
                        try
                        {
                            base.Dispose(bDisposing);
                        }
                        finally
                        {
                            //cleanup embedded object
                            {
                                try
                                {
                                    mRooms.Dispose();
                                }
                                finally
                                {
                                    mContext.Dispose();
                                }
                            }
                        }
                    }
                }

                return;
            }

            base.Dispose(false);
        }

        /// <summary>
        /// base.end runs first, even when the method then returns kInvalidInput because no room
        /// manager is held.
        /// </summary>
        override public DrxEnums.ResultStatus end()
        {
            base.end();

            if (mRoomManager == null)
            {
                return DrxEnums.ResultStatus.kInvalidInput;
            }

            if (!mbFullGeoManagerStatus)
            {
                DrxFullGeometryManager.instance().done();
            }

            mRoomManager.completeAreaCalculation();
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// A null argument returns without touching the held context or rooms; otherwise the
        /// context is copied in and the room list is replaced, not merged.
        /// </summary>
        public void set(DrxAreaCalculationContext context, DrxElementIdArray rooms)
        {
            if (context == null || rooms == null)
            {
                return;
            }

            mContext.copyFrom(context);

            mRooms.Clear();
            mRooms.add(rooms);
        }

        protected DrxEnums.ResultStatus checkOutComputedRooms()
        {
            //--> by default, is computed when executed
            using (Autodesk.Revit.DB.ElementArray elementArray = new Autodesk.Revit.DB.ElementArray())
            {
                //useCalculationOnlyOnce
                if (mRoomManager.CheckUseCalculationOnlyOnce)
                {
                    //--> Force the computation of all
                }
                else
                {
                    // Without the once-only option the room list stays exactly as set.
                    return DrxEnums.ResultStatus.kOk;
                }

                DrxCacheRoomData dataCached = null;

                foreach (Autodesk.Revit.DB.Element element in mRooms)
                {
                    // The status from the cache lookup is not checked; only dataCached decides.
                    // Rooms without cache data and rooms marked Computed are left out, so of rooms
                    // A (not cached), B (computed) and C (not computed) only C remains.
                    DrxEnums.ResultStatus resultStatus = mRoomManager.getRoomFromCache(element, ref dataCached);
                    if (dataCached == null)
                    {
                        continue;
                    }

                    if (dataCached.Computed == true)
                    {
                        continue;
                    }

                    elementArray.Append(element);
                }

                // The list is emptied and refilled from the kept elements, and the status of that
                // add becomes the method's result.
                mRooms.Clear();
                //--> viceversa, if is not computed when executed
                return mRooms.add(elementArray);
            }
        }
    }
}
