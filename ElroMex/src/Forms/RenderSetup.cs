/*
 * Collects render settings in number fields and two check boxes, and exposes each as a typed
 * property that reads or writes its control directly. _AddNumber builds the seven number rows in
 * code, each with its label, before the check boxes and buttons are created. OK and Cancel close
 * the dialog with their DialogResult, and the Enter and Escape keys press them.
 */
using System.Windows.Forms;

namespace ElroMex.Forms
{
    /// <summary>
    /// Render settings: clip size, frame rate, display and crossing times in seconds, and whether
    /// the first and the last slide cross into their neighbours. OK starts the render.
    /// </summary>
    public class RenderSetup : Form
    {
        private System.Windows.Forms.NumericUpDown numericWidth;
        private System.Windows.Forms.NumericUpDown numericHeight;
        private System.Windows.Forms.NumericUpDown numericFrameRate;
        private System.Windows.Forms.NumericUpDown numericDisplayTime;
        private System.Windows.Forms.NumericUpDown numericDisplayTimeFirst;
        private System.Windows.Forms.NumericUpDown numericDisplayTimeLast;
        private System.Windows.Forms.NumericUpDown numericCrossTime;
        private System.Windows.Forms.CheckBox checkBoxCrossFirst;
        private System.Windows.Forms.CheckBox checkBoxCrossLast;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        public int ClipWidth
        {
            get { return (int)numericWidth.Value; }
            // A value outside the field's Minimum..Maximum, here 1..4096, makes NumericUpDown
            // throw ArgumentOutOfRangeException. The same holds for every setter below.
            set { numericWidth.Value = value; }
        }

        public int ClipHeight
        {
            get { return (int)numericHeight.Value; }
            set { numericHeight.Value = value; }
        }

        public int FrameRate
        {
            get { return (int)numericFrameRate.Value; }
            set { numericFrameRate.Value = value; }
        }

        public double DisplayTime
        {
            get { return (double)numericDisplayTime.Value; }
            set { numericDisplayTime.Value = (decimal)value; }
        }

        public double DisplayTimeFirst
        {
            get { return (double)numericDisplayTimeFirst.Value; }
            set { numericDisplayTimeFirst.Value = (decimal)value; }
        }

        public double DisplayTimeLast
        {
            get { return (double)numericDisplayTimeLast.Value; }
            set { numericDisplayTimeLast.Value = (decimal)value; }
        }

        public double CrossTime
        {
            get { return (double)numericCrossTime.Value; }
            set { numericCrossTime.Value = (decimal)value; }
        }

        public bool UseCrossFirst
        {
            get { return checkBoxCrossFirst.Checked; }
            set { checkBoxCrossFirst.Checked = value; }
        }

        public bool UseCrossLast
        {
            get { return checkBoxCrossLast.Checked; }
            set { checkBoxCrossLast.Checked = value; }
        }

        public RenderSetup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A label and a number field on row _Row: whole numbers, or seconds with two decimals.
        /// </summary>
        private NumericUpDown _AddNumber(int _Row, string _Text, decimal _Max, int _Decimals, decimal _Value)
        {
            Label label = new Label();
            label.AutoSize = true;
            // Rows are 28 pixels apart: for row 6, the crossing time, the field lands at y 12 +
            // 168 = 180, just above the first check box at 208.
            label.Location = new System.Drawing.Point(12, 14 + 28 * _Row);
            label.Text = _Text;
            this.Controls.Add(label);

            NumericUpDown number = new NumericUpDown();
            number.Location = new System.Drawing.Point(200, 12 + 28 * _Row);
            number.Size = new System.Drawing.Size(90, 20);
            // Whole-number fields start at 1, so width, height and frame rate can never be zero,
            // while a time in seconds may be 0.
            number.Minimum = _Decimals == 0 ? 1 : 0;
            number.Maximum = _Max;
            number.DecimalPlaces = _Decimals;
            number.Increment = _Decimals == 0 ? 1 : 0.5M;
            // Value is set after Minimum and Maximum because NumericUpDown's default Maximum of
            // 100 would reject 640 with an exception.
            number.Value = _Value;
            // Rows take tab stops 0..6, ahead of the check boxes at 7 and 8 and the buttons at 9
            // and 10.
            number.TabIndex = _Row;
            this.Controls.Add(number);
            return number;
        }

        /// <summary>
        /// _AddNumber adds each row to Controls itself, so the number fields are in place before
        /// the check boxes and buttons are added below.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.numericWidth = _AddNumber(0, "Clip width, pixels:", 4096, 0, 640);
            this.numericHeight = _AddNumber(1, "Clip height, pixels:", 4096, 0, 480);
            this.numericFrameRate = _AddNumber(2, "Frame rate, frames per second:", 100, 0, 25);
            this.numericDisplayTimeFirst = _AddNumber(3, "First slide display time, s:", 3600, 2, 2);
            this.numericDisplayTime = _AddNumber(4, "Slide display time, s:", 3600, 2, 4);
            this.numericDisplayTimeLast = _AddNumber(5, "Last slide display time, s:", 3600, 2, 3);
            this.numericCrossTime = _AddNumber(6, "Crossing time, s:", 3600, 2, 1);
            // 
            // checkBoxCrossFirst
            // 
            this.checkBoxCrossFirst = new System.Windows.Forms.CheckBox();
            this.checkBoxCrossFirst.AutoSize = true;
            this.checkBoxCrossFirst.Checked = true;
            this.checkBoxCrossFirst.Location = new System.Drawing.Point(12, 208);
            this.checkBoxCrossFirst.Name = "checkBoxCrossFirst";
            this.checkBoxCrossFirst.TabIndex = 7;
            this.checkBoxCrossFirst.Text = "Cross from the first slide";
            // 
            // checkBoxCrossLast
            // 
            this.checkBoxCrossLast = new System.Windows.Forms.CheckBox();
            this.checkBoxCrossLast.AutoSize = true;
            this.checkBoxCrossLast.Checked = true;
            this.checkBoxCrossLast.Location = new System.Drawing.Point(12, 232);
            this.checkBoxCrossLast.Name = "checkBoxCrossLast";
            this.checkBoxCrossLast.TabIndex = 8;
            this.checkBoxCrossLast.Text = "Cross into the last slide";
            // 
            // buttonOk
            // 
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(134, 264);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 9;
            this.buttonOk.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(215, 264);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 10;
            this.buttonCancel.Text = "Cancel";
            // 
            // RenderSetup
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(304, 299);
            this.Controls.Add(this.checkBoxCrossFirst);
            this.Controls.Add(this.checkBoxCrossLast);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RenderSetup";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Render setup";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
