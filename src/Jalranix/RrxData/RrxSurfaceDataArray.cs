/*
 * Holds the surface-data items of one room quantity and answers lookups over them. Only
 * RrxSurfaceData objects get in, because add rejects any other key, and copyFrom rebuilds the
 * array from clones that it points at this array's own parent. The element lookups scan the items
 * in order and return the first match, either by element id in an item's element list or by a
 * subarea on one of an item's faces. process runs one processing type over every item and, for the
 * surface-map case, first records each item in the given map against this array.
 */
namespace Jalranix.RrxData
{
    using Jalranix.RrxEnums;
    using Jalranix.RrxUi;
    using Jalranix.RrxUtils;
    using Autodesk.Revit.DB;
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class RrxSurfaceDataArray : RrxArray
    {
        /// <summary>
        /// The room quantity that owns these items; copyFrom hands it to every cloned item, so it
        /// should be set before copying.
        /// </summary>
        protected RrxRoomQuantityData mParentData;

        /// <summary>
        /// If setting the field fails, the base is disposed before the exception is rethrown, so a
        /// half-built array leaves nothing open.
        /// </summary>
        public RrxSurfaceDataArray()
        {
            try
            {
                this.mParentData = null;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        private void cleanUp()
        {
        }

        /// <summary>
        /// Type gate for every insertion, including those made by copyFrom; a wrong type is
        /// reported and returns kNotThatKindOfElement without changing the array.
        /// </summary>
        public override ResultStatus add(IComparable key)
        {
            if (!(key is RrxSurfaceData))
            {
                RrxUtil.dbgMessage("Surface Data Array add only surface data objects!");
                return ResultStatus.kNotThatKindOfElement;
            }
            return base.add(key);
        }

        /// <summary>
        /// Replaces the contents with deep copies of another surface array's items; any other kind
        /// of obj leaves this array untouched, not even cleared.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            RrxSurfaceData data;
            RrxSurfaceDataArray array = obj as RrxSurfaceDataArray;
            if (array != null)
            {
                // Cleared before copying so that repeated copies do not pile up items.
                base.removeAll();
                // Only a debug message: the copy goes on and the clones get a null parent.
                if (this.mParentData == null)
                {
                    RrxUtil.dbgMessage("RrxSurfaceDataArray mParentData member is null!");
                }
                for (int i = 0; i < array.size(); i++)
                {
                    RrxSurfaceData source = array.getAt(i) as RrxSurfaceData;
                    if (source != null)
                    {
                        // Each item is cloned and then filled by copyFrom, so the copy does not
                        // share the source item, and is then re-parented to this array's owner.
                        data = source.clone() as RrxSurfaceData;
                        if (data != null)
                        {
                            data.copyFrom(source, context);
                            data.ParentData = this.mParentData;
                            this.add(data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans items in order and stops at the first one holding the element; surfaceData is left
        /// on that item and kOk returned, otherwise it is set to null and kNotFound returned.
        /// Furnishing items are matched by walking their element list and comparing integer ids,
        /// the others through their element list's find.
        /// </summary>
        public ResultStatus getSurfaceDataByElement(int elemIntegerId, ref RrxSurfaceData surfaceData)
        {
            for (int index = 0; index < base.mKeys.Count; index++)
            {
                int position = 0;
                RrxSurfaceData data = base.mKeys[index] as RrxSurfaceData;
                // The out value tracks the item being checked, so it must be reset to null after a
                // failed scan.
                surfaceData = data;
                if (data != null)
                {
                    // An exact type test: an RrxFurnishingObjectData item takes the linear scan,
                    // any other item takes the find call.
                    if (surfaceData.GetType() == typeof(RrxFurnishingObjectData))
                    {
                        RrxFurnishingObjectData furnishingData = surfaceData as RrxFurnishingObjectData;
                        if (furnishingData != null)
                        {
                            for (position = 0; position < furnishingData.Elements.size(); position++)
                            {
                                RrxElementId id = (RrxElementId) furnishingData.Elements.getAt(position);
                                if ((id != null) && (id.ElementId.IntegerValue == elemIntegerId))
                                {
                                    return ResultStatus.kOk;
                                }
                            }
                        }
                    }
                    else if (surfaceData.Elements.find(elemIntegerId, ref position))
                    {
                        return ResultStatus.kOk;
                    }
                }
            }
            surfaceData = null;
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Rejects a null wrapper or a null inner id with kInvalidInput before the integer-id
        /// search, leaving surfaceData untouched in that case.
        /// </summary>
        public ResultStatus getSurfaceDataByElement(RrxElementId elemId, ref RrxSurfaceData surfaceData)
        {
            if (elemId == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (elemId.ElementId == null)
            {
                return ResultStatus.kInvalidInput;
            }
            return this.getSurfaceDataByElement(elemId.ElementId.IntegerValue, ref surfaceData);
        }

        /// <summary>
        /// Same checks as the RrxElementId overload, applied to the Revit element and its Id.
        /// </summary>
        public ResultStatus getSurfaceDataByElement(Element elem, ref RrxSurfaceData surfaceData)
        {
            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (elem.Id == null)
            {
                return ResultStatus.kInvalidInput;
            }
            return this.getSurfaceDataByElement(elem.Id.IntegerValue, ref surfaceData);
        }

        /// <summary>
        /// Searches each item's faces in order and returns kOk at the first face whose own subarea
        /// lookup succeeds; if none does, subareaData is set to null and kNotFound returned.
        /// </summary>
        public ResultStatus getSubareaDataByElement(int elemIntegerId, ref RrxSurfaceSubareaData subareaData)
        {
            for (int index = 0; index < base.mKeys.Count; index++)
            {
                RrxSurfaceData data = base.mKeys[index] as RrxSurfaceData;
                if (data != null)
                {
                    for (int position = 0; position < data.FaceArray.size(); position++)
                    {
                        RrxFaceData faceData = data.FaceArray.getAt(position) as RrxFaceData;
                        if ((faceData != null) && (faceData.getSubareaDataByElement(elemIntegerId, ref subareaData) == ResultStatus.kOk))
                        {
                            return ResultStatus.kOk;
                        }
                    }
                }
            }
            subareaData = null;
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Writes nothing when stream is null; otherwise a named block holding the surface type,
        /// then one description line and the full parameter dump per item.
        /// </summary>
        public void listAllParameters(RrxStreamWriterText stream)
        {
            RrxSurfaceData data = null;
            if (stream != null)
            {
                stream.writeBlockStart("RrxSurfaceDataArray");
                // The surface type is read from the first item only, so an empty array or a first
                // item that is not surface data prints unknown.
                if (base.size() > 0)
                {
                    data = base.getAt(0) as RrxSurfaceData;
                }
                if (data != null)
                {
                    stream.writeLine("RoomSurfaceType: ", RrxUiConvertRmq.roomSurfaceTypeToString(data.getRoomSurfaceType()));
                }
                else
                {
                    stream.writeLine("RoomSurfaceType: unknown");
                }
                for (int i = 0; i < base.size(); i++)
                {
                    data = base.getAt(i) as RrxSurfaceData;
                    if (data != null)
                    {
                        stream.writeLine(string.Format("item[{0}]: {1}", i, data.Description));
                        data.listAllParameters(stream);
                    }
                }
                stream.writeBlockEnd("RrxSurfaceDataArray");
            }
        }

        /// <summary>
        /// kInvalid returns kNotModified at once; kComputeSurfaceMap needs data to be an RrxMap or
        /// returns kInvalidInput; any other type is passed on to the items unchecked.
        /// </summary>
        public ResultStatus process(ProcessType processType, object data)
        {
            ResultStatus status = ResultStatus.kNotModified;
            RrxMap map = null;
            if (processType == ProcessType.kComputeSurfaceMap)
            {
                map = data as RrxMap;
                if (map == null)
                {
                    return ResultStatus.kInvalidInput;
                }
            }
            else if (processType == ProcessType.kInvalid)
            {
                return ResultStatus.kNotModified;
            }
            for (int i = 0; i < base.size(); i++)
            {
                RrxSurfaceData surfaceData = base.getAt(i) as RrxSurfaceData;
                if (surfaceData != null)
                {
                    // In the surface-map case each item is added to the map with this array before
                    // it is processed.
                    if (processType == ProcessType.kComputeSurfaceMap)
                    {
                        map.add(surfaceData, this);
                    }
                    // Each item overwrites status, so the result is that of the last item
                    // processed, or kNotModified when no item is surface data.
                    status = surfaceData.process(processType, data);
                }
            }
            return status;
        }

        public RrxRoomQuantityData ParentData
        {
            get
            {
                return this.mParentData;
            }
            set
            {
                this.mParentData = value;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The base is disposed in finally so it still runs if cleanUp throws.
            if (disposing)
            {
                try
                {
                    this.cleanUp();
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
