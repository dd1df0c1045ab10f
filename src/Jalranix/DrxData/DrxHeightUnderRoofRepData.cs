/*
 * Holds the parameters of one height-under-roof representation: its type (k1mHeight or k2mHeight),
 * the start, end and mid points of the line, whether it is an arc, which sides are shown, a
 * measured height, the containing profile and the room. The room is kept as an element id wrapper,
 * and both Room and RoomId write through setElement. Disposing releases that wrapper before the
 * base class.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.DrxGeometry;
using Autodesk.Revit.DB;

namespace Jalranix.DrxData
{
    [Guid("8F9F873A-F1B1-4b8e-80F3-E41FA01EA1A1")]
    public class DrxHeightUnderRoofRepData : DrxParametersData
    {
        public enum HeightUnderRoofRepTypes
        {
            kNone = -1,
            k1mHeight,
            k2mHeight,

            /// <summary>
            /// Because kNone is -1 and k1mHeight starts at 0, kSize equals 2, which is the number
            /// of real types.
            /// </summary>
            kSize
        };

        private HeightUnderRoofRepTypes mRepType;
        private XYZ mStartPoint;
        private XYZ mEndPoint;
        private XYZ mMidPoint;
        private bool mShowBelow;
        private bool mShowAbove;
        private bool mIsArc;
        private double mMeasuredHeight;
        private DrxGeProfile mContainerProfile;
        private readonly DrxElementId mRoom = new DrxElementId();

        /// <summary>
        /// Maps a type to its height value. k1mHeight gives 1.0 and k2mHeight gives 2.0, while
        /// kNone, kSize or any other value gives 0.0.
        /// </summary>
        public static double getHeight(HeightUnderRoofRepTypes type)
        {
            if (type == HeightUnderRoofRepTypes.k1mHeight)
            {
                return 1.0;
            }
            else if (type == HeightUnderRoofRepTypes.k2mHeight)
            {
                return 2.0;
            }

            return 0.0;
        }

        // C# properties:

        public HeightUnderRoofRepTypes RepType { get { return mRepType; } set { mRepType = value; } }
        public XYZ StartPoint { get { return mStartPoint; } set { mStartPoint = value; } }
        public XYZ EndPoint { get { return mEndPoint; } set { mEndPoint = value; } }
        public XYZ MidPoint { get { return mMidPoint; } set { mMidPoint = value; } }
        public bool ShowBelow { get { return mShowBelow; } set { mShowBelow = value; } }
        public bool ShowAbove { get { return mShowAbove; } set { mShowAbove = value; } }
        public bool IsArc { get { return mIsArc; } set { mIsArc = value; } }
        public double MeasuredHeight { get { return mMeasuredHeight; } set { mMeasuredHeight = value; } }
        public DrxGeProfile ContainerProfile { get { return mContainerProfile; } set { mContainerProfile = value; } }
        public Element Room
        {
            get
            {
                if (mRoom.ElementId != null)
                {
                    return mRoom.getElement();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                mRoom.setElement(value);
            }
        }
        /// <summary>
        /// RoomId returns the stored id without resolving it to an element. Setting it goes through
        /// the same setElement as Room, but takes an ElementId.
        /// </summary>
        public ElementId RoomId { get { return mRoom.ElementId; } set { mRoom.setElement(value); } }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mRoom.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
