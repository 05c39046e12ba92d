/*
 * Defines what every wizard page reports to the wizard: a display name, validity, whether it is
 * shown, which kind of page it is, and which buttons appear with which text. Each page holds the
 * ClientBA it was built with and a current-page flag.
 */
using GalaSoft.MvvmLight;

namespace cyravik.Client.Setup.UI.ViewModel
{
  public abstract class InstallationWizardPageViewModelBase : ViewModelBase
  {
    public abstract string DisplayName { get; }

    public abstract bool IsValid();

    private readonly ClientBA _bootstrapperApp;
    private bool _isCurrentPage;

    public abstract bool ShowPage { get; }

    public abstract bool IsInstallPage { get; }
    public abstract bool IsProgressPage { get;}
    public abstract bool IsModifyPage { get; }
    public abstract bool IsOptionsPage { get; }

    public abstract bool ShowPreviousButton { get; }
    public abstract bool ShowNextButton { get; }
    public abstract bool ShowCancelButton { get; }

    public abstract string NextButtonText { get; }
    public abstract string PreviousButtonText { get; }
    public abstract string CancelButtonText { get; }

    protected InstallationWizardPageViewModelBase(ClientBA bootstrapperApp)
    {
      _bootstrapperApp = bootstrapperApp;
    }

    public ClientBA BootstrapperApp
    {
      get { return _bootstrapperApp; }
    }

    public bool IsCurrentPage
    {
      get { return _isCurrentPage; }
      set
      {
        // Equal values return early, so IsCurrentPage is announced only on a real change.
        if (value == _isCurrentPage) return;
        _isCurrentPage = value;
        RaisePropertyChanged("IsCurrentPage");
      }
    }

  }
}
