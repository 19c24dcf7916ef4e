// Stand-in for C1.C1Excel (the C1XLBook workbook library), which cannot be had here. It holds only the
// members that Elneto.Utilities calls: a new book has one sheet, cells are kept in memory, and Save writes
// them through NPOI, as .xlsx (XSSF) for a .xlsx path and as .xls (HSSF) otherwise. Numbers are written as
// numbers, null leaves the cell empty, anything else is written as its text.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace C1.C1Excel
{
    public class XLCell { public object Value { get; set; } }

    public class XLSheet
    {
        internal readonly Dictionary<(int Row, int Col), XLCell> Cells = new Dictionary<(int, int), XLCell>();
        internal XLSheet(string name) { Name = name; }
        public string Name { get; set; }
        public XLCell this[int row, int col]
        {
            get
            {
                if (!Cells.TryGetValue((row, col), out XLCell cell)) Cells[(row, col)] = cell = new XLCell();
                return cell;
            }
        }
    }

    public class XLSheetCollection
    {
        internal readonly List<XLSheet> List = new List<XLSheet>();
        public XLSheet Add() { var sheet = new XLSheet("Sheet" + (List.Count + 1)); List.Add(sheet); return sheet; }
        public XLSheet this[int index] => List[index];
    }

    public class C1XLBook
    {
        public C1XLBook() { Sheets.Add(); }
        public XLSheetCollection Sheets { get; } = new XLSheetCollection();

        public void Save(string path)
        {
            IWorkbook book = string.Equals(Path.GetExtension(path), ".xlsx", StringComparison.OrdinalIgnoreCase)
                ? new XSSFWorkbook() : (IWorkbook)new HSSFWorkbook();
            foreach (XLSheet sheet in Sheets.List)
            {
                ISheet target = book.CreateSheet(sheet.Name);
                foreach (var pair in sheet.Cells)
                {
                    object value = pair.Value.Value;
                    if (value == null) continue;
                    ICell cell = (target.GetRow(pair.Key.Row) ?? target.CreateRow(pair.Key.Row)).CreateCell(pair.Key.Col);
                    TypeCode code = Convert.GetTypeCode(value);
                    if (code >= TypeCode.SByte && code <= TypeCode.Decimal) cell.SetCellValue(Convert.ToDouble(value));
                    else cell.SetCellValue(value.ToString());
                }
            }
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write)) book.Write(stream);
        }
    }
}
