/*
 * Thin helpers over the Windows registry for this program's settings. In HKEY_CURRENT_USER, values
 * live under a vendor key, with an application key beneath it and per-profile subkeys below that.
 * Get and Set use the application key, their subkey overloads use vendor-level subkeys, GetApp and
 * SetApp use profile subkeys, and GetLocal reads the application key in HKEY_LOCAL_MACHINE. The
 * readers return the caller's default when a key or value is missing. OpenSubKey and two
 * reflection helpers open a key through RegOpenKeyEx so that a WOW64 view flag can be passed.
 */
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

namespace ToZENDENIA
{
    public class Reg
    {
        /// <summary>
        /// Returns 0 on success and a Win32 error code otherwise, giving back the opened handle in
        /// phkResult.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Unicode)]
        private static extern Int32 RegOpenKeyEx(IntPtr hKey, string subKey, uint options, int sam, out IntPtr phkResult);

        [Flags]
        public enum eRegistryRights
        {
            /// <summary>
            /// Access masks passed as the samDesired argument; the values equal KEY_READ (0x20019)
            /// and KEY_WRITE (0x20006).
            /// </summary>
            ReadKey = 131097,
            WriteKey = 131078
        }
        [Flags]
        public enum eRegWow64Options
        {
            /// <summary>
            /// Flags OR-ed into the access mask to choose the 64-bit or the 32-bit registry view.
            /// </summary>
            None = 0x0000,
            KEY_WOW64_64KEY = 0x0100,
            KEY_WOW64_32KEY = 0x0200
        }

        private static string CGSkey = @"Software\PelleRia TALNENIX\";
        /// <summary>
        /// The application key is nested under the vendor key; profile subkeys sit one level below
        /// it.
        /// </summary>
        private static string APPkey = CGSkey + @"ZENDENIA direct\";
        
        // Set Local User Key - ZENDENIA direct

        public static void Set(string name, object value)
        {
            RegistryKey kSoft = Registry.CurrentUser;
            // CreateSubKey opens the key for writing and creates it if it is absent.
            kSoft = kSoft.CreateSubKey(APPkey);
            if (kSoft != null)
            {
                kSoft.SetValue(name, value);
                kSoft.Close();
            }
        }

        // Get Local User Key - ZENDENIA direct
        public static object Get(string name, object defaultValue)
        {
            RegistryKey kSoft = Registry.CurrentUser;
            kSoft = kSoft.OpenSubKey(APPkey);
            if (kSoft == null)
            {
                return defaultValue;
            }

            // GetValue returns defaultValue when the name is missing.
            object value = kSoft.GetValue(name, defaultValue);
            kSoft.Close();
            return value;
        }

        // Get Local Machine Key - ZENDENIA direct

        // https://msdn.microsoft.com/fr-fr/library/microsoft.win32.registrykey.opensubkey(v=vs.110).aspx

        public static object GetLocal(string name, bool reg32)
        {
            try
            {
                // reg32 selects the 32-bit view, otherwise the process's default view. A missing
                // subkey makes subkey null, and the exception that follows is caught and returns
                // null, as is any access failure.
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                    (reg32) ? RegistryView.Registry32 : RegistryView.Default))
                using (RegistryKey subkey = key.OpenSubKey(APPkey))
                {
                    return subkey.GetValue(name, null);
                }
            }
            catch
            {
                return null;
            }
        }

        // Get on both 32 and 64 bit architectures
        public static object GetLocal(string name, object defaultValue)
        {
            // Tries the default view first and then the 32-bit view, so a 64-bit process still
            // finds values written in the 32-bit view.
            object value = GetLocal(name, false);
            if (value == null)
            {
                value = GetLocal(name, true);
            }

            if (value != null)
            {
                return value;
            }

            return defaultValue;
        }

        // For Sub-Keys ...
        // Set Local User Key - Sub Key
        public static void Set(string subkey, string name, object value)
        {
            RegistryKey kSoft = Registry.CurrentUser;
            // Opens or creates the vendor key first. The parent is closed once the child is open,
            // and a null at either level ends the call silently.
            RegistryKey kParent = kSoft = kSoft.CreateSubKey(CGSkey);
            if (kSoft == null) { return; }
            kSoft = kSoft.CreateSubKey(subkey);
            kParent.Close();
            if (kSoft == null) { return; }
            kSoft.SetValue(name, value);
            kSoft.Close();
        }

        // Get Local User Key - Sub Key
        public static object Get(string subkey, string name, object defaultvalue)
        {
            object value = null;
            RegistryKey kSoft = Registry.CurrentUser;
            // Read-only counterpart: a missing vendor key or subkey returns the default.
            RegistryKey kParent = kSoft = kSoft.OpenSubKey(CGSkey);
            if (kSoft == null) { return defaultvalue; }
            kSoft = kSoft.OpenSubKey(subkey);
            kParent.Close();
            if (kSoft == null) { return defaultvalue; }
            value = kSoft.GetValue(name, defaultvalue);
            kSoft.Close();

            return value;
        }

        // Set Local User Key - ZENDENIA direct - Sub Key
        public static void SetApp(string subkey, string name, object value)
        {
            RegistryKey kSoft = Registry.CurrentUser;
            RegistryKey kParent = kSoft = kSoft.CreateSubKey(APPkey); // we should already have this one ...
            if (kSoft == null) { return; }
            kSoft = kSoft.CreateSubKey(subkey);
            kParent.Close();
            if (kSoft == null) { return; }
            kSoft.SetValue(name, value);
            kSoft.Close();
        }

        // Get Local User Key - ZENDENIA direct - Sub Key
        public static object GetApp(string subkey, string name, object defaultvalue)
        {
            object value = null;
            RegistryKey kSoft = Registry.CurrentUser;
            // Same as the vendor-level Get, but rooted at the application key, so subkey is a
            // profile name.
            RegistryKey kParent = kSoft = kSoft.OpenSubKey(APPkey);
            if (kSoft == null) { return defaultvalue; }
            kSoft = kSoft.OpenSubKey(subkey);
            kParent.Close();
            if (kSoft == null) { return defaultvalue; }
            value = kSoft.GetValue(name, defaultvalue);
            kSoft.Close();

            return value;
        }

        // Delete Local User Key - ZENDENIA direct
        public static void Delete(string name)
        {
            RegistryKey kSoft = Registry.CurrentUser;
            kSoft = kSoft.CreateSubKey(APPkey);
            if (kSoft == null) { return; }
            // false means a missing value is ignored rather than throwing.
            kSoft.DeleteValue(name, false);
            kSoft.Close();
        }

        // Delete Local User Key - Sub Key
        public static void DeleteSubKey(string subkey)
        {
            RegistryKey userKey = Registry.CurrentUser;
            // Opened writable because deleting a subkey needs write access. DeleteSubKey throws if
            // the subkey still has child subkeys, while false ignores a missing one.
            RegistryKey kSoft = userKey.OpenSubKey(CGSkey, true);
            if (kSoft == null) { return; }
            kSoft.DeleteSubKey(subkey, false);
            kSoft.Close();
        }

        // Get Local User Sub Key names
        public static string[] GetSubKeys()
        {
            RegistryKey userKey = Registry.CurrentUser;
            RegistryKey kSoft = userKey.OpenSubKey(CGSkey, false);
            // Returns null, not an empty array, when the vendor key is absent.
            if (kSoft == null) { return null; }

            // Sub Key names ...
            string[] names = kSoft.GetSubKeyNames();
            kSoft.Close();
            return names;
        }

        public static string[] GetAppSubKeys()
        {
            RegistryKey userKey = Registry.CurrentUser;
            RegistryKey kSoft = userKey.OpenSubKey(APPkey, false);
            // Profile names under the application key; null when that key is missing.
            if (kSoft == null) { return null; }

            // Sub Key names ...
            string[] names = kSoft.GetSubKeyNames();
            kSoft.Close();
            return names;
        }

        // https://msdn.microsoft.com/fr-fr/library/microsoft.win32.registrykey.opensubkey(v=vs.110).aspx
        public static RegistryKey OpenSubKey(RegistryKey pParentKey, string pSubKeyName, bool pWriteable, eRegWow64Options pOptions)
        {
            // The parent must be open with a non-zero native handle, which is read through
            // reflection.
            if (pParentKey == null || GetRegistryKeyHandle(pParentKey).Equals(IntPtr.Zero))
                throw new Exception("OpenSubKey: Parent key is not open");
            eRegistryRights lRegistryRights = eRegistryRights.ReadKey;
            // Writable keys are opened with the write mask alone, which does not include read
            // rights.
            if (pWriteable) lRegistryRights = eRegistryRights.WriteKey;
            IntPtr lHandle;
            // The mask combines the rights with the view flag; for example, ReadKey |
            // KEY_WOW64_32KEY gives 0x20219.
            int lResult = RegOpenKeyEx(GetRegistryKeyHandle(pParentKey), pSubKeyName, 0, (int)lRegistryRights | (int)pOptions, out lHandle);
            if (lResult != 0)
            {
                Win32Exception lWin32Exception = new Win32Exception(lResult);
                throw new Exception("OpenSubKey: Exception encountered opening key", lWin32Exception);
            }
            // ownsHandle is true, so disposing the returned key closes the native handle.
            return PointerToRegistryKey(lHandle, pWriteable, true);
        }
        private static IntPtr GetRegistryKeyHandle(RegistryKey pRegisteryKey)
        {
            // Relies on RegistryKey's private "hkey" field holding a SafeHandle.
            Type lType = Type.GetType("Microsoft.Win32.RegistryKey");
            FieldInfo lFieldInfo = lType.GetField("hkey", BindingFlags.NonPublic | BindingFlags.Instance);
            SafeHandle lSafeHandle = (SafeHandle)lFieldInfo.GetValue(pRegisteryKey);
            return lSafeHandle.DangerousGetHandle();
        }
        private static RegistryKey PointerToRegistryKey(IntPtr hKey, bool pWritable, bool pOwnsHandle)
        {
            // Create a new Registry key using the private constructor using a SafeRegistryHandle.
            BindingFlags lBindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;
            // Wraps the raw handle in the framework's SafeRegistryHandle through its (IntPtr,
            // bool) constructor, found by reflection.
            Type lSafeRegistryHandleType = typeof(SafeHandleZeroOrMinusOneIsInvalid).Assembly.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
            Type[] lSafeRegistryHandleConstructorTypes = new Type[] { typeof(IntPtr), typeof(Boolean) };
            ConstructorInfo lSafeRegistryHandleConstructorInfo = lSafeRegistryHandleType.GetConstructor(lBindingFlags | BindingFlags.Public, null, lSafeRegistryHandleConstructorTypes, null);
            Object lSafeHandle = lSafeRegistryHandleConstructorInfo.Invoke(new Object[] { hKey, pOwnsHandle });

            // Create a new Registry key using the private constructor using the Safe registry handle.
            Type lRegistryKeyType = typeof(Microsoft.Win32.RegistryKey);
            Type[] lRegistryKeyConstructorTypes = new Type[] { lSafeRegistryHandleType, typeof(Boolean), typeof(RegistryView) };
            // Uses RegistryKey's non-public constructor taking a handle, a writable flag and a
            // view. The view is fixed to Default whatever flag was used when opening.
            ConstructorInfo lRegistryKeyConstructorInfo = lRegistryKeyType.GetConstructor(lBindingFlags, null, lRegistryKeyConstructorTypes, null);
            return (Microsoft.Win32.RegistryKey)lRegistryKeyConstructorInfo.Invoke(new Object[] { lSafeHandle, pWritable, RegistryView.Default });
        }
    }
}
