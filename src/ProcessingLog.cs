using System;
using System.Runtime.InteropServices; // Needed for Alarms DLL
using System.IO;                      // For log file stuff
using System.Diagnostics;             // For console/trace stuff
using Elneto.Utilities;

namespace Elneto.Utilities
{
  public static class ProcessingLog
  {
    private static object _logFileLock = new object();
    /// <summary>
    /// Chosen once per process on the first entry and then reused for every later entry.
    /// </summary>
    private static String _fullLogName = null;

    private static object _alarmLock = new object();

    private static Object _consoleTraceLock = new Object();

    #region Alarms11 DLL Support
    // Imported Alarm definition
    private const string ALARMS11 = @"Alarms11.dll";

    /// <summary>
    /// Calls into the native alarm library; if the DLL cannot be found, the first call throws
    /// instead of failing silently.
    /// </summary>
    [DllImport(ALARMS11, EntryPoint = "AlarmAdd")]
    public static extern void AlarmAdd(
    [MarshalAs(UnmanagedType.LPStr)]string Server,       // Since we write to local Alarm system use "-LOCAL-"
    [MarshalAs(UnmanagedType.LPStr)]string AppDesc,      // Application Abbreviation Name
    Int16 Severity,                                      // See AlarmStatus (example: 0 -clear-, -1 -clear all alarms under this application-)
    Int16 Category,                                      // See AlarmCategory (0 -clear-, 1 –trip-connection-, 2 –pit-, 3 -max-)
    [MarshalAs(UnmanagedType.LPStr)]string Desc          // Message to display in Alarm Logging
    );

    public enum AlarmStatus
    {
      /// Clear all alarms for this application
      CLEAR_ALL_APP = -1,
      /// Clear a particular alarm
      CLEAR = 0,
      /// Display (in Alarms) only
      DISPLAY = 1,
      /// Warning
      WARNING = 5,
      /// Alarm
      ALARM = 10,
      /// Critical
      CRITICAL = 15,
    };

    public enum AlarmCategory
    {
      NONE = 0,
      TRIP = 1,
      PIT = 2,
      MAX = 3
    };
    #endregion

    public enum EntryType
    {
      Information = 0,
      Warning = 1,
      Error = 2

    }

    public static void WriteLogEntry(string applicationName, string shortMessage, string detail, EntryType entryType)
    {
      lock (_logFileLock)
      {
        // If we havent looked up the filename, do it now
        if (_fullLogName == null)
        {
          // Setup log file
          DateTime now = DateTime.Now;
          // Note the filename will be ProcessingLog[year]-[month]-[day]-[hour]-[minute]-[second], at first launch
          // This will prevent trying to log to the same file (no file exists two at the same second)
          String fi = String.Format("{0}-{1}-{2}-{3}-{4}-{5}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
          // The log folder is built from the path PelvoTia returns; if that folder does not exist,
          // opening the file throws and the entry is dropped.
          String prePath = PelvoTia.GetInsitePath() + @"\Programs\Processing\";
          // Example name: a first entry at 9:05:03 on 2 March 2024 gives
          // ProcessingLog2024-3-2-9-5-3.txt; the parts are not zero-padded.
          _fullLogName = prePath + "ProcessingLog" + fi + ".txt";
        }

        // Try to log the information
        try
        {
          // Format the log information
          String formattedLogString = String.Format("{0}, {1}, {2}, {3}", applicationName, entryType, shortMessage, detail);

          // Use the lock to make sure only one thread logs at a time
          // Open the log file for appending and then write to is
          using (StreamWriter sw = new StreamWriter(File.Open(_fullLogName, FileMode.Append, FileAccess.Write)))
          {
            sw.WriteLine(formattedLogString);
          }
          // No need to close as its closed on leaving using
        }
        catch(Exception) {  } // Don't want to stall the code because of erroro here
      }
    }

    public static void AlarmAdd(string applicationName, string shortMessage, EntryType entryType)
    {
      // Be sure the thread is only doing Alarm adding work
      lock (_alarmLock)
      {
        switch (entryType)
        {
          // Information falls through to the Warning case and is raised at warning severity.
          case EntryType.Information:
            // The "Warning" is intentionally here, because do not want the information entries to stack up as
            // warnings when cleared, this allows the warning entries to remain there until cleared manually
          case EntryType.Warning:
            AlarmAdd("-LOCAL-", applicationName, (Int16)AlarmStatus.WARNING, (Int16)AlarmCategory.NONE, shortMessage);
            break;
          case EntryType.Error:
            AlarmAdd("-LOCAL-", applicationName, (Int16)AlarmStatus.CRITICAL, (Int16)AlarmCategory.NONE, shortMessage);
            break;
        }
      }
    }
    public static void AlarmEventLog(string applicationName, string shortMessage, string detail, EntryType entryType,
      bool SendToAlarm, bool SendToLog, bool SendToConsoleAndTrace)
    {

      if (SendToAlarm) AlarmAdd(applicationName, shortMessage, entryType);
      if (SendToLog) WriteLogEntry(applicationName, shortMessage, detail, entryType);
      if (SendToConsoleAndTrace)
      {
        // An empty detail is left out so the message has no trailing comma.
        if (detail == null || detail == "")
          WriteToConsoleAndTrace(shortMessage);
        else
          WriteToConsoleAndTrace(shortMessage + ", " + detail);
      }
    }

    /// <summary>
    /// Writes the message to the console and to Trace, one thread at a time.
    /// </summary>
    public static void WriteToConsoleAndTrace(String message)
    {
      lock (_consoleTraceLock)
      {
        Console.WriteLine(message);
        Trace.WriteLine(message);
      }
    }
  }
}
