/*
 * Caches the layer structure of a host object type per calculation context, so each type's
 * compound-structure layers are read from Revit once and then shared. getElementTypeData looks the
 * entry up in the context cache under kElement. When asked to, it also creates the entry,
 * registers it and fills its layer list from the type's CompoundStructure. The remaining fields
 * are plain values that other code sets and reads. Disposal tears down the base data before the
 * owned layer array.
 */
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Autodesk.Revit.DB;
using System;
using System.Runtime.ExceptionServices;

namespace Jalranix.BrxData
{
    using System.Runtime.InteropServices;

    public class BrxCacheElementTypeData : BrxCacheElementData
    {
        /// <summary>
        /// Owned list of layer entries, one per non-null CompoundStructure layer, in the
        /// structure's order; it is readonly, so callers add to this same instance.
        /// </summary>
        private readonly BrxCacheTypeLayerDataArray mTypeLayers = new BrxCacheTypeLayerDataArray();
        private int mnCurrentLayer;
        private int mnLayerCount;
        private double mdDeletedLayersWidth;
        private double mdLevelOffset;
        private bool mbInit;

        private void cleanup()
        {
        }

        /// <summary>
        /// Each step sits in a finally so the next one still runs if an earlier one throws; the
        /// non-disposing path only forwards to the base.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    cleanup();
                }
                finally
                {
                    try
                    {
                        base.Dispose(disposing);
                    }
                    finally
                    {
                        mTypeLayers.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Returns kFail without a calculation context or a usable id, kOk with the cached or newly
        /// built entry, and kNotFound when nothing is cached and creation is off. A non-null
        /// elemType overrides elemTypeId.
        /// </summary>
        public static ResultStatus getElementTypeData(HostObjAttributes elemType, ElementId elemTypeId,
            [MarshalAs(UnmanagedType.U1)] bool bCreateIfNotExist, ref BrxCacheElementTypeData cacheElementTypeData)
        {
            var calculationContext = BrxBuildingBookManager.instance().CalculationContextData;
            if (calculationContext == null)
                return ResultStatus.kFail;

            if (elemType != null)
                elemTypeId = elemType.Id;

            if (elemTypeId == null)
                return ResultStatus.kFail;

            cacheElementTypeData = calculationContext.getElementCacheData(elemTypeId, 
                BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheElementTypeData;

            if (cacheElementTypeData != null)
                return ResultStatus.kOk;

            if (!bCreateIfNotExist)
                return ResultStatus.kNotFound;

            cacheElementTypeData = new BrxCacheElementTypeData();
            if (cacheElementTypeData == null)
                return ResultStatus.kFail;

            cacheElementTypeData.mElementId.setElement(elemTypeId);
            // The entry is registered before the type element is resolved, so if resolution fails
            // below and kFail is returned, the entry stays in the cache with no layers and is
            // still handed back through the ref parameter.
            calculationContext.addElementCacheData(cacheElementTypeData, 
                BrxBuildingBookCalculationContextData.ECacheDataType.kElement);

            if (elemType == null)
            {
                elemType = BrxElementId.getElement(elemTypeId) as HostObjAttributes;
                if (elemType == null)
                    return ResultStatus.kFail;
            }

            // A type without a compound structure yields kOk with an empty layer list. Each layer
            // becomes a kLayer entry with its material (left unset when the id is null), its width
            // as thickness, and its function; name and deck type are not filled here.
            var pStructure = elemType.GetCompoundStructure();
            if (pStructure != null)
            {
                var layers = pStructure.GetLayers();
                if (layers != null)
                {
                    foreach (var layer in layers)
                    {
                        if (layer == null)
                            continue;

                        var cacheLayerData = new BrxCacheTypeLayerData();
                        if (cacheLayerData == null)
                            continue;

                        cacheLayerData.Type = BrxCacheTypeLayerData.EType.kLayer;
                        var materialId = layer.MaterialId;
                        if (materialId != null)
                            cacheLayerData.MaterialId.setElement(materialId);

                        cacheLayerData.Thickness = layer.Width;
                        cacheLayerData.Function = layer.Function;
                        cacheElementTypeData.mTypeLayers.Add(cacheLayerData);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        public BrxCacheTypeLayerDataArray TypeLayers => mTypeLayers;

        public double DeletedLayersWidth
        {
            get => mdDeletedLayersWidth;
            set => mdDeletedLayersWidth = value;
        }

        public double LevelOffset
        {
            get => mdLevelOffset;
            set => mdLevelOffset = value;
        }

        public bool Init
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => mbInit;
            [param: MarshalAs(UnmanagedType.U1)] set => mbInit = value;
        }

        public int CurrentLayer
        {
            get => mnCurrentLayer;
            set => mnCurrentLayer = value;
        }
        public int LayerCount
        {
            get => mnLayerCount;
            set => mnLayerCount = value;
        }
    }
}
