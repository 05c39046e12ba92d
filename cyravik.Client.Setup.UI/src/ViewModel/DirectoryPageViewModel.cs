using System.Windows.Forms;
using GalaSoft.MvvmLight.Command;

namespace cyravik.Client.Setup.UI.ViewModel
{
  using Resources = cyravik.Client.Setup.UI.Properties.Resources;

  /// <summary>
  /// Page for choosing the install folder; shown on a fresh install only, since an installed
  /// client keeps its folder. The folder lives in the shared view model.
  /// </summary>
  public class DirectoryPageViewModel : InstallationWizardPageViewModelBase
  {
    private RelayCommand browseCommand;

    public DirectoryPageViewModel(ClientBA bootstrapperApp) : base(bootstrapperApp)
    {
    }

    public override string DisplayName
    {
      get { return Resources.PageDirectory_Header_Default; }
    }

    public override bool ShowPage
    {
      get { return BootstrapperApp.ViewModel.State == InstallationState.DetectedAbsent && BootstrapperApp.ViewModel.PreviousVersion == null; }
    }

    public override bool IsValid()
    {
      return !string.IsNullOrWhiteSpace(InstallDirectory);
    }

    public override bool IsInstallPage { get { return false; } }
    public override bool IsProgressPage { get { return false; } }
    public override bool IsOptionsPage { get { return false; } }
    public override bool IsModifyPage { get { return false; } }

    public string InstallDirectory
    {
      get { return BootstrapperApp.ViewModel.InstallDirectory; }
      set
      {
        BootstrapperApp.ViewModel.InstallDirectory = value;
        RaisePropertyChanged("InstallDirectory");
      }
    }

    public RelayCommand BrowseCommand
    {
      get
      {
        if (browseCommand == null)
        {
          browseCommand = new RelayCommand(() =>
          {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { Description = Resources.ChooseInstallFolder, SelectedPath = InstallDirectory })
            {
              if (dialog.ShowDialog() == DialogResult.OK)
              {
                InstallDirectory = dialog.SelectedPath;
              }
            }
          });
        }
        return browseCommand;
      }
    }

    public override bool ShowPreviousButton { get { return true; } }
    public override bool ShowNextButton { get { return true; } }
    public override bool ShowCancelButton { get { return true; } }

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
      get { return Resources.InstallationWizardView_Button_Cancel; }
    }
  }
}
