/*
 * The calls run once, in order, and share only the frame bytes, which are printed and logged as
 * dash-separated hex from BitConverter.ToString.
 */
using System;
using Elneto.Utilities;

// Compares two versions, maps bytes into a frame and writes a processing-log entry.
class Program
{
    static void Main()
    {
        InsiteVersion older = new InsiteVersion("V7.4.9", 120), newer = new InsiteVersion("V7.4.10", 3);
        Console.WriteLine("V7.4.10 compared with V7.4.9: " + newer.CompareTo(older));

        // C# needs errors assigned before the call because it is passed by ref.
        string errors = "";
        byte[] frame = BinaryMap.DoBinaryMap(new byte[] { 10, 20, 30 }, new[] { new BinaryMap(0, 2, 3, null) }, 7, ref errors);
        Console.WriteLine("Frame: " + BitConverter.ToString(frame));

        ProcessingLog.AlarmEventLog("Example", "Frame mapped", BitConverter.ToString(frame), ProcessingLog.EntryType.Information, false, true, true);
    }
}
