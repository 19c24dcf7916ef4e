// SKELETON (to be replaced): stand-in for C1.C1Excel.
using System;
namespace C1.C1Excel
{
    public class XLCell { public object Value { get; set; } }
    public class XLSheet { public string Name { get; set; } public XLCell this[int row, int col] { get { throw new NotImplementedException(); } } }
    public class XLSheetCollection { public XLSheet Add() { throw new NotImplementedException(); } public XLSheet this[int index] { get { throw new NotImplementedException(); } } }
    public class C1XLBook { public XLSheetCollection Sheets { get; } = new XLSheetCollection(); public void Save(string path) { throw new NotImplementedException(); } }
}
