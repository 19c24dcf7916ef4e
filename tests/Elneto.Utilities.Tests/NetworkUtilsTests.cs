/*
 * Tests the NetworkUtils proxy, adapter, address and local-host helpers against the current user's
 * registry and this machine's interfaces. WithProxyOn saves four registry values and forces the
 * proxy on with a known binary blob. It then runs the test body and afterwards writes the saved
 * values back, or removes the settings key if it had to create it. Each registry read and write
 * goes through its own short-lived key handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Elneto.Utilities;
using Microsoft.Win32;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class NetworkUtilsTests
    {
        /// <summary>
        /// Key paths under HKEY_CURRENT_USER used by the helpers and the proxy test.
        /// </summary>
        const string Settings = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings", Connections = Settings + @"\Connections";

        // Mono drops a key's values from other open handles when one handle closes, so each call opens its own.
        static object Get(string key, string name) { using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key)) return k?.GetValue(name); }

        /// <summary>
        /// A null value deletes the name, ignoring one that is absent, so restoring an absent value
        /// leaves it absent.
        /// </summary>
        static void Set(string key, string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                if (value == null) k.DeleteValue(name, false); else k.SetValue(name, value, kind);
        }

        /// <summary>
        /// The test reads index 8 of this blob: 3 here and 1 after disabling.
        /// </summary>
        static readonly byte[] Blob = { 70, 0, 0, 0, 9, 0, 0, 0, 3, 0, 0, 0 };

        // Writes ProxyEnable = 1 and the blob with no backup, runs the body, then puts back what was there.
        static void WithProxyOn(Action body)
        {
            // Remembers whether Settings existed, so the finally block can delete the tree that
            // this helper creates.
            bool hadKey;
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(Settings)) hadKey = k != null;
            var saved = new List<(string, string, object, RegistryValueKind)>();
            foreach (var (key, name) in new[] { (Settings, "ProxyEnable"), (Settings, "CopyProxyEnable"), (Connections, "DefaultConnectionSettings"), (Connections, "CopyDefaultConnectionSettings") })
            {
                // CreateSubKey makes each key if it is missing, and GetValueKind is called only
                // for values that exist; absent ones are saved as null with Unknown.
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                    saved.Add((key, name, k.GetValue(name), k.GetValue(name) == null ? RegistryValueKind.Unknown : k.GetValueKind(name)));
            }
            try
            {
                Set(Settings, "ProxyEnable", 1, RegistryValueKind.DWord);
                // A clone, so Blob stays unchanged as the expected value for the asserts.
                Set(Connections, "DefaultConnectionSettings", (byte[])Blob.Clone(), RegistryValueKind.Binary);
                // Removing both backups makes the first disable save the values just written.
                Set(Settings, "CopyProxyEnable", null, RegistryValueKind.Unknown);
                Set(Connections, "CopyDefaultConnectionSettings", null, RegistryValueKind.Unknown);
                body();
            }
            finally
            {
                // Writes back each saved value and deletes those that were absent.
                if (hadKey) saved.ForEach(v => Set(v.Item1, v.Item2, v.Item3, v.Item4));
                else Registry.CurrentUser.DeleteSubKeyTree(Settings, false);
            }
        }

        // Mono's registry keeps the array given to SetValue, so the backup must be a copy. A second
        // disable before the restore keeps the user's settings; the next disable saves them afresh.
        [Fact]
        public void DisableThenRestoreProxySettings() => WithProxyOn(() =>
        {
            Assert.True(NetworkUtils.DisableProxySettings());
            // Disabling sets ProxyEnable to 0 and copies the old 1 into CopyProxyEnable.
            Assert.Equal((0, 1), (Get(Settings, "ProxyEnable"), Get(Settings, "CopyProxyEnable")));
            Assert.Equal(1, ((byte[])Get(Connections, "DefaultConnectionSettings"))[8]);
            Assert.Equal(Blob, Get(Connections, "CopyDefaultConnectionSettings"));

            // A second disable must not overwrite the backup with the disabled state, so the
            // restore still brings back 1 and Blob.
            Assert.True(NetworkUtils.DisableProxySettings());
            Assert.True(NetworkUtils.RestoreUserProxySettings());
            Assert.Equal(1, Get(Settings, "ProxyEnable"));
            Assert.Equal(Blob, Get(Connections, "DefaultConnectionSettings"));

            // With the proxy already off, disable and then restore must give back 0, which shows
            // that the backup is taken anew.
            Set(Settings, "ProxyEnable", 0, RegistryValueKind.DWord);
            Assert.True(NetworkUtils.DisableProxySettings());
            Assert.True(NetworkUtils.RestoreUserProxySettings());
            Assert.Equal(0, Get(Settings, "ProxyEnable"));
        });

        [Fact]
        public void AdaptersAndAddressesOfThisMachine()
        {
            Assert.Contains("eth0", NetworkUtils.GetEthernetAdapters(false));
            Assert.DoesNotContain("lo", NetworkUtils.GetEthernetAdapters(true));
            NetworkInterface eth0 = NetworkInterface.GetAllNetworkInterfaces().First(n => n.Name == "eth0");
            IPAddress eth0V4 = eth0.GetIPProperties().UnicastAddresses.First(u => u.Address.AddressFamily == AddressFamily.InterNetwork).Address;
            Assert.Contains(eth0V4, NetworkUtils.GetLocalIPAddressList());
            // With only lo named, the true flag yields just the loopback address and the false
            // flag yields none.
            Assert.Equal(new[] { IPAddress.Loopback }, NetworkUtils.GetLocalIPAddressList(true, new List<string> { "lo" }));
            Assert.Empty(NetworkUtils.GetLocalIPAddressList(false, new List<string> { "lo" }));
            // A literal address resolves to itself.
            Assert.Equal(new[] { IPAddress.Loopback }, NetworkUtils.GetRemoteIPAddressList("127.0.0.1"));
        }

        [Fact]
        public void LocalHostChecksAndAddressValidation()
        {
            Assert.True(NetworkUtils.CheckIfLocalHost("localhost"));
            Assert.True(NetworkUtils.CheckIfLocalHostEx("localhost"));
            Assert.False(NetworkUtils.CheckIfLocalHost("203.0.113.9"));
            Assert.False(NetworkUtils.CheckIfLocalHostEx("203.0.113.9"));
            Assert.True(NetworkUtils.IsIPAddressValid("10.1.2.3"));
            Assert.False(NetworkUtils.IsIPAddressValid("not-an-address"));
        }

        [Fact]
        public void ConnectionMethodOfAnAdapterOrCardNotFound()
        {
            NetworkConnectionProperties eth0 = NetworkUtils.GetNetworkConnectionMethod(new List<string> { "eth0" });
            Assert.NotEqual(NetworkConnectionStatus.CardNotFound, eth0.ConnectionType);
            UnicastIPAddressInformation first = NetworkInterface.GetAllNetworkInterfaces().First(n => n.Name == "eth0").GetIPProperties()
                .UnicastAddresses.First(u => u.Address.AddressFamily == AddressFamily.InterNetwork);
            // The expected values are the adapter's first IPv4 address and its mask, as strings.
            Assert.Equal((first.Address.ToString(), first.IPv4Mask.ToString()), (eth0.IPAddress, eth0.SubnetMask));

            NetworkConnectionProperties none = NetworkUtils.GetNetworkConnectionMethod(new List<string> { "no-such-adapter" });
            Assert.Equal(NetworkConnectionStatus.CardNotFound, none.ConnectionType);
            // No address is filled in when the adapter is missing.
            Assert.Null(none.IPAddress);
        }
    }
}
