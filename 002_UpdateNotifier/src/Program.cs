namespace UpdateNotifier
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using Microsoft.Win32;

    /// <summary>
    /// 64bit registry, before (full with info) 
    /// HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Notifier\Panel Configuration Tool
    /// x64 after update to 3.23.._____
    ///         (branding data, language data)
    /// HKEY_LOCAL_MACHINE\SOFTWARE\Notifier
    ///         path and name of installation folder
    /// </summary>
    internal class Program
    {
        private const string Notifier32BitKey = @"SOFTWARE\Notifier\Panel Configuration Tool";
        private const string Notifier64BitKey = @"SOFTWARE\WOW6432Node\Notifier\Panel Configuration Tool";
        /// <summary>
        /// Language64BitKey and Language32BitKey name the key holding the installation folder path
        /// and name.
        /// </summary>
        private const string Language64BitKey = @"SOFTWARE\WOW6432Node\Notifier";
        private const string Language32BitKey = @"SOFTWARE\Notifier";
        
        private static void Main()
        {
            // Move registry settings
            if(Environment.Is64BitOperatingSystem)
            {
                // Machine-wide settings are copied first, so the current user key normally exists
                // before the language value is written.
                Move64BitRegistry();
            }
            else
            {
                Move32BitRegistry();
            }

            // Set LanguageSettings
            CreateLanguageSettings();
        }

        private static void CreateLanguageSettings()
        {
            string cultureTwo = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            var culture = "English";
            // Any language other than these four, for example "it", falls back to English.
            switch (cultureTwo)
            {
                case "sv":
                    culture = "Swedish";
                    break;
                case "de":
                    culture = "Deutsch";
                    break;
                case "fr":
                    culture = "Français";
                    break;
                case "es":
                    culture = "Español";
                    break;
                case "en":
                default:
                    culture = "English";
                    break;
            }

            // The language is written only if the key already exists under the current user; it is
            // never created here, so on a first run with nothing copied, no language is stored.
            const string SubKey = Language32BitKey;
            RegistryKey settings = Registry.CurrentUser.OpenSubKey(SubKey, true);   // writeable = true
            if(settings != null)
            {
                settings.SetValue("Language", culture);
            }
        }

        /// <summary>
        /// On upgrade moving the registry settings
        /// from 32 bit application to 64 bit application 
        /// </summary>
        private static void Move32BitRegistry()
        {
            try 
            {
                RegistryKey software = Registry.LocalMachine.OpenSubKey(Notifier32BitKey);
                if (software != null)
                { 
                    CopyKeysAndSubKeys(software, Notifier32BitKey);
                }
            }
            catch (ArgumentNullException ex)
            {
                Console.WriteLine(ex.Message.ToString(CultureInfo.InvariantCulture));
            }
            catch (System.Security.SecurityException ex)
            {
                Console.WriteLine(ex.Message.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// On upgrade moving the registry settings
        /// from 32 bit application to 64 bit application 
        /// </summary>
        private static void Move64BitRegistry()
        {
            // Only ArgumentNullException and SecurityException are reported; any other exception
            // from reading or writing ends the program before the language setting is stored.
            try
            {
                // On a 64-bit system this reads the WOW6432Node path, where machine-wide values
                // from the 32-bit installation are kept.
                RegistryKey software = Registry.LocalMachine.OpenSubKey(Notifier64BitKey);
                if (software != null)
                {
                    CopyKeysAndSubKeys(software, Notifier64BitKey);
                }
            }
            catch (ArgumentNullException ex)
            {
                Console.WriteLine(ex.Message.ToString(CultureInfo.InvariantCulture));
            }
            catch (System.Security.SecurityException ex)
            {
                Console.WriteLine(ex.Message.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Get Subkeys and Get Subkeys valuenames
        /// to CreateSubkey for current user
        /// </summary>
        /// <param name="value">Registrykey</param>
        /// <param name="baseKeyPath">This is to get base key path for the key</param>
        private static void CopyKeysAndSubKeys(RegistryKey value, string baseKeyPath)
        {
            // Only one level is copied: values of each direct subkey. Values held directly on the
            // base key, and anything nested deeper than one level, are not carried over.
            IEnumerable<string> subKeys = GetSubKeys(value);
            foreach (string key in subKeys)
            {
                // This reopens the child by its full path under LocalMachine, not relative to the
                // key passed in, so baseKeyPath must be the path that key was opened with.
                RegistryKey subKey = Registry.LocalMachine.OpenSubKey(Path.Combine(baseKeyPath, key));
                IEnumerable<string> subKeyValueNames = GetSubKeyValueNames(subKey);
                foreach (string valueName in subKeyValueNames)
                {
                    if(subKey != null)
                    {
                        // GetValue returns the stored object, so the registry value kind is
                        // inferred again by SetValue rather than copied from the source.
                        object newValue = subKey.GetValue(valueName);
                        CreateCurrentUserKey(key, valueName, newValue);
                    }
                }
            }
        }
        
        private static void CreateCurrentUserKey(string subKeyName, string valueName, object value)
        {
            // The destination is always the 32-bit key path under the current user, whichever
            // machine-wide key was the source, so both branches of Main write to the same user
            // location.
            string subKeyPath = Path.Combine(Notifier32BitKey, subKeyName);
            // CreateSubKey creates the key if it is missing; it is then reopened writeable before
            // the value is set.
            RegistryKey subKey = Registry.CurrentUser.CreateSubKey(subKeyPath);
            RegistryKey software = Registry.CurrentUser.OpenSubKey(subKeyPath, true);
            if(software != null)
            { 
                software.SetValue(valueName, value);
            }
        }

        /// <summary>
        /// Get Subkeys for RegistryKey, used by CopyKeysAndSubKeys.
        /// </summary>
        /// <param name="value">Registrykey</param>
        /// <returns>IEnumerable interface to CopyKeysAndSubKeys</returns>
        private static IEnumerable<string> GetSubKeys(RegistryKey value)
        {
            return value.GetSubKeyNames(); 
        }

        /// <summary>
        /// Get ValueNames for SubKey, used by CopyKeysAndSubKeys.
        /// </summary>
        /// <param name="value">Subkeys</param>
        /// <returns>IEnumerable interface to CopyKeysAndSubKeys</returns>
        private static IEnumerable<string> GetSubKeyValueNames(RegistryKey value)
        {
            return value.GetValueNames();
        }
    }
}
