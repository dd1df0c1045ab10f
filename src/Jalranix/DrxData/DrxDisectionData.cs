/*
 * Holds the values of one dissection line in private fields behind plain get/set properties.
 * Setters check nothing, so any value, including null or a negative area, is kept as given.
 * Dispose follows the standard disposable pattern.
 */
namespace Jalranix.DrxData
{
    /// <summary>
    /// One dissection line: its number, formula, sign and resulting area.
    /// </summary>
    public class DrxDisectionData : System.IDisposable
    {
        private string mCrtNumber;

        private string mFormula;

        private string mSign;

        /// <summary>
        /// Starts at 0.0 and is only changed through the Area setter.
        /// </summary>
        private double mArea;

        /// <summary>
        /// mSign is not initialised here and stays null until it is set, unlike the number and
        /// formula, which start empty.
        /// </summary>
        public DrxDisectionData()
        {
            mCrtNumber = string.Empty;
            mFormula = string.Empty;
            mArea = 0.0;
        }

        private void ReleaseResources()
        {
        }

        public string CrtNumber
        {
            get
            {
                return mCrtNumber;
            }
            set
            {
                // Null is accepted, so CrtNumber can be null later even though the constructor
                // sets it empty.
                mCrtNumber = value;
            }
        }

        public string Formula
        {
            get
            {
                return mFormula;
            }
            set
            {
                mFormula = value;
            }
        }

        public string Sign
        {
            get
            {
                return mSign;
            }
            set
            {
                // Sign is stored as given.
                mSign = value;
            }
        }

        public double Area
        {
            get
            {
                return mArea;
            }
            set
            {
                mArea = value;
            }
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Runs after Dispose(true), so any finalization is skipped once cleanup has been done.
            System.GC.SuppressFinalize(this);
        }
    }
}
