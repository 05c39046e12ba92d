// Stand-in for Caliburn.Micro's WPF layer: naming conventions that find a view model's view
// (…ViewModels.XViewModel → …Views.XView) and bind the two (DataContext, named buttons and menu items to methods).
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Caliburn.Micro
{
    public static class ViewLocator
    {
        /// <summary>
        /// The context argument is ignored here and a new view is always built, unlike
        /// Caliburn.Micro, which uses the context to choose the view type.
        /// </summary>
        public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            var modelType = model.GetType();
            var viewTypeName = modelType.FullName.Replace(".ViewModels.", ".Views.");
            if (viewTypeName.EndsWith("ViewModel"))
                viewTypeName = viewTypeName.Substring(0, viewTypeName.Length - "Model".Length);

            var viewType = AssemblySource.Instance.Concat(new[] { modelType.Assembly })
                .Select(a => a.GetType(viewTypeName, false))
                .FirstOrDefault(t => t != null);
            if (viewType == null)
                return new TextBlock { Text = string.Format("Cannot find view for {0}.", modelType) };

            var view = (UIElement)Activator.CreateInstance(viewType);
            InitializeComponent(view);
            return view;
        }

        /// <summary>Views written as XAML without code-behind are loaded through their generated InitializeComponent.</summary>
        public static void InitializeComponent(object element)
        {
            var method = element.GetType().GetMethod("InitializeComponent", BindingFlags.Public | BindingFlags.Instance);
            method?.Invoke(element, null);
        }
    }

    public static class ViewModelBinder
    {
        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            if (view is FrameworkElement element)
            {
                element.DataContext = viewModel;
                BindActions(viewModel, element);
            }

            if (viewModel is IViewAware viewAware)
                viewAware.AttachView(view, context);
        }

        /// <summary>A button or menu item named like a public method of the view model runs that method on Click.</summary>
        private static void BindActions(object viewModel, FrameworkElement view)
        {
            var methods = viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance);
            foreach (var named in NamedElements(view))
            {
                if (!(named is ButtonBase) && !(named is MenuItem))
                    continue;
                if (!string.IsNullOrEmpty(Message.GetAttach(named)))
                    continue;
                if (methods.Any(m => m.Name == named.Name))
                    Message.SetAttach(named, named.Name);
            }
        }

        private static System.Collections.Generic.IEnumerable<FrameworkElement> NamedElements(FrameworkElement root)
        {
            var pending = new System.Collections.Generic.Stack<object>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                if (current is FrameworkElement fe && !string.IsNullOrEmpty(fe.Name))
                    yield return fe;
                if (current is DependencyObject d)
                {
                    foreach (var child in LogicalTreeHelper.GetChildren(d))
                        pending.Push(child);
                }
                if (current is Control control && control.ContextMenu != null)
                    pending.Push(control.ContextMenu);
            }
        }
    }
}
