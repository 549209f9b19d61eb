using System;
using System.Security.AccessControl;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace TORBENIX.Basics
{
    /// <summary>
    /// Alternative Registry Class
    /// </summary>
    public class RegistryHelper
    {
        #region Windows API manual defines for registry access
        //HKEY_CURRENT_USER=  ((HKEY)  0x80000001)
        [DllImport("advapi32.dll", EntryPoint = "RegCreateKey", CharSet = CharSet.Unicode)]
        private static extern int RegCreateKey(uint keyBase, string keyName, out IntPtr keyHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegOpenKeyA(
            uint hKey,
            string lpSubKey,
            ref IntPtr phkResult);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegSetValueEx(
        IntPtr keyBase,
        string valueName,
        IntPtr reserved,
        RegistryValueKind type,
        ref Int32 data,
        Int32 rawDataLength);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegCloseKey(
        IntPtr keyHandle);
        #endregion

        private bool _showError = false;
        private string _subKey = @"SOFTWARE\";
        private RegistryKey _baseRegistryKey = Registry.LocalMachine;
        private RegistryRights _accessRights;

        private RegistryHelper() { }

        //Minimum required variables are passed to initialize the registry key to be updated.
        public RegistryHelper(RegistryKey key, string subkey)
        {
            _baseRegistryKey = key;
            SubKey = subkey;
            _accessRights = RegistryRights.ExecuteKey;
        }
        // same as above but user can pass registery accessright
        public RegistryHelper(RegistryKey key, string subkey, RegistryRights accessRights)
        {
            _baseRegistryKey = key;
            SubKey = subkey;
            _accessRights = accessRights;
        }

        #region Public Properties

        public bool ShowError
        {
            get { return _showError; }
            set { _showError = value; }
        }

        public string SubKey
        {
            get { return _subKey; }
            set { _subKey = value; }
        }

        public RegistryKey BaseRegistryKey
        {
            get { return _baseRegistryKey; }
            set { _baseRegistryKey = value; }
        }
        #endregion

        #region  public Methods
        //To read a registry key.
        public string Read(string KeyName)
        {
            //opening the subkey
            RegistryKey rk = _baseRegistryKey;
            // Opened read-only with ExecuteKey rights whatever rights the constructor stored; a
            // missing subkey gives null here rather than an exception.
            RegistryKey sk1 = rk.OpenSubKey(_subKey, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);

            //if it does exist, retrieve the stored values   
            if (sk1 == null)
            {
                return null;
            }

            try
            {
                object obj = sk1.GetValue(KeyName);
                // A string value is returned as is; any other type falls to the string[] cast, so
                // a multi-string yields its first entry and a missing value or a DWORD throws into
                // the catch and returns null.
                if (obj is string) return (string)sk1.GetValue(KeyName);
                else return ((string[])sk1.GetValue(KeyName))[0];
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Reading registry " + KeyName);
                return null;
            }

        }

        //To read a registry key.
        public int ReadInt(string KeyName, int defaultValue)
        {
            //opening the subkey
            RegistryKey rk = _baseRegistryKey;
            RegistryKey sk1 = rk.OpenSubKey(_subKey, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);

            //if it does exist, retrieve the stored values   
            if (sk1 == null)
            {
                return defaultValue;
            }

            try
            {
                object obj = sk1.GetValue(KeyName);
                // Only a REG_DWORD boxes as Int32; a missing value or any other kind falls through
                // to the default without raising.
                if (obj is Int32)
                    return (int)sk1.GetValue(KeyName);
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Reading registry " + KeyName);
                return defaultValue;
            }
            return defaultValue;
        }

        //To write into a registry key.
        public bool Write(string KeyName, object value)
        {
            try
            {
                RegistryKey rk = _baseRegistryKey;
                //creates the required subkey and opens it as writable.
                RegistryKey sk1 = rk.CreateSubKey(_subKey);

                // Save the value
                sk1.SetValue(KeyName, value);

                // Closing rk also closes the shared base key held in _baseRegistryKey, so later
                // calls on this instance go through a closed handle.
                sk1.Close();
                rk.Close();
                return true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Writing registry " + KeyName);
                return false;
            }
        }

        /// <summary>
        /// use native registry access on HKEY_CURRENT_USER
        /// </summary>
        /// <param name="KeyName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetExistingInt(string KeyName, object value)
        {
            // Save the value
            try
            {
                // A value that is not a boxed int writes nothing and still returns true.
                if (value is int)
                {
                    // Always targets HKEY_CURRENT_USER, whatever base key this instance was built
                    // with.
                    uint HKEY_CURRENT_USER = 0x80000001;
                    IntPtr result = IntPtr.Zero;
                    int tempValue = (int)value;

                    // The return codes of the native calls are not checked, so a missing subkey or
                    // a failed write still ends in true.
                    RegOpenKeyA(HKEY_CURRENT_USER, _subKey, ref result);

                    // Writes a 4-byte REG_DWORD into an existing key only; RegOpenKeyA does not
                    // create the subkey.
                    RegSetValueEx(
                    result,
                    KeyName,
                    IntPtr.Zero,
                    Microsoft.Win32.RegistryValueKind.DWord,
                    ref tempValue,
                    sizeof(int));

                    RegCloseKey(result);
                }
                return true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Writing registry " + KeyName);
                return false;
            }
        }

        //To delete a value of the subkey.
        public bool DeleteKey(string KeyName)
        {
            try
            {
                // Opening the registry key
                RegistryKey rk = _baseRegistryKey;
                // Open or create the subKey
                RegistryKey sk1 = rk.CreateSubKey(_subKey);
                // If the RegistrySubKey doesn't exist -> (true)
                if (sk1 == null)
                    return true;
                else
                    sk1.DeleteValue(KeyName);
                return true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Deleting SubKey " + _subKey);
                return false;
            }
        }

        //To delete a subkey and any child subkeys recursively.
        public bool DeleteSubKeyTree()
        {
            try
            {
                // Opening the registry key
                RegistryKey rk = _baseRegistryKey;
                // Open a subKey as read-only
                RegistryKey sk1 = rk.OpenSubKey(_subKey);
                // If the RegistrySubKey doesn't exist -> (true)
                if (sk1 != null)
                    rk.DeleteSubKeyTree(_subKey);
                return true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Deleting SubKey " + _subKey);
                return false;
            }
        }

        //Retrive the count of subkeys at the current key.
        public int SubKeyCount()
        {
            try
            {
                // Opening the registry key
                RegistryKey rk = _baseRegistryKey;
                // Open a subKey as read-only
                RegistryKey sk1 = rk.OpenSubKey(_subKey);
                // If the RegistrySubKey doesn't exist -> (0)
                if (sk1 != null)
                    return sk1.SubKeyCount;
                else
                    return 0;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Retriving subkeys of " + _subKey);
                return 0;
            }
        }

        //Retrieving the count of values in a key.
        public int ValueCount()
        {
            try
            {
                //Opening the registry key
                RegistryKey rk = _baseRegistryKey;
                //Open a subKey as read-only
                RegistryKey sk1 = rk.OpenSubKey(_subKey);
                //If the RegistrySubKey doesn't exist -> (0)
                if (sk1 != null)
                    return sk1.ValueCount;
                else
                    return 0;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Retriving keys of " + _subKey);
                return 0;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Empty, so ShowError has no effect and every caught exception is silently turned into the
        /// method's fallback return value.
        /// </summary>
        private void ShowErrorMessage(Exception e, string Title)
        {
        }

        #endregion
    }
}
