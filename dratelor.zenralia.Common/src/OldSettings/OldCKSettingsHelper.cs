/*
 * Reads the legacy settings file as plain, unencrypted XML and returns a copy that
 * CloneAndReplaceSettings rebuilds on top of freshly loaded defaults. A missing file throws an
 * ApplicationException with a German message.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace dratelor.zenralia.Common.OldSettings
{
  public class OldCKSettingsHelper
  {
    public static clsSettings ReadSettings(string settingsFile)
    {
      clsSettings settings = null;
      if (File.Exists(settingsFile))
      {
        XmlSerializer serializer = new XmlSerializer(typeof(clsSettings));
        // FileShare.ReadWrite lets the file open while another process holds it open for writing.
        using (FileStream fsr = new FileStream(settingsFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
          clsSettings oldSettings = serializer.Deserialize(fsr) as clsSettings;
          settings = oldSettings.CloneAndReplaceSettings();
        }
      }
      else
      {
        throw new System.ApplicationException("CK Dispatcher: Einstellungen nicht gefunden! Bitte konfigurieren Sie die CK-Schnittstelle vor dem ersten Starten!");
      }
      return settings;
    }
  }
}
