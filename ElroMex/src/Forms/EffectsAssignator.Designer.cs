namespace ElroMex.Forms
{
    partial class EffectsAssignator
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EffectsAssignator));
            this.comboBoxDisplayEffect = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonDisplayConfig = new System.Windows.Forms.Button();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.buttonCrossConfig = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxCrossEffect = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelCrossDesc = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.labelDisplayDesc = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxDisplayEffect
            // 
            this.comboBoxDisplayEffect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDisplayEffect.Enabled = false;
            this.comboBoxDisplayEffect.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.comboBoxDisplayEffect.FormattingEnabled = true;
            this.comboBoxDisplayEffect.Location = new System.Drawing.Point(2, 23);
            this.comboBoxDisplayEffect.MaxDropDownItems = 20;
            this.comboBoxDisplayEffect.Name = "comboBoxDisplayEffect";
            this.comboBoxDisplayEffect.Size = new System.Drawing.Size(291, 21);
            this.comboBoxDisplayEffect.TabIndex = 0;
            this.toolTip.SetToolTip(this.comboBoxDisplayEffect, "Assign a display effect to the selected slide");
            this.comboBoxDisplayEffect.SelectedIndexChanged += new System.EventHandler(this.comboBoxDisplayEffect_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(2, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Display effect";
            // 
            // buttonDisplayConfig
            // 
            this.buttonDisplayConfig.Enabled = false;
            this.buttonDisplayConfig.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.buttonDisplayConfig.ImageIndex = 0;
            this.buttonDisplayConfig.ImageList = this.imageList;
            this.buttonDisplayConfig.Location = new System.Drawing.Point(299, 21);
            this.buttonDisplayConfig.Name = "buttonDisplayConfig";
            this.buttonDisplayConfig.Size = new System.Drawing.Size(74, 23);
            this.buttonDisplayConfig.TabIndex = 2;
            this.buttonDisplayConfig.Text = "Configure";
            this.buttonDisplayConfig.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolTip.SetToolTip(this.buttonDisplayConfig, "Configure current display effect");
            this.buttonDisplayConfig.UseVisualStyleBackColor = true;
            this.buttonDisplayConfig.Click += new System.EventHandler(this.buttonDisplayConfig_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Fuchsia;
            this.imageList.Images.SetKeyName(0, "gear_32.bmp");
            // 
            // buttonCrossConfig
            // 
            this.buttonCrossConfig.Enabled = false;
            this.buttonCrossConfig.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.buttonCrossConfig.ImageIndex = 0;
            this.buttonCrossConfig.ImageList = this.imageList;
            this.buttonCrossConfig.Location = new System.Drawing.Point(299, 63);
            this.buttonCrossConfig.Name = "buttonCrossConfig";
            this.buttonCrossConfig.Size = new System.Drawing.Size(74, 23);
            this.buttonCrossConfig.TabIndex = 5;
            this.buttonCrossConfig.Text = "Configure";
            this.buttonCrossConfig.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolTip.SetToolTip(this.buttonCrossConfig, "Configure current cross effect");
            this.buttonCrossConfig.UseVisualStyleBackColor = true;
            this.buttonCrossConfig.Click += new System.EventHandler(this.buttonCrossConfig_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(2, 49);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Cross effect";
            // 
            // comboBoxCrossEffect
            // 
            this.comboBoxCrossEffect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCrossEffect.Enabled = false;
            this.comboBoxCrossEffect.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.comboBoxCrossEffect.FormattingEnabled = true;
            this.comboBoxCrossEffect.Location = new System.Drawing.Point(2, 65);
            this.comboBoxCrossEffect.MaxDropDownItems = 20;
            this.comboBoxCrossEffect.Name = "comboBoxCrossEffect";
            this.comboBoxCrossEffect.Size = new System.Drawing.Size(291, 21);
            this.comboBoxCrossEffect.TabIndex = 3;
            this.toolTip.SetToolTip(this.comboBoxCrossEffect, "Assign a cross effect to the selected slide");
            this.comboBoxCrossEffect.SelectedIndexChanged += new System.EventHandler(this.comboBoxCrossEffect_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labelCrossDesc);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.labelDisplayDesc);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(5, 88);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(371, 131);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Info";
            // 
            // labelCrossDesc
            // 
            this.labelCrossDesc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelCrossDesc.Location = new System.Drawing.Point(3, 84);
            this.labelCrossDesc.Name = "labelCrossDesc";
            this.labelCrossDesc.Size = new System.Drawing.Size(365, 44);
            this.labelCrossDesc.TabIndex = 3;
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.Color.WhiteSmoke;
            this.label6.Dock = System.Windows.Forms.DockStyle.Top;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.label6.Location = new System.Drawing.Point(3, 71);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(365, 13);
            this.label6.TabIndex = 2;
            this.label6.Text = "Cross effect";
            this.label6.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.label6.Click += new System.EventHandler(this.label6_Click);
            // 
            // labelDisplayDesc
            // 
            this.labelDisplayDesc.BackColor = System.Drawing.Color.White;
            this.labelDisplayDesc.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelDisplayDesc.Location = new System.Drawing.Point(3, 29);
            this.labelDisplayDesc.Name = "labelDisplayDesc";
            this.labelDisplayDesc.Size = new System.Drawing.Size(365, 42);
            this.labelDisplayDesc.TabIndex = 1;
            this.labelDisplayDesc.Click += new System.EventHandler(this.labelDisplayDesc_Click);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.label3.Location = new System.Drawing.Point(3, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(365, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Display effect";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 200;
            this.toolTip.AutoPopDelay = 3000;
            this.toolTip.InitialDelay = 200;
            this.toolTip.IsBalloon = true;
            this.toolTip.ReshowDelay = 40;
            this.toolTip.ShowAlways = true;
            // 
            // EffectsAssignator
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(380, 224);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonCrossConfig);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxCrossEffect);
            this.Controls.Add(this.buttonDisplayConfig);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxDisplayEffect);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(64, 64);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EffectsAssignator";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Effects assignator";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EffectsAssignator_FormClosing);
            this.Load += new System.EventHandler(this.EffectsAssignator_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonDisplayConfig;
        private System.Windows.Forms.Button buttonCrossConfig;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ImageList imageList;
        public System.Windows.Forms.ComboBox comboBoxDisplayEffect;
        public System.Windows.Forms.ComboBox comboBoxCrossEffect;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelCrossDesc;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label labelDisplayDesc;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
