/*
 * Reads and writes string values under one HKEY_LOCAL_MACHINE key path, which is set at
 * construction and defaults to Software\IDAS. Each access opens the key through RegPath, which
 * creates the key if it is missing, and closes it afterward.
 */
using Microsoft.Win32;

namespace Elneto.Utilities
{
    public class RegAccess
    {
        public const string IDASPATH = @"Software\IDAS";

        public string m_path = @"Software\IDAS";

        public RegAccess()
        {
        }

        public RegAccess(string path)
        {
            m_path = path;
        }

        public string KeyPath { get { return m_path; }}

        /// <summary>
        /// Opens the key read-only and does not create it, unlike RegPath.
        /// </summary>
        public bool Exists { get { using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(m_path)) return (rk != null); } }

        public RegistryKey RegPath { get { return Registry.LocalMachine.CreateSubKey(m_path); } }

        public string this[string key]
        {
            get { return Get(key); }
            set { RegistryKey rk = RegPath; rk.SetValue(key, value); rk.Close(); }
        }

        public string Get(string key, string defaultValue, bool bDefault)
        {
            string result = "";

            RegistryKey rk = RegPath;
            object regVal;

            if (bDefault)
                regVal = rk.GetValue(key, defaultValue);
            else
                regVal = rk.GetValue(key);

            // A value that is not a string, such as a DWORD, yields an empty string even when a
            // default was given.
            if (regVal != null && regVal is string)
                result = (string)regVal;

            rk.Close();

            return result;
        }

        public string Get(string key)
        {
            return Get(key,"",false);
        }

        public string Get(string key, string defaultValue)
        {
            return Get(key, defaultValue, true);
        }
    }
}
