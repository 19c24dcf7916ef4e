using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elneto.Utilities;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class ScanForInsiteVersionsTests
    {
        [Fact]
        public void ScanListsDevelopmentAndVersionFoldersOfTheCurrentAndPreviousMajor()
        {
            string root = Path.Combine(Path.GetTempPath(), "versions" + Guid.NewGuid().ToString("N")) + "/";
            foreach (string d in new[] { "Development", "V7.4.10", "V6.2.10", "V6.2.3", "V5.1.10", "V8.0.10" })
                Directory.CreateDirectory(root + d);
            try
            {
                using (new RegistrySettings().Set(RegistrySettings.Insite, "Version", "V7.4.10"))
                {
                    // The unreachable host comes first, so the scan must move past it and still
                    // list localhost.
                    var servers = new Dictionary<string, string> { { "no-such-host.invalid", root + "x/" }, { "localhost", root } };
                    Func<System.Collections.ArrayList, string> names = l => string.Join(" ", l.Cast<version_Path_Pair>().Select(p => p.getVersion()));
                    // With V7.4.10 installed only majors 7 and 6 count, so V5 and V8 are dropped.
                    // Without the flag only V6.2.10 of major 6 is listed.
                    Assert.Equal("Development V6.2.10 V7.4.10", names(ScanForInsiteVersions.Scan(false, servers)));
                    // V6.2.3 sorts before V6.2.10, so versions compare by number rather than by
                    // text.
                    Assert.Equal("Development V6.2.3 V6.2.10 V7.4.10", names(ScanForInsiteVersions.Scan(true, 5000, servers)));
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
