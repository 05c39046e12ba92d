/*
 * Loads and saves the application settings as XML encrypted with the settings key of
 * SymmetricCryptoHelper, and reports changes to that file on disk. The path is held in a static
 * field, so every SettingsHelper in the process uses the path given to the most recent
 * constructor. A FileSystemWatcher raises ConfigurationChanged when the file is created or
 * written, including writes made by SaveSettings. ValidateDefaultMappings merges a stored mapping
 * list into the defaults embedded in the assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using dratelor.zenralia.Common.Settings;

namespace dratelor.zenralia.Common.Helper
{
  public class SettingsFileNotFoundException : Exception { }

  public class SettingsHelper
  {
    public const string ZENRALIA_USERNAME = "dratelor.zenralia";
    public const string ZENRALIA_USERPASSWORD = "<ZENRALIA_USER_PASSWORD>";
    private FileSystemWatcher _settingsFsw;

    #region SettingsFile
    private static string _settingsFile = null;
    #endregion

    public SettingsHelper(string settingsFile)
    {
      _settingsFile = settingsFile;
      DirectoryInfo dirInfo = new FileInfo(_settingsFile).Directory;
      // Watches only this file name in its folder. Changed and Created both end in
      // ConfigurationChanged, while renames and deletes have no handler.
      _settingsFsw = new FileSystemWatcher(dirInfo.FullName, Path.GetFileName(_settingsFile));
      _settingsFsw.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
      _settingsFsw.Changed += new FileSystemEventHandler(fsw_Changed);
      _settingsFsw.Created += new FileSystemEventHandler(fsw_Changed);
      _settingsFsw.EnableRaisingEvents = true;
    }

    private void fsw_Changed(object sender, FileSystemEventArgs e)
    {
      OnConfigurationChanged(new EventArgs());
    }

    public event EventHandler ConfigurationChanged;
    protected virtual void OnConfigurationChanged(EventArgs e)
    {
      if (ConfigurationChanged != null)
      {
        ConfigurationChanged(this, e);
      }
    }

    /// <summary>
    /// Reads the settings from the settings xml file.
    /// </summary>
    /// <returns>The CKSettings object when read correctly, otherwise an exception is thrown.</returns>
    public CKSettings ReadSettings()
    {
      CKSettings res = null;
      bool readCorrect = false;
      int tryCounter = 3;

      if (File.Exists(_settingsFile))
      {
        XmlSerializer serializer = new XmlSerializer(typeof(CKSettings));
        // Any exception while reading, decrypting or deserializing uses up one of three tries,
        // followed by a 500 ms pause. After three failures res is still null, and the method
        // throws SettingsFileNotFoundException even though the file exists.
        while (!readCorrect && tryCounter > 0)
        {
          try
          {
            // The file holds the hex ciphertext. The reader detects a byte order mark and
            // otherwise uses the system default encoding, which is the encoding SaveSettings
            // writes with.
            using (TextReader reader = new StreamReader(_settingsFile, System.Text.Encoding.Default, true))
            {
              string decryptedContent = reader.ReadToEnd();
              reader.Close();
              string encContent = SymmetricCryptoHelper.DecryptZenraliaSettings(decryptedContent);
              using (StringReader sr = new StringReader(encContent)) {
                res = serializer.Deserialize(sr) as CKSettings;
                sr.Close();
              }
              readCorrect = true;
            }
          }
          catch (Exception)
          {
            tryCounter--;
            System.Threading.Thread.Sleep(500);
          }
        }
      }
      else
      {
        throw new SettingsFileNotFoundException();
      }
      if (res == null)
      {
        throw new SettingsFileNotFoundException();
      }
      return res;
    }

    /// <summary>
    /// Saves the settings to the settings xml file.
    /// </summary>
    /// <param name="settings"></param>
    public void SaveSettings(CKSettings settings)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(CKSettings));
      StringBuilder sb = new StringBuilder();
      // Opening the writer with append set to false replaces the whole file with the new
      // ciphertext.
      using (TextWriter wrt = new StreamWriter(_settingsFile, false, System.Text.Encoding.Default))
      {
        using (StringWriter sw = new StringWriter(sb))
        {
          serializer.Serialize(sw, settings);
          sw.Close();
          wrt.Write(SymmetricCryptoHelper.EncryptZenraliaSettings(sb.ToString()));
          wrt.Close();
        }
      }
    }

    /// <summary>
    /// Validates the given configuration (which should contain the modified "activated" attribute) with the default configuration.
    /// This is for updating an already installed version.
    /// </summary>
    /// <param name="mappingsToValidate">The installed configuration</param>
    /// <returns>The updated configuration</returns>
    public List<CKImportMapping> ValidateDefaultMappings(List<CKImportMapping> mappingsToValidate)
    {
      // Keyed by TemplateId, so a later default with the same id replaces an earlier one. Only
      // Activated is taken from the installed list: installed ids absent from the defaults are
      // dropped, and defaults missing from the installed list keep their resource value. Example:
      // defaults 1, 2, 3 and installed 2 (inactive) and 9 give 1, 2 (inactive), 3.
      Dictionary<int, CKImportMapping> dict = new Dictionary<int, CKImportMapping>();

      foreach (CKImportMapping m in GetDefaultMappings())
      {
        dict[m.TemplateId] = m;
      }

      foreach (CKImportMapping m in mappingsToValidate)
      {
        if (dict.ContainsKey(m.TemplateId))
        {
          dict[m.TemplateId].Activated = m.Activated;
        }
      }

      return dict.Values.ToList();
    }
    
    /// <summary>
    /// Deserializes the default mappings from the embedded resource.
    /// </summary>
    /// <returns>List of default mappings</returns>
    public static List<CKImportMapping> GetDefaultMappings()
    {
      // Deserializes a fresh list on each call, so changes ValidateDefaultMappings makes to these
      // objects do not reach later calls.
      string contents = clsHelper.ReadTextFromResources("dratelor.zenralia.Common.Settings.CKImportDefaultMappings.xml");
      XmlSerializer serializer = new XmlSerializer(typeof(List<CKImportMapping>));
      using (StringReader sr = new StringReader(contents))
      {
        return serializer.Deserialize(sr) as List<CKImportMapping>;
      }
    }
  }
}
