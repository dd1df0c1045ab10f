/*
 * Tracks how many times each material is used in a pass, and on repeat use hands out a duplicate
 * material in place of the original. BrxMaterialData holds the use count and the ids of the
 * duplicates already created for one material. BrxMaterialsMap keys these records by the original
 * material id. addMaterial counts uses and creates or reuses duplicates, getMaterial resolves an
 * id with fallbacks, and resetMaterialData starts a new pass that keeps the existing duplicates so
 * they can be reused.
 */
using Jalranix.BrxData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Count is the number of uses in the current pass. MaterialCloneIds keeps the created
    /// duplicates in creation order, so entry k-1 serves use k+1 of the material.
    /// </summary>
    public class BrxMaterialData : IDisposable
    {
        public BrxMaterialData()
        {
            mnCount = 0;
        }

#region Public interface
        public int Count
        {
            get
            {
                return mnCount;
            }
            set 
            {
                mnCount = value;
            }
        }
        public List<Autodesk.Revit.DB.ElementId> MaterialCloneIds
        {
            get
            {
                return mMaterialCloneIds;
            }
        }
#endregion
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
        protected int mnCount;
        protected readonly List<Autodesk.Revit.DB.ElementId> mMaterialCloneIds = new List<Autodesk.Revit.DB.ElementId>();
    }
    public class BrxMaterialsMap : IDisposable
    {
#region Public methods
        /// <summary>
        /// Zeroes every record's use count but keeps its clone ids, so the next pass reuses
        /// existing duplicates instead of creating new ones. For example, after a reset the second
        /// use of a material returns MaterialCloneIds[0]. Both clone-used flags are cleared as
        /// well.
        /// </summary>
        public void resetMaterialData()
        {
            int index;
            BrxMaterialData brxMaterialData;
            Autodesk.Revit.DB.ElementId elementId = null;
            object obj = null;
            for (index = this.mMaterialIds.Count - 1; index >= 0; index--)
            {
                this.mMaterialIds.getAt(index, ref elementId, ref obj);
                // Entries whose value is not a BrxMaterialData are skipped.
                brxMaterialData = (obj as BrxMaterialData);
                if (brxMaterialData != null)
                {
                    brxMaterialData.Count = 0;
                }
            }
            this.mbLayerMaterialCloneUsed = false;
            this.mbSweepMaterialCloneUsed = false;
        }
        /// <summary>
        /// If the id resolves to a Material, that material is returned and the id is left
        /// unchanged. Otherwise the method falls back to the category's material, then to the book
        /// manager's no-material element, and rewrites materialId to the id of whichever fallback
        /// was chosen. It returns kInvalidInput for a null id or when no fallback exists.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus getMaterial(ref Autodesk.Revit.DB.ElementId materialId, ref Autodesk.Revit.DB.Material material)
        {
            if (materialId == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            Autodesk.Revit.DB.Material material2 = BrxElementId.getElement(materialId) as Autodesk.Revit.DB.Material;
            material = material2;
            if (material2 == null)
            {
                Autodesk.Revit.DB.Category category = this.mCategory;
                if (category != null)
                {
                    material = category.Material;
                }
                if (material == null)
                {
                    Autodesk.Revit.DB.Material material3 = Jalranix.BrxDataManagers.BrxBuildingBookManager.instance().NoMaterialElement as Autodesk.Revit.DB.Material;
                    material = material3;
                    if (material3 == null)
                    {
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                    }
                }
                Autodesk.Revit.DB.ElementId elementId = material.Id;
                materialId = elementId;
                if (elementId == null)
                {
                    return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                }
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
#endregion
#region Public interface
        /// <summary>
        /// On the first use of a material in a pass, newMaterialId stays null and only the count
        /// rises. Use n of 2 or more yields clone n-1, which is reused if it already exists and
        /// created otherwise. Trace: the first call leaves Count at 1 with no clone, and the second
        /// call finds 0 clones, fewer than 1, so it duplicates as "_JALRANIX1".
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus addMaterial(Autodesk.Revit.DB.Material material, bool bIsLayerMaterial, ref Autodesk.Revit.DB.ElementId newMaterialId)
        {
            if (material == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // This reset comes after the null check, so a null material leaves the caller's
            // newMaterialId untouched.
            newMaterialId = null;
            BrxMaterialData brxMaterialData = this.mMaterialIds.getAt(material.Id) as BrxMaterialData;
            if (brxMaterialData == null)
            {
                brxMaterialData = new BrxMaterialData();
                if (brxMaterialData == null)
                {
                    return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                }
                this.mMaterialIds.add(material.Id, brxMaterialData);
            }
            if (brxMaterialData.Count > 0)
            {
                // A duplicate for this use number already exists, from an earlier pass before
                // resetMaterialData, so it is reused.
                if (brxMaterialData.MaterialCloneIds.Count >= brxMaterialData.Count)
                {
                    newMaterialId = brxMaterialData.MaterialCloneIds[brxMaterialData.Count - 1];
                }
                else
                {
                    // Example: the third use of "Brick" produces a duplicate named
                    // "Brick_JALRANIX2".
                    string text = string.Format("{0}_JALRANIX{1}", material.Name, brxMaterialData.Count);
                    if (text == null)
                    {
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                    }
                    Autodesk.Revit.DB.Material material2 = material.Duplicate(text);
                    if (material2 == null)
                    {
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                    }
                    brxMaterialData.MaterialCloneIds.Add(material2.Id);
                    newMaterialId = material2.Id;
                }
                // The flags record whether any duplicate was handed out for layer use or for sweep
                // use since the last reset.
                if (bIsLayerMaterial)
                {
                    this.mbLayerMaterialCloneUsed = true;
                }
                else
                {
                    this.mbSweepMaterialCloneUsed = true;
                }
            }
            // The count rises on every call, including the first use, which gets no duplicate.
            brxMaterialData.Count++;
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
        public bool LayerMaterialCloneUsed
        {
            get
            {
                return this.mbLayerMaterialCloneUsed;
            }
            set 
            {
                mbLayerMaterialCloneUsed = value;
            }
        }
        public bool SweepMaterialCloneUsed
        {
            get
            {
                return this.mbSweepMaterialCloneUsed;
            }
            set
            {
                mbSweepMaterialCloneUsed = value;
            }
        }
#endregion
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Parts_Close();
                }
                finally
                {
                    this.mMaterialIds.Dispose();
                }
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
        /// <summary>
        /// Keyed by the original material's id, never by a duplicate's id.
        /// </summary>
        protected readonly BrxElementIdToObjectMap mMaterialIds = new BrxElementIdToObjectMap();
        protected bool mbLayerMaterialCloneUsed;
        protected bool mbSweepMaterialCloneUsed;
        protected Autodesk.Revit.DB.Category mCategory;
    }
}
