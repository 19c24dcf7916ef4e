/*
 * Checks that BinaryMap.DoBinaryMap fills a fixed-size block with a big-endian length header, the
 * mapped source bytes and a trailing big-endian 16-bit sum of the first 256 bytes.
 */
using System.Linq;
using Elneto.Utilities;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class BinaryMapTests
    {
        [Fact]
        public void MapWritesSizeHeaderPlainAndFactoredBytesAndChecksum()
        {
            byte[] src = Enumerable.Range(0, 64).Select(i => (byte)(100 + i)).ToArray();
            var factors = new[] { new BinaryMap.TFactors(2, 10, 5), new BinaryMap.TFactors(3, 4, 2) };
            var maps = new[] { new BinaryMap(2, 253, 3, null), new BinaryMap(20, 10, 1, factors) };
            // Starts non-empty, so a successful call must reset it.
            string errors = "x";
            byte[] d = BinaryMap.DoBinaryMap(src, maps, 258, ref errors);

            Assert.Equal("", errors);
            Assert.Equal(258, d.Length);
            // 258 is 0x0102, so the length is written high byte first.
            Assert.Equal(new byte[] { 0x01, 0x02 }, d.Take(2));
            Assert.Equal(new byte[] { 102, 103, 104 }, d.Skip(253).Take(3));
            Assert.Equal(new[] { 120, 124, 128, 130, 134, 138 }, new[] { 10, 12, 14, 15, 17, 19 }.Select(i => (int)d[i]));
            Assert.Equal(0, d[11] + d[13] + d[16] + d[18] + d[20]);
            int sum = d.Take(256).Sum(b => b) & 0xFFFF;
            Assert.Equal(sum, (d[256] << 8) | d[257]);
            // Keeps the high checksum byte non-zero, so a swapped byte order would fail.
            Assert.True(sum > 255);
        }
    }
}
