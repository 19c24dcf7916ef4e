/*
 * Checks several library behaviours: multi-digit InsiteVersion parts, the image data built by
 * TEncoding.BuildJsVar, re-adding a key sequence to NLevelsDictionary, ScanForInsiteVersions
 * results across calls, and ScanUtility searching again after clear and setNotDone. Tests that
 * create temporary files or folders remove them in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Elneto.Utilities;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class MendedFaultTests
    {
        private static string NewTempFolder()
        {
            // A fresh GUID name keeps tests from sharing a folder.
            string path = Path.Combine(Path.GetTempPath(), "mended-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void InsiteVersionReadsMultiDigitMinorAndPatch()
        {
            // Two-digit parts check that each version part is read as a whole number, not as one
            // digit.
            Assert.Equal(10, new InsiteVersion("V7.4.10", 1).Patch);
            Assert.Equal(10, new InsiteVersion("V7.10.2", 1).Minor);
        }

        [Fact]
        public void BuildJsVarOutputDecodesToThePixelsInRowMajorOrder()
        {
            int frequent = 0x102030;
            int[] rare = { 0xFF0000, 0x00FF00, 0x0000FF, 0xABCDEF };
            var expected = new List<int>();
            string file = Path.Combine(Path.GetTempPath(), "mended-" + Guid.NewGuid().ToString("N") + ".png");
            try
            {
                using (var bmp = new Bitmap(4, 4, PixelFormat.Format32bppArgb))
                {
                    for (int y = 0; y < 4; y++)
                        for (int x = 0; x < 4; x++)
                        {
                            // Column 0 gets a different colour in each row while the other twelve
                            // pixels share one, so the data holds both lone pixels and repeats.
                            int rgb = x == 0 ? rare[y] : frequent;
                            expected.Add(rgb);
                            bmp.SetPixel(x, y, Color.FromArgb(unchecked((int)0xFF000000) | rgb));
                        }
                    bmp.Save(file, ImageFormat.Png);
                }

                string js = TEncoding.BuildJsVar(file, "img").JsVar;

                Assert.StartsWith("img = new TImage(4, 4,\r\n'", js);
                Assert.EndsWith("');", js);
                // Skips past the first quote and drops the closing "');", then splits the rest
                // into the pixel data string and the colour table string.
                string[] parts = js.Substring(js.IndexOf('\'') + 1, js.Length - js.IndexOf('\'') - 4)
                    .Split(new[] { "',\r\n'" }, StringSplitOptions.None);
                // Long strings are broken into quoted pieces joined by '+ and a line break;
                // removing those joins gives plain Base64.
                byte[] d = Convert.FromBase64String(parts[0].Replace("'+\r\n'", ""));
                byte[] t = Convert.FromBase64String(parts[1].Replace("'+\r\n'", ""));
                Func<byte[], int, int> rgbAt = (a, k) => (a[k] << 16) | (a[k + 1] << 8) | a[k + 2];
                var pixels = new List<int>();
                for (int i = 0; i < d.Length;)
                {
                    // The top two bits of a data byte pick the operation, and n14 joins its low
                    // six bits with the next byte. Op 0: the byte itself counts the literal 3-byte
                    // RGB values after it. Op 1: one pixel from table entry n14. Op 2: entry n14
                    // repeated by the third byte. Op 3: entry 0 repeated n14 times, so 0xC0 0x0C
                    // gives 12 pixels.
                    int op = d[i] >> 6, n14 = ((d[i] & 0x3F) << 8) | (i + 1 < d.Length ? d[i + 1] : 0);
                    if (op == 0) { int n = d[i++]; for (int k = 0; k < n; k++, i += 3) pixels.Add(rgbAt(d, i)); }
                    else if (op == 1) { pixels.Add(rgbAt(t, 3 * n14)); i += 2; }
                    else if (op == 2) { pixels.AddRange(Enumerable.Repeat(rgbAt(t, 3 * n14), d[i + 2])); i += 3; }
                    else { pixels.AddRange(Enumerable.Repeat(rgbAt(t, 0), n14)); i += 2; }
                }
                // The decoded pixels must match left to right, row by row, as they were set.
                Assert.Equal(expected, pixels);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void NLevelsDictionaryListsAReAddedSequenceOnceWithTheNewValue()
        {
            var dictionary = new NLevelsDictionary<string, int>();
            dictionary.Add(new[] { "a", "b" }, 1);
            dictionary.Add(new[] { "a", "b" }, 2);

            // Adding the same sequence twice must leave one entry in NLevelKeys, while GetValue
            // returns the later value.
            Assert.Single(dictionary.NLevelKeys);
            Assert.Equal(new[] { "a", "b" }, dictionary.NLevelKeys[0]);
            Assert.Equal(2, dictionary.GetValue(new[] { "a", "b" }));
        }

        [Fact]
        public void ScanReturnsOnlyFoldersOnTheServersOfThatCall()
        {
            string first = NewTempFolder(), second = NewTempFolder();
            Directory.CreateDirectory(Path.Combine(first, "V7.4.10"));
            Directory.CreateDirectory(Path.Combine(second, "V7.3.10"));
            try
            {
                using (new RegistrySettings().Set(RegistrySettings.Insite, "Version", "V7.4.10"))
                {
                    // This first call scans another folder, and its result must not carry into the
                    // next call.
                    ScanForInsiteVersions.Scan(false, new Dictionary<string, string> { { "localhost", first + Path.DirectorySeparatorChar } });

                    ArrayList found = ScanForInsiteVersions.Scan(false,
                        new Dictionary<string, string> { { "localhost", second + Path.DirectorySeparatorChar } });

                    // Only the second folder's version may appear, as a version_Path_Pair.
                    version_Path_Pair only = Assert.IsType<version_Path_Pair>(Assert.Single(found));
                    Assert.Equal("V7.3.10", only.getVersion());
                }
            }
            finally
            {
                Directory.Delete(first, true);
                Directory.Delete(second, true);
            }
        }

        [Fact]
        public void ScanUtilitySearchesForALongerListAfterClearAndSetNotDone()
        {
            string root = NewTempFolder();
            // A has no subfolder, so it is never marked done and the search goes on to B.
            Directory.CreateDirectory(Path.Combine(root, "A"));
            File.WriteAllText(Path.Combine(root, "A", "A.csproj"), "");
            Directory.CreateDirectory(Path.Combine(root, "B", "src"));
            File.WriteAllText(Path.Combine(root, "B", "B.csproj"), "");
            try
            {
                var scan = new ScanUtility();
                scan.findAllProjectsInFolder(root + Path.DirectorySeparatorChar, new ArrayList { "A" });
                // clear and setNotDone together must let the next search start over with the
                // longer list.
                scan.clear();
                scan.setNotDone();

                ArrayList found = scan.findAllProjectsInFolder(root + Path.DirectorySeparatorChar, new ArrayList { "A", "B" });

                // Sorted by name because the order of the found files is not checked.
                Assert.Equal(new[] { "A.csproj", "B.csproj" }, found.Cast<FileInfo>().Select(f => f.Name).OrderBy(n => n));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
