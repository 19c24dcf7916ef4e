/*
 * Checks that InsiteVersion sorts by major, minor and patch and then by build, and ignores a
 * leading v or V.
 */
using System.Linq;
using Elneto.Utilities;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class InsiteVersionTests
    {
        [Fact]
        public void CompareToOrdersByMajorMinorPatchThenBuild()
        {
            var vs = new[] { new InsiteVersion("v2.0.9", 3), new InsiteVersion("V3.0.0", 0), new InsiteVersion("1.9.9", 9),
                new InsiteVersion("V2.1.0", 0), new InsiteVersion("V2.0.9", 2), new InsiteVersion("V2.0.8", 9) };
            System.Array.Sort(vs);
            Assert.Equal("1.9.9/9 2.0.8/9 2.0.9/2 2.0.9/3 2.1.0/0 3.0.0/0",
                string.Join(" ", vs.Select(v => $"{v.Major}.{v.Minor}.{v.Patch}/{v.Build}")));
            // Only the prefix differs, so the two compare equal.
            Assert.Equal(0, new InsiteVersion("V2.0.9", 2).CompareTo(new InsiteVersion("2.0.9", 2)));
            // CompareTo gives exactly -1 or 1, not just any sign.
            Assert.Equal(-1, vs[0].CompareTo(vs[5]));
            Assert.Equal(1, vs[5].CompareTo(vs[0]));
        }
    }
}
