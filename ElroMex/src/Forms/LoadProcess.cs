/*
 * The progress bar and label are public so the owning code can set them directly. The window stays
 * topmost and centred, with no control box and no taskbar entry.
 */
using System.Windows.Forms;

namespace ElroMex.Forms
{
    /// <summary>
    /// Small progress window, shown while plugins load, pictures are added and slides are shown.
    /// Its owner sets the bar and the label.
    /// </summary>
    public class LoadProcess : Form
    {
        public System.Windows.Forms.ProgressBar progressBar;
        public System.Windows.Forms.Label label;

        public LoadProcess()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 32);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(396, 20);
            this.progressBar.TabIndex = 0;
            // 
            // label
            // 
            this.label.AutoEllipsis = true;
            this.label.Location = new System.Drawing.Point(12, 9);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(396, 18);
            this.label.TabIndex = 1;
            this.label.Text = "ElroMex. Loading...";
            // 
            // LoadProcess
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(420, 64);
            this.ControlBox = false;
            this.Controls.Add(this.label);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "LoadProcess";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ElroMex";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
