using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace WinForms.Tests
{
    /// <summary>
    /// Runs every form of the tests on one STA thread (Mono's WinForms keeps its state per thread)
    /// and reaches the forms' controls and handlers by name.
    /// </summary>
    internal static class Ui
    {
        private static readonly object _lock = new object();

        public static void Run(Action action)
        {
            lock (_lock)
            {
                Exception error = null;
                var thread = new Thread(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                // A message box left open by a failing path would block for ever.
                if (!thread.Join(TimeSpan.FromSeconds(90)))
                    throw new TimeoutException("The form did not finish (a message box may be open).");
                if (error != null)
                    throw new Exception(error.Message, error);
            }
        }

        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(object form, string field)
        {
            return (T)form.GetType().GetField(field, Any).GetValue(form);
        }

        /// <summary>Calls an event handler or other method of the form, as a click would.</summary>
        public static object Call(object form, string method, params object[] args)
        {
            try
            {
                return form.GetType().GetMethod(method, Any).Invoke(form, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        public static void Click(object form, string handler)
        {
            Call(form, handler, form, EventArgs.Empty);
        }
    }
}
