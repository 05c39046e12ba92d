/*
 * Supplies the welcome page of the installation wizard: its header, description and button labels
 * come from the main view model's installation state and from whether a previous version is known.
 * It listens to the main view model's PropertyChanged. When State or Header changes, it re-raises
 * notifications for its own derived properties and for the wizard view model's page and button
 * properties, so bound views read them again. Every value is computed on each get from
 * BootstrapperApp.ViewModel, and the page keeps no state of its own.
 */
using GalaSoft.MvvmLight;
using System.ComponentModel;

namespace cyravik.Client.Setup.UI.ViewModel
{
    public class WelcomePageViewModel : InstallationWizardPageViewModelBase
    {
        /// <summary>
        /// The constructor subscribes to the main view model's PropertyChanged, so
        /// BootstrapperApp.ViewModel must already be set when the page is created.
        /// </summary>
        public WelcomePageViewModel(ClientBA bootstrapperApp) : base(bootstrapperApp)
        {
            BootstrapperApp.ViewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
        }

        /// <summary>
        /// Runs for every property change on the main view model but reacts only to State and
        /// Header; any other property name is ignored.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A state change can alter the header, description, next-button text and install-page
            // flag, so each is re-announced. For example, moving from Initializing to
            // DetectedAbsent with no previous version switches the header from the initializing
            // text to the install text.
            if (e.PropertyName == nameof(BootstrapperApp.ViewModel.State))
            {
                RaisePropertyChanged(nameof(Header));
                RaisePropertyChanged(nameof(Description));
                RaisePropertyChanged(nameof(NextButtonText));
                RaisePropertyChanged(nameof(IsInstallPage));

                // The wizard view model's current page and its button visibility and text are
                // notified here as well, so bindings on the wizard view read them again after the
                // state change.
                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.CurrentPage));
                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.IsOnInstallPage));
                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.IsOnLastPage));

                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.WizShowPreviousButton));
                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.WizShowNextButton));
                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.WizShowCancelButton));
                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.WizNextButtonText));
            }

            // A Header change on the main view model triggers the same set of notifications as a
            // State change.
            if (e.PropertyName == nameof(BootstrapperApp.ViewModel.Header))
            {
                RaisePropertyChanged(nameof(Header));
                RaisePropertyChanged(nameof(Description));
                RaisePropertyChanged(nameof(NextButtonText));
                RaisePropertyChanged(nameof(IsInstallPage));

                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.CurrentPage));
                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.IsOnInstallPage));
                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.IsOnLastPage));

                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.WizShowPreviousButton));
                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.WizShowNextButton));
                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.WizShowCancelButton));
                BootstrapperApp.ViewModel.WizardViewModel.RaisePropertyChanged(nameof(BootstrapperApp.ViewModel.WizardViewModel.WizNextButtonText));
            }
        }

        /// <summary>
        /// Exposes the enum member name as text, for example "DetectedAbsent" or "Applying".
        /// </summary>
        public string State
        {
            get
            {
                return BootstrapperApp.ViewModel.State.ToString();
            }
        }

        public override string DisplayName
        {
            get
            {
                return Properties.Resources.PageDisplayName_Welcome;
            }
        }

        /// <summary>
        /// Returns false only while the state is still Initializing; every detected, applying or
        /// final state counts as valid.
        /// </summary>
        public override bool IsValid()
        {
            return BootstrapperApp.ViewModel.State != InstallationState.Initializing;
        }

        /// <summary>
        /// True only when the state is DetectedAbsent and PreviousVersion is not null; with a null
        /// PreviousVersion the result is false even in DetectedAbsent.
        /// </summary>
        public override bool IsInstallPage
        {
            get
            {
                bool isState = BootstrapperApp.ViewModel.State == InstallationState.DetectedAbsent;
                bool isInstall = BootstrapperApp.ViewModel.PreviousVersion == null;

                return isState && !isInstall;
            }
        }

        /// <summary>
        /// This page never reports itself as a progress, options or modify page, in any state.
        /// </summary>
        public override bool IsProgressPage
        {
            get
            {
                return false;
            }
        }

        public override bool IsOptionsPage
        {
            get
            {
                return false;
            }
        }

        public override bool IsModifyPage
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The Previous button is reported hidden, and Next and Cancel are reported shown,
        /// regardless of state.
        /// </summary>
        public override bool ShowPreviousButton
        {
            get
            {
                return false;
            }
        }
        public override bool ShowNextButton
        {
            get
            {
                return true;
            }
        }
        public override bool ShowCancelButton
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Uses the same condition as IsInstallPage. DetectedAbsent with PreviousVersion set gives
        /// the update label; every other combination, such as DetectedPresent with a previous
        /// version, keeps the move-next label.
        /// </summary>
        public override string NextButtonText
        {
            get
            {
                string result = Properties.Resources.InstallationWizardView_Button_MoveNext;
                bool isState = BootstrapperApp.ViewModel.State == InstallationState.DetectedAbsent;
                bool isUpdate = BootstrapperApp.ViewModel.PreviousVersion != null;

                if (isState && isUpdate)
                {
                    result = Properties.Resources.InstallationWizardView_Button_Update;
                }

                return result;
            }
        }
        public override string PreviousButtonText
        {
            get
            {
                return Properties.Resources.InstallationWizardView_Button_MovePrevious;
            }
        }
        /// <summary>
        /// Only the Applied state turns the cancel button into Finish; Failed and all other states
        /// show the cancel label.
        /// </summary>
        public override string CancelButtonText
        {
            get
            {
                if (BootstrapperApp.ViewModel.State == InstallationState.Applied)
                {
                    return Properties.Resources.InstallationWizardView_Button_Finish;
                }
                else if (BootstrapperApp.ViewModel.State == InstallationState.Failed)
                {
                    return Properties.Resources.InstallationWizardView_Button_Cancel;
                }
                else
                {
                    return Properties.Resources.InstallationWizardView_Button_Cancel;
                }

            }
        }

        /// <summary>
        /// Initializing takes precedence regardless of PreviousVersion. After that, a null
        /// PreviousVersion picks the install header and a non-null one picks the update header.
        /// </summary>
        public string Header
        {
            get
            {
                string result = Properties.Resources.PageWelcome_Header_Default;

                if (BootstrapperApp.ViewModel.State == InstallationState.Initializing)
                {
                    result = Properties.Resources.PageWelcome_Header_Initializing;
                }
                else if (BootstrapperApp.ViewModel.PreviousVersion == null)
                {
                    result = Properties.Resources.PageWelcome_Header_Install;
                }
                else if (BootstrapperApp.ViewModel.PreviousVersion != null)
                {
                    result = Properties.Resources.PageWelcome_Header_Update;
                }

                return result;
            }
        }

        /// <summary>
        /// Picks its text in the same order as Header, then formats the chosen resource string with
        /// the combined product name.
        /// </summary>
        public string Description
        {
            get
            {
                // Product name and description are joined with no separator, so any spacing
                // between them must come from the branding profile values.
                string productName = Branding.BrandManager.CurrentProfile.ProductName + Branding.BrandManager.CurrentProfile.ProductDescription;
                string result = string.Format(Properties.Resources.PageWelcome_Description_Install, productName);

                if (BootstrapperApp.ViewModel.State == InstallationState.Initializing)
                {
                    result = string.Format(Properties.Resources.PageWelcome_Description_Initializing, productName);
                }
                else if (BootstrapperApp.ViewModel.PreviousVersion == null)
                {
                    result = string.Format(Properties.Resources.PageWelcome_Description_Install, productName);
                }
                else if (BootstrapperApp.ViewModel.PreviousVersion != null)
                {
                    result = string.Format(Properties.Resources.PageWelcome_Description_Update, productName);
                }

                return result;
            }
        }
        /// <summary>
        /// The welcome page is always shown, whatever the state.
        /// </summary>
        public override bool ShowPage => true;
    }
}
