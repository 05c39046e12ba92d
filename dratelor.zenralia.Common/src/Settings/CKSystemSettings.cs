/*
 * Holds the settings of one system: two numeric ids, a name, a transfer path, a global import
 * flag, and default and custom mapping lists. The scalar setters and the CustomMappings setter
 * raise PropertyChanged with the property name. The DefaultMappings setter raises nothing, and
 * neither does adding items to or removing them from either list.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace dratelor.zenralia.Common.Settings
{
  public class CKSystemSettings : INotifyPropertyChanged 
  {
    public event PropertyChangedEventHandler PropertyChanged;
    #region Property DratelorSystemId
    private int _dratelorSystemId;
    public int DratelorSystemId
    {
      get { return _dratelorSystemId; }
      set
      {
        _dratelorSystemId = value;
        if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("DratelorSystemId")); }
      }
    }
    #endregion

    #region Property ZenraliaSystemId
    private int _zenraliaSystemId;
    public int ZenraliaSystemId
    {
      get { return _zenraliaSystemId; }
      set
      {
        _zenraliaSystemId = value;
        if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("ZenraliaSystemId")); }
      }
    }
    #endregion

    #region Property SystemName
    private string _systemName;
    public string SystemName
    {
      get { return _systemName; }
      set
      {
        _systemName = value;
        if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("SystemName")); }
      }
    }
    #endregion

    #region Property TransferPath
    private string _transferPath;
    public string TransferPath
    {
      get { return _transferPath; }
      set
      {
        _transferPath = value;
        if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("TransferPath")); }
      }
    }
    #endregion
    #region Property GlobalImport
            private bool _globalImport;
    public bool GlobalImport
    {
            get { return _globalImport; }
            set
            {
                _globalImport = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("GlobalImport")); }
            }
        }
    #endregion

    #region Property DefaultMappings
    /// <summary>
    /// Both lists start empty rather than null, so callers can add items without creating a list
    /// first; a setter can still store null.
    /// </summary>
    private List<CKImportMapping> _defaultMappings = new List<CKImportMapping>();
    public List<CKImportMapping> DefaultMappings
    {
      get { return _defaultMappings; }
      set { _defaultMappings = value; }
    }
    #endregion

    #region Property CustomMappings
    private List<CKImportMapping> _customMappings = new List<CKImportMapping>();
    public List<CKImportMapping> CustomMappings
    {
      get { return _customMappings; }
      // Listeners get the notification only after the new list is stored, so reading
      // CustomMappings inside a handler returns the new list.
      set { _customMappings = value;
      if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("CustomMappings")); }
    }
  }
    #endregion
    public override string ToString()
    {
      // Returns SystemName when it is set, giving each system a readable label wherever the object
      // is shown as text. A null or empty name falls back to a fixed label.
      if (!string.IsNullOrEmpty(SystemName))
        return SystemName;
      else
        return "CK System Settings";
        }
  }
}
