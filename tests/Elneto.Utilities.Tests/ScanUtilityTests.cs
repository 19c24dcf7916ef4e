/*
 * Tests ScanUtility's project search over a temporary folder tree built in the constructor and
 * deleted in Dispose. The tree holds projects in bin and obj folders, the same base name under two
 * folders, and a text file, so the results show which files count as projects and which are
 * skipped.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Elneto.Utilities;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class ScanUtilityTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "scan" + Guid.NewGuid().ToString("N")) + "/";

        public ScanUtilityTests()
        {
            foreach (string f in new[] { "A/a.csproj", "A/bin/inbin.csproj", "A/obj/inobj.csproj", "A/Sub/d.csproj", "B/a.vcxproj", "B/b.vcxproj", "B/b.txt", "C/Sub/c.csproj" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(root + f));
                File.WriteAllText(root + f, "");
            }
        }

        public void Dispose() { Directory.Delete(root, true); }

        /// <summary>
        /// Returns the found files' names, sorted and joined by commas, so results can be compared
        /// regardless of search order.
        /// </summary>
        static string Names(ArrayList found, Func<FileInfo, string> name) => string.Join(",", found.Cast<FileInfo>().Select(name).OrderBy(n => n));

        [Fact]
        public void FindsProjectsSkippingBinObjAndDuplicateNames()
        {
            // The bin and obj projects are left out, and A's a.csproj and B's a.vcxproj give a
            // single "a", so four names remain. With the list {"A"}, only the projects under A are
            // returned.
            Assert.Equal("a,b,c,d", Names(new ScanUtility().findAllProjectsInFolder(root, (ArrayList)null), f => Path.GetFileNameWithoutExtension(f.Name)));
            Assert.Equal("a.csproj,d.csproj", Names(new ScanUtility().findAllProjectsInFolder(root, new ArrayList { "A" }), f => f.Name));
        }

        [Fact]
        public void AGuiAppSearchesWithoutConsoleOutputOrKeyPresses()
        {
            var scan = new ScanUtility();
            scan.setGUIApp();
            TextWriter output = Console.Out;
            TextReader input = Console.In;
            var written = new StringWriter();
            Console.SetOut(written);
            // The input is empty, so any read from the console ends at once instead of waiting.
            Console.SetIn(new StringReader(""));
            try
            {
                Assert.Equal("a.csproj,d.csproj", Names(scan.findAllProjectsInFolder(root, new ArrayList { "A" }), f => f.Name));
            }
            finally
            {
                Console.SetOut(output);
                Console.SetIn(input);
            }
            Assert.Equal("", written.ToString());
        }

        [Fact]
        public void NameListFormsSkipKnownNamesAndFilterByProjectType()
        {
            var known = new ArrayList { "b" };
            // The flag is set before each top-level call of the ref forms.
            var scan = new ScanUtility { m_isFirstRecursiveCall = true };
            Assert.Equal("a,c,d", Names(scan.findAllProjectsInFolder(root, ref known), f => Path.GetFileNameWithoutExtension(f.Name)));
            // "b" was already known and is skipped in the result, while every newly found name is
            // added to the list.
            Assert.Equal(new[] { "a", "b", "c", "d" }, known.Cast<string>().OrderBy(n => n));

            known = new ArrayList();
            scan.m_isFirstRecursiveCall = true;
            // The extension list limits the search to vcxproj files.
            Assert.Equal("a.vcxproj,b.vcxproj", Names(scan.findAllProjectsInFolder(root, ref known, new ArrayList { "vcxproj" }), f => f.Name));
        }
    }
}
