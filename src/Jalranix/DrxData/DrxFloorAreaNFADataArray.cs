/*
 * Keeps the list of net floor area entries as room data, built from all rooms in the project, from
 * a given room list, or as one formula entry with a fixed area. Room entries are filled by the
 * room manager and numbered by their position. Formula entries replace the whole list and are
 * marked as not using selection. The static validateData checks a single room entry without
 * touching the list.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;
using Jalranix.DrxGeometry;
using Jalranix.DrxData;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxDataManagers;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using SpatialElement = Autodesk.Revit.DB.SpatialElement;

using Jalranix.PrilavelData;

namespace Jalranix.DrxData
{
    /// <summary>
    /// Collection of Drx net floor area data class.
    /// </summary>
    public class DrxFloorAreaNFADataArray : DrxRoomDataArray
    {
        // use selection
        private YesNo mUseSelection;
        /// <summary>
        /// Default constructor of DrxFloorAreaNFADataArray.
        /// </summary>
        public DrxFloorAreaNFADataArray()
        {
            try
            {
                // The shared room default serves as the default item; a failure disposes the array
                // and rethrows.
                mDefaultData = PrilavelRoomData.getDefaultData();
            }
            catch
            {
                // dispose
                Dispose(true);
                throw;
            }
        }

        #region public member functions

        /// <summary>
        /// Refresh all rooms.
        /// </summary>
        /// <returns>Result status.</returns>
        public ResultStatus refreshAllRooms()
        {
            ResultStatus status;

            // The temporary room array is disposed once initFromRooms returns.
            using (ElementArray allRooms = new ElementArray())
            {
                DrxRoomManager.instance().getAllRoomsInProject(allRooms);

                status = initFromRooms(allRooms);
            }

            return status;
        }

        /// <summary>
        /// Add formula floor area data to the list.
        /// </summary>
        /// <param name="area">Area.</param>
        /// <returns></returns>
        public ResultStatus addFormulaData(double area)
        {
            PrilavelRoomData newData = new PrilavelRoomData();

            DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);

            DrxAreaCalculationOptionsData options = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;

            if (rm == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (newData == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The list is cleared, so the formula entry is the only one and gets id 0.
            removeAll();

            // Set name parameter
            newData.Number = String.Empty;
            string str;
            // The DIN 277-2016 standard uses its own name key; missing options fall back to the
            // general key.
            if (options != null
                &&
                (int)DrxEnums.AreaCalculationStandard.kDeuDIN277_2016 == options.CurrentStandard)
            {
                str = "StrNRAFormulaDIN277-2016";
            }
            else
            {
                str = "StrNFAFormula";
            }
            newData.CategoryData.Name = rm.getString(str);

            // set the area
            newData.RealArea = area;

            // Set comment parameter
            newData.CategoryData.Comments = String.Empty;
            // Set reduction type
            newData.ReductionData.ReductionType = RoomReductionType.kNone;
            // Set use selection
            newData.UseSelection = YesNo.kNo;
            newData.setDataId(size());

            add(newData);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Update existing data only.
        /// </summary>
        /// <param name="area">Area.</param>
        /// <returns></returns>
        public ResultStatus updateFormulaData(double area)
        {
            // With exactly one entry, only its area and selection flag change. Other counts
            // rebuild one formula entry, keeping the first entry's name, comments and custom data.
            PrilavelRoomData stored_data = null;

            // if size > 1
            if (size() != 1)
            {
                stored_data = null;

                if (size() > 0)
                {
                    stored_data = getAt(0) as PrilavelRoomData;
                }

                // remove all data
                removeAll();

                // add formula data
                ResultStatus status = addFormulaData(area);

                if (status != ResultStatus.kOk)
                {
                    return status;
                }

                if (stored_data != null && size() > 0)
                {
                    PrilavelRoomData data = getAt(0) as PrilavelRoomData;

                    if (data == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    if (data.CategoryData == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    // copy name and comment from save data
                    data.Name = stored_data.Name;
                    data.CategoryData.Comments = stored_data.CategoryData.Comments;
                    // copy custom data
                    data.CategoryData.CustomDataArray.op_Assign(stored_data.CategoryData.CustomDataArray);
                }
            }

            PrilavelRoomData formula_data = getAt(0) as PrilavelRoomData;

            if (formula_data == null)
            {
                return ResultStatus.kInvalidInput;
            }

            formula_data.RealArea = area;
            // The selection flag is reset to kNo on every successful call, also when the single
            // existing entry is kept.
            formula_data.UseSelection = YesNo.kNo;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Init NFA data array from Revit rooms.
        /// </summary>
        /// <param name="rooms">Array of Revit rooms.</param>
        /// <returns></returns>
        public ResultStatus initFromRooms(ElementArray rooms)
        {
            PrilavelRoomData data = null;

            if (rooms == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Existing entries are dropped even if no room is accepted afterwards.
            removeAll();

            foreach (Element _room in rooms)
            {
                // Non-room elements are skipped, and so is a room whose data cannot be read, so
                // ids follow the accepted rooms only. Example: five elements with two non-rooms
                // and one failed read give ids 0 and 1.
                Room room = _room as Room;

                if (room == null)
                {
                    continue;
                }

                data = new PrilavelRoomData();

                if (data == null)
                {
                    continue;
                }

                if (DrxRoomManager.instance().getRoomData(room, ref data) == ResultStatus.kOk)
                {
                    data.setDataId(size());

                    add(data);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Validate rooms.
        /// </summary>
        /// <param name="roomData">Data from rooms.</param>
        /// <returns>Result status.</returns>
        public static ResultStatus validateData(PrilavelRoomData roomData)
        {
            if (roomData.Element == null)
            {
                return ResultStatus.kNoSelection;
            }

            // kOk only for a room element that has a location; any other element type, or a room
            // without a location, gives kNoSelection.
            Room room = roomData.Element as Room;

            if (room != null && room.Location != null)
            {
                return ResultStatus.kOk;
            }
            else
            {
                return ResultStatus.kNoSelection;
            }
        }
        /// <summary>
        /// Get/set operation on member variable.
        /// </summary>
        public YesNo UseSelection
        {
            get { return mUseSelection; }
            set { mUseSelection = value; }
        }

        private void releaseManagedResources()
        {
        }

        // Override the Dispose method to
        // explictly free managed resource
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                // Finalizer path: only the base class is called.
                base.Dispose(disposing);
                return;
            }
            // dispose of managed resources
            try
            {
                // The finally block makes the base dispose run even if releasing this class's
                // resources throws.
                releaseManagedResources();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        #endregion
    }
}
