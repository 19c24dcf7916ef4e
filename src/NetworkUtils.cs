/*
 * Static helpers for a Windows host. They edit and check the current user's Internet proxy values
 * in the registry, flush the ARP and DNS caches through netsh and ipconfig, and find an Ethernet
 * adapter by matching NetworkInterface data to WMI objects. They also list local and resolved
 * remote IPv4 addresses to decide whether a name means this machine, and count processes through
 * WMI Win32_Process. The static constructor fills a service-name-to-port map once from an Access
 * database table, and GetPortForService only reads it. DisableProxySettings saves backup values
 * that RestoreUserProxySettings writes back and then deletes, so a restore has something to
 * restore only after a disable has run.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Data.OleDb;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Management;

namespace Elneto.Utilities
{
    public class NetworkUtils
    {
        /// <summary>
        /// Maps a service name to its port ranges; keys are compared case-sensitively with the
        /// default string comparer.
        /// </summary>
        static Dictionary<string, PortProperties> _serviceNamePorts;

        /// <summary>
        /// Runs once, before the first use of any NetworkUtils member, so the port map is read at
        /// most once and nothing here reloads it; a failed read leaves the map empty rather than
        /// throwing.
        /// </summary>
        static NetworkUtils()
        {
            _serviceNamePorts = new Dictionary<string, PortProperties>();
            ReadPortAllocation();
        }

        /// <summary>
        /// Makes up to three attempts. Each opens the key afresh, writes, closes it and then
        /// re-reads through VerifyStaticProxySettings, and the first attempt that verifies returns
        /// true. Any exception ends all attempts with false, such as a missing key that makes
        /// OpenSubKey return null, or a settings array shorter than nine bytes.
        /// </summary>
        public static bool DisableProxySettings()
        {
            try
            {
                // Set the values
                const int FORCED_PROXY_ENABLE = 0;
                const int RETRIES = 3;
                const byte BYPASS_LOCAL = 1;

                for (int i = 0; i < RETRIES; i++)
                {

                    RegistryKey myRegkey = Registry.CurrentUser.OpenSubKey(
                                @"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true);

                    // Because the name list is checked first, when ProxyEnable does not exist no
                    // backup is made and ProxyEnable is not created.
                    List<string> ValueNames = new List<string>(myRegkey.GetValueNames());
                    if (ValueNames.Contains("ProxyEnable"))
                    {
                        // Save current Proxy Enable state in the registry first, unless a backup that
                        // RestoreUserProxySettings has not used yet holds the user's own value.
                        if (!ValueNames.Contains("CopyProxyEnable"))
                            myRegkey.SetValue("CopyProxyEnable", myRegkey.GetValue("ProxyEnable"), RegistryValueKind.DWord);                        
                     
                        // Written without a kind, so the int is stored as a DWORD, which is the
                        // kind the (int) casts in VerifyStaticProxySettings and
                        // RestoreUserProxySettings expect.
                        myRegkey.SetValue("ProxyEnable", FORCED_PROXY_ENABLE);
                    }                    

                    RegistryKey myRegkeyConnections = myRegkey.OpenSubKey("Connections", true);
                    List<string> Connections = new List<string>(myRegkeyConnections.GetValueNames());
                    if (Connections.Contains("DefaultConnectionSettings"))
                    {
                        byte[] defaultConnectionSettings = (byte[])(myRegkeyConnections.GetValue("DefaultConnectionSettings"));
                                                
                        // Backup value first, as a copy: Mono's registry keeps the array it is given,
                        // so the change below would otherwise reach the backup too. As above, a backup
                        // not yet restored is kept.
                        if (!Connections.Contains("CopyDefaultConnectionSettings"))
                            myRegkeyConnections.SetValue("CopyDefaultConnectionSettings", defaultConnectionSettings.Clone(), RegistryValueKind.Binary);

                        // Only the single byte at index 8 is changed; every other byte of the blob
                        // is written back as it was read.
                        defaultConnectionSettings[8] = BYPASS_LOCAL;

                        myRegkeyConnections.SetValue("DefaultConnectionSettings", defaultConnectionSettings);
                    }

                    // Both keys are closed before verification, which reopens them read-only.
                    myRegkey.Close();
                    myRegkeyConnections.Close();

                    // If neither value exists, nothing is checked, so verification passes on the
                    // first attempt.
                    if (VerifyStaticProxySettings(FORCED_PROXY_ENABLE, BYPASS_LOCAL))
                    {
                        return true;
                    }
                }
            }
            catch
            {                
                return false;
            }
            return false;
        }

        /// <summary>
        /// Writes back the backups made by DisableProxySettings and deletes them only after a
        /// successful check, so a failed restore leaves them for the next call. Makes up to three
        /// attempts, and any exception returns false.
        /// </summary>
        public static bool RestoreUserProxySettings()
        {
            try
            {
                // Reset the proxy settings for current user
                const int RETRIES = 3;

                for (int i = 0; i < RETRIES; i++)
                {
                    RegistryKey myRegkey = Registry.CurrentUser.OpenSubKey(
                                @"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true);

                    List<string> ValueNames = new List<string>(myRegkey.GetValueNames());

                    // Stays 0 when there is no ProxyEnable backup, so verification then expects
                    // ProxyEnable to be 0.
                    int PROXY_ENABLE = 0;
                    if (ValueNames.Contains("ProxyEnable") && ValueNames.Contains("CopyProxyEnable"))
                    {
                        // The unboxing cast needs the backup to be a DWORD, which
                        // DisableProxySettings ensures by writing it with RegistryValueKind.DWord.
                        PROXY_ENABLE = (int)myRegkey.GetValue("CopyProxyEnable");
                        myRegkey.SetValue("ProxyEnable", PROXY_ENABLE);
                    }

                    RegistryKey myRegkeyConnections = myRegkey.OpenSubKey("Connections", true);
                    
                    // Read before the presence check. With no backup this is null, and the
                    // indexing in the verification call below throws, so the method returns false
                    // even though ProxyEnable may already have been written back.
                    byte[] defaultConnectionSettings = (byte[])(myRegkeyConnections.GetValue("CopyDefaultConnectionSettings"));

                    ValueNames = new List<string>(myRegkeyConnections.GetValueNames());
                    if (ValueNames.Contains("DefaultConnectionSettings") && ValueNames.Contains("CopyDefaultConnectionSettings"))
                    {                        
                        // Restores the whole blob, not just byte 8, so any other change made to it
                        // since the backup is overwritten.
                        myRegkeyConnections.SetValue("DefaultConnectionSettings", defaultConnectionSettings);
                    }
                    myRegkey.Close();
                    myRegkeyConnections.Close();

                    // Checks against the backup's own byte 8, so success means the live byte now
                    // equals the saved one.
                    if (VerifyStaticProxySettings(PROXY_ENABLE, defaultConnectionSettings[8]))
                    {
                        // The backup is used up, so the next DisableProxySettings saves the settings
                        // of that time.
                        myRegkey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true);
                        myRegkeyConnections = myRegkey.OpenSubKey("Connections", true);
                        // With throwOnMissingValue set to false, the delete does nothing when no
                        // backup was ever made.
                        myRegkey.DeleteValue("CopyProxyEnable", false);
                        myRegkeyConnections.DeleteValue("CopyDefaultConnectionSettings", false);
                        myRegkey.Close();
                        myRegkeyConnections.Close();
                        return true;
                    }
                }
            }
            catch
            {                
                return false;
            }
            return false;
        }

        /// <summary>
        /// Compares the live ProxyEnable with proxyEnable, and byte 8 of DefaultConnectionSettings
        /// with the given byte; a value that is absent counts as matching. Opens the keys
        /// read-only. Any exception yields false, including a shorter array or a ProxyEnable that
        /// is not a DWORD.
        /// </summary>
        static bool VerifyStaticProxySettings(int proxyEnable, byte defaultConnectionSettings)
        {
            try
            {
                RegistryKey myRegkey = Registry.CurrentUser.OpenSubKey(
                                @"Software\Microsoft\Windows\CurrentVersion\Internet Settings");

                List<string> ValueNames = new List<string>(myRegkey.GetValueNames());
                if (ValueNames.Contains("ProxyEnable"))
                {
                    if ((int)myRegkey.GetValue("ProxyEnable") != proxyEnable)
                    {
                        myRegkey.Close();
                        return false;
                    }
                }

                RegistryKey myRegkeyConnections = myRegkey.OpenSubKey("Connections");

                List<string> Connections = new List<string>(myRegkeyConnections.GetValueNames());
                if (Connections.Contains("DefaultConnectionSettings"))
                {
                    byte[] actualdefaultConnectionSettings = (byte[])(myRegkeyConnections.GetValue("DefaultConnectionSettings"));

                    if (!actualdefaultConnectionSettings[8].Equals(defaultConnectionSettings))
                    {
                        myRegkey.Close();
                        myRegkeyConnections.Close();
                        return false;
                    }
                }

                myRegkey.Close();
                myRegkeyConnections.Close();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs netsh and then ipconfig, waiting for each to exit. Exit codes are not read, so true
        /// only means both processes started and ended. A failure to start is not caught and
        /// reaches the caller as an exception.
        /// </summary>
        public static bool ClearARPandDNSCache()
        {
            // Clear the ARP Cache
            Process p = new Process();
            p.StartInfo.FileName = "netsh";
            p.StartInfo.Arguments = "interface ip delete arpcache";
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.Start();
            p.WaitForExit();
            p.Dispose();

            Process p1 = new Process();
            p1.StartInfo.FileName = "ipconfig";
            p1.StartInfo.Arguments = "flushdns";
            p1.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p1.Start();
            p1.WaitForExit();
            p1.Dispose();
            return true;
        }

        /// <summary>
        /// GetAdapter leaves networkAdapterName empty when it finds no connected, IP-enabled
        /// adapter with the selected name. An empty name matches no interface unless one has an
        /// empty name, so the result is then CardNotFound.
        /// </summary>
        public static NetworkConnectionProperties GetNetworkConnectionMethod()
        {
            string networkAdapterName = "";
            GetAdapter(ref networkAdapterName);
            return GetNetworkConnectionMethod(new List<string>() { networkAdapterName });
        }

        /// <summary>
        /// Prepares a string for a single-quoted WQL literal. Backslashes are escaped first and
        /// quotes second, so the backslashes added before quotes are not doubled again. Example:
        /// a\b'c becomes a\\b\'c. Null is returned unchanged.
        /// </summary>
        private static string EscapeWqlValue(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    
        /// <summary>
        /// Get the adapter that is mentioned in clientconfiguration.xml
        /// </summary>
        /// <returns></returns>
        public static ManagementObject GetAdapterWithoutIPAddress(ref string AdapterName)
        {
            // Read the Ethernet Adaptor name from config file
            string networkAdapterName = PelvoTia.GetSelectedAdapter();
            // Unlike GetAdapter, this requires neither a connected status nor an IP-enabled
            // configuration with a MAC address; it scans every Win32_NetworkAdapterConfiguration.
            // The two lists are filled in step, so SettingIds holds the Id of each interface in
            // networkConnectionNames.
            List<string> networkConnectionNames = new List<string>();
            List<string> SettingIds = new List<string>();

            // Get all the network adapters that match the above Name
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

            // Save the matched network Adapter Name and ID's
            for (int i = 0; i < nics.Length; i++)
            {
                // Name matching is exact and case-sensitive, and only interfaces of type Ethernet
                // qualify, so a Wireless80211 interface with the selected name is not found.
                if (nics[i].Name.Equals(networkAdapterName) && nics[i].NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    networkConnectionNames.Add(nics[i].Name);
                    SettingIds.Add(nics[i].Id);
                }
            }

            // Now query each connection and fetch the ManagementPath from the WMI for a given Network Connection Name            
            foreach (string networkConnectionname in networkConnectionNames)
            {
                // This query only confirms that WMI has an adapter with this connection name; obj
                // is not used beyond its non-empty NetConnectionID.
                ManagementObjectSearcher connectionQuery = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter WHERE NetConnectionID = '" + EscapeWqlValue(networkConnectionname) + "'");                
                foreach (ManagementObject obj in connectionQuery.Get())
                {                    
                   if (!string.IsNullOrEmpty((string)obj["NetConnectionID"]))
                        {
                            ManagementObjectSearcher configurationQuery = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration");
                            try
                            {                                                                
                                ManagementObjectCollection objCollection = configurationQuery.Get();                                
                                // Iterate through all the Network cards
                                if (objCollection != null && objCollection.Count > 0)
                                {                                    
                                    foreach (ManagementObject wmiObj in objCollection)
                                    {                                        
                                        // Compares the NetworkInterface Id with the WMI SettingID.
                                        // The first configuration that matches sets AdapterName
                                        // and is returned, and AdapterName stays as passed in when
                                        // null is returned. Exceptions from the configuration
                                        // query are swallowed, but those from the
                                        // Win32_NetworkAdapter query reach the caller.
                                        if (SettingIds.Contains((string)wmiObj["SettingID"]))
                                        {
                                            AdapterName = networkConnectionname;
                                            return wmiObj;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                // Do nothing and continue loop
                            }
                        }                                                                                
                }
            }
            return null;
        }
        
        /// <summary>
        /// Reports the IPv4 mode and the first IPv4 address, gateway and mask. If several names
        /// match, the last matching adapter wins.
        /// </summary>
        public static NetworkConnectionProperties GetNetworkConnectionMethod(List<string> Adapters)
        {
            // If a listed adapter does not support IPv4, the result keeps whatever earlier
            // adapters set, or CardNotFound.
            NetworkConnectionProperties networkConnectionProperties = new NetworkConnectionProperties();
            
            // Assume we do not have the card
            networkConnectionProperties.ConnectionType = NetworkConnectionStatus.CardNotFound;

            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

            if (nics == null || nics.Length < 1)
            {                
                return networkConnectionProperties;
            }

            foreach (NetworkInterface adapter in nics)
            {
                // Names are matched exactly by List.Contains; a null list throws here, outside any
                // try.
                if (Adapters.Contains(adapter.Name))
                {                 
                    IPInterfaceProperties properties = adapter.GetIPProperties(); 
                    if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                    {                        
                        IPv4InterfaceProperties ipv4prop = properties.GetIPv4Properties();
                        try
                        {
                            // An exception while reading IsDhcpEnabled reports UNKNOWN, and the
                            // address fields below are still read.
                            if (ipv4prop.IsDhcpEnabled)                            
                                networkConnectionProperties.ConnectionType = NetworkConnectionStatus.DHCP;                                                            
                            else
                                networkConnectionProperties.ConnectionType = NetworkConnectionStatus.STATIC;                           
                        }
                        catch
                        {
                            networkConnectionProperties.ConnectionType = NetworkConnectionStatus.UNKNOWN;
                        }
                        
                        IPInterfaceProperties properties1 = adapter.GetIPProperties();                        
                        // The first IPv4 entries, as a dual-stack adapter may list IPv6 addresses first.
                        UnicastIPAddressInformation unicastIPv4 = properties1.UnicastAddresses.FirstOrDefault(u => u.Address.AddressFamily == AddressFamily.InterNetwork);
                        try
                        {
                            // With no IPv4 entry this throws, which is ignored. Each field that
                            // fails keeps its previous value.
                            networkConnectionProperties.IPAddress = unicastIPv4.Address.ToString();
                        }
                        catch { }

                        try
                        {
                            // First throws when the adapter has no IPv4 gateway, and the empty
                            // catch absorbs it, so an adapter with only IPv6 gateways leaves
                            // DefaultGateWay as it was.
                            networkConnectionProperties.DefaultGateWay = properties1.GatewayAddresses.First(g => g.Address.AddressFamily == AddressFamily.InterNetwork).Address.ToString();
                        }
                        catch { }

                        try
                        {
                            // The mask comes from the same entry as IPAddress, so the two stay paired.
                            networkConnectionProperties.SubnetMask = unicastIPv4.IPv4Mask.ToString();
                        }
                        catch { }                       
                    }
                }                
            }     
            return networkConnectionProperties;
        }

        /// <summary>
        /// Keeps only interfaces of type Ethernet. When includeWireless is false, it also drops any
        /// whose name contains "wireless" in any case, so this filter goes by name and not by
        /// interface type. Example: an Ethernet-type interface named My Wireless Link is dropped
        /// with false and kept with true.
        /// </summary>
        public static List<string> GetEthernetAdapters(bool includeWireless)
        {
            List<string> Adapters = new List<string>();

            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

            for (int i = 0; i < nics.Length; i++)
            {
                if (nics[i].NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    if (includeWireless || nics[i].Name.IndexOf("wireless", 0, StringComparison.OrdinalIgnoreCase) < 0 )
                    {
                        Adapters.Add(nics[i].Name);
                    }
                }
            }
            return Adapters;
        }

        /// <summary>
        /// Get the adapter that is mentioned in clientconfiguration.xml
        /// </summary>
        /// <returns></returns>
        public static ManagementObject GetAdapter(ref string AdapterName)
        {
            // Read the Ethernet Adaptor name from config file
            string networkAdapterName = PelvoTia.GetSelectedAdapter();

            // Uses the same exact-name and Ethernet matching as GetAdapterWithoutIPAddress. It
            // then keeps adapters whose NetConnectionStatus is at most 3, where Convert.ToUInt16
            // turns a null status into 0, and whose configuration is IP-enabled with the adapter's
            // MAC address.
            List<string> networkConnectionNames = new List<string>();
            List<string> SettingIds = new List<string>();

            // Get all the network adapters that match the above Name
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

            // Save the matched network Adapter Name and ID's
            for (int i = 0; i < nics.Length; i++)
            {
                if (nics[i].Name.Equals(networkAdapterName) && nics[i].NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    networkConnectionNames.Add(nics[i].Name);
                    SettingIds.Add(nics[i].Id);
                }
            }

            // Now query each connection and fetch the ManagementPath from the WMI for a given Network Connection Name            
            foreach (string networkConnectionname in networkConnectionNames)
            {
                ManagementObjectSearcher connectionQuery = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter WHERE NetConnectionID = '" + EscapeWqlValue(networkConnectionname) + "'");

                foreach (ManagementObject obj in connectionQuery.Get())
                {
                    if (!string.IsNullOrEmpty((string)obj["NetConnectionID"]))
                    {
                        //NetConnectionStatus = 7 - it means the media is disconnected.
                        if (Convert.ToUInt16(obj["NetConnectionStatus"]) <= 3)
                        {
                            // The matched adapter's MAC address limits the configurations to that
                            // card, and IPEnabled must be true, so a card with no IP configuration
                            // gives an empty collection and is skipped.
                            ManagementObjectSearcher configurationQuery = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE' AND MACAddress <> NULL AND MACAddress = '" + obj["MACAddress"] + "'");
                            try
                            {
                                ManagementObjectCollection objCollection = configurationQuery.Get();
                                // Iterate through all the Network cards
                                if (objCollection != null && objCollection.Count > 0)
                                {
                                    foreach (ManagementObject wmiObj in objCollection)
                                    {
                                        // Returns the first configuration whose SettingID is one
                                        // of the collected Ids and sets AdapterName; with no match
                                        // anywhere, AdapterName is left as passed in and null is
                                        // returned.
                                        if (SettingIds.Contains((string)wmiObj["SettingID"]))
                                        {
                                            AdapterName = networkConnectionname;
                                            return wmiObj;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                // Do nothing and continue loop
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns "" when no address is found, and otherwise the first one in interface
        /// enumeration order; the overload it calls does not filter out loopback addresses.
        /// </summary>
        public static string GetFirstLocalIPAddress()
        {
            string ipAddress = "";
            List<IPAddress> localAddress = GetLocalIPAddressList();
            if ((localAddress != null) && (localAddress.Count > 0))
            {
                ipAddress = localAddress[0].ToString();
            }

            return ipAddress;
        }

        public static List<IPAddress> GetLocalIPAddressList()
        {
            return GetLocalIPAddressList(true);
        }

        /// <summary>
        /// Uses every Ethernet-type interface as the adapter list, including those with wireless in
        /// their name.
        /// </summary>
        public static List<IPAddress> GetLocalIPAddressList(bool includeLoopBackAddress)
        {
            return GetLocalIPAddressList(includeLoopBackAddress, NetworkUtils.GetEthernetAdapters(true));
        }

        /// <summary>
        /// Collects IPv4 unicast addresses of the named interfaces in enumeration order, without
        /// removing duplicates. Any address whose text starts with 169. is skipped, which covers
        /// 169.254.x.x link-local addresses but also any other 169 address. A null or empty
        /// Adapters list returns an empty list.
        /// </summary>
        public static List<IPAddress> GetLocalIPAddressList(bool includeLoopBackAddress, List<string> Adapters)
        {
            List<IPAddress> localIPAddress = new List<IPAddress>();

            if ((Adapters != null) && (Adapters.Count > 0))
            {
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in adapters)                
                {
                    if (Adapters.Contains(adapter.Name))
                    {
                        IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                        foreach (IPAddressInformation unicastIPAddress in adapterProperties.UnicastAddresses)
                        {
                            if (unicastIPAddress.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                if (!unicastIPAddress.Address.ToString().StartsWith("169."))
                                {
                                    if (includeLoopBackAddress || !IPAddress.IsLoopback(unicastIPAddress.Address))
                                    {
                                        localIPAddress.Add(unicastIPAddress.Address);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return localIPAddress;
        }

        /// <summary>
        /// A literal address is returned alone and unfiltered, so an IPv6 literal is kept even
        /// though DNS results are reduced to IPv4. Any failure, including a null or unresolvable
        /// name, returns an empty list rather than throwing.
        /// </summary>
        public static List<IPAddress> GetRemoteIPAddressList(string remoteMachineName)
        {
            List<IPAddress> remoteIPAddress = new List<IPAddress>();

            try
            {
                IPAddress remoteIpAddr = null;
                // remoteMachineName is an IPAddress
                if (IPAddress.TryParse(remoteMachineName, out remoteIpAddr))
                {
                    remoteIPAddress.Add(remoteIpAddr);                    
                    return remoteIPAddress;
                }

                // should try to get all ip regardless of the type since we want to 
                // find out if the remoteMachineName is local host
                IPHostEntry entry = Dns.GetHostEntry(remoteMachineName);                
                foreach (IPAddress ipAddress in entry.AddressList)
                {
                    if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
                    {
                        remoteIPAddress.Add(ipAddress);                        
                    }
                }
            }
            catch
            {                
            }
            return remoteIPAddress;
        }

        public static bool CheckIfLocalHost(string serverAddressToCheck)
        {
            bool isLocalHost = false;
            try
            {
                if (serverAddressToCheck == "localhost")
                {
                    isLocalHost = true;
                }
                else
                {
                    List<IPAddress> remoteIP = GetRemoteIPAddressList(serverAddressToCheck);
                    List<IPAddress> localIP = GetLocalIPAddressList();
                    if (remoteIP.Count == 0 || localIP.Count == 0 || remoteIP[0].Equals(localIP[0]) || remoteIP[0].Equals(IPAddress.Loopback) || serverAddressToCheck.Equals(Dns.GetHostName(), StringComparison.CurrentCultureIgnoreCase))
                        isLocalHost = true;
                }
            }
            catch (Exception)
            {
                isLocalHost = true;
            }

            return isLocalHost;
        }

        /// <summary>
        /// Compares every resolved address with every local one and also accepts any loopback
        /// address, including ::1. Unlike CheckIfLocalHost, an empty list or an exception gives
        /// false.
        /// </summary>
        public static bool CheckIfLocalHostEx(string serverAddressToCheck)
        {

            try
            {
                List<IPAddress> ipAddrList = GetRemoteIPAddressList(serverAddressToCheck);
                List<IPAddress> localIPAddrList = GetLocalIPAddressList();

                foreach (IPAddress ipAddr in ipAddrList)
                {

                    if (IPAddress.IsLoopback(ipAddr))
                    {
                        return true;
                    }

                    foreach (IPAddress localIPAddress in localIPAddrList)
                    {
                        if (ipAddr.Equals(localIPAddress))
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {                              
            }

            return false;
        }

        public static bool IsIPAddressValid(string addrString)
        {
            IPAddress ip;
            return IPAddress.TryParse(addrString, out ip);
        }

        /// <summary>
        /// Clears the map, then loads every row of the EthernetPortAllocation table through the Jet
        /// 4.0 OLE DB provider. The file is PortAllocation.mdb in the Ethernet folder under the
        /// path PelvoTia.GetDownholeSoftwareFilePath returns. A failure to open or read the table
        /// returns quietly with the map empty, and the finally block closes the connection in every
        /// case.
        /// </summary>
        static private void ReadPortAllocation()
        {
            _serviceNamePorts.Clear();   
            OleDbConnection ole_db_con_ = null;            
            try
            {             
                ole_db_con_ = new OleDbConnection();
                DataSet dataSet = new DataSet();
                string file = PelvoTia.GetDownholeSoftwareFilePath() + @"\Ethernet\PortAllocation.mdb";
                ole_db_con_.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data source= " + file;
                ole_db_con_.Open();
                string table_name_ = "EthernetPortAllocation";
                OleDbDataAdapter oleDbDataApt = new OleDbDataAdapter(new OleDbCommand("select * from [" + table_name_+ "];", ole_db_con_));
                oleDbDataApt.Fill(dataSet, table_name_);
     
                int tableRowCount = dataSet.Tables[table_name_].Rows.Count;
                for (int count = 0; count < tableRowCount; count++)
                {
                    try
                    {
                        DataRow dr =  dataSet.Tables[table_name_].Rows[count];
                        if (dr != null)
                        {
                            try
                            {
                                // Each cast must match the column type exactly, so a DBNull or a
                                // non-int value makes it throw and the row is skipped. Example: a
                                // row with an empty EndReceivePort is left out.
                                string serviceName = (string)dr["ServiceName"];
                                int startSendPort = (int)dr["StartSendPort"];
                                int endSendPort = (int)dr["EndSendPort"];
                                int startReceivePort = (int)dr["StartReceivePort"];
                                int endReceivePort = (int)dr["EndReceivePort"];
                                // A repeated ServiceName keeps the first row read.
                                if (!_serviceNamePorts.ContainsKey(serviceName))
                                {
                                    _serviceNamePorts.Add(serviceName, new PortProperties(serviceName, startSendPort, endSendPort, startReceivePort, endReceivePort));
                                }
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    }
                    catch 
                    {
                    }
                }
                dataSet.Clear();
                dataSet = null;
                return;
            }
            catch 
            {
                return;
            }
            finally
            {
                if (ole_db_con_ != null)
                {
                    ole_db_con_.Close();
                    ole_db_con_ = null;
                }                
            }
        }

        /// <summary>
        /// Returns the ranges loaded at startup, or null for a name not in the table or when
        /// loading failed; a null serviceName throws ArgumentNullException from the dictionary.
        /// </summary>
        static public PortProperties GetPortForService(string serviceName)
        {
            if (_serviceNamePorts.ContainsKey(serviceName))
            {
                return _serviceNamePorts[serviceName];
            }

            return null;
        }

        /// <summary>
        /// Returns -1 when WMI gives no collection or an exception occurs before counting starts.
        /// An exception during the loop is only written to the console, and the count so far is
        /// returned. Example: one match found before a failing element returns 1.
        /// </summary>
        public static int GetProcessesCountByProcessId(int processId, string computerName)
        {
            int count=-1;
            try
            {
                ManagementObjectCollection runningApps = GetAllRunningApps(computerName);
                if (runningApps != null)
                {
                    count = 0;
                    foreach (ManagementObject app in runningApps)
                    {                        
                        int appProcessId = Convert.ToInt32(app["ProcessId"]);
                        if (appProcessId == processId)
                        {
                            count++;
                        }
                    }
                    runningApps.Dispose();
                }
            }
            catch(Exception)
            {
                Console.Write("Got exception in GetProcessesCountByProcessId");               
            }

            return count;
        }
        
        /// <summary>
        /// Example: notepad becomes notepad.exe, while Notepad.EXE is left as it is. A null appName
        /// throws before the try, so the exception reaches the caller.
        /// </summary>
        public static int GetProcessesCountByAppName(string appName, string computerName)
        {
            // Windows process names ignore case, so .EXE counts as the extension and the names
            // are compared without regard to case.
            if (!appName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            {
                appName = appName + ".exe";
            }

            int count = -1;
            try
            {
                ManagementObjectCollection runningApps = GetAllRunningApps(computerName);
                if (runningApps != null)
                {
                    count = 0;
                    foreach (ManagementObject app in runningApps)
                    {
                        // A process whose Name is null makes ToString throw, which ends the loop
                        // and returns the partial count, as in GetProcessesCountByProcessId.
                        string appProcessName = app["Name"].ToString();
                        if (string.Equals(appProcessName, appName, StringComparison.OrdinalIgnoreCase))
                        {
                            count++;
                        }
                    }
                    runningApps.Dispose();
                }
            }
            catch (Exception)
            {
                Console.Write("Got exception in GetProcessesCountByAppName");
            }

            return count;
        }

        /// <summary>
        /// Returns...
        /// 1. running
        /// 0. stopped
        /// -1. error
        /// </summary>
        /// <param name="computerName"></param>
        /// <param name="processId"></param>
        /// <param name="appName"></param>
        /// <returns></returns>
        public static int IsAppRunning(string computerName, int processId, string appName)
        {
            // Unlike in the two count methods, the .exe step sits inside the try, so a null
            // appName returns -1.
            int ret = -1;
            try
            {
                if (!appName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    appName = appName + ".exe";
                }

                // Same -1, 0 or 1 convention. The name and the process id must both match, and the
                // name match ignores case.
                ManagementObjectCollection runningApps = GetAllRunningApps(computerName);
                if (runningApps != null)
                {
                    ret = 0;
                    foreach (ManagementObject app in runningApps)
                    {
                        string appProcessName = app["Name"].ToString();
                        int appProcessId = Convert.ToInt32(app["ProcessId"]);

                        if (string.Equals(appProcessName, appName, StringComparison.OrdinalIgnoreCase) && (appProcessId == processId))
                        {
                            ret = 1;
                            // Stops at the first process that matches both name and id; if none
                            // matches, ret stays 0.
                            break;
                        }
                    }
                    runningApps.Dispose();
                }
            }
            catch (Exception)
            {
                Console.Write("Got exception in CheckIfTheAppRunning");
            }
            return ret;
        }

        /// <summary>
        /// Connects over WMI to the root\cimv2 namespace of computerName and selects only Name and
        /// ProcessId, so callers can read just those two properties. Any failure, such as an
        /// unreachable host or denied access, returns null, which the callers report as -1. The
        /// caller owns and disposes the returned collection.
        /// </summary>
        public static ManagementObjectCollection GetAllRunningApps(string computerName)
        {
            ManagementObjectCollection results = null;
            try
            {
                SelectQuery selectQuery = new SelectQuery("SELECT Name, ProcessId " +
                                                      " FROM Win32_Process");
                // Example: computerName "." gives \\.\ROOT\CIMV2, the local machine.
                ManagementScope ms = new ManagementScope(string.Format(@"\\{0}\ROOT\CIMV2", computerName));
                ms.Connect();
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(ms, selectQuery);
                results = searcher.Get();
                searcher.Dispose();
                return results;
            }
            catch (Exception)
            {
                results = null;
            }

            return results;
        }  
    }
}
