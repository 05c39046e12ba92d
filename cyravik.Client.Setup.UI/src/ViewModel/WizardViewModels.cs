using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;

namespace cyravik.Client.Setup.UI.ViewModel
{
    /// <summary>
    /// ViewModel for the InstallationWizard.
    /// </summary>
    public class InstallationWizardViewModel : ViewModelBase
    {

        /// <summary>
        /// Creates a new instance of the InstallationWizardViewModel
        /// </summary>
        /// <param name="bootstrapperApp">The BA.</param>
        public InstallationWizardViewModel(ClientBA bootstrapperApp)
        {
            this._bootstrapperApp = bootstrapperApp;
            // _bootstrapperApp has to be assigned first: reading Pages creates the page view
            // models on first access, and each one is built with BootstrapperApp.
            this.CurrentPage = this.Pages[0];
            this.BootstrapperApp.ViewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);

        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "State")
            {
            }
        }

        #region Commands

        #region CancelCommand

        private RelayCommand _cancelCommand;
        /// <summary>
        /// Command to cancel the setup.
        /// </summary>
        public RelayCommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null) _cancelCommand = new RelayCommand(() => this.CancelSetup());
                return _cancelCommand;
            }
        }

        /// <summary>
        /// Cancels the setup. Method invoked by <see cref="CancelCommand"/>.
        /// </summary>
        private void CancelSetup()
        {
            // Check the if we are trying to cancel the setup, or we are trying to cancel the installation. If we are currently installing,
            // there's a certain risk that something is being messed up. Hence, the user has to confirm once more. If setup is already finished,
            // the user can simply quit. Otherwise the user has to confirm as well.
            //
            if (this.BootstrapperApp.ViewModel.State == InstallationState.Applying)
            {
                // ask the user if she really wants to cancel
                var result = MessageBox.Show(this.BootstrapperApp.View,
                    Properties.Resources.Dialog_AbortInstallation_Message,
                    $"{Branding.BrandManager.CurrentProfile.ProductName}.Client-Setup", MessageBoxButton.YesNo, MessageBoxImage.Error);
                // if the user has canceled, don't do a thing at all
                if (result == MessageBoxResult.Yes)
                {
                    // While applying, the engine is not stopped here. The flag is picked up by the
                    // progress callbacks, which then answer the engine with Cancel.
                    this.BootstrapperApp.ViewModel.Canceled = true;
                }
            }
            else if (this.BootstrapperApp.ViewModel.State == InstallationState.Applied || this.BootstrapperApp.ViewModel.State == InstallationState.Failed)
            {
                // The client is started only after a finished or failed apply, from the chosen
                // install directory, just before the engine quits.
                if (this.BootstrapperApp.ViewModel.StartClientOnExit)
                {
                    System.Diagnostics.Process.Start(System.IO.Path.Combine(this.BootstrapperApp.ViewModel.InstallDirectory, "cyravik.Client.exe"));
                }
                // just quit the setup engine
                this.BootstrapperApp.Engine.Quit(this.BootstrapperApp.ViewModel.Result);
            }
            else
            {
                // Before anything is applied there is nothing to roll back, so a confirmed abort
                // quits the engine directly.
                var result = MessageBox.Show(this.BootstrapperApp.View,
                    Properties.Resources.Dialog_AbortInstallation_Message,
                    $"{Branding.BrandManager.CurrentProfile.ProductName}.Client-Setup", MessageBoxButton.YesNo, MessageBoxImage.Error);
                if (result == MessageBoxResult.Yes)
                {
                    this.BootstrapperApp.Engine.Quit(this.BootstrapperApp.ViewModel.Result);
                }
            }
        }

        #endregion


        #region MovePreviousCommand

        private RelayCommand _movePreviousCommand;
        /// <summary>
        /// Moves the wizard to the previous page.
        /// </summary>
        public RelayCommand MovePreviousCommand
        {
            get
            {
                if (_movePreviousCommand == null) _movePreviousCommand = new RelayCommand(() => this.MoveToPreviousPage(), () => this.CanMoveToPreviousPage);
                return _movePreviousCommand;
            }
        }

        /// <summary>
        /// Gets a value indicating whether we can move to the previous page or not.
        /// </summary>
        /// <value><c>true</c> if this instance can move to the page; otherwise, <c>false</c>.</value>
        private bool CanMoveToPreviousPage
        {
            get
            {
                // if we are on the second page or later AND the installation has left its initial state,
                // we are good to move to the previous page
                return (this.CurrentPageIndex > 0) && (this.BootstrapperApp.ViewModel.State != default(InstallationState));
            }
        }

        /// <summary>
        /// Performs the actual navigation to the previous page. Method invoked by <see cref="MovePreviousCommand"/>.
        /// </summary>
        private void MoveToPreviousPage()
        {
            // only if we are allowed to move...
            if (CanMoveToPreviousPage)
            {
                // Take(index) keeps only the pages before the current one, and LastOrDefault picks
                // the nearest one that wants to be shown, so hidden pages are skipped. If none
                // before it is shown, the page does not change.
                InstallationWizardPageViewModelBase page = this.Pages.Take(this.CurrentPageIndex).LastOrDefault(p => p.ShowPage);

                if (page != null)
                {
                    this.CurrentPage = page;
                }
            }
        }

        #endregion


        #region MoveNextCommand

        private RelayCommand _moveNextCommand;
        /// <summary>
        /// Moves to the wizard to the next page.
        /// </summary>
        public RelayCommand MoveNextCommand
        {
            get
            {
                if (_moveNextCommand == null) _moveNextCommand = new RelayCommand(() => this.MoveToNextPage(), () => this.CanMoveToNextPage);
                return _moveNextCommand;
            }
        }

        /// <summary>
        /// Gets a value indicating whether we can move to the next Page or not.
        /// </summary>
        /// <value><c>true</c> if this instance can move to next Page; otherwise, <c>false</c>.</value>
        private bool CanMoveToNextPage
        {
            get
            {
                // only if we have a current Page set...
                return (this.CurrentPage != null)
                    // ...and if the current Page marks itself as being valid
                    && this.CurrentPage.IsValid()
                    // ...and the installation has left its initial state
                    && (this.BootstrapperApp.ViewModel.State != default(InstallationState));
            }
        }

        /// <summary>
        /// Performs the actual navigation to the next page. Method invoked by <see cref="MoveNextCommand"/>.
        /// </summary>
        private void MoveToNextPage()
        {
            // only if we are allowed to move...
            if (this.CanMoveToNextPage)
            {
                // On the install page, Next starts the installation instead of changing the page.
                if (this.CurrentPage.IsInstallPage)
                {
                    this.BootstrapperApp.ViewModel.InstallExecute();
                }
                else
                {
                    // This is the nearest later page that wants to be shown. On the last page, or
                    // when no later page is shown, the current page stays.
                    var page = this.Pages.Skip(this.CurrentPageIndex + 1).FirstOrDefault(p => p.ShowPage);

                    // we may have a subsequent Page to navigate to
                    if (page != null)
                    {
                        this.CurrentPage = page;
                    }
                }
            }
        }

        #endregion


        #region Custom Navigation Methods

        /// <summary>
        /// Navigates to the first options page defined in the Pages collection.
        /// </summary>
        public void GotoOptionsPage()
        {
            // First throws InvalidOperationException when no page carries the flag. The same holds
            // for the other Goto methods below.
            this.CurrentPage = this._pages.First(p => p.IsOptionsPage == true);
        }

        /// <summary>
        /// Navigates to the first progress page defined in the Pages collection.
        /// </summary>
        public void GotoProgressPage()
        {
            this.CurrentPage = this._pages.First(p => p.IsProgressPage == true);
        }

        /// <summary>
        /// Navigates to the page defined last in the Pages collection.
        /// </summary>
        public void GotoLastPage()
        {
            // With the list built in CreatePages, this is the finished page.
            this.CurrentPage = this._pages.Last();
        }

        /// <summary>
        /// Navigates to the first feature page defined in the Pages collection.
        /// </summary>
        public void GotoFeaturePage()
        {
            this.CurrentPage = this._pages.First(p => p.IsModifyPage == true);
        }

        #endregion

        #endregion

        #region Fields and Properties

        private ClientBA _bootstrapperApp;
        /// <summary>
        /// Gets the bootstrapper application driving this wizard.
        /// </summary>
        /// <value>The reference to the bootstrapper application.</value>
        public ClientBA BootstrapperApp
        {
            get
            {
                return this._bootstrapperApp;
            }
        }

        private NavigationMode mode = NavigationMode.Install;
        /// <summary>
        /// Gets the mode of the InstallationWizard.
        /// </summary>
        /// <value>The mode in which the InstallationWizard operates.</value>
        public NavigationMode Mode
        {
            get
            {
                return this.mode;
            }
            private set
            {
                this.mode = value;
            }
        }


        private InstallationWizardPageViewModelBase _currentPage;
        /// <summary>
        /// Gets or sets the current page.
        /// </summary>
        /// <value>The reference to the current page.</value>
        public InstallationWizardPageViewModelBase CurrentPage
        {
            get
            {
                return _currentPage;
            }
            private set
            {
                // only if anything is actually changing...
                if (value != _currentPage)
                {
                    // if there is a currently set page, disable it
                    if (this._currentPage != null)
                        this._currentPage.IsCurrentPage = false;

                    // assign the new current page reference
                    this._currentPage = value;

                    // if this new page is actually referenced (i.e. not null)...
                    if (this._currentPage != null)
                        // ...set its current page flag
                        this._currentPage.IsCurrentPage = true;

                    // Entering the options page always switches ModifyEnabled off.
                    if (this._currentPage.IsOptionsPage)
                    {
                        this.BootstrapperApp.ViewModel.ModifyEnabled = false;
                    }

                    // notify the UI about the change (otherwise nothing would change)...
                    this.RaisePropertyChanged(nameof(CurrentPage));

                    // ...and all relevant properties have to be changed as well (since these properties
                    // are virtual all the time, i.e. they relay on the CurrentPage property)
                    RaisePropertyChanged(nameof(IsOnInstallPage));
                    RaisePropertyChanged(nameof(IsOnLastPage));
                    RaisePropertyChanged(nameof(WizShowPreviousButton));
                    RaisePropertyChanged(nameof(WizShowNextButton));
                    RaisePropertyChanged(nameof(WizShowCancelButton));
                    RaisePropertyChanged(nameof(WizNextButtonText));
                    // The previous-button text goes through its setter instead of a plain change
                    // notification because WizPreviousButtonText caches its value. Assigning it
                    // refreshes the cache and raises the change.
                    WizPreviousButtonText = this._currentPage.PreviousButtonText;
                    RaisePropertyChanged(nameof(WizCancelButtonText));
                }
            }
        }


        /// <summary>
        /// Gets a value indicating whether we are on the last page.
        /// </summary>
        /// <value><c>true</c> if we are on last page; otherwise, <c>false</c>.</value>
        public bool IsOnLastPage
        {
            // With the seven pages from CreatePages, this is true only at index 6.
            get { return this.CurrentPageIndex == (this.Pages.Count - 1); }
        }

        /// <summary>
        /// Gets a value indicating whether we are on the *real* install page.
        /// </summary>
        /// <value><c>true</c> if we are on real install page; otherwise, <c>false</c>.</value>
        public bool IsOnInstallPage
        {
            get { return this.CurrentPage.IsInstallPage; }
        }

        private ReadOnlyCollection<InstallationWizardPageViewModelBase> _pages;
        /// <summary>
        /// Gets the pages of this wizard.
        /// </summary>
        /// <value>A list view models having the wizard pages' view models.</value>
        public ReadOnlyCollection<InstallationWizardPageViewModelBase> Pages
        {
            get
            {
                // The pages are created once, on first read, and the same instances are used
                // afterwards.
                if (_pages == null)
                    CreatePages();

                return this._pages;
            }
        }

        #region Virtual properties

        /// <summary>
        /// Gets a value indicating whether the current wizard page wants the "Previous" button to be shown or not.
        /// </summary>
        /// <value><c>true</c> if the "Previous" button should be shown; otherwise, <c>false</c>.</value>
        public bool WizShowPreviousButton
        {
            get
            {
                return this.CurrentPage.ShowPreviousButton;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current wizard page wants the "Next" button to be shown or not.
        /// </summary>
        /// <value><c>true</c> if the "Next" button should be shown; otherwise, <c>false</c>.</value>
        public bool WizShowNextButton
        {
            get
            {
                return this.CurrentPage.ShowNextButton;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current wizard page wants the "Cancel" button to be shown or not.
        /// </summary>
        /// <value><c>true</c> if the "Cancel" button should be shown; otherwise, <c>false</c>.</value>
        public bool WizShowCancelButton
        {
            get
            {
                return this.CurrentPage.ShowCancelButton;
            }
        }

        /// <summary>
        /// Gets the text of the "Next" button.
        /// </summary>
        /// <value>The next button text.</value>
        public string WizNextButtonText
        {
            get
            {
                return this.CurrentPage.NextButtonText;
            }
        }

        private string _previousButtonText = null;
        /// <summary>
        /// Not given by the IInstallationWizardPage interface. The page asked for not being displayed.
        /// Hence, there is no "previous" button text. Thus, we define it ourselves, such that there is an alternative text,
        /// and we can restore it, when we are moving to the next page.
        /// </summary>
        /// <value>The alternative "Previous" button text, used when the actual page does not wish to show the "Previous" button.</value>
        public string WizPreviousButtonText { 
            get 
            {
                // The cache is filled from the current page only while it is null. After that only
                // the setter changes it.
                if(_previousButtonText == null)
                {
                    _previousButtonText = this.CurrentPage.PreviousButtonText;
                }
                return _previousButtonText;
            } 
            set {
                _previousButtonText = value;
                this.RaisePropertyChanged(nameof(WizPreviousButtonText));
            }
        }

        /// <summary>
        /// Gets the text of the "Cancel" button.
        /// </summary>
        /// <value>The cancel button text.</value>
        public string WizCancelButtonText
        {
            get
            {
                return this.CurrentPage.CancelButtonText;
            }
        }
        #endregion

        #endregion


        #region Events
        /// <summary>
        /// Event is raised whenever the InstallationWizard wants to close.
        /// </summary>
        public event EventHandler RequestClose;

        #endregion


        #region HelperMethods
        /// <summary>
        /// Creates the installation wizard pages.
        /// </summary>
        private void CreatePages()
        {
            var pages = new List<InstallationWizardPageViewModelBase>();

            pages.Add(new WelcomePageViewModel(this.BootstrapperApp));
            pages.Add(new OptionsPageViewModel(this.BootstrapperApp));
            pages.Add(new DirectoryPageViewModel(this.BootstrapperApp));
            pages.Add(new ConnectionPageViewModel(this.BootstrapperApp));
            pages.Add(new FeaturePageViewModel(this.BootstrapperApp));
            pages.Add(new ProgressPageViewModel(this.BootstrapperApp));
            // The order of this list is the navigation order. The progress page comes right before
            // the finished page, which is last, so GotoLastPage lands on the finished page.
            pages.Add(new FinishedPageViewModel(this.BootstrapperApp));

            this._pages = new ReadOnlyCollection<InstallationWizardPageViewModelBase>(pages);
        }

        /// <summary>
        /// Gets the index of the current page.
        /// </summary>
        /// <value>The index of the current page.</value>
        private int CurrentPageIndex
        {
            get
            {
                if (this.CurrentPage == null)
                {
                    Debug.Fail("Why is the current page null?");
                    // In release builds -1 is returned, which keeps CanMoveToPreviousPage false.
                    return -1;
                }

                // IndexOf returns -1 for a page that is not in Pages.
                return this.Pages.IndexOf(this.CurrentPage);
            }
        }

        /// <summary>
        /// Called when a <see cref="RequestClose" /> event shall be invoked.
        /// </summary>
        private void OnRequestClose()
        {
            // if there is any event handler attached, the invoke it...
            if (RequestClose != null)
                RequestClose(this, EventArgs.Empty);
        }
        #endregion
    }

    /// <summary>
    /// View model for the progress wizard page.
    /// </summary>
    public class ProgressPageViewModel : InstallationWizardPageViewModelBase
    {
        #region Fields
        private Dictionary<string, int> executingPackageOrderIndex;
        private int progressPhases;
        private int progress;
        private int cacheProgress;
        private int executeProgress;
        private string message;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="ProgressPageViewModel"/>.
        /// </summary>
        public ProgressPageViewModel(ClientBA bootstrapperApp) : base(bootstrapperApp)
        {
            this.executingPackageOrderIndex = new Dictionary<string, int>();

            bootstrapperApp.ExecuteMsiMessage += this.ExecuteMsiMessage;
            bootstrapperApp.PlanBegin += this.PlanBegin;
            bootstrapperApp.PlanPackageComplete += this.PlanPackageComplete;
            bootstrapperApp.Progress += this.ApplyProgress;
            bootstrapperApp.ExecuteProgress += this.ApplyExecuteProgress;
            bootstrapperApp.CacheAcquireProgress += this.CacheAcquireProgress;
            bootstrapperApp.CacheComplete += this.CacheComplete;
            bootstrapperApp.ExecuteFilesInUse += ExecuteFilesInUse;


        }

        private void ExecuteFilesInUse(object sender, ExecuteFilesInUseEventArgs e)
        {
            MessageBoxResult mbRes = MessageBoxResult.None;

            // Only the client package asks the user; files in use by any other package are ignored
            // without a prompt.
            if (e.PackageId.Equals("cyravik.Client.Package"))
            {
                // ask the user whether to retry, ignore the files in use or cancel
                
                ClientBA.BootstrapperDispatcher.Invoke(() => {
                    // Blank file entries are dropped, and the rest are listed one per line between
                    // the two resource texts.
                    mbRes = MessageBox.Show(
                        Properties.Resources.PageProgress_Msg_FileInUse1 + Environment.NewLine + String.Join(", " + Environment.NewLine, e.Files.Where(s => !string.IsNullOrWhiteSpace(s)).ToArray()) + Environment.NewLine + Properties.Resources.PageProgress_Msg_FileInUse2,
                        $"{Branding.BrandManager.CurrentProfile.ProductName}.Client-Setup",
                        MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                });

                // Yes retries, No ignores the files in use, and anything else, including closing
                // the box, cancels.
                if( mbRes == MessageBoxResult.Yes )
                {
                    e.Result = Result.TryAgain;
                }
                else if (mbRes == MessageBoxResult.No)
                {
                    e.Result = Result.Ignore;
                }
                else
                {
                    e.Result = Result.Cancel;
                }
            }
            else
            {
                e.Result = Result.Ignore;
            }
        }

        #endregion

        #region Overrides of InstallationWizardPageViewModelBase

        /// <summary>
        /// Gets a value indicating whether this page should be visible or not.
        /// </summary>
        /// <value><c>true</c> if the page should be shown; otherwise, <c>false</c>.</value>
        public override bool ShowPage
        {
            // The page always takes part in navigation, but it shows neither Previous nor Next, so
            // the user leaves it only through Cancel.
            get { return true; }
        }

        /// <summary>
        /// Gets the display name of this page (usually displayed in the InstallationWizard's
        /// headline).
        /// </summary>
        /// <value>The display name of the page.</value>
        public override string DisplayName
        {
            get { return Properties.Resources.PageDisplayName_Welcome; }
        }

        /// <summary>
        /// Checks whether this page is currently valid (i.e. all user data entered is valid) or not.
        /// </summary>
        /// <returns><c>true</c> if the page is valid; <c>false</c> otherwise.</returns>
        public override bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is an install page or not.
        /// </summary>
        /// <value><c>true</c> if this instance is install page; otherwise, <c>false</c>.</value>
        public override bool IsInstallPage
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is an progress page or not.
        /// </summary>
        /// <value><c>true</c> if this instance is a progress page; otherwise, <c>false</c>.</value>
        public override bool IsProgressPage
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is an options page or not.
        /// </summary>
        /// <value><c>true</c> if this instance is an options page; otherwise, <c>false</c>.</value>
        public override bool IsOptionsPage
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is an modify page or not.
        /// </summary>
        /// <value><c>true</c> if this instance is an modify page; otherwise, <c>false</c>.</value>
        public override bool IsModifyPage
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the "Previous"-Button is shown.
        /// </summary>
        /// <value><c>true</c> if the "Previous"-Button is shown; otherwise, <c>false</c>.</value>
        public override bool ShowPreviousButton
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the "Next"-Button is shown.
        /// </summary>
        /// <value><c>true</c> if the "Next"-Button is shown; otherwise, <c>false</c>.</value>
        public override bool ShowNextButton
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the "Cancel"-Button is shown.
        /// </summary>
        /// <value><c>true</c> if the "Cancel"-Button is shown; otherwise, <c>false</c>.</value>
        public override bool ShowCancelButton
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the text of the "Next"-Button.
        /// </summary>
        /// <value>The text of the "Next"-Button.</value>
        public override string NextButtonText
        {
            get { return Properties.Resources.InstallationWizardView_Button_MoveNext; }
        }

        /// <summary>
        /// Gets the text of the "Previous"-Button.
        /// </summary>
        /// <value>The text of the "Previous"-Button.</value>
        public override string PreviousButtonText
        {
            get { return Properties.Resources.InstallationWizardView_Button_MovePrevious; }
        }

        /// <summary>
        /// Gets the text of the "Cancel"-Button.
        /// </summary>
        /// <value>The text of the "Cancel"-Button.</value>
        public override string CancelButtonText
        {
            get
            {
                // Only a successful apply turns the button into Finish; every other state shows
                // Cancel.
                if (this.BootstrapperApp.ViewModel.State == InstallationState.Applied)
                {
                    return Properties.Resources.InstallationWizardView_Button_Finish;
                }
                else if (this.BootstrapperApp.ViewModel.State == InstallationState.Failed)
                {
                    return Properties.Resources.InstallationWizardView_Button_Cancel;
                }
                else
                {
                    return Properties.Resources.InstallationWizardView_Button_Cancel;
                }
            }
        }


        #endregion



       /// <summary>
        /// Gets or sets the progress of the installation.
        /// </summary>
        public int Progress
        {
            get
            {
                return this.progress;
            }
            set
            {
                if (this.progress != value)
                {
                    this.progress = value;
                    this.RaisePropertyChanged(nameof(Progress));
                }
            }
        }

        public string ProgressHeader
        {
            get
            {
                string result = Properties.Resources.PageProgress_Header_Default;

                // The header is worked out from PlannedAction on every read; actions not listed
                // keep the default header.
                switch (this.BootstrapperApp.ViewModel.PlannedAction)
                {
                case LaunchAction.Install:
                    result = Properties.Resources.PageProgress_Header_Install;
                    // An install over an existing version is shown with the update header.
                    if(this.BootstrapperApp.ViewModel.PreviousVersion != null)
                    {
                        result = Properties.Resources.PageProgress_Header_Update;
                    }
                    break;
                case LaunchAction.Repair:
                    result = Properties.Resources.PageProgress_Header_Repair;
                    break;
                case LaunchAction.Uninstall:
                    result = Properties.Resources.PageProgress_Header_Uninstall;
                    break;
                case LaunchAction.UpdateReplace:
                case LaunchAction.UpdateReplaceEmbedded:
                    result = Properties.Resources.PageProgress_Header_Update;
                    break;
                case LaunchAction.Modify:
                    result = Properties.Resources.PageProgress_Header_Modify;
                    break;
                }
                return result;
            }
        }

        /// <summary>
        /// Gets or sets a message about the current progress.
        /// </summary>
        /// <value>The current progress message.</value>
        public string Message
        {
            get
            {
                return this.message;
            }
            set
            {
                if (this.message != value)
                {
                    this.message = value;
                    this.RaisePropertyChanged(nameof(Message));
                }
            }
        }

        /// <summary>
        /// Event handler for the plan begin event (invoked by increasing "progress" steps for each installed element)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlanBegin(object sender, PlanBeginEventArgs e)
        {
            // Burn raises these events on its engine thread. Locking on this instance keeps the
            // progress fields and the package index consistent between the handlers.
            lock (this)
            {
                // A layout run only caches payloads, so the bar has one phase; every other action
                // has a cache phase and an execute phase, each worth 0..100. The overall value is
                // their sum divided by the phase count: cache 100 and execute 40 give (100 + 40) /
                // 2 = 70, and a layout at cache 60 gives 60 / 1 = 60. The field is zero until this
                // runs, so cache progress arriving before PlanBegin would divide by zero.
                this.progressPhases = LaunchAction.Layout == this.BootstrapperApp.ViewModel.PlannedAction ? 1 : 2; // phase (cache+execute) or layout (just cache) progress
                // A new plan starts the order over; without the clear, planning a second time
                // would add package ids that are already present.
                this.executingPackageOrderIndex.Clear();
            }
        }

        /// <summary>
        /// Event handler for the PlanPackageComplete event (invoked when a package has been planned, ending
        /// up in single steps for each action taken for all packages).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlanPackageComplete(object sender, PlanPackageCompleteEventArgs e)
        {
            if (ActionState.None != e.Execute)
            {
                lock (this)
                {
                    Debug.Assert(!this.executingPackageOrderIndex.ContainsKey(e.PackageId));
                    // The value is the order in which executing packages were planned: the first
                    // gets 0, the second 1, and so on. Packages with no execute request are never
                    // counted. Dictionary.Add throws on a repeated id, and the assert reports that
                    // case first in debug builds.
                    this.executingPackageOrderIndex.Add(e.PackageId, this.executingPackageOrderIndex?.Count ?? 0);
                }
            }
        }

        /// <summary>
        /// Event handler for the ExecuteMsiMessage. These messages will be sent e.g. when installing
        /// an MSI package, conveying the message of what is currently done by installer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
            lock (this)
            {
                // simply set the message, nothing else. 
                this.Message = e.Message;
                // Burn reads the cancel request from callback results, so this is where the
                // Canceled flag set by CancelSetup reaches the engine. Every handler that sets
                // e.Result repeats the same check.
                e.Result = this.BootstrapperApp.ViewModel.Canceled ? Result.Cancel : Result.Ok;
            }
        }

        /// <summary>
        /// Event handler for the Progress event. Just sets the result state (ok or cancel).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplyProgress(object sender, ProgressEventArgs e)
        {
            lock (this)
            {
                e.Result = this.BootstrapperApp.ViewModel.Canceled ? Result.Cancel : Result.Ok;
            }
        }

        /// <summary>
        /// Event handler for the CacheAcquireProgress event. Calculates the progress out of 2 phases
        /// (if the execute is actively running) for the progress bar.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            lock (this)
            {
                this.cacheProgress = e.OverallPercentage;
                // Integer division truncates: cache 55 and execute 0 give 55 / 2 = 27 with two
                // phases.
                this.Progress = (this.cacheProgress + this.executeProgress) / this.progressPhases;
                e.Result = this.BootstrapperApp.ViewModel.Canceled ? Result.Cancel : Result.Ok;
            }
        }

        /// <summary>
        /// Event handler for the CacheComplete event. Will only be called one for the whole wizard.
        /// This will simply put the progress bar to 100%.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CacheComplete(object sender, CacheCompleteEventArgs e)
        {
            lock (this)
            {
                // The cache part is set to its full 100 even if the last acquire progress reported
                // less, so the overall value reaches at least half the bar once caching ends.
                this.cacheProgress = 100;
                this.Progress = (this.cacheProgress + this.executeProgress) / this.progressPhases;
            }
        }

        /// <summary>
        /// Event handler for the ExecuteProgress. Sets the payload progress percentage and calculates
        /// the overall progress.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplyExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            lock (this)
            {
                this.executeProgress = e.OverallPercentage;
                // Here the sum is always divided by 2: cache 100 and execute 50 give 75. Integer
                // division truncates, so 100 and 51 also give 75.
                this.Progress = (this.cacheProgress + this.executeProgress) / 2;
                if (this.BootstrapperApp.Command.Display == Display.Embedded)
                {
                    // In embedded display the parent process gets both this package's percentage
                    // and the overall value computed above.
                    this.BootstrapperApp.Engine.SendEmbeddedProgress(e.ProgressPercentage, this.Progress);
                }
                e.Result = this.BootstrapperApp.ViewModel.Canceled ? Result.Cancel : Result.Ok;
            }
        }
    }
}
