/*
 * Holds quantity data for one room group: the Revit element, a description, a number and an array
 * of per-room data. Both ordering and the data id use the element's integer id. When the element
 * is missing, or the other object is neither this type nor an Element, the result is the sentinel
 * -10.
 */
using System;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Architecture;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Autodesk.Revit.UI;
using System.Windows.Forms;

namespace Jalranix.RrxData
{
    public class RrxRoomGroupQuantityData : RrxIData, IDisposable
    {
        private Element mRoomGroup;
        private String msDescription;
        private String msNumber;

        private RrxArray mRoomDataArray;   // RrxRoomQuantityData Instances

        public RrxRoomGroupQuantityData()
            : base()
        {
            mRoomGroup = null;
            msDescription = null;
            msNumber = null;
            // The array is allocated here, so RoomDataArray is non-null until a caller assigns a
            // different value through the setter.
            mRoomDataArray = new RrxArray(false, false, -1);
        }

        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only context -1 is handled, and it delegates to the single-argument comparison. Any
        /// other context returns -10 without looking at obj.
        /// </summary>
        public virtual int CompareTo(object obj, int context)
        {
            if (context == -1)
            {
                return this.CompareTo(obj);
            }

            return -10;
        }

        /// <summary>
        /// The -10 sentinel covers three cases: this group has no element, the other data has no
        /// element, or obj is neither type. The sentinel is negative, so a caller that only checks
        /// the sign reads it as "less than".
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            Element thisRoomGroup = this.mRoomGroup;
            if (thisRoomGroup == null)
            {
                return -10;
            }

            // Compare with RrxRoomGroupQuantityData by room group id
            RrxRoomGroupQuantityData pData = obj as RrxRoomGroupQuantityData;
            if (pData != null)
            {
                Element pDataRoomGroup = pData.mRoomGroup;
                if (pDataRoomGroup == null)
                {
                    return -10;
                }
                return thisRoomGroup.Id.IntegerValue.CompareTo(pDataRoomGroup.Id.IntegerValue);
            }

            // Compare with Element by id
            Element pElement = obj as Element;
            if (pElement != null)
            {
                return thisRoomGroup.Id.IntegerValue.CompareTo(pElement.Id.IntegerValue);
            }

            return -10;
        }

        /// <summary>
        /// Returns the element's integer id boxed as an object, or a boxed -10 when no element is
        /// set. The id is the same key that CompareTo orders by.
        /// </summary>
        public virtual Object getDataId(int context)
        {
            if (mRoomGroup == null)
            {
                return -10;
            }

            return mRoomGroup.Id.IntegerValue;
        }

        public virtual Object createNew()
        {
            return new RrxRoomGroupQuantityData();
        }

        public virtual void copyFrom(Object obj, int context)
        {
        }

        public Element RoomGroup 
        { 
            get { return mRoomGroup; } 
            set { mRoomGroup = value; } 
        }

        public String Description 
        { 
            get { return msDescription; } 
            set { msDescription = value; } 
        }
        public String Number 
        { 
            get { return msNumber; } 
            set { msNumber = value; } 
        }

        public RrxArray RoomDataArray
        {
            get { return mRoomDataArray; }
            set { mRoomDataArray = value; }
        }
    }
}
