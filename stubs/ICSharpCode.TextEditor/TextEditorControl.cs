// Stand-in for ICSharpCode.TextEditor (not served): TextEditorControl is a multi-line WinForms text box
// in a user control. Text and Document.TextContent are the box's text; highlighting names are kept but
// nothing is coloured.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor
{
    public class TextEditorControl : UserControl
    {
        private readonly TextBox _textBox;
        private bool _convertTabsToSpaces;

        public TextEditorControl()
        {
            _textBox = new TextBox
            {
                Multiline = true,
                AcceptsReturn = true,
                AcceptsTab = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                Dock = DockStyle.Fill,
                Font = new Font(FontFamily.GenericMonospace, 9f)
            };
            _textBox.TextChanged += (s, e) => OnTextChanged(e);
            _textBox.KeyPress += TextBox_KeyPress;
            Controls.Add(_textBox);
            Document = new TextDocument(this);
        }

        public IDocument Document { get; private set; }

        /// <summary>The name of the highlighting last asked for ("SQL", "XML", "Boo").</summary>
        public string HighlightingName { get; private set; }

        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return _textBox.Text; }
            set { _textBox.Text = (value ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\r\n"); }
        }

        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        public new event EventHandler TextChanged
        {
            add { base.TextChanged += value; }
            remove { base.TextChanged -= value; }
        }

        public bool IsReadOnly
        {
            get { return _textBox.ReadOnly; }
            set { _textBox.ReadOnly = value; }
        }

        public bool ConvertTabsToSpaces
        {
            get { return _convertTabsToSpaces; }
            set { _convertTabsToSpaces = value; }
        }

        public new BorderStyle BorderStyle
        {
            get { return _textBox.BorderStyle; }
            set { _textBox.BorderStyle = value; }
        }

        /// <summary>
        /// Only records the name, unlike the real control, which loads that highlighting for the
        /// document.
        /// </summary>
        public void SetHighlighting(string name)
        {
            HighlightingName = name;
        }

        private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (_convertTabsToSpaces && e.KeyChar == '\t' && !_textBox.ReadOnly)
            {
                _textBox.SelectedText = "    ";
                e.Handled = true;
            }
        }

        private sealed class TextDocument : IDocument
        {
            private readonly TextEditorControl _owner;

            public TextDocument(TextEditorControl owner)
            {
                _owner = owner;
            }

            public string TextContent
            {
                get { return _owner.Text; }
                set { _owner.Text = value; }
            }
        }
    }
}
