/*
 * Passes the base RrxFamily constructor the string "FileFamilyMatFurniture", an empty string and
 * Type.kSpecialtyEquipmentType. Disposal only forwards to the base, because releaseResources has
 * nothing to free.
 */
using System;

namespace Jalranix.RrxUtils
{
    public class RrxFinishMaterialFurnitureElementsFamily : RrxFamily
    {
        public RrxFinishMaterialFurnitureElementsFamily()
            : base("FileFamilyMatFurniture", "", Type.kSpecialtyEquipmentType)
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
