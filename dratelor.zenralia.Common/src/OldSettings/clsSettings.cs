/*
 * Holds the legacy settings as an XML-serializable object, with defaults for server, port,
 * database and transfer path that stay in place when the XML omits an element. DefaultMappings is
 * loaded from an embedded resource whenever an instance is created. CloneAndReplaceSettings
 * carries the stored values over into a new instance built on those defaults.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

using dratelor.zenralia.Common.Helper;
using dratelor.zenralia.Common.Settings;

namespace dratelor.zenralia.Common.OldSettings
{
  [Serializable()]
  public class clsSettings
  {
    #region DefaultMappings
    /// <summary>
    /// Runs for every instance, including those XmlSerializer creates, so the list always starts
    /// from the resource content.
    /// </summary>
    private List<CKImportMapping> _defaultMappings = GetDefaultMappings();
    public List<CKImportMapping> DefaultMappings
    {
      get { return _defaultMappings; }
    }

    private static List<CKImportMapping> GetDefaultMappings()
    {
      string contents = clsHelper.ReadTextFromResources("dratelor.zenralia.Common.OldSettings.CKImportDefaultMappings.xml");
      XmlSerializer serializer = new XmlSerializer(typeof(List<CKImportMapping>));
      using (StringReader sr = new StringReader(contents))
      {
        return serializer.Deserialize(sr) as List<CKImportMapping>;
      }      
    }
    #endregion

    #region CustomMappings
    private List<CKImportMapping> _customMappings = new List<CKImportMapping>();
    public List<CKImportMapping> CustomMappings
    {
      get { return _customMappings; }
      set { _customMappings = value; }
    }
    #endregion

    #region DrateLorServer
    private string _dratelorServer = "localhost";
    public string DrateLorServer
    {
      get { return _dratelorServer; }
      set { _dratelorServer = value; }
    }
    #endregion

    #region DrateLorPort
    private int _dratelorPort = 81;
    public int DrateLorPort
    {
      get { return _dratelorPort; }
      set { _dratelorPort = value; }
    }
    #endregion

    #region CKDbInstance
    private string _ckDbInstance = @".\CKTWHEALTH";
    public string CKDbInstance
    {
      get { return _ckDbInstance; }
      set { _ckDbInstance = value; }
    }
    #endregion

    #region CKDbName
    private string _ckDbName = "DentalDB";
    public string CKDbName
    {
      get { return _ckDbName; }
      set { _ckDbName = value; }
    }
    #endregion

    #region CKTransferPath
    private string _ckTransferPath = "C:\\Praxis-Upgrade\\Extras\\dratelor\\Transfer\\Mandant0";
    public string CKTransferPath
    {
      get { return _ckTransferPath; }
      set { _ckTransferPath = value; }
    }
    #endregion

    public clsSettings CloneAndReplaceSettings()
    {
      clsSettings newSettings = new clsSettings();
      //Also Custom Import Settings should be ported.
      if(DefaultMappings!=null && DefaultMappings.Count>0)
      {
        // Each stored mapping sets Activated on the first new default with the same TemplateId.
        // Entries are visited in list order, so with repeated ids the last one wins; ids unknown
        // to the defaults are skipped.
        foreach (var imp in DefaultMappings)
        {
          CKImportMapping defaultMapping = newSettings.DefaultMappings.Find(m => m.TemplateId == imp.TemplateId);
          if (defaultMapping != null)
            defaultMapping.Activated = imp.Activated;
        }
      }
      if (CustomMappings != null && CustomMappings.Count > 0)
      {
        foreach (var custom in CustomMappings)
          newSettings.CustomMappings.Add(custom);
      }
      // Copied from the fields, so the values read from the file replace the new instance's
      // defaults.
      newSettings.CKDbInstance = _ckDbInstance;
      newSettings.CKDbName = _ckDbName;
      newSettings.CKTransferPath = _ckTransferPath;
      newSettings.DrateLorPort = _dratelorPort;
      newSettings.DrateLorServer = _dratelorServer;
      return newSettings;
    }
  }
}
