// Stands in for DevExpress.Spreadsheet (not served): the workbook, sheets, ranges, cells, cell values and
// defined names the SpacePlanning plug-in reads and writes, handed to ClosedXML so real .xlsx files
// are loaded and saved.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat { Undefined, Xlsx }

    public enum WorksheetVisibilityType { Visible, Hidden, VeryHidden }

    public enum CellValueType { None, Boolean, Text, Numeric, DateTime, Error }

    [Flags]
    public enum SpreadsheetFontStyle { Regular = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public interface IWorkbook : IDisposable
    {
        WorksheetCollection Worksheets { get; }
        DefinedNameCollection DefinedNames { get; }
        bool LoadDocument(string fileName);
        bool LoadDocument(Stream stream, DocumentFormat format);
        void SaveDocument(Stream stream, DocumentFormat format);
        void SaveDocument(string fileName, DocumentFormat format);
        void BeginUpdate();
        void EndUpdate();
    }

    public class Workbook : IWorkbook
    {
        internal XLWorkbook Book;

        public Workbook()
        {
            Book = new XLWorkbook();
            Book.AddWorksheet("Sheet1");
        }

        public bool IsDisposed { get; private set; }

        public WorksheetCollection Worksheets => new WorksheetCollection(this);

        public DefinedNameCollection DefinedNames => new DefinedNameCollection(Book.NamedRanges.Select(n => new DefinedName(this, n)));

        public bool LoadDocument(string fileName)
        {
            using (var stream = File.OpenRead(fileName)) return LoadDocument(stream, DocumentFormat.Xlsx);
        }

        /// <summary>
        /// The format argument is ignored here. The stream is always read as .xlsx through
        /// ClosedXML, replacing the current book, and true is returned. DevExpress's Workbook also
        /// loads other formats, such as .xls and .csv.
        /// </summary>
        public bool LoadDocument(Stream stream, DocumentFormat format)
        {
            Book.Dispose();
            Book = new XLWorkbook(stream);
            return true;
        }

        /// <summary>
        /// The format argument is ignored in this stub, so the book is always written as .xlsx.
        /// DevExpress writes the format it is given.
        /// </summary>
        public void SaveDocument(Stream stream, DocumentFormat format) => Book.SaveAs(stream);

        public void SaveDocument(string fileName, DocumentFormat format) => Book.SaveAs(fileName);

        /// <summary>
        /// BeginUpdate and EndUpdate do nothing in this stub, so each change goes to the ClosedXML
        /// book at once.
        /// </summary>
        public void BeginUpdate() { }

        public void EndUpdate() { }

        public void Dispose()
        {
            if (IsDisposed) return;
            Book.Dispose();
            IsDisposed = true;
        }
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly Workbook _workbook;

        internal WorksheetCollection(Workbook workbook) { _workbook = workbook; }

        public int Count => _workbook.Book.Worksheets.Count;

        public Worksheet this[int index] => new Worksheet(_workbook, _workbook.Book.Worksheet(index + 1));

        public Worksheet this[string name] => new Worksheet(_workbook, _workbook.Book.Worksheet(name));

        public Worksheet ActiveWorksheet
        {
            get => this.FirstOrDefault(w => w.Sheet.TabActive) ?? this[0];
            set
            {
                foreach (var sheet in _workbook.Book.Worksheets) sheet.TabActive = sheet.TabSelected = false;
                value.Sheet.TabActive = value.Sheet.TabSelected = true;
            }
        }

        public Worksheet Add()
        {
            var n = Count + 1;
            while (_workbook.Book.Worksheets.Contains("Sheet" + n)) n++;
            return new Worksheet(_workbook, _workbook.Book.AddWorksheet("Sheet" + n));
        }

        public IEnumerator<Worksheet> GetEnumerator() => _workbook.Book.Worksheets.Select(s => new Worksheet(_workbook, s)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Worksheet
    {
        internal readonly Workbook Workbook;
        internal readonly IXLWorksheet Sheet;

        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
        }

        public string Name
        {
            get => Sheet.Name;
            set => Sheet.Name = value;
        }

        public WorksheetVisibilityType VisibilityType =>
            Sheet.Visibility == XLWorksheetVisibility.Visible ? WorksheetVisibilityType.Visible
            : Sheet.Visibility == XLWorksheetVisibility.Hidden ? WorksheetVisibilityType.Hidden : WorksheetVisibilityType.VeryHidden;

        public DefinedNameCollection DefinedNames => new DefinedNameCollection(Sheet.NamedRanges.Select(n => new DefinedName(Workbook, n)));

        public RangeProvider Range => new RangeProvider(this);

        public CellCollection Cells => new CellCollection(this);

        /// <summary>The used range, from A1 to the last used cell (A1 alone on an empty sheet).</summary>
        public CellRange GetDataRange()
        {
            var last = Sheet.LastCellUsed();
            return last == null ? Range.FromLTRB(0, 0, 0, 0)
                : Range.FromLTRB(0, 0, last.Address.ColumnNumber - 1, last.Address.RowNumber - 1);
        }
    }

    public static class WorksheetExtensions
    {
        /// <summary>Writes one row per item from (firstRowIndex, firstColumnIndex), one column per property name.</summary>
        public static void Import(this Worksheet worksheet, IEnumerable data, int firstRowIndex, int firstColumnIndex, DataSourceImportOptions options)
        {
            var row = firstRowIndex;
            foreach (var item in data)
            {
                var type = item.GetType();
                var names = options?.PropertyNames ?? type.GetProperties().Select(p => p.Name).ToArray();
                for (var i = 0; i < names.Length; i++)
                {
                    var value = type.GetProperty(names[i])?.GetValue(item);
                    var cell = worksheet.Sheet.Cell(row + 1, firstColumnIndex + i + 1);
                    if (value != null) cell.Value = value is Enum ? value.ToString() : value;
                }
                row++;
            }
        }
    }

    public class DataSourceImportOptions
    {
        public string[] PropertyNames { get; set; }
    }

    public class CellCollection
    {
        private readonly Worksheet _worksheet;

        internal CellCollection(Worksheet worksheet) { _worksheet = worksheet; }

        public Cell this[int rowIndex, int columnIndex] => new Cell(_worksheet, _worksheet.Sheet.Cell(rowIndex + 1, columnIndex + 1));
    }

    public class RangeProvider
    {
        private readonly Worksheet _worksheet;

        internal RangeProvider(Worksheet worksheet) { _worksheet = worksheet; }

        public CellRange FromLTRB(int leftColumnIndex, int topRowIndex, int rightColumnIndex, int bottomRowIndex)
            => new CellRange(_worksheet, leftColumnIndex, topRowIndex, rightColumnIndex, bottomRowIndex);
    }

    public class CellRange : IEnumerable<Cell>
    {
        internal CellRange(Worksheet worksheet, int left, int top, int right, int bottom)
        {
            Worksheet = worksheet;
            LeftColumnIndex = left;
            TopRowIndex = top;
            RightColumnIndex = right;
            BottomRowIndex = bottom;
        }

        public Worksheet Worksheet { get; }
        public int LeftColumnIndex { get; }
        public int TopRowIndex { get; }
        public int RightColumnIndex { get; }
        public int BottomRowIndex { get; }

        private IXLRange XLRange => Worksheet.Sheet.Range(TopRowIndex + 1, LeftColumnIndex + 1, Math.Max(TopRowIndex, BottomRowIndex) + 1, Math.Max(LeftColumnIndex, RightColumnIndex) + 1);

        /// <summary>The cells of the range that hold a value, row by row.</summary>
        public IEnumerable<Cell> ExistingCells => XLRange.CellsUsed().Select(c => new Cell(Worksheet, c)).ToList();

        public bool HasData => XLRange.CellsUsed().Any();

        public SpreadsheetFont Font => new SpreadsheetFont(XLRange.Style.Font);

        public RangeStyle Style => new RangeStyle(XLRange.Style.Font);

        public IEnumerator<Cell> GetEnumerator() => XLRange.Cells().Select(c => new Cell(Worksheet, c)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RangeStyle
    {
        internal RangeStyle(IXLFont font) { Font = new SpreadsheetFont(font); }

        public SpreadsheetFont Font { get; }
    }

    public class SpreadsheetFont
    {
        private readonly IXLFont _font;

        internal SpreadsheetFont(IXLFont font) { _font = font; }

        public SpreadsheetFontStyle FontStyle
        {
            get => (_font.Bold ? SpreadsheetFontStyle.Bold : 0) | (_font.Italic ? SpreadsheetFontStyle.Italic : 0);
            set
            {
                _font.Bold = value.HasFlag(SpreadsheetFontStyle.Bold);
                _font.Italic = value.HasFlag(SpreadsheetFontStyle.Italic);
            }
        }
    }

    public class Cell
    {
        private readonly IXLCell _cell;

        internal Cell(Worksheet worksheet, IXLCell cell)
        {
            Worksheet = worksheet;
            _cell = cell;
        }

        public Worksheet Worksheet { get; }
        public int RowIndex => _cell.Address.RowNumber - 1;
        public int ColumnIndex => _cell.Address.ColumnNumber - 1;

        public CellValue Value
        {
            get => CellValue.From(_cell);
            set => _cell.Value = value?.ToObject();
        }

        public void SetValueFromText(string text) => _cell.Value = text;
    }

    public class CellValue
    {
        private readonly object _value;

        private CellValue(CellValueType type, object value)
        {
            Type = type;
            _value = value;
        }

        internal static CellValue From(IXLCell cell)
        {
            if (cell.IsEmpty()) return new CellValue(CellValueType.None, null);
            // In this stub a formula cell with no cached result reads as an error. DevExpress's
            // Workbook calculates formulas itself.
            if (cell.HasFormula && cell.CachedValue == null) return new CellValue(CellValueType.Error, null);
            switch (cell.DataType)
            {
                case XLDataType.Boolean: return new CellValue(CellValueType.Boolean, cell.GetBoolean());
                case XLDataType.Number: return new CellValue(CellValueType.Numeric, cell.GetDouble());
                case XLDataType.DateTime: return new CellValue(CellValueType.DateTime, cell.GetDateTime());
                case XLDataType.TimeSpan: return new CellValue(CellValueType.Numeric, cell.GetTimeSpan().TotalDays);
                default:
                    var text = cell.GetString();
                    return text.Length == 0 ? new CellValue(CellValueType.None, null) : new CellValue(CellValueType.Text, text);
            }
        }

        public static CellValue FromObject(object value) =>
            value == null ? new CellValue(CellValueType.None, null)
            : value is bool b ? new CellValue(CellValueType.Boolean, b)
            : value is DateTime d ? new CellValue(CellValueType.DateTime, d)
            : value is string s ? new CellValue(CellValueType.Text, s)
            : value is IConvertible ? new CellValue(CellValueType.Numeric, Convert.ToDouble(value))
            : new CellValue(CellValueType.Text, value.ToString());

        internal object ToObject() => _value;

        public static implicit operator CellValue(double? value) => value == null ? new CellValue(CellValueType.None, null) : new CellValue(CellValueType.Numeric, value.Value);

        public static implicit operator CellValue(string value) => FromObject(value);

        public static bool operator ==(CellValue left, CellValue right) => Equals(left, right);

        public static bool operator !=(CellValue left, CellValue right) => !Equals(left, right);

        public override bool Equals(object obj) => obj is CellValue other && other.Type == Type && Equals(other._value, _value);

        public override int GetHashCode() => (_value?.GetHashCode() ?? 0) ^ (int)Type;

        public CellValueType Type { get; }
        public bool IsEmpty => Type == CellValueType.None;
        public bool IsError => Type == CellValueType.Error;
        public bool IsText => Type == CellValueType.Text;
        public bool IsNumeric => Type == CellValueType.Numeric;
        public bool IsBoolean => Type == CellValueType.Boolean;
        public bool IsDateTime => Type == CellValueType.DateTime;
        public string TextValue => IsText ? (string)_value : null;
        public double NumericValue => IsNumeric ? (double)_value : 0;
        public bool BooleanValue => IsBoolean && (bool)_value;
        public DateTime DateTimeValue => IsDateTime ? (DateTime)_value : DateTime.MinValue;

        public override string ToString() => _value == null ? string.Empty : Convert.ToString(_value, System.Globalization.CultureInfo.CurrentCulture);
    }

    public class DefinedName
    {
        private readonly Workbook _workbook;
        private readonly IXLNamedRange _name;

        internal DefinedName(Workbook workbook, IXLNamedRange name)
        {
            _workbook = workbook;
            _name = name;
        }

        public string Name => _name.Name;

        public CellRange Range
        {
            get
            {
                var range = _name.Ranges.First();
                var sheet = new Worksheet(_workbook, range.Worksheet);
                return sheet.Range.FromLTRB(range.RangeAddress.FirstAddress.ColumnNumber - 1, range.RangeAddress.FirstAddress.RowNumber - 1,
                    range.RangeAddress.LastAddress.ColumnNumber - 1, range.RangeAddress.LastAddress.RowNumber - 1);
            }
        }
    }

    public class DefinedNameCollection : IEnumerable<DefinedName>
    {
        private readonly List<DefinedName> _names;

        internal DefinedNameCollection(IEnumerable<DefinedName> names) { _names = names.ToList(); }

        public bool Contains(string name) => _names.Any(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase));

        public DefinedName GetDefinedName(string name) => _names.FirstOrDefault(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase));

        public IEnumerator<DefinedName> GetEnumerator() => _names.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
