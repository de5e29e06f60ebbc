/*
 * Reads and writes values under HKEY_CURRENT_USER. Typed getters fall back to a default when the
 * key or value is missing or unusable, and setters create the key as needed. The logon pair stores
 * strings protected with DPAPI for the current Windows user, as Base64 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace ASM970.Lib.RegistryAccess
{
    /// <summary>Settings under HKEY_CURRENT_USER; keys are full paths such as SOFTWARE\Lorvolin\ASM970\Server.</summary>
    public class ClsRegAccess
    {
        private static object Read(string key, string name)
        {
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key))
            {
                // A missing key yields null, which every getter treats like a missing value.
                return k == null ? null : k.GetValue(name);
            }
        }

        private static void Write(string key, string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
            {
                k.SetValue(name, value, kind);
            }
        }

        public int getRegData(string key, string name, int def, int min, int max)
        {
            int v;
            object o = Read(key, name);
            // Non-numeric or out-of-range values give the default; for example, a stored 5 with
            // range 0..2 returns def.
            if (o == null || !int.TryParse(o.ToString(), out v) || v < min || v > max)
            {
                return def;
            }
            return v;
        }

        // A window position or size: any value is taken.
        public int getRegDataPos(string key, string name, double def)
        {
            int v;
            object o = Read(key, name);
            // The double default is truncated toward zero, so 12.9 gives 12.
            return o != null && int.TryParse(o.ToString(), out v) ? v : (int)def;
        }

        public string getRegString(string key, string name, string def)
        {
            object o = Read(key, name);
            return o == null ? def : o.ToString();
        }

        public void setRegData(string key, string name, int value)
        {
            Write(key, name, value, RegistryValueKind.DWord);
        }

        public void setRegData(string key, string name, string value)
        {
            Write(key, name, value ?? "", RegistryValueKind.String);
        }

        // Stored protected for the current Windows user (DPAPI), as Base64.
        public void SetRegLogonData(string key, string name, string value)
        {
            // No extra entropy is passed, so any process running as the same Windows user can
            // unprotect the value.
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(value ?? ""), null, DataProtectionScope.CurrentUser);
            setRegData(key, name, Convert.ToBase64String(data));
        }

        public string GetRegLogonData(string key, string name)
        {
            string s = getRegString(key, name, "");
            if (s.Length == 0)
            {
                return "";
            }
            try
            {
                // An absent value, bad Base64 and data that cannot be unprotected all end in the
                // empty string.
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(s), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                return ""; // not ours (another user, or not protected data)
            }
        }
    }
}
