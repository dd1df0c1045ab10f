// Stand-in for the native Excel automation wrappers that the Excel managers' native halves drive
// (the MFC classes CApplication, CWorkbooks, CWorkbook, CWorksheet and CRange over Excel's
// dispatch interfaces, the VARIANT COleVariant, and the native wide string ATL.CStringW), and for the
// native "new"/"delete" of the session the managers point to. There is no Excel here: the
// wrappers hand on to ClosedXML, so a workbook added from a template is the template's sheets,
// and SaveAs writes a real .xlsx with the cells written.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace ATL
{
    /// <summary>ATL's native wide string, CStringW: a pointer to its characters.</summary>
    public struct CStringW
    {
        private IntPtr mpsz;

        public CStringW(string s) { mpsz = Marshal.StringToHGlobalUni(s); }

        public override string ToString() { return Marshal.PtrToStringUni(mpsz); }

        public void destruct()
        {
            Marshal.FreeHGlobal(mpsz);
            mpsz = IntPtr.Zero;
        }
    }
}

/// <summary>A VARIANT holding a string (VT_BSTR) or a number (VT_R8).</summary>
public struct COleVariant
{
    private const short VT_R8 = 5, VT_BSTR = 8;
    public short vt;
    public double dblVal;
    public IntPtr bstrVal;

    public COleVariant(string s) { vt = VT_BSTR; dblVal = 0; bstrVal = Marshal.StringToBSTR(s); }

    public COleVariant(double d) { vt = VT_R8; dblVal = d; bstrVal = IntPtr.Zero; }

    internal string String => Marshal.PtrToStringBSTR(bstrVal);

    internal XLCellValue Value => vt == VT_BSTR ? (XLCellValue)String : dblVal;

    public void Clear()
    {
        if (vt == VT_BSTR)
            Marshal.FreeBSTR(bstrVal);
        this = default(COleVariant);
    }
}

/// <summary>The dispatch pointer each wrapper holds: a handle to the ClosedXML object.</summary>
internal static class Dispatch
{
    public static IntPtr attach(object target) { return target == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(target)); }

    public static T get<T>(IntPtr dispatch) where T : class { return dispatch == IntPtr.Zero ? null : GCHandle.FromIntPtr(dispatch).Target as T; }

    public static void release(ref IntPtr dispatch)
    {
        if (dispatch != IntPtr.Zero)
            GCHandle.FromIntPtr(dispatch).Free();
        dispatch = IntPtr.Zero;
    }

    /// <summary>The native new: the wrapper copied to memory of its own.</summary>
    public static unsafe T* create<T>(T value) where T : unmanaged
    {
        T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
        *p = value;
        return p;
    }

    /// <summary>The native delete.</summary>
    public static unsafe void delete<T>(ref T* p) where T : unmanaged
    {
        if (p != null)
            Marshal.FreeHGlobal((IntPtr)p);
        p = null;
    }
}

/// <summary>Excel.Application: the open workbooks.</summary>
public struct CApplication
{
    public IntPtr m_lpDispatch;

    public bool CreateDispatch(string progId)
    {
        m_lpDispatch = Dispatch.attach(new List<XLWorkbook>());
        return true;
    }

    /// <summary>No window shows here.</summary>
    public void put_Visible(bool visible) { }

    public CWorkbooks get_Workbooks() { return new CWorkbooks { m_lpDispatch = Dispatch.attach(Dispatch.get<List<XLWorkbook>>(m_lpDispatch)) }; }

    public void Quit()
    {
        foreach (XLWorkbook book in Dispatch.get<List<XLWorkbook>>(m_lpDispatch) ?? new List<XLWorkbook>())
            book.Dispose();
    }

    public void ReleaseDispatch() { Dispatch.release(ref m_lpDispatch); }
}

/// <summary>Excel.Workbooks.</summary>
public struct CWorkbooks
{
    public IntPtr m_lpDispatch;

    /// <summary>A new workbook made from the template file (its sheets and cells, not tied to the file: saved as a plain workbook); blank without one.</summary>
    public CWorkbook Add(COleVariant template)
    {
        XLWorkbook book = string.IsNullOrEmpty(template.String) ? new XLWorkbook() : XLWorkbook.OpenFromTemplate(template.String);
        if (book.Worksheets.Count == 0)
            book.AddWorksheet("Sheet1");
        Dispatch.get<List<XLWorkbook>>(m_lpDispatch).Add(book);
        return new CWorkbook { m_lpDispatch = Dispatch.attach(book) };
    }

    public void ReleaseDispatch() { Dispatch.release(ref m_lpDispatch); }
}

/// <summary>Excel.Workbook.</summary>
public struct CWorkbook
{
    public IntPtr m_lpDispatch;

    public CWorksheet get_ActiveSheet()
    {
        XLWorkbook book = Dispatch.get<XLWorkbook>(m_lpDispatch);
        IXLWorksheet sheet = book.Worksheets.FirstOrDefault(s => s.TabActive) ?? book.Worksheets.First();
        return new CWorksheet { m_lpDispatch = Dispatch.attach(sheet) };
    }

    public void SaveAs(COleVariant fileName) { Dispatch.get<XLWorkbook>(m_lpDispatch).SaveAs(fileName.String); }

    public void ReleaseDispatch() { Dispatch.release(ref m_lpDispatch); }
}

/// <summary>Excel.Worksheet.</summary>
public struct CWorksheet
{
    public IntPtr m_lpDispatch;

    /// <summary>The range between two cells given as A1 references.</summary>
    public CRange get_Range(COleVariant cell1, COleVariant cell2)
    {
        IXLWorksheet sheet = Dispatch.get<IXLWorksheet>(m_lpDispatch);
        return new CRange { m_lpDispatch = Dispatch.attach(sheet.Range(cell1.String + ":" + cell2.String)) };
    }

    public CRange get_UsedRange()
    {
        IXLRange used = Dispatch.get<IXLWorksheet>(m_lpDispatch).RangeUsed();
        return new CRange { m_lpDispatch = Dispatch.attach(used) };
    }

    public void ReleaseDispatch() { Dispatch.release(ref m_lpDispatch); }
}

/// <summary>Excel.Range.</summary>
public struct CRange
{
    public IntPtr m_lpDispatch;

    private IXLRange range => Dispatch.get<IXLRange>(m_lpDispatch);

    public void put_Value2(COleVariant value) { range.Value = value.Value; }

    public void put_NumberFormat(COleVariant format) { range.Style.NumberFormat.Format = format.String; }

    public int get_Row() { return range.FirstCell().Address.RowNumber; }

    public int get_Column() { return range.FirstCell().Address.ColumnNumber; }

    /// <summary>
    /// The first cell of the range, by rows, after the cell "after" (from the range's start
    /// when it has none) whose whole text is what; no dispatch when there is none.
    /// </summary>
    public CRange Find(COleVariant what, CRange after)
    {
        IXLRange afterRange = after.range;
        string text = what.String;
        IXLCell found = range.CellsUsed()
            .Where(c => afterRange == null || c.Address.RowNumber > after.get_Row()
                        || (c.Address.RowNumber == after.get_Row() && c.Address.ColumnNumber > after.get_Column()))
            .OrderBy(c => c.Address.RowNumber).ThenBy(c => c.Address.ColumnNumber)
            .FirstOrDefault(c => c.GetString() == text);
        return new CRange { m_lpDispatch = Dispatch.attach(found?.AsRange()) };
    }

    public void ReleaseDispatch() { Dispatch.release(ref m_lpDispatch); }
}

/// <summary>
/// The session work the three families' Excel managers share in their native halves: start Excel
/// on a template, find a placeholder, write a cell, save, and let everything go.
/// </summary>
internal static unsafe class ExcelSession
{
    public static bool start(string template, bool visible, ref CApplication* app, ref CWorkbook* book, ref CWorksheet* sheet)
    {
        app = Dispatch.create(new CApplication());
        if (!app->CreateDispatch("Excel.Application"))
            return false;
        app->put_Visible(visible);
        CWorkbooks books = app->get_Workbooks();
        COleVariant name = new COleVariant(template);
        try
        {
            book = Dispatch.create(books.Add(name));
        }
        catch (Exception)
        {
            // No such template, or not a workbook.
            return false;
        }
        finally
        {
            name.Clear();
            books.ReleaseDispatch();
        }
        sheet = Dispatch.create(book->get_ActiveSheet());
        return true;
    }

    public static void stop(ref CApplication* app, ref CWorkbook* book, ref CWorksheet* sheet)
    {
        if (sheet != null)
            sheet->ReleaseDispatch();
        if (book != null)
            book->ReleaseDispatch();
        if (app != null)
        {
            app->Quit();
            app->ReleaseDispatch();
        }
        Dispatch.delete(ref sheet);
        Dispatch.delete(ref book);
        Dispatch.delete(ref app);
    }

    /// <summary>
    /// The placeholder's cell: the sheet's first (bStarting) or the next after row and col.
    /// </summary>
    public static bool find(CWorksheet* sheet, string placeHolder, bool bStarting, ref int row, ref int col)
    {
        if (sheet == null)
            return false;
        CRange used = sheet->get_UsedRange();
        CRange after = bStarting ? default(CRange) : cell(sheet, row, col);
        COleVariant what = new COleVariant(placeHolder);
        CRange found = used.m_lpDispatch == IntPtr.Zero ? default(CRange) : used.Find(what, after);
        bool bFound = found.m_lpDispatch != IntPtr.Zero;
        if (bFound)
        {
            row = found.get_Row();
            col = found.get_Column();
        }
        what.Clear();
        found.ReleaseDispatch();
        after.ReleaseDispatch();
        used.ReleaseDispatch();
        return bFound;
    }

    /// <summary>The value (and number format, where one is given) of the cell at row and col.</summary>
    public static bool setValue(CWorksheet* sheet, int row, int col, COleVariant value, string format)
    {
        if (sheet == null)
            return false;
        CRange range = cell(sheet, row, col);
        range.put_Value2(value);
        if (!string.IsNullOrEmpty(format))
        {
            COleVariant fmt = new COleVariant(format);
            range.put_NumberFormat(fmt);
            fmt.Clear();
        }
        value.Clear();
        range.ReleaseDispatch();
        return true;
    }

    public static bool saveAs(CWorkbook* book, string fileName)
    {
        if (book == null)
            return false;
        COleVariant name = new COleVariant(fileName);
        book->SaveAs(name);
        name.Clear();
        return true;
    }

    private static CRange cell(CWorksheet* sheet, int row, int col)
    {
        COleVariant address = new COleVariant(XLHelper.GetColumnLetterFromNumber(col) + row);
        CRange range = sheet->get_Range(address, address);
        address.Clear();
        return range;
    }
}
