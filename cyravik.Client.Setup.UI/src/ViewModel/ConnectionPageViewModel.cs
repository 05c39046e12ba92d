/*
 * Backs the connection page of the setup wizard, keeping a server address in step with the
 * bootstrapper view model and testing it through a dvConnectionChecker. A change to host, SSL flag
 * or port starts a check. The checker reports the URL under test through ConnectionCheckStarted
 * and the result through ConnectionStateChanged, and these two handlers set IsValidSuggestion and
 * IsValidConnection. Server URL, system alias and single sign-on flow both ways: the setters push
 * values into BootstrapperApp.ViewModel, and its PropertyChanged handler pulls changes back,
 * guarded by equality tests. SuggestionCommand becomes usable once a check succeeds, and it copies
 * the host and path of the tested URL into ServerHost.
 */
using System;
using System.ComponentModel;
using cyravik.Client.Setup.UI.Properties;
using GalaSoft.MvvmLight.Command;

namespace cyravik.Client.Setup.UI.ViewModel
{
  using Resources = cyravik.Client.Setup.UI.Properties.Resources;

  public class ConnectionPageViewModel : InstallationWizardPageViewModelBase
  {
    /// <summary>
    /// Shared by every setter that starts a check; its result event is handled through
    /// ClientBA.BootstrapperDispatcher before any page state is touched.
    /// </summary>
    private dvConnectionChecker _conChecker;
    private string _serverUrl;
    private string _serverHost;
    private string _serverSystemAlias;
    private bool _serverSingleSignOn;
    private bool _serverSSL;
    private int _serverPort;
    /// <summary>
    /// Set only when the checker reports success and the URL built from the current host, SSL flag
    /// and port matches ServerUrl, or when the suggestion is accepted.
    /// </summary>
    private bool _isValidConnection = false;
    /// <summary>
    /// Set once any check succeeds; it is the CanExecute predicate of SuggestionCommand.
    /// </summary>
    private bool _isValidSuggestion = false;
    private RelayCommand suggestionCommand;

    public ConnectionPageViewModel(ClientBA bootstrapperApp): base(bootstrapperApp)
    {
      _conChecker = new dvConnectionChecker();
      _conChecker.ConnectionStateChanged += _conChecker_ConnectionStateChanged;
      _conChecker.ConnectionCheckStarted += _conChecker_ConnectionCheckStarted;
      // The page subscribes to the bootstrapper view model, so values changed there reach its own
      // fields through ViewModel_PropertyChanged.
      BootstrapperApp.ViewModel.PropertyChanged += ViewModel_PropertyChanged;
    }


    void _conChecker_ConnectionCheckStarted(object sender, ConnectionCheckStartedEventArgs e)
    {
      // Both flags are cleared at the start of each check, and ServerUrl takes the address the
      // checker is about to test, which the result handler later compares against.
      IsValidConnection = false;
      IsValidSuggestion = false;
      ServerUrl = e.ServerUrl;
    }

    void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "ServerUrl")
      {
        // The case-insensitive comparison skips values this page already holds, which ends the
        // round trip when the value came from this page's own ServerUrl setter.
        if (ServerUrl == null || !ServerUrl.Equals(BootstrapperApp.ViewModel.ServerUrl, StringComparison.CurrentCultureIgnoreCase))
        {
          // The full URL becomes the host, and setting ServerHost starts a check with the old port
          // and SSL flag; the assignments below start further checks if either of them differs.
          ServerHost = BootstrapperApp.ViewModel.ServerUrl;
          if (!String.IsNullOrEmpty(BootstrapperApp.ViewModel.ServerUrl))
          {
            // UriBuilder assumes http when no scheme is given: a value with scheme https and port
            // 8443 gives port 8443 and SSL on, while a bare host name gives port 80 and SSL off.
            UriBuilder bt = new UriBuilder(BootstrapperApp.ViewModel.ServerUrl);
            ServerPort = bt.Port;
            ServerSSL = bt.Scheme.Equals("https");

          }
        }
      }
      if (e.PropertyName == "ServerSystemAlias")
      {
        if (ServerSystemAlias == null || !ServerSystemAlias.Equals(BootstrapperApp.ViewModel.ServerSystemAlias, StringComparison.CurrentCultureIgnoreCase))
        {
          ServerSystemAlias = BootstrapperApp.ViewModel.ServerSystemAlias;
        }
      }
      if (e.PropertyName == "ServerSystemAliasSingleSignOn")
      {
        if (ServerSingleSignOn != BootstrapperApp.ViewModel.ServerSystemAliasSingleSignOn)
        {
          ServerSingleSignOn = BootstrapperApp.ViewModel.ServerSystemAliasSingleSignOn;
        }
      }

    }

    void _conChecker_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
    {
      // Page state and the command refresh are changed through the bootstrapper dispatcher rather
      // than on the thread that raised the event.
      ClientBA.BootstrapperDispatcher.Invoke(new Action(
        () =>
        {
          if (e.Connected)
          {
              // Any successful check allows the suggestion; a failed one leaves both flags as
              // ConnectionCheckStarted cleared them.
              IsValidSuggestion = true;
              if (suggestionCommand != null) suggestionCommand.RaiseCanExecuteChanged();

              // The connection counts as valid only if the URL guessed from the current host, SSL
              // flag and port equals ServerUrl, the address the check started with, compared
              // ordinally.
              if (_conChecker.guessUrl(ServerHost, null, ServerSSL, ServerPort).Equals(ServerUrl))
              {
                IsValidConnection = true;
              }
          }
        }
        ));
    }

    public override string DisplayName
    {
      get { return Resources.PageDisplayName_Welcome; }
    }

    public override bool IsValid()
    {
      return true;
    }

    public override bool ShowPage
    {
      get { return true; }
    }

    public override bool IsInstallPage { get { return false; } }
    public override bool IsOptionsPage { get { return false; } }
    public override bool IsModifyPage { get { return true; } }
    public override bool IsProgressPage { get { return false; } }

    public override bool ShowPreviousButton
    {
      get { return true; }
    }

    public override bool ShowNextButton
    {
      get { return true; }
    }

    public override bool ShowCancelButton
    {
      get { return true; }
    }

    public override string NextButtonText
    {
      get { return Resources.InstallationWizardView_Button_MoveNext; }
    }

    public override string PreviousButtonText
    {
      get { return Resources.InstallationWizardView_Button_MovePrevious; }
    }

    public override string CancelButtonText
    {
      get
      {

        // Finish appears only after the bundle was applied; failed and every other state show
        // Cancel.
        if (BootstrapperApp.ViewModel.State == InstallationState.Applied)
        {
          return Resources.InstallationWizardView_Button_Finish;
        }
        if (BootstrapperApp.ViewModel.State == InstallationState.Failed)
        {
          return Resources.InstallationWizardView_Button_Cancel;
        }

        return Resources.InstallationWizardView_Button_Cancel;
      }
    }

    public String ServerUrl
    {
      get { 
        return _serverUrl; 
      }
      set {
        // The comparison is ordinal and case-sensitive; only a changed value is pushed to the
        // bootstrapper view model and announced.
        if(_serverUrl == null || !_serverUrl.Equals(value))
        {
          _serverUrl = value;
          BootstrapperApp.ViewModel.ServerUrl = value;
          RaisePropertyChanged("ServerUrl");
        }
        
        // Scheme and port are worked out again on every set, even when the URL is unchanged. The
        // backing fields are written directly, so unlike the ServerSSL and ServerPort setters no
        // new check starts.
        UriBuilder bt = new UriBuilder(_serverUrl);
        if(ServerSSL != bt.Scheme.Equals("https"))
        {
          _serverSSL = bt.Scheme.Equals("https");
          RaisePropertyChanged("ServerSSL");
        }
        if(!ServerPort.Equals(bt.Port))
        {
          _serverPort = bt.Port;
          RaisePropertyChanged("ServerPort");
        }
      }
    }

    public String ServerHost
    {
      get
      {
        return _serverHost;
      }
      set
      {
        if (_serverHost == null || !_serverHost.Equals(value))
        {
            // A check starts for each new host except when the old host is "https" and the new one
            // "http", compared without case; the host is stored either way.
            if(!(_serverHost != null && value != null && _serverHost.Equals("https", StringComparison.CurrentCultureIgnoreCase) && value.Equals("http", StringComparison.CurrentCultureIgnoreCase)))
                _conChecker.CheckUrl(value, ServerSSL, ServerPort);
          _serverHost = value;
          RaisePropertyChanged("ServerHost");
        }
      }
    }

    public String ServerSystemAlias
    {
      get
      {
        return _serverSystemAlias;
      }
      set
      {
          _serverSystemAlias = value;
          BootstrapperApp.ViewModel.ServerSystemAlias = value;
          RaisePropertyChanged("ServerSystemAlias");
      }
    }

    public bool ServerSingleSignOn
    {
      get
      {
        return _serverSingleSignOn;
      }
      set
      {
          _serverSingleSignOn = value;
          BootstrapperApp.ViewModel.ServerSystemAliasSingleSignOn = value;
          // The event is raised under the property name ServerSingleSignOn.
          RaisePropertyChanged("ServerSingleSignOn");
      }
    }


    public bool ServerSSL
    {
      get
      {
        return _serverSSL;
      }
      set
      {
        // Only a real change starts a new check, using the stored host and port with the new flag.
        if (_serverSSL != value)
        {
          _serverSSL = value;
          _conChecker.CheckUrl(ServerHost, _serverSSL, ServerPort);
          RaisePropertyChanged("ServerSSL");
        }
      }
    }

    public Int32 ServerPort
    {
      get { 
        // An unset port of 0 reads as 443 and is stored, so a check started before any URL is
        // parsed uses 443.
        if(_serverPort == 0)
        {
          _serverPort = 443;
        }
        return _serverPort; 
      }
      set
      {
        // Only a real change starts a new check, using the stored host and SSL flag with the new
        // port.
        if (_serverPort != value)
        {
          _serverPort = value;
          _conChecker.CheckUrl(ServerHost, ServerSSL, _serverPort);
          RaisePropertyChanged("ServerPort");
        }
      }
    }

    public bool IsValidConnection
    {
      get
      {
        return _isValidConnection;
      }
      set
      {
        _isValidConnection = value;
        // IsInvalidConnection is derived from the same field, so its notification goes out with
        // each set.
        RaisePropertyChanged("IsValidConnection");
        RaisePropertyChanged("IsInvalidConnection");
      }
    }

    public bool IsValidSuggestion
    {
      get
      {
        return _isValidSuggestion;
      }
      set
      {
        // Raising here does not refresh SuggestionCommand; the result handler calls
        // RaiseCanExecuteChanged itself.
        _isValidSuggestion = value;
        RaisePropertyChanged("IsValidSuggestion");
      }
    }

    public bool IsInvalidConnection
    {
      get
      {
        return !_isValidConnection;
      }
    }

    public RelayCommand SuggestionCommand
    {
      get
      {
        // The command is created on first read; until then the result handler has no command to
        // refresh.
        if (suggestionCommand == null)
        {
          suggestionCommand = new RelayCommand(() =>
          {
            // Parses the stored URL rather than ServerHost: a host "h" with path
            // "/app/services/web" gives "h/app/services/web", which the suffix cut below turns
            // into "h/app".
            UriBuilder bt = new UriBuilder(_serverUrl);
            if (!ServerHost.Equals(bt.Host + bt.Path))
            {
              // The field is written directly, so no new check starts; the page is then marked
              // valid without one.
              _serverHost = bt.Host + bt.Path;

              if(_serverHost.EndsWith("/services/web"))
              {
                _serverHost = _serverHost.Substring(0, _serverHost.IndexOf("/services/web"));
              }

              IsValidConnection = true;
              RaisePropertyChanged("ServerHost");
            }
          }, () => IsValidSuggestion);
        }
        return suggestionCommand;
      }
    }
  }
}
