using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Xml;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using C1.C1Excel;

using System.Windows;
namespace Elneto.Utilities
{
  public class ObjectDump
  {
    /// <summary>
    /// Shared by every dump call; holds each visited object so a cycle or a repeated reference is
    /// written once. Because it is static, concurrent dumps interfere.
    /// </summary>
    static private Hashtable table = new Hashtable(new ReferenceComparer());
    static private XmlDocument xmlDoc;

    /// <summary>
    /// Compares by reference, so distinct objects with equal values are each written.
    /// </summary>
    private class ReferenceComparer : IEqualityComparer
    {
      bool IEqualityComparer.Equals(object x, object y) { return ReferenceEquals(x, y); }
      public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
    }

    /// <summary>
    /// The primitiveOnly flag is not used; only primitive fields, strings and the nine primitive
    /// array types are written, and nested objects are skipped.
    /// </summary>
    static public string GetMemberValueString(object obj, bool primitiveOnly)
    {
      table.Clear();
      StringBuilder sb = new StringBuilder();
      GetMembersAndValuesForPrimitive(obj, 0, sb);
      return sb.ToString();   
    }

    static private void GetMembersAndValuesForPrimitive(
      object obj,
      int level,
      StringBuilder sb)
    {
      // Get the list of members for this class.
      FieldInfo[] fi =
          obj.GetType().GetFields(BindingFlags.NonPublic |
              BindingFlags.Public | BindingFlags.Instance);
      foreach (FieldInfo f in fi)
      {
        // Get the member value.
        object o = f.GetValue(obj);
        // Builds a format item padded to the level width, so the empty first argument becomes
        // level spaces of indentation; at level 0 it adds none.
        string strIndent = "{0,"+level+":0}";
        // Display the value for primitive 1 dimentional array.
        if (IsPrimitiveArrayType(f.FieldType))
        {
          sb.Append(String.Format(strIndent+" {1} : ", "", f.Name));
          // Display a list for 1 dimentional array.
          Array a = o as Array;
          sb.Append("[");
          if (a != null)
          {
            foreach (object o1 in a)
            {
              // Every element, the last one included, gets a trailing " , ", so {1,2} renders as
              // "[1 , 2 , ]".
              sb.Append(o1 + " , ");
            }
          }
          sb.Append("]");
        }
        // Assume all types that derive off value types are primitive.
        // Like int, decimal, boolean, char, float, double, string,
        // guid etc.
        else if (f.FieldType.IsPrimitive || f.FieldType == typeof(String))
        {
          sb.Append(String.Format(strIndent+" {1} : {2} ", "", f.Name, o));
        }
      }
    }

    static public void DumpMembersAndValuesInXML(object obj, string fileName)
    {
      // Defaults to five levels of nesting below the root and to no ignored type names.
      DumpMembersAndValuesInXML(obj, fileName, 5, new StringCollection());
    }

    static public void DumpMembersAndValuesInXML(object obj, string fileName, int maxLevel, StringCollection typeOfClassOrStructToIgnore)
    {
      // The visited table and the document are static and reset here, so one dump must finish
      // before another starts.
      table.Clear();
      xmlDoc = new XmlDocument();
      XmlNode node = xmlDoc.CreateNode(
          XmlNodeType.Element, XmlConvert.EncodeLocalName(obj.GetType().FullName), "");
      DumpMembersAndValuesInXML(obj, 0, node, false, maxLevel, typeOfClassOrStructToIgnore);
      xmlDoc.AppendChild(node);
      xmlDoc.Save(fileName);
    }

    /// <summary>
    /// Substring match on the full type name, so an entry such as "Drawing" skips every type whose
    /// namespace or name contains it; an empty entry matches everything.
    /// </summary>
    static private bool IsAnyStringInStringCollectionASubStringOfStringValue(StringCollection stringCollection, string stringValue)
    {
      foreach (string nextString in stringCollection)
      {
        if (stringValue.IndexOf(nextString) != -1)
        {
          return true;
        }
      }
      return false;
    }

    // Utility method to recurse on the objects.
    static private void DumpMembersAndValuesInXML(
      object obj,
      int level,
      XmlNode node,
      bool primitiveOnly,
        int maxLevel, StringCollection typeOfClassOrStructToIgnore)
    {

      if (obj == null) { return; }
      // Depth counts from 0 at the root, so maxLevel 5 writes six levels of objects.
      if (level > maxLevel) { return; }

      Type objType = obj.GetType();

      // If we are at a level higher than 0 and obj name is included in typeOfClassOrStructToIgnore, then don't dump it.
      if (level != 0 && IsAnyStringInStringCollectionASubStringOfStringValue(typeOfClassOrStructToIgnore, objType.FullName))
      {
        return;  
      }

      // A string, such as an element of a string array, is written as its text.
      if (obj is String)
      {
        node.InnerText = (String)obj;
        return;
      }

      // If the type is a class you don't need to
      // check if you included it before.
      if (!objType.IsPrimitive)
      {
        if (table.Contains(obj))
        {
          return;
        }
        else
        {
          table.Add(obj, null);
        }
      }
      
      FieldInfo[] fieldInfo ;
      if (primitiveOnly)
      {
        // Get the list of fields for this class.
        fieldInfo = objType.GetFields( BindingFlags.NonPublic | BindingFlags.Public );
      }
      else
      {
        FieldInfo[] fieldInfo1 = objType.GetFields(BindingFlags.Instance | BindingFlags.Public
                              | BindingFlags.NonPublic  | BindingFlags.DeclaredOnly);

        // Only the direct base type's declared fields are added; fields from further up the
        // hierarchy are not written. System.Object has no base type.
        FieldInfo[] fieldInfo2 = objType.BaseType == null ? new FieldInfo[0] : objType.BaseType.GetFields(BindingFlags.Instance | BindingFlags.Public
                              | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );

        fieldInfo = new FieldInfo[fieldInfo2.Length + fieldInfo1.Length];

        fieldInfo1.CopyTo(fieldInfo, 0);
        fieldInfo2.CopyTo(fieldInfo, fieldInfo1.Length);

      }
     
      foreach (FieldInfo f in fieldInfo)
      {
        // Get the field value.
        object o = f.GetValue(obj);

        // If the type of class or structure is not included in typeOfClassOrStructToIgnore, process it, otherwise skip it.
        if (!IsAnyStringInStringCollectionASubStringOfStringValue(typeOfClassOrStructToIgnore, f.FieldType.FullName))
        {

          // Create XmlNode for this member.
          XmlNode tempNode = xmlDoc.CreateElement(XmlConvert.EncodeLocalName(f.Name));
          XmlAttribute memberType = xmlDoc.CreateAttribute("Type");

          memberType.Value = f.FieldType.Name;

          tempNode.Attributes.Append(memberType);

          // Check if this member is to be included.
          if (f.FieldType.IsPrimitive || f.FieldType == typeof(String) || IsPrimitiveArrayType(f.FieldType))
          {
            // Display the value for primitive 1 dimentional array.
            if (IsPrimitiveArrayType(f.FieldType))
            {
              // Add the value in the InnerXml.
              Array a = o as Array;
              if (a != null)
              {
                XmlAttribute arrayLength = xmlDoc.CreateAttribute("Length");
                arrayLength.Value = a.Length + "";
                tempNode.Attributes.Append(arrayLength);

                // In the field contains array then set innertext to the comma seperated array.
                foreach (object o1 in a)
                {
                  // Each InnerText assignment rebuilds the whole content, so a long array costs
                  // quadratic time; the trailing comma is stripped afterwards.
                  tempNode.InnerText += o1.ToString();
                  tempNode.InnerText += ",";
                }
                if (tempNode.InnerText.EndsWith(","))
                {
                  tempNode.InnerText = tempNode.InnerText.Remove(tempNode.InnerText.Length - 1, 1);
                }

              }
            }
            else
            {
              // Add the value in the InnerText.
              // Like int, decimal, boolean, char, float,
              // double, string, guid etc.
              tempNode.InnerText += o;
            }

          }
          else if (!f.FieldType.IsPrimitive)
          {
            // If the member is inherited from an
            // array of any rank.
            if (f.FieldType.IsArray)
            {
              Array a = o as Array;
              if (a != null )
              {
                XmlAttribute arrayLength = xmlDoc.CreateAttribute("Length");
                arrayLength.Value = a.Length + "";
                tempNode.Attributes.Append(arrayLength);

                // Elements are taken in row-major order, so an array of any rank is written.
                object[] elements = a.Cast<object>().ToArray();
                for (int i = 0; i < a.Length; i++)
                {

                  // Each element becomes a child named field_index, e.g. points_0, points_1,
                  // because XML element names cannot repeat index brackets.
                  XmlNode tempNode1 = xmlDoc.CreateElement(tempNode.Name + "_" + i);
                  
                  DumpMembersAndValuesInXML(
                      elements[i], level + 1, tempNode1, primitiveOnly, maxLevel, typeOfClassOrStructToIgnore);

                  tempNode.AppendChild(tempNode1);

                }
              }
            }
            else
            {
              // Dump the non-primitive type members.
              DumpMembersAndValuesInXML(
                  o, level + 1, tempNode, primitiveOnly, maxLevel, typeOfClassOrStructToIgnore);
            }
          }

          // A nested object deeper than maxLevel or already visited still leaves an empty element
          // with only its Type attribute.
          node.AppendChild(tempNode);

        }

      }
    }

    /// <summary>
    /// Method to ascertain whether it is a Primitive type.
    /// </summary>
    /// <param name="primitiveType"></param>
    /// <returns></returns>
    static public bool IsPrimitiveArrayType(Type primitiveType)
    {
      // long, ulong, bool and decimal arrays are not in this list, so they go through the
      // per-element recursion instead.
      if (primitiveType == typeof(byte[]) || primitiveType == typeof(sbyte[])
          || primitiveType == typeof(char[]) ||
          primitiveType == typeof(ushort[]) ||
          primitiveType == typeof(short[]) ||
          primitiveType == typeof(uint[]) || primitiveType == typeof(int[]) ||
          primitiveType == typeof(float[]) || primitiveType == typeof(double[]))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Export the data to any worksheet in an excel file
    /// </summary>
    /// <param name="filePath">file path to be exported</param>
    /// <param name="dataList">list of data to be exported. Its count must be the same as sheetNamesList if sheetNamesList != null</param>
    /// <param name="sheetNamesList">Sheet names to be exported</param>
    public static void ExportDataToExcel(string filePath, List<Object[,]> dataList, List<string> sheetNamesList=null)
    {
      C1XLBook xlBook = new C1XLBook();
      for (int i = 0; i < dataList.Count; ++i )
      {
        int numRows = dataList[i].GetLength(0);
        int numCols = dataList[i].GetLength(1);

        // Every grid after the first gets a new sheet, even an empty one, so grid i is written to
        // Sheets[i].
        if (i > 0)
        {
          xlBook.Sheets.Add();
        }
        // Names are applied only when the name list has exactly one entry per grid; otherwise
        // the default sheet names stay.
        if (sheetNamesList != null && sheetNamesList.Count == dataList.Count && i < sheetNamesList.Count)
        {
          xlBook.Sheets[i].Name = sheetNamesList[i];
        }
        for (int j = 0; j < numRows; ++j)
        {
          for (int k = 0; k < numCols; ++k)
          {
            xlBook.Sheets[i][j, k].Value = dataList[i][j, k];
          }
        }
      }

      xlBook.Save(filePath);      
    }
  }
}
