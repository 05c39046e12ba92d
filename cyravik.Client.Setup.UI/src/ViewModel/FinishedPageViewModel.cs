/*
 * Turns the outcome held on the bootstrapper application's shared view model (state, planned
 * action, restart status, downgrade flag) into the header, description and button captions for the
 * setup wizard's last page. Nothing is cached: every getter re-reads that shared state, so each
 * value reflects what the view model holds at the moment of the read. Two check box options, start
 * the client and reboot later, appear only after a successful run that was not an uninstall.
 * Restart status decides which of the two appears. The user's choices are written straight through
 * to the shared view model rather than kept on this page.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using cyravik.Client.Setup.UI.Properties;
using GalaSoft.MvvmLight;
using cyravik.Branding;

namespace cyravik.Client.Setup.UI.ViewModel
{
    using Resources = cyravik.Client.Setup.UI.Properties.Resources;

    /// <summary>
    /// A fixed terminal page. It is always shown and always valid, and it is not flagged as an
    /// install, progress, options or modify page. It hides both Previous and Next, so the cancel
    /// button is the only navigation it offers.
    /// </summary>
    public class FinishedPageViewModel : InstallationWizardPageViewModelBase
    {
        /// <summary>
        /// The app passed here is exposed by the base class as BootstrapperApp, which every getter
        /// below reads through.
        /// </summary>
        public FinishedPageViewModel(ClientBA bootstrapperApp)
          : base(bootstrapperApp)
        { }

        public override string DisplayName => Resources.PageDisplayName_Welcome;

        public override bool ShowPage => true;

        public override bool IsValid()
        {
            return true;
        }

        public override bool IsInstallPage => false;

        public override bool IsProgressPage => false;

        public override bool IsOptionsPage => false;

        public override bool IsModifyPage => false;

        public override bool ShowPreviousButton => false;

        public override bool ShowNextButton => false;

        public override bool ShowCancelButton => true;

        /// <summary>
        /// The Next and Previous captions are still supplied, although ShowNextButton and
        /// ShowPreviousButton are false on this page.
        /// </summary>
        public override string NextButtonText => Resources.InstallationWizardView_Button_MoveNext;

        public override string PreviousButtonText => Resources.InstallationWizardView_Button_MovePrevious;

        /// <summary>
        /// Reads Finish only when the state is Applied. Failed and every other state fall through
        /// to the Cancel text, so the one visible button reads Finish after success and Cancel
        /// otherwise.
        /// </summary>
        public override string CancelButtonText
        {
            get
            {
                if (BootstrapperApp.ViewModel.State == InstallationState.Applied)
                {
                    return Resources.InstallationWizardView_Button_Finish;
                }
                else
                {
                    if (BootstrapperApp.ViewModel.State == InstallationState.Failed)
                    {
                        return Resources.InstallationWizardView_Button_Cancel;
                    }
                    else
                    {
                        return Resources.InstallationWizardView_Button_Cancel;
                    }
                }
            }
        }

        public string Header
        {
            get
            {
                // The default covers any state that is neither Applied nor Failed. It also covers
                // Applied with a planned action not matched below, such as LaunchAction.Layout,
                // which leaves this value unchanged.
                var header = Resources.PageFinished_Header_Default;

                // Downgrade is tested before state, so a downgrade shows its own header even when
                // the state is Applied or Failed.
                if (BootstrapperApp.ViewModel.Downgrade)
                {
                    header = Resources.PageFinished_Header_Downgrade;
                }
                else if (BootstrapperApp.ViewModel.State == InstallationState.Applied)
                {
                    if (BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Uninstall)
                    {
                        header = Resources.PageFinished_Header_Uninstall;
                    }
                    else
                    {
                        if (BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Install)
                        {
                            // Restart status only matters for Install. A Repair or Modify that
                            // ends with RestartRequired still gets its plain repair or modify
                            // header.
                            if (BootstrapperApp.ViewModel.Restart == ApplyRestart.RestartInitiated ||
                                BootstrapperApp.ViewModel.Restart == ApplyRestart.RestartRequired)
                            {
                                header = Resources.PageFinished_Header_Restart;
                            }
                            else
                            {
                                header = Resources.PageFinished_Header_Install;
                            }
                        }
                        else if (BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Modify)
                        {
                            header = Resources.PageFinished_Header_Modify;
                        }
                        else if (BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Repair)
                        {
                            header = Resources.PageFinished_Header_Repair;
                        }
                        else if (BootstrapperApp.ViewModel.PlannedAction == LaunchAction.UpdateReplace ||
                                 BootstrapperApp.ViewModel.PlannedAction == LaunchAction.UpdateReplaceEmbedded)
                        {
                            header = Resources.PageFinished_Header_Update;
                        }
                    }
                }
                else if (BootstrapperApp.ViewModel.State == InstallationState.Failed)
                {
                    header = Resources.PageFinished_Header_Abort;
                }

                return header;
            }
        }

        /// <summary>
        /// Mirrors Header branch for branch: same order, same conditions, same fall-through to the
        /// default. The header and description therefore always describe the same outcome.
        /// </summary>
        public string Description
        {
            get
            {
                var description = Resources.PageFinished_Description_Default;

                if (BootstrapperApp.ViewModel.Downgrade)
                {
                    // This is the only formatted message. The downgrade text receives the shared
                    // view model's PreviousVersion as its format argument.
                    description = String.Format(Resources.PageFinished_Description_Downgrade,
                        BootstrapperApp.ViewModel.PreviousVersion);
                }
                else if (BootstrapperApp.ViewModel.State == InstallationState.Applied)
                {
                    if (BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Uninstall)
                    {
                        description = Resources.PageFinished_Description_Uninstall;
                    }
                    else
                    {
                        if (BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Install)
                        {
                            if (BootstrapperApp.ViewModel.Restart == ApplyRestart.RestartInitiated ||
                                BootstrapperApp.ViewModel.Restart == ApplyRestart.RestartRequired)
                            {
                                description = Resources.PageFinished_Description_Restart;
                            }
                            else
                            {
                                description = Resources.PageFinished_Description_Install;
                            }
                        }
                        else if (BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Modify)
                        {
                            description = Resources.PageFinished_Description_Modify;
                        }
                        else if (BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Repair)
                        {
                            description = Resources.PageFinished_Description_Repair;
                        }
                        else if (BootstrapperApp.ViewModel.PlannedAction == LaunchAction.UpdateReplace ||
                                 BootstrapperApp.ViewModel.PlannedAction == LaunchAction.UpdateReplaceEmbedded)
                        {
                            description = Resources.PageFinished_Description_Update;
                        }
                    }
                }
                else if (BootstrapperApp.ViewModel.State == InstallationState.Failed)
                {
                    description = Resources.PageFinished_Description_Abort;
                }

                return description;
            }
        }

        public bool ShowStartClientOnExit
        {
            get
            {
                // Counts both RestartInitiated and RestartRequired as a pending restart. Any other
                // ApplyRestart value counts as no restart.
                Boolean restart = BootstrapperApp.ViewModel.Restart == ApplyRestart.RestartInitiated || BootstrapperApp.ViewModel.Restart == ApplyRestart.RestartRequired;
                // True only for an Applied run with no pending restart whose action is Modify,
                // Repair, Install or either update kind. Applied Install with no restart gives
                // true, while Uninstall, Failed or a pending restart give false. The downgrade
                // flag is not consulted here.
                return BootstrapperApp.ViewModel.State == InstallationState.Applied && restart == false && (BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Modify
                                                                                                            || BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Repair
                                                                                                            || BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Install
                                                                                                            || BootstrapperApp.ViewModel.PlannedAction == LaunchAction.UpdateReplace
                                                                                                            || BootstrapperApp.ViewModel.PlannedAction == LaunchAction.UpdateReplaceEmbedded);
            }
        }

        public bool ShowRebootLaterOnExit
        {
            get
            {
                Boolean restart = BootstrapperApp.ViewModel.Restart == ApplyRestart.RestartInitiated || BootstrapperApp.ViewModel.Restart == ApplyRestart.RestartRequired;
                // Uses the same action list as ShowStartClientOnExit but requires the restart flag
                // to be true. For any given state, at most one of the two options is shown.
                return BootstrapperApp.ViewModel.State == InstallationState.Applied && restart == true && (BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Modify
                                                                                                            || BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Repair
                                                                                                            || BootstrapperApp.ViewModel.PlannedAction == LaunchAction.Install
                                                                                                            || BootstrapperApp.ViewModel.PlannedAction == LaunchAction.UpdateReplace
                                                                                                            || BootstrapperApp.ViewModel.PlannedAction == LaunchAction.UpdateReplaceEmbedded);
            }
        }

        public Boolean StartClientOnExit
        {
            get
            {
                // The value lives on the shared view model, not on this page.
                return BootstrapperApp.ViewModel.StartClientOnExit;
            }
            set
            {
                // Writes through to the shared view model first and then raises change
                // notification. The string passed must match the property name exactly, or
                // bindings to this property will not refresh.
                BootstrapperApp.ViewModel.StartClientOnExit = value;
                RaisePropertyChanged("StartClientOnExit");
            }
        }

        public Boolean RebootLaterOnExit
        {
            get
            {
                // Like StartClientOnExit, the value is stored on the shared view model.
                return BootstrapperApp.ViewModel.RebootLaterOnExit;
            }
            set
            {
                // Same write-then-notify order as StartClientOnExit, with the notification name
                // matching this property.
                BootstrapperApp.ViewModel.RebootLaterOnExit = value;
                RaisePropertyChanged("RebootLaterOnExit");
            }
        }

        public string StartClientOnExitButtonText
        {
            get
            {
                // Formats the resource text with the current brand profile's product name,
                // recomputed on each read.
                return string.Format(Resources.PageFinished_Button_StartClientOnExit, BrandManager.CurrentProfile.ProductName);
            }
        }

        public string RebootLaterOnExitButtonText
        {
            get
            {
                // Uses the same product-name formatting as the start-client caption, applied to
                // the reboot-later resource text.
                return string.Format(Resources.PageFinished_Button_RebootLaterOnExit, BrandManager.CurrentProfile.ProductName);
            }
        }
    }
}
