/*
 * Backs the page offered when the product is already installed, giving repair, uninstall and
 * change actions. Each action is a lazily created RelayCommand that can run only while the
 * bootstrapper view model's state is DetectedPresent. Repair and uninstall pass a LaunchAction to
 * Plan, while change turns on modify mode and moves to the feature page. The page hides Previous
 * and Next, so besides these commands only Cancel leads away.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using GalaSoft.MvvmLight.Command;
using cyravik.Client.Setup.UI.Properties;

using cyravik.Branding;


namespace cyravik.Client.Setup.UI.ViewModel
{
  using Resources = cyravik.Client.Setup.UI.Properties.Resources;

  public class OptionsPageViewModel : InstallationWizardPageViewModelBase
  {
    private RelayCommand repairCommand;
    private RelayCommand uninstallCommand;
    private RelayCommand changeCommand;

    public OptionsPageViewModel(ClientBA bootstrapperApp) : base(bootstrapperApp)
    {
    }

    public string State
    {
      // Exposes the install state as its enum name.
      get { return BootstrapperApp.ViewModel.State.ToString(); }
    }

    public override bool ShowPage
    {
      get
      {
        return BootstrapperApp.ViewModel.State == InstallationState.DetectedPresent;
      }
    }

    public override string DisplayName
    {
      get { return Resources.PageDisplayName_Options; }
    }

    public string Text
    {
      get { return Resources.PageDescription_Options; }
    }

    public override bool IsValid()
    {
      return true;
    }

    public override bool IsInstallPage { get { return false; } }
    public override bool IsOptionsPage { get { return true; } }
    public override bool IsModifyPage { get { return false; } }
    public override bool IsProgressPage { get { return false; } }

    public RelayCommand RepairCommand
    {
      get
      {
        if (repairCommand == null)
        {
          // Plan receives LaunchAction.Repair; the predicate checks the state again on each
          // CanExecute call.
          repairCommand = new RelayCommand(() => BootstrapperApp.ViewModel.Plan(LaunchAction.Repair),
            () => BootstrapperApp.ViewModel.State == InstallationState.DetectedPresent);
        }
        return repairCommand;
      }
    }

    public bool RepairEnabled
    {
      // Read on demand from the command's predicate, whose lambda takes no argument, so passing
      // this does not change the result; this class raises no change notice for it.
      get { return RepairCommand.CanExecute(this); }
      
    }

    public RelayCommand UninstallCommand
    {
      get
      {
        if (uninstallCommand == null)
          uninstallCommand = new RelayCommand(() =>
          { BootstrapperApp.ViewModel.Plan(LaunchAction.Uninstall); },
            () => BootstrapperApp.ViewModel.State == InstallationState.DetectedPresent);
        return uninstallCommand;
      }
    }

    public bool UninstallEnabled
    {

      get { return UninstallCommand.CanExecute(this); }

    }

    public RelayCommand ChangeCommand
    {
      get
      {
        if (changeCommand == null)
          changeCommand = new RelayCommand(() =>
          {
            // ModifyEnabled is set before navigating, so the bootstrapper view model already holds
            // it when GotoFeaturePage runs.
            BootstrapperApp.ViewModel.ModifyEnabled = true;
            BootstrapperApp.ViewModel.WizardViewModel.GotoFeaturePage();
          }, 
            () => BootstrapperApp.ViewModel.State == InstallationState.DetectedPresent);
        return changeCommand;
      }
    }

   public bool ChangeEnabled
    {
      get { return ChangeCommand.CanExecute(this);}
    }

    public override bool ShowPreviousButton
    {
      // With no Previous or Next button, this page is left through its three commands or Cancel.
      get { return false; }
    }

    public override bool ShowNextButton
    {
      get { return false; }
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

    public string VersionText
    {
      get
      {
        return BootstrapperApp.ViewModel.Version.ToString();
      }
    }

    public string OptionHeader
    {
      // Fills the header resource's format placeholder with the product name of the current brand
      // profile.
      get { return string.Format(Resources.PageOptions_Header, BrandManager.CurrentProfile.ProductName); }
    }
  }
}
