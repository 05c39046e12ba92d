// Stand-in for Caliburn.Micro's WPF layer: the window manager (3.x synchronous form) that shows a view model's
// view as a window or dialog and ties the window's lifetime to the screen's activation and close guard.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);

        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    public class WindowManager : IWindowManager
    {
        private static readonly ConditionalWeakTable<Window, object> Dialogs = new ConditionalWeakTable<Window, object>();

        internal static bool IsShownAsDialog(Window window)
        {
            return Dialogs.TryGetValue(window, out _);
        }

        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = CreateWindow(rootModel, true, context, settings);
            Dialogs.Add(window, null);
            return window.ShowDialog();
        }

        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = CreateWindow(rootModel, false, context, settings);
            if (Application.Current != null && Application.Current.MainWindow == null)
                Application.Current.MainWindow = window;
            window.Show();
        }

        protected virtual Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var view = EnsureWindow(rootModel, ViewLocator.LocateForModel(rootModel, null, context), isDialog);
            ViewModelBinder.Bind(rootModel, view, context);

            if (rootModel is IHaveDisplayName && BindingOperations.GetBinding(view, Window.TitleProperty) == null)
                view.SetBinding(Window.TitleProperty, new Binding("DisplayName") { Mode = BindingMode.TwoWay });

            if (settings != null)
            {
                foreach (var pair in settings)
                {
                    var property = view.GetType().GetProperty(pair.Key);
                    if (property != null)
                        property.SetValue(view, pair.Value, null);
                }
            }

            new WindowConductor(rootModel, view);
            return view;
        }

        protected virtual Window EnsureWindow(object model, object view, bool isDialog)
        {
            var window = view as Window;
            if (window == null)
            {
                window = new Window
                {
                    Content = view,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
            }
            if (isDialog)
            {
                var owner = InferOwnerOf(window);
                if (owner != null)
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.Owner = owner;
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            return window;
        }

        protected virtual Window InferOwnerOf(Window window)
        {
            var application = Application.Current;
            if (application == null)
                return null;
            var active = application.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            active = active ?? application.MainWindow;
            return active == window ? null : active;
        }

        /// <summary>
        /// Activates the screen when its window opens, deactivates (closes) it when the window closes, closes the
        /// window when the screen is closed from code, and lets the screen's CanCloseAsync refuse a close.
        /// </summary>
        private class WindowConductor
        {
            private readonly object _model;
            private readonly Window _view;
            private bool _deactivatingFromView;
            private bool _deactivateFromViewModel;
            private bool _actuallyClosing;

            public WindowConductor(object model, Window view)
            {
                _model = model;
                _view = view;

                // Activation is started here but not awaited, so the window can be shown before an
                // asynchronous ActivateAsync finishes, unlike Caliburn.Micro, which activates
                // before showing.
                if (model is IActivate activatable)
                    activatable.ActivateAsync();

                if (model is IDeactivate deactivatable)
                {
                    view.Closed += Closed;
                    deactivatable.Deactivated += Deactivated;
                }

                if (model is IGuardClose)
                    view.Closing += Closing;
            }

            private async void Closed(object sender, EventArgs e)
            {
                _view.Closed -= Closed;
                _view.Closing -= Closing;

                if (_deactivateFromViewModel)
                    return;

                _deactivatingFromView = true;
                await ((IDeactivate)_model).DeactivateAsync(true);
                _deactivatingFromView = false;
            }

            private Task Deactivated(object sender, DeactivationEventArgs e)
            {
                if (!e.WasClosed)
                    return Task.CompletedTask;

                ((IDeactivate)_model).Deactivated -= Deactivated;

                if (_deactivatingFromView)
                    return Task.CompletedTask;

                _deactivateFromViewModel = true;
                _actuallyClosing = true;
                _view.Close();
                _actuallyClosing = false;
                _deactivateFromViewModel = false;
                return Task.CompletedTask;
            }

            private async void Closing(object sender, CancelEventArgs e)
            {
                if (e.Cancel)
                    return;

                if (_actuallyClosing)
                {
                    _actuallyClosing = false;
                    return;
                }

                var dialogResult = IsShownAsDialog(_view) ? _view.DialogResult : null;
                e.Cancel = true;

                var canClose = await ((IGuardClose)_model).CanCloseAsync();
                if (!canClose)
                    return;

                _actuallyClosing = true;
                await Task.Yield();
                if (dialogResult != null && IsShownAsDialog(_view))
                    _view.DialogResult = dialogResult;
                else
                    _view.Close();
            }
        }
    }
}
