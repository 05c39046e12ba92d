/*
 * Window base class that holds the bindable state of a tabbed main window: which tabs, icons and
 * menu entries are visible, the captions and tooltip strings, and the selected tab index. Every
 * value lives in a dependency property, so templates, styles and bindings can read and set it. The
 * constructor creates four routed commands and binds each one on this window, so a command raised
 * inside the window bubbles up here. Each command is then forwarded to the MenuManager, which must
 * be the window's DataContext at the moment the command runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace cyravik.Client.CustomControls
{
    /// <summary>
    /// Has no instance fields of its own; all per-window values are stored as dependency property
    /// values, and the command references are static.
    /// </summary>
    public class TabControlWindow : Window
    {
        #region DependencyProperties

        /// <summary>
        /// Defaults to null, so no image is set until one is assigned or bound. Whether it is shown
        /// is controlled separately by DownloadIconVisible.
        /// </summary>
        public static readonly DependencyProperty DownloadIconProperty =
            DependencyProperty.Register("DownloadIcon", typeof(ImageSource), typeof(TabControlWindow), new PropertyMetadata(null));

        /// <summary>
        /// Registered without metadata, so like every Visibility property here it starts at
        /// default(Visibility), which is Visible (enum value 0). The element stays shown until
        /// something sets it to Hidden or Collapsed.
        /// </summary>
        public static readonly DependencyProperty DownloadIconVisibleProperty =
            DependencyProperty.Register("DownloadIconVisible", typeof(Visibility), typeof(TabControlWindow));

        public static readonly DependencyProperty AdminTabVisibleProperty =
            DependencyProperty.Register("AdminTabVisible", typeof(Visibility), typeof(TabControlWindow));

        public static readonly DependencyProperty ImportTabVisibleProperty =
            DependencyProperty.Register("ImportTabVisible", typeof(Visibility), typeof(TabControlWindow));

        /// <summary>
        /// LogoutVisibility, ChangePasswordVisibility and MenuVisibility follow the same pattern
        /// and likewise start as Visible.
        /// </summary>
        public static readonly DependencyProperty LogoutVisibilityProperty =
            DependencyProperty.Register("LogoutVisibility", typeof(Visibility), typeof(TabControlWindow));

        public static readonly DependencyProperty ChangePasswordVisibilityProperty =
            DependencyProperty.Register("ChangePasswordVisibility", typeof(Visibility), typeof(TabControlWindow));

        public static readonly DependencyProperty MenuVisibilityProperty =
            DependencyProperty.Register("MenuVisibility", typeof(Visibility), typeof(TabControlWindow));

        /// <summary>
        /// A caption default like this applies only while nothing has assigned or bound a value.
        /// Setting the property replaces it for this window instance alone, because each
        /// DependencyObject keeps its own local values.
        /// </summary>
        public static readonly DependencyProperty StartTabTextProperty =
            DependencyProperty.Register("StartTabText", typeof(string), typeof(TabControlWindow), new PropertyMetadata("Start"));

        public static readonly DependencyProperty ObjectTabTextProperty =
            DependencyProperty.Register("ObjectTabText", typeof(string), typeof(TabControlWindow), new PropertyMetadata("Objekt"));

        public static readonly DependencyProperty AdminTabTextProperty =
            DependencyProperty.Register("AdminTabText", typeof(string), typeof(TabControlWindow), new PropertyMetadata("Admin"));

        public static readonly DependencyProperty ImportTabTextProperty =
            DependencyProperty.Register("ImportTabText", typeof(string), typeof(TabControlWindow), new PropertyMetadata("Import"));

        /// <summary>
        /// No metadata, so the index starts at default(int), which is 0. Nothing in this class
        /// compares it with a tab count, so callers must keep it in range for whatever control
        /// binds to it.
        /// </summary>
        public static readonly DependencyProperty SelectedTabIndexProperty =
            DependencyProperty.Register("SelectedTabIndex", typeof(int), typeof(TabControlWindow));                

        /// <summary>
        /// UserText, GroupText and SystemText default to the literal labels given here until set.
        /// </summary>
        public static readonly DependencyProperty UserTextProperty =
            DependencyProperty.Register("UserText", typeof(string), typeof(TabControlWindow), new PropertyMetadata("User"));

        public static readonly DependencyProperty GroupTextProperty =
            DependencyProperty.Register("GroupText", typeof(string), typeof(TabControlWindow), new PropertyMetadata("Group"));

        public static readonly DependencyProperty SystemTextProperty =
            DependencyProperty.Register("SystemText", typeof(string), typeof(TabControlWindow), new PropertyMetadata("System"));

        /// <summary>
        /// The tooltip defaults from here to LogoutToolTip are fixed literals. They appear as
        /// tooltip text whenever no other value has been assigned or bound.
        /// </summary>
        public static readonly DependencyProperty UserToolTipProperty =
            DependencyProperty.Register("UserToolTip", typeof(string), typeof(TabControlWindow), new PropertyMetadata("Usertooltip"));

        public static readonly DependencyProperty GroupToolTipProperty =
            DependencyProperty.Register("GroupToolTip", typeof(string), typeof(TabControlWindow), new PropertyMetadata("Grouptooltip"));

        public static readonly DependencyProperty LanguageToolTipProperty =
            DependencyProperty.Register("LanguageToolTip", typeof(string), typeof(TabControlWindow), new PropertyMetadata("Languagetooltip"));

        public static readonly DependencyProperty ChangePasswordToolTipProperty =
            DependencyProperty.Register("ChangePasswordToolTip", typeof(string), typeof(TabControlWindow), new PropertyMetadata("Changepasswordtooltip"));

        public static readonly DependencyProperty HelpToolTipProperty =
            DependencyProperty.Register("HelpToolTip", typeof(string), typeof(TabControlWindow), new PropertyMetadata("helptooltip"));

        public static readonly DependencyProperty MinimizeToolTipProperty =
            DependencyProperty.Register("MinimizeToolTip", typeof(string), typeof(TabControlWindow), new PropertyMetadata("minimizepasswordtooltip"));

        public static readonly DependencyProperty MaximizeToolTipProperty =
            DependencyProperty.Register("MaximizeToolTip", typeof(string), typeof(TabControlWindow), new PropertyMetadata("Maximizetooltip"));

        public static readonly DependencyProperty CloseToolTipProperty =
            DependencyProperty.Register("CloseToolTip", typeof(string), typeof(TabControlWindow), new PropertyMetadata("closetooltip"));

        public static readonly DependencyProperty LogoutToolTipProperty =
            DependencyProperty.Register("LogoutToolTip", typeof(string), typeof(TabControlWindow), new PropertyMetadata("Logoutpasswordtooltip"));


        /// <summary>
        /// These four ICommand properties have no instance wrapper in this class. Their names
        /// belong to the static RoutedCommand properties in the Commands region, which return
        /// different objects, so these values are reached through GetValue and SetValue on the
        /// registered fields.
        /// </summary>
        public static readonly DependencyProperty ChangePasswordCommandProperty =
            DependencyProperty.Register("ChangePasswordCommand", typeof(ICommand), typeof(TabControlWindow));

        public static readonly DependencyProperty LogoutCommandProperty =
            DependencyProperty.Register("LogoutCommand", typeof(ICommand), typeof(TabControlWindow));

        public static readonly DependencyProperty OpenHelpCommandProperty =
            DependencyProperty.Register("OpenHelpCommand", typeof(ICommand), typeof(TabControlWindow));

        public static readonly DependencyProperty ChangeLanguageCommandProperty =
            DependencyProperty.Register("ChangeLanguageCommand", typeof(ICommand), typeof(TabControlWindow));
        #endregion

        #region Properties
        /// <summary>
        /// Display Download icon
        /// </summary>
        public ImageSource DownloadIcon
        {
            // The cast holds for any stored value because the property is registered as
            // ImageSource, and SetValue rejects values of other types.
            get
            {
                return (ImageSource)GetValue(DownloadIconProperty);
            }
            set
            {
                SetValue(DownloadIconProperty, value);                
            }
        }

        public Visibility DownloadIconVisible
        {
            get
            {
                // The unboxing cast always succeeds: a Visibility dependency property always holds
                // a boxed Visibility, at least its default.
                return (Visibility)GetValue(DownloadIconVisibleProperty);
            }
            set
            {
                SetValue(DownloadIconVisibleProperty, value);
            }
        }

        public Visibility AdminTabVisible
        {
            get
            {
                return (Visibility)GetValue(AdminTabVisibleProperty);
            }
            set
            {
                SetValue(AdminTabVisibleProperty, value);
            }
        }

        public Visibility ImportTabVisible
        {
            get
            {
                return (Visibility)GetValue(ImportTabVisibleProperty);
            }
            set
            {
                SetValue(ImportTabVisibleProperty, value);
            }
        }

        public Visibility LogoutVisibility
        {
            get { return (Visibility)GetValue(LogoutVisibilityProperty); }
            set { SetValue(LogoutVisibilityProperty, value); }
        }

        public Visibility ChangePasswordVisibility
        {
            get { return (Visibility)GetValue(ChangePasswordVisibilityProperty); }
            set { SetValue(ChangePasswordVisibilityProperty, value); }
        }


        public System.Windows.Visibility MenuVisibility
        {
            get { return (Visibility)GetValue(MenuVisibilityProperty); }
            set { SetValue(MenuVisibilityProperty, value); }
        }

        public string StartTabText
        {
            get { return (string)GetValue(StartTabTextProperty); }
            set { SetValue(StartTabTextProperty, value); }
        }

        public string ObjectTabText
        {
            get { return (string)GetValue(ObjectTabTextProperty); }
            set { SetValue(ObjectTabTextProperty, value); }
        }

        public string AdminTabText
        {
            get { return (string)GetValue(AdminTabTextProperty); }
            set { SetValue(AdminTabTextProperty, value); }
        }


        public string ImportTabText
        {
            get { return (string)GetValue(ImportTabTextProperty); }
            set { SetValue(ImportTabTextProperty, value); }
        }

        public int SelectedTabIndex
        {
            get
            {
                // Returns 0 until a value is set, because no default was registered.
                return (int)GetValue(SelectedTabIndexProperty);
            }
            set
            {
                SetValue(SelectedTabIndexProperty, value);
            }
        }


        public string UserText
        {
            get { return (string)GetValue(UserTextProperty); }
            set { SetValue(UserTextProperty, value); }
        }

        public string GroupText
        {
            get { return (string)GetValue(GroupTextProperty); }
            set { SetValue(GroupTextProperty, value); }
        }

        public string SystemText
        {
            get { return (string)GetValue(SystemTextProperty); }
            set { SetValue(SystemTextProperty, value); }
        }

        public string UserToolTip
        {
            get { return (string)GetValue(UserToolTipProperty); }
            set { SetValue(UserToolTipProperty, value); }
        }

        public string GroupToolTip
        {
            get { return (string)GetValue(GroupToolTipProperty); }
            set { SetValue(GroupToolTipProperty, value); }
        }

        public string LanguageToolTip
        {
            get { return (string)GetValue(LanguageToolTipProperty); }
            set { SetValue(LanguageToolTipProperty, value); }
        }

        public string ChangePasswordToolTip
        {
            get { return (string)GetValue(ChangePasswordToolTipProperty); }
            set { SetValue(ChangePasswordToolTipProperty, value); }
        }

        public string HelpToolTip
        {
            get { return (string)GetValue(HelpToolTipProperty); }
            set { SetValue(HelpToolTipProperty, value); }
        }

        public string MinimizeToolTip
        {
            get { return (string)GetValue(MinimizeToolTipProperty); }
            set { SetValue(MinimizeToolTipProperty, value); }
        }

        public string MaximizeToolTip
        {
            get { return (string)GetValue(MaximizeToolTipProperty); }
            set { SetValue(MaximizeToolTipProperty, value); }
        }

        public string CloseToolTip
        {
            get { return (string)GetValue(CloseToolTipProperty); }
            set { SetValue(CloseToolTipProperty, value); }
        }

        public string LogoutToolTip
        {
            get { return (string)GetValue(LogoutToolTipProperty); }
            set { SetValue(LogoutToolTipProperty, value); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Static field shared by every TabControlWindow. Each constructor call replaces it with a
        /// new RoutedCommand, so after several windows are created it refers to the most recently
        /// constructed window's command.
        /// </summary>
        private static RoutedCommand changePasswordCommand;
        /// <summary>
        /// Returns null before the first TabControlWindow is constructed, because the field is
        /// assigned only in the constructor.
        /// </summary>
        public static RoutedCommand ChangePasswordCommand
        {
            get { return changePasswordCommand; }
        }

        private static RoutedCommand logoutCommand;
        /// <summary>
        /// Same lifecycle as ChangePasswordCommand: null until a window is built, then the newest
        /// window's command.
        /// </summary>
        public static RoutedCommand LogoutCommand
        {
            get { return logoutCommand; }
        }

        private static RoutedCommand openHelpCommand;
        /// <summary>
        /// Same lifecycle as the other static commands. The same holds for ChangeLanguageCommand
        /// below.
        /// </summary>
        public static RoutedCommand OpenHelpCommand
        {
            get { return openHelpCommand; }
        }

        private static RoutedCommand changeLanguageCommand;
        public static RoutedCommand ChangeLanguageCommand
        {
            get { return changeLanguageCommand; }
        }

        #endregion

        /// <summary>
        /// Wires each of the four commands in the same steps. It creates the RoutedCommand,
        /// attaches an Executed handler that forwards sender and arguments to MenuManager, and
        /// attaches a CanExecute handler. It then adds the binding to this window's
        /// CommandBindings.
        /// </summary>
        public TabControlWindow()
        {
            // A new command object is created per window. A binding matches only its own command
            // instance, so a command taken from an older window is handled by that older window's
            // binding, not this one.
            changePasswordCommand = new RoutedCommand("ChangePasswordCommand", typeof(TabControlWindow));
            CommandBinding changPasswordBinding = new CommandBinding();
            changPasswordBinding.Command = changePasswordCommand;
            // MenuManager is looked up when the command executes, not at construction, so
            // DataContext may be set after the constructor runs. If DataContext is null or another
            // type when the command fires, the as-cast yields null and the call throws
            // NullReferenceException.
            changPasswordBinding.Executed += (sender, e) => { (this.DataContext as cyravik.Client.Menu.MenuManager).OnPasswordChange(sender, e); };
            // Always reports the command as executable, so elements using it stay enabled as far
            // as this binding is concerned.
            changPasswordBinding.CanExecute += (sender, e) => { e.CanExecute = true; };
            // Adding the binding to the window lets it handle the command for any element inside
            // the window, because routed commands bubble up from the target until a binding
            // handles them.
            this.CommandBindings.Add(changPasswordBinding);

            logoutCommand = new RoutedCommand("LogoutCommand", typeof(TabControlWindow));
            CommandBinding logoutBinding = new CommandBinding();
            logoutBinding.Command = logoutCommand;
            // Same DataContext requirement as the password command; calls OnLogout with the routed
            // sender and arguments.
            logoutBinding.Executed += (sender, e) => { (this.DataContext as cyravik.Client.Menu.MenuManager).OnLogout(sender, e); };
            logoutBinding.CanExecute += (sender, e) => { e.CanExecute = true; };
            this.CommandBindings.Add(logoutBinding);

            openHelpCommand = new RoutedCommand("OpenHelpCommand", typeof(TabControlWindow));
            CommandBinding openHelpBinding = new CommandBinding();
            openHelpBinding.Command = openHelpCommand;
            // Forwards to OnOpenHelp under the same DataContext requirement.
            openHelpBinding.Executed += (sender, e) => { (this.DataContext as cyravik.Client.Menu.MenuManager).OnOpenHelp(sender, e); };
            openHelpBinding.CanExecute += (sender, e) => { e.CanExecute = true; };
            this.CommandBindings.Add(openHelpBinding);

            changeLanguageCommand = new RoutedCommand("ChangeLanguageCommand", typeof(TabControlWindow));
            CommandBinding changeLanguageBinding = new CommandBinding();
            changeLanguageBinding.Command = changeLanguageCommand;
            // Forwards to OnChangeLanguage under the same DataContext requirement.
            changeLanguageBinding.Executed += (sender, e) => { (this.DataContext as cyravik.Client.Menu.MenuManager).OnChangeLanguage(sender, e); };
            changeLanguageBinding.CanExecute += (sender, e) => { e.CanExecute = true; };
            this.CommandBindings.Add(changeLanguageBinding);

        }        
    }
}
