using System;
using System.Windows.Forms;

namespace cyravik.Client
{
    public static class ControlExtensions
    {
        /// <summary>Runs the code on the control's UI thread, waiting for it.</summary>
        public static void UIThread(this Control control, Action code)
        {
            if (control.InvokeRequired)
                control.Invoke(code);
            else
                code();
        }
    }
}
