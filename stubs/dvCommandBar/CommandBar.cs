// Stand-in for the dvCommandBar toolbar library (not served by any registry): a CommandBarManager
// hosting CommandBars whose items are drawn by a WinForms ToolStrip. Only the members the viewer
// control (045) calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace dvCommandBar
{
    public enum CommandBarStyle
    {
        Standard,
        Menu
    }

    /// <summary>
    /// Hosts the command bars, one below the other, docked to the top of its parent.
    /// </summary>
    public class CommandBarManager : Control
    {
        private readonly CommandBarCollection _commandBars;

        public CommandBarManager()
        {
            _commandBars = new CommandBarCollection(this);
            this.Dock = DockStyle.Top;
        }

        public CommandBarCollection CommandBars
        {
            get { return _commandBars; }
        }

        internal void Arrange()
        {
            int height = 0;
            foreach (CommandBar bar in _commandBars)
                height += bar.Height;
            this.Height = height;
        }
    }

    public class CommandBarCollection : IEnumerable<CommandBar>
    {
        private readonly CommandBarManager _manager;
        private readonly List<CommandBar> _bars = new List<CommandBar>();

        internal CommandBarCollection(CommandBarManager manager)
        {
            _manager = manager;
        }

        public int Count { get { return _bars.Count; } }

        public CommandBar this[int index] { get { return _bars[index]; } }

        public void Add(CommandBar commandBar)
        {
            _bars.Add(commandBar);
            commandBar.Dock = DockStyle.Top;
            _manager.Controls.Add(commandBar);
            commandBar.BringToFront();
            _manager.Arrange();
        }

        public IEnumerator<CommandBar> GetEnumerator() { return _bars.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _bars.GetEnumerator(); }
    }

    /// <summary>
    /// One toolbar. Its Items hold the command bar items; each is shown through a ToolStrip item.
    /// </summary>
    public class CommandBar : ToolStrip
    {
        private readonly CommandBarItemCollection _items;

        public CommandBar() : this(CommandBarStyle.Standard)
        {
        }

        public CommandBar(CommandBarStyle style)
        {
            this.Style = style;
            this.GripStyle = ToolStripGripStyle.Hidden;
            this.RenderMode = ToolStripRenderMode.System;
            this.CanOverflow = true;
            _items = new CommandBarItemCollection(this);
        }

        public CommandBarStyle Style { get; private set; }

        public new CommandBarItemCollection Items
        {
            get { return _items; }
        }

        internal ToolStripItemCollection StripItems
        {
            get { return base.Items; }
        }
    }

    public class CommandBarItemCollection : IEnumerable<CommandBarItem>
    {
        private readonly CommandBar _bar;
        private readonly List<CommandBarItem> _items = new List<CommandBarItem>();

        internal CommandBarItemCollection(CommandBar bar)
        {
            _bar = bar;
        }

        public int Count { get { return _items.Count; } }

        public CommandBarItem this[int index] { get { return _items[index]; } }

        public void Add(CommandBarItem item)
        {
            _items.Add(item);
            _bar.StripItems.Add(item.ToolStripItem);
        }

        public void AddSeparator()
        {
            this.Add(new CommandBarSeparator());
        }

        public IEnumerator<CommandBarItem> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _items.GetEnumerator(); }
    }

    /// <summary>
    /// Base of all items: text, image, enabled and visible state, and the Click event.
    /// </summary>
    public abstract class CommandBarItem
    {
        private readonly ToolStripItem _toolStripItem;

        protected CommandBarItem(ToolStripItem toolStripItem)
        {
            _toolStripItem = toolStripItem;
            _toolStripItem.Click += delegate (object sender, EventArgs e) { this.OnClick(e); };
        }

        internal ToolStripItem ToolStripItem { get { return _toolStripItem; } }

        public event EventHandler Click;

        public string Text
        {
            get { return _toolStripItem.Text; }
            set { _toolStripItem.Text = value; }
        }

        public Image Image
        {
            get { return _toolStripItem.Image; }
            set { _toolStripItem.Image = value; }
        }

        public bool IsEnabled
        {
            get { return _toolStripItem.Enabled; }
            set { _toolStripItem.Enabled = value; }
        }

        public bool IsVisible
        {
            get { return _toolStripItem.Available; }
            set { _toolStripItem.Available = value; }
        }

        /// <summary>True while the item is shown on its bar.</summary>
        public bool Visible
        {
            get { return this.IsVisible; }
            set { this.IsVisible = value; }
        }

        protected virtual void OnClick(EventArgs e)
        {
            if (this.Click != null)
                this.Click(this, e);
        }
    }

    public class CommandBarSeparator : CommandBarItem
    {
        public CommandBarSeparator() : base(new ToolStripSeparator())
        {
        }
    }

    /// <summary>
    /// A button showing an image, with the text as its tool tip.
    /// </summary>
    public class CommandBarButton : CommandBarItem
    {
        public CommandBarButton(Image image, string text) : base(CreateButton(image, text))
        {
        }

        public CommandBarButton(Image image, string text, EventHandler clickHandler) : this(image, text)
        {
            if (clickHandler != null)
                this.Click += clickHandler;
        }

        public CommandBarButton(string text) : this(null, text)
        {
        }

        internal static ToolStripButton CreateButton(Image image, string text)
        {
            ToolStripButton button = new ToolStripButton(text, image);
            button.DisplayStyle = image != null ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
            button.ToolTipText = text;
            return button;
        }
    }

    /// <summary>
    /// A button with a checked state. The state is set by the owner (IsChecked), not by the click.
    /// </summary>
    public class CommandBarCheckBox : CommandBarItem
    {
        public CommandBarCheckBox(Image image, string text) : base(CommandBarButton.CreateButton(image, text))
        {
        }

        public CommandBarCheckBox(string text) : this(null, text)
        {
        }

        public bool IsChecked
        {
            get { return ((ToolStripButton)this.ToolStripItem).Checked; }
            set { ((ToolStripButton)this.ToolStripItem).Checked = value; }
        }
    }

    /// <summary>
    /// Base of items that host a WinForms control on the bar.
    /// </summary>
    public abstract class CommandBarControl : CommandBarItem
    {
        protected CommandBarControl(string text, Control control) : base(new ToolStripControlHost(control))
        {
            this.ToolStripItem.ToolTipText = text;
        }

        /// <summary>Enables or disables the hosted control.</summary>
        public bool Enabled
        {
            get { return this.IsEnabled; }
            set { this.IsEnabled = value; }
        }
    }

    public class CommandBarComboBox : CommandBarControl
    {
        private readonly ComboBox _comboBox;

        public CommandBarComboBox(string text, ComboBox comboBox) : base(text, comboBox)
        {
            _comboBox = comboBox;
        }

        public ComboBox ComboBox { get { return _comboBox; } }
    }

    public class CommandBarTextBox : CommandBarControl
    {
        private readonly TextBox _textBox;

        public CommandBarTextBox(string text, TextBox textBox) : base(text, textBox)
        {
            _textBox = textBox;
        }

        public TextBox TextBox { get { return _textBox; } }
    }
}
