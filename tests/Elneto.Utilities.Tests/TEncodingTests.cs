/*
 * Tests TEncoding.BuildJsVar, which reads an image file and returns its size and a script
 * statement creating a TImage. The statement holds the image data and a colour table as quoted
 * strings separated by \r\n. Each test builds a small bitmap, saves it as a temporary PNG, and
 * deletes the file after the call.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Elneto.Utilities;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class TEncodingTests
    {
        [Fact]
        public void BuildJsVarNamesTheVariableWithSizeAndColourTable()
        {
            string file = Path.GetTempFileName();
            using (var bmp = new Bitmap(5, 3))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Red);
                bmp.SetPixel(1, 1, Color.Blue);
                bmp.Save(file, ImageFormat.Png);
            }
            TEncoding.BitmapInfo info = TEncoding.BuildJsVar(file, "logo");
            File.Delete(file);
            Assert.Equal((5, 3), (info.Width, info.Height));
            Assert.StartsWith("logo = new TImage(5, 3,\r\n'", info.JsVar);
            // The statement ends with the colour table as its last quoted string.
            Assert.EndsWith("',\r\n'/wAA');", info.JsVar);
        }

        [Fact]
        public void BuildJsVarEndsARawRunAt63Pixels()
        {
            string file = Path.GetTempFileName();
            using (var bmp = new Bitmap(69, 1))
            {
                // The first 66 pixels all differ, so they form a raw run, followed by three equal
                // red pixels.
                for (int x = 0; x < 69; x++) bmp.SetPixel(x, 0, x < 66 ? Color.FromArgb(x, 1, 2) : Color.Red);
                bmp.Save(file, ImageFormat.Png);
            }
            string jsVar = TEncoding.BuildJsVar(file, "row").JsVar;
            File.Delete(file);
            string image = jsVar.Substring(jsVar.IndexOf('\'') + 1, 4);
            // The first four characters of the image data decode to three bytes, and the first of
            // these is the run byte, which stops at 63 pixels.
            Assert.Equal(63, System.Convert.FromBase64String(image)[0]);
        }

        static string JsVar(params Color[] row)
        {
            string file = Path.GetTempFileName();
            using (var bmp = new Bitmap(row.Length, 1))
            {
                for (int x = 0; x < row.Length; x++) bmp.SetPixel(x, 0, row[x]);
                bmp.Save(file, ImageFormat.Png);
            }
            string jsVar = TEncoding.BuildJsVar(file, "px").JsVar;
            File.Delete(file);
            return jsVar;
        }

        [Fact]
        public void BuildJsVarWritesAnImageWithoutRepeatedColoursAsOneRawRunAndAnEmptyTable()
        {
            // Two different colours make one raw run, and the colour table stays empty.
            Assert.Equal("px = new TImage(2, 1,\r\n'Av8AAAAA/w==',\r\n'');", JsVar(Color.Red, Color.Blue));
        }

        [Fact]
        public void BuildJsVarKeepsATableEndingInPlus()
        {
            Color c = Color.FromArgb(0, 0, 0x7E);
            // The test checks that a colour table whose text ends in '+' keeps that character.
            Assert.Equal("px = new TImage(3, 1,\r\n'wAM=',\r\n'AAB+');", JsVar(c, c, c));
        }
    }
}
