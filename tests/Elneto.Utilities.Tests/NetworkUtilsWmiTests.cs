/*
 * Tests the NetworkUtils process and adapter lookups that go through System.Management. Process
 * counts come back as 1 or 0 on this machine and as -1 for another machine name, where the
 * running-app list is null. The adapter lookups take the adapter name from clientconfiguration.xml
 * in the folder given by the "Install Path" registry value, which WithAdapterNamed sets while each
 * test runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class NetworkUtilsWmiTests
    {
        [Fact]
        public void ProcessCountByIdIsOneForThisProcessAndZeroForAnUnusedId()
        {
            // "." and the machine's own name both address the local machine.
            Assert.Equal(1, NetworkUtils.GetProcessesCountByProcessId(Process.GetCurrentProcess().Id, "."));
            // int.MaxValue serves as an ID that no process has.
            Assert.Equal(0, NetworkUtils.GetProcessesCountByProcessId(int.MaxValue, Environment.MachineName));
        }

        [Fact]
        public void StartedAppIsCountedAndRunningOnlyByItsNameAndId()
        {
            // A random name, so no other process matches the count.
            string name = "w" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string exe = Path.Combine(Path.GetTempPath(), name);
            // Running a renamed copy of sleep gives a process with that unique name that stays
            // alive for 60 seconds.
            File.Copy("/bin/sleep", exe);
            Process app = Process.Start(exe, "60");
            try
            {
                Assert.Equal(1, NetworkUtils.GetProcessesCountByAppName(name, "."));
                // The lookup also accepts the name with an .exe suffix in any case.
                Assert.Equal(1, NetworkUtils.GetProcessesCountByAppName(name + ".exe", "."));
                Assert.Equal(1, NetworkUtils.GetProcessesCountByAppName(name + ".EXE", "."));
                Assert.Equal(1, NetworkUtils.IsAppRunning(".", app.Id, name));
                // The name and the ID must match the same process, and this process has a
                // different name.
                Assert.Equal(0, NetworkUtils.IsAppRunning(".", Process.GetCurrentProcess().Id, name));
            }
            finally
            {
                // Waits for the exit before deleting the copied executable.
                app.Kill();
                app.WaitForExit();
                File.Delete(exe);
            }
        }

        [Fact]
        public void AnotherMachineGivesNoAppsAndCountsOfMinusOne()
        {
            // Appending "-other" makes the name differ from the local one.
            string other = Environment.MachineName + "-other";
            int id = Process.GetCurrentProcess().Id;
            Assert.Null(NetworkUtils.GetAllRunningApps(other));
            Assert.Equal(-1, NetworkUtils.GetProcessesCountByProcessId(id, other));
            Assert.Equal(-1, NetworkUtils.GetProcessesCountByAppName("sleep", other));
            Assert.Equal(-1, NetworkUtils.IsAppRunning(other, id, "sleep"));
        }

        [Fact]
        public void ConfiguredAdapterIsFoundByAllThreeLookups()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().First(n =>
                n.NetworkInterfaceType == NetworkInterfaceType.Ethernet && n.OperationalStatus == OperationalStatus.Up);
            WithAdapterNamed(nic.Name, () =>
            {
                string name = "";
                // The lookup fills in name through ref with the adapter it found.
                ManagementObject adapter = NetworkUtils.GetAdapter(ref name);
                Assert.Equal(nic.Name, name);
                // SettingID matches the interface Id.
                Assert.Equal(nic.Id, (string)adapter["SettingID"]);

                name = "";
                adapter = NetworkUtils.GetAdapterWithoutIPAddress(ref name);
                Assert.Equal(nic.Name, name);
                Assert.Equal(nic.Id, (string)adapter["SettingID"]);

                NetworkConnectionProperties connection = NetworkUtils.GetNetworkConnectionMethod();
                Assert.NotEqual(NetworkConnectionStatus.CardNotFound, connection.ConnectionType);
                // The connection reports the adapter's first unicast address in the list, whatever
                // its family.
                Assert.Equal(nic.GetIPProperties().UnicastAddresses[0].Address.ToString(), connection.IPAddress);
            });
        }

        [Fact]
        public void MissingAdapterIsNotFoundAndGivesCardNotFound()
        {
            WithAdapterNamed("no-such-adapter", () =>
            {
                // A non-empty start shows that a failed lookup leaves name untouched.
                string name = "unchanged";
                Assert.Null(NetworkUtils.GetAdapter(ref name));
                Assert.Null(NetworkUtils.GetAdapterWithoutIPAddress(ref name));
                Assert.Equal("unchanged", name);
                Assert.Equal(NetworkConnectionStatus.CardNotFound, NetworkUtils.GetNetworkConnectionMethod().ConnectionType);
            });
        }

        [Fact]
        public void DisconnectedAdapterIsFoundOnlyWithoutTheLinkAndAddressFilter()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.NetworkInterfaceType == NetworkInterfaceType.Ethernet && n.OperationalStatus == OperationalStatus.Down);
            // Returns early, and so passes, on machines with no Ethernet adapter that is down.
            if (nic == null) return; // this machine has no disconnected Ethernet adapter
            WithAdapterNamed(nic.Name, () =>
            {
                string name = "";
                Assert.Null(NetworkUtils.GetAdapter(ref name));
                // Only the lookup without the link and address filter finds an adapter that is
                // down.
                Assert.Equal(nic.Id, (string)NetworkUtils.GetAdapterWithoutIPAddress(ref name)["SettingID"]);
                Assert.Equal(nic.Name, name);
            });
        }

        /// <summary>Runs test with "Install Path" set to a temp folder whose clientconfiguration.xml names adapter.</summary>
        static void WithAdapterNamed(string adapter, Action test)
        {
            // A unique folder per call, so leftovers from earlier runs cannot clash.
            string folder = Path.Combine(Path.GetTempPath(), "wmi" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "clientconfiguration.xml"),
                "<ClientConfiguration><NetworkAdapter>" + adapter + "</NetworkAdapter></ClientConfiguration>");
            try
            {
                using (new RegistrySettings().Set(RegistrySettings.Insite, "Install Path", folder))
                {
                    test();
                }
            }
            finally
            {
                // Deleted after the registry scope has ended.
                Directory.Delete(folder, true);
            }
        }
    }
}
