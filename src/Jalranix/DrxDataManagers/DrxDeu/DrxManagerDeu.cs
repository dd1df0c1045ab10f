/*
 * Acts as the German-standard custom manager for area calculation. It creates German custom data
 * objects and algorithms and links them to their standard parents, loads room categories from
 * comma-separated files, reads niche option values and writes the current settings to the log. For
 * the area-related types, createData and createAlgorithm choose between a DIN277_2016 class and
 * the other class at creation time, based on the current standard in the internationalization
 * manager's options. That option must therefore be set before creation. German options are always
 * read from element 0 of an options object's custom data array, and a shared instance is lazily
 * created and returned by instance().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxEnums.DrxDeu;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxData.DrxDeu;
using Jalranix.DrxUi;

namespace Jalranix.DrxDataManagers.DrxDeu
{
    public class DrxManagerDeu : DrxICustomManager, DrxIProjectResourceHandler, System.IDisposable
    {
        #region Protected data

        /// <summary>
        /// Holds the shared instance that instance() creates on its first call.
        /// </summary>
        private static DrxManagerDeu mInstance = null;

        /// <summary>
        /// Owned by this manager and disposed together with it.
        /// </summary>
        protected readonly DrxMap mAlgorithmMap = new DrxMap();
        /// <summary>
        /// getOptionData indexes this array by component type.
        /// </summary>
        protected readonly DrxArray mOptionsDataArray = new DrxArray();
        #endregion

        protected virtual void Dispose(bool disposing)
        {
            // Only the managed fields are released, and only on an explicit Dispose call. The
            // finally block makes sure the algorithm map is disposed even if disposing the options
            // array throws.
            if (disposing)
            {
                try
                {
                    mOptionsDataArray.Dispose();
                }
                finally
                {
                    mAlgorithmMap.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region DrxICustomManager Interface Abstraction

        /// <summary>
        /// Resets project resource to the factory defaults
        /// </summary>
        public virtual ResultStatus resetProjectResource()
        {
            // Nothing is reset; the call reports success without touching any data.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Deletes project resource
        /// </summary>
        public virtual ResultStatus purgeProjectResource()
        {
            // Purging is not supported here, so callers always get kFail.
            return ResultStatus.kFail;
        }

        /// <summary>
        /// Sets project resource to a specific culture
        /// </summary>
        /// <param name="culture">culture type</param>
        public virtual ResultStatus setCultureToProjectResource(Culture culture)
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Creates standard data
        /// </summary>
        /// <param name="standardData">Parent standard data implementation</param>
        /// <param name="data">Custom data implementation to be created (input/output)</param>
        /// <param name="dataType">Custom data type</param>
        public virtual ResultStatus createData(DrxStandardData standardData, ref DrxCustomData data, int dataType)
        {
            // Without a parent there is nowhere to attach the new object, so nothing is created
            // and data is left as passed in.
            if (null == standardData)
            {
                return ResultStatus.kNullReference;
            }

			// For the four area-related types, the DIN277_2016 class is chosen when the current
			// standard is kDeuDIN277_2016, and the other class otherwise, including when the
			// options are null. AreaCalcOptions has a single class for every standard.
			if (DrxDeuDataType.AreaCalcOptions == (DrxDeuDataType)dataType)
            {
                data = new DrxDeuAreaCalculationOptionsData();
            }
			else if(DrxDeuDataType.FloorDataBase == (DrxDeuDataType)dataType)
			{
				DrxAreaCalculationOptionsData standardDesignation = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
				if(null != standardDesignation && standardDesignation.CurrentStandard == (int)AreaCalculationStandard.kDeuDIN277_2016)
				{
					data = new DrxDeuFloorDataBaseDIN277_2016();
				}
				else
				{
					data = new DrxDeuFloorDataBase();
				}
            }
			else if(DrxDeuDataType.RoomCategoryData == (DrxDeuDataType)dataType)
			{
				DrxAreaCalculationOptionsData standardDesignation = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
				if(null != standardDesignation && standardDesignation.CurrentStandard == (int)AreaCalculationStandard.kDeuDIN277_2016)
				{
					data = new DrxDeuRoomCategoryDataDIN277_2016();
				}
				else
				{
					data = new DrxDeuRoomCategoryData();
				}
            }
			else if(DrxDeuDataType.CFAData == (DrxDeuDataType)dataType)
            {
				DrxAreaCalculationOptionsData standardDesignation = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
				if(null != standardDesignation && standardDesignation.CurrentStandard == (int)AreaCalculationStandard.kDeuDIN277_2016)
				{
					data = new DrxDeuFloorAreaCFADataDIN277_2016();
				}
				else
				{
					data = new DrxDeuFloorAreaCFAData();
				}
            }
			else if(DrxDeuDataType.NFAData == (DrxDeuDataType)dataType)
			{
				DrxAreaCalculationOptionsData standardDesignation = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
				if(null != standardDesignation && standardDesignation.CurrentStandard == (int)AreaCalculationStandard.kDeuDIN277_2016)
				{
					data = new DrxDeuFloorAreaCFADataDIN277_2016();
				}
				else
				{
					data = new DrxDeuFloorAreaCFAData();
				}
			}
			else
            {
                // Any other type leaves data unchanged and attaches nothing.
                return ResultStatus.kInvalidInput;
            }

            DrxCustomData customData = data;
            if (null == customData)
            {
                return ResultStatus.kNullReference;
            }

            // The new object is linked both ways, pointing to its parent and appended to the
            // parent's custom data array. Calling this twice for the same type therefore adds two
            // entries.
            customData.ParentStandardData = standardData;
			standardData.CustomDataArray.add(data);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Creates algorithms corresponding to the supported standards
        /// </summary>
        public virtual ResultStatus createAlgorithm(DrxAlgorithmStandard standardAlgorithm, ref DrxAlgorithmCustom algorithm, int algorithmType)
        {
            // For kFloorData the class follows the same standard check as createData. The ref
            // argument receives the new object before standardAlgorithm is checked, so the caller
            // holds it even when kNullReference is returned.
            if ((int)AlgorithmType.kFloorData == algorithmType)
            {
                DrxAreaCalculationOptionsData standardDesignation = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
                if(null != standardDesignation && standardDesignation.CurrentStandard == (int)AreaCalculationStandard.kDeuDIN277_2016)
                {
                    algorithm = new DrxAlgorithmDeuFloorAreaComputeDIN277_2016();
                }
                else
                {
                    algorithm = new DrxAlgorithmDeuFloorAreaCompute();
                }

                if (null == standardAlgorithm)
                {
                    return ResultStatus.kNullReference;
                }

                DrxAlgorithmCustom algorithmCustom = algorithm;
                if (null == algorithmCustom)
                {
                    return ResultStatus.kNullReference;
                }

                // The algorithm points to its standard and is appended to the standard's custom
                // algorithm array.
                algorithmCustom.AlgorithmStandard = standardAlgorithm;
                standardAlgorithm.AlgorithmCustomArray.addAlgorithm(algorithm);
            }
            else if ((int)AlgorithmType.kMainSubRoom == algorithmType)
            {
                // The main/sub-room algorithm has one class for all standards and is not passed
                // back through the ref argument; it is only attached to standardAlgorithm.
                DrxAlgorithmDeuMainSubRoom algorithmMainSubroom = new DrxAlgorithmDeuMainSubRoom();

                if (null == standardAlgorithm)
                {
                    return ResultStatus.kNullReference;
                }
                if (null == algorithmMainSubroom)
                {
                    return ResultStatus.kNullReference;
                }

                algorithmMainSubroom.AlgorithmStandard = standardAlgorithm;
                standardAlgorithm.AlgorithmCustomArray.addAlgorithm(algorithmMainSubroom);
            }

            // Algorithm types other than these two are ignored and still report kOk.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Checks the custom data particular cross-dependencies (validations)
        /// </summary>
        public virtual ResultStatus checkCustomDataDependencies()
        {
            return ResultStatus.kOk;
        }

		/// <summary>
		/// Reset data
		/// </summary>
		public virtual void reset()
		{
		}

        /// <summary>
        /// Registers project resource handler
        /// </summary>
        /// <param name="projectResourceHandlerArray">DrxArray of registered resource handlers</param>
        public virtual ResultStatus registerProjectResourceHandler(DrxArray projectResourceHandlerArray)
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Imports room categories from a specified CSV file
        /// </summary>
        /// <param name="filePath">a csv file from which room categories are loaded</param>
        /// <param name="loadedRoomCategories">room categories just loaded</param>
        public virtual ResultStatus loadRoomCategoriesFromFile(string filePath,
                                                List<DrxDictionaryItemData> loadedRoomCategories)
        {
            DrxDictionaryItemData data = null;
            DrxDeuRoomCategoryData roomCategory = null;
            string[] fields;
            string line;
            char[] separator;
            RoomAreaRange conversionValue = new RoomAreaRange();

            if (null == loadedRoomCategories)
            {
                return ResultStatus.kNullReference;
            }

            // The list is cleared before the file is checked. A missing file leaves it empty,
            // while a failure after reading has begun leaves the entries added so far.
            loadedRoomCategories.Clear();

            if (!File.Exists(filePath))
            {
                return ResultStatus.kFail;
            }

            try
            {
                StreamReader myfile = new StreamReader(filePath);

                //Read a single line from the file.
                while (null != (line = myfile.ReadLine()))
                {
                    //Reset variables to initial values
                    data = null;
                    roomCategory = null;

                    //Space, comment or EOF.
                    if (string.IsNullOrEmpty(line) || line[0] == '\n' || line[0] == '*' || line[0] == '~')
                    {
                        continue;
                    }

                    //Separate the string into smaller tokens.
                    //Read the Database file
                    separator = new char[]
                    {
                        ','
                    };
                    fields = line.Split(separator);

                    if (fields != null)
                    {
                        // Each record needs eight comma-separated fields. A seven-field line
                        // without a trailing comma gets one appended, so its eighth field, the
                        // comments, is empty. For example, 'A,B,100,C,D,E,F' splits into 7 fields,
                        // becomes 'A,B,100,C,D,E,F,' and splits into 8.
                        if(line[line.Length-1] != ',' && fields.Length == 7)
                        {
                            line += ",";
                        }
                        separator = new char[]
                        {
                            ','
                        };
						fields = line.Split(separator);
						// Lines still short of eight fields are skipped. Fields past the eighth
						// are ignored, so any text after an eighth comma is dropped.
						if(fields.Length < 8)
						{
							continue;
						}

                        data = new DrxRoomCategoryDictionaryItemData();
						roomCategory = null;
                        // Each new dictionary item must already hold a German room category object
                        // at index 0 of its custom data. If it does not, loading stops at once
                        // with kNullReference.
                        if (0 < ((DrxRoomCategoryDictionaryItemData)data).RoomCategoryData.CustomDataArray.size())
                        {
                            roomCategory = ((DrxRoomCategoryDictionaryItemData)data).RoomCategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryData;
                        }

                        if (null == roomCategory)
                        {
                            return ResultStatus.kNullReference;
                        }

                        // Fields map in order to name, category, accountability, DIN277-1 area
                        // type, DIN277-2 use type, NFA division, range and comments, each trimmed.
                        data.Name = fields[0].Trim();
                        ((DrxRoomCategoryDictionaryItemData)data).RoomCategoryData.Category = fields[1].Trim();
                        String accountabilityStr = fields[2].Trim();
                        ((DrxRoomCategoryDictionaryItemData)data).RoomCategoryData.Accountability = 100;
                        try
                        {
                            ((DrxRoomCategoryDictionaryItemData)data).RoomCategoryData.Accountability = Int32.Parse(accountabilityStr);
                        }
                        catch (Exception e)
                        {
                            string message = e.Message;
                            ((DrxRoomCategoryDictionaryItemData)data).RoomCategoryData.Accountability = 100;
                        }

						roomCategory.AreaTypeDIN277_1 = fields[3].Trim();
						roomCategory.UseTypeDIN277_2 = fields[4].Trim();
						roomCategory.NFADivisionDIN277_2 = fields[5].Trim();
						// The range text is converted into conversionValue, which is declared once
						// before the loop and reused for every line.
						DrxDeuRoomCategoryData.convertRangeToRoomAreaRange(fields[6].Trim(), ref conversionValue);
						roomCategory.Range = conversionValue;
                        ((DrxRoomCategoryDictionaryItemData)data).RoomCategoryData.Comments = fields[7].Trim();

                        loadedRoomCategories.Add(data);
                    }
                }
                myfile.Close();
            }
            catch (Exception e)
            {
                // Any exception while opening or reading the file ends the load with kFail, and
                // the message is not passed on.
                string message = e.Message;
                return ResultStatus.kFail;
            }

            return ResultStatus.kOk;
        }

        #endregion

        /// <summary>
        /// Retrieves a specific option data
        /// </summary>
        /// <param name="type">a component type</param>
        /// <returns>a component</returns>
        public DrxCustomData getOptionData(DeuComponents type)
        {
            // Only component types 0 and 1 are looked up. Any other value, or an entry that is not
            // custom data, yields null.
            if (type >= 0 && (int)type < 2)
            {
                DrxCustomData data = mOptionsDataArray.getAt((int)type) as DrxCustomData;
                if (null == data)
                {
                    return null;
                }

                return data;
            }

            return null;
        }

        /// <summary>
        /// Writes settings to a log file
        /// </summary>
        public void writeSettingsToJournalFile()
        {
            // The settings are written as one block that opens with '<German Standard' and closes
            // with '>'.
            DrxLogManager.instance().WriteLine("<German Standard");
            String yesString = null;
            String noString = null;
            DrxAreaCalculationInternationalizationManager areaCalculationManager = DrxAreaCalculationInternationalizationManager.instance();
            DrxAreaCalculationOptionsData generalOptions = areaCalculationManager.AreaCalculationOptionsData;
            // Height line values come from the general area calculation options, not the German
            // options.
            DrxLogManager.instance().WriteLine("Height line 1 position: " + generalOptions.HeightLine1);

			if(generalOptions.UseHeightLine2)
			{
				yesString = "Yes";
				DrxLogManager.instance().WriteLine("Enable height line 2: " + yesString);
			}
			else
			{
				noString = "No";
				DrxLogManager.instance().WriteLine ("Enable height line 2: " + noString);
			}
            DrxLogManager.instance().WriteLine("Height line 2 position: " + generalOptions.HeightLine2);

            // Passing null makes the lookup fall back to the internationalization manager's
            // options. When no German options are found, the four ignore/threshold pairs are left
            // out of the log.
            DrxDeuAreaCalculationOptionsData data = getDeuAreaCalculationOptionsData(null);
            if (null != data)
            {
                if (data.IgnoreSubRoomAreaMin)
                {
                    yesString = "Yes";
                    DrxLogManager.instance().WriteLine("Ignore elements by area: " + yesString);
                }
                else
                {
                    noString = "No";
                    DrxLogManager.instance().WriteLine("Ignore elements by area: " + noString);
                }
                DrxLogManager.instance().WriteLine("Area equal to or less than: " + data.SubRoomAreaMin);

                if (data.IgnoreSubRoomHeightMin)
                {
                    yesString = "Yes";
                    DrxLogManager.instance().WriteLine("Ignore elements by height: " + yesString);
                }
                else
                {
                    noString = "No";
                    DrxLogManager.instance().WriteLine("Ignore elements by height: " + noString);
                }	
                DrxLogManager.instance().WriteLine("Height equal to or less than: " + data.SubRoomHeightMin);

                if (data.IgnoreStairRiserNumber)
                {
                    yesString = "Yes";
                    DrxLogManager.instance().WriteLine("Ignore stairs by riser count: " + yesString);
                }
                else
                {
                    noString = "No";
                    DrxLogManager.instance().WriteLine("Ignore stairs by riser count: " + noString);
                }
                DrxLogManager.instance().WriteLine("Riser count equal to or less than: " + data.StairRiserNumber);

                // This pair logs IncludeNichesGreater under the niche-depth label, with
                // NichesHeightMin as its threshold.
                if (data.IncludeNichesGreater)
                {
                    yesString = "Yes";
                    DrxLogManager.instance().WriteLine("Ignore niches by depth: " + yesString);
                }
                else
                {
                    noString = "No";
                    DrxLogManager.instance().WriteLine("Ignore niches by depth: " + noString);
                }
                DrxLogManager.instance().WriteLine("Depth equal to or less than: " + data.NichesHeightMin);
            }
            DrxLogManager.instance().WriteLine(">");
        }

		/// <summary>
		/// Retrieves the parameter of the custom data
		/// </summary>
		public ResultStatus getCustomDataParameter(DrxStandardData standardData, DeuParameters param, ref Object value)
		{
			if (null == standardData)
			{
				return ResultStatus.kNullReference;
			}

			// Only the two niche parameters are served, both from the German options of
			// standardData: kIgnoreNiches yields IncludeNichesGreater and kNicheHeightMin yields
			// NichesHeightMin. For any other parameter, value is left unchanged and kOk is
			// returned.
			if (DeuParameters.kIgnoreNiches == param || DeuParameters.kNicheHeightMin ==  param)
			{
                DrxDeuAreaCalculationOptionsData data = getDeuAreaCalculationOptionsData(standardData);
				if(null == data)
				{
					return ResultStatus.kNullReference;
				}
				if(DeuParameters.kIgnoreNiches == param)
				{
					value = data.IncludeNichesGreater;
				}
				else if(DeuParameters.kNicheHeightMin == param)
				{
					value = data.NichesHeightMin;
				}
			}

			//nothing to report
			return ResultStatus.kOk;
		}

        public DrxDeuAreaCalculationOptionsData getDeuAreaCalculationOptionsData(DrxStandardData standardData)
        {
            // A null argument falls back to the general options held by the internationalization
            // manager. The cast yields null when element 0 of the custom data array is of another
            // type.
            if(null == standardData)
            {
                standardData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
                if(null == standardData)
                {
                    return null;
                }
            }
            return standardData.CustomDataArray.getAt(0) as DrxDeuAreaCalculationOptionsData;
        }

        #region Protected methods

        /// <summary>
        /// Retrieves an instance
        /// </summary>
        public static DrxManagerDeu instance()
        {
            // The instance is created on the first call, and the same object is returned on every
            // later call.
            if (null == mInstance)
            {
                mInstance = new DrxManagerDeu();
                if (null == mInstance)
                {
                    return null;
                }
            }

            return mInstance;
        }

        #endregion
    }
}
