/*
 * Describes one import mapping: a TemplateId with DocType and DocumentType strings, three folder
 * level strings, a folder type, a description and an on/off flag. Each setter stores the value and
 * then raises PropertyChanged with the property's name, even when the value is unchanged, so
 * listeners such as bindings see every assignment. Lists of this class are deserialized from XML
 * by the settings code.
 */
using System;
using System.ComponentModel;

namespace dratelor.zenralia.Common.Settings
{
  [Serializable()]
  public class CKImportMapping : INotifyPropertyChanged
  {
    /// <summary>
    /// Null until something subscribes, and each setter checks it before raising. As a result,
    /// assignments on a freshly deserialized object notify nobody.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Template-Id der Vorlage in Cyravik
    /// </summary>
    #region Property TemplateId
    private int _templateId;
    /// <summary>
    /// The merge code in SettingsHelper and clsSettings matches mappings by this id alone.
    /// </summary>
    public int TemplateId
    {
      get { return _templateId; }
      set
      {
        _templateId = value;
        if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("TemplateId")); }
      }
    }
    #endregion
    /// <summary>
    /// DocType in der Praxissoftware
    /// </summary>
    #region Property DocType
    private string _docType;
    public string DocType
    {
      get { return _docType; }
      set
      {
        _docType = value;
        if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("DocType")); }
      }
    }
    #endregion

    #region Property FolderLevel1
    private string _folderLevel1;
    public string FolderLevel1
    {
      get { return _folderLevel1; }
      set
      {
        _folderLevel1 = value;
        if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("FolderLevel1")); }
      }
    }
    #endregion

    #region Property FolderLevel2
    private string _folderLevel2;
    public string FolderLevel2
    {
      get { return _folderLevel2; }
      set
      {
        _folderLevel2 = value;
        if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("FolderLevel2")); }
      }
    }
    #endregion

    #region Property FolderLevel3
    private string _folderLevel3;
    public string FolderLevel3
    {
      get { return _folderLevel3; }
      set
      {
        _folderLevel3 = value;
        if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("FolderLevel3")); }
      }
    }
    #endregion

    #region Property FolderType
    private string _folderType;
    public string FolderType
    {
      get { return _folderType; }
      set
      {
        _folderType = value;
        if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("FolderType")); }
      }
    }
    #endregion

    #region Property DocumentType
    private string _documentType;
    public string DocumentType
    {
      get { return _documentType; }
      set
      {
        _documentType = value;
        if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("DocumentType")); }
      }
    }
    #endregion

    #region Property Description
    private string _description;
    public string Description
    {
      get { return _description; }
      set
      {
        _description = value;
        if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("Description")); }
      }
    }
    #endregion
    #region Property Activated
    /// <summary>
    /// Defaults to true, so a mapping whose XML has no Activated element is active. It is the only
    /// value the merge code copies from stored mappings into the defaults.
    /// </summary>
    private bool _activated = true;
    public bool Activated
    {
      get { return _activated; }
      set
      {
        _activated = value;
        if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("Activated")); }
      }
    }
    #endregion
  }
}
