namespace ElroMex.Forms
{
    partial class FormGeneral
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormGeneral));
            this.addPicturesDialog = new System.Windows.Forms.OpenFileDialog();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.buttonEval = new System.Windows.Forms.Button();
            this.buttonShowAssignator = new System.Windows.Forms.Button();
            this.buttonAddImage = new System.Windows.Forms.Button();
            this.buttonSaveProj = new System.Windows.Forms.Button();
            this.buttonOpenProj = new System.Windows.Forms.Button();
            this.buttonNewProj = new System.Windows.Forms.Button();
            this.panelProjectCore = new System.Windows.Forms.Panel();
            this.slideBig = new QUASALIX.Controls.ImageSlide();
            this.SaveVideoClipDialog = new System.Windows.Forms.SaveFileDialog();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.projectTape = new QUASALIX.Controls.PictureTape();
            this.saveProjDialog = new System.Windows.Forms.SaveFileDialog();
            this.openProjDialog = new System.Windows.Forms.OpenFileDialog();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // addPicturesDialog
            // 
            this.addPicturesDialog.Filter = "Picture files (*.bmp, *.jpg,*.jpeg,*.png,*.tiff,*.png)|*.jpg;*.jpeg;*.png;*.tiff;*.tif;*.bmp";
            this.addPicturesDialog.Multiselect = true;
            this.addPicturesDialog.SupportMultiDottedExtensions = true;
            this.addPicturesDialog.Title = "Add pictures...";
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Fuchsia;
            this.imageList.Images.SetKeyName(0, "openHS.png");
            this.imageList.Images.SetKeyName(1, "saveHS.png");
            this.imageList.Images.SetKeyName(2, "InsertPictureHS.png");
            this.imageList.Images.SetKeyName(3, "OK.bmp");
            this.imageList.Images.SetKeyName(4, "Control_BackgroundWorker.bmp");
            this.imageList.Images.SetKeyName(5, "Document.bmp");
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Ivory;
            this.panel2.Controls.Add(this.buttonEval);
            this.panel2.Controls.Add(this.buttonShowAssignator);
            this.panel2.Controls.Add(this.buttonAddImage);
            this.panel2.Controls.Add(this.buttonSaveProj);
            this.panel2.Controls.Add(this.buttonOpenProj);
            this.panel2.Controls.Add(this.buttonNewProj);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.ForeColor = System.Drawing.Color.Gray;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(825, 24);
            this.panel2.TabIndex = 4;
            // 
            // buttonEval
            // 
            this.buttonEval.BackColor = System.Drawing.Color.Transparent;
            this.buttonEval.Dock = System.Windows.Forms.DockStyle.Left;
            this.buttonEval.ImageIndex = 3;
            this.buttonEval.ImageList = this.imageList;
            this.buttonEval.Location = new System.Drawing.Point(120, 0);
            this.buttonEval.Name = "buttonEval";
            this.buttonEval.Size = new System.Drawing.Size(24, 24);
            this.buttonEval.TabIndex = 13;
            this.toolTip.SetToolTip(this.buttonEval, "Render slideshow");
            this.buttonEval.UseVisualStyleBackColor = false;
            this.buttonEval.Click += new System.EventHandler(this.buttonEval_Click);
            // 
            // buttonShowAssignator
            // 
            this.buttonShowAssignator.BackColor = System.Drawing.Color.Transparent;
            this.buttonShowAssignator.Dock = System.Windows.Forms.DockStyle.Left;
            this.buttonShowAssignator.ImageIndex = 4;
            this.buttonShowAssignator.ImageList = this.imageList;
            this.buttonShowAssignator.Location = new System.Drawing.Point(96, 0);
            this.buttonShowAssignator.Name = "buttonShowAssignator";
            this.buttonShowAssignator.Size = new System.Drawing.Size(24, 24);
            this.buttonShowAssignator.TabIndex = 12;
            this.toolTip.SetToolTip(this.buttonShowAssignator, "Show \"Effects assignator");
            this.buttonShowAssignator.UseVisualStyleBackColor = false;
            this.buttonShowAssignator.Click += new System.EventHandler(this.buttonShowAssignator_Click);
            // 
            // buttonAddImage
            // 
            this.buttonAddImage.BackColor = System.Drawing.Color.Transparent;
            this.buttonAddImage.Dock = System.Windows.Forms.DockStyle.Left;
            this.buttonAddImage.ImageIndex = 2;
            this.buttonAddImage.ImageList = this.imageList;
            this.buttonAddImage.Location = new System.Drawing.Point(72, 0);
            this.buttonAddImage.Name = "buttonAddImage";
            this.buttonAddImage.Size = new System.Drawing.Size(24, 24);
            this.buttonAddImage.TabIndex = 11;
            this.toolTip.SetToolTip(this.buttonAddImage, "Add images to the project's content bar");
            this.buttonAddImage.UseVisualStyleBackColor = false;
            this.buttonAddImage.Click += new System.EventHandler(this.buttonAddImage_Click);
            // 
            // buttonSaveProj
            // 
            this.buttonSaveProj.BackColor = System.Drawing.Color.Transparent;
            this.buttonSaveProj.Dock = System.Windows.Forms.DockStyle.Left;
            this.buttonSaveProj.ImageIndex = 1;
            this.buttonSaveProj.ImageList = this.imageList;
            this.buttonSaveProj.Location = new System.Drawing.Point(48, 0);
            this.buttonSaveProj.Name = "buttonSaveProj";
            this.buttonSaveProj.Size = new System.Drawing.Size(24, 24);
            this.buttonSaveProj.TabIndex = 10;
            this.toolTip.SetToolTip(this.buttonSaveProj, "Save current project");
            this.buttonSaveProj.UseVisualStyleBackColor = false;
            this.buttonSaveProj.Click += new System.EventHandler(this.buttonSaveProj_Click);
            // 
            // buttonOpenProj
            // 
            this.buttonOpenProj.BackColor = System.Drawing.Color.Transparent;
            this.buttonOpenProj.Dock = System.Windows.Forms.DockStyle.Left;
            this.buttonOpenProj.ImageIndex = 0;
            this.buttonOpenProj.ImageList = this.imageList;
            this.buttonOpenProj.Location = new System.Drawing.Point(24, 0);
            this.buttonOpenProj.Name = "buttonOpenProj";
            this.buttonOpenProj.Size = new System.Drawing.Size(24, 24);
            this.buttonOpenProj.TabIndex = 9;
            this.toolTip.SetToolTip(this.buttonOpenProj, "Open project");
            this.buttonOpenProj.UseVisualStyleBackColor = false;
            this.buttonOpenProj.Click += new System.EventHandler(this.buttonOpenProj_Click);
            // 
            // buttonNewProj
            // 
            this.buttonNewProj.BackColor = System.Drawing.Color.Transparent;
            this.buttonNewProj.Dock = System.Windows.Forms.DockStyle.Left;
            this.buttonNewProj.ImageIndex = 5;
            this.buttonNewProj.ImageList = this.imageList;
            this.buttonNewProj.Location = new System.Drawing.Point(0, 0);
            this.buttonNewProj.Name = "buttonNewProj";
            this.buttonNewProj.Size = new System.Drawing.Size(24, 24);
            this.buttonNewProj.TabIndex = 8;
            this.toolTip.SetToolTip(this.buttonNewProj, "New project");
            this.buttonNewProj.UseVisualStyleBackColor = false;
            this.buttonNewProj.Click += new System.EventHandler(this.buttonNewProj_Click);
            // 
            // panelProjectCore
            // 
            this.panelProjectCore.AllowDrop = true;
            this.panelProjectCore.AutoScroll = true;
            this.panelProjectCore.BackColor = System.Drawing.Color.Ivory;
            this.panelProjectCore.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelProjectCore.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelProjectCore.Location = new System.Drawing.Point(0, 469);
            this.panelProjectCore.Name = "panelProjectCore";
            this.panelProjectCore.Size = new System.Drawing.Size(575, 135);
            this.panelProjectCore.TabIndex = 8;
            this.toolTip.SetToolTip(this.panelProjectCore, "Content bar");
            // 
            // slideBig
            // 
            this.slideBig.AllowDrag = false;
            this.slideBig.AllowDrop = true;
            this.slideBig.BackColor = System.Drawing.Color.DimGray;
            this.slideBig.BorderColor = System.Drawing.Color.Black;
            this.slideBig.BorderWidth = 1;
            this.slideBig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.slideBig.FooterColor = System.Drawing.Color.Black;
            this.slideBig.ImageBackColor = System.Drawing.Color.DimGray;
            this.slideBig.Line1Color = System.Drawing.Color.White;
            this.slideBig.Line2Color = System.Drawing.Color.White;
            this.slideBig.Line3Color = System.Drawing.Color.White;
            this.slideBig.Location = new System.Drawing.Point(0, 24);
            this.slideBig.Name = "slideBig";
            this.slideBig.NavigationButtonsColor = System.Drawing.Color.LightGray;
            this.slideBig.ShowLine1 = true;
            this.slideBig.ShowLine2 = true;
            this.slideBig.ShowLine3 = false;
            this.slideBig.ShowNavigation = true;
            this.slideBig.Size = new System.Drawing.Size(575, 445);
            this.slideBig.Slide = null;
            this.slideBig.TabIndex = 9;
            this.slideBig.TextLine1 = "";
            this.slideBig.TextLine2 = "";
            this.slideBig.TextLine3 = "";
            this.slideBig.ZoomMode = QUASALIX.Controls.ImageSlide.ViewZoomMode.Fit;
            // 
            // SaveVideoClipDialog
            // 
            this.SaveVideoClipDialog.DefaultExt = "avi";
            this.SaveVideoClipDialog.Filter = "Video files (*.avi)|*.avi";
            this.SaveVideoClipDialog.Title = "Save video as..";
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 200;
            this.toolTip.AutoPopDelay = 3000;
            this.toolTip.InitialDelay = 500;
            this.toolTip.IsBalloon = true;
            this.toolTip.ReshowDelay = 40;
            this.toolTip.ShowAlways = true;
            // 
            // projectTape
            // 
            this.projectTape.AllowDrop = true;
            this.projectTape.BackColor = System.Drawing.Color.Ivory;
            this.projectTape.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.projectTape.Dock = System.Windows.Forms.DockStyle.Right;
            this.projectTape.FrameHeight = 116;
            this.projectTape.FrameWidth = 237;
            this.projectTape.HorizontalIndent = 52;
            this.projectTape.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.projectTape.Location = new System.Drawing.Point(575, 24);
            this.projectTape.Name = "projectTape";
            this.projectTape.PictureFrameColor = System.Drawing.Color.White;
            this.projectTape.PictureFrameSelectedColor = System.Drawing.Color.Orange;
            this.projectTape.PictureFrameWidth = 2;
            this.projectTape.SelectedImageIndex = 0;
            this.projectTape.ShowPictureFrame = true;
            this.projectTape.ShowScrollBar = true;
            this.projectTape.Size = new System.Drawing.Size(250, 580);
            this.projectTape.SlideBackground = ((System.Drawing.Image)(resources.GetObject("projectTape.SlideBackground")));
            this.projectTape.SlideHeight = 107;
            this.projectTape.SlideWidth = 133;
            this.projectTape.TabIndex = 6;
            this.projectTape.TapeType = QUASALIX.Controls.PictureTape._TapeType.Vertical;
            this.toolTip.SetToolTip(this.projectTape, "Slides tape");
            this.projectTape.VerticalIndent = 5;
            this.projectTape.OnInsert += new QUASALIX.Controls.PictureTape.OnInsertDelegate(this.projectTape_OnInsert);
            this.projectTape.OnDrop += new QUASALIX.Controls.PictureTape.OnDropDelegate(this.projectTape_OnDrop);
            this.projectTape.OnDelete += new QUASALIX.Controls.PictureTape.OnDeleteDelegate(this.projectTape_OnDelete);
            this.projectTape.OnSelect += new QUASALIX.Controls.PictureTape.OnSelectDelegate(this.projectTape_OnSelect);
            // 
            // saveProjDialog
            // 
            this.saveProjDialog.DefaultExt = "slides";
            this.saveProjDialog.Filter = "Project files (*.slides)|*.slides";
            this.saveProjDialog.Title = "Save project as..";
            // 
            // openProjDialog
            // 
            this.openProjDialog.DefaultExt = "slides";
            this.openProjDialog.Filter = "Project files (*.slides)|*.slides";
            this.openProjDialog.SupportMultiDottedExtensions = true;
            this.openProjDialog.Title = "Open project";
            // 
            // FormGeneral
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(825, 604);
            this.Controls.Add(this.slideBig);
            this.Controls.Add(this.panelProjectCore);
            this.Controls.Add(this.projectTape);
            this.Controls.Add(this.panel2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormGeneral";
            this.Text = "ElroMex['Untitled']";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormGeneral_FormClosing);
            this.Load += new System.EventHandler(this.General_Load);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.OpenFileDialog addPicturesDialog;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Panel panel2;
        private QUASALIX.Controls.PictureTape projectTape;
        private System.Windows.Forms.Panel panelProjectCore;
        private QUASALIX.Controls.ImageSlide slideBig;
        private System.Windows.Forms.SaveFileDialog SaveVideoClipDialog;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.SaveFileDialog saveProjDialog;
        private System.Windows.Forms.OpenFileDialog openProjDialog;
        private System.Windows.Forms.Button buttonEval;
        private System.Windows.Forms.Button buttonShowAssignator;
        private System.Windows.Forms.Button buttonAddImage;
        private System.Windows.Forms.Button buttonSaveProj;
        private System.Windows.Forms.Button buttonOpenProj;
        private System.Windows.Forms.Button buttonNewProj;
    }
}
