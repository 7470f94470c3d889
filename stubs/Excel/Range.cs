// Stand-in for Microsoft Excel's COM automation (Microsoft.Office.Interop.Excel): worksheets and ranges over the
// cells of an NPOI sheet. Indices are 1-based like Excel; Value gives double, string, bool, DateTime, or null if empty.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Worksheet and Range are views that hold only their sheet and 1-based bounds, and each read
    /// or write goes straight to the NPOI cells. Formatting from Borders, Interior,
    /// NumberFormatLocal and HorizontalAlignment goes through Format and Workbook.Restyle, which
    /// share derived cell styles.
    /// </summary>
    public class Worksheet
    {
        internal Workbook wb;
        internal ISheet sh;
        internal Worksheet(Workbook wb, ISheet sh) { this.wb = wb; this.sh = sh; }

        internal int Index { get { return wb.book.GetSheetIndex(sh) + 1; } }
        internal int MaxRow { get { return wb.book.SpreadsheetVersion.MaxRows; } }
        internal int MaxCol { get { return wb.book.SpreadsheetVersion.MaxColumns; } }

        public string Name
        {
            get { return sh.SheetName; }
            set { wb.book.SetSheetName(Index - 1, value); }
        }

        public Range Cells { get { return new Range(this, 1, 1, MaxRow, MaxCol, 0); } }
        public Range Columns { get { return new Range(this, 1, 1, MaxRow, MaxCol, 2); } }

        // The rectangle from the first to the last cell the sheet holds (values or formats), A1 if none.
        public Range UsedRange
        {
            get
            {
                int r1 = 0, c1 = 0, r2 = 0, c2 = 0;
                for (int i = sh.FirstRowNum; i <= sh.LastRowNum; i++)
                {
                    IRow row = sh.GetRow(i);
                    if (row == null || row.FirstCellNum < 0) continue;
                    if (r1 == 0) { r1 = i + 1; c1 = row.FirstCellNum + 1; c2 = row.LastCellNum; }
                    r2 = i + 1;
                    c1 = Math.Min(c1, row.FirstCellNum + 1);
                    c2 = Math.Max(c2, row.LastCellNum);
                }
                if (r1 == 0) r1 = r2 = c1 = c2 = 1;
                return new Range(this, r1, c1, r2, c2, 0);
            }
        }

        /// <summary>
        /// Replace is ignored: the sheet always becomes the only selected one, whereas Excel with
        /// Replace false adds it to the selection.
        /// </summary>
        public void Select(object Replace = null)
        {
            int i = Index - 1;
            for (int k = 0; k < wb.book.NumberOfSheets; k++) wb.book.GetSheetAt(k).IsSelected = k == i;
            wb.book.SetActiveSheet(i);
        }

        // Cell1, Cell2: ranges or addresses like "A1".
        public Range get_Range(object Cell1, object Cell2 = null)
        {
            Range a = Cell1 as Range ?? Address(Convert.ToString(Cell1));
            Range b = Cell2 == null || Cell2 == Type.Missing ? a : Cell2 as Range ?? Address(Convert.ToString(Cell2));
            return new Range(this, Math.Min(a.r1, b.r1), Math.Min(a.c1, b.c1), Math.Max(a.r2, b.r2), Math.Max(a.c2, b.c2), 0);
        }

        Range Address(string s)
        {
            CellReference cr = new CellReference(s.Replace("$", ""));
            return new Range(this, cr.Row + 1, cr.Col + 1, cr.Row + 1, cr.Col + 1, 0);
        }
    }

    public class Borders { internal Range rg; internal Borders(Range rg) { this.rg = rg; } object ls;
        /// <summary>
        /// Only 1 gives thin borders on all four sides of every cell, and every other value removes
        /// them. Reading returns only what was set on this object, and Range.Borders makes a new
        /// one on each access, so a fresh read gives null, unlike Excel, which reports the cells'
        /// line style.
        /// </summary>
        public object LineStyle
        {
            get { return ls; }
            set { ls = value; BorderStyle b = Convert.ToInt32(value) == 1 ? BorderStyle.Thin : BorderStyle.None;
                rg.Format("border" + b, st => { st.BorderTop = st.BorderBottom = st.BorderLeft = st.BorderRight = b; }); }
        }
    }

    public class Interior { internal Range rg; internal Interior(Range rg) { this.rg = rg; } object ci;
        // ColorIndex n is entry n of the palette, which .xls numbers from 8.
        public object ColorIndex
        {
            // Interior is new on each access, so this gives null unless set on the same object,
            // unlike Excel, which reports the cells' colour.
            get { return ci; }
            set { ci = value; short c = (short)(Convert.ToInt32(value) + 7);
                rg.Format("fill" + c, st => { st.FillForegroundColor = c; st.FillPattern = FillPattern.SolidForeground; }); }
        }
    }

    public class Range
    {
        internal Worksheet ws;
        internal int r1, c1, r2, c2, mode; // mode 0 cells, 1 rows, 2 columns (what Count and the indexer count)
        internal Range(Worksheet ws, int r1, int c1, int r2, int c2, int mode)
        {
            if (r1 < 1 || c1 < 1 || r2 > ws.MaxRow || c2 > ws.MaxCol) throw new COMException("Exception from HRESULT: 0x800A03EC", unchecked((int)0x800A03EC));
            this.ws = ws; this.r1 = r1; this.c1 = c1; this.r2 = r2; this.c2 = c2; this.mode = mode;
        }

        public int Row { get { return r1; } }
        public int Column { get { return c1; } }
        public Range Rows { get { return new Range(ws, r1, c1, r2, c2, 1); } }
        public Range Columns { get { return new Range(ws, r1, c1, r2, c2, 2); } }
        public int Count { get { return mode == 1 ? r2 - r1 + 1 : mode == 2 ? c2 - c1 + 1 : (r2 - r1 + 1) * (c2 - c1 + 1); } }
        public Range EntireColumn { get { return new Range(ws, 1, c1, ws.MaxRow, c2, 2); } }
        public Borders Borders { get { return new Borders(this); } }
        public Interior Interior { get { return new Interior(this); } }

        // Cells[row, col], relative to the range's first cell; setting it sets the cell's value.
        public object this[object RowIndex, object ColumnIndex]
        {
            get { int r = r1 + Convert.ToInt32(RowIndex) - 1, c = c1 + Convert.ToInt32(ColumnIndex) - 1; return new Range(ws, r, c, r, c, 0); }
            set { ((Range)this[RowIndex, ColumnIndex]).Value = value; }
        }

        public object get_Value(object RangeValueDataType = null) { return Value; }

        public object Value
        {
            get
            {
                if (r1 == r2 && c1 == c2) return Read(Cell(r1, c1, false), true);
                object[,] a = (object[,])Array.CreateInstance(typeof(object), new int[] { r2 - r1 + 1, c2 - c1 + 1 }, new int[] { 1, 1 });
                for (int r = r1; r <= r2; r++) for (int c = c1; c <= c2; c++) a[r - r1 + 1, c - c1 + 1] = Read(Cell(r, c, false), true);
                return a;
            }
            // An array is not spread over the cells as in Excel: every cell gets the same value,
            // and an array falls to its ToString text.
            set { for (int r = r1; r <= r2; r++) for (int c = c1; c <= c2; c++) Write(r, c, value is Range ? ((Range)value).Value : value); }
        }

        public object Value2
        {
            get { object v = Value; return v is DateTime ? (object)DateUtil.GetExcelDate((DateTime)v) : v; }
            set { Value = value; }
        }

        public string Text { get { ICell cell = Cell(r1, c1, false); return cell == null ? "" : new DataFormatter().FormatCellValue(cell); } }

        public object NumberFormatLocal
        {
            get { ICell cell = Cell(r1, c1, false); return cell == null ? "General" : cell.CellStyle.GetDataFormatString(); }
            set { string f = Convert.ToString(value); short i = ws.wb.book.CreateDataFormat().GetFormat(f); Format("fmt" + f, st => st.DataFormat = i); }
        }

        object ha;
        public object HorizontalAlignment
        {
            // Range objects are new from each indexer or property access, so this gives null
            // unless set on the same object. Excel reports the cells' alignment instead.
            get { return ha; }
            set
            {
                ha = value; int v = Convert.ToInt32(value);
                NPOI.SS.UserModel.HorizontalAlignment h = v == -4108 ? NPOI.SS.UserModel.HorizontalAlignment.Center : v == -4131 ? NPOI.SS.UserModel.HorizontalAlignment.Left
                    : v == -4152 ? NPOI.SS.UserModel.HorizontalAlignment.Right : NPOI.SS.UserModel.HorizontalAlignment.General;
                Format("ha" + h, st => st.Alignment = h);
            }
        }

        // Widens each column of whole columns to its longest shown text (a CJK character counts two).
        public object AutoFit()
        {
            // Widths come from character counts rather than Excel's font measurements, and row
            // heights are never fitted.
            if (r1 != 1 || r2 != ws.MaxRow) throw new COMException("AutoFit method of Range class failed", unchecked((int)0x800A03EC));
            Range used = ws.UsedRange;
            DataFormatter df = new DataFormatter();
            for (int c = c1; c <= Math.Min(c2, used.c2); c++)
            {
                int w = 0;
                for (int r = used.r1; r <= used.r2; r++)
                {
                    ICell cell = Cell(r, c, false);
                    if (cell == null) continue;
                    int n = 0;
                    foreach (char ch in df.FormatCellValue(cell)) n += ch >= 0x2E80 ? 2 : 1;
                    w = Math.Max(w, n);
                }
                if (w > 0) ws.sh.SetColumnWidth(c - 1, Math.Min(255, w + 1) * 256);
            }
            return true;
        }

        // Find(What, After, LookIn, LookAt, SearchOrder, SearchDirection, MatchCase, ...): the first cell whose text
        // matches, searching by rows (or by columns) after the After cell (else the range's first cell), wrapping round.
        public Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null,
            object SearchDirection = null, object MatchCase = null, object MatchByte = null, object SearchFormat = null)
        {
            // LookIn, MatchByte and SearchFormat are ignored. Unlike Excel, an omitted LookAt,
            // SearchOrder or MatchCase does not carry over from an earlier Find: here it always
            // means part of the text, by rows, ignoring case.
            string what = Convert.ToString(What);
            bool whole = Given(LookAt) && Convert.ToInt32(LookAt) == 1;
            bool bycols = Given(SearchOrder) && Convert.ToInt32(SearchOrder) == 2;
            bool prev = Given(SearchDirection) && Convert.ToInt32(SearchDirection) == 2;
            StringComparison cmp = Given(MatchCase) && Convert.ToBoolean(MatchCase) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            Range after = After as Range ?? new Range(ws, r1, c1, r1, c1, 0);
            long h = r2 - r1 + 1, w = c2 - c1 + 1, n = h * w;
            Func<int, int, long> key = (r, c) => bycols ? (c - c1) * h + (r - r1) : (r - r1) * w + (c - c1);
            long from = key(after.r1, after.c1), best = long.MaxValue;
            Range found = null;
            for (int i = Math.Max(r1 - 1, ws.sh.FirstRowNum); i <= Math.Min(r2 - 1, ws.sh.LastRowNum); i++)
            {
                IRow row = ws.sh.GetRow(i);
                if (row == null) continue;
                foreach (ICell cell in row.Cells)
                {
                    if (cell.ColumnIndex + 1 < c1 || cell.ColumnIndex + 1 > c2) continue;
                    object v = Read(cell, false);
                    if (v == null) continue;
                    string s = v is bool ? ((bool)v ? "TRUE" : "FALSE") : Convert.ToString(v);
                    if (!(whole ? string.Equals(s, what, cmp) : s.IndexOf(what, cmp) >= 0)) continue;
                    long d = prev ? from - key(i + 1, cell.ColumnIndex + 1) : key(i + 1, cell.ColumnIndex + 1) - from;
                    d = ((d - 1) % n + n) % n;
                    if (d < best) { best = d; found = new Range(ws, i + 1, cell.ColumnIndex + 1, i + 1, cell.ColumnIndex + 1, 0); }
                }
            }
            return found;
        }

        static bool Given(object o) { return o != null && o != Type.Missing; }

        internal ICell Cell(int r, int c, bool create)
        {
            IRow row = ws.sh.GetRow(r - 1);
            if (row == null) { if (!create) return null; row = ws.sh.CreateRow(r - 1); }
            ICell cell = row.GetCell(c - 1);
            if (cell == null && create)
            {
                cell = row.CreateCell(c - 1);
                ICellStyle cs = ws.sh.GetColumnStyle(c - 1);
                if (cs != null) cell.CellStyle = cs;
            }
            return cell;
        }

        // What Value gives (dates only for Value, as Excel); for a formula its last result.
        static object Read(ICell cell, bool dates)
        {
            if (cell == null) return null;
            CellType t = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (t)
            {
                case CellType.Numeric: return dates && DateUtil.IsCellDateFormatted(cell) ? (object)cell.DateCellValue : cell.NumericCellValue;
                case CellType.String: return cell.StringCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                case CellType.Error: return unchecked((int)0x800A0000) + 2000 + cell.ErrorCellValue;
                default: return null;
            }
        }

        // Like typing into the cell: text that reads as a number, TRUE/FALSE or a date becomes one, unless the cell's
        // format is Text (@) or the text starts with an apostrophe. Empty text or null empties the cell.
        void Write(int r, int c, object v)
        {
            string s = v as string;
            if (v == null || v is DBNull || s == "")
            {
                ICell old = Cell(r, c, false);
                if (old != null) old.SetCellType(CellType.Blank);
                return;
            }
            ICell cell = Cell(r, c, true);
            double d; bool b; DateTime dt;
            if (s != null)
            {
                if (cell.CellStyle.GetDataFormatString() == "@") cell.SetCellValue(s);
                else if (s[0] == '\'') cell.SetCellValue(s.Substring(1));
                else if (double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d) && !double.IsNaN(d) && !double.IsInfinity(d)) cell.SetCellValue(d);
                else if (bool.TryParse(s.Trim(), out b)) cell.SetCellValue(b);
                else if (char.IsDigit(s.Trim()[0]) && s.IndexOfAny(new char[] { '-', '/', ':' }) > 0 && DateTime.TryParse(s, out dt)) WriteDate(cell, dt);
                else cell.SetCellValue(s);
            }
            else if (v is bool) cell.SetCellValue((bool)v);
            else if (v is DateTime) WriteDate(cell, (DateTime)v);
            else if (v is IConvertible && !(v is char)) cell.SetCellValue(Convert.ToDouble(v));
            else cell.SetCellValue(v.ToString());
        }

        void WriteDate(ICell cell, DateTime dt)
        {
            cell.SetCellValue(DateUtil.GetExcelDate(dt));
            if (DateUtil.IsCellDateFormatted(cell)) return;
            string f = dt.TimeOfDay.Ticks == 0 ? "yyyy/m/d" : "yyyy/m/d h:mm";
            short i = ws.wb.book.CreateDataFormat().GetFormat(f);
            cell.CellStyle = ws.wb.Restyle(cell.CellStyle, "fmt" + f, st => st.DataFormat = i);
        }

        // Formats the range: whole columns through their column style and the cells they hold; else cell by cell.
        internal void Format(string key, Action<ICellStyle> change)
        {
            if (r1 == 1 && r2 == ws.MaxRow)
            {
                for (int c = c1; c <= c2; c++)
                {
                    ICellStyle cs = ws.sh.GetColumnStyle(c - 1) ?? ws.wb.book.GetCellStyleAt((short)(ws.wb.book is NPOI.HSSF.UserModel.HSSFWorkbook ? 15 : 0));
                    ws.sh.SetDefaultColumnStyle(c - 1, ws.wb.Restyle(cs, key, change));
                }
                for (int i = ws.sh.FirstRowNum; i <= ws.sh.LastRowNum; i++)
                {
                    IRow row = ws.sh.GetRow(i);
                    if (row == null) continue;
                    foreach (ICell cell in row.Cells)
                        if (cell.ColumnIndex + 1 >= c1 && cell.ColumnIndex + 1 <= c2) cell.CellStyle = ws.wb.Restyle(cell.CellStyle, key, change);
                }
                return;
            }
            for (int r = r1; r <= r2; r++)
                for (int c = c1; c <= c2; c++)
                {
                    ICell cell = Cell(r, c, true);
                    cell.CellStyle = ws.wb.Restyle(cell.CellStyle, key, change);
                }
        }
    }
}
