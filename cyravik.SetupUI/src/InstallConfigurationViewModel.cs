/*
 * Backs an install-settings dialog. It copies the install directory and HTTPS port from a
 * RootViewModel into its own fields and lets the view edit them through change-notifying
 * properties and a folder picker. It writes them back to the root only when Apply runs. Commands
 * are created on first access and then reused.
 */
namespace cyravik.SetupUI
{
    using System;
    using System.Windows.Input;
    using System.Windows.Forms;


    public class InstallConfigurationViewModel : PropertyNotifyBase
    {
        /// <summary>
        /// Apply and Cancel both invoke this without a null check, so the view must subscribe
        /// before either command runs.
        /// </summary>
        internal event EventHandler RequestClose;

        RootViewModel root;
        ICommand selectFolderCommand;
        ICommand applyCommand;
        ICommand cancelCommand;

        /// <summary>
        /// Values are copied once, so later changes on root are not seen here, and edits stay local
        /// until Apply.
        /// </summary>
        public InstallConfigurationViewModel(RootViewModel root)
        {
            this.root = root;
            this.installDirectory = root.InstallDirectory;
            this.httpsPort = root.InitialHttpsPort;
        }


        string installDirectory;
        public string InstallDirectory
        {
            get
            {
                return installDirectory;
            }
            set
            {
                // PropertyChanged is raised only when the value differs, so assigning the same
                // value does not refresh bindings.
                if(installDirectory != value)
                {
                    installDirectory = value;
                    OnPropertyChanged("InstallDirectory");
                }
            }
        }


        int httpsPort;
        public int HttpsPort
        {
            get
            {
                return httpsPort;
            }
            set
            {
                if (httpsPort != value)
                {
                    httpsPort = value;
                    OnPropertyChanged("HttpsPort");
                }
            }
        }

        public ICommand ApplyCommand
        {
            get
            {
                if (applyCommand == null)
                    applyCommand = new RelayCommand(
                        param =>
                        {
                            // Both values are written to root before closing, so a close handler
                            // that reads root already sees the edits.
                            root.InstallDirectory = this.installDirectory;
                            root.InitialHttpsPort = this.httpsPort;
                            RequestClose(this, new EventArgs());
                        },
                        param => true);

                return applyCommand;
            }
        }
        
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                    cancelCommand = new RelayCommand(param => RequestClose(this, new EventArgs()),
                        param => true);

                return cancelCommand;
            }
        }

        public ICommand SelectFolderCommand
        {
            get
            {
               if (selectFolderCommand == null)
                    selectFolderCommand = new RelayCommand(
                        param =>
                        {
                            using (var folderBrowserDialog = new FolderBrowserDialog())
                            {
                                // The picker opens at the current directory. On OK it assigns
                                // through the property rather than the field, so bound controls
                                // update. The using block disposes the dialog.
                                folderBrowserDialog.SelectedPath = InstallDirectory;
                                folderBrowserDialog.ShowNewFolderButton = true;
                                folderBrowserDialog.Description = SetupUI.Properties.Resources.ChooseInstallFolder;

                                // Any result other than OK leaves InstallDirectory unchanged.
                                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                                    InstallDirectory = folderBrowserDialog.SelectedPath;
                            }
                        },
                        param => true);

                return selectFolderCommand;
            }
        }
    }
}
