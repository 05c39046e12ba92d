/*
 * Boots the Caliburn.Micro application on a MEF container and opens the main window only when
 * running inside the expected host. Configure builds the container from every assembly Caliburn
 * knows about. It also adds one shared window manager, one event aggregator and the container
 * itself. GetInstance then resolves views and services from that container by contract name.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using BootstrapperBase = Caliburn.Micro.BootstrapperBase;
using cyravik.Client.ScanModule.ViewModels;

namespace cyravik.Client.ScanModule
{
    public class AppBootstrapper : BootstrapperBase
    {
        private CompositionContainer container;

        protected override void Configure()
        {
            container = new CompositionContainer(
              new AggregateCatalog(
                  AssemblySource.Instance.Select(
                    x => new AssemblyCatalog(x)).OfType<ComposablePartCatalog>()));

            var batch = new CompositionBatch();

            batch.AddExportedValue<IWindowManager>(new WindowManager());
            batch.AddExportedValue<IEventAggregator>(new EventAggregator());
            batch.AddExportedValue(container);

            container.Compose(batch);
        }

        protected override object GetInstance(
               Type serviceType, string key)
        {
            // An explicit key wins; otherwise the contract name is derived from the type, so a
            // request for IWindowManager finds the instance added in Configure. Only the first
            // export is returned even if several match, and no match throws instead of returning
            // null.
            string contract = string.IsNullOrEmpty(key) ?
              AttributedModelServices.GetContractName(serviceType) : key;
            var exports = container.GetExportedValues<object>(contract);

            if (exports.Count() > 0)
            {
                return exports.First();
            }

            throw new Exception(string.Format(
              "Could not locate any instances of " +
              "contract {0}.",
              contract));
        }

        public AppBootstrapper()
        {
            // Initialize runs Configure, so the container exists before any GetInstance call.
            Initialize();
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // The main window opens only in an application domain named "ScanModuleDomain", under
            // the development host process named here, or on a machine whose name starts with the
            // listed prefix. Any other launch shows a message and shuts the application down.
            if (AppDomain.CurrentDomain.FriendlyName == "ScanModuleDomain" || AppDomain.CurrentDomain.FriendlyName== "cyravik.Client.ScanModule.vshost.exe" || Environment.MachineName.StartsWith("DVDEV"))
            {
                DisplayRootViewFor<MainWindowViewModel>();
            }
            else
            {
                MessageBox.Show("This application cannot be used alone",
                                "cyravik Scan", MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                Application.Current.Shutdown();
            }
        }
    }
}
