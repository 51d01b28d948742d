/*
 * reads a named value under the current user's hive; GetValue opens its subkey there regardless of
 * the root handle passed in.
 */
using System;

namespace Castlevania_OoS
{
    // reads the registry through Microsoft.Win32.Registry
    public class Registry
    {
        public enum HKey
        {
            CURRENT_USER
        }

        public static IntPtr GetRootKey(HKey key)
        {
            // CURRENT_USER is 0, so this yields IntPtr.Zero.
            return new IntPtr((int)key);
        }

        public static object GetValue(IntPtr root, string key, string name)
        {
            using (Microsoft.Win32.RegistryKey sub = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key))
            {
                // yields null when the subkey is absent; the using block closes the key after
                // reading.
                return sub == null ? null : sub.GetValue(name);
            }
        }
    }
}
