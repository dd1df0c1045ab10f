using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Jalranix.RrxEnums;
using Jalranix.RrxData;
using Jalranix.RrxApplication;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;

namespace Jalranix.RrxDataManagers
{
    /// <summary>
    /// since 2.1
    /// This is the manager class for computation height of Revit Level and Room instances.
    /// It provides all the APIs to get and set the Computation Height of Level/Room based 
    /// on some information provided as input to the APIs.
    /// It provides the below pubiic methods:
    /// - instance()
    ///   This is a static method that will return an instance of the manager class.
    /// - setComputationHeight
    ///   This method sets the computation height of the levels to the provided value.
    /// - getComputationHeight
    ///   This method provides the computation height value of all the levels as 
    ///   an out variable.
    /// - setLevelComputationHeight()
    ///   Sets the computation height of one level.
    /// - setLevelComputationHeight ()
    ///   Sets the computation height of one level based on the data provided as 
    ///   input to the API.
    /// - getLevelComputationHeight()
    ///   Provides the computation height of the given level.
    /// - getRoomComputationHeight()
    ///   Provides the computation height of the given room.
    /// - storeInitialComputationHeightValues()
    ///   Stores the initial computation height values before the first modification
    ///   is done.
    /// - applyInitialComputationHeightValues()
    ///   Sets the initial computation heights saved through the method 
    ///   storeInitialComputationHeightValues()
    /// - reset()
    ///   Clears the information stored by the manager. 
    /// </summary>
    public class RrxComputationHeightManager
    {
        /// <summary>
        /// Lazily created singleton, not thread-safe; init() does nothing.
        /// </summary>
        static RrxComputationHeightManager mpManager = null;
        /// <summary>
        /// Keyed by Level object reference, so the same level fetched again as a new wrapper object
        /// would count as a different key.
        /// </summary>
        private readonly Dictionary<Level, RrxLevelData> levelComputationHeightMap = new Dictionary<Level, RrxLevelData>();
        /// <summary>
        /// since 2.1
        /// Default constructor.
        /// </summary>
        public RrxComputationHeightManager() { levelComputationHeightMap.Clear(); }

        /// <summary>
        /// since 2.1
        /// Instance method.
        /// Provides an instance of the manager class.
        /// </summary>
        public static RrxComputationHeightManager instance()
        {
            if (mpManager == null)
            {
                mpManager = new RrxComputationHeightManager();
                if (mpManager != null) mpManager.init();
            }
            return mpManager;
        }

        /// <summary>
        /// since 2.1
        /// This function sets the computation heigth for all the Levels,Rooms acroos 
        /// the current building model.
        /// </summary>
        ///<param name="dComputationHeightValue">The computation height value to be set to all the Levels, Rooms</param>       
        public ResultStatus setComputationHeight(Double dComputationHeightValue)
        {
            // Negative heights are rejected before any level is touched. The call writes
            // parameters, so it needs an open transaction on the current document.
            if ((int)RrxUtilDb.compare(dComputationHeightValue, 0.0) == -1) return ResultStatus.kInvalidData;

            // All levels of the current context's document; levels whose parameter is missing or
            // read-only are skipped silently, and the call still reports success.
            FilteredElementIterator itrLevel = new FilteredElementCollector(RrxContext.currentContext().document())
                                                    .OfClass(typeof(global::Autodesk.Revit.DB.Level))
                                                    .GetElementIterator();
            itrLevel.Reset();

            // Loop through all the levels and set the computation height to the user specified value.
            while (itrLevel.MoveNext())
            {
                Level level = itrLevel.Current as Level;
                if (level != null)
                    this.setLevelComputationHeight(level, dComputationHeightValue);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// since 2.1
        /// This function gets the computation heigth value of all the levels across the 
        /// buidling model.
        /// </summary>
        /// <param name="bVaries">Provides a value indicating whether the computation height varies across levels/rooms.</param>
        /// <param name="dComputationHeightValue">The computation height value</param>
        public unsafe ResultStatus getComputationHeight(Boolean* bVaries, Double* dComputationHeightValue)
        {
            // For the first time check for varying values.
            // Also get the computation height.
            Double dCurrent;
            // Compares each level only with the first one found. For example, heights 2.5, 2.5,
            // 3.0 stop at the third level with bVaries true and value 0.0.
            Double dDefault = 0.0;
            Int32 iCount = 0;
            *bVaries = false;         // First assume that it does not vary.
            *dComputationHeightValue = 0.0;    // Default value is yet 0.0
            FilteredElementIterator itrLevel = new FilteredElementCollector(RrxContext.currentContext().document())
                                                    .OfClass(typeof(global::Autodesk.Revit.DB.Level))
                                                    .GetElementIterator();
            itrLevel.Reset();

            // Loop through all the levels.
            Level level;
            while (itrLevel.MoveNext())
            {
                level = itrLevel.Current as Level;
                if (level != null)
                {
                    // Levels without the parameter are not counted. With no levels at all, the
                    // result is bVaries false and value 0.0.
                    Parameter param = level.get_Parameter(BuiltInParameter.LEVEL_ROOM_COMPUTATION_HEIGHT);
                    if (param != null)
                    {
                        dCurrent = param.AsDouble();
                        ++iCount;
                        if (iCount > 1)
                        {
                            // Exact double equality, unlike the tolerance-based compare used in
                            // the setters.
                            if (dCurrent != dDefault)
                            {
                                *bVaries = true;
                                *dComputationHeightValue = 0.0;
                                break;
                            }
                        }
                        *dComputationHeightValue = dCurrent;
                        dDefault = dCurrent;
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// since 2.1
        /// This function sets the computation heigth for a level specified by its name.
        /// </summary>
        /// <param name="sLevelName">Name of the level whoes computation height has to be changed.</param>
        /// <param name="dComputationHeightValue">The computation height value to be set to the level.</param>
        public ResultStatus setLevelComputationHeight(String sLevelName, Double dComputationHeightValue)
        {
            FilteredElementIterator itrLevel = new FilteredElementCollector(RrxContext.currentContext().document())
                                                    .OfClass(typeof(global::Autodesk.Revit.DB.Level))
                                                    .GetElementIterator();
            itrLevel.Reset();

            // Loop through all the levels and set the computation height to the user specified value.
            Level level;
            while (itrLevel.MoveNext())
            {
                level = itrLevel.Current as Level;
                // Ordinal, case-sensitive comparison; only the first level with a matching name is
                // changed.
                if (level != null && level.Name.CompareTo(sLevelName) == 0)
                {
                    return this.setLevelComputationHeight(level, dComputationHeightValue);
                }
            }
            // Returned only when no level has that name; a read-only parameter still comes back as
            // success.
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// since 2.1
        /// This function sets the computation height for a given level.
        /// </summary>
        /// <param name="pLevel">A valid Revit Level object whose computation height has to be changed.</param>
        /// <param name="data">The computation height value to be set to the level.</param>
        public ResultStatus setLevelComputationHeight(Level pLevel, RrxLevelData data)
        {
            if (data == null)
            {
                return ResultStatus.kInvalidInput;
            }
            return this.setLevelComputationHeight(pLevel, data.ComputationHeight);
        }

        /// <summary>
        /// since 2.1
        /// This function sets the computation height for a given level.
        /// </summary>
        /// <param name="pLevel">A valid Revit Level object whose computation height has to be changed.</param>
        /// <param name="dComputationHeightValue">The computation height value to be set to the level.</param>
        public ResultStatus setLevelComputationHeight(Level pLevel, Double dComputationHeightValue)
        {
            if (pLevel == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if ((int)RrxUtilDb.compare(dComputationHeightValue, 0.0) == -1)
            {
                return ResultStatus.kInvalidData;
            }

            Parameter param = pLevel.get_Parameter(BuiltInParameter.LEVEL_ROOM_COMPUTATION_HEIGHT);
            if (null != param)
            {
                // Read-only parameters are left alone without any error.
                if (false == param.IsReadOnly)
                {
                    param.Set(dComputationHeightValue);
                }
            }
            return ResultStatus.kOk;
        }
        /// <summary>
        /// since 2.1
        /// This function gets the computation height for a given level.
        /// </summary>
        /// <param name="pLevel">A valid Revit Level object whose computation height has to be dealt with.</param>
        /// <param name="data">The obtained computation height value.</param>
        public ResultStatus getLevelComputationHeight(Level pLevel, RrxLevelData data)
        {
            if (data == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (pLevel == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // On kParameterNotSet the data is left unchanged.
            Parameter param = pLevel.get_Parameter(BuiltInParameter.LEVEL_ROOM_COMPUTATION_HEIGHT);
            if (param == null)
            {
                return ResultStatus.kNotSet;
            }
            data.ComputationHeight = param.AsDouble();

            return ResultStatus.kOk;
        }
        /// <summary>
        /// since 2.1
        /// This function gets the computation height for a given level.
        /// </summary>
        /// <param name="pLevel">A valid Revit Level object whose computation height has to be dealt with.</param>
        /// <param name="dComputationHeightValue">The obtained computation height value.</param>
        public unsafe ResultStatus getLevelComputationHeight(Level pLevel, Double* dComputationHeightValue)
        {
            if (pLevel == null)
            {
                return ResultStatus.kInvalidInput;
            }

            Parameter param = pLevel.get_Parameter(BuiltInParameter.LEVEL_ROOM_COMPUTATION_HEIGHT);
            if (param == null)
            {
                return ResultStatus.kNotSet;
            }
            *dComputationHeightValue = param.AsDouble();

            return ResultStatus.kOk;
        }
        /// <summary>
        /// since 2.1
        /// This function gets the computation height for a given Room.
        /// </summary>
        /// <param name="pRoom">A valid Revit Room object whose computation height has to be dealt with.</param>
        /// <param name="dComputationHeightValue">The obtained computation height value.</param>
        public unsafe ResultStatus getRoomComputationHeight(Room pRoom, Double* dComputationHeightValue)
        {
            if (pRoom == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Uses the room parameter ROOM_COMPUTATION_HEIGHT, not the level one.
            Parameter param = pRoom.get_Parameter(BuiltInParameter.ROOM_COMPUTATION_HEIGHT);
            if (param == null)
            {
                return ResultStatus.kNotSet;
            }
            *dComputationHeightValue = param.AsDouble();

            return ResultStatus.kOk;
        }
        /// <summary>
        /// since 2.1
        /// Stores the initial computation height values so that they can be accessible later on
        /// any other method in the same module or from outside any module. 
        /// initial values mean the values of computation height before the first modification.
        /// </summary>
        public ResultStatus storeInitialComputationHeightValues()
        {
            // Clear the previously stored values.
            levelComputationHeightMap.Clear();

            FilteredElementIterator itrLevel = new FilteredElementCollector(RrxContext.currentContext().document())
                                                    .OfClass(typeof(global::Autodesk.Revit.DB.Level))
                                                    .GetElementIterator();
            itrLevel.Reset();

            // Loop through all the levels and store the computation height.
            while (itrLevel.MoveNext())
            {
                Level level = itrLevel.Current as Level;
                if (level != null)
                {
                    RrxLevelData info = new RrxLevelData();
                    // The status is ignored: a level without the parameter is still stored, with
                    // height 0.0, and applying the stored values later would write 0.0 to it.
                    this.getLevelComputationHeight(level, info);
                    // Add throws on a duplicate key; the map is cleared first, so one pass over
                    // the levels stays unique.
                    this.levelComputationHeightMap.Add(level, info);
                }
            }

            return ResultStatus.kOk;
        }
        /// <summary>
        /// since 2.1
        /// Sets the initial computation heights which are previously saved by 
        /// invoking storeInitialComputationHeightValues
        /// </summary>
        public ResultStatus applyInitialComputationHeightValues()
        {
            // Check whether the initial computation height values are saved before by invoking storeInitialComputationHeightValues.
            if (levelComputationHeightMap.Count == 0)
            {
                // An empty map means nothing was stored or reset() ran in between; nothing is
                // written in that case.
                return ResultStatus.kNotSet;
            }
            // Loop through all the stored levels and set the computation height.
            foreach (KeyValuePair<Level, RrxLevelData> root in this.levelComputationHeightMap)
            {
                Level level = root.Key;
                if (level != null)
                {
                    RrxLevelData info = root.Value;
                    if (info != null)
                    {
                        // Writes parameters, so it needs an open transaction; levels deleted since
                        // the values were stored are not checked.
                        this.setLevelComputationHeight(level, info.ComputationHeight);
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// since 2.1
        /// This function clears the current settings and set the object
        ///  to the initial de-- state.
        /// </summary>
        public void reset()
        {
            levelComputationHeightMap.Clear();
        }
        /// <summary>
        /// since 2.1
        /// Classwide data- members initialization
        /// </summary>
        private void init() { }
    }
}
