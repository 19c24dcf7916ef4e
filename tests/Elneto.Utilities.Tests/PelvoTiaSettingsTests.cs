/*
 * Tests that read settings from the registry or write logs: CommunicationSettingsInfo turns
 * registry values into display lines, StackTraceFilter picks its mode from one of two keys and
 * prints only changed stack frames, and ProcessingLog writes an entry to both a log file and the
 * console. Registry values are set through RegistrySettings inside a using block, so each test
 * puts the machine back as it found it.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Elneto.Utilities;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class PelvoTiaSettingsTests
    {
        [Fact]
        public void CommunicationSettingsShowTheValuesInTheRegistry()
        {
            // Each Set records how to undo itself, and disposal at the end of the block restores
            // the earlier values.
            using (new RegistrySettings()
                .Set(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString", "Test CPU")
                .Set(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "~MHz", 2400)
                .Set(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", "Test OS")
                .Set(RegistrySettings.Insite, "Version", "V7.4.10")
                .Set(RegistrySettings.Insite, "Build", "123")
                .Set(RegistrySettings.InsiteCommunication, "Sleep Delay Factor", "1.5")
                .Set(RegistrySettings.InsiteCommunication, "Delay Between Commands", 20)
                .Set(RegistrySettings.InsiteCommunication, "Voltage", 24)
                .Set(RegistrySettings.InsiteCommunication, "Surface Card Signal Size", 1))
            {
                var info = new CommunicationSettingsInfo { SelectedCardName = "Card 2", HCIMPresent = true };

                // Stored values are formatted for display: "1.5" prints as 1.50 and a signal size
                // of 1 as Large. Process priority is not set here, and its line reads Normal.
                Assert.Equal(new[]
                {
                    "Processor Name: Test CPU", "Processor Speed (mhz): 2400", "Operation System : Test OS",
                    "Insite Version: V7.4.10", "Insite Build: 123", "Sleep Increase Factor: 1.50",
                    "Delay Between Commands (ms) : 20", "Communication Card : Card 2", "Voltage Setting (V): 24",
                    "Surface Card Signal Size: Large", "Process Priority During Communications: Normal", "HCIM Bus Arbitration: Disabled"
                }, info.GetInformation().Cast<string>());
            }
        }

        [Fact]
        public void StackTraceModeIsReadFromStarWhereInstalledElseFromTheMainInstall()
        {
            using (var settings = new RegistrySettings().Set(RegistrySettings.InsiteCommunication, "Function Trace", 1))
            {
                // Only the main install's value exists at this point, so it supplies the mode.
                Assert.Equal(1, StackTraceFilter.GetStackTraceMode());
                // Once the star configuration has its own value, that value wins over the main
                // install's value.
                settings.Set(RegistrySettings.StarCommunication, "Function Trace", 0);
                Assert.Equal(0, StackTraceFilter.GetStackTraceMode());
            }
        }

        /// <summary>
        /// NoInlining keeps Outer, Inner and Other as real frames, so their names appear in the
        /// snapshot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Outer(StackTraceFilter filter) { return Inner(filter); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Inner(StackTraceFilter filter) { return filter.TakeSnapshot(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Other(StackTraceFilter filter) { return filter.TakeSnapshot(); }

        [Fact]
        public void SnapshotsPrintOnlyTheFramesThatChanged()
        {
            // The mode is a static shared by every filter, so it is saved here and restored in
            // finally.
            ushort mode = StackTraceFilter.StackTraceMode;
            try
            {
                var filter = new StackTraceFilter(new Hashtable());
                StackTraceFilter.StackTraceMode = (ushort)PelvoTia.StackTraceLogMode.FunctionName;
                string[] first = Outer(filter).Split('\n');
                int depth = first.Length;
                // The first snapshot prints every frame, one per line, indented two spaces per
                // level; for a depth of 12, Inner is the last line with 24 spaces and "-- 12 -->",
                // and Outer sits one line above it.
                Assert.StartsWith("  -- 1 --> ", first[0]);
                Assert.Equal(new string(' ', 2 * depth) + "-- " + depth + " --> Inner", first[depth - 1]);
                Assert.EndsWith("-- " + (depth - 1) + " --> Outer", first[depth - 2]);
                // The second call runs through the same frames, so nothing has changed and nothing
                // is printed.
                Assert.Equal("", Outer(filter));

                StackTraceFilter.StackTraceMode = (ushort)PelvoTia.StackTraceLogMode.CompleteFunctionOverload;
                // Only the top frame differs from the last snapshot, so just one line is printed,
                // with the method's full signature in this mode.
                string other = Other(filter);
                Assert.Single(other.Split('\n'));
                Assert.EndsWith("--> System.String Other(Elneto.Utilities.StackTraceFilter)", other);
            }
            finally
            {
                StackTraceFilter.StackTraceMode = mode;
            }
        }

        [Fact]
        public void AlarmEventLogWritesTheLogFileAndTheConsole()
        {
            // A unique temporary install folder keeps the log away from any real installation, and
            // the log is written under Programs\Processing within it.
            string install = Path.Combine(Path.GetTempPath(), "insite-" + Guid.NewGuid());
            string logFolder = Path.Combine(install, "Programs", "Processing");
            Directory.CreateDirectory(logFolder);
            TextWriter console = Console.Out;
            var output = new StringWriter();
            try
            {
                using (new RegistrySettings().Set(RegistrySettings.Insite, "Install Path", install))
                {
                    Console.SetOut(output);
                    // The log file is chosen on the process's first entry, so this is the first one.
                    ProcessingLog.AlarmEventLog("Tests", "Short", "Detail", ProcessingLog.EntryType.Warning, false, true, true);
                }
                // The console receives only the short text and the detail; the file line also
                // starts with the source and the entry type.
                Assert.Equal("Short, Detail" + Environment.NewLine, output.ToString());
                string log = Directory.GetFiles(logFolder, "ProcessingLog*.txt").Single();
                Assert.Equal(new[] { "Tests, Warning, Short, Detail" }, File.ReadAllLines(log));
            }
            finally
            {
                // Restoring the console and deleting the folder run even when an assertion fails.
                Console.SetOut(console);
                Directory.Delete(install, true);
            }
        }
    }
}
