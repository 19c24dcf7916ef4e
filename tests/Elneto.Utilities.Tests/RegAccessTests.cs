/*
 * Tests RegAccess on a new registry key under HKEY_LOCAL_MACHINE whose name includes a GUID,
 * removing the key tree afterwards.
 */
using System;
using Elneto.Utilities;
using Microsoft.Win32;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class RegAccessTests
    {
        [Fact]
        public void SetGetWithAndWithoutDefaultAndExists()
        {
            string path = @"Software\ElnetoUtilitiesTests_" + Guid.NewGuid().ToString("N");
            var reg = new RegAccess(path);
            try
            {
                Assert.False(reg.Exists);
                reg["Name"] = "value";
                Assert.True(reg.Exists);
                Assert.Equal("value", reg.Get("Name"));
                Assert.Equal("value", reg.Get("Name", "other"));
                // A missing value reads as an empty string, and the default is returned only when
                // the value is missing.
                Assert.Equal("", reg.Get("Missing"));
                Assert.Equal("fallback", reg.Get("Missing", "fallback"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(path, false);
            }
        }
    }
}
