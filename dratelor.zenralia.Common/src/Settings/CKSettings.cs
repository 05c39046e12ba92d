/*
 * Holds connection and behaviour settings as plain read-write properties. Each property is backed
 * by a private field with a default value, so a new instance works before anything is assigned. No
 * setter validates its input, so null or empty strings are stored as given.
 */
using System.Collections.Generic;

namespace dratelor.zenralia.Common.Settings
{
  public class CKSettings
  {
    #region Property ServerUrl
    /// <summary>
    /// Defaults to a local-machine address until ServerUrl is set.
    /// </summary>
    private string _serverUrl = "https://localhost/server/services";
    public string ServerUrl
    {
      get { return _serverUrl; }
      set { _serverUrl = value; }
    }
    #endregion

    #region Property CKDbInstance
    private string _ckDbInstance = @".\CKTWHEALTH";
    public string CKDbInstance
    {
      get { return _ckDbInstance; }
      set { _ckDbInstance = value; }
    }
    #endregion
    #region Property CKDbName
    private string _ckDbName = "DentalDB";
    public string CKDbName
    {
      get { return _ckDbName; }
      set { _ckDbName = value; }
    }
    #endregion
    #region Property CKDbUser
    private string _ckDbUser = "ckpu";
    public string CKDbUser
    {
      get { return _ckDbUser; }
      set { _ckDbUser = value; }
    }
    #endregion
    #region Property CKDbPassword
    /// <summary>
    /// The getter returns exactly what was stored; nothing in this class masks or encrypts it.
    /// </summary>
    private string _ckDbPassword = "<password>";
    public string CKDbPassword
    {
      get { return _ckDbPassword; }
      set { _ckDbPassword = value; }
    }
    #endregion
    #region Property CKDbInstitutionPassword
    private string _ckDbInstitutionPassword = "<CK_DB_INSTITUTION_PASSWORD>";
    public string CKDbInstitutionPassword
    {
      get { return _ckDbInstitutionPassword; }
      set { _ckDbInstitutionPassword = value; }
    }
    #endregion

    #region Property CKDeactivatePostbuch
    /// <summary>
    /// Defaults to false, so the flag has an effect only after a caller sets it to true.
    /// </summary>
    private bool __ckDeactivatePostbuch = false;
    public bool CKDeactivatePostbuch
    {
      get { return __ckDeactivatePostbuch; }
      set { __ckDeactivatePostbuch = value; }
    }
    #endregion

    #region Property GlobalBarcodeImport
    private bool _globalBarcodeImport = false;
    /// <summary>
    /// Umstellung nach Update. Zentrale Centardoku fokussiert auch für Praxis 99.
    /// </summary>
    public bool GlobalBarcodeImport
    {
      get { return _globalBarcodeImport; }
      set { _globalBarcodeImport = value; }
    }
    #endregion

    #region Property SystemSettings
    /// <summary>
    /// Starts as null rather than an empty list, so callers must check for null before iterating or
    /// adding. The setter keeps the caller's list reference, so later edits to that list show
    /// through this property.
    /// </summary>
    private List<CKSystemSettings> _systemSettings = null;
    public List<CKSystemSettings> SystemSettings
    {
      get { return _systemSettings; }
      set { _systemSettings = value; }
    }
    #endregion
  }
}
