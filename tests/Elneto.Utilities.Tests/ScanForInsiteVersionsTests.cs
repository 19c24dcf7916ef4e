using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elneto.Utilities;
using Microsoft.Win32;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class ScanForInsiteVersionsTests
    {
        [Fact]
        public void ScanListsDevelopmentAndVersionFoldersOfTheCurrentAndPreviousMajor()
        {
            const string key = @"Software\Elneto\INSITE";
            string root = Path.Combine(Path.GetTempPath(), "versions" + Guid.NewGuid().ToString("N")) + "/";
            foreach (string d in new[] { "Development", "V7.4.10", "V6.2.10", "V6.2.3", "V5.1.10", "V8.0.10" })
                Directory.CreateDirectory(root + d);
            bool hadKey;
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key)) hadKey = k != null;
            object oldVersion;
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key)) { oldVersion = k.GetValue("Version"); k.SetValue("Version", "V7.4.10"); }
            try
            {
                var servers = new Dictionary<string, string> { { "localhost", root } };
                Func<System.Collections.ArrayList, string> names = l => string.Join(" ", l.Cast<version_Path_Pair>().Select(p => p.getVersion()));
                Assert.Equal("Development V6.2.10 V7.4.10", names(ScanForInsiteVersions.Scan(false, servers)));
                Assert.Equal("Development V6.2.3 V6.2.10 V7.4.10", names(ScanForInsiteVersions.Scan(true, 5000, servers)));
            }
            finally
            {
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
                    if (oldVersion != null) k.SetValue("Version", oldVersion); else k.DeleteValue("Version", false);
                if (!hadKey) Registry.LocalMachine.DeleteSubKeyTree(key, false);
                Directory.Delete(root, true);
            }
        }
    }
}
