/*
 * Backs the feature-selection page of the wizard. Four feature flags are read from and written
 * straight to the bootstrapper view model, so this page keeps none of that state itself. Whether
 * the page is shown depends on the detected install state and on whether an earlier version
 * exists, and its Next button carries the Install text.
 */
using cyravik.Client.Setup.UI.Properties;

namespace cyravik.Client.Setup.UI.ViewModel
{
  using Resources = cyravik.Client.Setup.UI.Properties.Resources;

  public class FeaturePageViewModel : InstallationWizardPageViewModelBase
  {
    public FeaturePageViewModel(ClientBA bootstrapperApp) : base(bootstrapperApp)
    {
    }

    public override string DisplayName
    {
      get { return Resources.PageDisplayName_Welcome; }
    }

    public override bool ShowPage
    {
      get { 
        // Shown when the product was detected as present, or when it is absent and no previous
        // version was found; an absent product with a previous version skips this page.
        return BootstrapperApp.ViewModel.State == InstallationState.DetectedPresent ||
          (BootstrapperApp.ViewModel.State == InstallationState.DetectedAbsent &&  BootstrapperApp.ViewModel.PreviousVersion == null ); 
      }
    }

    public override bool IsValid()
    {
      return true;
    }

    public override bool IsInstallPage { get { return true; } }
    public override bool IsProgressPage { get { return false; } }
    public override bool IsOptionsPage { get { return false; } }
    public override bool IsModifyPage { get { return true; } }

    public bool InstallFeatureOffice
    {
      // Each feature setter writes through to the bootstrapper view model and raises only this
      // page's property name; this class raises nothing when the value is changed directly on the
      // bootstrapper view model.
      get { return BootstrapperApp.ViewModel.InstallOptionOffice; }
      set
      {
        BootstrapperApp.ViewModel.InstallOptionOffice = value;
        RaisePropertyChanged("InstallFeatureOffice");
      }
    }

    public bool InstallFeatureOutlook
    {
      get { return BootstrapperApp.ViewModel.InstallOptionOutlook; }
      set
      {
        BootstrapperApp.ViewModel.InstallOptionOutlook = value;
        RaisePropertyChanged("InstallFeatureOutlook");
      }
    }

    public bool InstallFeaturePrinter
    {
      get { return BootstrapperApp.ViewModel.InstallOptionPrinter; }
      set
      {
        BootstrapperApp.ViewModel.InstallOptionPrinter = value;
        RaisePropertyChanged("InstallFeaturePrinter");
      }
    }

    public bool InstallFeatureAutoUpdate
    {
      get { return BootstrapperApp.ViewModel.InstallOptionAutoUpdate; }
      set
      {
        BootstrapperApp.ViewModel.InstallOptionAutoUpdate = value;
        RaisePropertyChanged("InstallFeatureAutoUpdate");
      }
    }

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
      // Next carries the Install text here, where the connection page uses MoveNext.
      get { return Resources.InstallationWizardView_Button_Install;  }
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
  }
}
