// Stand-in for Microsoft Excel's COM automation (Microsoft.Office.Interop.Excel): Excel is a host program that is
// not served here. Only the members the code calls; the workbooks are real .xls files read and written through NPOI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Workbooks opened or added through Workbooks wrap NPOI workbooks and are kept in the
    /// application's list. Sheets returns a new Worksheet view on each call, and SaveAs writes the
    /// NPOI workbook to disk.
    /// </summary>
    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }
    public enum XlHAlign { xlHAlignCenter = -4108 }
    public enum XlLookAt { xlWhole = 1, xlPart = 2 }
    public enum XlSearchDirection { xlNext = 1, xlPrevious = 2 }

    public class Application
    {
        public bool Visible;
        public bool DisplayAlerts = true;
        public bool AlertBeforeOverwriting = true;
        public Workbooks Workbooks;
        public Application() { Workbooks = new Workbooks(this); }
        /// <summary>
        /// Quit only forgets the open workbooks. Unlike Excel, nothing is closed or shut down.
        /// </summary>
        public void Quit() { Workbooks.list.Clear(); }
    }

    public class ApplicationClass : Application { }

    public class Workbooks
    {
        internal Application app;
        internal List<Workbook> list = new List<Workbook>();
        internal Workbooks(Application app) { this.app = app; }

        /// <summary>
        /// Only Filename is used here. ReadOnly, Password and every other argument are ignored,
        /// unlike Excel.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            IWorkbook book;
            using (FileStream fs = new FileStream(Workbook.MapPath(Filename), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                book = WorkbookFactory.Create(fs);
            Workbook wb = new Workbook(app, book);
            list.Add(wb);
            return wb;
        }

        // A new workbook of one sheet, as Workbooks.Add(true) gives.
        public Workbook Add(object Template = null)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            book.CreateSheet("Sheet1");
            Workbook wb = new Workbook(app, book);
            list.Add(wb);
            return wb;
        }
    }

    public class Workbook
    {
        internal Application app;
        internal IWorkbook book;
        internal Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();
        public Sheets Worksheets, Sheets;
        internal Workbook(Application app, IWorkbook book) { this.app = app; this.book = book; Worksheets = Sheets = new Sheets(this); }

        internal static string MapPath(object path) { return Convert.ToString(path).Replace('\\', Path.DirectorySeparatorChar); }

        /// <summary>
        /// FileFormat and AccessMode are ignored, so the workbook is written in the format it was
        /// opened or created in. Excel would convert it to FileFormat.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat = null, object Password = null, object WriteResPassword = null, object ReadOnlyRecommended = null,
            object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange, object ConflictResolution = null,
            object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            string path = MapPath(Filename);
            // Without DisplayAlerts=false Excel asks before replacing a file; nobody answers on a server.
            if (File.Exists(path) && app.DisplayAlerts) throw new COMException("A file named '" + path + "' already exists in this location.");
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write)) book.Write(fs);
        }

        // One style per (style, change): .xls holds at most 4000 cell styles.
        internal ICellStyle Restyle(ICellStyle from, string key, Action<ICellStyle> change)
        {
            ICellStyle st;
            key = from.Index + "|" + key;
            if (!styles.TryGetValue(key, out st))
            {
                st = book.CreateCellStyle();
                st.CloneStyleFrom(from);
                change(st);
                styles[key] = st;
            }
            return st;
        }
    }

    public class Sheets
    {
        internal Workbook wb;
        internal Sheets(Workbook wb) { this.wb = wb; }

        public int Count { get { return wb.book.NumberOfSheets; } }

        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public object this[object Index] { get { return get_Item(Index); } }

        // Index: 1-based position, or the sheet's name.
        public object get_Item(object Index)
        {
            int i;
            if (Index is string) i = wb.book.GetSheetIndex((string)Index);
            else i = Convert.ToInt32(Index) - 1;
            if (i < 0 || i >= wb.book.NumberOfSheets) throw new COMException("Invalid index.", unchecked((int)0x8002000B));
            return new Worksheet(wb, wb.book.GetSheetAt(i));
        }

        // Adds one worksheet before Before or after After (else before the active sheet) and activates it.
        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            int pos = wb.book.ActiveSheetIndex;
            if (Before is Worksheet) pos = ((Worksheet)Before).Index - 1;
            else if (After is Worksheet) pos = ((Worksheet)After).Index;
            int n = wb.book.NumberOfSheets + 1;
            while (wb.book.GetSheetIndex("Sheet" + n) >= 0) n++;
            ISheet sh = wb.book.CreateSheet("Sheet" + n);
            wb.book.SetSheetOrder(sh.SheetName, pos);
            Worksheet ws = new Worksheet(wb, sh);
            ws.Select(Missing.Value);
            return ws;
        }
    }
}
