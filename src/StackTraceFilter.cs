using System;
using System.Diagnostics;
using Microsoft.Win32;
using System.Collections;
using System.Reflection;

namespace Elneto.Utilities
{
	/// <summary>
	/// Builds indented call-stack text for logs and prints only the frames that changed since the
	/// previous snapshot from the same instance.
	/// </summary>
	public class StackTraceFilter
	{
        public static ushort m_StackTraceMode = 0;
        public static ushort StackTraceMode
        {
            get { return StackTraceFilter.m_StackTraceMode; }
            set { StackTraceFilter.m_StackTraceMode = value; }
        }

		private Hashtable m_TypesToIgnore;

        /// <summary>
        /// The mode is read once when the class is first used; setting StackTraceMode later
        /// overrides it for the rest of the process.
        /// </summary>
        static StackTraceFilter()
        {
            m_StackTraceMode = GetStackTraceMode();
        }

        public static ushort GetStackTraceMode()
        {
            object theSetting = null;
            //OPen the staR configuration to get the setting
            //This is done because unlike the staR Logs reg entry,
            //there is no entry in WOW6432Node for star configuration
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(PelvoTia.GetCommunicationSettingRegistryPathForInsiteOrStar());
            // A missing key or missing value gives mode 0, so tracing works without the setting.
            if (registryKey == null)
            {
                return 0;
            }
            ushort theModeToTraceStacks = 0;
            theSetting = registryKey.GetValue("Function Trace");
            if (theSetting == null)
            {
                theModeToTraceStacks = 0;
            }
            else
            {
                // Convert.ToUInt16 throws if the stored value will not fit in a ushort.
                theModeToTraceStacks = Convert.ToUInt16(theSetting);
            }
            registryKey.Close();
            return theModeToTraceStacks;
        }
		ArrayList m_previousMethods = new ArrayList();
		public StackTraceFilter( Hashtable typesToIgnore )
		{
			m_TypesToIgnore = typesToIgnore;
		}
		/// <summary>
		/// Take a snapshot of the stack trace from the point of call to this
		/// routine - do not return top StackTraceFilter stack frames since
		/// that's where StackTraceFilter was called from!
		/// </summary>
		/// <returns></returns>
		public String TakeSnapshot()
		{
			StackTrace st = new StackTrace();
			String strStackTrace = "";

			// Build a description of current call stack, but skip the first frame - that's just this method
			MethodBase mb = null;
			// Walks from the outermost caller inward; frame 0 is TakeSnapshot itself and is
			// skipped.
			for (int i = st.FrameCount-1;i>=1;i--)
			{
				bool addToStack = false;
				mb = st.GetFrame(i).GetMethod();
				if (mb == null)
				{
					continue;
				}

				// The list holds the previous stack outermost first; matching frames are popped
				// off the front, and the first difference clears the list so that frame and every
				// deeper one are printed.
				if (m_previousMethods.Count == 0)
				{
					addToStack = true;
				}
				else
				{
					// if this is a different method than we saw previously, print
					// all information from that and software down this StackTraceFilter is new.
					if (!m_previousMethods[0].Equals(mb))
					{
						addToStack = true;
						m_previousMethods.Clear();
					}
					// this method was used for the last message from StackTraceFilter - remove an item
					// from the LHS of the array and get ready for the next StackTraceFilter...
					else
					{
						m_previousMethods.RemoveAt(0);
					}
				}

				if (addToStack)
				{
					// Skip some?
					if (mb.DeclaringType != null && m_TypesToIgnore.Contains(mb.DeclaringType))
					{
						// An ignored type is hidden from the output, but it is still recorded in
						// the previous stack below.
						continue;
					}

					String strPad = "";
                    // Two spaces per level of depth, so the outermost caller gets two spaces.
                    strPad = strPad.PadRight((st.FrameCount - i) * 2); // pad it out according to stack frame


                    String strMethodInfo = "";
                    if (m_StackTraceMode == (ushort)PelvoTia.StackTraceLogMode.CompleteFunctionOverload)
                    {
                        String strTemp = mb.ToString();
                        strMethodInfo = strTemp;
                    }
                    else
                    {
                        String strTemp = mb.Name;
                        strMethodInfo = strTemp;
                    }
                    // The number is the depth counted from the outermost frame, starting at 1.
                    strStackTrace += String.Format("{0}-- {1} --> {2}\n", strPad, st.FrameCount - i, strMethodInfo);
				}
			}

			// Rebuild the previous method list from the current stack, so that the
			// next call only prints the frames that differ from this one.
			m_previousMethods.Clear();
			// Frames are saved outermost first, in the order the next call compares them.
			for (int i = st.FrameCount-1;i>=1;i--)
			{
				mb = st.GetFrame(i).GetMethod();
				// A frame without a method is skipped, as in the loop above.
				if (mb == null)
				{
					continue;
				}

				// Still need these - for the next time Log is called
				m_previousMethods.Add(mb);
			}
			// STRIP OFF the \n ending, as the final entry does not need one
			if (strStackTrace.EndsWith("\n"))
			{
				strStackTrace = strStackTrace.Substring(0,strStackTrace.Length-1);
			}
			return strStackTrace;

		}
        public String GetNewStackTrace()
        {
            return "";
        }
	}
}
