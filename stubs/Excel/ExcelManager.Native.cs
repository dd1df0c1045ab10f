// Stand-in for the native half that DrxExcelManager, BrxExcelManager and RrxExcelManager share:
// the Excel session (through the wrappers in Excel.cs) and the cells the output managers write,
// which go to the family's CSV export manager instead when the output is CSV. Each manager takes
// these members from ExcelManagerNative (its *ExcelManager.Native.cs names it as the base), with
// its own session pointers, column shift and CSV export manager (ExcelManagerFamily).
using System.Globalization;

/// <summary>
/// What differs between the families' Excel managers: the manager's session pointers and column
/// shift, and its family's CSV export manager.
/// </summary>
public abstract unsafe class ExcelManagerFamily
{
    public abstract ref CApplication* App { get; }
    public abstract ref CWorkbook* Book { get; }
    public abstract ref CWorksheet* Sheet { get; }
    public abstract int ColumnShift { get; }

    /// <summary>Whether the output is CSV.</summary>
    public abstract bool IsCSV { get; }

    /// <summary>Starts a new CSV file.</summary>
    public abstract bool startCSV();

    /// <summary>Writes text to the CSV cell at row and col (0-based).</summary>
    public abstract bool insertCSV(int row, int col, string text);

    /// <summary>Writes the CSV file fileName.</summary>
    public abstract bool saveCSV(string fileName);
}

/// <summary>
/// The native half of an Excel manager, the family's part given by TFamily.
/// </summary>
public abstract unsafe class ExcelManagerNative<TFamily> where TFamily : ExcelManagerFamily, new()
{
    private static readonly TFamily sFamily = new TFamily();

    /// <summary>
    /// Starts Excel with a new workbook made from the template sFileName; for CSV output, a new
    /// CSV file instead. False when the template can't be opened.
    /// </summary>
    public static bool startExcel(ATL.CStringW* sFileName, bool bVisible)
    {
        cleanVariables();
        if (sFamily.IsCSV)
            return sFamily.startCSV();
        return ExcelSession.start(sFileName->ToString(), bVisible, ref sFamily.App, ref sFamily.Book, ref sFamily.Sheet);
    }

    /// <summary>
    /// Closes the session and drops its pointers.
    /// </summary>
    public static void cleanVariables()
    {
        ExcelSession.stop(ref sFamily.App, ref sFamily.Book, ref sFamily.Sheet);
    }

    /// <summary>
    /// The row and col (1-based) of the sheet's first cell holding placeHolder (bStarting), or of
    /// the next one after row and col; false, leaving them as they are, when there is none.
    /// </summary>
    public static bool getPlaceholderPosition(string placeHolder, bool bStarting, ref int row, ref int col)
    {
        return ExcelSession.find(sFamily.Sheet, placeHolder, bStarting, ref row, ref col);
    }

    /// <summary>
    /// Writes text to the cell at row and col (1-based; the column shift is added).
    /// </summary>
    public static bool setCellValue(int row, int col, string value)
    {
        if (sFamily.IsCSV)
            return sFamily.insertCSV(row - 1, col - 1 + sFamily.ColumnShift, value ?? "");
        return ExcelSession.setValue(sFamily.Sheet, row, col + sFamily.ColumnShift, new COleVariant(value ?? ""), null);
    }

    /// <summary>
    /// Writes a number in the given format to the cell at row and col.
    /// </summary>
    public static bool setCellValue(int row, int col, double value, string format)
    {
        if (sFamily.IsCSV)
            return setCellValue(row, col, value.ToString(format, CultureInfo.CurrentCulture));
        return ExcelSession.setValue(sFamily.Sheet, row, col + sFamily.ColumnShift, new COleVariant(value), format);
    }

    /// <summary>
    /// Saves the workbook as fileName; for CSV output, writes the CSV file fileName.
    /// </summary>
    public static bool saveWorkbook(string fileName)
    {
        if (sFamily.IsCSV)
            return sFamily.saveCSV(fileName);
        return ExcelSession.saveAs(sFamily.Book, fileName);
    }
}
