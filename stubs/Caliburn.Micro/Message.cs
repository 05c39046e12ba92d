// Stand-in for Caliburn.Micro's WPF layer: Message.Attach ("[Event E] = [Action M($eventArgs)]" or just "M") and
// Action.Invoke, which call a view-model method and run its IResult / IEnumerable<IResult> as a coroutine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Caliburn.Micro
{
    public static class Message
    {
        /// <summary>
        /// Changing Attach here only adds handlers for the new text and never removes those of the
        /// old text, unlike Caliburn.Micro, which drops the old message's triggers first.
        /// </summary>
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static void SetAttach(DependencyObject d, string attachText)
        {
            d.SetValue(AttachProperty, attachText);
        }

        public static string GetAttach(DependencyObject d)
        {
            return d.GetValue(AttachProperty) as string;
        }

        private static readonly Regex Full = new Regex(@"^\s*\[\s*Event\s+(\w+)\s*\]\s*=\s*\[\s*Action\s+(.+)\]\s*$");

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var text = e.NewValue as string;
            if (string.IsNullOrWhiteSpace(text))
                return;

            foreach (var message in text.Split(';').Where(m => !string.IsNullOrWhiteSpace(m)))
            {
                string eventName;
                string action;
                var match = Full.Match(message);
                if (match.Success)
                {
                    eventName = match.Groups[1].Value;
                    action = match.Groups[2].Value.Trim();
                }
                else
                {
                    eventName = d is ButtonBase || d is MenuItem ? "Click" : "MouseLeftButtonUp";
                    action = message.Trim();
                }

                var methodName = action;
                var parameters = new string[0];
                var open = action.IndexOf('(');
                if (open > 0)
                {
                    methodName = action.Substring(0, open).Trim();
                    parameters = action.Substring(open + 1).TrimEnd(')', ' ').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(p => p.Trim()).ToArray();
                }

                var eventInfo = d.GetType().GetEvent(eventName);
                if (eventInfo == null)
                    throw new ArgumentException(string.Format("{0} has no event {1}.", d.GetType(), eventName));

                var trigger = new Trigger(d, methodName, parameters);
                var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, trigger, typeof(Trigger).GetMethod(nameof(Trigger.Handle)));
                eventInfo.AddEventHandler(d, handler);
            }
        }

        private class Trigger
        {
            private readonly DependencyObject _source;
            private readonly string _methodName;
            private readonly string[] _parameters;

            public Trigger(DependencyObject source, string methodName, string[] parameters)
            {
                _source = source;
                _methodName = methodName;
                _parameters = parameters;
            }

            /// <summary>The target is the first data context, from the source up the tree, that has the method.</summary>
            public void Handle(object sender, EventArgs eventArgs)
            {
                object target = null;
                for (var current = _source; current != null; current = Parent(current))
                {
                    var context = (current as FrameworkElement)?.DataContext;
                    if (context != null && context.GetType().GetMethod(_methodName) != null)
                    {
                        target = context;
                        break;
                    }
                }
                if (target == null)
                    return;

                var values = _parameters.Select(p => Resolve(p, eventArgs)).ToArray();
                Action.Invoke(target, _methodName, Window.GetWindow(_source), _source as FrameworkElement, eventArgs, values);
            }

            private object Resolve(string parameter, EventArgs eventArgs)
            {
                // Only $eventArgs, $source and $dataContext are special here, so "$view" or
                // "$executionContext" arrive as plain strings, unlike Caliburn.Micro, which
                // resolves them.
                switch (parameter.ToLowerInvariant())
                {
                    case "$eventargs": return eventArgs;
                    case "$source": return _source;
                    case "$datacontext": return (_source as FrameworkElement)?.DataContext;
                    default: return parameter.Trim('\'');
                }
            }

            private static DependencyObject Parent(DependencyObject current)
            {
                return current is Visual ? VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            }
        }
    }

    public static class Action
    {
        /// <summary>
        /// Calls the method with the parameters (missing ones take their defaults); a returned IResult or
        /// IEnumerable&lt;IResult&gt; is run as a coroutine whose context carries target, view and source.
        /// </summary>
        public static void Invoke(object target, string methodName, DependencyObject view = null, FrameworkElement source = null, object eventArgs = null, object[] parameters = null)
        {
            var method = target.GetType().GetMethod(methodName);
            var declared = method.GetParameters();
            var values = new object[declared.Length];
            for (var i = 0; i < declared.Length; i++)
            {
                if (parameters != null && i < parameters.Length)
                    values[i] = Convert(parameters[i], declared[i].ParameterType);
                else
                    values[i] = declared[i].HasDefaultValue ? declared[i].DefaultValue : (declared[i].ParameterType.IsValueType ? Activator.CreateInstance(declared[i].ParameterType) : null);
            }

            var returnValue = method.Invoke(target, values);

            IEnumerator<IResult> coroutine = null;
            if (returnValue is IResult result)
                coroutine = new List<IResult> { result }.GetEnumerator();
            else if (returnValue is IEnumerable<IResult> results)
                coroutine = results.GetEnumerator();

            if (coroutine != null)
            {
                var context = new CoroutineExecutionContext { Source = source, View = view, Target = target };
                Coroutine.BeginExecute(coroutine, context, null);
            }
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (value is string text && type != typeof(string))
                return System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
            return value;
        }
    }
}
