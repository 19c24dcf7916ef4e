/*
 * Checks that NLevelsDictionary.GetValue returns values only at full paths that were set, and
 * throws otherwise unless its second argument is true, in which case it returns 0.
 */
using System;
using Elneto.Utilities;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class NLevelsDictionaryTests
    {
        [Fact]
        public void GetValueFindsSetPathsAndRefusesMissingOrPrefixOnlyPaths()
        {
            var d = new NLevelsDictionary<string, int>();
            d.Add(new[] { "a", "b" }, 1);
            d.Add(new[] { "a", "c", "d" }, 2);
            Assert.Equal(1, d.GetValue(new[] { "a", "b" }));
            Assert.Equal(2, d.GetValue(new[] { "a", "c", "d" }, true));

            var missing = Assert.Throws<InvalidOperationException>(() => d.GetValue(new[] { "a", "x", "d" }));
            // The message names the missing key in quotes.
            Assert.Contains("\"x\"", missing.Message);
            Assert.Equal(0, d.GetValue(new[] { "a", "x" }, true));

            // A prefix of a set path holds no value of its own.
            Assert.Throws<InvalidOperationException>(() => d.GetValue(new[] { "a", "c" }));
            Assert.Equal(0, d.GetValue(new[] { "a", "c" }, true));
        }
    }
}
