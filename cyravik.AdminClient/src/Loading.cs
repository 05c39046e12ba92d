using System.Windows;
using System.Windows.Controls;

namespace cyravik.AdminClient
{
    /// <summary>
    /// Loading screen shown under the browser while the admin web UI (re)loads.
    /// </summary>
    public class Loading : UserControl
    {
        private readonly ProgressBar _progress;

        public Loading()
        {
            // A fixed 200 by 12 bar, centred in whatever space the control is given.
            _progress = new ProgressBar
            {
                Width = 200,
                Height = 12,
                IsIndeterminate = true,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            Content = _progress;
        }

        public void Start()
        {
            _progress.IsIndeterminate = true;
        }

        /// <summary>
        /// Stop does not hide the bar: it stays shown at its default value, and Start resumes the
        /// animation.
        /// </summary>
        public void Stop()
        {
            _progress.IsIndeterminate = false;
        }
    }
}
