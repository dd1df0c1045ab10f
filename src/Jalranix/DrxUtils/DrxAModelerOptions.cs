using System;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// Revit's A-Modeler options
    /// <para>
    /// Class for holding updated A-Modeler options. By updating these tolerances from
    /// A-Modeler instead of using the tolerances provided directly from Revit, the
    /// application developer can be assured that they are using the right numbers for
    /// the Revit model. Please consult the annotations in this class for more information.
    /// </para>
    /// </summary>
    /// <since where="Revit API released in 2016" />
    public class DrxAModelerOptions : IDisposable
    {
        // member variable
        /// <since where="Revit API released in 2016" />
        double mdEpsAbs;

        /// <since where="Revit API released in 2016" />
        double mdEpsNor;

        /// <summary>
        /// Resets the A-Modeler options to the saved values.
        /// </summary>
        public void reset()
        {
            // Writes the stored tolerances back to the global Module1 state. This affects all
            // later geometry work, not just this object.
            Module1.set_absoluteTolerance(mdEpsAbs);
            Module1.set_normalTolerance(mdEpsNor);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the DrxAModelerOptions and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">Specify true to release both managed and unmanaged resources; false to releases only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing restores the saved tolerances, so a using block ends with the global
                // tolerances set back to these values.
                reset();
            }
        }

        /// <summary>
        /// Dispose method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
