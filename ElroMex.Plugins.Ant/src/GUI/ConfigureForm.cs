/*
 * Dialog for the ant colony plugin with two percentage scroll bars, a check box and OK/Cancel
 * buttons whose DialogResult ends ShowDialog. The caller sets the public controls, calls UpdateGUI
 * and reads them back afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElroMex.Plugins.Ant.GUI
{
    public class ConfigureForm : Form
    {
        private IContainer components;
        private Label label1;
        private ImageList imageList;
        private Button buttonCancel;
        private Button buttonOk;
        private Label label2;
        public  HScrollBar hScrollBarFinish;
        public  HScrollBar hScrollBar;
        public CheckBox checkBoxUseSourceColor;
        public ConfigureForm()
        {
            InitializeComponent();
        }
        public void UpdateGUI()
        {
            // Shows values clamped to 100. With Maximum 109 and the default LargeChange of 10, the
            // user can move the bar only to 100.
            label1.Text = "Ant Colony Population Size: " + Math.Min(100, hScrollBar.Value).ToString() + "%";
            label2.Text = "Minimum finish time: " + Math.Min(100, hScrollBarFinish.Value).ToString() + "%";
        }
        private void buttonOk_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void ConfigureForm_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Both scroll bars share this handler, so a change to either one refreshes both labels.
        /// </summary>
        private void hScrollBar_ValueChanged(object sender, EventArgs e)
        {
            UpdateGUI();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigureForm));
            label1 = new Label();
            imageList = new ImageList(components);
            buttonCancel = new Button();
            buttonOk = new Button();
            hScrollBar = new HScrollBar();
            hScrollBarFinish = new HScrollBar();
            label2 = new Label();
            checkBoxUseSourceColor = new CheckBox();
            SuspendLayout();
            // label1
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            label1.Location = new Point(2, 6);
            label1.Name = "label1";
            label1.Size = new Size(137, 13);
            label1.TabIndex = 1;
            label1.Text = "Ant Colony Population Size:";
            // imageList
            imageList.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            imageList.TransparentColor = Color.Fuchsia;
            imageList.Images.SetKeyName(0, "OK.bmp");
            imageList.Images.SetKeyName(1, "CriticalError.bmp");
            // buttonCancel
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.ForeColor = Color.Transparent;
            buttonCancel.ImageIndex = 1;
            buttonCancel.ImageList = imageList;
            buttonCancel.Location = new Point(325, 133);
            buttonCancel.MinimumSize = new Size(23, 23);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(24, 24);
            buttonCancel.TabIndex = 20;
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new EventHandler(buttonCancel_Click);
            // buttonOk
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.ForeColor = Color.Transparent;
            buttonOk.ImageIndex = 0;
            buttonOk.ImageList = imageList;
            buttonOk.Location = new Point(295, 133);
            buttonOk.MinimumSize = new Size(23, 23);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new Size(24, 24);
            buttonOk.TabIndex = 19;
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += new EventHandler(buttonOk_Click);
            // hScrollBar
            hScrollBar.Location = new Point(5, 22);
            hScrollBar.Maximum = 109;
            hScrollBar.Minimum = 1;
            hScrollBar.Name = "hScrollBar";
            hScrollBar.Size = new Size(344, 21);
            hScrollBar.TabIndex = 21;
            hScrollBar.Value = 100;
            hScrollBar.ValueChanged += new EventHandler(hScrollBar_ValueChanged);
            // hScrollBarFinish
            hScrollBarFinish.Location = new Point(5, 75);
            hScrollBarFinish.Maximum = 109;
            hScrollBarFinish.Minimum = 1;
            hScrollBarFinish.Name = "hScrollBarFinish";
            hScrollBarFinish.Size = new Size(344, 21);
            hScrollBarFinish.TabIndex = 23;
            hScrollBarFinish.Value = 100;
            hScrollBarFinish.ValueChanged += new EventHandler(hScrollBar_ValueChanged);
            // label2
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            label2.Location = new Point(2, 59);
            label2.Name = "label2";
            label2.Size = new Size(100, 13);
            label2.TabIndex = 22;
            label2.Text = "Minimum finish time:";
            // checkBoxUseSourceColor
            checkBoxUseSourceColor.AutoSize = true;
            checkBoxUseSourceColor.Checked = true;
            checkBoxUseSourceColor.CheckState = CheckState.Checked;
            checkBoxUseSourceColor.Location = new Point(5, 111);
            checkBoxUseSourceColor.Name = "checkBoxUseSourceColor";
            checkBoxUseSourceColor.Size = new Size(106, 17);
            checkBoxUseSourceColor.TabIndex = 24;
            checkBoxUseSourceColor.Text = "Use source color";
            checkBoxUseSourceColor.UseVisualStyleBackColor = true;
            // ConfigureForm
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            ClientSize = new Size(355, 162);
            Controls.Add(checkBoxUseSourceColor);
            Controls.Add(hScrollBarFinish);
            Controls.Add(label2);
            Controls.Add(hScrollBar);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOk);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ConfigureForm";
            Opacity = 0.95;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Configure";
            Load += new EventHandler(ConfigureForm_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
