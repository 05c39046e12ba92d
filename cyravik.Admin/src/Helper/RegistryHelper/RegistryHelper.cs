/*
 * Reads and writes values under one registry key, which by default is
 * HKEY_LOCAL_MACHINE\SOFTWARE\<brand name>\<entry assembly name>; both the root and the subkey
 * path can be changed on each instance. Every method opens the subkey again on each call, and no
 * handle is kept between calls. Read and Write upper-case the value name, so values written here
 * are found again by Read. Errors caught inside the try blocks are logged and returned as null,
 * false or 0 instead of being thrown.
 */
using Microsoft.Win32;
using System;
using log4net;
using cyravik.Branding;
using System.Reflection;

namespace cyravik.Admin.Helper.RegistryHelper
{
    public class RegistryHelper
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Admin.Helper.RegistryHelper");

        private bool showError = false;
        public bool ShowError
        {
            get
            {
                return showError;
            }
            set
            {
                showError = value;
            }
        }

        /// <summary>
        /// The path is built when the instance is created, from the current brand profile and the
        /// entry assembly's name; a non-empty constructor argument replaces it.
        /// </summary>
        private string subKey = $"SOFTWARE\\{BrandManager.CurrentProfile.BrandName}\\{Assembly.GetEntryAssembly().GetName().Name}";
        public string SubKey
        {
            get
            {
                return subKey;
            }
            set
            {
                subKey = value;
            }
        }

        /// <summary>
        /// Set a different root before calling any method to work outside HKEY_LOCAL_MACHINE.
        /// </summary>
        private RegistryKey baseRegistryKey = Registry.LocalMachine;
        public RegistryKey BaseRegistryKey
        {
            get
            {
                return baseRegistryKey;
            }
            set
            {
                baseRegistryKey = value;
            }
        }

        /// <summary>
        /// A null or empty defaultKey keeps the computed default path.
        /// </summary>
        public RegistryHelper(string defaultKey = "")
        {
            if (!string.IsNullOrEmpty(defaultKey))
            {
                SubKey = defaultKey;
            }
        }

        public string Read(string KeyName)
        {
            RegistryKey rk = baseRegistryKey;
            // The key is opened read-only, and a missing subkey yields null rather than being
            // created.
            RegistryKey sk1 = rk.OpenSubKey(subKey);

            if (sk1 == null)
            {
                return null;
            }
            else
            {
                try
                {
                    // A missing value gives null through the cast; a stored value that is not a
                    // string, such as a DWORD, makes the cast throw, and the catch then returns
                    // null.
                    return (string)sk1.GetValue(KeyName.ToUpper());
                }
                catch (Exception e)
                {
                    _log.Error("Registry:Reading" + KeyName.ToUpper(), e);
                    return null;
                }
            }
        }

        public bool Write(string KeyName, object Value)
        {
            try
            {
                RegistryKey rk = baseRegistryKey;
                // CreateSubKey opens the key writable and creates it, with any missing parents,
                // when it is absent.
                RegistryKey sk1 = rk.CreateSubKey(subKey);

                // The name is stored upper-cased, matching the lookup in Read.
                sk1.SetValue(KeyName.ToUpper(), Value);

                return true;
            }
            catch (Exception e)
            {
                _log.Error("Registry:Writing" + KeyName.ToUpper(), e);
                return false;
            }
        }

        public bool DeleteKey(string KeyName)
        {
            try
            {
                RegistryKey rk = baseRegistryKey;
                // CreateSubKey is used because DeleteValue needs a writable key; it also creates
                // the subkey when it is absent. DeleteValue throws when the value does not exist,
                // so the method then returns false.
                RegistryKey sk1 = rk.CreateSubKey(subKey);
                if (sk1 == null) return true;
                else sk1.DeleteValue(KeyName);

                return true;
            }
            catch (Exception e)
            {
                _log.Error("Registry:Deleting keys of " + subKey, e);
                return false;
            }
        }

        public bool DeleteSubKeyTree()
        {
            try
            {
                RegistryKey rk = baseRegistryKey;
                RegistryKey sk1 = rk.OpenSubKey(subKey);
                // The subkey and all of its children are removed only when the subkey exists, so a
                // missing key still counts as success.
                if (sk1 != null) rk.DeleteSubKeyTree(subKey);
                return true;
            }
            catch (Exception e)
            {
                _log.Error("Registry:Deleting keys of " + subKey, e);
                return false;
            }
        }

        public int SubKeyCount()
        {
            try
            {
                RegistryKey rk = baseRegistryKey;
                RegistryKey sk1 = rk.OpenSubKey(subKey);
                // Only direct child keys are counted; a missing subkey returns 0, the same as a
                // failure.
                if (sk1 != null) return sk1.SubKeyCount;
                else return 0;
            }
            catch (Exception e)
            {
                _log.Error("Registry:Retriving keys of " + subKey, e);
                return 0;
            }
        }

        public int ValueCount()
        {
            try
            {
                RegistryKey rk = baseRegistryKey;
                RegistryKey sk1 = rk.OpenSubKey(subKey);
                // This counts the named values in the subkey itself, not those in its children.
                if (sk1 != null) return sk1.ValueCount;
                else return 0;
            }
            catch (Exception e)
            {
                _log.Error("Registry:Retriving keys of " + subKey, e);
                return 0;
            }
        }
    }
}
