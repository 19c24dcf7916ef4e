/*
 * Tests ObjectDump.ExportDataToExcel by writing grids to a temporary workbook, reopening it with
 * NPOI's WorkbookFactory and checking sheet names, cell types and values. The file extension
 * decides the workbook format. Each grid in the list gets its own sheet, named from the matching
 * entry, even when the grid is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elneto.Utilities;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

public class ObjectDumpExcelTests
{
    static void WithExport(string extension, List<object[,]> grids, List<string> names, Action<IWorkbook> check)
    {
        // The extension is kept on the temporary name because the export chooses its format from
        // it.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        try
        {
            ObjectDump.ExportDataToExcel(path, grids, names);
            using (var stream = File.OpenRead(path))
            {
                // WorkbookFactory detects the format from the file content, so the type check
                // below tests what was actually written.
                check(WorkbookFactory.Create(stream));
            }
        }
        finally
        {
            // Deleted even when the export or a check throws.
            File.Delete(path);
        }
    }

    [Theory]
    [InlineData(".xlsx", typeof(XSSFWorkbook))]
    [InlineData(".xls", typeof(HSSFWorkbook))]
    public void ExportWritesEachGridToItsNamedSheetInTheFormatOfTheExtension(string extension, Type format)
    {
        var grids = new List<object[,]>
        {
            new object[,] { { "Depth", "Pressure" }, { 1250.5, 3400 } },
            new object[,] { { "Run", 7 } },
        };
        WithExport(extension, grids, new List<string> { "Survey", "Runs" }, book =>
        {
            Assert.IsType(format, book);
            Assert.Equal(2, book.NumberOfSheets);
            Assert.Equal("Survey", book.GetSheetName(0));
            Assert.Equal("Runs", book.GetSheetName(1));
            ISheet survey = book.GetSheetAt(0);
            // Strings stay text cells, while numbers become numeric cells.
            Assert.Equal(CellType.String, survey.GetRow(0).GetCell(1).CellType);
            Assert.Equal("Pressure", survey.GetRow(0).GetCell(1).StringCellValue);
            Assert.Equal(CellType.Numeric, survey.GetRow(1).GetCell(0).CellType);
            Assert.Equal(1250.5, survey.GetRow(1).GetCell(0).NumericCellValue);
            // The int 7 reads back as the double 7.
            Assert.Equal(7, book.GetSheetAt(1).GetRow(0).GetCell(1).NumericCellValue);
        });
    }

    [Fact]
    public void ExportKeepsTheGridAfterAnEmptyGridOnItsOwnSheet()
    {
        // A 0 by 0 grid must still add its sheet without shifting the next grid's sheet.
        var grids = new List<object[,]>
        {
            new object[,] { { "A" } },
            new object[0, 0],
            new object[,] { { "C", 3 } },
        };
        WithExport(".xlsx", grids, new List<string> { "First", "Empty", "Third" }, book =>
        {
            Assert.Equal(3, book.NumberOfSheets);
            Assert.Equal("Empty", book.GetSheetName(1));
            Assert.Equal("Third", book.GetSheetName(2));
            Assert.Equal("C", book.GetSheetAt(2).GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal(3, book.GetSheetAt(2).GetRow(0).GetCell(1).NumericCellValue);
        });
    }
}
