                 /*
                  * Writes the building-book calculation results into a spreadsheet through
                  * BrxExcelManager. doOutput resets the number formats, opens the template and
                  * finds the starting cell. It then asks BrxOutputManager for each element kind's
                  * data in a fixed order and hands it to exportLevels or exportItems, ending with
                  * the project summary. Every writer shares the row cursor mRow and advances it
                  * once per row written, so sections appear one below another in call order. For
                  * that reason doOutput sets mRow before anything is written.
                  */
                 using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Autodesk.Revit.DB.Architecture;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxDataManagers
{
  public class BrxOutputManagerInt
    : BrxIBuildingBookOutputManager
  { 
    /// <summary>
    /// Static, so every instance shares the formats; initData sets both to two decimals.
    /// </summary>
    private static string sFormatLength;
    private static string sFormatArea;
    private bool mbIncludeSketch;
    private bool mbHasOverrides;
    /// <summary>
    /// Created on the first call to instance() and returned on every later call.
    /// </summary>
    private static BrxIBuildingBookOutputManager mInstance;
    /// <summary>
    /// Next row to write; every export method shares it, and doOutput sets it before writing.
    /// </summary>
    private int mRow;

    public BrxOutputManagerInt()
    {
      mbIncludeSketch = true;
    }

		public static BrxIBuildingBookOutputManager instance()
		{
			if (mInstance == null)
			{
				mInstance = new BrxOutputManagerInt();

				if (mInstance == null) return null;
			}
			return mInstance;
		}

    /// <summary>
    /// The number formats of lengths and areas in the output.
    /// </summary>
    public virtual void initData()
    {
      sFormatLength = "0.00";
      sFormatArea = "0.00";
      mbHasOverrides = false;
    }

    /// <summary>
    /// Writes the calculation type's output, one section per element kind and the project summary
    /// last, from the template's "#START#" cell on: a workbook made from the template fileName, kept
    /// beside the project as its title and the type's name (.xlsx), or, for CSV output (the
    /// calculation style dialog sets IsCSVOutput and CSVPath), the same rows in one CSV file.
    /// </summary>
    public virtual unsafe ResultStatus doOutput(string fileName, BrxBuildingBookCalculationTypeData typeData, BrxCalculationSummaryData summaryData)
    {
      if (typeData == null)
        return ResultStatus.kInvalidInput;

      initData();
      // A null fileName becomes an empty string. The native string is passed by address, which is
      // why the method is unsafe, and it is destroyed right after the call returns.
      ATL.CStringW sTemplate = new ATL.CStringW(fileName ?? "");
      bool bStarted = BrxExcelManager.startExcel(&sTemplate);
      sTemplate.destruct();
      // On a failed start Excel is still stopped before kFileNotFound is returned, and no rows are
      // written.
      if (!bStarted)
      {
        BrxExcelManager.stopExcel();
        return ResultStatus.kFileNotFound;
      }

      mRow = 1;
      int col = 1;
      // mRow and col start at 1 and are passed by reference so the placeholder lookup can move
      // them to its cell; for example, with the placeholder found at row 4, column 3, writing
      // starts at row 4 and setColumnShift receives 2.
      BrxExcelManager.getStartingPlaceholder("#START#", ref mRow, ref col);
      BrxExcelManager.setColumnShift(col - 1);
      BrxOutputManager outMan = BrxOutputManager.instance();

      // Each element kind is computed into its own array and written straight away, so the section
      // order in the sheet is the order of these calls.
      BrxOutputLevelDataArray aWall = new BrxOutputLevelDataArray();
      outMan.computeWallOutputData(typeData, aWall);
      exportLevels("Wall", aWall);

      BrxOutputLevelDataArray aStackedWall = new BrxOutputLevelDataArray();
      outMan.computeStackedWallOutputData(typeData, aStackedWall);
      exportStackedWallData(aStackedWall);

      BrxOutputLevelDataArray aMultielem = new BrxOutputLevelDataArray();
      outMan.computeMultielemOutputData(typeData, aMultielem);
      exportMultielemData(aMultielem);

      BrxOutputLevelDataArray aWindow = new BrxOutputLevelDataArray();
      outMan.computeWindowOutputData(typeData, aWindow);
      exportWindowData(aWindow);

      BrxOutputLevelDataArray aDoor = new BrxOutputLevelDataArray();
      outMan.computeDoorOutputData(typeData, aDoor);
      exportDoorData(aDoor);

      BrxOutputLevelDataArray aOpening = new BrxOutputLevelDataArray();
      outMan.computeOpeningOutputData(typeData, aOpening);
      exportOpeningData(aOpening);

      BrxOutputLevelDataArray aFloor = new BrxOutputLevelDataArray();
      outMan.computeFloorOutputData(typeData, aFloor);
      exportLevels("Floor", aFloor);

      BrxOutputLevelDataArray aCurtainWall = new BrxOutputLevelDataArray();
      outMan.computeCurtainWallOutputData(typeData, aCurtainWall);
      exportCurtainWallData(aCurtainWall);

      BrxOutputLevelDataArray aCurtainSystem = new BrxOutputLevelDataArray();
      outMan.computeCurtainSystemOutputData(typeData, aCurtainSystem);
      exportCurtainSystemData(aCurtainSystem);

      BrxOutputLevelDataArray aCurtainPanel = new BrxOutputLevelDataArray();
      outMan.computeCurtainPanelOutputData(typeData, aCurtainPanel);
      exportCurtainPanelData(aCurtainPanel);

      BrxOutputLevelDataArray aBeamSystem = new BrxOutputLevelDataArray();
      outMan.computeBeamSystemOutputData(typeData, aBeamSystem);
      exportBeamSystemData(aBeamSystem);

      BrxOutputLevelDataArray aTruss = new BrxOutputLevelDataArray();
      outMan.computeTrussOutputData(typeData, aTruss);
      exportTrussData(aTruss);

      BrxOutputLevelDataArray aStructuralFraming = new BrxOutputLevelDataArray();
      outMan.computeStructuralFramingOutputData(typeData, aStructuralFraming);
      exportStructuralFramingData(aStructuralFraming);

      BrxOutputLevelDataArray aCeilingBasic = new BrxOutputLevelDataArray();
      outMan.computeCeilingBasicOutputData(typeData, aCeilingBasic);
      exportLevels("CeilingBasic", aCeilingBasic);

      BrxOutputLevelDataArray aCeilingCompound = new BrxOutputLevelDataArray();
      outMan.computeCeilingCompoundOutputData(typeData, aCeilingCompound);
      exportLevels("CeilingCompound", aCeilingCompound);

      BrxOutputLevelDataArray aRoofBasic = new BrxOutputLevelDataArray();
      outMan.computeRoofBasicOutputData(typeData, aRoofBasic);
      exportRoofBasicData(aRoofBasic);

      BrxOutputLevelDataArray aRoofGlazing = new BrxOutputLevelDataArray();
      outMan.computeRoofGlazingOutputData(typeData, aRoofGlazing);
      exportRoofGlazingData(aRoofGlazing);

      BrxOutputLevelDataArray aRoofSoffit = new BrxOutputLevelDataArray();
      outMan.computeRoofSoffitOutputData(typeData, aRoofSoffit);
      exportRoofSoffitData(aRoofSoffit);

      BrxOutputLevelDataArray aStructuralFoundationSlab = new BrxOutputLevelDataArray();
      outMan.computeStructuralFoundationSlabOutputData(typeData, aStructuralFoundationSlab);
      exportLevels("StructuralFoundationSlab", aStructuralFoundationSlab);

      BrxOutputLevelDataArray aStructuralFoundationIsolated = new BrxOutputLevelDataArray();
      outMan.computeStructuralFoundationIsolatedOutputData(typeData, aStructuralFoundationIsolated);
      exportStructuralFoundationIsolatedData(aStructuralFoundationIsolated);

      BrxOutputLevelDataArray aStair = new BrxOutputLevelDataArray();
      outMan.computeStairOutputData(typeData, aStair);
      exportStairData(aStair);

      BrxOutputLevelDataArray aRamp = new BrxOutputLevelDataArray();
      outMan.computeRampOutputData(typeData, aRamp);
      exportRampData(aRamp);

      BrxOutputLevelDataArray aRailing = new BrxOutputLevelDataArray();
      outMan.computeRailingOutputData(typeData, aRailing);
      exportRailingData(aRailing);

      // Columns are computed twice, with false for ordinary and true for structural columns, which
      // gives separate Column and StructuralColumn sections.
      BrxOutputLevelDataArray aColumn = new BrxOutputLevelDataArray();
      outMan.computeColumnOutputData(typeData, false, aColumn);
      exportColumnData(false, aColumn);
      BrxOutputLevelDataArray aStructuralColumn = new BrxOutputLevelDataArray();
      outMan.computeColumnOutputData(typeData, true, aStructuralColumn);
      exportColumnData(true, aStructuralColumn);

      // Mullions arrive as a flat item array without levels, so they are written through
      // exportCurtainMullionData rather than exportLevels.
      BrxOutputItemDataArray aCurtainMullion = new BrxOutputItemDataArray();
      outMan.computeCurtainMullionOutputData(typeData, aCurtainMullion);
      exportCurtainMullionData(aCurtainMullion);

      // The summary goes last and is skipped when no summary data is given.
      if (summaryData != null)
        exportProjectSummary(summaryData);

      // The calculation style dialog passes no file name for CSV: CSVPath is then the chosen
      // file's base path, and the output goes to that path with the .csv extension.
      string output;
      if (BrxCSVExportManager.instance().IsCSVOutput)
        output = string.IsNullOrEmpty(fileName) ? ".csv" : fileName;
      else
      {
        // Example: a project titled Tower.rvt with a calculation type named Gross is saved as
        // Tower_Gross.xlsx in the project's folder.
        Autodesk.Revit.DB.Document doc = BrxContext.currentContext().document();
        output = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(doc.PathName) ?? "",
          System.IO.Path.GetFileNameWithoutExtension(doc.Title) + "_" + typeData.Name + ".xlsx");
      }
      // Excel is stopped and the column shift reset to 0 whether or not the save worked; a failed
      // save reports kInvalidInput.
      bool bSaved = BrxExcelManager.saveWorkbook(output);
      BrxExcelManager.stopExcel();
      BrxExcelManager.setColumnShift(0);
      return bSaved ? ResultStatus.kOk : ResultStatus.kInvalidInput;
    }

    /// <summary>
    /// Each of these section writers passes its array to exportLevels under a fixed section title.
    /// </summary>
    public ResultStatus exportStackedWallData(BrxOutputLevelDataArray stackedWallDataArr)
    {
      return exportLevels("StackedWall", stackedWallDataArr);
    }

    public ResultStatus exportMultielemData(BrxOutputLevelDataArray multielemDataArr)
    {
      return exportLevels("Multielem", multielemDataArr);
    }

    public ResultStatus exportWindowData(BrxOutputLevelDataArray windowDataArr)
    {
      return exportLevels("Window", windowDataArr);
    }

    public ResultStatus exportDoorData(BrxOutputLevelDataArray doorDataArr)
    {
      return exportLevels("Door", doorDataArr);
    }

    public ResultStatus exportOpeningData(BrxOutputLevelDataArray openingDataArr)
    {
      return exportLevels("Opening", openingDataArr);
    }

    public ResultStatus exportCurtainWallData(BrxOutputLevelDataArray cwDataArr)
    {
      return exportLevels("CurtainWall", cwDataArr);
    }

    public ResultStatus exportCurtainSystemData(BrxOutputLevelDataArray csDataArr)
    {
      return exportLevels("CurtainSystem", csDataArr);
    }

    public ResultStatus exportCurtainPanelData(BrxOutputLevelDataArray cpDataArr)
    {
      return exportLevels("CurtainPanel", cpDataArr);
    }

    public ResultStatus exportBeamSystemData(BrxOutputLevelDataArray beamSystemDataArr)
    {
      return exportLevels("BeamSystem", beamSystemDataArr);
    }

    public ResultStatus exportTrussData(BrxOutputLevelDataArray trussDataArr)
    {
      return exportLevels("Truss", trussDataArr);
    }

    public ResultStatus exportStructuralFramingData(BrxOutputLevelDataArray structuralFramingDataArr)
    {
      return exportLevels("StructuralFraming", structuralFramingDataArr);
    }

    public ResultStatus exportRoofBasicData(BrxOutputLevelDataArray elemDataArr)
    {
      return exportLevels("RoofBasic", elemDataArr);
    }

    public ResultStatus exportRoofGlazingData(BrxOutputLevelDataArray elemDataArr)
    {
      return exportLevels("RoofGlazing", elemDataArr);
    }

    public ResultStatus exportRoofSoffitData(BrxOutputLevelDataArray elemDataArr)
    {
      return exportLevels("RoofSoffit", elemDataArr);
    }

    public ResultStatus exportStructuralFoundationIsolatedData(BrxOutputLevelDataArray elemDataArr)
    {
      return exportLevels("StructuralFoundationIsolated", elemDataArr);
    }

    public ResultStatus exportStairData(BrxOutputLevelDataArray elemDataArr)
    {
      return exportLevels("Stair", elemDataArr);
    }

    public ResultStatus exportRampData(BrxOutputLevelDataArray elemDataArr)
    {
      return exportLevels("Ramp", elemDataArr);
    }

    public ResultStatus exportRailingData(BrxOutputLevelDataArray elemDataArr)
    {
      return exportLevels("Railing", elemDataArr);
    }

    public ResultStatus exportColumnData(bool bStructuralColumn, BrxOutputLevelDataArray columnDataArr)
    {
      // The flag only picks the section title; both column kinds share the same row layout.
      return exportLevels(bStructuralColumn ? "StructuralColumn" : "Column", columnDataArr);
    }

    public ResultStatus exportCurtainMullionData(BrxOutputItemDataArray cmDataArr)
    {
      // The title row is written only for a non-null array, and its items start on the next row
      // with no level rows.
      if (cmDataArr == null)
        return ResultStatus.kInvalidInput;
      BrxExcelManager.setCellValue(mRow++, 1, "CurtainMullion");
      return exportItems(cmDataArr);
    }

    /// <summary>
    /// One row per category of the project summary, each followed by the nodes below it (a
    /// category counts its elements, its family, type and material nodes carry the sums): name,
    /// count, area, volume, length, circumference and exterior surfaces.
    /// </summary>
    public ResultStatus exportProjectSummary(BrxCalculationSummaryData summaryData)
    {
      // A missing summary or project list writes nothing and returns kInvalidInput.
      if (summaryData == null || summaryData.SummaryDataByProjectPt == null)
        return ResultStatus.kInvalidInput;
      foreach (BrxCalculationSummarySubData sub in summaryData.SummaryDataByProjectPt)
      {
        // The sub-categories (basic walls, ...) stand below their category already.
        if (sub != null && sub.GridLevel <= 1)
          exportSummaryNode(sub);
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Writes the node in columns 1 to 7 of the current row, then each component depth-first on the
    /// rows that follow; a component that is not a BrxCalculationSummarySubData arrives as null and
    /// is skipped.
    /// </summary>
    private void exportSummaryNode(BrxCalculationSummarySubData sub)
    {
      if (sub == null)
        return;
      BrxExcelManager.setCellValue(mRow, 1, sub.Name);
      BrxExcelManager.setCellValue(mRow, 2, sub.Count, "0");
      BrxExcelManager.setCellValue(mRow, 3, sub.Area, sFormatArea);
      // Volume uses the area format, while the count uses the integer format "0".
      BrxExcelManager.setCellValue(mRow, 4, sub.Volume, sFormatArea);
      BrxExcelManager.setCellValue(mRow, 5, sub.Length, sFormatLength);
      BrxExcelManager.setCellValue(mRow, 6, sub.Circumference, sFormatLength);
      BrxExcelManager.setCellValue(mRow, 7, sub.ExteriorSurfaces, sFormatArea);
      mRow++;
      for (int i = 0; i < sub.Components.size(); i++)
        exportSummaryNode(sub.Components.getAt(i) as BrxCalculationSummarySubData);
    }

    /// <summary>
    /// A section: its title row, then per level a row with the level name and one row per item.
    /// </summary>
    private ResultStatus exportLevels(string section, BrxOutputLevelDataArray levels)
    {
      // A null array writes no title row, and null levels inside the array are skipped without a
      // row.
      if (levels == null)
        return ResultStatus.kInvalidInput;
      BrxExcelManager.setCellValue(mRow++, 1, section);
      for (int i = 0; i < levels.size(); i++)
      {
        BrxOutputLevelData level = levels.getAt(i) as BrxOutputLevelData;
        if (level == null)
          continue;
        BrxExcelManager.setCellValue(mRow++, 1, level.LevelName);
        // Items start in column 2, one to the right of the section and level names in column 1.
        exportItems(level.Items);
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// One row per item: name, description, function and the number of quantities it holds,
    /// followed by the rows of its quantities (exportQuantities).
    /// </summary>
    private ResultStatus exportItems(BrxOutputItemDataArray items)
    {
      // Null entries are skipped; an item with no quantity array shows 0 in column 5 and adds no
      // rows below it.
      if (items == null)
        return ResultStatus.kInvalidInput;
      for (int i = 0; i < items.size(); i++)
      {
        BrxOutputItemData item = items.getAt(i) as BrxOutputItemData;
        if (item == null)
          continue;
        BrxExcelManager.setCellValue(mRow, 2, item.Name);
        BrxExcelManager.setCellValue(mRow, 3, item.Description);
        BrxExcelManager.setCellValue(mRow, 4, item.Function);
        BrxExcelManager.setCellValue(mRow, 5, item.QuantityDataArray == null ? 0 : item.QuantityDataArray.size(), "0");
        mRow++;
        exportQuantities(item.QuantityDataArray, 0);
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// The quantities below an item: a group (an item within the item, the walls' structural
    /// usage, the windows' type) gives a row with its name and then its own quantities; an
    /// element's record a row with its name, the number of elements it stands for and its numbers
    /// from column 6 on, followed by a row per layer (its second field) with the layer's material
    /// and numbers.
    /// </summary>
    private void exportQuantities(BrxQuantityDataArray quantities, int depth)
    {
      if (quantities == null)
        return;
      for (int i = 0; i < quantities.size(); i++)
      {
        // A group keeps the current depth, so the records inside it are still handled as top-level
        // records: they get the count column and their layer rows.
        BrxOutputItemData group = quantities.getAt(i) as BrxOutputItemData;
        if (group != null)
        {
          BrxExcelManager.setCellValue(mRow++, 3, group.Name);
          exportQuantities(group.QuantityDataArray, depth);
          continue;
        }
        BrxQuantityData data = quantities.getAt(i) as BrxQuantityData;
        if (data == null)
          continue;
        string name = null;
        Autodesk.Revit.DB.ElementId id = null;
        // Field 0 is read as text first and only read as an element id if that fails; an id whose
        // element is not found leaves the name null.
        if (data.getFieldValue(0, ref name) != ResultStatus.kOk && data.getFieldValue(0, ref id) == ResultStatus.kOk)
          name = BrxElementId.getElement(id)?.Name;
        // Depth 0 puts the name in column 3, and layers at depth 1 put it in column 4.
        BrxExcelManager.setCellValue(mRow, 3 + depth, name);
        BrxOutputExtraData extra = data.ExtraData as BrxOutputExtraData;
        // A record without BrxOutputExtraData counts as one element.
        if (depth == 0)
          BrxExcelManager.setCellValue(mRow, 5, extra == null ? 1 : extra.Count, "0");
        int col = 6;
        // Only double fields are written, in order from column 6, and other fields take no column;
        // for example, fields text, layer list, 12.5 and 3.2 put 12.5 in column 6 and 3.2 in
        // column 7, all in the area format.
        foreach (BrxFieldData field in data.FieldArray)
        {
          BrxFieldDataDouble value = field as BrxFieldDataDouble;
          if (value != null)
            BrxExcelManager.setCellValue(mRow, col++, value.Value, sFormatArea);
        }
        mRow++;
        if (depth == 0)
        {
          BrxQuantityDataArray layers = null;
          // If field 1 cannot be read as a layer list, layers stays null and no layer rows follow;
          // layers are written at depth 1, which stops any further recursion.
          data.getFieldValue(1, ref layers);
          exportQuantities(layers, 1);
        }
      }
    }

    /// <summary>
    /// Gets and sets mbIncludeSketch, which the constructor sets to true.
    /// </summary>
    public bool IncludeSketch
    {
      get
      {
        return mbIncludeSketch;
      }
      set
      {
        mbIncludeSketch = value;
      }
    }
  }
}
