using Elneto.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Elneto.Utilities
{
  public class ScanForInsiteVersions
  {
    /* Added this method due to UNC paths. They tend to be really slow when the server does not exist
     * or is unreachable. The below method kicks off a task that gets the server path, but also has the
     * option to timeout should the server be unreachable.
     */
    private static bool hasServerAccess(string path, int timeoutMilliseconds)
    {
      // A timeout of -1 or less skips the access check, so every server that answered the ping is
      // treated as reachable.
      if (timeoutMilliseconds <= -1)
        return true;

      Task<bool> statusTask = new Task<bool>(() => new DirectoryInfo(path).Exists);
      statusTask.Start();

      // On timeout the task keeps running in the background; only its result is ignored.
      return statusTask.Wait(timeoutMilliseconds) ? statusTask.Result : false;
    }

    /// <summary>
    /// The servers that the current Scan call reached; each Scan starts it empty.
    /// </summary>
    private static List<String> _allServers = new List<string>();
    // Using this method cause for each folder, we want the newest, not the first one found
    private static DirectoryInfo GetFolderOnServer(String folder)
    {
      // Callers must ensure the list is not empty. The first path is returned even when it does
      // not exist, so callers check Exists.
      DirectoryInfo foundFolder = new DirectoryInfo(_allServers[0] + folder);
      for (int i = 1; i < _allServers.Count; ++i)
      {
        DirectoryInfo di = new DirectoryInfo(_allServers[i] + folder);
        if (!foundFolder.Exists)
          foundFolder = di; 
        else if (di.Exists && foundFolder.LastWriteTime < di.LastWriteTime)  
          foundFolder = di;
      }
      return foundFolder;
    }

    public static ArrayList Scan(bool withMinorVersions, Dictionary<string, string> lstServers = null)
    {
		  return Scan(withMinorVersions, -1, lstServers);
    }

    public static ArrayList Scan(bool withMinorVersions, int timeoutMilliseconds, Dictionary<string, string> lstServers = null)
    {
      List<string> servers = new List<string>();
      _allServers.Clear();

      // Keep the list simple. Pass in a dictionary that contains the name of the server and its path.
      Dictionary<string, string> servList = new Dictionary<string, string>();
      if (lstServers == null || lstServers.Count < 1)
      {
        servList.Add("insite-srv1.example", @"\\insite-srv1.example\Elneto\INSITE\");
        servList.Add("insite-srv2.example", @"\\insite-srv2.example\Elneto\INSITE\");
        servList.Add("insite-srv3.example", @"\\insite-srv3.example\Elneto\INSITE\");
        servList.Add("insite-srv4.example", @"\\insite-srv4.example\Elneto\INSITE\");
      }
      else
      {
        servList = lstServers;
      }

      // Populate the initial list of servers that the ping test passes with.
      foreach (var srv in servList)
      {
        // Servers are pinged by dictionary key, so the key must be a host name and the value its
        // share path.
        if (PingServer(srv.Key))
        {
          servers.Add(srv.Value);
        }
      }

      // Populate the internal allServers list with those paths that pass DirectoryInfo.Exists
      foreach (string serverPath in servers)
      {
        if (hasServerAccess(serverPath, timeoutMilliseconds))
        {
          _allServers.Add(serverPath);
        }
      }

      // If we cant directly access any servers, just bail.
      if (_allServers.Count == 0) return new ArrayList();

      ArrayList returnVal = new ArrayList();

      // Now, since we have our arrayList of valid servers, continue as normal.
      DirectoryInfo devFolder = GetFolderOnServer(@"Development");
      if (devFolder.Exists) returnVal.Add(new version_Path_Pair(devFolder));
      float curVersion = -1;
      // Versions from the one below the current major to the current major are scanned, e.g. 7.4
      // scans 6.x and 7.x.
      PelvoTia.GetElnetoVersion(ref curVersion);
      int curVersInt = (int)curVersion;
      for (int mainVersion = curVersInt - 1; mainVersion <= curVersInt; ++mainVersion)
      {
        for (int subVersion = 0; subVersion <= 9; ++subVersion)
        {
          if (!withMinorVersions)
          {
            DirectoryInfo di = GetFolderOnServer(@"V" + mainVersion + "." + subVersion + ".10");
            // Contains compares a DirectoryInfo to version_Path_Pair entries, so it never matches.
            if (di.Exists && !returnVal.Contains(di)) returnVal.Add(new version_Path_Pair(di));
          }
          else
          {
            // With minor versions this checks 2 × 10 × 100 = 2000 folder names on every server.
            for (int i = 0; i <= 99; ++i)
            {
              DirectoryInfo di = GetFolderOnServer(@"V" + mainVersion + "." + subVersion + "." + i);
              if (di.Exists) returnVal.Add(new version_Path_Pair(di));
            }
          }
        }
      }
      return returnVal;
    }
    internal static bool PingServer(string serverName)
    {
      // Ping the device to see if it returns a response.
      try
      {
        Ping pingPong = new Ping();
        // A 120 ms timeout; a slow host counts as unreachable.
        PingReply try1 = pingPong.Send(serverName,120);
        pingPong.Dispose();
        if (try1.Status == IPStatus.Success)
          return true;
        else
          return false;
      }
      catch (PingException) { return false; }
      catch (System.Net.Sockets.SocketException) { return false; }
    }
  }
  public class version_Path_Pair
  {
    private DirectoryInfo m_path;
    private string m_version = "";

    public version_Path_Pair(DirectoryInfo path)
    {
      this.m_path = path;
      // The development folder's "-Dev" suffix is dropped from the version label.
      m_version = path.Name.Replace("-Dev", "");
    }

    public string getVersion()
    {
      return m_version;
    }

    public DirectoryInfo getPath()
    {
      return m_path;
    }
  }
}
