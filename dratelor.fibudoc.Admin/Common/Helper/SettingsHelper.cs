using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using dratelor.fibudoc.Common.Settings;

namespace dratelor.fibudoc.Common.Helper
{
  public class SettingsFileNotFoundException : FileNotFoundException { }

  /// <summary>
  /// Reads and writes the fibu-doc settings file (dratelor.fibudoc.settings.xml) as XML and
  /// reports changes of the file through ConfigurationChanged.
  /// </summary>
  public class SettingsHelper
  {
    public const string FIBUDOC_USERPASSWORD = "<IMPORT_USER_PASSWORD>";
    private readonly string _settingsFile;
    private FileSystemWatcher _settingsFsw;

    public SettingsHelper(string settingsFile)
    {
      _settingsFile = settingsFile;
      DirectoryInfo dirInfo = new FileInfo(_settingsFile).Directory;
      // The watcher filters on this file's name alone. The settings file's directory must already
      // exist, or the constructor throws.
      _settingsFsw = new FileSystemWatcher(dirInfo.FullName, Path.GetFileName(_settingsFile));
      _settingsFsw.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
      _settingsFsw.Changed += new FileSystemEventHandler(fsw_Changed);
      // Created is wired as well, so a writer that deletes and re-creates the file is also
      // reported.
      _settingsFsw.Created += new FileSystemEventHandler(fsw_Changed);
      _settingsFsw.EnableRaisingEvents = true;
    }

    /// <summary>
    /// FileSystemWatcher raises this on a thread-pool thread, and often more than once per save, so
    /// ConfigurationChanged handlers run off the UI thread.
    /// </summary>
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

    public FibudocSettings ReadSettings()
    {
      if (!File.Exists(_settingsFile))
        throw new SettingsFileNotFoundException();

      XmlSerializer serializer = new XmlSerializer(typeof(FibudocSettings));
      // There are three attempts in all. The counter goes 2 and 1, and each of those waits 500 ms.
      // At 0 the filter is false and the exception propagates.
      int tryCounter = 3;
      while (true)
      {
        try
        {
          using (TextReader reader = new StreamReader(_settingsFile, Encoding.UTF8, true))
          {
            return serializer.Deserialize(reader) as FibudocSettings;
          }
        }
        catch (Exception) when (--tryCounter > 0)
        {
          // ConfigurationChanged fires while the writer may still hold or fill the file: read again shortly after.
          Thread.Sleep(500);
        }
      }
    }

    public void SaveSettings(FibudocSettings settings)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(FibudocSettings));
      using (TextWriter writer = new StreamWriter(_settingsFile, false, Encoding.UTF8))
      {
        serializer.Serialize(writer, settings);
      }
    }
  }
}
