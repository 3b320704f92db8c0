/*
 * Shows a borderless splash with the program name, fades it in and out by wall-clock time, then
 * closes itself. Showing the form records the start time and starts a 30 ms timer. Each tick turns
 * the elapsed seconds into a phase and sets Opacity from it, so a late tick skips ahead instead of
 * slowing the fade.
 */
using System;
using System.Windows.Forms;

namespace ElroMex.Forms
{
    /// <summary>
    /// Start window: fades in over FadeTime seconds, fades out over FadeTime seconds, then closes
    /// itself.
    /// </summary>
    public class FormIntro : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Timer timerFade;

        private DateTime _StartTime;
        private double _FadeTime = 1.0;

        /// <summary>
        /// Seconds of the fade in, and again of the fade out
        /// </summary>
        public double FadeTime
        {
            get { return _FadeTime; }
            // The value is read on every tick, so changing it during a fade moves the current
            // phase at once.
            set { _FadeTime = value; }
        }

        public FormIntro()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelName = new System.Windows.Forms.Label();
            this.timerFade = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // labelName
            // 
            this.labelName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F, System.Drawing.FontStyle.Bold);
            this.labelName.ForeColor = System.Drawing.Color.Orange;
            this.labelName.Name = "labelName";
            this.labelName.TabIndex = 0;
            this.labelName.Text = "ElroMex";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // timerFade
            // 
            this.timerFade.Interval = 30;
            this.timerFade.Tick += new System.EventHandler(this.timerFade_Tick);
            // 
            // FormIntro
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Ivory;
            this.ClientSize = new System.Drawing.Size(400, 200);
            this.Controls.Add(this.labelName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormIntro";
            this.Opacity = 0;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ElroMex";
            this.Shown += new System.EventHandler(this.FormIntro_Shown);
            this.ResumeLayout(false);
        }

        private void FormIntro_Shown(object sender, EventArgs e)
        {
            _StartTime = DateTime.Now;
            timerFade.Enabled = true;
        }

        private void timerFade_Tick(object sender, EventArgs e)
        {
            // The phase is counted in fade lengths: with FadeTime 1.5 and 2.25 s elapsed, t = 1.5,
            // so Opacity = 2 - 1.5 = 0.5 on the way out.
            double t = (DateTime.Now - _StartTime).TotalSeconds / _FadeTime;

            // 0..1 fades in, 1..2 fades out, then the window closes.
            if (t >= 2)
            {
                timerFade.Enabled = false;
                Close();
                return;
            }
            Opacity = t < 1 ? t : 2 - t;
        }
    }
}
