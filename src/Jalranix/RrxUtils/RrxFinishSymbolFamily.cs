/*
 * Passes the base RrxFamily constructor the string "FileFamilyFinishSurfaceSymbol", an empty
 * string and Type.kSpecialtyEquipmentType. Disposal only forwards to the base, because
 * releaseResources is empty.
 */
using System;

namespace Jalranix.RrxUtils
{
    public class RrxFinishSymbolFamily : RrxFamily
    {
        public RrxFinishSymbolFamily()
            : base("FileFamilyFinishSurfaceSymbol", "", Type.kSpecialtyEquipmentType)
        {
        }
        private void releaseResources()
        {
        }

        protected override void Dispose(bool flag)
        {
            if (flag)
            {
                try
                {
                    this.releaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
