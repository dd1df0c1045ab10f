using System.Collections.Generic;
using System;

namespace Jalranix.DrxData
{
    /// <summary>
    /// List of height-under-roof results; its Dispose does not dispose the items.
    /// </summary>
    public class DrxHeightUnderRoofDataArray : List<DrxHeightUnderRoofData>, IDisposable
    {
        public DrxHeightUnderRoofDataArray() : base()
        {

        }

        // Copy from another array into this one
        public void copyFrom(DrxHeightUnderRoofDataArray dataArray)
        {
            // A null source leaves this array unchanged; otherwise its contents are replaced.
            if (dataArray != null)
            {
                this.Clear();

                // Copy The Refrences
                foreach (DrxHeightUnderRoofData data in dataArray)
                {
                    // Null items are skipped, so the count can be lower than the source's. The
                    // same objects are shared, not copied.
                    if (data != null)
                        this.Add(data);
                }
            }
        }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            // Dispose the object
            Dispose(true);
            // Suppress finalization as object
            // has already been disposed
            GC.SuppressFinalize(this);
        }


    }
}
