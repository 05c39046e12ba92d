/*
 * A Windows Forms control that plays one sound file with Play, Pause and Stop buttons, shows the
 * file's length, and keeps a slider in step with the playback position. The constructor opens the
 * file, and the Load handler then fills in the texts, images, length and slider range from it.
 * Play starts a timer whose ticks copy the position onto the slider and run the Stop reset once
 * playback ends. Dragging the slider seeks the file. StopPlayback lets the host halt playback and
 * dispose of the file.
 */
namespace cyravik.Client.Viewer.Multimedia
{
    using Org.Mentalis.Multimedia;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class ctlSoundPlayer : UserControl
    {
        private Button btnPause;
        private Button btnPlay;
        private Button btnStop;
        private IContainer components = null;
        private ColorSlider csMultimedia;
        private MediaFile _mediaFile = null;
        private const string _pauseImage = "imgMultimediaPause";
        private const string _playImage = "imgMultimediaPlay";
        private const string _stopImage = "imgMultimediaStop";
        private Label lblLength;
        private clsHelper myHelper = new clsHelper();
        private System.Windows.Forms.Timer timerMultimedia;
        private TextBox txtLength;

        public ctlSoundPlayer(string mediaFile)
        {
            this.InitializeComponent();
            this._mediaFile = new SoundFile(mediaFile);
        }

        private void btnPause_Click(object sender, EventArgs e)
        {
            // Flips the paused flag, so one button both pauses and resumes.
            this._mediaFile.Paused = !this._mediaFile.Paused;
        }

        private void btnPlay_Click(object sender, EventArgs e)
        {
            this.btnPlay.Enabled = false;
            this.btnPause.Enabled = true;
            this.btnStop.Enabled = true;
            // Position 0 means the file was never started or was reset by Stop, so Play starts it.
            // Any other position sets Paused on and then off instead of calling Play, which keeps
            // the current position.
            if (this._mediaFile.Position == 0)
            {
                this._mediaFile.Play();
            }
            else
            {
                this._mediaFile.Paused = true;
                this._mediaFile.Paused = false;
            }
            this.timerMultimedia.Start();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            // The timer stops first so no tick can move the slider during the reset.
            this.timerMultimedia.Stop();
            this.btnPlay.Enabled = true;
            this.btnPause.Enabled = false;
            this.btnStop.Enabled = false;
            this.csMultimedia.Value = 0;
            this._mediaFile.Stop();
            // Setting Position back to 0 sends the next Play click down the Play() branch.
            this._mediaFile.Position = 0;
        }

        public void StopPlayback()
        {
            if (this._mediaFile != null)
            {
                // Stop is called only while the file is playing, but the file is disposed in every
                // state.
                if (this._mediaFile.Status == StatusInfo.Playing)
                {
                    this._mediaFile.Stop();
                }
                this._mediaFile.Dispose();
            }
        }

        private void csMultimedia_Scroll(object sender, ScrollEventArgs e)
        {
            if (this._mediaFile != null)
            {
                // The status is read before seeking, so the earlier state decides what follows the
                // jump: playing gets a pause and unpause, and paused is set paused again.
                StatusInfo status = this._mediaFile.Status;
                this._mediaFile.Position = e.NewValue;
                if (status == StatusInfo.Playing)
                {
                    this._mediaFile.Paused = true;
                    this._mediaFile.Paused = false;
                }
                else if (status == StatusInfo.Paused)
                {
                    this._mediaFile.Paused = true;
                }
            }
        }

        private void ctlSoundPlayer_Load(object sender, EventArgs e)
        {
            this.lblLength.Text = this.myHelper.RS("MultimediaDuration");
            this.btnPlay.Image = this.myHelper.RI("imgMultimediaPlay");
            this.btnPause.Image = this.myHelper.RI("imgMultimediaPause");
            this.btnPause.Enabled = false;
            this.btnStop.Image = this.myHelper.RI("imgMultimediaStop");
            this.btnStop.Enabled = false;
            // Length is taken as milliseconds, so 65000 shows as "00:01:05".
            TimeSpan span = new TimeSpan(0, 0, 0, 0, this._mediaFile.Length);
            this.txtLength.Text = span.ToString();
            this.csMultimedia.Minimum = 0;
            // The slider range runs from 0 to Length + 1.
            this.csMultimedia.Maximum = this._mediaFile.Length + 1;
            this.csMultimedia.Value = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.lblLength = new Label();
            this.txtLength = new TextBox();
            this.btnPlay = new Button();
            this.btnPause = new Button();
            this.btnStop = new Button();
            this.timerMultimedia = new System.Windows.Forms.Timer(this.components);
            this.csMultimedia = new ColorSlider();
            base.SuspendLayout();
            this.lblLength.Location = new Point(0x17, 0x16);
            this.lblLength.Name = "lblLength";
            this.lblLength.Size = new Size(0x45, 20);
            this.lblLength.TabIndex = 0;
            this.txtLength.Enabled = false;
            this.txtLength.Location = new Point(0x5e, 0x13);
            this.txtLength.Name = "txtLength";
            this.txtLength.Size = new Size(0xeb, 20);
            this.txtLength.TabIndex = 2;
            this.btnPlay.Location = new Point(0x16, 0x37);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new Size(0x58, 0x2e);
            this.btnPlay.TabIndex = 4;
            this.btnPlay.UseVisualStyleBackColor = true;
            this.btnPlay.Click += new EventHandler(this.btnPlay_Click);
            this.btnPause.Location = new Point(0x84, 0x37);
            this.btnPause.Name = "btnPause";
            this.btnPause.Size = new Size(0x58, 0x2e);
            this.btnPause.TabIndex = 5;
            this.btnPause.UseVisualStyleBackColor = true;
            this.btnPause.Click += new EventHandler(this.btnPause_Click);
            this.btnStop.Location = new Point(0xf1, 0x37);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new Size(0x58, 0x2e);
            this.btnStop.TabIndex = 6;
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new EventHandler(this.btnStop_Click);
            this.timerMultimedia.Tick += new EventHandler(this.timerMultimedia_Tick);
            this.csMultimedia.BackColor = Color.Transparent;
            this.csMultimedia.BorderRoundRectSize = new Size(8, 8);
            this.csMultimedia.LargeChange = 5;
            this.csMultimedia.Location = new Point(20, 0x6b);
            this.csMultimedia.Name = "csMultimedia";
            this.csMultimedia.Size = new Size(0x135, 30);
            this.csMultimedia.SmallChange = 1;
            this.csMultimedia.TabIndex = 7;
            this.csMultimedia.Text = "csMultimedia";
            this.csMultimedia.ThumbRoundRectSize = new Size(8, 8);
            this.csMultimedia.Scroll += new ScrollEventHandler(this.csMultimedia_Scroll);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.csMultimedia);
            base.Controls.Add(this.btnStop);
            base.Controls.Add(this.btnPause);
            base.Controls.Add(this.btnPlay);
            base.Controls.Add(this.txtLength);
            base.Controls.Add(this.lblLength);
            base.Name = "ctlSoundPlayer";
            base.Size = new Size(0x15b, 0xab);
            base.Load += new EventHandler(this.ctlSoundPlayer_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void timerMultimedia_Tick(object sender, EventArgs e)
        {
            if (this._mediaFile != null)
            {
                // A Stopped or Unknown status runs the same reset as the Stop button, which
                // re-enables Play.
                if ((this._mediaFile.Status == StatusInfo.Stopped) || (this._mediaFile.Status == StatusInfo.Unknown))
                {
                    this.btnStop_Click(sender, e);
                }
                // After that reset, Position is 0, so the slider returns to the start.
                this.csMultimedia.Value = this._mediaFile.Position;
            }
        }
    }
}
