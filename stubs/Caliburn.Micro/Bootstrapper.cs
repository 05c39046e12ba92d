// Stand-in for Caliburn.Micro's WPF layer (Caliburn.Micro.Platform 3.x): the bootstrapper and the assembly list
// the scan module's AppBootstrapper (038) builds its MEF catalog from.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>The assemblies searched for views and view models; the bootstrapper fills it.</summary>
    public static class AssemblySource
    {
        public static readonly IObservableCollection<Assembly> Instance = new BindableCollection<Assembly>();
    }

    /// <summary>
    /// Hooks the running WPF Application: on Initialize it installs the dispatcher-aware platform provider, fills
    /// AssemblySource, calls Configure and routes IoC to GetInstance; Startup and Exit reach OnStartup and OnExit.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private bool _isInitialized;

        protected Application Application { get; set; }

        public void Initialize()
        {
            if (_isInitialized)
                return;
            _isInitialized = true;

            PlatformProvider.Current = new XamlPlatformProvider();
            AssemblySource.Instance.AddRange(SelectAssemblies().Where(a => !AssemblySource.Instance.Contains(a)));

            Application = Application.Current;
            if (Application != null)
            {
                Application.Startup += OnStartup;
                Application.Exit += OnExit;
            }

            Configure();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
        }

        protected virtual IEnumerable<Assembly> SelectAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        protected virtual void Configure()
        {
        }

        protected virtual object GetInstance(Type service, string key)
        {
            return Activator.CreateInstance(service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return new[] { Activator.CreateInstance(service) };
        }

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        /// <summary>Creates the view model through IoC and shows it as the main window.</summary>
        protected void DisplayRootViewFor<TViewModel>(IDictionary<string, object> settings = null)
        {
            DisplayRootViewFor(typeof(TViewModel), settings);
        }

        protected void DisplayRootViewFor(Type viewModelType, IDictionary<string, object> settings = null)
        {
            var windowManager = IoC.Get<IWindowManager>();
            windowManager.ShowWindow(IoC.GetInstance(viewModelType, null), null, settings);
        }
    }
}
