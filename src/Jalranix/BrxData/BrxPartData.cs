/*
 * Captures a Revit Part's id, material, material-by-original parameter and excluded flag from an
 * element. It can look the part up again by id and orders records by part id. Dispose only reaches
 * an empty close hook.
 */
using Jalranix.BrxData;
using System;

namespace Jalranix.BrxData
{
    public class BrxPartData : IComparable, IDisposable
    {
        public BrxPartData()
        {
            mPartId = null;
            mMaterial = null;
            mnMaterialByOriginal = 0;
            mbPartExcluded = false;
        }
        /// <summary>
        /// A non-Part element returns kInvalidInput and leaves all earlier fields unchanged.
        /// Otherwise the method returns the material lookup's status, so when that lookup fails,
        /// the id, the parameter value and the excluded flag are still set.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus setPartElement(Autodesk.Revit.DB.Element partElem)
        {
            Autodesk.Revit.DB.Part part = partElem as Autodesk.Revit.DB.Part;
            if (part == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            mPartId = new BrxElementId(partElem.Id);
            // The material is cleared before the lookup so that no material from an earlier part
            // survives.
            mMaterial = null;
            Jalranix.BrxEnums.ResultStatus elementMaterialStatus = BrxQuantityElementBaseData.getElementMaterial(partElem, false, ref mMaterial);
            // When the parameter is absent, the field falls back to 0.
            Autodesk.Revit.DB.Parameter parameter = partElem.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.DPART_MATERIAL_BY_ORIGINAL);
            if (parameter != null)
            {
                mnMaterialByOriginal = parameter.AsInteger();
            }
            else
            {
                mnMaterialByOriginal = 0;
            }
            mbPartExcluded = part.Excluded;
            return elementMaterialStatus;
        }
        /// <summary>
        /// Returns kOk in every case. partElem is null when no id is stored or when the id does not
        /// resolve to a Part, so callers must test it for null.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus getPartElement(ref Autodesk.Revit.DB.Part partElem)
        {
            partElem = null;
            if (mPartId != null)
            {
                partElem = mPartId.getElement() as Autodesk.Revit.DB.Part;
            }

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// Two null-id records compare equal. A null-id record sorts before every other object,
        /// including null. A set id sorts after null and after foreign objects.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (this.mPartId == null)
            {
                BrxPartData other = obj as BrxPartData;
                return (other != null && other.mPartId == null) ? 0 : -1;
            }
            if (obj == null)
            {
                return 1;
            }
            BrxPartData brxPartData = obj as BrxPartData;
            if (brxPartData == null)
            {
                return 1;
            }
            return this.mPartId.ElementId.Compare(brxPartData.mPartId.ElementId);
        }
#region Public properties
        public Autodesk.Revit.DB.Material Material
        {
            get
            {
                return this.mMaterial;
            }
            set
            {
                mMaterial = value;
            }
        }
        public int MaterialByOriginal
        {
            get
            {
                return this.mnMaterialByOriginal;
            }
            set 
            {
                mnMaterialByOriginal = value;
            }
        }
        public bool PartExcluded
        {
            get
            {
                return this.mbPartExcluded;
            }
            set 
            {
                mbPartExcluded = value;
            }
        }
#endregion
#region Disposable
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Parts_Close();
            }
        }
        private void Parts_Close()
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
#endregion
        protected BrxElementId mPartId;
        protected Autodesk.Revit.DB.Material mMaterial;
        protected int mnMaterialByOriginal;
        protected bool mbPartExcluded;
    }
}
