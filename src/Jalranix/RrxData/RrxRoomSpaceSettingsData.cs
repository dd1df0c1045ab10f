/*
 * Keeps three drawing switches, for boxes, room boxes and the grid, in a single shared settings
 * object and exchanges them with a property dialog. createProperties adds a property array named
 * RoomSpaceSettings with one checkbox per switch, setDataToDialog copies the fields into those
 * checkboxes, and getDataFromDialog copies them back. The array name and checkbox labels must
 * match across the three methods, since properties are looked up by these strings. The object is
 * obtained through instance(); the private constructor turns boxes off and room boxes and grid on.
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Jalranix.RrxApplication;
using Jalranix.RrxUtils;
using Jalranix.RrxGeometry;

namespace Jalranix.RrxData
{
    public class RrxRoomSpaceSettingsData : RrxCustomData
    {
        /// <summary>
        /// Single shared instance, created by instance() on its first call and kept afterwards.
        /// </summary>
        static RrxRoomSpaceSettingsData mInstance = null;

        private bool mbDrawBoxes;
        private bool mbDrawRoomBoxes;
        private bool mbDrawGrid;

        private RrxRoomSpaceSettingsData()
            : base()
        {
            mbDrawBoxes = false;
            mbDrawRoomBoxes = true;
            mbDrawGrid = true;
        }

        /// <summary>
        /// The checkboxes start unchecked at positions 1 to 3; their real values arrive later
        /// through setDataToDialog. If the array cannot be created no checkbox is added, and the
        /// creation status is returned as is.
        /// </summary>
        override public ResultStatus createProperties(RrxProperties.RrxPropertyArrayArray properties)
        {
            if (properties == null)
                return ResultStatus.kInvalidInput;
            RrxProperties.RrxPropertyArray pArray = null;
            ResultStatus eStatus = properties.createPropertyArray
            (
                ref pArray,
                "RoomSpaceSettings",
                0
            );
            if (pArray != null)
            {
                RrxProperties.RrxPropertyCheckBox.createProperty
                (
                    "Draw Boxes",
                    pArray,
                    1,
                    false
                );


                RrxProperties.RrxPropertyCheckBox.createProperty
                (
                    "Draw Room Boxes",
                    pArray,
                    2,
                    false
                );

                RrxProperties.RrxPropertyCheckBox.createProperty
                (
                    "Draw Grid",
                    pArray,
                    3,
                    false
                );

            }
            return eStatus;
        }

        override public ResultStatus setDataToDialog(RrxProperties.RrxPropertyArrayArray properties, bool bAdd)
        {
            if (properties == null)
                return ResultStatus.kInvalidInput;
            // One parameter object is reused: each setValue overwrites it before the next checkbox
            // is updated.
            using (RrxProperties.RrxPropertyParameters parms = new RrxProperties.RrxPropertyParameters())
            {
                RrxProperties.RrxPropertyArray pArray = null;
                properties.getPropertyArray(ref pArray, "RoomSpaceSettings");
                // A missing array is not treated as an error, and no field is copied.
                if (pArray == null)
                    return ResultStatus.kOk;

                parms.setValue(mbDrawBoxes, bAdd, false, false, null);
                RrxProperties.RrxPropertyBase.setPropertyValue
                (
                    "Draw Boxes",
                    pArray,
                    parms
                );
                parms.setValue(mbDrawRoomBoxes, bAdd, false, false, null);
                RrxProperties.RrxPropertyBase.setPropertyValue
                (
                    "Draw Room Boxes",
                    pArray,
                    parms
                );
                parms.setValue(mbDrawGrid, bAdd, false, false, null);
                RrxProperties.RrxPropertyBase.setPropertyValue
                (
                    "Draw Grid",
                    pArray,
                    parms
                );
            }
            return ResultStatus.kOk;
        }

        override public ResultStatus getDataFromDialog(RrxProperties.RrxPropertyArrayArray properties)
        {
            using (RrxProperties.RrxPropertyParameters parms = new RrxProperties.RrxPropertyParameters())
            {
                if (properties == null)
                    return ResultStatus.kInvalidInput;
                RrxProperties.RrxPropertyArray pArray = null;
                properties.getPropertyArray(ref pArray, "RoomSpaceSettings");
                if (pArray == null)
                    return ResultStatus.kOk;
                // A switch changes only when its read returns kOk; otherwise the field keeps its
                // previous value, so a bValue left over from an earlier read is never applied.
                bool bValue = false;
                if (RrxProperties.RrxPropertyCheckBox.getPropertyValue
                (
                    ref bValue,
                    "Draw Boxes",
                    pArray
                ) == ResultStatus.kOk)
                {
                    mbDrawBoxes = bValue;
                }

                if (RrxProperties.RrxPropertyCheckBox.getPropertyValue
                (
                    ref bValue,
                    "Draw Room Boxes",
                    pArray
                ) == ResultStatus.kOk)
                {
                    mbDrawRoomBoxes = bValue;
                }

                // A failed read of Draw Grid returns kOk early, the same result the other switches
                // give when their read fails.
                if (RrxProperties.RrxPropertyCheckBox.getPropertyValue
                (
                    ref bValue,
                    "Draw Grid",
                    pArray
                ) != ResultStatus.kOk)
                    return ResultStatus.kOk;
                mbDrawGrid = bValue;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Edits in the dialog take effect only through getDataFromDialog; this hook ignores them.
        /// </summary>
        override public ResultStatus onPropertyModified(RrxProperties.RrxPropertyBase propertyModified)
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Nothing is highlighted; the method always reports kTransactionAborted.
        /// </summary>
        override public ResultStatus highlight(object obj)
        {
            return ResultStatus.kTransactionAborted;
        }

        public bool DrawBoxes
        {
            get
            {
                return mbDrawBoxes;
            }
            set
            {
                mbDrawBoxes = value;
            }
        }
        public bool DrawRoomBoxes
        {
            get
            {
                return mbDrawRoomBoxes;
            }
            set
            {
                mbDrawRoomBoxes = value;
            }
        }
        public bool DrawGrid
        {
            get
            {
                return mbDrawGrid;
            }
            set
            {
                mbDrawGrid = value;
            }
        }
        /// <summary>
        /// Creates the object on the first call and returns the same one afterwards.
        /// </summary>
        public static RrxRoomSpaceSettingsData instance()
        {
            if (mInstance == null)
            {
                mInstance = new RrxRoomSpaceSettingsData();
                if (mInstance == null)
                    return null;
            }
            return mInstance;
        }
    }
}
