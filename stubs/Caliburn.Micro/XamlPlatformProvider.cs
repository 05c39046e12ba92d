// Stand-in for Caliburn.Micro's WPF layer: the platform provider that runs Core's Execute.OnUIThread calls and
// view-close requests on the WPF dispatcher.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public class XamlPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher _dispatcher = Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;

        public bool InDesignMode => false;

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(System.Action action)
        {
            _dispatcher.BeginInvoke(action);
        }

        public void OnUIThread(System.Action action)
        {
            if (_dispatcher.CheckAccess())
                action();
            else
                _dispatcher.Invoke(action);
        }

        public Task OnUIThreadAsync(Func<Task> action)
        {
            return _dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        public object GetFirstNonGeneratedView(object view)
        {
            return view;
        }

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            var element = view as FrameworkElement;
            if (element == null || element.IsLoaded)
            {
                handler(view);
                return;
            }
            RoutedEventHandler loaded = null;
            loaded = (s, e) =>
            {
                element.Loaded -= loaded;
                handler(view);
            };
            element.Loaded += loaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            var element = view as FrameworkElement;
            if (element == null)
            {
                handler(view);
                return;
            }
            EventHandler updated = null;
            updated = (s, e) =>
            {
                element.LayoutUpdated -= updated;
                handler(view);
            };
            element.LayoutUpdated += updated;
        }

        /// <summary>
        /// A screen inside a conductor is closed by it; a window is closed by setting its DialogResult (dialogs) or by
        /// Close(). The window's Closing handler of the WindowManager asks the screen's CanCloseAsync first.
        /// </summary>
        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            if (viewModel is IChild child && child.Parent is IConductor conductor)
                return ct => conductor.CloseItemAsync(viewModel, ct);

            foreach (var view in views)
            {
                if (view is Window window)
                {
                    return ct =>
                    {
                        // Close requests may come from other threads (the client calls Close across the AppDomain).
                        OnUIThread(() =>
                        {
                            if (dialogResult != null && WindowManager.IsShownAsDialog(window))
                                window.DialogResult = dialogResult;
                            else
                                window.Close();
                        });
                        return Task.FromResult(true);
                    };
                }
            }
            return ct => Task.FromResult(true);
        }
    }
}
