/*
 * Holds the user's settings and persists them by reflection: every public property is written as a
 * string into a JSON object, DES-encrypted through CryptogramHelper and saved to a Settings file
 * under ApplicationData. The constructor sets defaults first and then loads the file, whose values
 * replace them through the same setters. The AutoRun setter also adds or removes the current
 * user's Run registry entry, so both the defaults and loading update the registry. Save and load
 * share one static lock.
 */
using CyraDor.Model;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;

namespace CyraDor.ViewModel
{
    public class SettingsViewModel : CObject
    {
        #region Peoperty
        public bool AutoRun
        {
            // The value is stored before the registry is touched, and a registry failure is
            // swallowed in SetAutoRun, so the property can disagree with the registry.
            set { this.SetValue("AutoRun", value); SetAutoRun(value); }
            get { return (bool)GetValue("AutoRun");}
        }

        public bool MinToNotifyIcon
        {
            set { this.SetValue("MinToNotifyIcon", value); }
            get { return (bool)GetValue("MinToNotifyIcon"); }
        }

        public string DownLoadPath
        {
            set { downLoadPath = value; this.SetValue("DownLoadPath", value); }
            // Creates the folder on read when it is missing. Failures are ignored and the path is
            // returned anyway, so callers may get a folder that does not exist.
            get 
            {
                try
                {
                    if (!string.IsNullOrEmpty(downLoadPath))
                    {
                        if (!Directory.Exists(downLoadPath))
                        {
                            Directory.CreateDirectory(downLoadPath);
                        }
                    }
                }
                catch { }
                return downLoadPath; 
            }
        }

        public bool ShowNotifyWindow
        {
            set { this.SetValue("ShowNotifyWindow", value); }
            get { return (bool)GetValue("ShowNotifyWindow"); }
        }

        public bool ShowWinget
        {
            set { this.SetValue("ShowWinget", value); }
            get { return (bool)GetValue("ShowWinget"); }
        }
        #endregion

        #region Fild
        private string settingPath = string.Empty;
        private string downLoadPath = string.Empty;
        #endregion

        #region Methods
        public SettingsViewModel() 
        {
            // Defaults to the application's document folder until a loaded setting replaces it.
            downLoadPath = DirectoryHelper.ApplicationDocument;
            settingPath = Path.Combine(DirectoryHelper.ApplicationData,"Settings");

            this.ShowWinget = true;
            this.ShowNotifyWindow = true;
            this.MinToNotifyIcon = true;
            // Assigning this writes the Run registry entry on every construction, even when the
            // loaded file later sets it back to false.
            this.AutoRun = true;

            LoadSetting();
        }

        public void SaveSetting()
        {
            lock (locker)
            {
                try
                {
                    var json = new JObject();
                    // Every public property is saved, so adding one adds a key automatically; its
                    // type must round-trip through ToString and Convert.ChangeType.
                    var properties = GetType().GetProperties();
                    if (properties != null && properties.Length > 0)
                    {
                        foreach (var pro in properties)
                        {
                            // Values are stored as strings, for example true becomes "True". A
                            // null value makes ToString throw, the catch swallows it, and nothing
                            // is written.
                            json.Add(pro.Name, pro.GetValue(this, null).ToString());
                        }
                    }

                    var content = CryptogramHelper.DES_Encrypt(json.ToString());
                    File.WriteAllText(settingPath, content);
                }
                catch 
                { 
                
                }
            }
        }

        public void LoadSetting()
        {
            lock (locker)
            {
                try
                {
                    if (File.Exists(settingPath))
                    {
                        var text = File.ReadAllText(settingPath);
                        var json = CryptogramHelper.DES_Decrypt(text);
                        
                        var dic = JObject.Parse(json);
                        var properties = GetType().GetProperties();
                        if (properties != null && properties.Length > 0)
                        {
                            foreach (var pro in properties)
                            {
                                // Only keys present in the file are applied; missing ones keep
                                // their defaults. Each value goes through the property setter, so
                                // a stored AutoRun of "False" becomes false and also removes the
                                // registry entry.
                                if (dic[pro.Name] != null)
                                {
                                    var value = ((JValue)dic[pro.Name]).Value.ToString();
                                    pro.SetValue(this, Convert.ChangeType(value, pro.PropertyType), null);
                                }
                            }
                        }
 
                    }
                    else
                    {
                        // No settings file yet: the Run entry is written again, matching the
                        // AutoRun default.
                        SetAutoRun(true);
                    }
                }
                catch {
                }
            }
        }
        #endregion

        #region Auto Run Start
        /// <summary>
        /// Static, so every instance shares one lock around reading and writing the settings file.
        /// </summary>
        private static object locker = new object();
        private void SetAutoRun(bool autoRun)
        {

            RegistryKey localMachine = Registry.CurrentUser;
            const string runName = "CyraDor";
            if (localMachine != null)
            {
                // Opens the Run key with only query and set-value rights; if the key cannot be
                // opened, nothing happens.
                RegistryKey rg = localMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run",
                    RegistryKeyPermissionCheck.ReadWriteSubTree,
                RegistryRights.QueryValues | RegistryRights.SetValue);

                if (rg != null)
                {
                    try
                    {
                        if (autoRun)
                        {
                            // The path is quoted so it still runs when the folder has spaces, for
                            // example "C:\Program Files\App\CyraDor.exe" with the quotes.
                            string path = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"CyraDor.exe") + "\"";
                            rg.SetValue(runName, path);
                        }
                        else
                        {
                            object registValue = rg.GetValue(runName);
                            // Deletes only when the value exists, since DeleteValue throws for a
                            // missing name.
                            if (registValue != null)
                            {
                                rg.DeleteValue(runName);
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                        rg.Close();
                    }
                }
            }
        }
        #endregion

    }
}
