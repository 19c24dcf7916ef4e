/*
 * Exercises AdiUtils time, unit-set and security calls against an existing server file and against
 * a path that does not exist. Checks how ProcessingLog.AlarmAdd writes alarm lines to a file named
 * by an environment variable. Runs NetworkUtils.ClearARPandDNSCache with the repository's
 * stubs/bin folder first on PATH.
 */
using System;
using System.IO;
using Elneto.Utilities;
using Xunit;

namespace Elneto.Utilities.Tests
{
    /// <summary>AdiUtils and ProcessingLog through the native stand-ins (stubs/native) and the Mono dllmap.</summary>
    public class NativeStandInTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file, so this server path exists; Dispose removes it
        /// after each test.
        /// </summary>
        private readonly string _server = Path.GetTempFileName();
        /// <summary>
        /// The GUID folder is never created, so this path cannot exist.
        /// </summary>
        private readonly string _missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "server.xml");

        public void Dispose() { File.Delete(_server); }

        [Fact]
        public void GetDatabaseTimeGivesTheServerTimeOrZeroWhenTheServerIsMissing()
        {
            // Unix seconds, with five seconds of slack on either side for the call.
            double now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Assert.InRange(AdiUtils.GetDatabaseTime(_server), now - 5, now + 5);
            Assert.Equal(0, AdiUtils.GetDatabaseTime(_missing));
        }

        [Fact]
        public void NotifyUnitSetChangedIsTrueOnlyWhenTheServerIsReached()
        {
            Assert.True(AdiUtils.NotifyUnitSetChanged(_server));
            Assert.False(AdiUtils.NotifyUnitSetChanged(_missing));
        }

        [Fact]
        public void SecurityCallsGiveZeroForASignInAndAnErrorForAnUnreachableServer()
        {
            Assert.Equal(0, AdiUtils.AdiExecSetSecurity(_server, "DOMAIN", "user", null, 2));
            Assert.Equal(0, AdiUtils.AdiExecSetSecurityEx(_server, 1));
            Assert.NotEqual(0, AdiUtils.AdiExecSetSecurity(_missing, "DOMAIN", "user", null, 2));
            Assert.NotEqual(0, AdiUtils.AdiExecSetSecurityEx(_missing, 1));
        }

        [Fact]
        public void AlarmAddRaisesInformationAndWarningAtWarningSeverityAndErrorsAsCritical()
        {
            string alarms = Path.GetTempFileName();
            try
            {
                Environment.SetEnvironmentVariable("ALARMS11_FILE", alarms);
                ProcessingLog.AlarmAdd("App", "info", ProcessingLog.EntryType.Information);
                ProcessingLog.AlarmAdd("App", "warn", ProcessingLog.EntryType.Warning);
                ProcessingLog.AlarmAdd("App", "fail", ProcessingLog.EntryType.Error);
                // Fields are tab-separated; information and warning both give 5 in the third
                // field, and error gives 15.
                Assert.Equal(new[] { "-LOCAL-\tApp\t5\t0\tinfo", "-LOCAL-\tApp\t5\t0\twarn", "-LOCAL-\tApp\t15\t0\tfail" },
                             File.ReadAllLines(alarms));
            }
            finally
            {
                // Clearing the variable keeps later tests from writing to this file.
                Environment.SetEnvironmentVariable("ALARMS11_FILE", null);
                File.Delete(alarms);
            }
        }
    }

    /// <summary>Runs netsh and ipconfig from the repository's stubs/bin.</summary>
    public class NetworkCacheStandInTests
    {
        [Fact]
        public void ClearARPandDNSCacheRunsNetshAndIpconfig()
        {
            // Walks up from the test binaries' folder until a parent holds stubs/bin.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "bin")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            string path = Environment.GetEnvironmentVariable("PATH");
            try
            {
                // Prepending puts the netsh and ipconfig found there ahead of any others on PATH.
                Environment.SetEnvironmentVariable("PATH", Path.Combine(dir, "stubs", "bin") + Path.PathSeparator + path);
                Assert.True(NetworkUtils.ClearARPandDNSCache());
            }
            finally
            {
                // Puts the old PATH back for later tests.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
