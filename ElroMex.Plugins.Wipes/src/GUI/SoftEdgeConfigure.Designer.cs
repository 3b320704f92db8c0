using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElroMex.Plugins.Wipes.GUI
{
  /// <summary>
  /// Soft edge configuration form
  /// </summary>
  public class SoftEdgeConfigure : Form
  {

    #region  Designer generated code

    private System.ComponentModel.IContainer components;

    public HScrollBar hScrollBarRadius;
    private Label labelBlur;
    private ImageList imageList;
    private Button buttonCancel;
    private Button buttonOk;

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
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources =
        new ComponentResourceManager(typeof(SoftEdgeConfigure));
      hScrollBarRadius = new System.Windows.Forms.HScrollBar();
      labelBlur = new System.Windows.Forms.Label();
      imageList = new System.Windows.Forms.ImageList(components);
      buttonCancel = new System.Windows.Forms.Button();
      buttonOk = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // hScrollBarRadius
      // 
      this.hScrollBarRadius.Location = new System.Drawing.Point(9, 31);
      this.hScrollBarRadius.Maximum = 109;
      this.hScrollBarRadius.Minimum = 1;
      this.hScrollBarRadius.Name = "hScrollBarRadius";
      this.hScrollBarRadius.Size = new System.Drawing.Size(344, 21);
      this.hScrollBarRadius.TabIndex = 29;
      this.hScrollBarRadius.Value = 100;
      this.hScrollBarRadius.ValueChanged += new System.EventHandler(this.hScrollBarRadius_ValueChanged);
      // 
      // labelBlur
      // 
      this.labelBlur.AutoSize = true;
      this.labelBlur.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.labelBlur.Location = new System.Drawing.Point(6, 9);
      this.labelBlur.Name = "labelBlur";
      this.labelBlur.Size = new System.Drawing.Size(87, 13);
      this.labelBlur.TabIndex = 28;
      this.labelBlur.Text = "Soft edge radius:";
      // 
      // imageList
      // 
      this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
      this.imageList.TransparentColor = System.Drawing.Color.Fuchsia;
      this.imageList.Images.SetKeyName(0, "OK.bmp");
      this.imageList.Images.SetKeyName(1, "CriticalError.bmp");
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.ForeColor = System.Drawing.Color.Transparent;
      this.buttonCancel.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
      this.buttonCancel.ImageIndex = 1;
      this.buttonCancel.ImageList = this.imageList;
      this.buttonCancel.Location = new System.Drawing.Point(329, 76);
      this.buttonCancel.MinimumSize = new System.Drawing.Size(23, 23);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(24, 24);
      this.buttonCancel.TabIndex = 31;
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // buttonOk
      // 
      this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOk.ForeColor = System.Drawing.Color.Transparent;
      this.buttonOk.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
      this.buttonOk.ImageIndex = 0;
      this.buttonOk.ImageList = this.imageList;
      this.buttonOk.Location = new System.Drawing.Point(299, 76);
      this.buttonOk.MinimumSize = new System.Drawing.Size(23, 23);
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.Size = new System.Drawing.Size(24, 24);
      this.buttonOk.TabIndex = 30;
      this.buttonOk.UseVisualStyleBackColor = true;
      this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
      // 
      // SoftEdgeConfigure
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
      this.ClientSize = new System.Drawing.Size(359, 112);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOk);
      this.Controls.Add(this.hScrollBarRadius);
      this.Controls.Add(this.labelBlur);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SoftEdgeConfigure";
      this.Opacity = 0.95D;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Soft Edge Configure";
      this.Shown += new System.EventHandler(this.BlurConfigure_Shown);
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion

    public SoftEdgeConfigure()
    {
      InitializeComponent();
    }

    private void _UpdateGUI()
    {
      labelBlur.Text = "Soft edge radius: " + Math.Min(100, hScrollBarRadius.Value) + "%";
    }
    private void hScrollBarRadius_ValueChanged(object sender, EventArgs e)
    {
      _UpdateGUI();
    }
    private void BlurConfigure_Shown(object sender, EventArgs e)
    {
      _UpdateGUI();
    }
    private void buttonOk_Click(object sender, EventArgs e)
    {
    }

  }
}
