/*
 * Lets a test change HKEY_LOCAL_MACHINE values and undo every change on Dispose, by recording one
 * undo action per Set before the write. Set returns the same instance, so calls can be chained
 * inside a using statement.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Elneto.Utilities.Tests
{
    /// <summary>
    /// Sets HKEY_LOCAL_MACHINE values for a test and, on Dispose, puts back what was there before:
    /// old values are restored, new values deleted, and keys that did not exist removed.
    /// </summary>
    sealed class RegistrySettings : IDisposable
    {
        public const string Insite = @"Software\Elneto\INSITE";
        public const string InsiteCommunication = @"Software\Elneto\INSITE\Communication Settings";
        public const string StarCommunication = @"Software\Elneto\staR\Configuration";

        /// <summary>
        /// Undo actions are kept in the order of the Set calls and run in reverse on Dispose.
        /// </summary>
        private readonly List<Action> _undo = new List<Action>();

        public RegistrySettings Set(string subKey, string name, object value)
        {
            RegistryKey existing = Registry.LocalMachine.OpenSubKey(subKey);
            if (existing == null)
            {
                // The key did not exist, so undoing means removing the whole key tree, including
                // any values set later.
                _undo.Add(() => Registry.LocalMachine.DeleteSubKeyTree(subKey, false));
            }
            else
            {
                object old = existing.GetValue(name);
                // The old value's kind is kept so that, for example, a DWORD is restored as a
                // DWORD and not as a string.
                RegistryValueKind kind = old == null ? RegistryValueKind.Unknown : existing.GetValueKind(name);
                existing.Close();
                _undo.Add(() =>
                {
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subKey))
                    {
                        if (old == null) key.DeleteValue(name, false);
                        else key.SetValue(name, old, kind);
                    }
                });
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subKey))
            {
                // The kind is inferred from the value, so an int is stored as a DWORD and a string
                // as a string value.
                key.SetValue(name, value);
            }
            return this;
        }

        public void Dispose()
        {
            // Running in reverse means a later Set on the same value is undone first, leaving the
            // value as it was before the first change.
            _undo.Reverse();
            _undo.ForEach(undo => undo());
        }
    }
}
