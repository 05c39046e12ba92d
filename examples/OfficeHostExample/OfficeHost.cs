using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;

namespace OfficeHostExample
{
    /// <summary>What Office does with a loaded add-in module: finds its ribbon controls and calls their callbacks.</summary>
    public static class OfficeHost
    {
        /// <summary>The control Office hands to a ribbon callback.</summary>
        private class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id, object context) { Id = id; Context = context; }
            public string Id { get; }
            public object Context { get; }
        }

        /// <summary>The controls the module puts on the ribbon of the given window kind (tabs, groups, their controls).</summary>
        public static IEnumerable<ADXRibbonControl> Ribbon(ADXAddinModule module, ADXRibbons ribbon)
        {
            return module.GetContainer().Components.OfType<ADXRibbonTab>().Where(t => (t.Ribbons & ribbon) != 0)
                .SelectMany(t => t.Controls).SelectMany(g => g.Controls);
        }

        /// <summary>The controls the module adds to an Office context menu (idMso).</summary>
        public static IEnumerable<ADXRibbonControl> ContextMenu(ADXAddinModule module, string contextMenuName)
        {
            return module.GetContainer().Components.OfType<ADXRibbonContextMenu>().Where(c => c.ContextMenuNames.Contains(contextMenuName))
                .SelectMany(c => c.Controls).SelectMany(m => m.Controls);
        }

        /// <summary>The user clicks the control (a check box: to the pressed state given) in the window or selection given as context.</summary>
        public static void Click(ADXAddinModule module, ADXRibbonControl control, object context, bool pressed = false)
        {
            module.OnRibbonAction(new RibbonControl(control.Id, context), pressed);
        }

        /// <summary>Office shows a check box and asks for its state.</summary>
        public static bool GetPressed(ADXAddinModule module, ADXRibbonControl control, object context)
        {
            return module.OnRibbonGetPressed(new RibbonControl(control.Id, context));
        }
    }

    /// <summary>
    /// The user in front of the add-ins' dialogs while it lives: a name dialog is answered with OK (typing
    /// the name given, if any) or Cancel; a message box is read and closed. Works on the thread that creates it.
    /// </summary>
    public sealed class User : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 100 };
        private readonly string _typedName;
        private readonly bool _accept;

        public User(string typedName = null, bool accept = true)
        {
            _typedName = typedName;
            _accept = accept;
            _timer.Tick += OnTick;
            _timer.Start();
        }

        /// <summary>Captions of the message boxes that were shown.</summary>
        public List<string> MessageBoxes { get; } = new List<string>();

        /// <summary>Names proposed in the name dialogs that were shown.</summary>
        public List<string> ProposedNames { get; } = new List<string>();

        private void OnTick(object sender, EventArgs e)
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
            {
                var textBox = form.Controls.OfType<TextBox>().FirstOrDefault();
                if (form.GetType().Name == "MessageBoxForm" || textBox == null)
                {
                    MessageBoxes.Add(form.Text);
                    form.Close();
                    continue;
                }
                ProposedNames.Add(textBox.Text);
                if (_typedName != null) textBox.Text = _typedName;
                ((Button)(_accept ? form.AcceptButton : form.CancelButton)).PerformClick();
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
