/*
 * Tests ObjectDump's two outputs: a one-line string of one object's primitive, string and array
 * members, and an XML file of the object graph. The XML tests use Dump to write to a temporary
 * file and read it back. They check nesting, the depth limit, type names given as ignored, a
 * reference cycle, and members of a generic class.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using Elneto.Utilities;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class DumpSkipped { public int X; }
    public class DumpNode
    {
        public int V; public int[] A; public DumpNode Next; public DumpSkipped Skip = new DumpSkipped();
        public string S;
    }
    public class DumpBox<T>
    {
        public T Value { get; set; }
        public object Lock = new object();
        public DateTime Start, End;
        public int[,] Grid;
        public string[] Names;
    }

    public class ObjectDumpTests
    {
        [Fact]
        public void MemberValueStringListsPrimitivesStringsAndArraysOnly()
        {
            var o = new DumpNode { V = 5, A = new[] { 1, 2 }, Next = new DumpNode(), S = "x" };
            // Next and Skip hold class instances, so they are absent from the string, and each
            // array element is followed by " , ".
            Assert.Equal(" V : 5  A : [1 , 2 , ] S : x ", ObjectDump.GetMemberValueString(o, true));
        }

        /// <summary>
        /// Loads the written XML and deletes the file before returning, so each call leaves no
        /// temporary file behind; the ignore names become the type-name collection the dumper
        /// leaves out.
        /// </summary>
        static XmlDocument Dump(object o, int maxLevel, params string[] ignore)
        {
            string file = Path.GetTempFileName();
            var types = new StringCollection();
            types.AddRange(ignore);
            ObjectDump.DumpMembersAndValuesInXML(o, file, maxLevel, types);
            var doc = new XmlDocument();
            doc.Load(file);
            File.Delete(file);
            return doc;
        }

        [Fact]
        public void XmlDumpNestsStopsAtMaxLevelSkipsIgnoredTypesAndCycles()
        {
            var root = new DumpNode { V = 1, A = new[] { 3, 4 }, S = "mud" };
            // The second node points back at root, so the dump has to stop on the cycle instead of
            // recursing.
            root.Next = new DumpNode { V = 2, Next = root };
            XmlDocument doc = Dump(root, 5);
            Assert.Equal("1", doc.SelectSingleNode("/*/V").InnerText);
            Assert.Equal("3,4", doc.SelectSingleNode("/*/A[@Length='2']").InnerText);
            Assert.Equal("2", doc.SelectSingleNode("/*/Next[@Type='DumpNode']/V").InnerText);
            Assert.Equal("0", doc.SelectSingleNode("/*/Skip/X").InnerText);
            Assert.Equal("mud", doc.SelectSingleNode("/*/S[@Type='String']").InnerXml);
            // This element stands for root again through the cycle, so it is written but left
            // empty.
            Assert.False(doc.SelectSingleNode("/*/Next/Next").HasChildNodes);

            // With a maximum level of 0 and DumpSkipped and String ignored, those members vanish
            // and Next is written without contents.
            doc = Dump(root, 0, "DumpSkipped", "String");
            Assert.Null(doc.SelectSingleNode("//Skip"));
            Assert.Null(doc.SelectSingleNode("//S"));
            Assert.False(doc.SelectSingleNode("/*/Next").HasChildNodes);
        }

        [Fact]
        public void XmlDumpWritesAGenericClassWithAutoPropertyPlainObjectGridAndEqualValues()
        {
            var box = new DumpBox<int> { Value = 7, Start = new DateTime(2024, 5, 1), End = new DateTime(2024, 5, 1) };
            box.Grid = new[,] { { 1, 2 }, { 3, 4 } };
            box.Names = new[] { "mud", "mud" };
            XmlElement root = Dump(box, 5).DocumentElement;
            // The root element is named after the type's full name, which contains characters XML
            // names forbid, so it is compared after decoding.
            Assert.Equal(typeof(DumpBox<int>).FullName, XmlConvert.DecodeName(root.Name));
            Assert.Equal("7", root[XmlConvert.EncodeLocalName("<Value>k__BackingField")].InnerText);
            Assert.Equal("Object", root["Lock"].GetAttribute("Type"));
            Assert.NotEqual("", root["End"].InnerText);
            Assert.Equal(root["Start"].InnerXml, root["End"].InnerXml);
            // The 2 by 2 grid is written as Grid_0 to Grid_3 in row order, so Grid_3 holds 4.
            Assert.Equal("4", root["Grid"]["Grid_3"].InnerText);
            Assert.Equal("mud", root["Names"]["Names_0"].InnerXml);
            Assert.Equal("mud", root["Names"]["Names_1"].InnerXml);
        }
    }
}
