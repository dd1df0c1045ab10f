using System;
using System.Runtime.InteropServices;
using Jalranix.RrxUtils;
using Jalranix.RrxData;

namespace Jalranix.RrxData {

    /// <summary>
    /// Utility class to hold and update the ARQ totals. 
    /// Developers are encouraged to look at this example 
    /// to see how to use the framework to develop 
    /// custom ARQ statistics.</summary>
    public class RrxARQTotalsData : IDisposable {

        private double mdArea;
        private double mdInnerReveals;
        private bool mbAddUsed;

        /// <summary>
        /// Initialize with an area and and an inner 
        /// reveal.
        /// </summary>
        public RrxARQTotalsData(double area, double innerRev) {
            // This constructor leaves AddUsed false even when the starting values are not zero.
            mdArea = area;
            mdInnerReveals = innerRev;
        }

        /// <summary>
        /// Initialize with a zero area and a zero inner 
        /// reveal.
        /// </summary>
        public RrxARQTotalsData() {
            reset();
        }

        private void releaseResources() {
        }

        /// <summary>
        /// Resets the sates of the object.</summary>
        public void reset()
        {
            mdInnerReveals = 0;
            mdArea = 0;
            mbAddUsed = false;
        }

        /// <summary>returns the RRXARQTotalData corresponding to
        /// the ObjectType name  in the RrxMap. A new one is created 
        /// in the RrxMap if it doesn't exist.</summary>
        /// <param name="str">The name of the ObjectType.</param>
        /// <param name="map">The RrxMap containing the data.</param>
        /// <returns>The associated RrxARQTotalsData object.</returns>
        public static RrxARQTotalsData getTotalFromMap(string str, 
                                                        RrxMap map) {
            // A null name or map yields null rather than a new total, so callers must check the
            // result before adding to it.
            if(str == null) return null;
            if (map == null) return null;
            // An entry stored under this name that is not an RrxARQTotalsData also casts to null,
            // and a new total is then added under the same name.
            RrxARQTotalsData totals = map.getValue(str) as RrxARQTotalsData;
            if (null == totals)
            {
                // A total created here starts at zero area, zero inner reveals and AddUsed false,
                // so the first add on it gives exactly the values passed in.
                totals = new RrxARQTotalsData();
                map.add(str, totals);
            }
            return totals;
        }

        /// <summary>adds the value to the ARQ.</summary>
        /// <param name="area">The area to add.</param>
        /// <param name="innerRev">The inner Reveal to add.</param>
        public void add(double area, double innerRev)
        {
            mdArea += area;
            mdInnerReveals += innerRev;
            // AddUsed stays true until reset or the setter clears it, even if later subtractions
            // bring the totals back to zero.
            mbAddUsed = true;
        }

        /// <summary>substracts the value from the ARQ.</summary>
        /// <param name="area">The area to subtract.</param>
        /// <param name="innerRev">The inner Reveal to subtract.</param>
        public void substract(double area, double innerRev)
        {
            // Subtracting leaves AddUsed unchanged, so a total that has only been subtracted from
            // still reports AddUsed false. Totals can go negative, for example 5.0 area minus 7.5
            // gives -2.5.
            mdArea -= area;
            mdInnerReveals -= innerRev;
        }

        /// <summary>
        /// Gets/Sets the area.</summary>
        /// <returns>The area.</returns>
        public double Area {
            get {
                return mdArea;
            }
            set {
                this.mdArea = value;
            }
        }

        /// <summary>
        /// Gets/Sets the inner reveals.</summary>
        /// <returns>The inner reveals.</returns>
        public double InnerReveals {
            get {
                return mdInnerReveals;
            }
            set
            {
                this.mdInnerReveals = value;
            }
        }

        /// <summary>
        /// Gets/Sets the add state.</summary>
        /// <returns>The add state.</returns>
        public bool AddUsed
        {
            // The flag is marshalled as a single byte, both as a return value and as a setter
            // argument.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbAddUsed;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbAddUsed = value;
            }
        }
        #region IDisposable Members

        /// <summary> 
        /// Internal dispose method.
        /// Params:  disposing - Gets a value indicating whether to clean managed resources. 
        /// If false, cleanup unmanaged resources only. 
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                releaseResources();
            }
        }

        /// <summary>Gets and releases unmanaged resources. </summary>
        /// <remarks>
        /// Call Dispose when you are finished using the wrapper object. 
        /// The Dispose method leaves the wrapper in an unusable state. 
        /// After calling Dispose, you must release all references to the 
        /// wrapper so the garbage collector can reclaim the memory that 
        /// the wrapper was occupying. 
        /// </remarks>
        public void Dispose() 
        { 
            // Passing true runs releaseResources, which does nothing here; a subclass can override
            // Dispose(bool) to release its own resources.
            Dispose(true); 
            GC.SuppressFinalize(this); 
        } 
        #endregion
    }
}
