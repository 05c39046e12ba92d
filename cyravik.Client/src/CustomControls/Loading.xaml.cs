/*
 * Runs a loading animation made of five storyboards on one canvas and keeps it off when client
 * settings force software rendering. In that case the constructor clears the canvas trigger's
 * actions and stops the storyboards, and Start does nothing. Stop always halts all five.
 */
using System.Windows;
using System.Windows.Controls;

namespace cyravik.Client.CustomControls
{
    /// <summary>
    /// Interaktionslogik für Loading.xaml
    /// </summary>
    public partial class Loading : UserControl
    {
        public Loading()
        {
            InitializeComponent();

            if (DvSettings.CurrentClientSettings.ForceSoftwareRendering)
            {
                //
                // Disable animation for software rendering
                //
                CanvasEventTrigger.Actions.Clear();
                Stop();
            }
        }

        public void Start()
        {
            if (!DvSettings.CurrentClientSettings.ForceSoftwareRendering)
            {
                // Passing true makes each storyboard controllable, which Stop needs in order to
                // halt it later on the same canvas.
                BeginSBP0.Storyboard.Begin(CANVAS, true);
                BeginSBP1.Storyboard.Begin(CANVAS, true);
                BeginSBP2.Storyboard.Begin(CANVAS, true);
                BeginSBP3.Storyboard.Begin(CANVAS, true);
                BeginSBP4.Storyboard.Begin(CANVAS, true);
            }
        }


        public void Stop()
        {
            BeginSBP0.Storyboard.Stop(CANVAS);
            BeginSBP1.Storyboard.Stop(CANVAS);
            BeginSBP2.Storyboard.Stop(CANVAS);
            BeginSBP3.Storyboard.Stop(CANVAS);
            BeginSBP4.Storyboard.Stop(CANVAS);
        }
    }
}
